/*
 * Checks IniFile on a plain text file. A missing file, section or key reads as an empty string. A
 * write replaces a value in place, adds a new key at the end of its section, and adds a new
 * section at the end of the file. Every other line is kept, blank ones included.
 */
using System.IO;
using VTCM_Manager;
using Xunit;

namespace CAN_Sniffer.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void Missing_File_Section_Or_Key_ReadsEmpty()
        {
            string sPath = Path.GetTempFileName();
            // GetTempFileName creates the file, so it is deleted here to test a path that does not
            // exist.
            File.Delete(sPath);
            IniFile ini = new IniFile(sPath);
            Assert.Equal("", ini.IniReadValue("GENERAL", "PORT"));

            File.WriteAllLines(sPath, new[] { "[GENERAL]", "PORT=/dev/ttyUSB0" });
            Assert.Equal("", ini.IniReadValue("OTHER", "PORT"));
            Assert.Equal("", ini.IniReadValue("GENERAL", "APP_SIZE"));
            File.Delete(sPath);
        }

        [Fact]
        public void Write_ReplacesValue_AddsKeysAndSections_KeepsTheRest()
        {
            string sPath = Path.GetTempFileName();
            File.WriteAllLines(sPath, new[] { "[GENERAL]", "PORT=COM3", "APP_SIZE=1", "", "[OTHER]", "PORT=COM9" });
            IniFile ini = new IniFile(sPath);

            ini.IniWriteValue("GENERAL", "PORT", "/dev/ttyUSB0");
            ini.IniWriteValue("GENERAL", "AUTO_CONNECT", "True");
            ini.IniWriteValue("LOGS", "LOG_READ_SPEED", "25");

            Assert.Equal("/dev/ttyUSB0", ini.IniReadValue("GENERAL", "PORT"));
            Assert.Equal("1", ini.IniReadValue("GENERAL", "APP_SIZE"));
            Assert.Equal("True", ini.IniReadValue("GENERAL", "AUTO_CONNECT"));
            Assert.Equal("COM9", ini.IniReadValue("OTHER", "PORT"));
            Assert.Equal("25", ini.IniReadValue("LOGS", "LOG_READ_SPEED"));
            // AUTO_CONNECT lands after APP_SIZE and before the blank line, and [LOGS] follows
            // [OTHER] with no blank line before it.
            Assert.Equal(new[] { "[GENERAL]", "PORT=/dev/ttyUSB0", "APP_SIZE=1", "AUTO_CONNECT=True", "", "[OTHER]", "PORT=COM9", "[LOGS]", "LOG_READ_SPEED=25" },
                File.ReadAllLines(sPath));
            File.Delete(sPath);
        }
    }
}
