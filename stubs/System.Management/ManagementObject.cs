// Stand-in for System.Management (WMI) on machines without it: WMI objects read from the
// repository file (WMI_REPOSITORY). An object is a copy of its <object> element; the indexer reads
// and writes its properties, Put stores the ones written, methods run on the stored objects.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    /// <summary>
    /// Objects wrap an XML element, and property reads and writes go through Repository helpers on
    /// it. Written names are kept in Changed until Put hands the object to Repository.Put.
    /// Searchers connect their scope if needed and wrap Repository.Query results, and method calls
    /// go to Repository.Invoke.
    /// </summary>
    public class ManagementBaseObject : IDisposable
    {
        internal readonly XElement Element;
        internal readonly HashSet<string> Changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(XElement element)
        {
            Element = element;
        }

        public object this[string propertyName]
        {
            get
            {
                XElement property = Repository.Property(Element, propertyName);
                if (property == null)
                    throw new ManagementException("Not found");
                return Repository.GetValue(property);
            }
            set
            {
                XElement property = Repository.Property(Element, propertyName);
                if (property == null)
                    Element.Add(property = new XElement("p", new XAttribute("name", propertyName)));
                Repository.SetValue(property, value);
                Changed.Add(propertyName);
            }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }

        public void Dispose()
        {
        }
    }

    public class PropertyData
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyData(ManagementBaseObject owner, string name)
        {
            _owner = owner;
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return _owner[Name]; }
            set { _owner[Name] = value; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            _owner = owner;
        }

        private List<PropertyData> Items
        {
            get { return _owner.Element.Elements("p").Select(p => new PropertyData(_owner, (string)p.Attribute("name"))).ToList(); }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public void CopyTo(PropertyData[] propertyArray, int index)
        {
            Items.CopyTo(propertyArray, index);
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        /// <summary>The namespace path (with the server), or the class path of a ManagementClass.</summary>
        internal readonly ManagementPath Scope;

        internal ManagementObject(ManagementPath scope, XElement element)
            : base(element)
        {
            Scope = scope;
        }

        internal string RelativePath
        {
            get { return Repository.RelativePath(Element); }
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            // Any method name gives an empty object with no properties, whereas the library
            // returns the method's declared input parameters and throws for an unknown method.
            return new ManagementBaseObject(new XElement("object"));
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return Repository.Invoke(this, methodName, inParameters);
        }

        public void Put()
        {
            Put(new PutOptions());
        }

        public void Put(PutOptions options)
        {
            Repository.Put(this, options.Type);
            Changed.Clear();
        }

        /// <summary>The full path: \\server\namespace:Class.Key="value".</summary>
        public override string ToString()
        {
            return @"\\" + Scope.Server + @"\" + Scope.NamespacePath + ":" + RelativePath;
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
            : this(new ManagementPath(path))
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : this(new ManagementPath(scope.Path + ":" + path))
        {
        }

        private ManagementClass(ManagementPath path)
            : base(path, new XElement("object", new XAttribute("class", path.RelativePath)))
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope _scope;
        private readonly ObjectQuery _query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope;
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            if (!_scope.IsConnected)
                _scope.Connect();
            return new ManagementObjectCollection(Repository.Query(_scope.Path, _query.QueryString));
        }

        public void Dispose()
        {
        }
    }

    public enum PutType
    {
        None = 0,
        UpdateOnly = 1,
        CreateOnly = 2,
        UpdateOrCreate = 3
    }

    public class PutOptions
    {
        public PutOptions()
        {
            Type = PutType.UpdateOrCreate;
        }

        public PutType Type { get; set; }
    }

    public class InvokeMethodOptions
    {
    }

    public class ObjectGetOptions
    {
    }
}
