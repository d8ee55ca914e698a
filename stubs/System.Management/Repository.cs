// Stand-in for System.Management (WMI) on machines without it: the repository, an XML file named
// by the environment variable WMI_REPOSITORY (see cluster.xml). It answers the queries
// "SELECT * FROM <class> [WHERE <property> = '<value>']" and runs the failover-cluster methods on
// the stored objects, writing the file back and raising the cluster events; a Generic Service
// resource on this machine's node drives its service through the Service Control Manager (the
// stand-in System.ServiceProcess). No file: no namespace.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    /// <summary>
    /// The committed repository differs from real WMI on a few points: PutType.CreateOnly,
    /// DeleteResource, AddDependency, pending states and class inheritance.
    /// </summary>
    internal static class Repository
    {
        private static readonly object Gate = new object();

        private static readonly Regex Select = new Regex(
            @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*('(?:[^'\\]|\\.)*'|""(?:[^""\\]|\\.)*""))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly string[] CimTypes =
            { "string", "reference", "boolean", "uint16", "sint32", "uint32", "uint64" };

        private static readonly Type[] ClrTypes =
            { typeof(string), typeof(string), typeof(bool), typeof(ushort), typeof(int), typeof(uint), typeof(ulong) };

        /// <summary>Runs work on the repository under one lock; save writes it back afterwards.</summary>
        internal static T Use<T>(Func<XDocument, T> work, bool save)
        {
            lock (Gate)
            {
                string file = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
                XDocument doc = !string.IsNullOrEmpty(file) && File.Exists(file) ? XDocument.Load(file) : null;
                T result = work(doc);
                if (save)
                    doc.Save(file);
                return result;
            }
        }

        internal static XElement Namespace(XDocument doc, ManagementPath path)
        {
            XElement ns = doc == null ? null : doc.Root.Elements("namespace").FirstOrDefault(n => Same((string)n.Attribute("name"), path.NamespacePath));
            if (ns == null)
                throw new ManagementException("Invalid namespace");
            return ns;
        }

        internal static List<ManagementObject> Query(ManagementPath scope, string query)
        {
            string[] q = ParseQuery(query);
            return Use(doc =>
            {
                XElement ns = Namespace(doc, scope);
                var path = new ManagementPath(@"\\" + scope.Server + @"\" + (string)ns.Attribute("name"));
                // Only objects whose class attribute equals the queried class match. WMI also
                // returns instances of classes derived from the queried one.
                return ns.Elements("object").Where(o => Same((string)o.Attribute("class"), q[0]) && Matches(o, q))
                         .Select(o => new ManagementObject(path, new XElement(o))).ToList();
            }, false);
        }

        /// <summary>Class, property and literal (without its quotes) of a query; no WHERE: two nulls.</summary>
        internal static string[] ParseQuery(string query)
        {
            Match m = Select.Match(query ?? "");
            if (!m.Success)
                throw new ManagementException("Invalid query");
            string literal = m.Groups[3].Success ? m.Groups[3].Value : null;
            return new[] { m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null, literal == null ? null : literal.Substring(1, literal.Length - 2) };
        }

        /// <summary>A reference property compares as an object path, any other as text.</summary>
        internal static bool Matches(XElement o, string[] query)
        {
            if (query[1] == null)
                return true;
            XElement p = Property(o, query[1]);
            if (p == null)
                return false;
            return (string)p.Attribute("type") == "reference" ? PathKey(p.Value) == PathKey(query[2]) : Same(p.Value, Unescape(query[2]));
        }

        internal static void Put(ManagementObject obj, PutType type)
        {
            Use(doc =>
            {
                XElement ns = Namespace(doc, obj.Scope);
                XElement stored = Find(ns, obj.RelativePath);
                if (stored == null && type == PutType.UpdateOnly)
                    throw new ManagementException("Not found");
                // An existing object is updated even for PutType.CreateOnly, where WMI refuses
                // with an already-exists error; only UpdateOnly is checked here.
                if (stored == null)
                    ns.Add(new XElement(obj.Element));
                else
                    foreach (string name in obj.Changed)
                    {
                        XElement old = Property(stored, name);
                        if (old != null)
                            old.Remove();
                        stored.Add(new XElement(Property(obj.Element, name)));
                    }
                return 0;
            }, true);
        }

        internal static ManagementBaseObject Invoke(ManagementObject target, string method, ManagementBaseObject args)
        {
            var events = new List<ManagementBaseObject>();
            string cls = (string)target.Element.Attribute("class");
            Use(doc =>
            {
                XElement ns = Namespace(doc, target.Scope);
                if (cls == "MSCluster_Resource" && method == "CreateResource")
                {
                    events.Add(CreateResource(ns, args));
                    return 0;
                }
                string self = target.RelativePath;
                XElement o = Find(ns, self);
                if (o == null)
                    throw new ManagementException("Not found");
                switch (cls + "." + method)
                {
                    case "MSCluster_Resource.BringOnline":
                    case "MSCluster_Resource.TakeOffline":
                    case "MSCluster_ResourceGroup.BringOnline":
                    case "MSCluster_ResourceGroup.TakeOffline":
                        SetState(ns, o, method == "BringOnline", events);
                        break;
                    case "MSCluster_Resource.DeleteResource":
                        // The resource and every association referring to it are removed whatever
                        // the resource's state. The cluster refuses to delete a resource that is
                        // not offline.
                        events.Add(Event("MSCluster_EventObjectRemove", o, 4, 0x200, null, null, null));
                        string key = PathKey(self);
                        ns.Elements("object").Where(a => a.Elements("p").Any(p => (string)p.Attribute("type") == "reference" && PathKey(p.Value) == key)).Remove();
                        o.Remove();
                        break;
                    case "MSCluster_Resource.AddPossibleOwner":
                        Link(ns, "MSCluster_ResourceToPossibleOwner", "GroupComponent", self, "PartComponent", Existing(ns, "MSCluster_Node", args["NodeName"]));
                        break;
                    case "MSCluster_Resource.AddDependency":
                        // No check is made that both resources are in the same group, which the
                        // cluster requires of a dependency.
                        Link(ns, "MSCluster_ResourceToDependentResource", "Antecedent", Existing(ns, "MSCluster_Resource", args["Resource"]), "Dependent", self);
                        break;
                    default:
                        throw new ManagementException("Method not found");
                }
                return 0;
            }, true);
            foreach (ManagementBaseObject e in events)
                ManagementEventWatcher.Raise(target.Scope, e);
            var result = new ManagementBaseObject(new XElement("object"));
            result["ReturnValue"] = 0u;
            return result;
        }

        /// <summary>
        /// A new resource, offline, in its group and active on the group's node; it starts with the
        /// private properties its MSCluster_ResourceType object holds.
        /// </summary>
        private static ManagementBaseObject CreateResource(XElement ns, ManagementBaseObject args)
        {
            string group = Existing(ns, "MSCluster_ResourceGroup", args["Group"]);
            XElement type = Find(ns, ObjectPath("MSCluster_ResourceType", (string)args["ResourceType"]));
            if (type == null)
                throw new ManagementException("Not found");
            string name = (string)args["ResourceName"];
            if (Find(ns, ObjectPath("MSCluster_Resource", name)) != null)
                throw new ManagementException("Already exists");
            var resource = new ManagementBaseObject(new XElement("object", new XAttribute("class", "MSCluster_Resource"), new XAttribute("key", "Name")));
            resource["Name"] = name;
            resource["Type"] = Property(type, "Name").Value;
            resource["State"] = 3u;
            resource["SeparateMonitor"] = args["SeparateMonitor"];
            if (Property(type, "PrivateProperties") != null)
                resource["PrivateProperties"] = GetValue(Property(type, "PrivateProperties"));
            ns.Add(resource.Element);
            string path = RelativePath(resource.Element);
            Link(ns, "MSCluster_ResourceGroupToResource", "GroupComponent", group, "PartComponent", path);
            foreach (string node in Linked(ns, "MSCluster_NodeToActiveGroup", "PartComponent", group, "GroupComponent"))
                Link(ns, "MSCluster_NodeToActiveResource", "GroupComponent", node, "PartComponent", path);
            return Event("MSCluster_EventObjectAdd", resource.Element, 4, 0x400, null, null, null);
        }

        /// <summary>Group State 0 online, 1 offline, and its resources follow; resource State 2, 3.</summary>
        private static void SetState(XElement ns, XElement o, bool online, List<ManagementBaseObject> events)
        {
            string path = RelativePath(o);
            bool group = Same((string)o.Attribute("class"), "MSCluster_ResourceGroup");
            // The state jumps straight to its final value. A real cluster passes through Online
            // Pending or Offline Pending first, and can also end in Failed; neither happens here.
            uint state = (group ? 0u : 2u) + (online ? 0u : 1u);
            new ManagementBaseObject(o)["State"] = state;
            string groupPath = group ? path : Linked(ns, "MSCluster_ResourceGroupToResource", "PartComponent", path, "GroupComponent").FirstOrDefault();
            string node = Linked(ns, group ? "MSCluster_NodeToActiveGroup" : "MSCluster_NodeToActiveResource", "PartComponent", path, "GroupComponent").FirstOrDefault();
            if (!group)
                RunService(ns, o, node, online);
            events.Add(Event(group ? "MSCluster_EventGroupStateChange" : "MSCluster_EventResourceStateChange", o, group ? 3u : 4u,
                group ? 0x1000u : 0x100u, state, NameOf(groupPath), NameOf(node)));
            if (group)
                foreach (string resource in Linked(ns, "MSCluster_ResourceGroupToResource", "GroupComponent", path, "PartComponent"))
                    if (Find(ns, resource) != null)
                        SetState(ns, Find(ns, resource), online, events);
        }

        /// <summary>
        /// A Generic Service resource active on this machine's node (its CSName) starts or stops the
        /// service its ServiceName names, as the cluster does; a service that cannot start fails the
        /// call. A service not registered on this machine is not modelled: the state alone changes.
        /// </summary>
        private static void RunService(XElement ns, XElement resource, string node, bool online)
        {
            XElement properties = Property(resource, "PrivateProperties");
            XElement service = properties == null ? null : Property(properties, "ServiceName");
            XElement os = ns.Document.Root.Elements("namespace").Elements("object").FirstOrDefault(o => Same((string)o.Attribute("class"), "Win32_OperatingSystem"));
            if (Property(resource, "Type") == null || !Same(Property(resource, "Type").Value, "Generic Service") || service == null || service.Value.Length == 0 ||
                os == null || Property(os, "CSName") == null || !Same(NameOf(node), Property(os, "CSName").Value))
                return;
            using (var controller = new ServiceProcess.ServiceController(service.Value, "."))
            {
                ServiceProcess.ServiceControllerStatus status;
                try
                {
                    status = controller.Status;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                try
                {
                    if (online && status == ServiceProcess.ServiceControllerStatus.Stopped)
                        controller.Start();
                    else if (!online && status != ServiceProcess.ServiceControllerStatus.Stopped)
                        controller.Stop();
                }
                catch (InvalidOperationException e)
                {
                    throw new ManagementException(e.Message);
                }
            }
        }

        private static ManagementBaseObject Event(string cls, XElement o, uint objectType, uint major, uint? state, string group, string node)
        {
            var e = new ManagementBaseObject(new XElement("object", new XAttribute("class", cls)));
            e["EventObjectName"] = Property(o, "Name").Value;
            e["EventObjectPath"] = RelativePath(o);
            e["EventObjectType"] = objectType;
            e["EventTypeMajor"] = major;
            e["EventTypeMinor"] = 0u;
            e["TIME_CREATED"] = (ulong)DateTime.UtcNow.ToFileTimeUtc();
            if (state != null)
            {
                e["EventNewState"] = state.Value;
                e["EventGroup"] = group;
                e["EventNode"] = node;
            }
            return e;
        }

        /// <summary>The other ends of the associations of class cls whose role refers to path.</summary>
        private static List<string> Linked(XElement ns, string cls, string role, string path, string other)
        {
            string key = PathKey(path);
            return ns.Elements("object").Where(a => Same((string)a.Attribute("class"), cls) && Property(a, role) != null && PathKey(Property(a, role).Value) == key)
                     .Select(a => Property(a, other)).Where(p => p != null).Select(p => p.Value).ToList();
        }

        private static void Link(XElement ns, string cls, string role, string path, string other, string otherPath)
        {
            if (Linked(ns, cls, role, path, other).Any(p => PathKey(p) == PathKey(otherPath)))
                return;
            ns.Add(new XElement("object", new XAttribute("class", cls),
                new XElement("p", new XAttribute("name", role), new XAttribute("type", "reference"), path),
                new XElement("p", new XAttribute("name", other), new XAttribute("type", "reference"), otherPath)));
        }

        private static string Existing(XElement ns, string cls, object name)
        {
            XElement o = Find(ns, ObjectPath(cls, (string)name));
            if (o == null)
                throw new ManagementException("Not found");
            return RelativePath(o);
        }

        private static XElement Find(XElement ns, string path)
        {
            string key = PathKey(path);
            return ns.Elements("object").FirstOrDefault(o => PathKey(RelativePath(o)) == key);
        }

        internal static XElement Property(XElement o, string name)
        {
            return o.Elements("p").FirstOrDefault(p => Same((string)p.Attribute("name"), name));
        }

        /// <summary>Class.Key="value" from the object's key property; the class alone without one.</summary>
        internal static string RelativePath(XElement o)
        {
            string key = (string)o.Attribute("key");
            XElement p = key == null ? null : Property(o, key);
            return (string)o.Attribute("class") + (p == null ? "" : "." + key + "=\"" + p.Value.Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"");
        }

        private static string ObjectPath(string cls, string name)
        {
            return cls + ".Name=\"" + (name ?? "").Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>An object path reduced to compare: no server or namespace, no quotes or escapes, one case.</summary>
        private static string PathKey(string path)
        {
            int eq = path.IndexOf('=');
            string head = eq < 0 ? path : path.Substring(0, eq);
            head = head.Substring(head.LastIndexOf(':') + 1);
            if (eq < 0)
                return head.ToLowerInvariant();
            string value = path.Substring(eq + 1).Trim();
            if (value.Length >= 2 && (value[0] == '"' || value[0] == '\''))
                value = value.Substring(1, value.Length - 2);
            return (head + "=" + Unescape(value)).ToLowerInvariant();
        }

        private static string NameOf(string path)
        {
            if (path == null)
                return null;
            string value = path.Substring(path.IndexOf('=') + 1).Trim();
            return Unescape(value.Substring(1, value.Length - 2));
        }

        private static string Unescape(string text)
        {
            return Regex.Replace(text, @"\\(.)", "$1");
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The value of a property element by its CIM type; an embedded object stays live.</summary>
        internal static object GetValue(XElement p)
        {
            string type = (string)p.Attribute("type");
            if (type == null)
                return null;
            if (type == "object")
                return new ManagementBaseObject(p);
            bool array = type.EndsWith("[]");
            Type clr = ClrTypes[Array.IndexOf(CimTypes, array ? type.Substring(0, type.Length - 2) : type)];
            if (!array)
                return Convert.ChangeType(p.Value, clr, CultureInfo.InvariantCulture);
            List<XElement> values = p.Elements("v").ToList();
            Array result = Array.CreateInstance(clr, values.Count);
            for (int i = 0; i < values.Count; i++)
                result.SetValue(Convert.ChangeType(values[i].Value, clr, CultureInfo.InvariantCulture), i);
            return result;
        }

        /// <summary>Writes a value and its CIM type; a string keeps a reference type.</summary>
        internal static void SetValue(XElement p, object value)
        {
            var embedded = value as ManagementBaseObject;
            if (embedded != null)
            {
                if (embedded.Element != p)
                    p.ReplaceNodes(embedded.Element.Elements("p").Select(e => new XElement(e)).ToList());
                p.SetAttributeValue("type", "object");
                return;
            }
            string old = ((string)p.Attribute("type") ?? "").TrimEnd('[', ']');
            p.RemoveNodes();
            p.SetAttributeValue("type", null);
            if (value == null)
                return;
            var array = value as Array;
            Type clr = array != null ? value.GetType().GetElementType() : value.GetType();
            int index = Array.IndexOf(ClrTypes, clr);
            if (index < 0)
                throw new ManagementException("Type mismatch");
            string type = clr == typeof(string) && old == "reference" ? old : CimTypes[index];
            if (array == null)
            {
                p.SetAttributeValue("type", type);
                p.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
                return;
            }
            p.SetAttributeValue("type", type + "[]");
            foreach (object item in array)
                p.Add(new XElement("v", Convert.ToString(item, CultureInfo.InvariantCulture)));
        }
    }
}
