// Stand-in for OpenNETCF's RAPI class: the device's storage is the folder that DEVICE_ROOT names.
using System;
using System.IO;

namespace OpenNETCF.Desktop.Communication
{
    public class RAPI
    {
        private string root = Environment.GetEnvironmentVariable("DEVICE_ROOT");

        public bool DevicePresent
        {
            get { return Directory.Exists(root); }
        }

        public void Connect() { }

        public void Disconnect() { }

        public void CopyFileToDevice(string localFile, string remoteFile, bool overwrite)
        {
            string target = root + remoteFile.Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(localFile, target, overwrite);
        }
    }
}
