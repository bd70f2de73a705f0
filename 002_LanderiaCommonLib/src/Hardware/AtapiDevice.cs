/*
 * Reads a disk's serial number, and the free space under a path, from the operating system.
 * GetHddInfo asks WMI for Win32_PhysicalMedia on Windows and reads the /sys/block tree on other
 * systems. It returns an empty serial when nothing is found. GetFreeSpace picks the ready drive
 * whose root is the longest prefix of the full path.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;

namespace Landeria.CommonLib.Hardware
{
    /// <summary>
    /// 硬盘信息
    /// </summary>
    public class HardDiskInfo
    {
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// 磁盘设备：序列号与剩余空间，取自本机系统
    /// </summary>
    public class AtapiDevice
    {
        /// <summary>
        /// 第driveIndex块硬盘的序列号；Windows 取自 WMI，其他系统取自 /sys/block
        /// </summary>
        public static HardDiskInfo GetHddInfo(int driveIndex)
        {
            HardDiskInfo info = new HardDiskInfo { SerialNumber = "" };
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
                {
                    // Skip takes the media in WMI's enumeration order; an index past the end
                    // yields null, and the serial stays "".
                    ManagementObject media = searcher.Get().Cast<ManagementObject>().Skip(driveIndex).FirstOrDefault();
                    if (media != null && media["SerialNumber"] != null)
                        info.SerialNumber = media["SerialNumber"].ToString().Trim();
                }
                return info;
            }
            // loop and ram devices are dropped and the rest sorted by path, so /sys/block/nvme0n1
            // comes before /sys/block/sda as index 0.
            string[] disks = Directory.Exists("/sys/block")
                ? Directory.GetDirectories("/sys/block").Where(d => !System.IO.Path.GetFileName(d).StartsWith("loop") && !System.IO.Path.GetFileName(d).StartsWith("ram")).OrderBy(d => d).ToArray()
                : new string[0];
            if (driveIndex < disks.Length)
            {
                // The first of these files that exists wins, and its text is trimmed of any
                // trailing newline.
                foreach (string name in new[] { "device/serial", "serial", "device/wwid", "wwid" })
                {
                    string file = System.IO.Path.Combine(disks[driveIndex], name);
                    if (System.IO.File.Exists(file))
                    {
                        info.SerialNumber = System.IO.File.ReadAllText(file).Trim();
                        break;
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// 路径所在磁盘的可用空间（字节）
        /// </summary>
        public static ulong GetFreeSpace(string path)
        {
            string full = System.IO.Path.GetFullPath(path);
            // The longest matching root wins, so for /home/x a drive rooted at /home beats one
            // rooted at /.
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && full.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
            // Returns 0 when no ready drive contains the path.
            return drive == null ? 0 : (ulong)drive.AvailableFreeSpace;
        }
    }
}
