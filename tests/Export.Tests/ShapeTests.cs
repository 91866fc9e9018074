/*
 * Tests the shape and product side of the export: shape reuse in RvtBim, products and the region
 * from ProductManager, feet-to-metre conversion in CommonTools and AreaVolumev, and the level
 * tree. Inputs are in Revit's feet. Expected values are those inputs times 0.3048, its square or
 * its cube, rounded to four decimals.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Export.Biz;
using Export.Command;
using Export.Entity;
using Export.ReuseShape;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Export.Tests
{
    public class ShapeTests
    {
        /// <summary>
        /// One triangle with the given material id; shapes differing only in material id count as
        /// different.
        /// </summary>
        private static RvtShape Shape(int materialId)
        {
            RvtShape shape = new RvtShape();
            RvtFace face = new RvtFace { materialId = materialId, vCount = 3 };
            face.v.AddRange(new double[] { 0, 0, 0, 1, 0, 0, 1, 1, 0 });
            shape.AddFace(face);
            return shape;
        }

        [Fact]
        public void IdenticalShapesOfOneCategoryAreStoredOnceUntilDisposed()
        {
            // Reuse state lives in the ReuseShapeManger singleton, not in RvtBim, so it is cleared
            // first to drop shapes from earlier tests.
            ReuseShapeManger.GetInstance().Dispose();
            RvtBim bim = new RvtBim();

            // AddShape returns (index in shapes, reused). A repeat in the same category reuses
            // index 0 and a new material gets index 1. The same shape in category -2000080 is new
            // again at index 2.
            Assert.Equal(Tuple.Create(0, false), bim.AddShape(Shape(1), -2000011));
            Assert.Equal(Tuple.Create(0, true), bim.AddShape(Shape(1), -2000011));
            Assert.Equal(Tuple.Create(1, false), bim.AddShape(Shape(2), -2000011));
            Assert.Equal(Tuple.Create(2, false), bim.AddShape(Shape(1), -2000080));
            Assert.Equal(3, bim.shapes.Count);

            // After Dispose, a new RvtBim starts from index 0 with nothing to reuse.
            ReuseShapeManger.GetInstance().Dispose();
            Assert.Equal(Tuple.Create(0, false), new RvtBim().AddShape(Shape(1), -2000011));
        }

        [Fact]
        public void ProductsAreMadeOncePerElementWithCategoryAndRegion()
        {
            Document document = Host.NewDocument();
            Element wall = new Element(document, 10) { Category = new Category(-2000011, "墙") };
            wall.Meshes.Add(Host.Quad(-1, 10));
            Element loose = new Element(document, 11);
            loose.Meshes.Add(new Mesh(new[] { new XYZ(-5, 2, 0), new XYZ(0, 3, 0), new XYZ(0, 2, 1) }, new[] { 0, 1, 2 }, ElementId.InvalidElementId));
            Element empty = new Element(document, 12);
            MyExportContext context = Host.NewContext(document);

            // A second call for the same element returns the cached product.
            RvtProduct product = context.productManager.ExportProduct(wall);
            Assert.Same(product, context.productManager.ExportProduct(wall));
            Assert.Equal(-2000011, product.catId);
            // An element with no category gives catId -1.
            Assert.Equal(-1, context.productManager.ExportProduct(loose).catId);
            // An element with no meshes still adds a product here, making three.
            context.productManager.ExportProduct(empty);
            Assert.Equal(3, context.rvtBim.products.Count);

            // The region covers all mesh vertices in feet: x from -5 (loose) to 1 (wall), y 0 to
            // 3, z 0 to 10. Times 0.3048, that gives -1.524 to 0.3048, 0 to 0.9144 and 0 to 3.048.
            context.rvtBim.BBoxToMeter();
            Assert.Equal(new[] { -1.524, 0, 0 }, new[] { context.rvtBim.region.min.x, context.rvtBim.region.min.y, context.rvtBim.region.min.z });
            Assert.Equal(new[] { 0.3048, 0.9144, 3.048 }, new[] { context.rvtBim.region.max.x, context.rvtBim.region.max.y, context.rvtBim.region.max.z });
        }

        [Fact]
        public void LengthsAreasAndVolumesAreInMetres()
        {
            // 20 ft × 0.3048 = 6.096, and a third of a foot is 0.1016 m.
            Assert.Equal(6.096, CommonTools.GetMeter(20));
            Assert.Equal(0.1016, CommonTools.GetMeter(1.0 / 3));
            Document document = Host.NewDocument();
            Element wall = new Element(document, 10);
            // 100 ft² is 9.290304 m² and 100 ft³ is 2.8316846… m³, kept to four decimals as 9.2903
            // and 2.8317.
            wall.Parameters[BuiltInParameter.HOST_AREA_COMPUTED] = new Parameter(100);
            wall.Parameters[BuiltInParameter.HOST_VOLUME_COMPUTED] = new Parameter(100);
            AreaVolumev measured = new AreaVolumev();
            measured.GetData(wall);
            Assert.Equal(9.2903, measured.Area);
            Assert.Equal(2.8317, measured.Volumev);
            AreaVolumev none = new AreaVolumev();
            // Without the computed area parameter, the area stays 0.
            none.GetData(new Element(document, 11));
            Assert.Equal(0, none.Area);
        }

        [Fact]
        public void ElementsGoUnderTheirLevelAndTheRestUnderOther()
        {
            Document document = Host.NewDocument();
            new Level(document, 311) { Name = "标高 1" };
            Element onLevel = new Element(document, 10) { LevelId = new ElementId(311) };
            // 999 names no Level in the document, so this element goes under -1 together with the
            // one that has no level.
            Element onMissingLevel = new Element(document, 11) { LevelId = new ElementId(999) };
            Element noLevel = new Element(document, 12);
            MyExportContext context = Host.NewContext(document);

            foreach (Element element in new[] { onLevel, onMissingLevel, noLevel })
            {
                context.treeManager.AddElement(element);
            }
            string dir = Path.GetDirectoryName(document.PathName);
            // Save writes tree.json into the given folder.
            context.treeManager.Save(dir);

            JToken tree = Host.ReadJson(Path.Combine(dir, "tree.json"));
            // A level node has type 1.
            Assert.Equal(1, (int)tree["311"]["type"]);
            Assert.Equal(new[] { 10 }, tree["311"]["children"].Select(c => (int)c["id"]));
            Assert.Equal(new[] { 11, 12 }, tree["-1"]["children"].Select(c => (int)c["id"]));
        }
    }
}
