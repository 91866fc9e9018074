// Stand-in (替身) for the host program Revit, not Revit itself: 宿主程序 Revit 的 Autodesk.Revit.DB（元素、文档、几何、单位），只含插件调用的成员；Revit 本身不在此处，也不重建。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public static bool operator ==(ElementId a, ElementId b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.IntegerValue == b.IntegerValue);
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as ElementId;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }
    }

    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ p)
        {
            return new XYZ(X + p.X, Y + p.Y, Z + p.Z);
        }

        public XYZ Subtract(XYZ p)
        {
            return new XYZ(X - p.X, Y - p.Y, Z - p.Z);
        }

        public XYZ Multiply(double s)
        {
            return new XYZ(X * s, Y * s, Z * s);
        }

        public XYZ CrossProduct(XYZ p)
        {
            return new XYZ(Y * p.Z - Z * p.Y, Z * p.X - X * p.Z, X * p.Y - Y * p.X);
        }

        public XYZ Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z);
            return length == 0 ? this : Multiply(1 / length);
        }
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    public class Transform
    {
        public static Transform Identity
        {
            get { return new Transform(); }
        }

        public XYZ BasisX { get; set; } = new XYZ(1, 0, 0);
        public XYZ BasisY { get; set; } = new XYZ(0, 1, 0);
        public XYZ BasisZ { get; set; } = new XYZ(0, 0, 1);
        public XYZ Origin { get; set; } = XYZ.Zero;

        public XYZ OfVector(XYZ v)
        {
            return BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z));
        }

        public XYZ OfPoint(XYZ p)
        {
            return Origin.Add(OfVector(p));
        }

        public Transform Multiply(Transform right)
        {
            return new Transform { BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ), Origin = OfPoint(right.Origin) };
        }
    }

    /// <summary>
    /// 替身文档：按加入的次序持有元素，视图即遍历全部元素。
    /// </summary>
    public class Document
    {
        internal readonly List<Element> elements = new List<Element>();

        public Document(string pathName)
        {
            PathName = pathName;
            Title = Path.GetFileNameWithoutExtension(pathName);
        }

        public string Title { get; }
        public string PathName { get; }
        public View ActiveView { get; set; }

        public Element GetElement(ElementId id)
        {
            return elements.FirstOrDefault(e => e.Id == id);
        }
    }

    public class Category
    {
        public Category(int id, string name)
        {
            Id = new ElementId(id);
            Name = name;
        }

        public ElementId Id { get; }
        public string Name { get; }
    }

    public enum BuiltInParameter
    {
        HOST_AREA_COMPUTED,
        HOST_VOLUME_COMPUTED
    }

    public class Parameter
    {
        private readonly double value;

        public Parameter(double value)
        {
            this.value = value;
        }

        public double AsDouble()
        {
            return value;
        }
    }

    public class Element
    {
        public Element(Document document, int id)
        {
            Document = document;
            Id = new ElementId(id);
            // Creating an element in this stub adds it to the document's list; Revit's Element has
            // no public constructor, and elements are created through the document.
            document.elements.Add(this);
        }

        public ElementId Id { get; }
        public Document Document { get; }
        public string Name { get; set; } = "";
        public Category Category { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        /// <summary>替身：元素自身的网格（项目坐标，英尺）</summary>
        public IList<Mesh> Meshes { get; } = new List<Mesh>();

        /// <summary>替身：文档里存的参数值（内部单位）</summary>
        public IDictionary<BuiltInParameter, Parameter> Parameters { get; } = new Dictionary<BuiltInParameter, Parameter>();

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            Parameter parameter;
            Parameters.TryGetValue(parameterId, out parameter);
            return parameter;
        }

        /// <summary>
        /// The view argument is ignored here, and the box spans the element's world mesh points, or
        /// is null when there are none; Revit returns a view-specific box for a non-null view.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            BoundingBoxXYZ box = null;
            foreach (XYZ p in WorldPoints())
            {
                box = box == null ? new BoundingBoxXYZ { Min = p, Max = p } : new BoundingBoxXYZ
                {
                    Min = new XYZ(Math.Min(box.Min.X, p.X), Math.Min(box.Min.Y, p.Y), Math.Min(box.Min.Z, p.Z)),
                    Max = new XYZ(Math.Max(box.Max.X, p.X), Math.Max(box.Max.Y, p.Y), Math.Max(box.Max.Z, p.Z))
                };
            }
            return box;
        }

        internal virtual IEnumerable<XYZ> WorldPoints()
        {
            return Meshes.SelectMany(m => m.Vertices);
        }
    }

    public class Level : Element
    {
        public Level(Document document, int id) : base(document, id)
        {
        }
    }

    public class View : Element
    {
        public View(Document document, int id) : base(document, id)
        {
        }
    }

    public class View3D : View
    {
        public View3D(Document document, int id) : base(document, id)
        {
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class Material : Element
    {
        public Material(Document document, int id) : base(document, id)
        {
        }

        public Color Color { get; set; }
        public int Transparency { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
    }

    public class AppearanceAssetElement : Element
    {
        private readonly Visual.Asset renderingAsset;

        public AppearanceAssetElement(Document document, int id, Visual.Asset renderingAsset) : base(document, id)
        {
            this.renderingAsset = renderingAsset;
        }

        public Visual.Asset GetRenderingAsset()
        {
            return renderingAsset;
        }
    }

    /// <summary>
    /// 族类型：Meshes 为族自身坐标下的几何；IsRpc 为真时是 RPC 内容（如植物），导出时只给 RPC 节点。
    /// </summary>
    public class FamilySymbol : Element
    {
        public FamilySymbol(Document document, int id) : base(document, id)
        {
        }

        public bool IsRpc { get; set; }
    }

    public class FamilyInstance : Element
    {
        private readonly Transform transform;

        public FamilyInstance(Document document, int id, FamilySymbol symbol, Transform transform) : base(document, id)
        {
            Symbol = symbol;
            this.transform = transform;
        }

        public FamilySymbol Symbol { get; }

        public Transform GetTransform()
        {
            return transform;
        }

        public GeometryElement GetOriginalGeometry(Options options)
        {
            // The options argument, including DetailLevel, is ignored, and the symbol's meshes are
            // returned as they are; Revit honours the options' detail level.
            return new GeometryElement(Symbol.Meshes);
        }

        internal override IEnumerable<XYZ> WorldPoints()
        {
            return Symbol.Meshes.SelectMany(m => m.Vertices).Select(transform.OfPoint);
        }
    }

    public class RevitLinkInstance : Element
    {
        private readonly Document linkDocument;
        private readonly Transform transform;

        public RevitLinkInstance(Document document, int id, Document linkDocument, Transform transform) : base(document, id)
        {
            this.linkDocument = linkDocument;
            this.transform = transform;
        }

        public Document GetLinkDocument()
        {
            return linkDocument;
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }

    public class ElementSet
    {
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class FilteredElementCollector
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.elements;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public IList<Element> ToElements()
        {
            return elements.ToList();
        }
    }

    public enum ViewDetailLevel
    {
        Coarse,
        Medium,
        Fine
    }

    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public abstract class GeometryObject
    {
    }

    public class Point : GeometryObject
    {
    }

    public class Reference
    {
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        public GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = objects.ToList();
        }

        public IEnumerator<GeometryObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class MeshTriangle
    {
        private readonly uint[] indices;

        internal MeshTriangle(uint[] indices)
        {
            this.indices = indices;
        }

        public uint get_Index(int index)
        {
            return indices[index];
        }
    }

    public class Mesh : GeometryObject
    {
        private readonly IList<int> triangleIndices;

        /// <param name="triangleIndices">每三个顶点序号为一个三角形</param>
        public Mesh(IList<XYZ> vertices, IList<int> triangleIndices, ElementId materialElementId)
        {
            Vertices = vertices;
            this.triangleIndices = triangleIndices;
            MaterialElementId = materialElementId;
        }

        public IList<XYZ> Vertices { get; }
        public ElementId MaterialElementId { get; }

        public int NumTriangles
        {
            get { return triangleIndices.Count / 3; }
        }

        public MeshTriangle get_Triangle(int index)
        {
            return new MeshTriangle(new[] { (uint)triangleIndices[3 * index], (uint)triangleIndices[3 * index + 1], (uint)triangleIndices[3 * index + 2] });
        }
    }

    public enum DisplayUnitType
    {
        DUT_METERS,
        DUT_CENTIMETERS,
        DUT_MILLIMETERS,
        DUT_DECIMAL_FEET,
        DUT_DECIMAL_INCHES,
        DUT_SQUARE_METERS,
        DUT_CUBIC_METERS
    }

    /// <summary>
    /// 单位换算：内部单位是英尺（面积平方英尺，体积立方英尺）。
    /// </summary>
    public static class UnitUtils
    {
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit)
        {
            int power;
            double metres = Metres(displayUnit, out power);
            return value * Math.Pow(0.3048, power) / metres;
        }

        public static double Convert(double value, DisplayUnitType currentDisplayUnit, DisplayUnitType desiredDisplayUnit)
        {
            int power;
            return value * Metres(currentDisplayUnit, out power) / Metres(desiredDisplayUnit, out power);
        }

        // 一个单位合多少米（平方米、立方米），power 为维数
        private static double Metres(DisplayUnitType unit, out int power)
        {
            power = unit == DisplayUnitType.DUT_SQUARE_METERS ? 2 : unit == DisplayUnitType.DUT_CUBIC_METERS ? 3 : 1;
            switch (unit)
            {
                case DisplayUnitType.DUT_CENTIMETERS: return 0.01;
                case DisplayUnitType.DUT_MILLIMETERS: return 0.001;
                case DisplayUnitType.DUT_DECIMAL_FEET: return 0.3048;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 0.0254;
                default: return 1;
            }
        }
    }

    public enum AssetType
    {
        Appearance
    }

    public class AssetSet : IEnumerable
    {
        private readonly List<Visual.Asset> assets = new List<Visual.Asset>();

        public bool Insert(Visual.Asset asset)
        {
            // Insert always adds the asset and returns true here, even for an asset already in the
            // set; Revit's set returns false for a duplicate.
            assets.Add(asset);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return assets.GetEnumerator();
        }
    }
}
