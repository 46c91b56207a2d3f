/*
 * Runs the cleaner list through whole analyze and clean cycles on real files and checks the sizes
 * shown. Helpers click a button and pump messages until the cleaner thread ends. Files are seeded
 * under the profile folders read from LOCALAPPDATA and windir. The tests cover the saved check
 * state, both languages, failed deletes, a running browser, and whether the window stays
 * responsive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker;
using Xunit;

public class CleanerTests
{
    /// <summary>
    /// Zero-filled file named after its size, so files of different sizes can share a folder.
    /// </summary>
    static string Put(string folder, int bytes)
    {
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "junk" + bytes + ".tmp");
        File.WriteAllBytes(file, new byte[bytes]);
        return file;
    }

    /// <summary>
    /// Blocks until the cleaner thread ends. It keeps pumping messages so the thread's Invoke calls
    /// can finish.
    /// </summary>
    static void Run(Form1 form, string button)
    {
        Window.Click(Window.Get<Button>(form, button));
        while (Window.Get<Thread>(form, "thr").IsAlive) Application.DoEvents();
        // One more pump runs any Log lines that were queued last with BeginInvoke.
        Application.DoEvents();
    }

    static ListViewItem Item(ListView list, string group, string text)
    {
        // Items are told apart by their group's Tag and their text, since browsers reuse the same
        // item names.
        return list.Items.Cast<ListViewItem>().Single(i => i.Group.Tag.ToString() == group && i.Text == text);
    }

    static void CheckOnly(ListView list, params ListViewItem[] items)
    {
        foreach (ListViewItem item in list.Items) item.Checked = items.Contains(item);
    }

    [Fact]
    public void ListInBothLanguagesWithTheSavedChoice()
    {
        // Each line is index:state; 1 means checked, as the first three items show.
        File.WriteAllLines(Path.Combine(Application.StartupPath, "TweakMe!-Cleaner.settings"), new[] { "0:1", "1:0", "2:1" });
        Form1 form = Window.Start(3);
        ListView list = Window.Get<ListView>(form, "lCleaner");
        Assert.True(list.Items[0].Checked && !list.Items[1].Checked && list.Items[2].Checked);
        foreach (string group in new[] { "cr", "chromium" })
        {
            Item(list, group, "Recent History");
            Item(list, group, "Temporary Internet Files");
        }
        Assert.Equal("Applications", list.Groups["apps"].Header);
        form.Close();

        // The second argument starts the window in German, as the German texts asserted below
        // show.
        Form1 german = Window.Start(3, true);
        list = Window.Get<ListView>(german, "lCleaner");
        Item(list, "cr", "Verlauf");
        Item(list, "win", "Temporäre Benutzerdateien");
        Assert.Equal("Anwendungen", list.Groups["apps"].Header);
        german.Close();
    }

    [Fact]
    public void AnalyzeMeasuresAndCleanDeletesTheCheckedItems()
    {
        string local = Environment.GetEnvironmentVariable("LOCALAPPDATA");
        // The folders are cleared first, so only the files seeded here are counted.
        foreach (string folder in new[] { local + "/Temp", local + "/Google", local + "/Chromium", Environment.GetEnvironmentVariable("windir") + "/Temp" })
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        string windowsTemp = Put(Environment.GetEnvironmentVariable("windir") + "/Temp", 100);
        string userTemp = Put(local + "/Temp/sub", 200);
        string terminal = Put(local + "/Microsoft/Terminal Server Client/Cache", 300);
        string chrome = Put(local + "/Google/Chrome/User Data/Default/Cache", 400);
        Form1 form = Window.Start(3);
        ListView list = Window.Get<ListView>(form, "lCleaner");
        CheckOnly(list, Item(list, "win", "Temporary Windows Files"), Item(list, "win", "Temporary User Files"),
            Item(list, "win", "Terminal Server Cache"), Item(list, "cr", "Temporary Internet Files"));

        Run(form, "btnAnalyze");
        // 100 + 200 + 300 + 400 B from the four checked items gives 1000 B.
        Assert.Equal("Garbage: 1000 B", Window.Get<Label>(form, "lCleanSpace").Text);
        Assert.Equal("[300 B]", Item(list, "win", "Terminal Server Cache").SubItems[1].Text);
        // Analyze only measures, so all four files must still exist.
        Assert.True(File.Exists(windowsTemp) && File.Exists(userTemp) && File.Exists(terminal) && File.Exists(chrome));

        Item(list, "win", "Temporary Windows Files").Checked = false;
        Run(form, "btnClean");
        // Windows Temp is unchecked, so 1000 − 100 = 900 B.
        Assert.Equal("Cleaned: 900 B", Window.Get<Label>(form, "lCleanedSpace").Text);
        Assert.True(File.Exists(windowsTemp));
        Assert.False(File.Exists(userTemp) || File.Exists(terminal) || File.Exists(chrome));
        string[] saved = File.ReadAllLines(Path.Combine(Application.StartupPath, "TweakMe!-Cleaner.settings"));
        // The clean saves the check state, and the unchecked item is stored as index:0.
        Assert.Contains(list.Items.IndexOf(Item(list, "win", "Temporary Windows Files")) + ":0", saved);

        // each profile counted once, though both the home path and the AppData path lead to the users folder
        foreach (string browser in new[] { "/Google/Chrome", "/Chromium" })
            foreach (string name in new[] { "History", "Cookies", "Thumbnails" })
                Put(local + browser + "/User Data/Default/" + name, 100);
        CheckOnly(list, list.Items.Cast<ListViewItem>().Where(i => (i.Group.Tag.ToString() == "cr" || i.Group.Tag.ToString() == "chromium") && i.Text != "Temporary Internet Files").ToArray());
        Run(form, "btnAnalyze");
        // 200 B, two of Chromium's 100 B files, shows each file counted once.
        Assert.Equal("[200 B]", Item(list, "chromium", "Recent History").SubItems[1].Text);
        Assert.Equal("Garbage: 800 B", Window.Get<Label>(form, "lCleanSpace").Text);

        // Opera's vps folder, and a Visual Studio 2008 that was never installed
        Put(local + "/Opera/Opera/vps", 70);
        CheckOnly(list, Item(list, "op", "Temporary Internet Files"), Item(list, "apps", "Visual Studio 2008 History"));
        Run(form, "btnAnalyze");
        Assert.Equal("[70 B]", Item(list, "op", "Temporary Internet Files").SubItems[1].Text);
        // An application that was never installed shows N/A, not a size.
        Assert.Equal("[N/A]", Item(list, "apps", "Visual Studio 2008 History").SubItems[1].Text);

        // a file that can't be deleted is not reported as cleaned
        string locked = Put(Environment.GetEnvironmentVariable("windir") + "/Temp/locked", 30);
        // chattr +i makes the file immutable, so File.Delete fails. It must be undone in finally,
        // or later runs could not delete the file either.
        Process.Start("chattr", "+i \"" + locked + "\"").WaitForExit();
        try
        {
            CheckOnly(list, Item(list, "win", "Temporary Windows Files"));
            Run(form, "btnClean");
            // The 30 B locked file is subtracted, leaving the 100 B file that was deleted.
            Assert.Equal(" - [100 B]", Item(list, "win", "Temporary Windows Files").SubItems[1].Text);
        }
        finally
        {
            Process.Start("chattr", "-i \"" + locked + "\"").WaitForExit();
        }

        // the users' UserAssist keys are looked for past a user key that has no Explorer key
        Registry.SetValue(@"HKEY_USERS\S-1-5-21-7_Classes\Local Settings", "MuiCache", "1");
        CheckOnly(list, Item(list, "win", "Recent History"));
        Run(form, "btnClean");
        // A null reference would show up as its message in the log.
        Assert.DoesNotContain("Object reference", Window.Get<RichTextBox>(form, "rtbLog").Text);
        form.Close();
    }

    [Fact]
    public void WindowStaysFreeWhileTheCleanerWorks()
    {
        string bin = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "slow");
        Directory.CreateDirectory(bin);
        // Stub "net" first on PATH: it marks that it started, then waits up to 50 × 0.1 s for
        // "go". If none arrives it leaves "timeout".
        File.WriteAllText(bin + "/net", "#!/bin/sh\ntouch " + bin + "/started\nfor i in $(seq 50); do [ -e " + bin + "/go ] && exit 0; sleep 0.1; done\ntouch " + bin + "/timeout\n");
        Process.Start("chmod", "+x " + bin + "/net").WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            Form1 form = Window.Start(3);
            ListView list = Window.Get<ListView>(form, "lCleaner");
            CheckOnly(list, Item(list, "win", "Windows Update Cache"));
            // Click has to return while the stub still waits; otherwise this thread could never
            // write "go" and the stub would time out.
            Window.Click(Window.Get<Button>(form, "btnClean"));
            while (!File.Exists(bin + "/started")) Application.DoEvents();
            File.WriteAllText(bin + "/go", "");
            while (Window.Get<Thread>(form, "thr").IsAlive) Application.DoEvents();
            Assert.False(File.Exists(bin + "/timeout"));
            form.Close();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void SelectAllChecksAllThenNone()
    {
        Form1 form = Window.Start(3);
        ListView list = Window.Get<ListView>(form, "lCleaner");
        list.Items[0].Checked = false;
        // With some rows unchecked, the first click checks them all.
        Window.Click(Window.Get<Button>(form, "btnSelectAll"));
        Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.True(i.Checked));
        Window.Click(Window.Get<Button>(form, "btnSelectAll"));
        Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.False(i.Checked));
        form.Close();
    }

    [Fact]
    public void RunningBrowserKeepsItsFiles()
    {
        string chromeExe = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "chrome");
        // A copy of sleep named chrome keeps a process of that name running for 30 s.
        File.Copy("/bin/sleep", chromeExe, true);
        Process browser = Process.Start(chromeExe, "30");
        try
        {
            string cache = Put(Environment.GetEnvironmentVariable("LOCALAPPDATA") + "/Google/Chrome/User Data/Default/Cache", 50);
            Form1 form = Window.Start(3);
            ListView list = Window.Get<ListView>(form, "lCleaner");
            CheckOnly(list, Item(list, "cr", "Temporary Internet Files"));
            // Answer returns the message box text and closes it with OK.
            string said = Window.Answer(() => Run(form, "btnClean"), DialogResult.OK);
            Assert.Contains("Browser running", said);
            // The cache file must survive while the browser is running.
            Assert.True(File.Exists(cache));
            form.Close();
        }
        finally
        {
            // Killed in finally, so a failing assertion does not leave the process running.
            browser.Kill();
        }
    }
}
