/*
 * Reads a hardwood rendering asset's tint flag and tint color. It returns the tint as an RvtColor,
 * or null when tinting is off or no tint color property exists.
 */
using Autodesk.Revit.DB.Visual;
using Export.Entity;
using System.Collections.Generic;

namespace Export.Command.Assets
{
    /// <summary>
    /// 硬木材质2018版 类型来源 HardwoodParameter.cs
    /// </summary>
    public class Hardwood2018
    {
        /// <summary>
        /// 木材的固有颜色
        /// </summary>
        /// <param name="renderingAsset"></param>
        /// <returns></returns>
        public static RvtColor GetSchemaColor(Asset renderingAsset)
        {
            // Stays 0 when the property is missing, so an asset without it yields null.
            int tintEnabled = 0;
            double[] doubles = null;
            for (int i = 0; i < renderingAsset.Size; ++i)
            {
                AssetProperty property = renderingAsset[i];
                string name = property.Name;
                if ("hardwood_tint_enabled".Equals(name))
                {
                    AssetPropertyInteger apm = property as AssetPropertyInteger;
                    if (apm != null)
                    {
                        tintEnabled = apm.Value;
                    }
                }
                if ("hardwood_tint_color".Equals(name))
                {
                    AssetPropertyDoubleArray4d apd = property as AssetPropertyDoubleArray4d;
                    if(apd != null)
                    {
                        IList<double> values = apd.GetValueAsDoubles();
                        doubles = new double[] { values[0], values[1], values[2], values[3] };
                    }
                }
            }
            // Tinting counts as on only for the value 1. All four components, including the
            // fourth, are passed through unchanged, so (0.5, 0.3, 0.1, 1.0) becomes that same
            // color.
            if (tintEnabled == 1 && doubles != null)
            {
                return new RvtColor(doubles[0], doubles[1], doubles[2], doubles[3]);
            }
            return null;
        }
    }
}
