/*
 * Turns a family instance's geometry into shared mesh data. It takes the family's untransformed
 * geometry at fine detail, converts each top-level Mesh into vertex and index arrays in meters,
 * merges them into one RvtShape, and passes that shape to rvtBim.AddShape. The instance's
 * placement is kept separately as the matrix of an RvtShapeInstance added to the element's
 * product. That product must already exist through ProductManager.ExportProduct. Each mesh's
 * material comes from the context's material manager.
 */
using Autodesk.Revit.DB;
using Export.Biz;
using Export.Entity;
using System;
using System.Collections.Generic;

namespace Export.Command
{
    public class RPCManager
    {
        private MyExportContext context;
        private Document document;
        public RPCManager(MyExportContext context)
        {
            this.context = context;
            this.document = context.document;
        }

        /// <summary>
        /// 导出族实例
        /// </summary>
        /// <param name="element"></param>
        public void ExportFamilyInstance(Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            if(instance == null)
            {
                return;
            }
            // Original geometry is in the family's own coordinates. That is why the instance
            // transform is stored on the shape instance instead of being applied to the vertices.
            GeometryElement geometryElement = instance.GetOriginalGeometry(new Options { DetailLevel = ViewDetailLevel.Fine });
            Transform transform = instance.GetTransform();
            RvtProduct product = context.productManager.GetProduct(element);
            if (product == null)
            {
                return;
            }
            RvtShapeInstance shapeInstance =  new RvtShapeInstance();
            context.productManager.SetTransform(shapeInstance, transform);
            RvtShape rvtShape = null;
            // Only Mesh objects directly in the geometry are used; solids and nested geometry
            // instances are skipped. The first non-null mesh shape becomes the result, and the
            // faces of later ones are appended to it.
            foreach (GeometryObject geoObject in geometryElement)
            {
                if (geoObject is Mesh)
                {
                    Mesh mesh = geoObject as Mesh;
                    RvtShape meshShape = ExportMesh(element, mesh, transform);
                    if (rvtShape == null)
                    {
                        rvtShape = meshShape;
                    }
                    else if (meshShape != null)
                    {
                        rvtShape.faces.AddRange(meshShape.faces);
                    }
                }
            }
            // With no usable mesh, neither a shape nor a shape instance is added to the product.
            if (rvtShape == null)
            {
                return;
            }
            // 添加实例形体
            product.shapeInstance.Add(shapeInstance);
            Tuple<int, bool> result = context.rvtBim.AddShape(rvtShape, product.catId);
            // AddShape's first item is used as the mesh id; its second item is not read here.
            shapeInstance.meshId = result.Item1;
        }

        /// <summary>
        /// 导出revit mesh
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private RvtShape ExportMesh(Element element, Mesh mesh, Transform transform = null)
        {
            if (null == mesh || mesh.NumTriangles == 0 || mesh.Vertices.Count == 0)
            {
                return null;
            }
            return ExportShape(element, mesh);
        }

        /// <summary>
        /// 导出形体到shape
        /// </summary>
        /// <param name="element"></param>
        /// <param name="mesh"></param>
        /// <returns></returns>
        public RvtShape ExportShape(Element element, Mesh mesh)
        {
            RvtShape shape = new RvtShape();
            shape.area = -1;
            shape.volumev = -1;
            // Each mesh becomes a single face carrying one material id.
            RvtFace rvtFace = new RvtFace();
            ElementId elementId = mesh.MaterialElementId;
            RvtMaterial rvtMaterial = context.materialManager.GetRvtMaterial(element, elementId);
            rvtFace.materialId = rvtMaterial.materialId;
            SetMesh(mesh, shape, rvtFace, rvtMaterial);
            return shape;
        }
        /// <summary>
        /// 设置shape的mesh数据
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="shape"></param>
        /// <param name="rvtFace"></param>            
        private void SetMesh(Mesh mesh, RvtShape shape, RvtFace rvtFace, RvtMaterial rvtMaterial)
        {
            shape.project = false;
            IList<XYZ> points = mesh.Vertices;
            // vCount is the vertex count, so v ends up with three meter coordinates per vertex.
            // The indices refer to vertex positions, three per triangle. For example, 4 vertices
            // and 2 triangles give 12 values in v and 6 indices.
            rvtFace.vCount = points.Count;
            foreach (XYZ p in points)
            {
                rvtFace.v.Add(CommonTools.GetMeter(p.X));
                rvtFace.v.Add(CommonTools.GetMeter(p.Y));
                rvtFace.v.Add(CommonTools.GetMeter(p.Z));
            }
            // Add the indices
            for (int i = 0; i < mesh.NumTriangles; ++i)
            {
                MeshTriangle meshTriangle = mesh.get_Triangle(i);
                for (int j = 0; j < 3; ++j)
                {
                    int index = (int)meshTriangle.get_Index(j);
                    rvtFace.indices.Add(index);
                }
            }
            shape.AddFace(rvtFace);
        }
    }
}
