namespace Export.Entity
{
    /// <summary>
    /// 材质
    /// </summary>
    public class RvtMaterial
    {
        public int materialId;
        public string type;
        public RvtColor color;
        public RvtColor tint;
        public RvtTexture texture;
        /// <summary>
        /// 贴图文件已拷贝
        /// </summary>
        public bool exist;
    }
}
