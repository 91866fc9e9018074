/*
 * Converts Revit internal lengths, areas and volumes to metric values rounded to a few decimals.
 * It also turns HTML color strings into RvtColor and writes objects to disk as JSON text or as
 * gzip-compressed JSON. The conversions round by formatting to a string and parsing it back. Both
 * writers serialize with Newtonsoft.Json and overwrite any existing file.
 */
using Autodesk.Revit.DB;
using Export.Entity;
using System.Text;
using Autodesk.Revit.Attributes;
using System.IO;
using Newtonsoft.Json;
using System.IO.Compression;

namespace Export.Biz
{
    public class CommonTools
    {
        /// <summary>
        /// 英尺——>平方米
        /// </summary>
        /// <param name="squareFeet"></param>
        /// <returns></returns>
        public static double GetSquareMeter(double squareFeet)
        {
            // Input is in Revit internal units (square feet). The format "0.####" keeps at most
            // four decimals and drops trailing zeros, so 1.234567 becomes "1.2346" and then
            // 1.2346. ToString and Parse both use the current culture, so the round trip agrees.
            double squareMeter = UnitUtils.ConvertFromInternalUnits(squareFeet, DisplayUnitType.DUT_SQUARE_METERS);
            string value = squareMeter.ToString("0.####");
            return double.Parse(value);
        }

        /// <summary>
        /// 英尺——>立方米
        /// </summary>
        /// <param name="cubicFeet"></param>
        /// <returns></returns>
        public static double GetCubicMeter(double cubicFeet)
        {
            double cubicMeter = UnitUtils.ConvertFromInternalUnits(cubicFeet, DisplayUnitType.DUT_CUBIC_METERS);
            string value = cubicMeter.ToString("0.####");
            return double.Parse(value);
        }
        /// <summary>
        /// 英尺——>米
        /// </summary>
        /// <param name="feet"></param>
        /// <returns></returns>
        public static double GetMeter(double feet)
        {
            double meter = UnitUtils.ConvertFromInternalUnits(feet, DisplayUnitType.DUT_METERS);
            string value = meter.ToString("0.####");
            return double.Parse(value);
        }
        
        /// <summary>
        /// Rounds to dec decimals by building a format of "0." followed by dec '#' characters. For
        /// dec = 5 the format is "0.#####", and 0.7071067 becomes 0.70711.
        /// </summary>
        public static double GetDecimal(double value, int dec)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("0.");
            for (int i = 0; i < dec; ++i)
            {
                sb.Append("#");
            }
            string mValue = value.ToString(sb.ToString());
            return double.Parse(mValue);
        }

        
        /// <summary>
        /// RGB字符串转化为颜色对象
        /// </summary>
        /// <param name="htmlColor"></param>
        /// <returns></returns>
        public static RvtColor GetRvtColor(string htmlColor)
        {
            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(htmlColor);
            // Each channel from 0 to 255 is scaled to the range 0..1, so 255 gives 1.0 and 51
            // gives 0.2.
            return new RvtColor(color.R / 255.0, color.G / 255.0, color.B/255.0, color.A/ 255.0);
        }
        public static void SerializeJson(object obj, string path)
        {
            string json = JsonConvert.SerializeObject(obj);
            // FileMode.Create replaces any file already at path.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    sw.Write(json);
                    sw.Flush();
                    sw.Close();
                    stream.Close();
                }
            }
        }
        public static void WriteGzip(object obj, string zipPath)
        {
            string json = JsonConvert.SerializeObject(obj);
            byte[] data = Encoding.UTF8.GetBytes(json);
            using (FileStream stream = new FileStream(zipPath, FileMode.Create, FileAccess.Write))
            {
                // Closing the GZipStream writes the remaining compressed data and the gzip trailer
                // before the file stream is disposed.
                GZipStream gZipStream = new GZipStream(stream, CompressionMode.Compress);
                gZipStream.Write(data, 0, data.Length);
                gZipStream.Close();
            }
        }
    }
}
