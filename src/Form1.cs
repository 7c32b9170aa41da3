/*
 * Copies every file from the Data folder beside the assembly to \Program Files\Prey 3D\ on the
 * connected device as soon as the form is shown, advancing the progress bar once per file. If no
 * device is present it sets connectionError. If anything from Connect to Disconnect throws, it
 * sets copyError. The form closes itself on every path, so these two public flags are the only
 * result it leaves.
 */
using System;
using System.IO;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;

namespace ProgressIndicators
{
    /// <summary>
    /// Copies the data files onto the connected device.
    /// </summary>
    public class Form1 : Form
    {
        public bool connectionError;
        public bool copyError;
        private ProgressBar progressBar = new ProgressBar();

        public Form1()
        {
            Height = 70;
            progressBar.Dock = DockStyle.Fill;
            Controls.Add(progressBar);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            RAPI rapi = new RAPI();
            if (!rapi.DevicePresent)
            {
                connectionError = true;
            }
            else
            {
                try
                {
                    rapi.Connect();
                    // CodeBase, not Location: a test runner shadow-copies this DLL.
                    string dll = new Uri(GetType().Assembly.CodeBase).LocalPath;
                    string[] files = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(dll), "Data"));
                    // With no files, the loop copies nothing and the form simply closes.
                    progressBar.Maximum = files.Length;
                    foreach (string file in files)
                    {
                        // Overwrite is true, so a rerun replaces copies already on the device.
                        rapi.CopyFileToDevice(file, @"\Program Files\Prey 3D\" + Path.GetFileName(file), true);
                        progressBar.PerformStep();
                        // The loop runs on the UI thread inside OnShown, so Refresh forces the
                        // repaint that pending paint messages would otherwise delay.
                        progressBar.Refresh();
                    }
                    rapi.Disconnect();
                }
                catch (Exception)
                {
                    copyError = true;
                }
            }
            Close();
        }
    }
}
