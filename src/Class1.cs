/*
 * Runs as an installer custom action: on commit it reads the executable path registered for
 * ceappmgr.exe from the local-machine registry, shows a file-copy progress form, and then starts
 * that executable with a quoted .ini path. A missing registry key, or a connection or copy error
 * reported by the form, throws and fails the install. Rollback shows a message after the base
 * rollback.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PreyCustomAction
{
    public class PlaceholderClass
    {
        public PlaceholderClass()
        {
            
        }
        
    }

    /// <summary>
    /// RunInstaller(true) lets setup tools find and run this installer class.
    /// </summary>
    [RunInstaller(true)]
    public class PreyInstallerClass : Installer
    {
        
        private System.ComponentModel.IContainer components = null;
		
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose call releases the container; a finalizer call skips it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
				
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public PreyInstallerClass()
        {
            InitializeComponent();
        }

        public override void Rollback(IDictionary mySavedState)
        {
            base.Rollback(mySavedState);
            MessageBox.Show("The Rollback method of 'Prey3D' has been called"); 
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            // OpenSubKey returns null when the key is absent, which leads to the exception branch
            // below.
            RegistryKey activeSyncKey = Registry.LocalMachine.OpenSubKey(@"Software\microsoft\windows\currentversion\app paths\ceappmgr.exe");

            if (activeSyncKey != null)
            {
                // GetValue(null) reads the key's default value; a non-string value becomes null,
                // and the copy step is skipped without error.
                string activeSync = activeSyncKey.GetValue(null) as string;
                activeSyncKey.Close();
                // The path contains spaces, so quotes keep it a single argument.
                string filesInstallerPath = "\"" + @"C:\Program Files\Example Studio\Prey 3D\PreyStage1.ini" + "\"";
                if (activeSync != null)
                {
                    // run the file copying program...
                    ProgressIndicators.Form1 form = new ProgressIndicators.Form1();
                    
                    Application.EnableVisualStyles();
                    // Application.Run blocks until the form closes, so its error flags are read
                    // only after copying ends.
                    Application.Run(form);

                    if (!form.connectionError && !form.copyError)
                    {

                        Process p = new Process();
                        p.StartInfo.FileName = activeSync;
                        p.StartInfo.Arguments = filesInstallerPath;
                        p.Start();
                        while(!p.HasExited) {
                        }
                        p.Close();
                    }
                    else
                    {
                        // When both flags are set, the connection error is reported.
                        if (form.connectionError)
                            throw new InstallException("Device not connected");
                        throw new InstallException("Error copying files");
                    }
                }
            }
            else
            {
                throw new Exception("Active Sync is not installed on your computer.\n" +
                    "You need to install Active Sync before you can continue.");
            }
            
        }
    }
}
