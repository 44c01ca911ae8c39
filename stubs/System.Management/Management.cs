// Stand-in for Windows' System.Management (WMI), used on non-Windows builds only. Mono's own
// assembly throws NotImplementedException in its constructors and a constructed
// ManagementEventWatcher kills the process from its finalizer. This one answers the few WQL
// queries the program makes from Linux's /proc, /sys and /dev:
//   SELECT * FROM Win32_Processor      ProcessorId (from /proc/cpuinfo), Name
//   SELECT * FROM Win32_PhysicalMedia  Tag "\\.\PHYSICALDRIVEn", SerialNumber (/sys/block, /dev/disk/by-id)
//   SELECT * FROM Win32_BaseBoard      SerialNumber (board_serial, else product_uuid, else machine-id)
//   SELECT * FROM Win32_PnPEntity / Win32_SerialPort / Win32_USBHub
//                                      the serial devices /dev/ttyS*, /dev/ttyUSB*, /dev/ttyACM*
//                                      (the last two count as USB): DeviceID, PNPDeviceID ("USB\..."
//                                      for USB), Name and Caption ("... (/dev/ttyUSB0)"), Description
// Event queries (__InstanceCreationEvent, __InstanceDeletionEvent, __InstanceOperationEvent,
// Win32_DeviceChangeEvent) are answered by polling /dev for ttyUSB*/ttyACM* entries on a
// background thread. WQL is read loosely: the class after FROM (and ISA), WITHIN; WHERE is ignored.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class ManagementPath
    {
        public ManagementPath(string path) { Path = path ?? ""; }
        public string Path { get; set; }
        public string ClassName
        {
            get
            {
                int colon = Path.IndexOf(':');
                if (colon < 0) return "";
                string s = Path.Substring(colon + 1);
                int dot = s.IndexOf('.');
                return dot < 0 ? s : s.Substring(0, dot);
            }
        }
        public override string ToString() { return Path; }
    }

    public class ManagementBaseObject : IDisposable
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly string path;

        internal ManagementBaseObject(string className, string keyName, string keyValue, params object[] nameValues)
        {
            path = keyName == null ? "\\\\.\\root\\cimv2:" + className
                : "\\\\.\\root\\cimv2:" + className + "." + keyName + "=\"" + (keyValue ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            props["__CLASS"] = className;
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                props[(string)nameValues[i]] = nameValues[i + 1];
        }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
            set { props[propertyName] = value; }
        }
        public object GetPropertyValue(string propertyName)
        {
            object v;
            return props.TryGetValue(propertyName, out v) ? v : null;
        }
        public ManagementPath ClassPath { get { return new ManagementPath(path); } }
        public override string ToString() { return path; }
        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, string keyName, string keyValue, params object[] nameValues)
            : base(className, keyName, keyValue, nameValues) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope() : this("root\\cimv2") { }
        public ManagementScope(string path) : this(path, new ConnectionOptions()) { }
        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = new ManagementPath(path);
            Options = options ?? new ConnectionOptions();
        }
        public ManagementPath Path { get; set; }
        public ConnectionOptions Options { get; set; }
        public bool IsConnected { get; private set; }
        public void Connect() { IsConnected = true; }
    }

    public class ManagementQuery
    {
        public virtual string QueryString { get; set; }
        internal static string Word(string query, string keyword)
        {
            Match m = Regex.Match(query ?? "", "\\b" + keyword + "\\s+'?(\\w+)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : "";
        }
    }

    public class ObjectQuery : ManagementQuery
    {
        public ObjectQuery() { }
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class EventQuery : ManagementQuery
    {
        public EventQuery() { }
        public EventQuery(string query) { QueryString = query; }
    }

    public class WqlEventQuery : EventQuery
    {
        public WqlEventQuery() { }
        public WqlEventQuery(string queryOrEventClassName)
        {
            if (queryOrEventClassName != null && queryOrEventClassName.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase))
                QueryString = queryOrEventClassName;
            else
                EventClassName = queryOrEventClassName;
        }
        public WqlEventQuery(string eventClassName, string condition) : this(eventClassName, TimeSpan.Zero, condition) { }
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval) : this(eventClassName, withinInterval, null) { }
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
        {
            EventClassName = eventClassName;
            WithinInterval = withinInterval;
            Condition = condition;
        }

        public string EventClassName { get; set; }
        public string Condition { get; set; }
        public TimeSpan WithinInterval { get; set; }

        public override string QueryString
        {
            get
            {
                return "select * from " + EventClassName
                    + (WithinInterval > TimeSpan.Zero ? " within " + WithinInterval.TotalSeconds.ToString(Globalization.CultureInfo.InvariantCulture) : "")
                    + (string.IsNullOrEmpty(Condition) ? "" : " where " + Condition);
            }
            set
            {
                string q = value ?? "";
                EventClassName = Word(q, "from");
                Match w = Regex.Match(q, "\\bwithin\\s+([\\d.]+)", RegexOptions.IgnoreCase);
                WithinInterval = w.Success ? TimeSpan.FromSeconds(double.Parse(w.Groups[1].Value, Globalization.CultureInfo.InvariantCulture)) : TimeSpan.Zero;
                Match c = Regex.Match(q, "\\bwhere\\s+(.*)$", RegexOptions.IgnoreCase);
                Condition = c.Success ? c.Groups[1].Value : null;
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher() : this(new ManagementScope(), new ObjectQuery()) { }
        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString)) { }
        public ManagementObjectSearcher(ObjectQuery query) : this(new ManagementScope(), query) { }
        public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString)) { }
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Scope = scope;
            Query = query;
        }
        public ManagementScope Scope { get; set; }
        public ObjectQuery Query { get; set; }
        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Host.Select(ManagementQuery.Word(Query == null ? "" : Query.QueryString, "from")));
        }
        public void Dispose() { }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent) { NewEvent = newEvent; }
        public ManagementBaseObject NewEvent { get; private set; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher : IDisposable
    {
        Thread thread;
        volatile bool stop;

        public ManagementEventWatcher() : this(new ManagementScope(), new EventQuery()) { }
        public ManagementEventWatcher(string query) : this(new ManagementScope(), new EventQuery(query)) { }
        public ManagementEventWatcher(EventQuery query) : this(new ManagementScope(), query) { }
        public ManagementEventWatcher(string scope, string query) : this(new ManagementScope(scope), new EventQuery(query)) { }
        public ManagementEventWatcher(ManagementScope scope, EventQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementScope Scope { get; set; }
        public EventQuery Query { get; set; }
        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            if (thread != null) return;
            stop = false;
            string q = Query == null ? "" : Query.QueryString;
            thread = new Thread(() => Poll(q)) { IsBackground = true, Name = "ManagementEventWatcher" };
            thread.Start();
        }

        public void Stop()
        {
            Thread t = thread;
            thread = null;
            stop = true;
            if (t != null && t != Thread.CurrentThread) t.Join();
        }

        public void Dispose() { Stop(); }

        // Compares the USB serial devices in /dev every WITHIN seconds (1 s if none given) and
        // raises one event per device that came or went, as the query's event class asks.
        void Poll(string query)
        {
            string eventClass = ManagementQuery.Word(query, "from");
            string targetClass = ManagementQuery.Word(query, "isa");
            if (targetClass == "") targetClass = "Win32_PnPEntity";
            Match w = Regex.Match(query, "\\bwithin\\s+([\\d.]+)", RegexOptions.IgnoreCase);
            int ms = w.Success ? (int)(1000 * double.Parse(w.Groups[1].Value, Globalization.CultureInfo.InvariantCulture)) : 1000;
            if (ms <= 0) ms = 1000;
            bool arrivals = !eventClass.Equals("__InstanceDeletionEvent", StringComparison.OrdinalIgnoreCase)
                && !eventClass.Equals("__InstanceModificationEvent", StringComparison.OrdinalIgnoreCase);
            bool removals = !eventClass.Equals("__InstanceCreationEvent", StringComparison.OrdinalIgnoreCase)
                && !eventClass.Equals("__InstanceModificationEvent", StringComparison.OrdinalIgnoreCase);

            string[] before = Host.UsbSerialDevices();
            while (!stop)
            {
                for (int i = 0; i < ms && !stop; i += 100) Thread.Sleep(100);
                if (stop) break;
                string[] now = Host.UsbSerialDevices();
                if (arrivals) foreach (string dev in now.Except(before)) Raise(eventClass, "__InstanceCreationEvent", 2, targetClass, dev);
                if (removals) foreach (string dev in before.Except(now)) Raise(eventClass, "__InstanceDeletionEvent", 3, targetClass, dev);
                before = now;
            }
        }

        void Raise(string eventClass, string instanceEvent, ushort eventType, string targetClass, string dev)
        {
            ManagementBaseObject ev;
            if (eventClass.StartsWith("__Instance", StringComparison.OrdinalIgnoreCase))
                ev = new ManagementBaseObject(instanceEvent, null, null,
                    "TargetInstance", Host.Device(targetClass, dev), "TIME_CREATED", (ulong)DateTime.UtcNow.ToFileTimeUtc());
            else
                ev = new ManagementBaseObject(eventClass == "" ? "Win32_DeviceChangeEvent" : eventClass, null, null,
                    "EventType", eventType, "TIME_CREATED", (ulong)DateTime.UtcNow.ToFileTimeUtc());
            try
            {
                EventArrivedEventHandler h = EventArrived;
                if (h != null) h(this, new EventArrivedEventArgs(ev));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ManagementEventWatcher: EventArrived handler threw: " + ex);
            }
        }
    }

    // Reads what the queries above report from Linux.
    static class Host
    {
        internal static List<ManagementObject> Select(string className)
        {
            var list = new List<ManagementObject>();
            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    list.Add(new ManagementObject("Win32_Processor", "DeviceID", "CPU0",
                        "DeviceID", "CPU0", "ProcessorId", ProcessorId(), "Name", CpuInfo("model name")));
                    break;
                case "win32_physicalmedia":
                    string[] disks = Directory.Exists("/sys/block") ? Directory.GetDirectories("/sys/block")
                        .Select(Path.GetFileName)
                        .Where(n => Directory.Exists("/sys/block/" + n + "/device") && !n.StartsWith("sr") && !n.StartsWith("fd"))
                        .OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
                    for (int i = 0; i < disks.Length; i++)
                    {
                        string tag = "\\\\.\\PHYSICALDRIVE" + i;
                        list.Add(new ManagementObject("Win32_PhysicalMedia", "Tag", tag, "Tag", tag, "SerialNumber", DiskSerial(disks[i])));
                    }
                    break;
                case "win32_baseboard":
                    string serial = FirstLine("/sys/class/dmi/id/board_serial") ?? FirstLine("/sys/class/dmi/id/product_uuid")
                        ?? FirstLine("/etc/machine-id") ?? FirstLine("/var/lib/dbus/machine-id");
                    list.Add(new ManagementObject("Win32_BaseBoard", "Tag", "Base Board", "Tag", "Base Board", "SerialNumber", serial));
                    break;
                case "win32_pnpentity":
                case "win32_serialport":
                    foreach (string dev in SerialDevices()) list.Add(Device(className, dev));
                    break;
                case "win32_usbhub":
                    foreach (string dev in UsbSerialDevices()) list.Add(Device(className, dev));
                    break;
            }
            return list;
        }

        static bool IsUsb(string dev)
        {
            string n = Path.GetFileName(dev);
            return n.StartsWith("ttyUSB") || n.StartsWith("ttyACM");
        }

        // The same names Mono's SerialPort.GetPortNames() gives.
        internal static string[] SerialDevices()
        {
            try
            {
                return Directory.GetFiles("/dev/", "tty*")
                    .Where(d => d.StartsWith("/dev/ttyS") || d.StartsWith("/dev/ttyUSB") || d.StartsWith("/dev/ttyACM"))
                    .OrderBy(d => d, StringComparer.Ordinal).ToArray();
            }
            catch (Exception) { return new string[0]; }
        }

        internal static string[] UsbSerialDevices() { return SerialDevices().Where(IsUsb).ToArray(); }

        internal static ManagementObject Device(string className, string dev)
        {
            string name = Path.GetFileName(dev);
            bool usb = IsUsb(dev);
            string pnp = usb ? "USB\\VID_" + UsbId(name, "idVendor") + "&PID_" + UsbId(name, "idProduct") + "\\" + name
                : "ACPI\\PNP0501\\" + name;
            string desc = usb ? "USB Serial Device" : "Communications Port";
            string id = className.Equals("Win32_SerialPort", StringComparison.OrdinalIgnoreCase) ? dev : pnp;
            return new ManagementObject(className, "DeviceID", id, "DeviceID", id, "PNPDeviceID", pnp,
                "Name", desc + " (" + dev + ")", "Caption", desc + " (" + dev + ")", "Description", desc);
        }

        // idVendor / idProduct of the USB device above /sys/class/tty/<name>; "0000" when there is
        // none (e.g. a /dev/ttyUSBn link to a pseudo-terminal).
        static string UsbId(string name, string file)
        {
            string link = ReadLink("/sys/class/tty/" + name);
            for (string d = link == "" ? null : Path.GetFullPath(Path.Combine("/sys/class/tty", link));
                 d != null && d.StartsWith("/sys/devices/"); d = Path.GetDirectoryName(d))
            {
                string v = FirstLine(d + "/" + file);
                if (v != null) return v.ToUpperInvariant();
            }
            return "0000";
        }

        static string ReadLink(string path)
        {
            var buf = new byte[4096];
            long n = readlink(path, buf, buf.Length);
            return n > 0 ? Text.Encoding.UTF8.GetString(buf, 0, (int)n) : "";
        }

        [Runtime.InteropServices.DllImport("libc")]
        static extern long readlink(string path, byte[] buf, long size);

        static string DiskSerial(string disk)
        {
            string s = FirstLine("/sys/block/" + disk + "/device/serial") ?? FirstLine("/sys/block/" + disk + "/serial");
            if (s != null) return s;
            try
            {
                foreach (string link in Directory.GetFiles("/dev/disk/by-id"))
                {
                    string n = Path.GetFileName(link);
                    if (n.StartsWith("wwn-") || n.Contains("-part") || Path.GetFileName(ReadLink(link)) != disk) continue;
                    return n.Substring(n.LastIndexOf('_') + 1);
                }
            }
            catch (Exception) { }
            return null;
        }

        static readonly string[] EdxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep",
            "mtrr", "pge", "mca", "cmov", "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss",
            "ht", "tm", "ia64", "pbe" };

        // What Windows reports for an x86 CPU: CPUID(1) EDX (feature flags) then EAX (signature),
        // rebuilt from /proc/cpuinfo; null where that file has no x86 family/model/stepping.
        static string ProcessorId()
        {
            int family, model, stepping;
            if (!int.TryParse(CpuInfo("cpu family"), out family) || !int.TryParse(CpuInfo("model"), out model)
                || !int.TryParse(CpuInfo("stepping"), out stepping))
                return null;
            var flags = new HashSet<string>((CpuInfo("flags") ?? "").Split(' '));
            uint edx = 0;
            for (int i = 0; i < 32; i++)
                if (EdxFlags[i] != "" && flags.Contains(EdxFlags[i])) edx |= 1u << i;
            uint eax = (uint)(stepping & 0xF) | (uint)(model & 0xF) << 4 | (uint)Math.Min(family, 15) << 8
                | (uint)((model >> 4) & 0xF) << 16 | (uint)Math.Max(family - 15, 0) << 20;
            return edx.ToString("X8") + eax.ToString("X8");
        }

        static string CpuInfo(string key)
        {
            try
            {
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == key) return line.Substring(colon + 1).Trim();
                }
            }
            catch (Exception) { }
            return null;
        }

        // First line of a file, trimmed; null when unreadable or empty.
        static string FirstLine(string path)
        {
            try
            {
                string s = File.ReadLines(path).FirstOrDefault();
                s = s == null ? null : s.Trim();
                return string.IsNullOrEmpty(s) ? null : s;
            }
            catch (Exception) { return null; }
        }
    }
}
