/*
 * Builds the cleaner list view and runs one of its entries, the removal of Chromium thumbnail
 * files. LoadCleaner fills lCleaner with groups and items in the chosen language. It sets each
 * group's Tag to its key, gives items an icon according to their group, then sorts the list and
 * calls LoadCleanerSettings. ClearThumbnailsChromium either measures (analyze true) or deletes
 * files whose path contains "Thumbnails" under each profile's Chromium Default folder. It adds the
 * bytes to the caller's running total, logs the result, and writes the size into the second column
 * of the list item at the given index through Invoke. Deletion is skipped while a process named
 * chrome is running, with a warning shown once per run through chromiumRunningWarningShown;
 * browserIsRunning performs that check.
 */
#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Media;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Security.AccessControl;

#endregion

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Adds up Chromium thumbnail files for every profile folder it finds, deleting them unless
        /// analyze is set, and adds each counted byte to cleanedBytes, a total the caller passes by
        /// reference. cleanedSize is this call's own figure for the log line and the list cell,
        /// while cleanedBytes is only ever increased here. index must be a valid position in
        /// lCleaner.Items; otherwise the final lookup throws and the error is only logged.
        /// </summary>
        private void ClearThumbnailsChromium(int index, ref long cleanedBytes,bool analyze)
        {
            try
            {
                // The running-browser check applies only to deleting; analysis reads file sizes
                // even while the browser is open.
                if (!analyze)
                {
                    // Matches only a process whose name is exactly "chrome", as compared by
                    // browserIsRunning.
                    if (browserIsRunning("chrome"))
                    {
                        // The flag limits the dialog to one showing; later calls during the same
                        // run return silently while the process is still running.
                        if (!chromiumRunningWarningShown)
                        {
                            if(german) MessageBox.Show("Der Browser Chromium wird zur Zeit verwendet, bitte schließen sie Chromium und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            else MessageBox.Show("The browser Chromium currently in use, please close Chromium and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        // Set whether or not the dialog was shown; this method never clears it.
                        chromiumRunningWarningShown = true;
                        // Returning here leaves cleanedBytes and the list item untouched, so the
                        // item keeps whatever size text it already had.
                        return;
                    }
                }
                long cleanedSize = 0;
                // With HOMEDRIVE "C:" and HOMEPATH "\Users\<name>", removing "\" plus the user
                // name leaves "\Users", so homedir becomes "C:\Users", the folder holding the
                // profiles. If HOMEPATH is unset, the Replace call on null throws and the outer
                // catch logs it.
                string homedir = Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                // Every subfolder is a candidate profile; folders that are not profiles simply
                // fail the Directory.Exists test below.
                String[] users = Directory.GetDirectories(homedir);
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // For "C:\Users\<name>\AppData\Local" the split gives "C:", "Users", "<name>",
                // "AppData", "Local". The last two parts rebuild the relative AppData\Local path
                // for other profiles, and the first two give the profiles root used in the second
                // loop.
                String[] localAppDataSplit = localAppData.Split("\\".ToCharArray());
                for (int i = 0; i < users.Length; i++)
                {
                    // Gives, for example, "C:\Users\<name>\AppData\Local\Chromium\User
                    // Data\Default", the only folder searched for each profile.
                    string userFilesPath = users[i] + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default";
                    if (Directory.Exists(userFilesPath))
                    {
                        // A failure while listing or sizing one profile's files is logged and ends
                        // only that profile, so the remaining profiles are still processed.
                        try
                        {
                            String[] files = GetAccessibleFiles(userFilesPath);
                            for (int j = 0; j < files.Length; j++)
                            {
                                // Case-sensitive substring test on the full path, so a file counts
                                // if either its folder path or its name contains "Thumbnails".
                                if (files[j].Contains("Thumbnails"))
                                {
                                    FileInfo f = new FileInfo(files[j]);
                                    cleanedSize += f.Length;
                                    // The length is captured before File.Delete so the bookkeeping
                                    // after the delete does not depend on the file still existing.
                                    long length = f.Length;
                                    if (!analyze)
                                    {
                                        try
                                        {
                                            File.Delete(files[j]);
                                            // cleanedBytes grows only after a successful delete,
                                            // while cleanedSize was raised beforehand and is
                                            // rolled back on failure, so both end up counting only
                                            // removed bytes.
                                            cleanedBytes += length;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            // Example: a locked 4096-byte file adds 4096 above and
                                            // subtracts it here, leaving cleanedSize unchanged
                                            // while cleanedBytes never saw it.
                                            cleanedSize -= length;
                                        }
                                    }
                                    else
                                    {
                                        // In analyze mode every matching file counts as cleanable,
                                        // so the caller's total reflects what a real clean would
                                        // attempt.
                                        cleanedBytes += length;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // From the split above this is "C:\Users", a profiles root taken from
                // LocalApplicationData instead of the home variables, so profiles under a
                // different root are still reached.
                string localAppDataRoot = localAppDataSplit[0] + "\\" + localAppDataSplit[1];
                String[] userFolders = Directory.GetDirectories(localAppDataRoot, "*", SearchOption.TopDirectoryOnly);
                foreach (String userFolder in userFolders)
                {
                    string userFilesPath = userFolder + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default";
                    // Array.IndexOf compares whole strings exactly, so a folder handled in the
                    // first loop is skipped only when both roots produce identical path text;
                    // "C:\Users\a" from both sources is processed once.
                    if (Directory.Exists(userFilesPath) && Array.IndexOf(users, userFolder) < 0)
                    {
                        // Same measure-or-delete bookkeeping as the first loop, with the same
                        // per-profile error isolation.
                        try
                        {
                            String[] files = GetAccessibleFiles(userFilesPath);
                            for (int j = 0; j < files.Length; j++)
                            {
                                if (files[j].Contains("Thumbnails"))
                                {
                                    FileInfo f = new FileInfo(files[j]);
                                    cleanedSize += f.Length;
                                    long length = f.Length;
                                    if (!analyze)
                                    {
                                        try
                                        {
                                            File.Delete(files[j]);
                                            cleanedBytes += length;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            cleanedSize -= length;
                                        }
                                    }
                                    else
                                    {
                                        cleanedBytes += length;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }
                // The log line reports cleanedSize for this browser only, not the caller's
                // accumulated cleanedBytes.
                if (!analyze)
                {
                    Log("Cleaned Chromium Thumbnails: [" + GetFlexFilesize(cleanedSize) + "]");
                }
                else
                {
                    Log("Analyzed Chromium Thumbnails: [" + GetFlexFilesize(cleanedSize) + "]");
                }
                // A fresh item has only its text sub-item, so the size is added as a second
                // column; later runs overwrite that column instead of adding more. The first
                // report is always shown without the " - " prefix, whichever mode produced it;
                // afterwards the prefix appears only after a real clean.
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // Invoke runs the update on the thread that owns lCleaner and waits for it to
                    // finish, so this method can be called from a worker thread.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(cleanedSize) + "]"); }));
                }
                else if (analyze)
                {
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(cleanedSize) + "]"; }));
                }
                else
                {
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(cleanedSize) + "]"; }));
                }
            }
            catch (Exception ex)
            {
                // Any other error, such as an invalid index or an unreadable profiles root, is
                // logged without the "Error: " prefix and ends the run; cleanedBytes keeps
                // whatever was already added.
                Log(ex.Message);
            }
        }
        /// <summary>
        /// Reports whether any running process name equals one of names exactly and
        /// case-sensitively. ProcessName has no ".exe" extension, so names must be given without
        /// it. An empty names array always yields false.
        /// </summary>
        private static bool browserIsRunning(params string[] names)
        {
            bool returnValue = false;

            // Scans all processes on the local machine and stops at the first match.
            foreach (Process proc in Process.GetProcesses())
            {
                if (names.Contains(proc.ProcessName)) // e.g. firefox, iexplore ...
                {
                    returnValue = true;
                    break;
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Rebuilds lCleaner in the current language, then applies icons, sorting and saved
        /// settings in that order. An exception is logged and leaves the list in whatever state it
        /// had reached.
        /// </summary>
        private void LoadCleaner()
        {
            try
            {
                // Removes the existing items and columns so a rebuild does not duplicate them.
                lCleaner.Clear();
                lCleaner.Columns.Add("column");
                // The second column receives the "[size]" text that cleaning methods such as
                // ClearThumbnailsChromium write into SubItems[1].
                lCleaner.Columns.Add("size");
                // The language flag chooses the label set; group keys are the same in both
                // branches, and only headers and item texts differ.
                if (!german)
                {
                    // The Tag is set to the key so the icon loop below can identify each group by
                    // its Tag.
                    lCleaner.Groups.Add("apps", "Applications").Tag = "apps";
                    lCleaner.Groups.Add("cr", "Chrome").Tag = "cr";
                    lCleaner.Groups.Add("chromium", "Chromium based browsers").Tag = "chromium";
                    lCleaner.Groups.Add("ff", "Firefox").Tag = "ff";
                    lCleaner.Groups.Add("ie", "Internet Explorer").Tag = "ie";
                    lCleaner.Groups.Add("op", "Opera").Tag = "op";
                    lCleaner.Groups.Add("sa", "Safari").Tag = "sa";
                    lCleaner.Groups.Add("var", "Various").Tag = "var";
                    lCleaner.Groups.Add("win", "Windows").Tag = "win";
                    // Items.Add creates a new item on every call, so repeated labels such as
                    // "Temporary Internet Files" are separate items, told apart only by their
                    // group.
                    lCleaner.Items.Add("Terminal Server Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Website Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Burning Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("General Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Temporary User Files").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Flash Player Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Flash Player Cookies").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Apple Cookies").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Office History").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Sticky Notes").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Compatibility Cache").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Cookies").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Temporary Internet Files").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Temporary Internet Files").Group = lCleaner.Groups["sa"];
                    lCleaner.Items.Add("Internet History").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("DAEMON Tools Cache (+History)").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Temporary Windows Files").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Logs").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Prefetch").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Downloaded Program Files").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Downloaded Installations").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("ATI Driver Cache").Group = lCleaner.Groups["var"];
                    lCleaner.Items.Add("NVIDIA Driver Cache").Group = lCleaner.Groups["var"];
                    lCleaner.Items.Add("Windows Update Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Recent History").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Firefox Crash Reports").Group = lCleaner.Groups["ff"];
                    lCleaner.Items.Add("OpenOffice Temporary Files").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Apple Installer Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("TeraCopy History").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Adobe Update Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("O&O Defrag Reports").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Firefox User Cache").Group = lCleaner.Groups["ff"];
                    lCleaner.Items.Add("Firefox Update Cache").Group = lCleaner.Groups["ff"];
                    lCleaner.Items.Add("Recycle Bin").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Antivir Logs").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Antivir Reports").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Antivir Temporary Files").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("DVD Shrink Analysis Results").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("3DMark Vantage Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Ad-Aware Logs").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Visual Studio 2008 History").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Temporary Internet Files").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Recent History").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Cookies").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Thumbnails").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Temporary Internet Files").Group = lCleaner.Groups["op"];
                    lCleaner.Items.Add("Open-/Save Dialogs' History").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Registry Editor History").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Windows Media Player History").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Wallpaper History").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Autocomplete").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Recent History").Group = lCleaner.Groups["chromium"];
                    lCleaner.Items.Add("Cookies").Group = lCleaner.Groups["chromium"];
                    lCleaner.Items.Add("Thumbnails").Group = lCleaner.Groups["chromium"];
                    lCleaner.Items.Add("Temporary Internet Files").Group = lCleaner.Groups["chromium"];
                }
                else
                {
                    // Same groups and keys as the English branch. Here Apple Installer Cache is
                    // inserted right after Flash Player Cache instead of after OpenOffice
                    // Temporary Files, so raw insertion positions differ between the two
                    // languages.
                    lCleaner.Groups.Add("apps", "Anwendungen").Tag = "apps";
                    lCleaner.Groups.Add("cr", "Chrome").Tag = "cr";
                    lCleaner.Groups.Add("chromium", "Chromium basierende Browser").Tag = "chromium";
                    lCleaner.Groups.Add("ff", "Firefox").Tag = "ff";
                    lCleaner.Groups.Add("ie", "Internet Explorer").Tag = "ie";
                    lCleaner.Groups.Add("op", "Opera").Tag = "op";
                    lCleaner.Groups.Add("sa", "Safari").Tag = "sa";
                    lCleaner.Groups.Add("var", "Sonstiges").Tag = "var";
                    lCleaner.Groups.Add("win", "Windows").Tag = "win";
                    lCleaner.Items.Add("Terminal Server Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Webseiten Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Brenn-Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Allgemeiner Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Temporäre Benutzerdateien").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Flash Player Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Apple Installer Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Flash Player Cookies").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Apple Cookies").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Office Verlauf").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Kurznotizen").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Kompatibilitätscache").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Cookies").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Temporäre Internetdateien").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Temporäre Internetdateien").Group = lCleaner.Groups["sa"];
                    lCleaner.Items.Add("Internet Verlauf").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("DAEMON Tools Cache (+Verlauf)").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Temporäre Windowsdateien").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Logs").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Prefetch").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Heruntergeladene Programmdateien").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Heruntergeladene Installationen").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("ATI Treiber-Cache").Group = lCleaner.Groups["var"];
                    lCleaner.Items.Add("NVIDIA Treiber-Cache").Group = lCleaner.Groups["var"];
                    lCleaner.Items.Add("Windows Update Cache").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Verlauf").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Firefox Fehlerberichte").Group = lCleaner.Groups["ff"];
                    lCleaner.Items.Add("OpenOffice temporäre Dateien").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("TeraCopy Verlauf").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Adobe Update Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("O&O Defrag Berichte").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Firefox Benutzer Cache").Group = lCleaner.Groups["ff"];
                    lCleaner.Items.Add("Firefox Update Cache").Group = lCleaner.Groups["ff"];
                    lCleaner.Items.Add("Papierkorb").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Antivir Logs").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Antivir Berichte").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Antivir temporäre Dateien").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("DVD Shrink Analyseergebnisse").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("3DMark Vantage Cache").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Ad-Aware Logs").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Visual Studio 2008 Verlauf").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Temporäre Internetdateien").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Verlauf").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Cookies").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Thumbnails").Group = lCleaner.Groups["cr"];
                    lCleaner.Items.Add("Temporäre Internetdateien").Group = lCleaner.Groups["op"];
                    lCleaner.Items.Add("Datei öffnen-/speichern Dialog Verlauf").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Registry Editor Verlauf").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Windows Media Player Verlauf").Group = lCleaner.Groups["apps"];
                    lCleaner.Items.Add("Hintergrundbilder Verlauf").Group = lCleaner.Groups["win"];
                    lCleaner.Items.Add("Autovervollständigung").Group = lCleaner.Groups["ie"];
                    lCleaner.Items.Add("Verlauf").Group = lCleaner.Groups["chromium"];
                    lCleaner.Items.Add("Cookies").Group = lCleaner.Groups["chromium"];
                    lCleaner.Items.Add("Thumbnails").Group = lCleaner.Groups["chromium"];
                    lCleaner.Items.Add("Temporäre Internetdateien").Group = lCleaner.Groups["chromium"];
                }
                // Each group's Tag selects an index into the image list attached to lCleaner; the
                // nine tags map to 0 through 8, so "cr" items get icon 5. Items in a group with
                // any other tag keep their current ImageIndex.
                for (int i = 0; i < lCleaner.Groups.Count; i++)
                {
                    for (int j = 0; j < lCleaner.Groups[i].Items.Count; j++)
                    {
                        if (lCleaner.Groups[i].Tag.ToString() == "ie") lCleaner.Groups[i].Items[j].ImageIndex = 0;
                        else if (lCleaner.Groups[i].Tag.ToString() == "ff") lCleaner.Groups[i].Items[j].ImageIndex = 1;
                        else if (lCleaner.Groups[i].Tag.ToString() == "win") lCleaner.Groups[i].Items[j].ImageIndex = 2;
                        else if (lCleaner.Groups[i].Tag.ToString() == "apps") lCleaner.Groups[i].Items[j].ImageIndex = 3;
                        else if (lCleaner.Groups[i].Tag.ToString() == "var") lCleaner.Groups[i].Items[j].ImageIndex = 4;
                        else if (lCleaner.Groups[i].Tag.ToString() == "cr") lCleaner.Groups[i].Items[j].ImageIndex = 5;
                        else if (lCleaner.Groups[i].Tag.ToString() == "op") lCleaner.Groups[i].Items[j].ImageIndex = 6;
                        else if (lCleaner.Groups[i].Tag.ToString() == "sa") lCleaner.Groups[i].Items[j].ImageIndex = 7;
                        else if (lCleaner.Groups[i].Tag.ToString() == "chromium") lCleaner.Groups[i].Items[j].ImageIndex = 8;
                    }
                }
                // Runs after all items exist, because column widths are computed from the text
                // present at this moment.
                lCleaner.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                // Sorts the finished list according to the control's sorting settings, before
                // saved settings are applied.
                lCleaner.Sort();
                // Runs last so the saved settings apply to the items just created.
                LoadCleanerSettings();
            }
            catch (Exception ex)
            {
                // A failure anywhere above stops the rest of the setup, including
                // LoadCleanerSettings.
                Log("Error: " + ex.Message);
            }
        }
    }
}
