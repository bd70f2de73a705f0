/*
 * Reads hardware identifiers: the processor ID and the MAC address of an IP-enabled network
 * adapter through WMI queries, and a disk serial number passed through MD5.Encrypt16.
 */
using System.Management;
using Landeria.CommonLib.App.Cryptography;

namespace Landeria.CommonLib.App
{
    using Hardware;

    public class MachineCode
    {
        /// <summary>  
        /// 取得设备CPU序列号  
        /// </summary>  
        public static string GetCpuInfo()
        {
            // Stays a single space when no processor instance is returned; with several
            // processors, the last one enumerated wins.
            string str = " ";
            using (ManagementClass mmClass = new ManagementClass("Win32_Processor"))
            {
                ManagementObjectCollection moc = mmClass.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    str = mo.Properties["ProcessorId"].Value.ToString();//序列号  
                    mo.Dispose();
                }
            }
            return str.ToString();
        }


        /// <summary>  
        /// 取得设备硬盘的物理序列号  
        /// </summary>  
        public static string GetHDID()
        {
            // Reads drive index 0 and returns the MD5.Encrypt16 result rather than the raw serial.
            return MD5.Encrypt16(AtapiDevice.GetHddInfo(0).SerialNumber);
        }

        /// <summary>  
        /// 取得设备Mac物理地址  
        /// </summary>  
        public static string GetMoAddress()
        {
            string addr = " ";
            using (ManagementClass mmClass = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                ManagementObjectCollection moc = mmClass.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Adapters without IP enabled are skipped, the last enabled adapter enumerated
                    // wins, and a single space is returned if none qualify.
                    if ((bool)mo["IPEnabled"])
                        addr = mo["MacAddress"].ToString();
                    mo.Dispose();
                }
            }
            return addr.ToString();
        }
    }
}
