using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ExportExample;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Export.Tests
{
    public class ExportJobTests
    {
        [Fact]
        public void CommandExportsTheShippedModelBesideIt()
        {
            // The model and its texture are copied into a fresh folder, so the output lands there
            // rather than in the build output.
            string dir = Host.NewDir();
            string model = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "model");
            File.Copy(Path.Combine(model, "SampleHouse.json"), Path.Combine(dir, "SampleHouse.json"));
            // The texture sits under textures/1/Mats, matching the relative path 1/Mats/cherry.png
            // that the model's material refers to.
            Directory.CreateDirectory(Path.Combine(dir, "textures", "1", "Mats"));
            File.Copy(Path.Combine(model, "textures", "1", "Mats", "cherry.png"), Path.Combine(dir, "textures", "1", "Mats", "cherry.png"));
            string message = "";

            Assert.Equal(Result.Succeeded, Program.Run(Program.Open(Path.Combine(dir, "SampleHouse.json")), ref message));

            // Output goes to a folder named after the model file without its extension.
            string bimDir = Path.Combine(dir, "SampleHouse");
            JToken bim = Host.ReadGzip(Path.Combine(bimDir, "bim.gz"));
            Assert.Equal("SampleHouse", (string)bim["name"]);
            // Eight products in id order; 1001 is in the wall category -2000011.
            Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008 }, bim["products"].Select(p => (int)p["id"]));
            JToken[] products = bim["products"].ToArray();
            Assert.Equal(-2000011, (int)products[0]["catId"]);
            // 两张书桌是同一形体，各有自己的矩阵（平移为米）
            Assert.Equal(7, bim["shapes"].Count());
            Assert.Equal((int)products[3]["shapeInstance"][0]["meshId"], (int)products[4]["shapeInstance"][0]["meshId"]);
            // The translation is 12 ft and 10 ft, giving 3.6576 and 3.048 m in the last four
            // values. The upper-left block maps x onto y and y onto -x, a quarter turn about z.
            Assert.Equal(new[] { 0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 3.6576, 3.048, 0, 1 }, products[4]["shapeInstance"][0]["matrix"].Select(v => (double)v));
            // 墙：两个面，顶点为米，面积体积由参数换算
            JToken wall = bim["shapes"][(int)products[0]["shapeInstance"][0]["meshId"]];
            Assert.Equal(2, wall["faces"].Count());
            // The first two vertices are (0,0,0) and (20 ft, 0, 0) = 6.096 m, so this face runs
            // along x with normal -y.
            Assert.Equal(new[] { 0, 0, 0, 6.096, 0, 0 }, wall["faces"][0]["v"].Take(6).Select(v => (double)v));
            Assert.Equal(new[] { 0, -1.0, 0 }, wall["faces"][0]["normals"].Take(3).Select(v => (double)v));
            // 18.5806 m² is 200 ft² × 0.09290304, and 2.8317 m³ is 100 ft³, the same conversion
            // ShapeTests checks.
            Assert.Equal(18.5806, (double)wall["area"]);
            Assert.Equal(2.8317, (double)wall["volumev"]);
            // 植物是 RPC：取族的原始网格（两片各为一面），缺省绿色材质
            JToken tree = bim["shapes"][(int)products[5]["shapeInstance"][0]["meshId"]];
            Assert.False((bool)tree["project"]);
            Assert.Equal(2, tree["faces"].Count());
            // The id -100 is the plant category's default material.
            Assert.Equal(-100, (int)tree["faces"][0]["materialId"]);
            // The region spans (-10, -10, -1) ft to (40, 30, 17) ft.
            Assert.Equal(new[] { -3.048, -3.048, -0.3048 }, new[] { "x", "y", "z" }.Select(k => (double)bim["region"]["min"][k]));
            Assert.Equal(new[] { 12.192, 9.144, 5.1816 }, new[] { "x", "y", "z" }.Select(k => (double)bim["region"]["max"][k]));

            JToken[] materials = Host.ReadJson(Path.Combine(bimDir, "material.json")).ToArray();
            // Each material used appears once, starting with the two category defaults -1 and
            // -100.
            Assert.Equal(new[] { -1, -100, 501, 504, 502, 503 }, materials.Select(m => (int)m["materialId"]));
            JToken cherry = materials[5];
            Assert.True((bool)cherry["exist"]);
            // The texture is copied next to bim.gz and renamed after the material id 503, keeping
            // its extension.
            Assert.Equal("503.png", (string)cherry["texture"]["file"]);
            Assert.True(File.Exists(Path.Combine(bimDir, "503.png")));
            Assert.Equal(0.9, (double)cherry["tint"]["r"]);

            // tree.json is keyed by level id; elements without a level collect under -1, whose
            // name is 其他.
            JToken levels = Host.ReadJson(Path.Combine(bimDir, "tree.json"));
            Assert.Equal(new[] { 1001, 1002, 1004, 1005, 1006 }, levels["311"]["children"].Select(c => (int)c["id"]));
            Assert.Equal(new[] { 1003, 1007 }, levels["694"]["children"].Select(c => (int)c["id"]));
            Assert.Equal("其他", (string)levels["-1"]["name"]);
            Assert.Equal(new[] { 1008 }, levels["-1"]["children"].Select(c => (int)c["id"]));
        }

        [Fact]
        public void ExportGoesOnWithoutTheTextureLibrary()
        {
            string dir = Host.NewDir();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "model", "SampleHouse.json"), Path.Combine(dir, "SampleHouse.json"));
            UIApplication uiApp = Program.Open(Path.Combine(dir, "SampleHouse.json"));
            string message = "";
            // Deleting under HKLM needs write access to the machine registry.
            string key = "SOFTWARE\\WOW6432Node\\Autodesk\\ADSKTextureLibrary\\1";
            // 先是注册表里没有 LibraryPaths 值，再是连注册表项也没有
            Registry.LocalMachine.OpenSubKey(key, true).DeleteValue("LibraryPaths");
            Assert.Equal(Result.Succeeded, Program.Run(uiApp, ref message));
            Registry.LocalMachine.DeleteSubKeyTree(key);
            Assert.Equal(Result.Succeeded, Program.Run(uiApp, ref message));

            JToken cherry = Host.ReadJson(Path.Combine(dir, "SampleHouse", "material.json"))[5];
            // Without the library, the texture keeps its relative path and exist is false, yet
            // both runs still succeed.
            Assert.Equal("1/Mats/cherry.png", (string)cherry["texture"]["texture"]);
            Assert.False((bool)cherry["exist"]);
        }

        [Fact]
        public void CommandNeedsASaved3DView()
        {
            Document document = Host.NewDocument();
            document.ActiveView = new View(document, 2);
            string message = "";
            // A plain View (id 2) rather than a View3D makes the command fail and set the message.
            Assert.Equal(Result.Failed, Program.Run(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) }, ref message));
            Assert.Equal("请在三维视图中导出", message);

            // An empty PathName counts as an unsaved project, even with a 3D view active.
            Document unsaved = new Document("");
            unsaved.ActiveView = new View3D(unsaved, 1);
            Assert.Equal(Result.Failed, Program.Run(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(unsaved) }, ref message));
            Assert.Equal("请先保存项目", message);
        }

        [Fact]
        public void LinksAreSkippedAndProductsWithoutShapesDropped()
        {
            Document document = Host.NewDocument();
            // Element 10 gets one quad with material -1; the linked document holds another
            // element, also id 10, lifted to z 5.
            new Element(document, 10).Meshes.Add(Host.Quad(-1));
            Document linked = new Document("linked.rvt");
            new Element(linked, 10).Meshes.Add(Host.Quad(-1, 5));
            new RevitLinkInstance(document, 20, linked, Transform.Identity);
            string message = "";

            Assert.Equal(Result.Succeeded, Program.Run(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) }, ref message));

            // The output folder is named Test after the Test.rvt that Host.NewDocument creates.
            JToken bim = Host.ReadGzip(Path.Combine(Path.GetDirectoryName(document.PathName), "Test", "bim.gz"));
            // Only the host document's element 10 remains: the linked element and the link
            // instance 20 add no product, and there is a single shape.
            Assert.Equal(new[] { 10 }, bim["products"].Select(p => (int)p["id"]));
            Assert.Single(bim["shapes"]);
        }
    }
}
