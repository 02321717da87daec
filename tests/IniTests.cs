/*
 * Writes keys to an INI file in a temporary directory, reads them back, and pins the exact file
 * text that results.
 */
using System;
using System.IO;
using Xunit;

namespace RegServerControl.Tests
{
    public class IniTests
    {
        [Fact]
        public void WrittenValuesReadBackAndMissingOnesGiveTheDefault()
        {
            using (var dir = new TempCurrentDirectory())
            {
                var ini = new IniReadorWrite(Path.Combine(dir.Path, "reg.ini"));
                Assert.Equal(1, ini.WriteValue("Computer", "SysID", "BFEBFBFF000906EA_001A2B3C4D5E"));
                Assert.Equal(1, ini.WriteValue("Server", "Interval", "30"));
                // Writing SysID a second time replaces its value in place; the file text below
                // holds it once, still in the first section.
                Assert.Equal(1, ini.WriteValue("Computer", "SysID", "new-id"));
                Assert.Equal(1, ini.WriteValue("Server", "Name", "远航注册服务"));

                Assert.Equal("new-id", ini.ReadValue("Computer", "SysID", "none"));
                Assert.Equal("30", ini.ReadValue("Server", "Interval", "none"));
                Assert.Equal("远航注册服务", ini.ReadValue("Server", "Name", "none"));
                Assert.Equal("none", ini.ReadValue("Server", "Missing", "none"));
                // A file that does not exist gives the default instead of an error.
                Assert.Equal("none", new IniReadorWrite(Path.Combine(dir.Path, "missing.ini")).ReadValue("Server", "Interval", "none"));
                // Sections keep the order of their first write, a new key goes after its section's
                // last key, lines end with \n, and no spaces surround the equals sign.
                Assert.Equal("[Computer]\nSysID=new-id\n[Server]\nInterval=30\nName=远航注册服务\n", File.ReadAllText(Path.Combine(dir.Path, "reg.ini")));
            }
        }
    }
}
