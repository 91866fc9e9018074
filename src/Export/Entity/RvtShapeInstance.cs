namespace Export.Entity
{
    /// <summary>
    /// 形体实例
    /// </summary>
    public class RvtShapeInstance
    {
        public int meshId;
        /// <summary>
        /// 变换矩阵，平移单位是米
        /// </summary>
        public double[] matrix;
    }
}
