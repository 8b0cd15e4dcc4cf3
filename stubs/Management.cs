// Stand-in for WMI (System.Management), a Windows service that this machine lacks: Mono's
// System.Management throws as soon as ConnectionOptions is touched. It holds only the members that
// ProcessConnection and COMPortInfo call, and answers a Win32_SerialPort query with the serial
// devices found in /dev, pseudo-terminals included.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public enum ImpersonationLevel { Default, Impersonate }

    public enum AuthenticationLevel { Default }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath(string path) { }
    }

    public class ManagementScope
    {
        public ManagementPath Path { get; set; }
        public ConnectionOptions Options { get; set; }

        /// <summary>
        /// The local machine's namespace is always there, so there is nothing to connect to.
        /// </summary>
        public void Connect() { }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; private set; }
    }

    public class ManagementObject : Dictionary<string, object> { }

    public class ManagementObjectSearcher
    {
        ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.query = query; }

        public List<ManagementObject> Get()
        {
            if (!Regex.IsMatch(query.QueryString, @"\bFROM\s+Win32_SerialPort\b", RegexOptions.IgnoreCase))
                throw new NotSupportedException("Only Win32_SerialPort is served: " + query.QueryString);
            List<ManagementObject> ports = new List<ManagementObject>();
            List<string> paths = new List<string>();
            foreach (string pattern in new string[] { "ttyS*", "ttyUSB*", "ttyACM*" })
                paths.AddRange(Directory.GetFiles("/dev", pattern));
            if (Directory.Exists("/dev/pts"))
                foreach (string pts in Directory.GetFiles("/dev/pts"))
                    if (Regex.IsMatch(Path.GetFileName(pts), @"^\d+$")) paths.Add(pts);
            foreach (string path in paths)
            {
                ManagementObject port = new ManagementObject();
                port["DeviceID"] = path;
                port["Caption"] = (path.StartsWith("/dev/pts/") ? "Pseudo-terminal " : "Serial port ") + path;
                ports.Add(port);
            }
            return ports;
        }
    }
}
