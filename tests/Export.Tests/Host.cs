/*
 * Each test builds its document through NewDocument, which points the texture library at a folder
 * beside the document. It then calls NewContext to get a MyExportContext that writes into the
 * document's folder. ReadGzip and ReadJson parse what the export wrote. Quad builds geometry in
 * feet and Bitmap builds texture assets in centimetres, and Connected attaches such bitmaps to an
 * asset property.
 */
using System;
using System.IO;
using System.IO.Compression;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Export.Command;
using Export.ReuseShape;
using ExportExample;
using Newtonsoft.Json.Linq;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

// 导出用到单例（形体复用）和注册表，测试不并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Export.Tests
{
    /// <summary>
    /// 测试里做宿主的事：建文档、写贴图库的注册表值、建导出上下文
    /// </summary>
    internal static class Host
    {
        public static string NewDir()
        {
            // Guid format N is 32 hex digits without dashes, so each call gets a new folder under
            // the temp export-tests folder; nothing here removes it.
            string dir = Path.Combine(Path.GetTempPath(), "export-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// 项目文件 Test.rvt 在新目录里，当前视图是三维视图，贴图库是同目录下的 textures
        /// </summary>
        public static Document NewDocument()
        {
            string dir = NewDir();
            // Set before the document is made; the textures folder it names is not created here.
            Program.SetTextureLibrary(Path.Combine(dir, "textures"));
            Document document = new Document(Path.Combine(dir, "Test.rvt"));
            document.ActiveView = new View3D(document, 1);
            return document;
        }

        public static MyExportContext NewContext(Document document, Application app = null)
        {
            // Shapes are reused through this singleton across contexts, so it is cleared first;
            // otherwise shapes from an earlier test could be matched and given old indices.
            ReuseShapeManger.GetInstance().Dispose();
            // Without an app, a fresh Application is used, whose asset library starts empty.
            return new MyExportContext(app ?? new Application(), document, Path.GetDirectoryName(document.PathName));
        }

        /// <summary>
        /// 在 z 高处的 1×1 英尺水平面
        /// </summary>
        public static Mesh Quad(int materialId, double z = 0)
        {
            XYZ[] vertices = { new XYZ(0, 0, z), new XYZ(1, 0, z), new XYZ(1, 1, z), new XYZ(0, 1, z) };
            // Triangles 0-1-2 and 0-2-3 split the square along its diagonal and share the given
            // material id.
            return new Mesh(vertices, new[] { 0, 1, 2, 0, 2, 3 }, new ElementId(materialId));
        }

        /// <summary>
        /// 贴图资源，实际尺寸以厘米计
        /// </summary>
        public static Asset Bitmap(string file, double scaleCm = 30.48)
        {
            // The default 30.48 cm is one foot; MaterialTests shows 60.96 cm read back as a scale
            // of 2.
            return new Asset("UnifiedBitmapSchema", "", new AssetProperty[]
            {
                new AssetPropertyString("unifiedbitmap_Bitmap", file),
                new AssetPropertyDistance("unifiedbitmap_RealWorldOffsetX", 0, DisplayUnitType.DUT_CENTIMETERS),
                new AssetPropertyDistance("texture_RealWorldOffsetY", 0, DisplayUnitType.DUT_CENTIMETERS),
                new AssetPropertyDistance("unifiedbitmap_RealWorldScaleX", scaleCm, DisplayUnitType.DUT_CENTIMETERS),
                new AssetPropertyDistance("unifiedbitmap_RealWorldScaleY", scaleCm, DisplayUnitType.DUT_CENTIMETERS)
            });
        }

        /// <summary>
        /// 属性上连着资源
        /// </summary>
        public static AssetProperty Connected(AssetProperty property, params Asset[] assets)
        {
            foreach (Asset asset in assets)
            {
                property.AddConnectedProperty(asset);
            }
            // Returns the same property, so the call can sit inline in an asset's property list.
            return property;
        }

        public static JToken ReadGzip(string path)
        {
            // StreamReader reads the decompressed bytes as UTF-8 by default, and disposing the
            // GZipStream also closes the file stream.
            using (GZipStream stream = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(stream))
            {
                return JToken.Parse(reader.ReadToEnd());
            }
        }

        public static JToken ReadJson(string path)
        {
            return JToken.Parse(File.ReadAllText(path));
        }
    }
}
