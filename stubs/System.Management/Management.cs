// Stand-in for Windows' System.Management (WMI), used on non-Windows builds only. Mono's own
// assembly throws NotImplementedException in its constructors and a constructed
// ManagementEventWatcher kills the process from its finalizer. This one holds only what the
// program calls and answers its WQL queries from Linux's /proc, /sys and /dev:
//   SELECT * FROM Win32_Processor      ProcessorId (from /proc/cpuinfo)
//   SELECT * FROM Win32_PhysicalMedia  SerialNumber (/sys/block, /dev/disk/by-id); the object's
//                                      ToString names the drive ("\\.\PHYSICALDRIVEn")
//   SELECT * FROM Win32_BaseBoard      SerialNumber (board_serial, else product_uuid, else machine-id)
//   SELECT * FROM Win32_PnPEntity      the serial devices /dev/ttyS*, /dev/ttyUSB*, /dev/ttyACM*
//                                      (the last two count as USB): Name ("... (/dev/ttyUSB0)"),
//                                      PNPDeviceID ("USB\..." for USB)
// The watcher (the program asks for Win32_DeviceChangeEvent arrivals and removals) polls /dev for
// ttyUSB*/ttyACM* entries every second on a background thread and raises EventArrived once for
// each device that came or went. WQL is read loosely: only the class after FROM counts.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class ManagementObject
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly string path;

        internal ManagementObject(string className, string keyName, string keyValue, params object[] nameValues)
        {
            path = "\\\\.\\root\\cimv2:" + className + "." + keyName + "=\"" + keyValue.Replace("\\", "\\\\") + "\"";
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                props[(string)nameValues[i]] = nameValues[i + 1];
        }

        public object this[string propertyName]
        {
            get { object v; return props.TryGetValue(propertyName, out v) ? v : null; }
        }
        public override string ToString() { return path; }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ManagementScope
    {
        // Nothing to connect to: every query is answered from this machine.
        public ManagementScope(string path) { }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string query) { QueryString = query; }
        public string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        readonly string query;
        public ManagementObjectSearcher(string queryString) { query = queryString; }
        public ManagementObjectSearcher(string scope, string queryString) : this(queryString) { }
        public ManagementObjectCollection Get() { return new ManagementObjectCollection(Host.Select(Host.From(query))); }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher
    {
        readonly WqlEventQuery query;
        Thread thread;

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query) { this.query = query; }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            if (thread != null || !Host.From(query.QueryString).Equals("Win32_DeviceChangeEvent", StringComparison.OrdinalIgnoreCase))
                return;
            thread = new Thread(Poll) { IsBackground = true, Name = "ManagementEventWatcher" };
            thread.Start();
        }

        void Poll()
        {
            string[] before = Host.UsbSerialDevices();
            while (true)
            {
                Thread.Sleep(1000);
                string[] now = Host.UsbSerialDevices();
                foreach (string dev in now.Except(before).Concat(before.Except(now)))
                {
                    try
                    {
                        EventArrived?.Invoke(this, new EventArrivedEventArgs());
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("ManagementEventWatcher: EventArrived handler threw: " + ex);
                    }
                }
                before = now;
            }
        }
    }

    // Reads what the queries above report from Linux.
    static class Host
    {
        internal static string From(string query)
        {
            Match m = Regex.Match(query ?? "", "\\bfrom\\s+(\\w+)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : "";
        }

        internal static List<ManagementObject> Select(string className)
        {
            var list = new List<ManagementObject>();
            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    list.Add(new ManagementObject("Win32_Processor", "DeviceID", "CPU0", "ProcessorId", ProcessorId()));
                    break;
                case "win32_physicalmedia":
                    string[] disks = Directory.Exists("/sys/block") ? Directory.GetDirectories("/sys/block")
                        .Select(Path.GetFileName)
                        .Where(n => Directory.Exists("/sys/block/" + n + "/device") && !n.StartsWith("sr") && !n.StartsWith("fd"))
                        .OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
                    for (int i = 0; i < disks.Length; i++)
                        list.Add(new ManagementObject("Win32_PhysicalMedia", "Tag", "\\\\.\\PHYSICALDRIVE" + i, "SerialNumber", DiskSerial(disks[i])));
                    break;
                case "win32_baseboard":
                    string serial = FirstLine("/sys/class/dmi/id/board_serial") ?? FirstLine("/sys/class/dmi/id/product_uuid")
                        ?? FirstLine("/etc/machine-id") ?? FirstLine("/var/lib/dbus/machine-id");
                    list.Add(new ManagementObject("Win32_BaseBoard", "Tag", "Base Board", "SerialNumber", serial));
                    break;
                case "win32_pnpentity":
                    foreach (string dev in SerialDevices()) list.Add(Device(dev));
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

        static ManagementObject Device(string dev)
        {
            string name = Path.GetFileName(dev);
            bool usb = IsUsb(dev);
            string pnp = usb ? "USB\\VID_" + UsbId(name, "idVendor") + "&PID_" + UsbId(name, "idProduct") + "\\" + name
                : "ACPI\\PNP0501\\" + name;
            string desc = usb ? "USB Serial Device" : "Communications Port";
            return new ManagementObject("Win32_PnPEntity", "DeviceID", pnp, "PNPDeviceID", pnp, "Name", desc + " (" + dev + ")");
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
