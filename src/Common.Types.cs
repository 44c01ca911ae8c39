/*
 * Defines plain data holders for settings, PC identity, program-update checks, IP lookup results
 * and tube printer ports, alongside a few small helpers. The data classes carry no logic and are
 * filled and read elsewhere. ExecuteNonQueryClas runs one MySQL statement per call on a fresh
 * connection built from a connection string captured once. Log appends timestamped lines to a
 * given file. The extension methods take the right-hand end of a string, forward text to the
 * shared translation lookup, and mirror the bit order of a byte.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Threading;
using System.Management;
using MySql.Data.MySqlClient;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO.Compression;


namespace BriroNix
{
    /// <summary>
    /// Pairs one lookup key with an array of strings; the array is null until assigned, so readers
    /// must set it before indexing.
    /// </summary>
    public class LanguageMapping
    {
        public string sKey { get; set; }
        public string[] sLanguage { get; set; }
    }

    /// <summary>
    /// Groups the database connection strings with serial-number and interval values; as a plain
    /// holder it validates nothing, so zero or empty values pass through unchanged.
    /// </summary>
    public class SQL
    {
        public bool bConn_OK { get; set; }
        public int iPC_Update_Interval_Sec { get; set; }
        public int iPC_Update_Interval_Sec_ORG { get; set; }
        public uint lSNBase { get; set; }
        public uint lSNRange { get; set; }
        public uint lPCSN { get; set; }
        public uint lPRSN { get; set; }

        public string connStr { get; set; }

        public string connStrT5 { get; set; }

        public string connStrT1 { get; set; }
        
        public string sServer_NewProgVER { get; set; }
        public string sServer_NewProgURL { get; set; }

        public string[] MANUALSIZE { get; set; }

    }

    public class PCID
    {
        public uint lPCIDSN { get; set; }
        public string NA { get; set; }
        public string sPCID { get; set; }
        public string SW { get; set; }

        public string OS { get; set; }

        public uint IP { get; set; }

        public uint lCTR { get; set; }

        public uint lPCMCUCTR { get; set; }

        public uint lPCMCUSN { get; set; }

        public byte bPRIV { get; set; }

        public bool bZenvorixGroup { get; set; }
        public bool bFirmwareUpdateEnable { get; set; }

        public bool bSoftwareUpdateEnable { get; set; }

        public bool bSetCORESNEnable { get; set; }

        public bool bSetDeviceLocationEnable { get; set; }

        public byte bIFType { get; set; }

        public byte bIFType_db { get; set; }

        public string sPCIDSN_TEST { get; set; }

        public bool bTemp_Log_Test { get; set; }
    }

    public class CheckPROGNewVer
    {
        public bool bNotAskProgUpdate { get; set; }
        public string sAppDataLocalZenvorix { get; set; }
        public string sLocalFullName { get;  set; }
        public string sDBVER { get; set; }
        public string sPROGID { get; set; }
        public string sVerDB { get; set; }
        public string sVerLocal { get; set; }
        public string sFullPathEXE { get; set; }
        public string sPathProgBak { get; set; }

        public string sShortPathWorking { get; set; }

        public string sPathBase { get; set; }

        public string sMD5 { get; set; }
        public string sURL { get; set; }

        private bool _bUpdatefromCN;
        public bool bUpdatefromCN { 
            get { return _bUpdatefromCN; } 
            set { _bUpdatefromCN = value; } 
        }

    }

    /// <summary>
    /// ip keeps the address as text and iip as an unsigned 32-bit number; nothing here converts
    /// between them.
    /// </summary>
    public class IpInfo
    {
        public string ip { get; set; }
        public uint iip { get; set; }
        public string city { get; set; }
        public string region { get; set; }
        public string country { get; set; }
        public string loc { get; set; }
        public string org { get; set; }
        public uint asn { get; set; }
        public string timezone { get; set; }

        public int status { get; set; }
        /// <summary>
        /// Stays null unless set, so a missing error object is the normal case.
        /// </summary>
        public IpinfoError Error { get; set; }
    }

    public class IpinfoError
    {
        public string title { get; set; }
        public string message { get; set; }

    }

    public class TubePrinter_Exist
    {
        public string sCOMportName { get; set; }
        public string sPrinterSN { get; set; }
      


    }

    /// <summary>
    /// Static-only helper; the private constructor prevents instances.
    /// </summary>
    public class ExecuteNonQueryClas
    {
        private ExecuteNonQueryClas() { }
        /// <summary>
        /// Read once when the class is first initialized, so later changes to Common.SQL.connStr
        /// are not seen by these methods.
        /// </summary>
        private static string connectionString = Common.SQL.connStr;
        public static int ExecuteNonQuery(string commandText)
        {
            // Uses a 90-second timeout and the placeholder caller name, which the overload below
            // does not otherwise use.
            return ExecuteNonQuery(commandText, 90, "unknown()");
        }

        public static int ExecuteNonQuery(string commandText, int iTimeOut, string sFunc)
        {
            // A null or empty connection string throws before any connection is attempted.
            if (connectionString == null || connectionString.Length == 0) throw new ArgumentNullException("connectionString");
            // Only an exact "Timeout=90" substring is rewritten, e.g. iTimeOut 30 gives
            // "Timeout=30"; a string with any other timeout text is used unchanged.
            string sConnStr = connectionString.Replace("Timeout=90", "Timeout=" + iTimeOut.ToString());

            using (MySqlConnection connection = new MySqlConnection(sConnStr))
            {
                MySqlCommand cmd = new MySqlCommand(commandText, connection);
                if (connection.State.ToString() != "Open")
                    connection.Open();
                // Returns the affected-row count from MySQL; the using block closes the connection
                // even when the command throws.
                return cmd.ExecuteNonQuery();
            }
        }
    }

    public class Log
    {
        /// <summary>
        /// Appends one line as "yyyy/MM/dd HH:mm:ss, msg" using local time.
        /// </summary>
        public static void WriteDebug(string sFileName, string msg)
        {
            FileStream fs = null;

            // FileMode.Append creates the file when it is missing and positions writes at its end.
            fs = new FileStream(sFileName, FileMode.Append, FileAccess.Write);
            StreamWriter writer = new StreamWriter(fs);
            writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + ", " + msg);
            // Closing the writer flushes its buffer into the stream before the stream is closed.
            writer.Close();
            fs.Close();
        }

        public static void WriteFtp(string msg)
        {

          
        }

        public static void WriteFtp(string msg, string sFileName)
        {   
   
        }

        public static void WriteFtp2(string msg, string sFileName)
        {

        }

        public static void WriteFtpLastRUNFile()
        {

        }
    }
}

namespace ExtensionMethods
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Returns the last length characters, e.g. "ABCDEF".Right(3) gives "DEF"; if length is at
        /// least the string length the whole string is returned, and a null string throws
        /// NullReferenceException.
        /// </summary>
        public static string Right(this string s, int length)
        {
            // A negative length is treated as 0, so the result is an empty string for any
            // non-empty input.
            length = Math.Max(length, 0);
            if (s.Length > length)
            {
                return s.Substring(s.Length - length, length);
            }
            else
            {
                return s;
            }
            
        }

        /// <summary>
        /// Lets translation be written as "text".Lang(), forwarding to the shared lookup.
        /// </summary>
        public static string Lang(this string s)
        {
            return BriroNix.Common.sLang(s);
        }

        public static byte bitreverse(this byte x)//lowest bit becomme highest bit
        {

            byte[] mask = { 0x01, 0x02, 0x04, 0x08, 0x010, 0x020, 0x040, 0x080 };

            byte b=0;

            for (int n = 0;n< 8; n++)
            {

                // Example: 0x06 has bits 1 and 2 set, which map to bits 6 and 5, giving 0x60; 0x0F
                // gives 0xF0.
                if ((mask[n] & x) > 0)
                {
                    // mask[7 - n] is the mirror position of mask[n], so bit n lands at bit 7 - n.
                    b = (byte)(b | mask[7 - n]);
                }
            }

            return b;
        }
    }
}
