using System.IO;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    public class IniManagerTests
    {
        [Fact]
        public void KeysThatTheProgramUsesAreWrittenAndReadBack()
        {
            string sFile = Path.Combine(Path.GetTempPath(), "TP20_" + Path.GetRandomFileName() + ".ini");
            IniManager ini = new IniManager(sFile);
            Assert.Equal("2", ini.ReadIniFile("Setup", "Language", "2"));
            ini.WriteIniFile("Setup", "Language", (ushort)1);
            ini.WriteIniFile("Print", "frm_Print_Show_t_TxRx", "1");
            ini.WriteIniFile("Setup", "0_iSegLength", 300);
            ini.WriteIniFile("Setup", "Language", "0");
            IniManager again = new IniManager(sFile);
            Assert.Equal("0", again.ReadIniFile("Setup", "Language", "2"));
            Assert.Equal("300", again.ReadIniFile("Setup", "0_iSegLength", "200"));
            Assert.Equal("1", again.ReadIniFile("Print", "frm_Print_Show_t_TxRx", "0"));
            Assert.Equal("x", again.ReadIniFile("Print", "Language", "x"));
            File.Delete(sFile);
        }
    }
}
