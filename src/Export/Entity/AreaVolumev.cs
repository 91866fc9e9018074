using Autodesk.Revit.DB;
using Export.Biz;

namespace Export.Entity
{
    /// <summary>
    /// 元素的面积和体积
    /// </summary>
    public class AreaVolumev
    {
        /// <summary>
        /// 面积（平方米）
        /// </summary>
        public double Area { get; private set; }
        /// <summary>
        /// 体积（立方米）
        /// </summary>
        public double Volumev { get; private set; }

        public void GetData(Element element)
        {
            Parameter area = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            if (area != null)
            {
                Area = CommonTools.GetSquareMeter(area.AsDouble());
            }
            Parameter volume = element.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
            if (volume != null)
            {
                Volumev = CommonTools.GetCubicMeter(volume.AsDouble());
            }
        }
    }
}
