using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Export.Command;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace ExportExample
{
    /// <summary>
    /// 示例宿主：只做 Revit 的那一份事——读模型文件，建替身应用和文档，写贴图库的注册表值，运行导出命令。
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string message = "";
            Result result = Run(Open(args.Length > 0 ? args[0] : "SampleHouse.json"), ref message);
            Console.WriteLine(result + " " + message);
            return result == Result.Succeeded ? 0 : 1;
        }

        /// <summary>
        /// 运行导出命令；导出结束时的提示框由“用户”点掉
        /// </summary>
        public static Result Run(UIApplication uiApp, ref string message)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) => System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close());
                timer.Start();
                return new ExportCommand().Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
            }
        }

        /// <summary>
        /// 打开模型文件：文档位于模型文件处，贴图库目录写入安装程序留下的注册表值
        /// </summary>
        public static UIApplication Open(string modelPath)
        {
            modelPath = Path.GetFullPath(modelPath);
            JObject model = JObject.Parse(File.ReadAllText(modelPath));
            SetTextureLibrary(Path.Combine(Path.GetDirectoryName(modelPath), (string)model["textureLibrary"]));

            Application app = new Application();
            foreach (JObject asset in model["library"])
            {
                app.get_Assets(AssetType.Appearance).Insert(ReadAsset(asset));
            }
            Document document = new Document(modelPath);
            document.ActiveView = new View3D(document, (int)model["view"]["id"]) { Name = (string)model["view"]["name"] };
            foreach (JObject level in model["levels"])
            {
                new Level(document, (int)level["id"]) { Name = (string)level["name"] };
            }
            foreach (JObject m in model["materials"])
            {
                JObject appearance = (JObject)m["appearance"];
                new AppearanceAssetElement(document, (int)appearance["id"], ReadAsset(appearance));
                int[] rgb = m["color"].ToObject<int[]>();
                new Material(document, (int)m["id"])
                {
                    Name = (string)m["name"],
                    Color = new Autodesk.Revit.DB.Color((byte)rgb[0], (byte)rgb[1], (byte)rgb[2]),
                    Transparency = (int)m["transparency"],
                    AppearanceAssetId = new ElementId((int)appearance["id"])
                };
            }
            foreach (JObject s in model["symbols"])
            {
                FamilySymbol symbol = new FamilySymbol(document, (int)s["id"]) { Name = (string)s["name"], IsRpc = (bool?)s["rpc"] ?? false };
                ReadMeshes(s, symbol);
            }
            foreach (JObject e in model["elements"])
            {
                Element element = e["symbol"] == null ? new Element(document, (int)e["id"])
                    : new FamilyInstance(document, (int)e["id"], (FamilySymbol)document.GetElement(new ElementId((int)e["symbol"])), ReadTransform((JObject)e["transform"]));
                element.Name = (string)e["name"];
                element.Category = new Category((int)e["category"]["id"], (string)e["category"]["name"]);
                element.LevelId = new ElementId((int?)e["level"] ?? -1);
                if (e["area"] != null)
                {
                    element.Parameters[BuiltInParameter.HOST_AREA_COMPUTED] = new Parameter((double)e["area"]);
                    element.Parameters[BuiltInParameter.HOST_VOLUME_COMPUTED] = new Parameter((double)e["volume"]);
                }
                ReadMeshes(e, element);
            }
            return new UIApplication(app) { ActiveUIDocument = new UIDocument(document) };
        }

        /// <summary>
        /// 像安装程序那样在注册表里记下贴图库目录
        /// </summary>
        public static void SetTextureLibrary(string folder)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\WOW6432Node\\Autodesk\\ADSKTextureLibrary\\1"))
            {
                key.SetValue("LibraryPaths", folder);
            }
        }

        private static void ReadMeshes(JObject owner, Element element)
        {
            foreach (JObject mesh in owner["meshes"] ?? new JArray())
            {
                element.Meshes.Add(new Mesh(mesh["vertices"].Select(ReadXYZ).ToList(), mesh["triangles"].ToObject<int[]>(), new ElementId((int)mesh["material"])));
            }
        }

        private static XYZ ReadXYZ(JToken p)
        {
            return new XYZ((double)p[0], (double)p[1], (double)p[2]);
        }

        private static Transform ReadTransform(JObject t)
        {
            Transform transform = Transform.Identity;
            transform.Origin = ReadXYZ(t["origin"]);
            if (t["basisX"] != null)
            {
                transform.BasisX = ReadXYZ(t["basisX"]);
                transform.BasisY = ReadXYZ(t["basisY"]);
                transform.BasisZ = ReadXYZ(t["basisZ"]);
            }
            return transform;
        }

        private static Asset ReadAsset(JObject asset)
        {
            return new Asset((string)asset["name"], (string)asset["library"], asset["properties"].Select(p => ReadProperty((JObject)p)));
        }

        private static AssetProperty ReadProperty(JObject p)
        {
            string name = (string)p["name"];
            JToken value = p["value"];
            AssetProperty property;
            switch ((string)p["type"])
            {
                case "string": property = new AssetPropertyString(name, (string)value); break;
                case "bool": property = new AssetPropertyBoolean(name, (bool)value); break;
                case "int": property = new AssetPropertyInteger(name, (int)value); break;
                case "double": property = new AssetPropertyDouble(name, (double)value); break;
                case "color": property = new AssetPropertyDoubleArray4d(name, value.ToObject<double[]>()); break;
                case "distance": property = new AssetPropertyDistance(name, (double)value, (DisplayUnitType)Enum.Parse(typeof(DisplayUnitType), (string)p["unit"])); break;
                default: throw new InvalidDataException("未知的资源属性类型：" + p["type"]);
            }
            foreach (JObject connected in p["connected"] ?? new JArray())
            {
                property.AddConnectedProperty(ReadAsset(connected));
            }
            return property;
        }
    }
}
