// Stand-in (替身) for the host program Revit, not Revit itself: 宿主程序 Revit 的 Autodesk.Revit.DB.Visual（外观资源及其属性），只含插件调用的成员。
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Visual
{
    public enum AssetPropertyType
    {
        Boolean,
        Integer,
        Double1,
        Double4,
        String,
        Distance,
        Asset
    }

    public class AssetProperty
    {
        private readonly List<AssetProperty> connectedProperties = new List<AssetProperty>();

        public AssetProperty(string name, AssetPropertyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public AssetPropertyType Type { get; }

        public int NumberOfConnectedProperties
        {
            get { return connectedProperties.Count; }
        }

        public AssetProperty GetConnectedProperty(int index)
        {
            return connectedProperties[index];
        }

        /// <summary>替身：给属性连上一个资源（如贴图）</summary>
        public void AddConnectedProperty(AssetProperty property)
        {
            // Revit's AssetProperty has no such method, since it connects assets inside an
            // appearance edit scope; this stub appends any property to the list with no check.
            connectedProperties.Add(property);
        }
    }

    public class Asset : AssetProperty
    {
        private readonly List<AssetProperty> properties;

        public Asset(string name, string libraryName, IEnumerable<AssetProperty> properties) : base(name, AssetPropertyType.Asset)
        {
            LibraryName = libraryName;
            this.properties = properties.ToList();
        }

        public string LibraryName { get; }

        public AssetType AssetType
        {
            // Always Appearance in this stub, whatever the schema; in Revit this value reports the
            // asset's own type.
            get { return AssetType.Appearance; }
        }

        public int Size
        {
            get { return properties.Count; }
        }

        public AssetProperty this[int index]
        {
            get { return properties[index]; }
        }

        public AssetProperty this[string name]
        {
            get { return properties.FirstOrDefault(p => p.Name == name); }
        }
    }

    public class AssetPropertyString : AssetProperty
    {
        public AssetPropertyString(string name, string value) : base(name, AssetPropertyType.String)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class AssetPropertyBoolean : AssetProperty
    {
        public AssetPropertyBoolean(string name, bool value) : base(name, AssetPropertyType.Boolean)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class AssetPropertyInteger : AssetProperty
    {
        public AssetPropertyInteger(string name, int value) : base(name, AssetPropertyType.Integer)
        {
            Value = value;
        }

        public int Value { get; }
    }

    public class AssetPropertyDouble : AssetProperty
    {
        public AssetPropertyDouble(string name, double value) : base(name, AssetPropertyType.Double1)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public class AssetPropertyDistance : AssetProperty
    {
        public AssetPropertyDistance(string name, double value, DisplayUnitType displayUnitType) : base(name, AssetPropertyType.Distance)
        {
            Value = value;
            DisplayUnitType = displayUnitType;
        }

        public double Value { get; }
        public DisplayUnitType DisplayUnitType { get; }
    }

    public class AssetPropertyDoubleArray4d : AssetProperty
    {
        private readonly double[] values;

        public AssetPropertyDoubleArray4d(string name, IList<double> values) : base(name, AssetPropertyType.Double4)
        {
            this.values = values.ToArray();
        }

        public IList<double> GetValueAsDoubles()
        {
            return values;
        }
    }
}
