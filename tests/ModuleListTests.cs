using System;
using System.Linq;
using Xunit;

namespace RegServerControl.Tests
{
    public class ModuleListTests
    {
        [Fact]
        public void BuiltInListHasSeventeenModulesInOrder()
        {
            var list = RegStrInfo.GetDataInfo();
            Assert.Equal("C1 M1 M2 D1 D2 W1 M3 B1 M4 C2 B3 C3 C6 C5 C4 S1 T1", string.Join(" ", list.Select(d => d.Mkbh)));
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.All(list, d =>
            {
                Assert.Equal("未购买", d.State);
                Assert.Equal("无限制", d.AllowNum);
                Assert.Equal(today, d.Out_regDate);
            });
        }
    }
}
