using System.Collections.Generic;

namespace Export.Entity
{
    /// <summary>
    /// 产品，对应一个 Revit 元素
    /// </summary>
    public class RvtProduct
    {
        public int id;
        /// <summary>
        /// 类别 id
        /// </summary>
        public int catId;
        public List<RvtShapeInstance> shapeInstance = new List<RvtShapeInstance>();
    }
}
