// Stand-in (替身) for the host program Revit, not Revit itself: 宿主程序 Revit 的 CustomExporter 与 IExportContext 的各个节点；按 Revit 的次序遍历替身文档的视图并回调导出上下文。
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction
    {
        Proceed,
        Skip
    }

    public interface IExportContext
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        /// <summary>
        /// This stub's exporter never calls OnLight, whereas Revit calls it for light sources in
        /// the exported view.
        /// </summary>
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    public class ViewNode
    {
        public int LevelOfDetail { get; set; }
    }

    public class InstanceNode
    {
        private readonly Transform transform;

        internal InstanceNode(Transform transform)
        {
            this.transform = transform;
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }

    public class LinkNode
    {
        private readonly Transform transform;

        internal LinkNode(Transform transform)
        {
            this.transform = transform;
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }

    public class MaterialNode
    {
        internal MaterialNode(ElementId materialId)
        {
            MaterialId = materialId;
        }

        public ElementId MaterialId { get; }
    }

    public class FaceNode
    {
    }

    public class RPCNode
    {
    }

    public class LightNode
    {
    }

    public class PolymeshFacet
    {
        internal PolymeshFacet(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        public int V1 { get; }
        public int V2 { get; }
        public int V3 { get; }
    }

    public enum DistributionOfNormals
    {
        AtEachPoint,
        OnePerFace,
        OnEachFacet
    }

    /// <summary>
    /// 一个面的三角网格：法线取各点相邻三角形的平均，UV 为点在面主方向上的投影（英尺）。
    /// </summary>
    public class PolymeshTopology
    {
        private readonly IList<XYZ> points;
        private readonly List<PolymeshFacet> facets = new List<PolymeshFacet>();
        private readonly XYZ[] normals;
        private readonly List<UV> uvs;

        internal PolymeshTopology(Mesh mesh)
        {
            points = mesh.Vertices;
            normals = points.Select(p => XYZ.Zero).ToArray();
            XYZ total = XYZ.Zero;
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                PolymeshFacet facet = new PolymeshFacet((int)triangle.get_Index(0), (int)triangle.get_Index(1), (int)triangle.get_Index(2));
                facets.Add(facet);
                XYZ normal = points[facet.V2].Subtract(points[facet.V1]).CrossProduct(points[facet.V3].Subtract(points[facet.V1]));
                foreach (int v in new[] { facet.V1, facet.V2, facet.V3 })
                {
                    normals[v] = normals[v].Add(normal);
                }
                total = total.Add(normal);
            }
            double x = Math.Abs(total.X), y = Math.Abs(total.Y), z = Math.Abs(total.Z);
            uvs = points.Select(p => z >= x && z >= y ? new UV(p.X, p.Y) : y >= x ? new UV(p.X, p.Z) : new UV(p.Y, p.Z)).ToList();
        }

        public DistributionOfNormals DistributionOfNormals
        {
            // This stub always reports AtEachPoint, with per-point normals averaged from the
            // adjacent facets; Revit reports the face's actual distribution, which can also be
            // OnePerFace or OnEachFacet.
            get { return DistributionOfNormals.AtEachPoint; }
        }

        public IList<XYZ> GetPoints()
        {
            return points;
        }

        public IList<XYZ> GetNormals()
        {
            return normals.Select(n => n.Normalize()).ToList();
        }

        public IList<UV> GetUVs()
        {
            return uvs;
        }

        public IList<PolymeshFacet> GetFacets()
        {
            return facets;
        }
    }

    /// <summary>
    /// 遍历视图：Start，视图开始，各元素（族实例、链接、网格、RPC），视图结束，Finish。
    /// </summary>
    public class CustomExporter
    {
        private readonly Document document;
        private readonly IExportContext context;

        public CustomExporter(Document document, IExportContext context)
        {
            this.document = document;
            this.context = context;
        }

        public void Export(View3D view)
        {
            if (!context.Start())
            {
                return;
            }
            ViewNode viewNode = new ViewNode();
            if (context.OnViewBegin(viewNode) == RenderNodeAction.Proceed)
            {
                // Every element in the document is walked regardless of what the view shows; Revit
                // exports only what is visible in the view.
                ExportElements(document);
            }
            context.OnViewEnd(view.Id);
            context.Finish();
        }

        // 视图里可见的元素：有自身网格的、族实例和链接（族类型自身不放置）
        private void ExportElements(Document doc)
        {
            foreach (Element element in doc.elements)
            {
                if (!(element is FamilyInstance || element is RevitLinkInstance || (!(element is FamilySymbol) && element.Meshes.Count > 0)))
                {
                    continue;
                }
                if (context.IsCanceled())
                {
                    return;
                }
                if (context.OnElementBegin(element.Id) == RenderNodeAction.Proceed)
                {
                    ExportElement(element);
                }
                context.OnElementEnd(element.Id);
            }
        }

        private void ExportElement(Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            RevitLinkInstance link = element as RevitLinkInstance;
            if (instance != null)
            {
                InstanceNode node = new InstanceNode(instance.GetTransform());
                if (context.OnInstanceBegin(node) == RenderNodeAction.Proceed)
                {
                    if (instance.Symbol.IsRpc)
                    {
                        context.OnRPC(new RPCNode());
                    }
                    else
                    {
                        ExportMeshes(instance.Symbol.Meshes);
                    }
                }
                context.OnInstanceEnd(node);
            }
            else if (link != null)
            {
                LinkNode node = new LinkNode(link.GetTransform());
                if (context.OnLinkBegin(node) == RenderNodeAction.Proceed)
                {
                    ExportElements(link.GetLinkDocument());
                }
                context.OnLinkEnd(node);
            }
            else
            {
                ExportMeshes(element.Meshes);
            }
        }

        private void ExportMeshes(IEnumerable<Mesh> meshes)
        {
            foreach (Mesh mesh in meshes)
            {
                context.OnMaterial(new MaterialNode(mesh.MaterialElementId));
                FaceNode face = new FaceNode();
                if (context.OnFaceBegin(face) == RenderNodeAction.Proceed)
                {
                    context.OnPolymesh(new PolymeshTopology(mesh));
                }
                context.OnFaceEnd(face);
            }
        }
    }
}
