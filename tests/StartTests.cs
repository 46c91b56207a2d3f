/*
 * Drives the main form end to end. Each test sets up registry values or files, starts Form1
 * through Window.Start with a forced OS id, then reads private controls by field name and asserts
 * on what the form loaded or did. The last test skips the form and calls FrameWorkDetector
 * directly against registry keys it writes first.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartWithWindows7FillsEveryPanel()
    {
        string program = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "starter.exe");
        // Writing two bytes gives the Run value below an existing file to point at.
        File.WriteAllText(program, "MZ");
        // The command quotes the path and adds an argument, but the autorun assertion expects only
        // the value name Starter, found in sub-item 2.
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "Starter", "\"" + program + "\" /tray");
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\*\shellex\ContextMenuHandlers\Packer", "", "{0A0A0A0A-1111-2222-3333-444444444444}");

        Form1 form = Window.Start(3);

        Assert.Contains("Tweak Me!", form.Text);
        Assert.Contains("[Windows 7]", form.Text);
        Assert.NotEmpty(Window.Get<TreeView>(form, "tvTweaks").Nodes);
        Assert.NotEmpty(Window.Get<ListView>(form, "lCleaner").Items);
        Assert.Contains(Window.Get<ListView>(form, "lvAutorun").Items.Cast<ListViewItem>(), i => i.SubItems[2].Text == "Starter");
        // The item text is lowercased before comparing, so the handler key may be listed in any
        // case.
        Assert.Contains(Window.Get<ListView>(form, "lvContext").Items.Cast<ListViewItem>(), i => i.Text.ToLower() == "packer");
        string log = Window.Get<RichTextBox>(form, "rtbLog").Text;
        Assert.Contains("Loading: Tweak Me!", log);
        Assert.Contains("OS: Windows 7", log);
        form.Close();
    }

    [Fact]
    public void MenuAndBigButtonsBringTheirPanelsToFront()
    {
        Form1 form = Window.Start(3);
        // Clicking the top logo must open the top context menu, whose items are clicked in the
        // loop below.
        Window.Click(Window.Get<PictureBox>(form, "pTopTweakMe"));
        Assert.True(Window.Get<ContextMenuStrip>(form, "cMenuTopStrip").Visible);
        foreach (string[] pair in new[] {
            new[] { "profilesToolStripMenuItem", "pProfiles" }, new[] { "logToolStripMenuItem", "pLog" },
            new[] { "optionsToolStripMenuItem", "pOptions" }, new[] { "aboutToolStripMenuItem", "pAbout" },
            new[] { "pBigButtonStartup", "pAutorun" }, new[] { "pBigButtonContext", "pContextMenu" } })
        {
            // Get<object> avoids a failing cast because the sources are both menu items and
            // picture boxes; Click chooses PerformClick or OnClick to suit each.
            Window.Click(Window.Get<object>(form, pair[0]));
            // Child index 0 is the front of the form's z-order, so each click must bring its panel
            // on top.
            Assert.Equal(0, form.Controls.GetChildIndex(Window.Get<Panel>(form, pair[1])));
        }
        form.Close();
    }

    [Fact]
    public void LogSaveWritesTheLogToTheChosenFile()
    {
        Form1 form = Window.Start(3);
        string file = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "tweakme-test.log");
        File.Delete(file);
        ContextMenuStrip menu = Window.Get<ContextMenuStrip>(form, "cMenuLogStrip");
        // The log menu is never shown, so the first item's click is raised through the protected
        // OnItemClicked. Answer fills the save dialog with the file name and answers the
        // confirmation with OK, returning its text.
        string said = Window.Answer(() => typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(menu.Items[0]) }), DialogResult.OK, file);
        Assert.Contains("Loading: Tweak Me!", File.ReadAllText(file));
        Assert.Contains("successfully exported", said);
        form.Close();
    }

    [Fact]
    public void FrameworksListsInstalledVersionsOnly()
    {
        string ndp = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\";
        Registry.SetValue(ndp + "v2.0.50727", "Install", 1);
        Registry.SetValue(ndp + "v2.0.50727", "Version", "2.0.50727.4927");
        Registry.SetValue(ndp + "v4\\Full", "Install", 1);
        Registry.SetValue(ndp + "v4\\Full", "Version", "4.8.03761");
        Registry.SetValue(ndp + "v3.5", "Install", 0);
        Registry.SetValue(ndp + "v3.5", "Version", "3.5.30729.4926");

        // found must hold 2.0 for 2.0.50727.4927 and 4.8 for 4.8.03761, while v3.5, whose Install
        // is 0, must be absent.
        string[] found = FrameWorkDetector.GetExistingFrameworks();

        Assert.Contains("2.0", found);
        Assert.Contains("4.8", found);
        Assert.DoesNotContain("3.5", found);
    }
}
