/*
 * Keeps one RvtProduct per Revit element, created on first export and cached by element id. Each
 * new product is registered in the shared RvtBim held by the export context, and its box grows the
 * model's overall region. Geometry exporters later look the product up with GetProduct, attach
 * shape instances to it, and use SetTransform to store the placement as a flat 4x4 matrix.
 * ExportProduct must therefore run for an element before its geometry is exported.
 */
using Autodesk.Revit.DB;
using Export.Biz;
using Export.Entity;
using Export.ReuseShape;
using System.Collections.Generic;

namespace Export.Command
{
    public class ProductManager
    {
        private MyExportContext context;
        /// <summary>
        /// Keyed by the element's integer id, so each element is added to rvtBim.products only
        /// once.
        /// </summary>
        private Dictionary<int, RvtProduct> productMap = new Dictionary<int, RvtProduct>();
        public ProductManager(MyExportContext context)
        {
            this.context = context;
        }
        /// <summary>
        /// 导出element为product
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public RvtProduct ExportProduct(Element element)
        {
            RvtProduct product = null;
            if (element == null)
            {
                return null;
            }
            productMap.TryGetValue(element.Id.IntegerValue, out product);
            if (product == null)
            {
                product = new RvtProduct();
                product.id = element.Id.IntegerValue;
                // Elements with no category get the integer value of InvalidElementId.
                product.catId = element.Category != null ? element.Category.Id.IntegerValue : ElementId.InvalidElementId.IntegerValue;
                productMap.Add(product.id, product);
                context.rvtBim.products.Add(product);

                // The box is taken for the document's active view and stored in raw internal
                // coordinates, not passed through GetMeter. An element with no box in that view
                // leaves the region unchanged.
                BoundingBoxXYZ box = element.get_BoundingBox(element.Document.ActiveView);
                if (box != null)
                {
                    RvtBounds bounds = new RvtBounds(new Point(box.Min.X, box.Min.Y, box.Min.Z), new Point(box.Max.X, box.Max.Y, box.Max.Z));
                    if (context.rvtBim.region == null)
                    {
                        context.rvtBim.region = bounds;
                    }
                    else
                    {
                        context.rvtBim.region.Union(bounds);
                    }
                }
            }
            return product;
        }

        /// <summary>
        /// 获取element 的product节点
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public RvtProduct GetProduct(Element element)
        {
            // Returns only products already created by ExportProduct; any other element yields
            // null. The element must not be null.
            RvtProduct product = null;
            productMap.TryGetValue(element.Id.IntegerValue, out product);
            if (product != null)
            {
                return product;
            }
            return null;
        }
        /// <summary>
        /// 设置变换矩阵
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="transform"></param>
        public void SetTransform(RvtShapeInstance instance, Transform transform)
        {
            if (transform != null)
            {
                instance.matrix = GetInstanceTransform(transform);
            }
        }
        /// <summary>
        /// 获取实例的变换矩阵
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        private double[] GetInstanceTransform(Transform transform)
        {

            // Starts as identity. The basis vectors fill indices 0-2, 4-6 and 8-10, and the origin
            // fills 12-14. Indices 3, 7 and 11 stay 0 and index 15 stays 1, so the translation
            // sits in the last group of four (column-major order).
            double[] matrix = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            //旋转矩阵，单位是m
            matrix[0] = CommonTools.GetDecimal(transform.BasisX.X, 5);
            // Basis components are unitless and only rounded to five decimals. Only the origin is
            // converted, so an origin X of 10 ft becomes 3.048.
            matrix[1] = CommonTools.GetDecimal(transform.BasisX.Y, 5);
            matrix[2] = CommonTools.GetDecimal(transform.BasisX.Z, 5);
            matrix[4] = CommonTools.GetDecimal(transform.BasisY.X, 5);
            matrix[5] = CommonTools.GetDecimal(transform.BasisY.Y, 5);
            matrix[6] = CommonTools.GetDecimal(transform.BasisY.Z, 5);
            matrix[8] = CommonTools.GetDecimal(transform.BasisZ.X, 5);
            matrix[9] = CommonTools.GetDecimal(transform.BasisZ.Y, 5);
            matrix[10] = CommonTools.GetDecimal(transform.BasisZ.Z, 5);
            // 平移矩阵，单位是m
            matrix[12] = CommonTools.GetMeter(transform.Origin.X);
            matrix[13] = CommonTools.GetMeter(transform.Origin.Y);
            matrix[14] = CommonTools.GetMeter(transform.Origin.Z);
            return matrix;
        }
    }
}
