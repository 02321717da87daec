/*
 * Checks against the running machine that CreateSysID joins the CPU ID and the MAC address with an
 * underscore, then strips dashes, colons and spaces.
 */
using System.Linq;
using System.Net.NetworkInformation;
using Xunit;

namespace RegServerControl.Tests
{
    public class ComputerTests
    {
        [Fact]
        public void SysIdIsThisMachinesCpuAndAdapter()
        {
            Assert.NotEmpty(Computer.CpuID);
            Assert.NotEqual("unknow", Computer.CpuID);
            Assert.NotEmpty(Computer.MacAddress);
            Assert.NotEqual("unknow", Computer.MacAddress);
            Assert.Equal((Computer.CpuID + "_" + Computer.MacAddress).Replace("-", "").Replace(":", "").Replace(" ", ""), Computer.CreateSysID());
            // With its colons removed, the MAC must equal the PhysicalAddress text of one of this
            // machine's adapters.
            Assert.Contains(Computer.MacAddress.Replace(":", ""), NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()));
        }
    }
}
