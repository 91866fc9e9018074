using Export.Biz;
using Export.ReuseShape;
using System;
using System.Collections.Generic;

namespace Export.Entity
{
    /// <summary>
    /// 导出的整个模型：产品、形体、材质和包围范围
    /// </summary>
    public class RvtBim
    {
        /// <summary>
        /// 导出时间戳（ticks）
        /// </summary>
        public string demand;
        public string name;
        public List<RvtProduct> products = new List<RvtProduct>();
        /// <summary>
        /// 形体，下标即 meshId
        /// </summary>
        public List<RvtShape> shapes = new List<RvtShape>();
        public List<RvtMaterial> materials = new List<RvtMaterial>();
        public RvtBounds region;
        /// <summary>
        /// 贴图库目录
        /// </summary>
        public string textureFolder;

        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// 添加形体，相同的形体只存一次
        /// </summary>
        /// <returns>meshId，及此前是否已存过相同的形体</returns>
        public Tuple<int, bool> AddShape(RvtShape shape, int catId)
        {
            Tuple<int, bool> result = ReuseShapeManger.GetInstance().GetMeshId(shape, catId, shapes.Count);
            if (!result.Item2)
            {
                shapes.Add(shape);
            }
            return result;
        }

        /// <summary>
        /// 包围范围由英尺换算为米
        /// </summary>
        public void BBoxToMeter()
        {
            if (region != null)
            {
                region.min = new Point(CommonTools.GetMeter(region.min.x), CommonTools.GetMeter(region.min.y), CommonTools.GetMeter(region.min.z));
                region.max = new Point(CommonTools.GetMeter(region.max.x), CommonTools.GetMeter(region.max.y), CommonTools.GetMeter(region.max.z));
            }
        }
    }
}
