/*
 * Presses the fix buttons and SSD checkboxes, then checks the registry values they write. It also
 * reads the state files that the stub programs leave under STUB_ROOT/state. Press closes the
 * message each button shows and returns its text. The tests run on different OS ids and in both
 * languages. One test removes every program from PATH, and the button must still report success.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker;
using Xunit;

public class FixesTests
{
    static string State(string name)
    {
        // Each stub program writes what it was asked to do into a file named after itself.
        return File.ReadAllText(Environment.GetEnvironmentVariable("STUB_ROOT") + "/state/" + name);
    }

    static string Press(Form1 form, string button)
    {
        return Window.Answer(() => Window.Click(Window.Get<Button>(form, button)), DialogResult.OK);
    }

    [Fact]
    public void FixButtonsWriteTheRegistryAndRunTheirPrograms()
    {
        // OS id 1 is XP, in the numbering Form1 uses.
        Form1 form = Window.Start(1);
        Assert.Contains("Done!", Press(form, "b_Fix_BootDefrag"));
        Assert.Equal("Y", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction", "Enable", null));
        Press(form, "b_Fix_Burning");
        Assert.Equal(3, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\ImapiService", "Start", null));
        // Autoplay's handler is called by name through reflection with a null sender; its message
        // is closed with OK.
        Window.Answer(() => typeof(Form1).GetMethod("b_Fix_Autoplay_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }), DialogResult.OK);
        Assert.Equal(145, Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoDriveTypeAutoRun", null));
        Assert.Equal(2, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\ShellHWDetection", "Start", null));
        Press(form, "b_Fix_Taskman");
        Assert.Equal(0, Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Policies\System", "DisableTaskMgr", null));
        Press(form, "b_Fix_HibernationOff");
        Press(form, "b_FixesEnableLBL");
        // The pause gives the started programs time to write their state files before they are
        // read.
        System.Threading.Thread.Sleep(500);
        Assert.Contains("hibernate off", State("powercfg"));
        Assert.Contains("{default} bootmenupolicy legacy", State("bcd"));
        // Disabling switches the same boot entry's policy back to standard.
        Press(form, "b_FixesDisableLBL");
        Assert.Contains("{default} bootmenupolicy standard", State("bcd"));
        form.Close();

        // The second argument gives the German interface, so the success text is "Fertig!".
        Form1 german = Window.Start(3, true);
        Assert.Contains("Fertig!", Press(german, "b_Fix_Prefetch"));
        Assert.Equal(3, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters", "EnablePrefetcher", null));
        german.Close();
    }

    [Fact]
    public void ProgramThatCannotStartIsReported()
    {
        string path = Environment.GetEnvironmentVariable("PATH");
        Form1 form = Window.Start(3);
        try
        {
            // With no program reachable on PATH, starting one fails.
            Environment.SetEnvironmentVariable("PATH", "/nonexistent");
            string said = Press(form, "b_FixesEnableLBL");
            // The button still reports success, and the log must not contain the boot-menu line.
            Assert.Contains("Done!", said);
            Assert.DoesNotContain("Bootmenupolicy", Window.Get<RichTextBox>(form, "rtbLog").Text);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
        form.Close();
    }

    [Fact]
    public void SsdBoxesChangeAndUndoTheirSettings()
    {
        Form1 form = Window.Start(3);
        CheckBox trim = Window.Get<CheckBox>(form, "c_SSD_Trim");
        // Checking the TRIM box runs fsutil at once with delete notifications on (0); unchecking
        // sets them back to 1.
        trim.Checked = true;
        Assert.Contains("DisableDeleteNotify = 0", State("fsutil"));
        Assert.True(trim.Checked);
        trim.Checked = false;
        Assert.Contains("DisableDeleteNotify = 1", State("fsutil"));

        string prefetch = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters";
        Window.Get<CheckBox>(form, "c_SSD_Defrag").Checked = true;
        Window.Get<CheckBox>(form, "c_SSD_BootDefrag").Checked = true;
        Window.Get<CheckBox>(form, "c_SSD_Prefetch").Checked = true;
        // Each SSD box writes its value at once. Unchecking Prefetch and BootDefrag restores the
        // values asserted below.
        Assert.Equal(4, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\defragsvc", "Start", null));
        Assert.Equal("N", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction", "Enable", null));
        Assert.Equal(0, Registry.GetValue(prefetch, "EnableSuperfetch", null));
        Window.Get<CheckBox>(form, "c_SSD_Prefetch").Checked = false;
        Window.Get<CheckBox>(form, "c_SSD_BootDefrag").Checked = false;
        Assert.Equal(3, Registry.GetValue(prefetch, "EnablePrefetcher", null));
        Assert.Equal("Y", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction", "Enable", null));
        form.Close();
    }
}
