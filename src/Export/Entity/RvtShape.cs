using System.Collections.Generic;

namespace Export.Entity
{
    /// <summary>
    /// 形体
    /// </summary>
    public class RvtShape
    {
        public List<RvtFace> faces = new List<RvtFace>();
        /// <summary>
        /// 面积（平方米）
        /// </summary>
        public double area;
        /// <summary>
        /// 体积（立方米）
        /// </summary>
        public double volumev;
        /// <summary>
        /// RPC 族的形体为 false
        /// </summary>
        public bool project = true;

        public void AddFace(RvtFace face)
        {
            faces.Add(face);
        }
    }
}
