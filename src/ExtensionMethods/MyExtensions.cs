/*
 * Looks up a display string by key in a lang.cs text file in the application base directory. Each
 * call reads the whole file and scans it for a line of the form key=value. The search stops at the
 * first line whose trimmed key matches, ignoring case.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Runtime.CompilerServices;

using System.Drawing.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq.Expressions;
using MySql.Data.MySqlClient;
using System.Runtime.Versioning;
using System.IO.Compression;


namespace ExtensionMethods
{
    public static partial class MyExtensions
    {




        public static string Lang(this Control control, String idString)
        {
            // Stays empty when the key is null or empty, the file is missing or no line matches,
            // so callers always get a non-null string.
            String value = string.Empty;
            string s_RC = AppDomain.CurrentDomain.BaseDirectory + "lang.cs";
            if (!string.IsNullOrEmpty(idString) && File.Exists(s_RC))
            {
                string[] linesArray = File.ReadAllLines(s_RC);
                foreach (var line in linesArray)
                {
                    // A line that holds more than one '=' splits into more than two parts and is
                    // skipped. The value is returned untrimmed, so spaces after '=' are kept.
                    string[] segments = line.Split('=');
                    if (segments.Length == 2 && segments[0].Trim().Equals(idString, StringComparison.InvariantCultureIgnoreCase))
                    {
                        value = segments[1];
                        break;
                    }
                }
            }
            return value;
        }
    }
}
