namespace Export.Entity
{
    /// <summary>
    /// 贴图，长度单位是英尺
    /// </summary>
    public class RvtTexture
    {
        /// <summary>
        /// 贴图库中的相对路径
        /// </summary>
        public string texture;
        /// <summary>
        /// 拷贝到导出目录的文件名
        /// </summary>
        public string file;
        public double offsetX;
        public double offsetY;
        public double realWorldScaleX;
        public double realWorldScaleY;
    }
}
