using System.Collections.Generic;

namespace Export.Entity
{
    /// <summary>
    /// 面：顶点（米）、法线、UV 和三角形顶点序号
    /// </summary>
    public class RvtFace
    {
        public int materialId;
        public int vCount;
        public List<double> v = new List<double>();
        public List<double> normals = new List<double>();
        public List<double> uv = new List<double>();
        public List<int> indices = new List<int>();
        /// <summary>
        /// 有贴图时 UV 已按贴图尺寸缩放
        /// </summary>
        public bool scale;
    }
}
