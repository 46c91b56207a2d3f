/*
 * Sizes or deletes leftover files of several desktop programs, and the cache, history, cookie and
 * thumbnail files in Chrome's Default profile for each user folder found. Every method takes the
 * index of its row in lCleaner, a running byte total passed by reference, and an analyze flag.
 * With analyze set, a method only adds up file sizes; otherwise it deletes each file and counts
 * only the files it removed. Each method finds its folders, lists them through GetAccessibleFiles,
 * logs a total for its category formatted by GetFlexFilesize, and writes that total into the
 * second column of its row through Invoke. The Chrome methods first refuse to delete while Chrome
 * runs, and they share chromeRunningWarningShown so that the warning box appears only once.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Media;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        

#region Antivir
        /// <summary>
        /// Sums the files in the Avira LOGFILES folder on the Windows partition and, unless analyze
        /// is set, deletes them. bytes is this category's own total, shown in row index of
        /// lCleaner, while cleanedBytes is the caller's running total over all categories and only
        /// ever grows here. For example, with files of 100, 200 and 300 bytes where deleting the
        /// 200-byte file fails, bytes ends at 400 and cleanedBytes grows by 400; in analyze mode
        /// both grow by 600.
        /// </summary>
        private void ClearAntivirLogs(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long bytes = 0;
                // The partition root comes from windir, so the ProgramData path is built on the
                // drive that holds Windows, e.g. "C:\" for a windir of "C:\Windows".
                string windowsFolder = System.Environment.GetEnvironmentVariable("windir");
                string partitionRoot = Path.GetPathRoot(windowsFolder);
                
                string AntivirLogFilesLocation = partitionRoot + "\\ProgramData\\Avira\\AntiVir Desktop\\LOGFILES";
                // A missing folder is not treated as an error: bytes stays 0, and the log line and
                // the list row still report that zero total.
                if (Directory.Exists(AntivirLogFilesLocation))
                {
                    // This inner try covers both the listing and the whole loop. An exception from
                    // GetAccessibleFiles, or from FileInfo.Length on a file that has vanished,
                    // stops the rest of this folder, but the sums gathered so far are still logged
                    // and shown.
                    try
                    {
                        string[] antivirLogfiles = GetAccessibleFiles(AntivirLogFilesLocation);
                        for (int i = 0; i < antivirLogfiles.Length; i++)
                        {
                            FileInfo fi = new FileInfo(antivirLogfiles[i]);
                            // The size is read before the delete, because after a successful
                            // File.Delete the file's length can no longer be read.
                            bytes += fi.Length;
                            long fileSizeToBeCleaned = fi.Length;
                            if (!analyze)
                            {
                                // cleanedBytes is increased only after File.Delete returns. A
                                // failed delete takes the file's size back out of bytes, so in
                                // clean mode the shown total counts only the files that were
                                // removed.
                                try { File.Delete(antivirLogfiles[i]); cleanedBytes += fileSizeToBeCleaned; }
                                catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                            }
                            else cleanedBytes += fileSizeToBeCleaned;
                        }
                    }
                    catch (Exception er) { Log("Error: " + er.Message); }
                }
                // The log wording separates a dry run from a real clean; both report the same
                // bytes figure.
                if (!analyze)
                    Log("Cleaned Antivir Logs: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Antivir Logs: [" + GetFlexFilesize(bytes) + "]");
                // A row with only one sub-item has no size column yet, so the first result adds
                // one. Later runs overwrite column 1: analyze results appear as "[size]" and clean
                // results get a leading " - ", so the list shows which mode produced the figure.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));


            }
            catch (Exception er) { Log(er.Message); }
        }
        /// <summary>
        /// Uses the same scan, delete and report sequence as ClearAntivirLogs, applied to the
        /// REPORTS folder next to LOGFILES. Its totals go to the same shared counter and to its own
        /// list row.
        /// </summary>
        private void ClearAntivirReports(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long bytes = 0;
                string windowsFolder = System.Environment.GetEnvironmentVariable("windir");
                string partitionRoot = Path.GetPathRoot(windowsFolder);
           
                // partitionRoot already ends in a separator, so this path contains a doubled
                // backslash after the drive, e.g. "C:\" followed by "\ProgramData\...".
                string AntivirReportFilesLocation = partitionRoot + "\\ProgramData\\Avira\\AntiVir Desktop\\REPORTS";

                if (Directory.Exists(AntivirReportFilesLocation))
                {
                    try
                    {
                        string[] antivirReportfiles = GetAccessibleFiles(AntivirReportFilesLocation);
                        for (int i = 0; i < antivirReportfiles.Length; i++)
                        {
                            FileInfo fi = new FileInfo(antivirReportfiles[i]);
                            // The size is recorded before any delete attempt, so a failed delete
                            // can subtract exactly what was added.
                            bytes += fi.Length;
                            long fileSizeToBeCleaned = fi.Length;
                            if (!analyze)
                            {
                                // Only successful deletes reach cleanedBytes, which the caller
                                // reads after every category has run.
                                try { File.Delete(antivirReportfiles[i]); cleanedBytes += fileSizeToBeCleaned; }
                                catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                            }
                            else cleanedBytes += fileSizeToBeCleaned;
                        }
                    }
                    catch (Exception er) { Log("Error: " + er.Message); }
                }
                if (!analyze)
                    Log("Cleaned Antivir Reports: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Antivir Reports: [" + GetFlexFilesize(bytes) + "]");
                // The row update runs through Invoke, which executes the delegate on the thread
                // that owns lCleaner. This lets the method be called from a thread other than the
                // UI thread.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));


            }
            catch (Exception er) { Log(er.Message); }
        }
        /// <summary>
        /// Sizes or deletes the files in the Avira TEMP folder. It keeps the same byte accounting
        /// and row update as the other Avira methods.
        /// </summary>
        private void ClearAntivirTemp(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long bytes = 0;
                string windowsFolder = System.Environment.GetEnvironmentVariable("windir");
                string partitionRoot = Path.GetPathRoot(windowsFolder);


                // partitionRoot already ends in a separator (e.g. "C:\"), so joining it directly
                // gives "C:\ProgramData\Avira\...", with no doubled backslash.
                string AntivirTempFilesLocation = partitionRoot + "ProgramData\\Avira\\AntiVir Desktop\\TEMP";

                // If the TEMP folder does not exist, the category reports a zero total and does
                // not log an error.
                if (Directory.Exists(AntivirTempFilesLocation))
                {
                    try
                    {
                        string[] antivirTempFiles = GetAccessibleFiles(AntivirTempFilesLocation);
                        for (int i = 0; i < antivirTempFiles.Length; i++)
                        {
                            FileInfo fi = new FileInfo(antivirTempFiles[i]);
                            bytes += fi.Length;
                            long fileSizeToBeCleaned = fi.Length;
                            // In clean mode a file that cannot be deleted is logged and then
                            // skipped, and the loop continues with the next file.
                            if (!analyze)
                            {
                                try { File.Delete(antivirTempFiles[i]); cleanedBytes += fileSizeToBeCleaned; }
                                catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                            }
                            else cleanedBytes += fileSizeToBeCleaned;
                        }
                    }
                    catch (Exception er) { Log("Error: " + er.Message); }
                }
                if (!analyze)
                    Log("Cleaned Antivir Temporary Files: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Antivir Temporary Files: [" + GetFlexFilesize(bytes) + "]");
                // This is the same three-way column update as the other categories: add the column
                // on the first run, then overwrite it in the format of the current mode.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));


            }
            catch (Exception er) { Log(er.Message); }
        }
#endregion
#region DVDShrink
        /// <summary>
        /// Sizes or deletes the files under ProgramData\DVD Shrink on the Windows partition. The
        /// files come from GetAccessibleFiles on that folder, and the row at index shows the total.
        /// </summary>
        private void ClearDVDShrinkAnalysisResults(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long bytes = 0;
                string windowsFolder = System.Environment.GetEnvironmentVariable("windir");
                string partitionRoot = Path.GetPathRoot(windowsFolder);

                string DVDShrinkAnalysisResultsLocation = partitionRoot + "\\ProgramData\\DVD Shrink";
                // Only this one folder is looked at; nothing outside it is touched.
                if (Directory.Exists(DVDShrinkAnalysisResultsLocation))
                {
                    try
                    {
                        string[] DVDShrinkAnalysisResultsFiles = GetAccessibleFiles(DVDShrinkAnalysisResultsLocation);
                        for (int i = 0; i < DVDShrinkAnalysisResultsFiles.Length; i++)
                        {
                            FileInfo fi = new FileInfo(DVDShrinkAnalysisResultsFiles[i]);
                            // bytes grows before the delete and shrinks again only if the delete
                            // throws, so it always matches either the sizes found (analyze) or the
                            // sizes removed (clean).
                            bytes += fi.Length;
                            long fileSizeToBeCleaned = fi.Length;
                            if (!analyze)
                            {
                                // A delete failure does not stop the loop; only an exception
                                // outside this inner try ends the folder early.
                                try { File.Delete(DVDShrinkAnalysisResultsFiles[i]); cleanedBytes += fileSizeToBeCleaned; }
                                catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                            }
                            else cleanedBytes += fileSizeToBeCleaned;
                        }
                    }
                    catch (Exception er) { Log("Error: " + er.Message); }
                }
                if (!analyze)
                    Log("Cleaned DVDShrink Analysis Results: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed DVDShrink Analysis Results: [" + GetFlexFilesize(bytes) + "]");
                // lCleaner.Items[index] must exist. Otherwise the exception reaches the outer
                // catch, which logs only the message and skips the column update.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));


            }
            catch (Exception er) { Log(er.Message); }
        }
#endregion
#region 3DMark Vantage
        /// <summary>
        /// Sizes or deletes the files under ProgramData\Futuremark\3DMark Vantage. It uses the same
        /// accounting as the other single-folder categories.
        /// </summary>
        private void Clear3DMarkVantageCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long bytes = 0;
                string windowsFolder = System.Environment.GetEnvironmentVariable("windir");
                string partitionRoot = Path.GetPathRoot(windowsFolder);

                string vantageCacheLocation = partitionRoot + "\\ProgramData\\Futuremark\\3DMark Vantage";
                // With no such folder the row shows a zero total.
                if (Directory.Exists(vantageCacheLocation))
                {
                    try
                    {
                        string[] vantageCacheFiles = GetAccessibleFiles(vantageCacheLocation);
                        for (int i = 0; i < vantageCacheFiles.Length; i++)
                        {
                            FileInfo fi = new FileInfo(vantageCacheFiles[i]);
                            // Both counters use the length read here. For a 4096-byte file that is
                            // deleted, bytes and cleanedBytes each grow by 4096.
                            bytes += fi.Length;
                            long fileSizeToBeCleaned = fi.Length;
                            if (!analyze)
                            {
                                // If the delete fails, only bytes is corrected, since cleanedBytes
                                // was never increased for this file.
                                try { File.Delete(vantageCacheFiles[i]); cleanedBytes += fileSizeToBeCleaned; }
                                catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                            }
                            else cleanedBytes += fileSizeToBeCleaned;
                        }
                    }
                    catch (Exception er) { Log("Error: " + er.Message); }
                }
                if (!analyze)
                    Log("Cleaned 3DMark Vantage Cache: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed 3DMark Vantage Cache: [" + GetFlexFilesize(bytes) + "]");
                // The figure shown is bytes for this category alone, not the shared cleanedBytes
                // total.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));


            }
            catch (Exception er) { Log(er.Message); }
        }
#endregion
#region AdAware
        /// <summary>
        /// Sizes or deletes the files in the Ad-Aware log folder under ProgramData\Lavasoft. The
        /// pattern is the same as for the other single-folder categories.
        /// </summary>
        private void ClearAdAwareLogs(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long bytes = 0;
                string windowsFolder = System.Environment.GetEnvironmentVariable("windir");
                string partitionRoot = Path.GetPathRoot(windowsFolder);

                string AdAwareLogFilesLocation = partitionRoot + "\\ProgramData\\Lavasoft\\Ad-Aware\\Logs";
                // The folder is looked for only on the Windows partition, built from windir.
                if (Directory.Exists(AdAwareLogFilesLocation))
                {
                    try
                    {
                        string[] adawareLogfiles = GetAccessibleFiles(AdAwareLogFilesLocation);
                        for (int i = 0; i < adawareLogfiles.Length; i++)
                        {
                            FileInfo fi = new FileInfo(adawareLogfiles[i]);
                            // The running size per category lets the log line below report the
                            // amount for this folder alone.
                            bytes += fi.Length;
                            long fileSizeToBeCleaned = fi.Length;
                            if (!analyze)
                            {
                                // Each file is deleted on its own, so one locked log file does not
                                // stop the others from being removed.
                                try { File.Delete(adawareLogfiles[i]); cleanedBytes += fileSizeToBeCleaned; }
                                catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                            }
                            else cleanedBytes += fileSizeToBeCleaned;
                        }
                    }
                    catch (Exception er) { Log("Error: " + er.Message); }
                }
                if (!analyze)
                    Log("Cleaned AdAware Logs: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed AdAware Logs: [" + GetFlexFilesize(bytes) + "]");
                // Because the column check happens on each call, running analyze first and clean
                // after leaves a single size column whose text is replaced each time.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));
                 

            }
            catch (Exception er) { Log(er.Message); }
        }
#endregion
#region Chrome
        /// <summary>
        /// Sizes or deletes every file in Chrome's Default\Cache folder for each user folder found
        /// under the home root. A real clean is refused while a process named chrome is running.
        /// </summary>
        private void ClearTempInternetFilesChrome(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                // Only a real clean is blocked by a running Chrome. Analyze mode reads sizes only
                // and goes ahead with the browser open.
                if (!analyze && browserIsRunning(new string[] { "chrome" }))
                {
                    // The message box is shown only while the flag is still false. The language of
                    // the box follows the german field.
                    if (!chromeRunningWarningShown)
                    {
                        if (german)
                            MessageBox.Show("Der Browser Chrome wird zur Zeit verwendet, bitte schließen sie Chrome und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else
                            MessageBox.Show("The browser Chrome currently in use, please close Chrome and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // The flag is set whether or not the box was just shown, and nothing in these
                    // methods clears it. A second blocked Chrome category therefore returns
                    // without another box.
                    chromeRunningWarningShown = true;
                    // Returning here skips the log line and the list-row update, so this row keeps
                    // whatever size column it had before.
                    return;
                }
                long bytes = 0;
                // Removes the user name from HOMEPATH to reach the folder that holds all profiles;
                // Replace removes every occurrence of it. For example, HOMEDRIVE "C:" with
                // HOMEPATH "\Users\<name>" gives "C:\Users".
                string HomeDirectory = System.Environment.GetEnvironmentVariable("HOMEDRIVE") + System.Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                // If that folder is missing or cannot be read, GetDirectories throws to the outer
                // catch, and nothing is logged as a total or shown in the row.
                string[] homeDirectoryFolders = Directory.GetDirectories(HomeDirectory);
                string userDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                // Splitting the local application data path, e.g. "C:\Users\<name>\AppData\Local",
                // gives ["C:", "Users", "<name>", "AppData", "Local"]. The last two parts are
                // reused for each profile folder.
                string[] userDirParts = userDir.Split("\\".ToCharArray());
                for (int i = 0; i < homeDirectoryFolders.Length; i++)
                {
                    // For a profile folder "C:\Users\X" this builds
                    // "C:\Users\X\AppData\Local\Google\Chrome\User Data\Default\Cache". Only the
                    // Default profile is covered.
                    string chromeTempInternetFilesLocation = homeDirectoryFolders[i] + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default\\Cache";
                    // Profile folders without a Chrome cache, such as shared or system folders,
                    // are skipped without any message.
                    if (Directory.Exists(chromeTempInternetFilesLocation))
                    {
                        try
                        {
                            // An exception in one profile's cache is caught here, so the other
                            // profiles are still processed.
                            string[] chromeTempInternetFiles = GetAccessibleFiles(chromeTempInternetFilesLocation);
                            for (int j = 0; j < chromeTempInternetFiles.Length; j++)
                            {
                                FileInfo fi = new FileInfo(chromeTempInternetFiles[j]);
                                bytes += fi.Length;
                                long fileSizeToBeCleaned = fi.Length;
                                if (!analyze)
                                {
                                    // A file that fails to delete is logged and subtracted from
                                    // bytes, so the shown total counts only removed cache files.
                                    try { File.Delete(chromeTempInternetFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                    catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                }
                                else cleanedBytes += fileSizeToBeCleaned;
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }

                // A single total covers the caches of all profiles found.
                if (!analyze)
                    Log("Cleaned Chrome Temporary Internet Files: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Chrome Temporary Internet Files: [" + GetFlexFilesize(bytes) + "]");
                // The row shows the combined Chrome cache total for all profiles.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));
                

            }
            catch (Exception er) { Log(er.Message); }

        }
        /// <summary>
        /// Sizes or deletes history-related files in Chrome's Default profile. The search runs in
        /// two passes: first the folders under the home root, then the folders under the root taken
        /// from the local application data path that the first pass did not already visit.
        /// </summary>
        private void ClearHistoryChrome(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                // Uses the same running-Chrome check as the cache method. The shared flag means a
                // warning shown there is not shown again here.
                if (!analyze && browserIsRunning(new string[] { "chrome" }))
                {
                    if (!chromeRunningWarningShown)
                    {
                        if (german)
                            MessageBox.Show("Der Browser Chrome wird zur Zeit verwendet, bitte schließen sie Chrome und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else
                            MessageBox.Show("The browser Chrome currently in use, please close Chrome and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    chromeRunningWarningShown = true;
                    return;
                }

                long bytes = 0;
                // Uses the same home-root derivation as ClearTempInternetFilesChrome, e.g.
                // "C:\Users".
                string HomeDirectory = System.Environment.GetEnvironmentVariable("HOMEDRIVE") + System.Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                string[] homeDirectoryFolders = Directory.GetDirectories(HomeDirectory);
                string userDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                string[] userDirParts = userDir.Split("\\".ToCharArray());
                for (int i = 0; i < homeDirectoryFolders.Length; i++)
                {
                    // This is the profile folder itself, not a subfolder, so the name filter below
                    // decides which files are touched.
                    string chromeProfileLocation = homeDirectoryFolders[i] + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default";
                    if (Directory.Exists(chromeProfileLocation))
                    {
                        try
                        {
                            string[] chromeProfileFiles = GetAccessibleFiles(chromeProfileLocation);
                            for (int j = 0; j < chromeProfileFiles.Length; j++)
                            {
                                // Contains is a case-sensitive substring test on the whole path
                                // string, so any path holding one of these three words is counted.
                                // Files whose names only extend a word, such as a name starting
                                // with "History", also match.
                                if (chromeProfileFiles[j].Contains("History") ||
                                     chromeProfileFiles[j].Contains("Thumbnails") ||
                                     chromeProfileFiles[j].Contains("Visited Links"))
                                {
                                    FileInfo fi = new FileInfo(chromeProfileFiles[j]);
                                    bytes += fi.Length;
                                    long fileSizeToBeCleaned = fi.Length;
                                    if (!analyze)
                                    {
                                        // The whole history set is removed in one pass per
                                        // profile; a locked file is logged and left in place.
                                        try { File.Delete(chromeProfileFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                        catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                    }
                                    else cleanedBytes += fileSizeToBeCleaned;
                                }
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }
                // The second root joins the first two parts of the local application data path,
                // e.g. "C:" and "Users" give "C:\Users". It can differ from the home root when
                // HOMEDRIVE or HOMEPATH point elsewhere.
                string[] usersDirectories = Directory.GetDirectories(userDirParts[0] + "\\" + userDirParts[1], "*", SearchOption.TopDirectoryOnly);
                foreach (var d in usersDirectories)
                {
                    string chromeProfileLocation = d + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default";
                    // Folders already listed in homeDirectoryFolders are skipped by exact string
                    // match. When both roots are the same folder, this second pass adds nothing
                    // and nothing is counted twice.
                    if (Directory.Exists(chromeProfileLocation) && Array.IndexOf(homeDirectoryFolders, d) < 0)
                    {
                        try
                        {
                            string[] chromeProfileFiles = GetAccessibleFiles(chromeProfileLocation);
                            for (int j = 0; j < chromeProfileFiles.Length; j++)
                            {
                                // This pass matches only "History". Thumbnails and Visited Links
                                // files of profiles found only under the second root are not
                                // counted or deleted.
                                if (chromeProfileFiles[j].Contains("History"))
                                {
                                    FileInfo fi = new FileInfo(chromeProfileFiles[j]);
                                    bytes += fi.Length;
                                    long fileSizeToBeCleaned = fi.Length;
                                    if (!analyze)
                                    {
                                        // Deletes in this pass add to the same bytes and
                                        // cleanedBytes as the first pass, so the log line gives
                                        // one combined figure.
                                        try { File.Delete(chromeProfileFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                        catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                    }
                                    else cleanedBytes += fileSizeToBeCleaned;
                                }
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }

                // The figure covers both passes together.
                if (!analyze)
                    Log("Cleaned Chrome History: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Chrome History: [" + GetFlexFilesize(bytes) + "]");
                // The row shows the combined history total from both passes.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));


            }
            catch (Exception er) { Log(er.Message); }

        }
        /// <summary>
        /// Sizes or deletes files whose path contains "Cookies" in Chrome's Default profile. It
        /// uses the same two-pass profile search as ClearHistoryChrome.
        /// </summary>
        private void ClearCookiesChrome(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                // A real clean stops here while Chrome is running. Analyze mode still measures the
                // cookie files.
                if (!analyze && browserIsRunning(new string[] { "chrome" }))
                {
                    if (!chromeRunningWarningShown)
                    {
                        if (german)
                            MessageBox.Show("Der Browser Chrome wird zur Zeit verwendet, bitte schließen sie Chrome und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else
                            MessageBox.Show("The browser Chrome currently in use, please close Chrome and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    chromeRunningWarningShown = true;
                    return;
                }

                long bytes = 0;
                // Uses the same home-root derivation as the other Chrome methods.
                string HomeDirectory = System.Environment.GetEnvironmentVariable("HOMEDRIVE") + System.Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                string[] homeDirectoryFolders = Directory.GetDirectories(HomeDirectory);
                string userDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                string[] userDirParts = userDir.Split("\\".ToCharArray());
                for (int i = 0; i < homeDirectoryFolders.Length; i++)
                {
                    string chromeProfileLocation = homeDirectoryFolders[i] + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default";
                    if (Directory.Exists(chromeProfileLocation))
                    {
                        try
                        {
                            string[] chromeProfileFiles = GetAccessibleFiles(chromeProfileLocation);
                            for (int j = 0; j < chromeProfileFiles.Length; j++)
                            {
                                // The substring test is case-sensitive and covers the whole path
                                // string, so any file with "Cookies" in its path counts, including
                                // any companion file whose name begins with that word.
                                if (chromeProfileFiles[j].Contains("Cookies"))
                                {
                                    FileInfo fi = new FileInfo(chromeProfileFiles[j]);
                                    bytes += fi.Length;
                                    long fileSizeToBeCleaned = fi.Length;
                                    if (!analyze)
                                    {
                                        // Each cookie file is handled on its own; a locked one is
                                        // logged and subtracted from bytes.
                                        try { File.Delete(chromeProfileFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                        catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                    }
                                    else cleanedBytes += fileSizeToBeCleaned;
                                }
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }
                // The second root comes from the local application data path, e.g. "C:\Users". It
                // picks up profiles that the home-root listing did not include.
                string[] usersDirectories = Directory.GetDirectories(userDirParts[0] + "\\" + userDirParts[1], "*", SearchOption.TopDirectoryOnly);
                foreach (var d in usersDirectories)
                {
                    string chromeProfileLocation = d + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default";
                    // The exact-match check against homeDirectoryFolders keeps a profile seen in
                    // the first pass from being counted twice.
                    if (Directory.Exists(chromeProfileLocation) && Array.IndexOf(homeDirectoryFolders, d) < 0)
                    {
                        try
                        {
                            string[] chromeProfileFiles = GetAccessibleFiles(chromeProfileLocation);
                            for (int j = 0; j < chromeProfileFiles.Length; j++)
                            {
                                // Unlike the history method, this second pass uses the same filter
                                // as the first, so cookie files are handled alike under both
                                // roots.
                                if (chromeProfileFiles[j].Contains("Cookies"))
                                {
                                    FileInfo fi = new FileInfo(chromeProfileFiles[j]);
                                    bytes += fi.Length;
                                    long fileSizeToBeCleaned = fi.Length;
                                    if (!analyze)
                                    {
                                        try { File.Delete(chromeProfileFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                        catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                    }
                                    else cleanedBytes += fileSizeToBeCleaned;
                                }
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }

                // One figure covers both passes.
                if (!analyze)
                    Log("Cleaned Chrome Cookies: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Chrome Cookies: [" + GetFlexFilesize(bytes) + "]");
                // The column is updated only if no exception reached the outer catch above.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));

            }
            catch (Exception er) { Log(er.Message); }

        }
        /// <summary>
        /// Sizes or deletes files whose path contains "Thumbnails" in Chrome's Default profile. It
        /// uses the same two-pass search over user folders as the cookie method.
        /// </summary>
        private void ClearThumbnailsChrome(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                // Uses the same running-Chrome check and shared warning flag as the other Chrome
                // categories.
                if (!analyze && browserIsRunning(new string[] { "chrome" }))
                {
                    if (!chromeRunningWarningShown)
                    {
                        if (german)
                            MessageBox.Show("Der Browser Chrome wird zur Zeit verwendet, bitte schließen sie Chrome und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else
                            MessageBox.Show("The browser Chrome currently in use, please close Chrome and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    chromeRunningWarningShown = true;
                    return;
                }

                long bytes = 0;
                // Uses the same home-root derivation as the other Chrome methods, e.g. "C:\Users".
                string HomeDirectory = System.Environment.GetEnvironmentVariable("HOMEDRIVE") + System.Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                string[] homeDirectoryFolders = Directory.GetDirectories(HomeDirectory);
                string userDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                string[] userDirParts = userDir.Split("\\".ToCharArray());
                for (int i = 0; i < homeDirectoryFolders.Length; i++)
                {
                    string chromeProfileLocation = homeDirectoryFolders[i] + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default";
                    if (Directory.Exists(chromeProfileLocation))
                    {
                        try
                        {
                            string[] chromeProfileFiles = GetAccessibleFiles(chromeProfileLocation);
                            for (int j = 0; j < chromeProfileFiles.Length; j++)
                            {
                                // Matching is a case-sensitive substring test on the path, so any
                                // path holding "Thumbnails" counts.
                                if (chromeProfileFiles[j].Contains("Thumbnails"))
                                {
                                    FileInfo fi = new FileInfo(chromeProfileFiles[j]);
                                    bytes += fi.Length;
                                    long fileSizeToBeCleaned = fi.Length;
                                    if (!analyze)
                                    {
                                        // A failed delete is logged and taken back out of bytes,
                                        // so the displayed figure counts only removed files.
                                        try { File.Delete(chromeProfileFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                        catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                    }
                                    else cleanedBytes += fileSizeToBeCleaned;
                                }
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }
                // The second root is taken from the local application data path. Folders already
                // seen under the home root are filtered out below.
                string[] usersDirectories = Directory.GetDirectories(userDirParts[0] + "\\" + userDirParts[1], "*", SearchOption.TopDirectoryOnly);
                foreach (var d in usersDirectories)
                {
                    string chromeProfileLocation = d + "\\" + userDirParts[userDirParts.Length - 2] + "\\" + userDirParts[userDirParts.Length - 1] + "\\Google\\Chrome\\User Data\\Default";
                    // The exact string comparison means a folder is skipped only when its path is
                    // written identically in both listings.
                    if (Directory.Exists(chromeProfileLocation) && Array.IndexOf(homeDirectoryFolders, d) < 0)
                    {
                        try
                        {
                            string[] chromeProfileFiles = GetAccessibleFiles(chromeProfileLocation);
                            for (int j = 0; j < chromeProfileFiles.Length; j++)
                            {
                                // This uses the same filter as the first pass, so thumbnail files
                                // under both roots are handled alike.
                                if (chromeProfileFiles[j].Contains("Thumbnails"))
                                {
                                    FileInfo fi = new FileInfo(chromeProfileFiles[j]);
                                    bytes += fi.Length;
                                    long fileSizeToBeCleaned = fi.Length;
                                    if (!analyze)
                                    {
                                        try { File.Delete(chromeProfileFiles[j]); cleanedBytes += fileSizeToBeCleaned; }
                                        catch (Exception er) { Log("Error: " + er.Message); bytes -= fileSizeToBeCleaned; }
                                    }
                                    else cleanedBytes += fileSizeToBeCleaned;
                                }
                            }
                        }
                        catch (Exception er) { Log("Error: " + er.Message); }
                    }
                }

                // The totals from both passes are logged as a single Chrome Thumbnails figure.
                if (!analyze)
                    Log("Cleaned Chrome Thumbnails: [" + GetFlexFilesize(bytes) + "]");
                else
                    Log("Analyzed Chrome Thumbnails: [" + GetFlexFilesize(bytes) + "]");
                // Uses the same three-way column update as every other category in this file.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(bytes) + "]"); }));
                else if (analyze)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(bytes) + "]"; }));
                else
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(bytes) + "]"; }));

            }
            catch (Exception er) { Log(er.Message); }

        }
        #endregion
    }

}
