/*
 * Checks RegStrInfo.GetDataInfo two ways: without arguments it gives a fixed module list, and with
 * a connection string it reads SKWMS_REG from the server named in REGSERVERCONTROL_SQL, whose
 * table each database test first drops and, where needed, creates from the SKWMS_REG.sql schema.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

namespace RegServerControl.Tests
{
    public class ModuleListTests
    {
        private static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");
        private static readonly string Schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SKWMS_REG.sql"));

        /// <summary>
        /// The SQL Server stand-in that test.sh starts; the table starts dropped.
        /// </summary>
        private static string Database()
        {
            string connectionString = Environment.GetEnvironmentVariable("REGSERVERCONTROL_SQL")
                ?? throw new InvalidOperationException("REGSERVERCONTROL_SQL is not set: run the tests with ./test.sh");
            Run(connectionString, "DROP TABLE IF EXISTS SKWMS_REG");
            return connectionString;
        }

        private static void Run(string connectionString, string sql, params string[] values)
        {
            using (var con = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.Add("@p" + i, SqlDbType.NVarChar, 100).Value = (object)values[i] ?? DBNull.Value;
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void BuiltInListHasSeventeenModulesInOrder()
        {
            var list = RegStrInfo.GetDataInfo();
            // The built-in list has these seventeen codes in this order, each with State 未购买,
            // AllowNum 无限制 and today's date.
            Assert.Equal("C1 M1 M2 D1 D2 W1 M3 B1 M4 C2 B3 C3 C6 C5 C4 S1 T1", string.Join(" ", list.Select(d => d.Mkbh)));
            Assert.All(list, d =>
            {
                Assert.Equal("未购买", d.State);
                Assert.Equal("无限制", d.AllowNum);
                Assert.Equal(Today, d.Out_regDate);
            });
        }

        [Fact]
        public void DatabaseListReadsTheTableRows()
        {
            string db = Database();
            Run(db, Schema);
            const string insert = "INSERT INTO SKWMS_REG (Mkbh, Mkmch, State, AllowNum, Remark) VALUES (@p0, @p1, @p2, @p3, @p4)";
            Run(db, insert, "C1", "仓储管理主系统模块", "已购买", "10", "SKWMS");
            Run(db, insert, "T1", "TMS", "未购买", null, "TMS");

            var list = RegStrInfo.GetDataInfo(db);
            // The NULL AllowNum of T1 comes back as an empty string, and the test expects the rows
            // in insert order.
            Assert.Equal(new[] { "C1|仓储管理主系统模块|已购买|10|SKWMS", "T1|TMS|未购买||TMS" },
                list.Select(d => $"{d.Mkbh}|{d.Mkmch}|{d.State}|{d.AllowNum}|{d.Remark}"));
            Assert.All(list, d => Assert.Equal(Today, d.Out_regDate));
        }

        [Fact]
        public void DatabaseListIsEmptyForAnEmptyTableAndThrowsTheServerErrorWithoutOne()
        {
            string db = Database();
            // With no table, GetDataInfo throws a plain Exception that wraps the server's
            // SqlException and repeats its message, which names the table.
            Exception e = Assert.Throws<Exception>(() => RegStrInfo.GetDataInfo(db));
            Assert.IsType<SqlException>(e.InnerException);
            Assert.Equal(e.InnerException.Message, e.Message);
            Assert.Contains("SKWMS_REG", e.Message);

            Run(db, Schema);
            // An existing but empty table gives an empty list, not an error.
            Assert.Empty(RegStrInfo.GetDataInfo(db));
        }
    }
}
