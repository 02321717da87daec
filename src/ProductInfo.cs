/*
 * Holds data objects for product registration and, in Computer, collects hardware and system
 * identifiers of the local machine through WMI queries and Environment. Computer's static
 * constructor runs each private getter once, the first time the type is touched, and stores the
 * results in public static fields, so later reads see that snapshot. Every getter turns an
 * exception into the text "unknow", while a query that succeeds but finds nothing gives an empty
 * string. CreateSysID joins the CPU and network-adapter values into one machine key.
 */
using System;
using System.Management;

namespace RegServerControl
{
  /// <summary>
  /// Each module property is a string; all of them except CWJK share a name with a Remark code in
  /// the module lists of RegStrInfo. In_chanph matches the product code field of DataInfoF and
  /// RegStrInfo.
  /// </summary>
  public  class ProductInfo
    {
        /// <summary>
        /// 产品编号
        /// </summary>
        public string In_chanph { get; set; }
        /// <summary>
        /// 仓储主系统
        /// </summary>
        public string SKWMS { get; set; }
        /// <summary>
        /// PAD多单拣选
        /// </summary>
        public string PADCS { get; set; }
        /// <summary>
        /// PDA手持模块
        /// </summary>
        public string PDACS { get; set; }
        /// <summary>
        /// 复核台电子标签
        /// </summary>
        public string DPS { get; set; }
        /// <summary>
        /// 业务通
        /// </summary>
        public string YWT { get; set; }
        /// <summary>
        /// 协同商务
        /// </summary>
        public string XTSW { get; set; }
        /// <summary>
        /// 智通APP
        /// </summary>
        public string SKZT { get; set; }
        /// <summary>
        /// 质检报告
        /// </summary>
        public string NewZJBG { get; set; }
        /// <summary>
        /// 订单管理
        /// </summary>
        public string OMS { get; set; }
        /// <summary>
        /// 集中打印
        /// </summary>
        public string JZDY { get; set; }
        /// <summary>
        /// 互传工具
        /// </summary>
        public string HCGJ { get; set; }
        /// <summary>
        /// 财务接口
        /// </summary>
        public string CWJK { get; set; }
        /// <summary>
        /// 收获小程序
        /// </summary>
        public string SHXCX { get; set; }
        /// <summary>
        /// 车辆运输管理系统
        /// </summary>
        public string TMS { get; set; }
    }

    /// <summary>
    /// 公司对象
    /// </summary>
    public class CompanyInfo
    {
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CompanyBh { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// 产品选择
    /// </summary>
    public class NewOrOld
    {
        /// <summary>
        /// 产品的编码
        /// </summary>
        public string Mkbh { get; set; }
        /// <summary>
        /// 产品状态 true=选择新产品 false=未变动
        /// </summary>
        public bool NewOld { get; set; }
    }

    public class Computer
    {
        /// <summary>
        /// These fields are public and writable, so code elsewhere can overwrite them after the
        /// static constructor has filled them.
        /// </summary>
        public static string CpuID;
        public static string MacAddress;
        public static string DiskID;
        public static string IpAddress;
        public static string LoginUserName;
        public static string ComputerName;
        public static string SystemType;
        public static string TotalPhysicalMemory;
        public static string DiskVolumeSerialNumber;
        /// <summary>
        /// Runs before the first access to any static member of Computer. Each getter catches its
        /// own exceptions, so a failing WMI query leaves "unknow" in its field rather than making
        /// the type unusable.
        /// </summary>
        static Computer()
        {
            CpuID = GetCpuID();
            MacAddress = GetMacAddress();
            DiskID = GetDiskID();
            IpAddress = GetIPAddress();
            LoginUserName = GetUserName();
            SystemType = GetSystemType();
            TotalPhysicalMemory = GetTotalPhysicalMemory();
            ComputerName = GetComputerName();
            DiskVolumeSerialNumber = GetDiskVolumeSerialNumber();
        }
        /// <summary>
        /// 生成计算机ID号
        /// </summary>
        /// <returns></returns>
        public static string CreateSysID()
        {
            try
            {
                // An empty CPU or MAC value yields an empty ID; "unknow" from a failed getter is
                // not empty and passes through into the ID.
                string cpuID = CpuID;
                string mac = MacAddress;
                if (string.IsNullOrEmpty(cpuID) || string.IsNullOrEmpty(mac))
                    return "";
                // Separators are stripped from the whole joined text: for example, CPU "AB-12" and
                // MAC "00:1A:2B" give "AB12_001A2B".
                return (CpuID + "_" + MacAddress).Replace("-", "").Replace(":", "").Replace(" ", "");
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取硬盘卷标号
        /// </summary>
        /// <returns></returns>
        private static string GetDiskVolumeSerialNumber()
        {
            try
            {
                // Queries only the logical disk C:; on a machine without it, Get throws and the
                // method returns "unknow".
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                disk.Get();
                return disk.GetPropertyValue("VolumeSerialNumber").ToString();
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        private static string GetCpuID()
        {
            try
            {
                string cpuInfo = "";
                ManagementClass mc = new ManagementClass("Win32_Processor");
                // With several processors, the loop keeps the ProcessorId of the last instance
                // enumerated.
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                }
                // Returns an empty string if the query lists no processor.
                return cpuInfo;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 获取网卡硬件地址
        /// </summary>
        /// <returns></returns>
        private static string GetMacAddress()
        {
            try
            {
                string mac = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Takes the first adapter that has IP enabled and stops. When none has, the
                    // result stays empty, which makes CreateSysID return an empty ID.
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        mac = mo["MacAddress"].ToString();
                        break;
                    }
                }
                return mac;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        private static string GetDiskID()
        {
            try
            {

                string HDid = "";
                ManagementClass mc = new ManagementClass("Win32_DiskDrive");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Reads the Model property, not a serial number, and keeps the value of the
                    // last drive enumerated.
                    HDid = (string)mo.Properties["Model"].Value;
                }
                return HDid;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        ///  获取IP地址
        /// </summary>
        /// <returns></returns>
        private static string GetIPAddress()
        {
            try
            {
                string st = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        // IpAddress is an array per adapter and only its first element is kept. A
                        // null array on an enabled adapter ends in the catch and gives "unknow".
                        st = ((System.Array)(mo.Properties["IpAddress"].Value)).GetValue(0).ToString();
                        break;
                    }
                }
                return st;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 操作系统的登录用户名
        /// </summary>
        /// <returns></returns>
        private static string GetUserName()
        {
            try
            {
                // Gives the name of the account running the process.
                return System.Environment.UserName;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// PC名
        /// </summary>
        /// <returns></returns>
        private static string GetComputerName()
        {
            try
            {
                // Gives the NetBIOS name of this computer.
                return System.Environment.MachineName;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 系统类型
        /// </summary>
        /// <returns></returns>
        private static string GetSystemType()
        {
            try
            {
                string st = "";
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Win32_ComputerSystem normally has one instance; if there are more, the loop
                    // keeps the last value.
                    st = mo["SystemType"].ToString();
                }
                return st;
            }
            catch
            {
                return "unknow";
            }
        }
        /// <summary>
        /// 物理内存
        /// </summary>
        /// <returns></returns>
        private static string GetTotalPhysicalMemory()
        {
            try
            {
                string st = "";
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // WMI reports this value in bytes, and it is returned as decimal text.
                    st = mo["TotalPhysicalMemory"].ToString();
                }
                return st;
            }
            catch
            {
                return "unknow";
            }
        }
    }
}
