// Stand-in for System.Management (WMI) on machines without it: connection options, paths,
// scopes and queries. A scope connects when the repository file (WMI_REPOSITORY) holds its
// namespace; a server named in a path is only echoed back in object paths.
namespace System.Management
{
    /// <summary>
    /// Paths are split on a leading \\server\ part and on the first colon into server, namespace
    /// and relative path. Connecting a scope only consults the repository for its namespace, and
    /// assigning Path marks the scope disconnected.
    /// </summary>
    public enum AuthenticationLevel
    {
        Unchanged = -1,
        Default,
        None,
        Connect,
        Call,
        Packet,
        PacketIntegrity,
        PacketPrivacy
    }

    public class ConnectionOptions
    {
        public AuthenticationLevel Authentication { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Authority { get; set; }
    }

    /// <summary>[\\server\]namespace[:class[.key="value"]]</summary>
    public class ManagementPath
    {
        private readonly string _path;

        public ManagementPath(string path)
        {
            _path = path ?? "";
        }

        internal string Server
        {
            get
            {
                if (!_path.StartsWith(@"\\"))
                    return Environment.MachineName;
                int end = _path.IndexOf('\\', 2);
                string server = end < 0 ? _path.Substring(2) : _path.Substring(2, end - 2);
                return server == "." ? Environment.MachineName : server;
            }
        }

        private string Local
        {
            get
            {
                if (!_path.StartsWith(@"\\"))
                    return _path;
                int end = _path.IndexOf('\\', 2);
                return end < 0 ? "" : _path.Substring(end + 1);
            }
        }

        internal string NamespacePath
        {
            get { int colon = Local.IndexOf(':'); return colon < 0 ? Local : Local.Substring(0, colon); }
        }

        internal string RelativePath
        {
            get { int colon = Local.IndexOf(':'); return colon < 0 ? "" : Local.Substring(colon + 1); }
        }

        public override string ToString()
        {
            return _path;
        }
    }

    public class ManagementScope
    {
        private ManagementPath _path;

        public ManagementScope(string path, ConnectionOptions options)
        {
            _path = new ManagementPath(path);
            Options = options;
        }

        public ConnectionOptions Options { get; set; }
        public bool IsConnected { get; private set; }

        public ManagementPath Path
        {
            get { return _path; }
            set { _path = value; IsConnected = false; }
        }

        public void Connect()
        {
            // Options, with its credentials and authentication level, is never used here, while
            // the library connects with them.
            Repository.Use(doc => Repository.Namespace(doc, _path), false);
            IsConnected = true;
        }
    }

    public abstract class ManagementQuery
    {
        protected ManagementQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; set; }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery(string query)
            : base(query)
        {
        }
    }

    public class EventQuery : ManagementQuery
    {
        public EventQuery(string query)
            : base(query)
        {
        }
    }
}
