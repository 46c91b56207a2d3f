/*
 * Exercises the tweak tree of the main form: loading per OS id and language, the rules for
 * checking nodes, saving checked tweaks to the registry, discarding, profile files and options
 * kept in a settings file. Tweak finds a node among the children of the top-level category nodes
 * by its Name or its visible Text, and Categories returns the top-level captions. Prompts raised
 * during an action are answered through Window.Answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker;
using Xunit;

public class TweakTests
{
    static TreeNode Tweak(Form1 form, string name)
    {
        // Only the second tree level is searched, and a miss returns null, so a misspelled name
        // fails with a NullReferenceException where the node is used.
        return Window.Get<TreeView>(form, "tvTweaks").Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Name == name || n.Text == name);
    }

    static string[] Categories(Form1 form)
    {
        return Window.Get<TreeView>(form, "tvTweaks").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
    }

    [Fact]
    public void TreeShowsTheTweaksOfEachWindows()
    {
        Form1 xp = Window.Start(1);
        Assert.DoesNotContain("User Account Control", Categories(xp));
        Assert.DoesNotContain("Aero", Categories(xp));
        Assert.DoesNotContain("Modern UI", Categories(xp));
        // The status text is compared verbatim, backslash included, so any change to the tweak
        // definitions or their compatibility changes these expected numbers.
        Assert.Equal("Compatible tweaks: 138\\176", Window.Get<Label>(xp, "toolStripStatusLabel2").Text);
        xp.Close();

        // The second argument switches the form to German, which the localized status text below
        // confirms.
        Form1 eight = Window.Start(4, true);
        Assert.Contains("Modern UI", Categories(eight));
        Assert.Equal("Passende Tweaks: 149\\176", Window.Get<Label>(eight, "toolStripStatusLabel2").Text);
        eight.Close();
    }

    [Fact]
    public void TreeShowsDescriptionsAndKeepsTheRulesOfChecking()
    {
        // Only the app timeout matches the 2000 that saving writes for both values, and with one
        // value differing the tweak must still load unchecked.
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control", "WaitToKillServiceTimeout", "20000");
        Registry.SetValue(@"HKEY_USERS\.DEFAULT\Control Panel\Desktop", "WaitToKillAppTimeout", "2000");
        Form1 form = Window.Start(3);
        Assert.False(Tweak(form, "Speed up the shutdown").Checked);
        TreeView tree = Window.Get<TreeView>(form, "tvTweaks");
        // Selecting a node must fill txtdescription with that tweak's text.
        tree.SelectedNode = Tweak(form, "83");
        Assert.Contains("Show hidden files and folders", Window.Get<RichTextBox>(form, "txtdescription").Text);
        Assert.Contains("hidden attribute", Window.Get<RichTextBox>(form, "txtdescription").Text);

        // Top-level nodes are categories, and an attempt to check one must be reverted.
        tree.Nodes[0].Checked = true;
        Assert.False(tree.Nodes[0].Checked);

        Tweak(form, "83").Checked = true;
        Tweak(form, "89").Checked = true;
        // Unchecking the first tweak must also uncheck the second, so the second cannot stay
        // checked on its own.
        Tweak(form, "83").Checked = false;
        Assert.False(Tweak(form, "89").Checked);
        form.Close();
    }

    [Fact]
    public void SaveWritesTheValuesOfChangedTweaks()
    {
        string advanced = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
        Registry.SetValue(advanced, "HideFileExt", 1, RegistryValueKind.DWord);
        Form1 form = Window.Start(3);
        // With HideFileExt preset to 1 the tweak loads checked, and after it is unchecked, saving
        // must write 0.
        Assert.True(Tweak(form, "26").Checked);

        Tweak(form, "26").Checked = false;
        Tweak(form, "Launch folder windows in a separate process").Checked = true;
        Tweak(form, "Speed up the shutdown").Checked = true;
        Tweak(form, "124").Checked = true;
        // Yes answers every prompt during the save, including the Aero service restart question,
        // whose text ends up in said.
        string said = Window.Answer(() => Window.Click(Window.Get<Button>(form, "btnSave")), DialogResult.Yes);

        Assert.Equal(0, Registry.GetValue(advanced, "HideFileExt", null));
        Assert.Equal(1, Registry.GetValue(advanced, "SeparateProcess", null));
        Assert.Equal("2000", Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control", "WaitToKillServiceTimeout", null));
        Assert.Equal("2000", Registry.GetValue(@"HKEY_USERS\.DEFAULT\Control Panel\Desktop", "WaitToKillAppTimeout", null));
        Assert.Equal(1, Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\DWM", "Composition", null));
        Assert.Contains("Restart Aero service?", said);
        // The restart is checked through the services state file under STUB_ROOT, which must list
        // uxsms as running.
        Assert.Contains("uxsms running", File.ReadAllText(Environment.GetEnvironmentVariable("STUB_ROOT") + "/state/services"));
        // Saving must leave the tree's checks as they were, not reset them.
        Assert.True(Tweak(form, "Speed up the shutdown").Checked);
        form.Close();
    }

    [Fact]
    public void DiscardReloadsTheTreeFromTheRegistry()
    {
        Form1 form = Window.Start(2);
        Tweak(form, "Show the full path in the title bar").Checked = true;
        // Discard rebuilds the tree from the registry, dropping the unsaved check.
        Window.Click(Window.Get<Button>(form, "btnDiscard"));
        Assert.False(Tweak(form, "Show the full path in the title bar").Checked);
        form.Close();
    }

    [Fact]
    public void ProfilesSaveLoadAndDefaults()
    {
        Form1 form = Window.Start(3);
        string file = Path.Combine(Environment.GetEnvironmentVariable("STUB_ROOT"), "test.TweakMe");
        File.Delete(file);
        Tweak(form, "Disable Aero Peek").Checked = true;
        Window.Answer(() => Window.Click(Window.Get<Button>(form, "btnSaveProfile")), DialogResult.OK, file);
        string[] lines = File.ReadAllLines(file);
        // The saved file must have exactly 144 lines, and the checked tweak appears as its node
        // Name followed by :1.
        Assert.Equal(144, lines.Length);
        Assert.Contains(Tweak(form, "Disable Aero Peek").Name + ":1", lines);

        Window.Click(Window.Get<Button>(form, "btnDiscard"));
        Assert.False(Tweak(form, "Disable Aero Peek").Checked);
        Window.Answer(() => Window.Click(Window.Get<Button>(form, "btnLoadProfile")), DialogResult.OK, file);
        Assert.True(Tweak(form, "Disable Aero Peek").Checked);

        // A null file name cancels the open dialog, and the form must report that as a failed
        // import.
        string said = Window.Answer(() => Window.Click(Window.Get<Button>(form, "btnLoadProfile")), DialogResult.OK, null);
        Assert.Contains("could not be imported", said);

        // The default profile must check node 150 and clear the Aero Peek tweak checked earlier.
        Window.Answer(() => Window.Click(Window.Get<Button>(form, "btnLoadDefaultProfile")), DialogResult.OK);
        Assert.True(Tweak(form, "150").Checked);
        Assert.False(Tweak(form, "Disable Aero Peek").Checked);
        form.Close();

        Form1 eight = Window.Start(4);
        // For OS id 4 the default profile reports that it is not available, and nothing may be
        // imported.
        said = Window.Answer(() => Window.Click(Window.Get<Button>(eight, "btnLoadDefaultProfile")), DialogResult.OK);
        Assert.Contains("Not available", said);
        Assert.DoesNotContain("Imported...", said);
        eight.Close();
    }

    [Fact]
    public void OptionsAskPersistAndFallBackToDefaults()
    {
        // Options persist in TweakMe!.settings in the application's startup directory, so deleting
        // it first starts from defaults.
        string settings = Path.Combine(Application.StartupPath, "TweakMe!.settings");
        File.Delete(settings);
        Form1 form = Window.Start(3);
        // Turning colours on asks to dismiss changes, and answering Yes must apply colours, seen
        // as a non-empty ForeColor on a tweak node.
        string said = Window.Answer(() => Window.Get<CheckBox>(form, "cbUseColours").Checked = true, DialogResult.Yes);
        Assert.Contains("Dismiss changes?", said);
        Assert.NotEqual(System.Drawing.Color.Empty, Tweak(form, "26").ForeColor);
        Window.Get<CheckBox>(form, "cAutoUpdate").Checked = true;
        form.Close();

        // A new form must read both options back from the settings file left by the first form,
        // while cRestorePoint stays off.
        Form1 again = Window.Start(3);
        Assert.True(Window.Get<CheckBox>(again, "cbUseColours").Checked);
        Assert.True(Window.Get<CheckBox>(again, "cAutoUpdate").Checked);
        Assert.False(Window.Get<CheckBox>(again, "cRestorePoint").Checked);
        again.Close();

        File.WriteAllText(settings, "broken");
        Form1 broken = null;
        // broken is assigned inside the lambda because Start has to run while Answer watches for
        // the message about the unreadable file.
        said = Window.Answer(() => broken = Window.Start(3), DialogResult.OK);
        Assert.Contains("Loaded default settings", said);
        Assert.False(Window.Get<CheckBox>(broken, "cbUseColours").Checked);
        broken.Close();
        File.Delete(settings);
    }
}
