/*
 * Tests PreyInstallerClass against a throwaway device folder that DEVICE_ROOT names, with two data
 * files and an App Paths entry for ceappmgr.exe. It checks a successful commit, the three commit
 * errors and the rollback message form.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using PreyCustomAction;
using Xunit;

public class InstallerTests
{
    const string AppPaths = @"Software\microsoft\windows\currentversion\app paths\ceappmgr.exe";
    /// <summary>
    /// Each test class instance gets its own unique device folder.
    /// </summary>
    string device = Path.GetTempPath() + Guid.NewGuid();

    public InstallerTests()
    {
        // A null value name sets the key's default value. Writing under LocalMachine needs
        // administrator rights.
        Registry.LocalMachine.CreateSubKey(AppPaths).SetValue(null, Path.GetFullPath("../../../../stubs/ceappmgr"));
        // Relative to the current directory, so the copy finds these files only when that is the
        // assembly's folder.
        Directory.CreateDirectory("Data");
        File.WriteAllText("Data/a.txt", "a");
        File.WriteAllText("Data/b.txt", "b");
        Directory.CreateDirectory(device);
        Environment.SetEnvironmentVariable("DEVICE_ROOT", device);
    }

    static void Commit()
    {
        new PreyInstallerClass().Commit(new Hashtable());
    }

    [Fact]
    public void CommitCopiesTheDataFilesAndStartsTheApplicationManager()
    {
        Commit();
        Assert.Equal("a", File.ReadAllText(device + "/Program Files/Prey 3D/a.txt"));
        Assert.Equal("b", File.ReadAllText(device + "/Program Files/Prey 3D/b.txt"));
        Assert.Contains(@"Prey 3D\PreyStage1.ini", File.ReadAllText(device + "/ceappmgr.log"));
    }

    [Fact]
    public void CommitFailsOnCopyDeviceOrActiveSync()
    {
        // A file named "Program Files" makes creating the target folder fail, so the copy sets
        // copyError.
        File.WriteAllText(device + "/Program Files", "not a folder");
        Assert.Equal("Error copying files", Assert.Throws<InstallException>(() => Commit()).Message);
        // Without the root folder, DevicePresent is false.
        Directory.Delete(device, true);
        Assert.Equal("Device not connected", Assert.Throws<InstallException>(() => Commit()).Message);
        Registry.LocalMachine.DeleteSubKeyTree(AppPaths);
        Assert.StartsWith("Active Sync is not installed", Assert.Throws<Exception>(() => Commit()).Message);
    }

    [Fact]
    public void RollbackShowsItsMessage()
    {
        int shown = 0;
        Timer timer = new Timer();
        // A Forms timer ticks only while a message loop runs, here the modal one inside Rollback;
        // the tick records the open form count and closes the form so Rollback returns.
        timer.Tick += delegate { shown = Application.OpenForms.Count; Application.OpenForms[0].Close(); };
        timer.Start();
        new PreyInstallerClass().Rollback(new Hashtable());
        timer.Stop();
        Assert.Equal(1, shown);
    }
}
