/*
 * Checks the autorun and context-menu managers against registry entries written before the window
 * starts. A disabled entry is one whose stored value starts with "-". Toggling a row's checkbox
 * adds or removes that dash at once. Restarting the window reads the changed state back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker;
using Xunit;

public class AutorunTests
{
    /// <summary>
    /// Machine-wide Run key. Wow is the 32-bit view of the same key; UserOnce and UserRun are the
    /// current user's keys.
    /// </summary>
    const string Run = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    const string Wow = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run";
    const string UserOnce = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce";
    const string UserRun = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run";

    static ListViewItem Entry(Form1 form, string name)
    {
        // Rows are matched on column 2. Single throws when zero or several rows match, so each
        // lookup also proves the name is unique.
        return Window.Get<ListView>(form, "lvAutorun").Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == name);
    }

    [Fact]
    public void AutorunListsEntriesAndTogglesThem()
    {
        string program = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "tray.exe");
        // A real file is needed so the row is not marked as missing; the content does not matter.
        File.WriteAllText(program, "MZ tray");
        Registry.SetValue(Run, "Tray", "\"" + program + "\" -silent");
        Registry.SetValue(Wow, "Updater", @"C:\Program Files\Vendor\missing.exe /check");
        // A leading dash stores the entry already disabled.
        Registry.SetValue(UserOnce, "Setup", "-" + program);
        Registry.SetValue(UserRun, "Sync", program);
        Registry.SetValue(UserRun, "Helper", "\"" + program + "\" /helper");
        string dashed = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "my-tool.exe");
        File.WriteAllText(dashed, "MZ tool");
        // The dash inside "my-tool" must not be taken for a disabled marker or the start of the
        // arguments.
        Registry.SetValue(UserRun, "Tool", dashed + " -minimized");

        Form1 form = Window.Start(3);
        ListViewItem tray = Entry(form, "Tray");
        // Every item in Tray's group is counted when its group differs from Groups[0]; Tray is one
        // of them, so a count of 0 means Tray sits in Groups[0].
        Assert.Equal(0, tray.Group.Items.Cast<ListViewItem>().Count(i => i.Group != Window.Get<ListView>(form, "lvAutorun").Groups[0]));
        Assert.True(tray.Checked);
        Assert.True(tray.ImageIndex >= 0);
        // The path column holds the bare program path, without quotes or arguments.
        Assert.Equal(program, tray.SubItems[3].Text);
        // The Wow entry is looked up as "missing", after its executable's name rather than its
        // value name.
        ListViewItem missing = Entry(form, "missing");
        // A program file that does not exist is shown in red.
        Assert.Equal(Color.Red, missing.SubItems[3].ForeColor);
        Assert.Equal(dashed, Entry(form, "Tool").SubItems[3].Text);
        ListViewItem setup = Entry(form, "Setup");
        // The disabled RunOnce entry sits in Groups[1] and starts unchecked.
        Assert.Same(Window.Get<ListView>(form, "lvAutorun").Groups[1], setup.Group);
        Assert.False(setup.Checked);

        // Each change is written to the registry at once, so the asserts below can read it with no
        // save step.
        tray.Checked = false;
        missing.Checked = false;
        setup.Checked = true;
        Entry(form, "Sync").Checked = false;
        Assert.Equal("-\"" + program + "\" -silent", Registry.GetValue(Run, "Tray", null));
        Assert.Equal(@"-C:\Program Files\Vendor\missing.exe /check", Registry.GetValue(Wow, "Updater", null));
        Assert.Equal(program, Registry.GetValue(UserOnce, "Setup", null));
        // Helper was never toggled, so its value must stay exactly as written.
        Assert.Equal("\"" + program + "\" /helper", Registry.GetValue(UserRun, "Helper", null));
        Assert.Equal("-" + program, Registry.GetValue(UserRun, "Sync", null));
        form.Close();

        // A new window must read the disabled state from the dashes alone.
        Form1 again = Window.Start(3);
        Assert.False(Entry(again, "Tray").Checked);
        Assert.True(Entry(again, "Setup").Checked);
        Entry(again, "Tray").Checked = true;
        Assert.Equal("\"" + program + "\" -silent", Registry.GetValue(Run, "Tray", null));
        again.Close();
    }

    [Fact]
    public void ContextMenuListsHandlersAndTogglesThem()
    {
        string handlers = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Directory\shellex\ContextMenuHandlers\";
        File.WriteAllText(Environment.GetEnvironmentVariable("windir") + "/sharer.dll", "MZ");
        // The handler's default value is the CLSID; its InProcServer32 default names the DLL.
        Registry.SetValue(handlers + "Sharer", "", "{AAAAAAAA-0000-0000-0000-000000000001}");
        // %windir% is expanded in the shown path, as the assertion on column 3 expects.
        Registry.SetValue(@"HKEY_CLASSES_ROOT\CLSID\{AAAAAAAA-0000-0000-0000-000000000001}\InProcServer32", "", "%windir%/sharer.dll");
        // The Drive handler is stored disabled, and its DLL path does not exist.
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Drive\shellex\ContextMenuHandlers\Lost", "", "-{AAAAAAAA-0000-0000-0000-000000000002}");
        Registry.SetValue(@"HKEY_CLASSES_ROOT\CLSID\{AAAAAAAA-0000-0000-0000-000000000002}\InProcServer32", "", @"C:\Gone\lost.dll");

        Form1 form = Window.Start(3);
        ListView list = Window.Get<ListView>(form, "lvContext");
        // Names are compared in lower case, so the list's capitalisation does not matter.
        ListViewItem sharer = list.Items.Cast<ListViewItem>().Single(i => i.Text.ToLower() == "sharer");
        ListViewItem lost = list.Items.Cast<ListViewItem>().Single(i => i.Text.ToLower() == "lost");
        Assert.Same(list.Groups[1], sharer.Group);
        Assert.Equal(Environment.GetEnvironmentVariable("windir") + "/sharer.dll", sharer.SubItems[3].Text);
        Assert.True(sharer.Checked);
        Assert.False(lost.Checked);
        Assert.Equal(Color.Red, lost.SubItems[3].ForeColor);

        sharer.Checked = false;
        lost.Checked = true;
        // Unchecking prefixes the CLSID value with a dash, and checking strips it.
        Assert.Equal("-{AAAAAAAA-0000-0000-0000-000000000001}", Registry.GetValue(handlers + "Sharer", "", null));
        Assert.Equal("{AAAAAAAA-0000-0000-0000-000000000002}", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Drive\shellex\ContextMenuHandlers\Lost", "", null));
        form.Close();
    }
}
