/*
 * Derives a display color for a glass rendering asset. GetSchemaColor scans the asset's properties
 * for reflectance, a transmittance color type and a custom transmittance map, then passes what it
 * found to CreateRvtColor. CreateRvtColor maps the type to a preset RGB value or to the custom
 * color, and every color it returns has alpha 0.15. It returns null when no color type was found,
 * when the type is not recognized, or when type 6 has no map.
 */
using Autodesk.Revit.DB.Visual;
using Export.Entity;
using System.Collections.Generic;

namespace Export.Command.Assets
{
    /// <summary>
    /// 玻璃材质
    /// </summary>
    public class Glazing2018
    {
        /// <summary>
        /// 玻璃材质的固有颜色
        /// </summary>
        /// <param name="renderingAsset"></param>
        /// <returns></returns>
        public static RvtColor GetSchemaColor(Asset renderingAsset)
        {
            // Reflectance defaults to 1.0 when absent. A colorType of -1 marks that no
            // transmittance color property was seen, which makes CreateRvtColor return null.
            double reflectance = 1.0;
            int colorType = -1;
            double[] customColor = null;
            // Every property is checked by name, and if a name repeats, the later value wins.
            for (int i = 0; i < renderingAsset.Size; ++i)
            {
                AssetProperty property = renderingAsset[i];
                string name = property.Name;
                if ("glazing_reflectance".Equals(name))
                {
                    AssetPropertyDouble apd = property as AssetPropertyDouble;
                    if (apd != null)
                    {
                        reflectance = apd.Value;
                    }
                }
                if ("glazing_transmittance_color".Equals(name))
                {
                    AssetPropertyInteger apm = property as AssetPropertyInteger;
                    if (apm != null)
                    {
                        colorType = apm.Value;
                    }
                }
                if ("glazing_transmittance_map".Equals(name))
                {
                    AssetPropertyDoubleArray4d apd = property as AssetPropertyDoubleArray4d;
                    if (apd != null)
                    {
                        IList<double> values = apd.GetValueAsDoubles();
                        // Only the first three of the four components are kept as RGB; the fourth
                        // is dropped.
                        customColor = new double[] { values[0], values[1], values[2] };
                    }
                }
            }
            return CreateRvtColor(reflectance, colorType, customColor);
        }

        /// <summary>
        /// 创建颜色
        /// </summary>
        /// <param name="reflectance"></param>
        /// <param name="colorType"></param>
        /// <returns></returns>
        private static RvtColor CreateRvtColor(double reflectance, int colorType,double[] customColor)
        {
            RvtColor color = null;
            // Reflectance can be -1 only if the asset itself stored -1, since its default is 1.0.
            // Apart from this check, reflectance does not affect the color.
            if(reflectance == -1 || colorType == -1)
            {
                return null;
            }
            switch (colorType)
            {
                case 0:
                    color = new RvtColor(0.97, 0.91, 0.69,0.15);
                    break;
                case 1:
                    color = new RvtColor(0.18, 0.8, 0.5,0.15);
                    break;
                case 2:
                    color = new RvtColor(0.3, 0.3, 0.3,0.15);
                    break;
                case 3:
                    color = new RvtColor(0.274, 0.51, 0.71,0.15);
                    break;
                case 4:
                    color = new RvtColor(0.0, 0.93, 0.46,0.15);
                    break;
                case 5:
                    color = new RvtColor(0.55, 0.47, 0.325,0.15);
                    break;
                case 6:
                    // Type 6 uses the map's RGB, and if no map was found, color stays null. Types
                    // not listed fall through to the default case and also return null.
                    if (customColor != null && customColor.Length == 3)
                    {
                        color = new RvtColor(customColor[0], customColor[1], customColor[2],0.15);
                    }
                    break;
                default:
                    break;
            }
            return color;
        }
    }
}
