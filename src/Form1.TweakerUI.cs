/*
 * Builds the main window's startup state: it titles and logs the window, picks German or English,
 * checks for administrator rights, fills every control with the chosen language, and then loads
 * the tweak tree for one Windows version. The language and rights steps run only on a first load;
 * a reload (`reload` true) skips straight to choosing the Windows version and rebuilding the tree.
 * The Windows version comes from `overrideOSID` when it is not 1337, and otherwise from the
 * running system's major and minor version. The chosen version is stored in `OSid` and the `isXP`,
 * `isWindows7` and `isWindows8` flags, which the rest of the form reads. Finally it always brings
 * the tweaks panel to the front, whether or not loading succeeded.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker.Properties;
using System.Security.Principal;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sets up the window on first start (reload false) or only rebuilds the tweak tree for the
        /// chosen Windows version (reload true), so the title, language and rights prompt are
        /// handled once per run.
        /// </summary>
        void LoadTweakerUI(bool reload)
        {
            // Any exception in the language, translation or tree steps is logged by the catch at
            // the end; everything after the failing line in this block is skipped, but the tweaks
            // panel is still shown below.
            try
            {
                // A reload skips this block, so the title is not reset and the version suffix
                // added further down is appended only once.
                if (!reload)
                {
                    // The title is rebuilt from scratch here; the tree section later appends a
                    // suffix such as " - [Windows 7]" to it.
                    this.Text = AssemblyTitle + " " + AssemblyVersion;
                    Log("Loading: " + AssemblyTitle + " Version: " + AssemblyVersion);

                    #region Set the language for the GUI
                    // The installed UI culture name, e.g. "de-DE" or "en-US", is used only when no
                    // language switch was given.
                    String lang = System.Globalization.CultureInfo.InstalledUICulture.ToString();

                    // With neither switch set, the system culture decides; if both switches are
                    // set, the German branch is checked first and wins.
                    if (!this.langParEn && !this.langParDeu)
                    {
                        // A plain substring test: "de-DE" or "de-AT" gives German, "en-US" gives
                        // English.
                        if (lang.Contains("de")) //if the language is german...
                        {
                            german = true;
                        }

                        else
                        {
                            german = false;
                        }
                    }

                    else if (langParDeu)
                    {
                        // The German switch overrides the system culture.
                        german = true;
                    }

                    else if (langParEn)
                    {
                        // The English switch overrides the system culture.
                        german = false;
                    }
                    #endregion

                    #region Check if the program was started with administrator rights
                    // Any failure while reading the registry, querying the user's role or starting
                    // a new process is caught and ignored by the empty catch below, so the window
                    // keeps loading without a prompt.
                    try
                    {
                        // gotAdminRights starts true and is cleared only if the role check fails;
                        // isEnabled starts false and is set only if the registry says UAC is on.
                        bool isEnabled = false, gotAdminRights = true;
                        bool gotElevated = gotElevatedRights();

                        // Registry.GetValue returns the null default when the EnableLUA value or
                        // its key is missing.
                        Object o = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "EnableLUA", null);
                        // Convert.ToInt32 turns a null result into 0, so a missing value counts as
                        // UAC switched off; only an exact 1 counts as on.
                        if (Convert.ToInt32(o, CultureInfo.InvariantCulture) == 1)
                        {
                            isEnabled = true;
                        }

                        // Checks whether the current Windows identity belongs to the built-in
                        // Administrators group.
                        WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                        if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                        {
                            gotAdminRights = false;
                        }

                        // Either group membership or the elevation result from gotElevatedRights
                        // is enough to skip both prompts below.
                        bool gotRights = gotAdminRights || gotElevated;

                        // Without rights and with UAC off, a restart with elevation cannot be
                        // offered, so only a warning in the current language is shown and loading
                        // goes on.
                        if (!gotRights && !isEnabled)
                        {
                            if (!german)
                            {
                                MessageBox.Show("You do not have administrator rights. If you do not use another user account, some tweaks will not be applied.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                MessageBox.Show("Sie haben keine Administratorrechte. Wenn sie kein anderes Benutzerkonto verwenden, werden einige Tweaks nicht funktionieren.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }

                        else if (!gotRights)
                        {
                            // Without rights but with UAC on, the user may be an administrator
                            // running unelevated, so a restart with elevation is offered.
                            if (isEnabled)
                            {
                                if (!german)
                                {
                                    // Yes starts a new copy of this program with elevated rights
                                    // and ends this one; No just continues loading with the
                                    // current rights.
                                    DialogResult result = MessageBox.Show("You do not have administrator rights. If you are using an administrator account, the rights can be elevated. Do you want to restart Tweak Me! with elevated rights now?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                    switch (result)
                                    {
                                        case DialogResult.Yes:
                                            // The "runas" verb asks Windows to start the
                                            // executable elevated, which shows the UAC prompt.
                                            Process elevatedProc = new Process();
                                            elevatedProc.StartInfo.Verb = "runas";
                                            elevatedProc.StartInfo.FileName = Application.ExecutablePath;
                                            // If the user declines the UAC prompt, Process.Start
                                            // throws; the empty catch below swallows it, Exit is
                                            // not reached and this instance keeps running without
                                            // rights.
                                            elevatedProc.Start();
                                            // Ends the unelevated instance at once with exit code
                                            // 0 so that only the elevated copy stays open; the
                                            // rest of this method does not run.
                                            Environment.Exit(0);
                                            break;

                                        case DialogResult.No:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Same restart offer as the English branch, with German text.
                                    DialogResult result = MessageBox.Show("Sie haben keine Administratorrechte. Falls Sie ein Administratorkonto verwenden, kann die Anwendung mit erhöhten Rechten neugestartet werden. Soll Tweak Me! jetzt mit erhöhten Rechten neugestartet werden?", "Fehler", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                    switch (result)
                                    {
                                        case DialogResult.Yes:
                                            Process elevatedProc = new Process();
                                            elevatedProc.StartInfo.Verb = "runas";
                                            elevatedProc.StartInfo.FileName = Application.ExecutablePath;
                                            elevatedProc.Start();
                                            Environment.Exit(0);
                                            break;

                                        case DialogResult.No:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    #endregion

                    #region Translate the GUI
                    // Sets the visible text of every control for the chosen language; this runs
                    // only on a first load, so a reload keeps the texts already shown.
                    if (german)
                    {
                        Log("Loading GUI: German");

                        btnSave.Text = "Speichern";
                        btnExit.Text = "Beenden";
                        toolStripStatusLabel3.Text = "Nach Updates suchen...";
                        toolStripStatusLabel5.Text = "Facebook";
                        toolStripStatusLabel4.Text = "Spenden";
                        // Shows the total number of entries in the tweaks array, counted across
                        // every Windows version, formatted with invariant digits.
                        toolStripStatusLabel2.Text = "Tweaks (alle OS): " + tweaks.Length.ToString(CultureInfo.InvariantCulture);
                        cMenuLogStripSaveItem.Text = "Speichern";
                        cbUseColours.Text = "Benutze Farben um die Empfehlungen der Tweaks zu zeigen";

                        // Only these category slots (3, 4, 5 and 8) are translated; the other
                        // entries in categories keep whatever text they already hold.
                        categories[3] = "Geschwindigkeit";
                        categories[4] = "Sicherheit";
                        categories[5] = "Benutzerkontensteuerung";

                        // For Windows 7 and 8, the tree section below later replaces slot 8 with
                        // "Action-Center", overriding this translation.
                        categories[8] = "Sicherheitscenter";

                        btnAnalyze.Text = "Analysieren";
                        btnClean.Text = "Aufräumen";
                        btnSelectAll.Text = "Alle (ab-)wählen";
                        btnExit2.Text = "Beenden";

                        btnSaveProfile.Text = "Speichern";
                        btnLoadProfile.Text = "Laden";
                        btnDiscard.Text = "Verwerfen";
                        cRestorePoint.Text = "Beim Start fragen, ob ein Wiederherstellungspunkt erstellt werden soll";
                        cAutoUpdate.Text = "Beim Start nach Updates suchen";
                        // Both space labels start empty until a cleaning run fills them.
                        lCleanedSpace.Text = "";
                        lCleanSpace.Text = "";
                        gDefaultProfiles.Text = "Standardprofil laden";
                        gProfileFiles.Text = "Profildateien";
                        lDefaultProfiles1.Text = "Das Standardprofil erlaubt es, die Einstellungen zu laden,";
                        lDefaultProfiles2.Text = "die die installierte Windows Version nach einer";
                        lDefaultProfiles3.Text = "Neuinstallation hätte.";
                        lblSaveLoad.Text = "Eigene Einstellungen laden und speichern.";

                        // Group and column headers are set by index, so the list views must
                        // already contain at least these groups and columns or an exception jumps
                        // to the outer catch and the tree is not loaded.
                        lvAutorun.Groups[0].Header = "Autostart (immer)";
                        lvAutorun.Groups[1].Header = "Autostart (einmal)";
                        lvAutorun.Columns[0].Text = "Beschreibung";
                        lvAutorun.Columns[1].Text = "Herausgeber";
                        lvAutorun.Columns[3].Text = "Pfad";

                        lvContext.Columns[1].Text = "Beschreibung";
                        lvContext.Columns[2].Text = "Herausgeber";
                        lvContext.Columns[3].Text = "Pfad";

                        lvContext.Groups[0].Header = "Kontextmenü (überall)";
                        lvContext.Groups[1].Header = "Kontextmenü (Verzeichnisse)";
                        lvContext.Groups[2].Header = "Kontextmenü (Laufwerke)";
                        lvContext.Groups[3].Header = "Kontextmenü (Desktophintergrund)";

                        // The ampersand marks the following letter as the menu's keyboard
                        // mnemonic.
                        profilesToolStripMenuItem.Text = "&Profile";
                        optionsToolStripMenuItem.Text = "&Optionen";
                        aboutToolStripMenuItem.Text = "&Über";
                        exitToolStripMenuItem.Text = "&Beenden";

                        sSDOptimizationToolStripMenuItem.Text = "&SSD Optimierung";

                        // The two big buttons draw their captions as images, so the German
                        // versions of those images are swapped in here.
                        pBigButtonStartup.BackgroundImage = Resources.big_btn_autostart_normal;
                        pBigButtonContext.BackgroundImage = Resources.big_btn_kontextmenue_normal;

                        g_Fix_ScanSysFiles.Text = "Systemdateien";
                        g_Fix_BootDefrag.Text = "Bootdefragmentierung";
                        g_Fix_Hibernation.Text = "Ruhezustand";
                        g_Fix_Burning.Text = "Brennfunktion";
                        g_fixes_AHCI.Text = "AHCI erlauben";
                        g_fixesTaskmanager.Text = "Taskmanager aktivieren";

                        // Long descriptions are split with Environment.NewLine because the labels
                        // show fixed line breaks instead of wrapping.
                        lFixSysfiles.Text =
                            "Überprüft die Integrität" + Environment.NewLine +
                            "von Systemdateien. Schafhafte " + Environment.NewLine +
                            "Programme können diese" + Environment.NewLine +
                            "verändern.";

                        lFixBootdefrag.Text =
                            "Windows verbessert die" + Environment.NewLine +
                            "Bootzeit durch die" + Environment.NewLine +
                            "Defragmentierung der Bootdateien." + Environment.NewLine +
                            "Einige Programme deaktivieren" + Environment.NewLine +
                            "dieses Feature.";

                        lFixesPrefetch.Text =
                            "Die Prefetch-Funktion" + Environment.NewLine +
                            "soll den Start von" + Environment.NewLine +
                            "Programmen verbessern." + Environment.NewLine +
                            " Manchmal ist diese Funktion" + Environment.NewLine +
                            "deaktiviert.";

                        lFixesSuperfetch.Text =
                            "Die Superfetch-Funktion" + Environment.NewLine +
                            "soll den Start von" + Environment.NewLine +
                            "Programmen verbessern." + Environment.NewLine +
                            " Manchmal ist diese Funktion" + Environment.NewLine +
                            "deaktiviert.";

                        lFixesHibernation.Text =
                            "Der Ruhezustand ist ein" + Environment.NewLine +
                            "Energiesparmodus," + Environment.NewLine +
                            "der keine Energie benötigt," + Environment.NewLine +
                            "da die Daten auf der" + Environment.NewLine +
                            "Festplatte gepeichert werden.";

                        lFixesBurning.Text =
                            "Microsoft bietet die Fähigkeit" + Environment.NewLine +
                            "Medien zu brennen. Manchmal" + Environment.NewLine +
                            "ist diese deaktiviert.";

                        lFixesAHCI.Text =
                            "Der SATA-Modus AHCI kann die" + Environment.NewLine +
                            "Geschwindigkeit von Festplatten" + Environment.NewLine +
                            "erheblich verbessern. Nach" + Environment.NewLine +
                            "diesem Fix kann der Modus" + Environment.NewLine +
                            "im BIOS umgestellt werden.";

                        lFixesTaskmanager.Text =
                            "Der Taskmanager wird häufig" + Environment.NewLine +
                            "von schadhafter Software" + Environment.NewLine +
                            "deaktiviert. Diese Einstellung" + Environment.NewLine +
                            "aktiviert den Taskmanager" + Environment.NewLine +
                            "wieder.";

                        b_Fix_ScanSysFiles.Text = "jetzt prüfen";
                        b_Fix_BootDefrag.Text = "Aktivieren";
                        b_Fix_Prefetch.Text = "Aktivieren";
                        b_Fix_Superfetch.Text = "Aktivieren";
                        b_Fix_HibernationOn.Text = "Aktivieren";
                        b_Fix_HibernationOff.Text = "Deaktivieren";
                        b_Fix_Burning.Text = "Aktivieren";
                        b_Fix_AHCI.Text = "Aktivieren";
                        b_Fix_Taskman.Text = "Aktivieren";

                        // Only the first tab page is renamed here.
                        tabControl1.TabPages[0].Text = "Optimierungen";
                        // SSD TweakTab
                        c_SSD_Trim.Text = "Aktiviere" + Environment.NewLine + "TRIM Unterstützung";
                        c_SSD_Defrag.Text = "Deaktiviere" + Environment.NewLine + "Defragmentierung";
                        c_SSD_BootDefrag.Text = "Deaktiviere" + Environment.NewLine + "Bootdefragmentierung";
                        c_SSD_Prefetch.Text = "Deaktiviere" + Environment.NewLine + "Prefetch/Superfetch";

                        lSSDtrim.Text =
                            "Die TRIM Funktion kann die Performance einer SSD enorm verbessern." + Environment.NewLine +
                            "Wird dieses Feature von dem Gerät unterstützt, muss dieses auch unter" + Environment.NewLine +
                            "Windows aktiviert sein.";

                        lSSDDefragmentation.Text =
                            "Windows hat einen eigenen Dienst, der die Festplatten" + Environment.NewLine +
                            "im Hintergrund defragmentiert. Dieses Verhalten kann die Lebenserwartung" + Environment.NewLine +
                            "einer SSD erheblich senken.";

                        lSSDBootdefrag.Text =
                            "Windows defragmentiert die Bootdateien regelmäßig, um" + Environment.NewLine +
                            "die Systemstartzeit zu optimieren. Auch dieses Feature" + Environment.NewLine +
                            "sollte bei Verwendung einer SSD deaktiviert sein.";

                        lSSDPrefetch.Text =
                            "Prefetch und Superfetch sollen beide" + Environment.NewLine +
                            "den Start von Programmen beschleunigen. Bei Verwendung" + Environment.NewLine +
                            "einer SSD sollten diese Features deaktiviert sein.";

                        g_FixesTrim.Text = "TRIM Unterstützung";
                        g_FixesDefrag.Text = "Defragmentierung";
                        g_FixesBootDefrag.Text = "Bootdefragmentierung";
                        g_FixesLegacyBL.Text = "Legacy Bootloader";
                        l_FixesLegacyBL.Text =
                            "Windows 8 installiert einen Modern UI" + Environment.NewLine +
                            "Bootloader. Dieser Fix aktiviert den" + Environment.NewLine +
                            "von Windows 7 bekannten (alten) Bootloader.";

                        b_FixesEnableLBL.Text = "Aktivieren";
                        b_FixesDisableLBL.Text = "Deaktivieren";

                        // The default profile button names the Windows version held in OSid;
                        // values other than 1, 2 and 3 leave its text unchanged.
                        if (OSid == 1)
                        {
                            btnLoadDefaultProfile.Text = "Laden - Windows XP";
                        }
                        else if (OSid == 2)
                        {
                            btnLoadDefaultProfile.Text = "Laden - Windows Vista";
                        }
                        else if (OSid == 3)
                        {
                            btnLoadDefaultProfile.Text = "Laden - Windows 7";
                        }
                    }

                    else
                    {
                        // English texts for the same controls as the German branch above.
                        Log("Loading GUI: English");

                        btnSave.Text = "Save";
                        btnExit.Text = "Exit";
                        toolStripStatusLabel3.Text = "Check for updates...";
                        toolStripStatusLabel5.Text = "Facebook";
                        toolStripStatusLabel4.Text = "Donate";
                        // Same tweak count as in the German branch, with English wording.
                        toolStripStatusLabel2.Text = "Tweaks (all OS): " + tweaks.Length.ToString(CultureInfo.InvariantCulture);
                        cMenuLogStripSaveItem.Text = "Save";
                        cbUseColours.Text = "Show colours to indicate the recommendations";

                        // English names for the same four category slots.
                        categories[3] = "Performance";
                        categories[4] = "Security";
                        categories[5] = "User Account Control";

                        categories[8] = "Security Center";

                        btnAnalyze.Text = "Analyze";
                        btnClean.Text = "Clean";
                        btnSelectAll.Text = "(De-)select all";
                        btnExit2.Text = "Exit";

                        btnSaveProfile.Text = "Save";
                        btnLoadProfile.Text = "Load";
                        btnDiscard.Text = "Discard";
                        cRestorePoint.Text = "Ask if a Restore Point should be created at start";
                        cAutoUpdate.Text = "Automatically check for updates at start";
                        lCleanedSpace.Text = "";
                        lCleanSpace.Text = "";
                        gDefaultProfiles.Text = "Load default profile";
                        gProfileFiles.Text = "Profile files";
                        lDefaultProfiles1.Text = "The default profile allows you to restore the settings";
                        lDefaultProfiles2.Text = "the current Windows version would have after";
                        lDefaultProfiles3.Text = "a clean installation.";
                        lblSaveLoad.Text = "Save and load your own settings.";

                        lvAutorun.Groups[0].Header = "Autorun (always)";
                        lvAutorun.Groups[1].Header = "Autorun (once)";
                        lvAutorun.Columns[0].Text = "Description";
                        lvAutorun.Columns[1].Text = "Publisher";
                        lvAutorun.Columns[3].Text = "Path";

                        lvContext.Columns[1].Text = "Description";
                        lvContext.Columns[2].Text = "Publisher";
                        lvContext.Columns[3].Text = "Path";

                        lvContext.Groups[0].Header = "Context menu (everywhere)";
                        lvContext.Groups[1].Header = "Context menu (Directories)";
                        lvContext.Groups[2].Header = "Context menu (Drives)";
                        lvContext.Groups[3].Header = "Context menu (Desktop wallpaper)";

                        profilesToolStripMenuItem.Text = "&Profiles";
                        optionsToolStripMenuItem.Text = "&Options";
                        aboutToolStripMenuItem.Text = "&About";
                        exitToolStripMenuItem.Text = "&Exit";

                        // Same default profile labelling as in the German branch, in English.
                        if (OSid == 1)
                        {
                            btnLoadDefaultProfile.Text = "Load - Windows XP";
                        }
                        else if (OSid == 2)
                        {
                            btnLoadDefaultProfile.Text = "Load - Windows Vista";
                        }
                        else if (OSid == 3)
                        {
                            btnLoadDefaultProfile.Text = "Load - Windows 7";
                        }
                    }
                    #endregion
                }

                #region Load Treeview
                // 1337 means no forced version, so the system version is detected below; any other
                // value forces that version's tweak tree, e.g. 2 loads Vista's tree even on
                // Windows 7.
                if (overrideOSID != 1337)
                {
                    if (overrideOSID == 1)
                    {
                        // OSid and the matching isXP flag are set before the tree is loaded, so
                        // the rest of the form sees the same version as the tree.
                        OSid = 1;
                        isXP = true;

                        bool errorLoadingProfile = false;
                        // The error flag filled in by LoadTreeView is not checked here; failures
                        // only show through the log or the outer catch.
                        LoadTreeView(1, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            // On a reload the title already holds a version suffix from the first
                            // load, so it is not appended again.
                            this.Text = this.Text + " - [Windows XP]";
                        }

                        Log("OS: Windows XP");

                        // UI adaption for Windows XP
                        this.AdaptUIforXP();
                    }

                    else if (overrideOSID == 2)
                    {
                        // Vista sets only OSid; no extra version flag is raised for it.
                        OSid = 2;

                        bool errorLoadingProfile = false;
                        LoadTreeView(2, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows Vista]";
                        }

                        Log("OS: Windows Vista");
                    }

                    else if (overrideOSID == 3)
                    {
                        // Set after translation, so "Action-Center" replaces slot 8 in either
                        // language for Windows 7.
                        this.categories[8] = "Action-Center";

                        OSid = 3;
                        isWindows7 = true;

                        bool errorLoadingProfile = false;
                        LoadTreeView(3, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows 7]";
                        }

                        Log("OS: Windows 7");
                    }

                    else if (overrideOSID == 4)
                    {
                        OSid = 4;
                        isWindows8 = true;

                        // Windows 8 uses the same "Action-Center" name for slot 8.
                        this.categories[8] = "Action-Center";

                        bool errorLoadingProfile = false;
                        LoadTreeView(4, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows 8]";
                        }

                        Log("OS: Windows 8");
                    }

                    else
                    {
                        // An unknown forced id loads no tree and leaves OSid as it was.
                        if (!reload)
                        {
                            this.Text = this.Text + " - [Unsupported OS]";
                        }

                        Log("OS: Unsupported OS");
                    }

                    // Logged once the forced-version branch ends, even when no tree was loaded.
                    Log("Loading tweaks finished");
                }

                else
                {

                    // Major and minor version of the running system, e.g. 6 and 1 on Windows 7.
                    int versionMajor = Environment.OSVersion.Version.Major;
                    int versionMinor = Environment.OSVersion.Version.Minor;

                    // Version numbers map to ids as follows: 5.1 is XP (1), 6.0 is Vista (2), 6.1
                    // is Windows 7 (3) and 6.2 is Windows 8 (4); for example 6.1 sets OSid to 3
                    // and appends " - [Windows 7]" to the title.
                    if ((versionMajor == 5 && versionMinor == 1) || overrideOSID == 1)
                    {
                        OSid = 1;
                        isXP = true;

                        bool errorLoadingProfile = false;
                        LoadTreeView(1, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows XP]";
                        }

                        Log("OS: Windows XP");

                        // UI adaption for Windows XP
                        this.AdaptUIforXP();
                    }

                    else if ((versionMajor == 6 && versionMinor == 0) || overrideOSID == 2)
                    {
                        // 6.0 selects the Vista tree and sets no extra version flag.
                        OSid = 2;

                        bool errorLoadingProfile = false;
                        LoadTreeView(2, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows Vista]";
                        }

                        Log("OS: Windows Vista");
                    }

                    else if ((versionMajor == 6 && versionMinor == 1) || overrideOSID == 3)
                    {
                        // Renamed after translation so the Windows 7 name holds in either
                        // language.
                        this.categories[8] = "Action-Center";

                        OSid = 3;
                        isWindows7 = true;

                        bool errorLoadingProfile = false;
                        LoadTreeView(3, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows 7]";
                        }

                        Log("OS: Windows 7");
                    }

                    else if ((versionMajor == 6 && versionMinor == 2) || overrideOSID == 4)
                    {
                        // 6.2 selects the Windows 8 tree and raises isWindows8.
                        OSid = 4;
                        isWindows8 = true;

                        this.categories[8] = "Action-Center";

                        bool errorLoadingProfile = false;
                        LoadTreeView(4, false, null, ref errorLoadingProfile);

                        if (!reload)
                        {
                            this.Text = this.Text + " - [Windows 8]";
                        }

                        Log("OS: Windows 8");
                    }

                    else
                    {
                        // Any other version, e.g. 5.2 or 10.0, loads no tree and only marks the
                        // title and log as unsupported.
                        if (!reload)
                        {
                            this.Text = this.Text + " - [Unsupported OS]";
                        }

                        Log("OS: Unsupported OS");
                    }

                    // Logged once the detected-version branch ends, even when no tree was loaded.
                    Log("Loading tweaks finished");
                }
                #endregion
            }

            catch (Exception ex)
            {
                // Only the message is logged; the window stays open with whatever was set before
                // the failure.
                Log("Error: " + ex.Message);
            }

            // Always display the tweaks tab on start
            pTweaks.BringToFront();
            // Calls the hover handler directly with null sender and arguments so the tweaks button
            // looks highlighted without a real mouse event.
            pBigButtonTweaks_MouseEnter(null, null);
            // Marks the tweaks panel as the one on top; it is set before the button images are
            // reset on the next line.
            tweaksOnTop = true;
            // Runs on every load and reload, after the tweaks panel has been brought to the front
            // and marked as on top.
            ResetButtonImagesAfterBringToFront();
        }
    }
}
