/*
 * Checks how MaterialManager turns Revit materials into RvtMaterial values: which colour, type,
 * texture and tint it picks, and which default it gives when an element has none. Each test
 * creates materials in a fresh document and builds a context with Host.NewContext. It then asks
 * GetRvtMaterial for the result, passing an element only where the category matters. Colours come
 * out as 0–1 RGBA.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Export.Command;
using Export.Entity;
using Xunit;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Export.Tests
{
    public class MaterialTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own document and folder.
        /// </summary>
        private readonly Document document = Host.NewDocument();

        /// <summary>
        /// 材质颜色 (255, 102, 51)、透明度 25，外观资源为 appearance
        /// </summary>
        private ElementId AddMaterial(int id, Asset appearance)
        {
            // The appearance element takes id + 100, e.g. 601 for material 501; without one,
            // AppearanceAssetId -1 means none.
            if (appearance != null)
            {
                new AppearanceAssetElement(document, id + 100, appearance);
            }
            new Material(document, id) { Color = new Color(255, 102, 51), Transparency = 25, AppearanceAssetId = new ElementId(appearance == null ? -1 : id + 100) };
            return new ElementId(id);
        }

        /// <summary>
        /// The asset name is the schema name MaterialManager reads; GenericSchema comes back as
        /// type generic, with the suffix dropped and the rest lowercased.
        /// </summary>
        private static Asset Schema(string name, params AssetProperty[] properties)
        {
            return new Asset(name, "", properties);
        }

        private static double[] Rgba(RvtColor color)
        {
            return new[] { color.r, color.g, color.b, color.a };
        }

        [Fact]
        public void ElementsWithoutMaterialGetTheDefaultOfTheirCategory()
        {
            ElementId concrete = AddMaterial(501, null);
            MaterialManager materials = Host.NewContext(document).materialManager;
            Element tree = new Element(document, 10) { Category = new Category(-2001360, "植物") };
            Element wall = new Element(document, 11) { Category = new Category(-2000011, "墙") };

            // -2001360 is the plant category, whose default is -100; the wall gets -1.
            Assert.Equal(-100, materials.GetRvtMaterial(tree, ElementId.InvalidElementId).materialId);
            Assert.Equal(-1, materials.GetRvtMaterial(wall, ElementId.InvalidElementId).materialId);
            // An id with no Material element behind it also gets the category default.
            Assert.Equal(-1, materials.GetRvtMaterial(wall, new ElementId(999)).materialId);
            RvtMaterial first = materials.GetRvtMaterial(wall, concrete);
            // Results are cached by material id: the same id returns the same object, even for an
            // element of another category.
            Assert.Same(first, materials.GetRvtMaterial(tree, new ElementId(501)));
        }

        [Fact]
        public void ColourComesFromTheMaterialThenFromItsSchema()
        {
            ElementId plain = AddMaterial(501, null);
            ElementId generic = AddMaterial(502, Schema("GenericSchema", new AssetPropertyDoubleArray4d("generic_diffuse", new[] { 0.1, 0.2, 0.3, 1 })));
            ElementId glass = AddMaterial(503, Schema("GlazingSchema", new AssetPropertyInteger("glazing_transmittance_color", 6), new AssetPropertyDoubleArray4d("glazing_transmittance_map", new[] { 0.4, 0.5, 0.6, 1 })));
            ElementId wood = AddMaterial(504, Schema("HardwoodSchema", new AssetPropertyInteger("hardwood_tint_enabled", 0), new AssetPropertyDoubleArray4d("hardwood_tint_color", new[] { 0.7, 0.7, 0.7, 1 })));
            new Material(document, 505);
            MaterialManager materials = Host.NewContext(document).materialManager;

            // No appearance asset: 255/255, 102/255 and 51/255 give 1, 0.4 and 0.2, and
            // transparency 25 gives alpha 1 - 25/100 = 0.75.
            Assert.Equal(new[] { 1, 0.4, 0.2, 0.75 }, Rgba(materials.GetRvtMaterial(null, plain).color));
            RvtMaterial diffuse = materials.GetRvtMaterial(null, generic);
            Assert.Equal("generic", diffuse.type);
            Assert.Equal(new[] { 0.1, 0.2, 0.3, 1 }, Rgba(diffuse.color));
            // For glazing, the colour is read from glazing_transmittance_map, with alpha 0.15
            // rather than the material's 0.75.
            Assert.Equal(new[] { 0.4, 0.5, 0.6, 0.15 }, Rgba(materials.GetRvtMaterial(null, glass).color));
            // Tint is disabled (0), so the colour falls back to the material's own, while type
            // still comes from the schema.
            RvtMaterial untinted = materials.GetRvtMaterial(null, wood);
            Assert.Equal("hardwood", untinted.type);
            Assert.Equal(new[] { 1, 0.4, 0.2, 0.75 }, Rgba(untinted.color));
            // A Material with nothing set yields this colour.
            Assert.Equal(new[] { 0.98, 0.92, 0.74, 1 }, Rgba(materials.GetRvtMaterial(null, new ElementId(505)).color));
        }

        [Fact]
        public void EmptyAppearanceIsReadFromTheLibraryAssetOfTheSameName()
        {
            Application app = new Application();
            app.get_Assets(AssetType.Appearance).Insert(new Asset("HardwoodSchema", "材质库", new AssetProperty[]
            {
                new AssetPropertyInteger("hardwood_tint_enabled", 1),
                new AssetPropertyDoubleArray4d("hardwood_tint_color", new[] { 0.55, 0.35, 0.2, 1 })
            }));
            // These assets have no properties, so the library asset with the same name and library
            // name is read instead; only 材质库 matches, so 502 gets no schema and type stays null.
            ElementId fromLibrary = AddMaterial(501, new Asset("HardwoodSchema", "材质库", new AssetProperty[0]));
            ElementId otherLibrary = AddMaterial(502, new Asset("HardwoodSchema", "其他库", new AssetProperty[0]));
            // The app holding the library must be handed to the context.
            MaterialManager materials = Host.NewContext(document, app).materialManager;

            Assert.Equal(new[] { 0.55, 0.35, 0.2, 1 }, Rgba(materials.GetRvtMaterial(null, fromLibrary).color));
            Assert.Null(materials.GetRvtMaterial(null, otherLibrary).type);
        }

        [Fact]
        public void TextureIsTheFirstBitmapThatIsNoBumpAndTintNeedsATexture()
        {
            // The bump map's bitmap is passed over for the diffuse one, whose stored path loses
            // its |0 suffix; 60.96 cm ÷ 30.48 gives a scale of 2.
            ElementId textured = AddMaterial(501, Schema("GenericSchema",
                Host.Connected(new AssetPropertyDoubleArray4d("generic_bump_map", new double[] { 0, 0, 0, 1 }), Host.Bitmap("1/Mats/grain.png")),
                Host.Connected(new AssetPropertyDoubleArray4d("generic_diffuse", new[] { 0.1, 0.2, 0.3, 1 }), Host.Bitmap("1/Mats/cherry.png|0", 60.96)),
                new AssetPropertyBoolean("common_Tint_toggle", true),
                new AssetPropertyDoubleArray4d("common_Tint_color", new[] { 0.9, 0.8, 0.7, 1 })));
            ElementId tintOnly = AddMaterial(502, Schema("GenericSchema",
                new AssetPropertyBoolean("common_Tint_toggle", true),
                new AssetPropertyDoubleArray4d("common_Tint_color", new[] { 0.9, 0.8, 0.7, 1 })));
            ElementId bumpFirst = AddMaterial(503, Schema("GenericSchema",
                Host.Connected(new AssetPropertyDoubleArray4d("generic_diffuse", new[] { 0.1, 0.2, 0.3, 1 }), Host.Bitmap("1/Mats/oak_bump.png"), Host.Bitmap("1/Mats/oak.png"))));
            ElementId bumpOnly = AddMaterial(504, Schema("GenericSchema",
                Host.Connected(new AssetPropertyDoubleArray4d("generic_diffuse", new[] { 0.1, 0.2, 0.3, 1 }), Host.Bitmap("1/Mats/oak.bump.jpg"))));
            MaterialManager materials = Host.NewContext(document).materialManager;

            RvtMaterial cherry = materials.GetRvtMaterial(null, textured);
            Assert.Equal("1/Mats/cherry.png", cherry.texture.texture);
            Assert.Equal(2, cherry.texture.realWorldScaleX, 9);
            Assert.Equal(new[] { 0.9, 0.8, 0.7, 1 }, Rgba(cherry.tint));
            // GetRealUV divides each coordinate by the texture's scale, and both scales are 2: (4,
            // 1) / 2 = (2, 0.5).
            double[] uv = materials.GetRealUV(new UV(4, 1), cherry);
            Assert.Equal(2, uv[0], 9);
            Assert.Equal(0.5, uv[1], 9);
            // The tint toggle is on but there is no bitmap, so tint stays null.
            Assert.Null(materials.GetRvtMaterial(null, tintOnly).tint);
            // Two bitmaps sit on generic_diffuse: oak_bump.png is taken as a bump and skipped, so
            // oak.png wins.
            Assert.Equal("1/Mats/oak.png", materials.GetRvtMaterial(null, bumpFirst).texture.texture);
            // Its only bitmap, oak.bump.jpg, counts as a bump, so no texture is set.
            Assert.Null(materials.GetRvtMaterial(null, bumpOnly).texture);
        }
    }
}
