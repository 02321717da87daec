/*
 * Carries a registration request and its reply as a serializable object, and supplies the list of
 * licensable modules as DataInfo entries. The constructor fills the product code, unit name and
 * message with empty strings and the server date with today's date, while CkNum starts at 1
 * through its initializer. The module list comes either from the SKWMS_REG table through
 * GetDataInfo(connectionString) or from a fixed catalogue in GetDataInfo(). The private GetData
 * builds a smaller fixed catalogue as a DataTable with Chinese headers. Every fixed entry starts
 * as not purchased with an unlimited allowance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RegServerControl
{
    /// <summary>
    /// 集团注册
    /// </summary>
    [Serializable]
    public class RegStrInfo
    {
        /// <summary>
        /// Properties not set here, such as In_qyjc, IP and Verson, stay null until assigned, and
        /// Interval and IsWeb stay 0.
        /// </summary>
        public RegStrInfo()
        {
            In_chanph = "";
            In_dwmch = "";
            // Keeps only the date part in year-month-day form, so two requests on the same day
            // carry the same value.
            In_serverDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
            Out_Msg = "";
        }
        /// <summary>
        /// 授权时长
        /// </summary>
        public int CkNum { get; set; } = 1;

        public string Verson { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string In_chanph { get; set; }
        /// <summary>
        /// 企业简称
        /// </summary>
        public string In_qyjc { get; set; }
        /// <summary>
        /// 购买渠道
        /// </summary>
        public string In_gmqd { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string In_lxr { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string In_dh { get; set; }
        /// <summary>
        /// Holds module entries such as those returned by GetDataInfo; it is null until set because
        /// the constructor leaves it alone.
        /// </summary>
        public List<DataInfo> DtRegInfo { get; set; }
        public string In_dwmch { get; set; }
        public string In_mid { get; set; }
        public string In_serverDate { get; set; }
        public string Out_Msg { get; set; }
        public string IP { get; set; }
        public string RegType { get; set; }
        public string RetType { get; set; }
        public int Interval { get; set; }
        public int IsWeb { get; set; }

        /// <summary>
        /// 读取表数据
        /// </summary>
        /// <returns></returns>
        private static DataTable GetData()
        {
            // Header order fixes the column index used below: 0 code, 1 name, 2 purchase state, 3
            // permitted count, 4 remark.
            string[] headtxt = { "模块编号", "模块名称", "购买状态", "许可数量", "备注" };
            DataTable dtHead = new DataTable("regtable");
            foreach (var item in headtxt)
            {
                dtHead.Columns.Add(item);
            }
            // Each module is one NewRow, filled by index and then added with Rows.Add before the
            // next NewRow; only Rows.Add places the row in the table.
            DataRow dr = dtHead.NewRow();
            dr[0] = "C1";
            dr[1] = "仓储管理主系统模块";
            dr[2] = "未购买";
            dr[3] = "无限制";
            // Remark keeps the short module code, the same code used as a property name in
            // ProductInfo.
            dr[4] = "SKWMS";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "M1";
            dr[1] = "PAD多单拣选模块";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "PADCS";

            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "M2";
            dr[1] = "手持RF管理模块";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "PDACS";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "D1";
            dr[1] = "电子标签控制模块";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "DPS";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "M3";
            dr[1] = "远航业务通移动平台";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "YWT";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "B1";
            dr[1] = "远航协同商务系统";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "XTSW";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "M4";
            dr[1] = "远航智通APP";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "SKZT";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "C2";
            dr[1] = "质检报告系统";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "NewZJBG";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "B3";
            dr[1] = "订单管理系统（OMS）";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "OMS";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "C3";
            dr[1] = "集中打印系统";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "JZDY";
            dtHead.Rows.Add(dr);
            dr = dtHead.NewRow();
            dr[0] = "C4";
            dr[1] = "互传工具2018";
            dr[2] = "未购买";
            dr[3] = "无限制";
            dr[4] = "HCGJ";
            dtHead.Rows.Add(dr);
            
            // Holds eleven rows, from C1 to C4; modules such as D2, W1, S1 and T1 appear only in
            // the parameterless GetDataInfo.
            return dtHead;
        }

        /// <summary>
        /// 返回模块信息
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static List<DataInfo> GetDataInfo(string connectionString)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                // The connection is not opened here: SqlDataAdapter.Fill opens a closed connection
                // for the fill and closes it again.
                SqlConnection con = new SqlConnection(connectionString);
                cmd.Connection = con;
                cmd.CommandType = CommandType.Text;
                // Every row must have the columns Mkbh, Mkmch, State, AllowNum and Remark. A
                // missing one throws an ArgumentException when the row is read, which the
                // SqlException handler below does not catch.
                cmd.CommandText = "SELECT * FROM SKWMS_REG";
                try
                {
                    using (SqlDataAdapter da = new SqlDataAdapter())
                    {
                        da.SelectCommand = cmd;
                        var dt = new DataTable();
                        // Fill loads every column of every row of SKWMS_REG into memory at once.
                        da.Fill(dt);
                        // An empty table gives an empty list, never null.
                        if (dt.Rows.Count == 0)
                            return new List<DataInfo>();
                        List<DataInfo> list = new List<DataInfo>();
                        // Rows are copied in the order the query returns them; SELECT * without
                        // ORDER BY fixes no order.
                        foreach (DataRow item in dt.Rows)
                        {
                            // A DBNull column value becomes an empty string through ToString.
                            // Out_regDate is today's date rather than a column of the table, and
                            // Out_days, Out_isRegForever and KeyVerson keep their defaults.
                            DataInfo data = new DataInfo
                            {
                                Mkbh = item["Mkbh"].ToString(),
                                Mkmch = item["Mkmch"].ToString(),
                                State = item["State"].ToString(),
                                AllowNum = item["AllowNum"].ToString(),
                                Remark = item["Remark"].ToString(),
                                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
                            };
                            list.Add(data);
                        }
                        return list;
                    }
                }
                catch (SqlException ex)
                {
                    // Wraps a database error in a plain Exception with the same message, keeping
                    // the original as InnerException.
                    throw new Exception(ex.Message, ex);
                }
                finally
                {
                    // Checked before closing, so the finally block does nothing when Fill has
                    // already closed the connection or the open failed.
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
        }
        /// <summary>
        /// 不走数据库
        /// </summary>
        /// <returns></returns>
        public static List<DataInfo> GetDataInfo()
        {
            // Builds 17 entries in a fixed order, C1 first and T1 last; each Mkbh and each Remark
            // code appears once.
            List<DataInfo> res = new List<DataInfo>();
            DataInfo info = new DataInfo
            {
                Mkbh = "C1",
                Mkmch = "仓储管理主系统模块",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "SKWMS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            // The same variable is reused, but each assignment creates a new DataInfo, so entries
            // already added to res are not changed.
            info = new DataInfo
            {
                Mkbh = "M1",
                Mkmch = "PAD多单拣选模块",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "PADCS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            // M2 and D1 carry different names here than in GetData, while their codes and Remark
            // values are the same.
            info = new DataInfo
            {
                Mkbh = "M2",
                Mkmch = "移动终端",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "PDACS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "D1",
                Mkmch = "复核台电子标签控制模块",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "DPS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "D2",
                Mkmch = "拣货电子标签控制模块",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "JPS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "W1",
                Mkmch = "输送线管控程序",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "WCS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "M3",
                Mkmch = "远航业务通移动平台",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "YWT",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "B1",
                Mkmch = "远航协同商务系统",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "XTSW",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "M4",
                Mkmch = "远航智通APP",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "SKZT",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "C2",
                Mkmch = "质检报告系统",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "NewZJBG",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "B3",
                Mkmch = "订单管理系统（OMS）",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "OMS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "C3",
                Mkmch = "集中打印系统",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "JZDY",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            // C6 and C5 come before C4, so the list is not sorted by code.
            info = new DataInfo
            {
                Mkbh = "C6",
                Mkmch = "手工全电发票",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "SDQD",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "C5",
                Mkmch = "财务凭证接口",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "CWPZ",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "C4",
                Mkmch = "互传工具2018",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "HCGJ",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "S1",
                Mkmch = "收货小程序",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "SHXCX",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            info = new DataInfo
            {
                Mkbh = "T1",
                Mkmch = "车辆运输管理系统",
                State = "未购买",
                AllowNum = "无限制",
                Remark = "TMS",
                Out_regDate = DateTime.Now.ToString("yyyy-MM-dd")
            };
            res.Add(info);
            // Returns a fresh list on every call, so callers can change its entries without
            // affecting later calls.
            return res;
        }
    }
}
