// Stand-in for WMI (System.Management) under Mono, which has no WMI. Holds only the types and
// members that RegServerControl.Computer calls, and answers the WMI classes it asks for from this
// machine: /proc, /sys, the network interfaces and the root file system.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace System.Management
{
    /// <summary>
    /// One property of a WMI object.
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(object value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>
    /// The properties of a WMI object; names are compared without case, as WMI does.
    /// </summary>
    public class PropertyDataCollection
    {
        internal readonly Dictionary<string, PropertyData> Items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!Items.TryGetValue(propertyName, out PropertyData data))
                    throw new ArgumentException("Not found: " + propertyName);
                return data;
            }
        }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; internal set; } = new PropertyDataCollection();
        public object this[string propertyName] => GetPropertyValue(propertyName);
        public object GetPropertyValue(string propertyName) => Properties[propertyName].Value;
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string path;

        internal ManagementObject(params (string Name, object Value)[] properties)
        {
            foreach (var property in properties)
                Properties.Items[property.Name] = new PropertyData(property.Value);
        }

        /// <summary>
        /// A path of the form class.key="value"; Get fills the object from that instance.
        /// </summary>
        public ManagementObject(string path) { this.path = path; }

        internal string ClassName => path.Split('.')[0];

        public void Get()
        {
            int dot = path.IndexOf('.'), eq = path.IndexOf('=');
            string key = path.Substring(dot + 1, eq - dot - 1), value = path.Substring(eq + 1).Trim('"');
            ManagementObject found = ThisMachine.Instances(ClassName)
                .FirstOrDefault(mo => string.Equals(mo[key] as string, value, StringComparison.OrdinalIgnoreCase));
            Properties = found?.Properties ?? throw new InvalidOperationException("Not found: " + path);
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : base(path) { }
        public ManagementObjectCollection GetInstances() => new ManagementObjectCollection(ThisMachine.Instances(ClassName));
    }

    public class ManagementObjectCollection
    {
        private readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(items);

        public class ManagementObjectEnumerator : IDisposable
        {
            private readonly List<ManagementObject> items;
            private int index = -1;
            internal ManagementObjectEnumerator(List<ManagementObject> items) { this.items = items; }
            public ManagementBaseObject Current => items[index];
            public bool MoveNext() => ++index < items.Count;
            public void Dispose() { }
        }
    }

    /// <summary>
    /// The instances of the WMI classes that Computer reads, taken from this machine.
    /// </summary>
    internal static class ThisMachine
    {
        internal static List<ManagementObject> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    return new List<ManagementObject> { new ManagementObject(("ProcessorId", ProcessorId())) };
                case "win32_networkadapterconfiguration":
                    return NetworkInterface.GetAllNetworkInterfaces().Select(Adapter).ToList();
                case "win32_diskdrive":
                    return Directory.GetFileSystemEntries("/sys/block")
                        .Select(d => Path.Combine(d, "device", "model")).Where(File.Exists)
                        .Select(f => new ManagementObject(("Model", File.ReadAllText(f).Trim()))).ToList();
                case "win32_computersystem":
                    string arch = RuntimeInformation.OSArchitecture.ToString().ToUpperInvariant();
                    string kb = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(' ').Where(w => w != "").ElementAt(1);
                    return new List<ManagementObject> { new ManagementObject(
                        ("SystemType", (arch == "X64" ? "x64" : arch) + "-based PC"), ("TotalPhysicalMemory", ulong.Parse(kb) * 1024)) };
                case "win32_logicaldisk":
                    return new List<ManagementObject> { new ManagementObject(("DeviceID", "C:"), ("VolumeSerialNumber", RootSerialNumber())) };
                default:
                    throw new ArgumentException("Invalid class: " + className);
            }
        }

        /// <summary>
        /// An adapter is IP-enabled when it is up, not loopback, and has an IPv4 address.
        /// </summary>
        private static ManagementObject Adapter(NetworkInterface nic)
        {
            var addresses = nic.GetIPProperties().UnicastAddresses.Select(a => a.Address)
                .OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).ToList();
            byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
            bool enabled = nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && addresses.Any(a => a.AddressFamily == AddressFamily.InterNetwork);
            return new ManagementObject(("IPEnabled", enabled),
                ("MacAddress", mac.Length == 0 ? null : string.Join(":", mac.Select(b => b.ToString("X2")))),
                ("IPAddress", addresses.Count == 0 ? null : addresses.Select(a => a.ToString()).ToArray()));
        }

        /// <summary>
        /// WMI's ProcessorId: on x86 EDX and EAX of CPUID leaf 1, rebuilt from /proc/cpuinfo; on ARM
        /// the main ID register; null where this machine shows neither.
        /// </summary>
        private static string ProcessorId()
        {
            const string midr = "/sys/devices/system/cpu/cpu0/regs/identification/midr_el1";
            if (File.Exists(midr))
                return Convert.ToUInt64(File.ReadAllText(midr).Trim(), 16).ToString("X16");
            var cpu = File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Trim() != "").Where(l => l.Contains(":"))
                .GroupBy(l => l.Substring(0, l.IndexOf(':')).Trim()).ToDictionary(g => g.Key, g => g.First().Substring(g.First().IndexOf(':') + 1).Trim());
            if (!cpu.ContainsKey("cpu family") || !cpu.ContainsKey("flags"))
                return null;
            uint family = uint.Parse(cpu["cpu family"]), model = uint.Parse(cpu["model"]), stepping = uint.Parse(cpu["stepping"]);
            uint eax = stepping | (model & 0xF) << 4 | Math.Min(family, 15) << 8 | (model >> 4) << 16 | (family > 15 ? family - 15 : 0) << 20;
            string[] edxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
                "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
            var flags = new HashSet<string>(cpu["flags"].Split(' '));
            uint edx = 0;
            for (int bit = 0; bit < 32; bit++)
                if (flags.Contains(edxFlags[bit]))
                    edx |= 1u << bit;
            return edx.ToString("X8") + eax.ToString("X8");
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int statfs(string path, byte[] buf);

        /// <summary>
        /// The root file system's ID from statfs (f_fsid, at byte 56 on 64-bit Linux) as 8 hex
        /// digits; null when statfs fails.
        /// </summary>
        private static string RootSerialNumber()
        {
            var buf = new byte[256];
            return IntPtr.Size == 8 && statfs("/", buf) == 0 ? BitConverter.ToUInt32(buf, 56).ToString("X8") : null;
        }
    }
}
