using System;

namespace Export.Entity
{
    /// <summary>
    /// 包围范围
    /// </summary>
    public class RvtBounds
    {
        public Point min;
        public Point max;

        public RvtBounds(Point min, Point max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// 合并另一个范围
        /// </summary>
        /// <param name="bounds"></param>
        public void Union(RvtBounds bounds)
        {
            min = new Point(Math.Min(min.x, bounds.min.x), Math.Min(min.y, bounds.min.y), Math.Min(min.z, bounds.min.z));
            max = new Point(Math.Max(max.x, bounds.max.x), Math.Max(max.y, bounds.max.y), Math.Max(max.z, bounds.max.z));
        }
    }
}
