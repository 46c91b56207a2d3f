/*
 * Measures or deletes leftover files of several programs: TeraCopy history, Adobe patch files, O&O
 * Defrag reports, Firefox caches, recycle bins, and Internet Explorer temporary files, history and
 * cookies, plus Apple installer caches. Every method takes an lCleaner row index, a running byte
 * total passed by ref, and an analyze flag. With analyze set, a method only sums file sizes;
 * otherwise it deletes each file and counts only the ones that were removed. Per-user folders are
 * found by taking the parent of the current user's profile from a special-folder path and
 * repeating the same relative path under every sibling profile. Each method then logs its total
 * and writes it into the row's second column through Invoke, and the browser methods skip
 * cleaning, with a one-time warning, while that browser runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsDynamicRegistryTweaker.Properties;
namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sums the files in every profile's Roaming TeraCopy folder except Options.ini, and
        /// deletes them unless analyze is set. index selects the lCleaner row whose size column
        /// receives the result. cleanedBytes is a caller-owned total that grows by each counted
        /// file, so successive cleaner methods add into one figure. In analyze mode every listed
        /// file is counted; in clean mode a file counts only once File.Delete returns, so
        /// cleanedBytes reports freed space rather than found space.
        /// </summary>
        private void ClearTeraCopyHistory(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //TeraCopy History
                long folderBytes = 0;
                // ApplicationData is the current user's Roaming folder, for example
                // C:\Users\Name\AppData\Roaming; the folders of other users are derived from it
                // below.
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Joins the first two path segments to get the folder holding all profiles. For
                // C:\Users\Name\AppData\Roaming the split yields C:, Users, Name, AppData,
                // Roaming, and this gives C:\Users. The result is the profiles parent only when
                // that parent sits directly under the drive root.
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                // Every top-level folder under the parent is treated as a profile, shared or
                // default ones included; folders lacking the target path drop out at the Exists
                // check. An access error here ends the whole method through the outer catch.
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                // Kept so the last two segments, AppData and Roaming in the example, can be reused
                // as the relative path inside each profile.
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    // For profile C:\Users\Other this builds
                    // C:\Users\Other\AppData\Roaming\TeraCopy.
                    string historyFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\TeraCopy";
                    if (Directory.Exists(historyFolder))
                    {
                        // An error while listing or sizing files in one profile is logged and
                        // abandons only that profile's remaining files; the outer loop goes on
                        // with the next profile.
                        try
                        {
                            // The paths returned by GetAccessibleFiles are sized and, in clean
                            // mode, deleted one at a time below.
                            String[] files = GetAccessibleFiles(historyFolder);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                // The comparison is exact and case-sensitive, so only a file named
                                // exactly Options.ini is kept out of both the size and the
                                // deletion. A differently cased name is treated like any other
                                // file.
                                if (fi.Name == "Options.ini")
                                {
                                    continue;
                                }
                                // The size is added before the delete attempt and taken back in
                                // the catch if deletion fails, so in clean mode folderBytes ends
                                // as the bytes actually removed. Reading Length of a file that has
                                // vanished throws, which lands in the per-profile catch.
                                folderBytes = folderBytes + fi.Length;
                                // Captured once so the same value feeds both the running total and
                                // the rollback.
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        // cleanedBytes grows only after File.Delete has returned
                                        // without error.
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // Example: files of 100 and 50 bytes, where the 50-byte
                                        // one is locked, give folderBytes 150, then 100 after this
                                        // rollback, while cleanedBytes rises by 100.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analyze mode adds every sized file, so the caller sees the
                                    // most space a cleaning run could free here.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }

                // The log line reports this method's own total; cleanedBytes holds the running sum
                // across all cleaner methods.
                if (!analyze)
                {
                    Log("Cleaned TeraCopy History: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed TeraCopyHistory: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Count of 1 means the row has only its name, so the branch above appends the
                    // size as a new column. Otherwise column 1 already exists and is overwritten;
                    // after analysis it gets the plain bracketed size.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // After cleaning, an existing size is replaced by text with a leading " - ",
                    // marking the row as cleaned rather than measured. Invoke lets this method run
                    // on a worker thread and waits for the UI update, so folderBytes is final when
                    // the delegate reads it.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Any failure outside the per-profile catch, such as enumerating the profiles
                // folder or updating the list, is logged without the Error prefix and leaves the
                // row's size column unchanged. cleanedBytes keeps whatever was added before the
                // failure.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Follows the same measure-or-delete pattern as ClearTeraCopyHistory, but for the single
        /// machine-wide folder Adobe\AdobePatchFiles under Program Files. It has no per-profile
        /// loop and excludes no file names.
        /// </summary>
        private void ClearAdobeUpdateCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Cleaning update cache
                long folderBytes = 0;
                // The ProgramFiles special folder depends on process bitness: a 32-bit process on
                // 64-bit Windows gets the x86 Program Files folder, so only that copy is examined.
                string updateCacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Adobe\\AdobePatchFiles";
                // A missing folder is not an error: folderBytes stays 0 and the row still receives
                // text built from a zero total.
                if (Directory.Exists(updateCacheFolder))
                {
                    // A failure while listing or sizing stops the rest of this folder and is
                    // logged; the summary log and row update still run.
                    try
                    {
                        String[] files = GetAccessibleFiles(updateCacheFolder);
                        for (int i = 0; i < files.Length; i++)
                        {
                            FileInfo fi = new FileInfo(files[i]);
                            folderBytes = folderBytes + fi.Length;
                            long deletedBytes = fi.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    File.Delete(files[i]);
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                                catch (Exception exc)
                                {
                                    Log("Error: " + exc.Message);
                                    // The rollback keeps folderBytes equal to the bytes removed
                                    // when a delete fails.
                                    folderBytes -= deletedBytes;
                                    continue;
                                }
                            }
                            else
                            {
                                // Counted toward the caller's total without touching the file.
                                cleanedBytes = cleanedBytes + deletedBytes;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Log("Error: " + exc.Message);
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned Adobe Update Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed Adobe Update Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // The row update follows the same three cases as in ClearTeraCopyHistory:
                    // append when there is no size column, bracketed size after analysis.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // After cleaning, the existing size column is overwritten with the " - "
                    // prefixed form.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Reached only by errors outside the inner catch, for example from the list
                // update; the row then keeps its previous text.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Sums or deletes O&amp;O Defrag report files in every profile. Local application data
        /// serves as the template: C:\Users\Name\AppData\Local gives the parent C:\Users and the
        /// relative part AppData\Local.
        /// </summary>
        private void ClearOODefragReports(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //O&O Defrag Reports
                long folderBytes = 0;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    // For profile C:\Users\Other this yields C:\Users\Other\AppData\Local\O&O\O&O
                    // Defrag\reports; the ampersands are ordinary path characters.
                    string reportsFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\O&O\\O&O Defrag\\reports";
                    if (Directory.Exists(reportsFolder))
                    {
                        // Per-profile failures are logged and the loop continues with the next
                        // profile.
                        try
                        {
                            String[] files = GetAccessibleFiles(reportsFolder);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // A failed delete is taken back out of folderBytes, so the
                                        // shown size matches what was actually removed.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts the file but leaves it in place.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned OODefrag Reports: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed OODefrag Reports: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Existing size column after analysis: replaced with the bracketed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Existing size column after cleaning: replaced with the " - " prefixed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Logs failures outside the per-profile catch; the row is not updated on this
                // path.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Measures or deletes the files in each Firefox profile's Cache folder for every user
        /// profile. In clean mode it first refuses to run while a firefox process is found, and in
        /// that case leaves cleanedBytes and the row untouched. Analysis ignores a running browser
        /// because it only reads sizes.
        /// </summary>
        private void ClearFFUserCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Firefox user cache
                if (!analyze)
                {
                    // browserIsRunning receives the process names to look for; only firefox is
                    // passed here.
                    if (browserIsRunning(new string[] { "firefox" }))
                    {
                        // ffRunningWarningShown is shared with ClearFFUpdateCache, so when both
                        // run with Firefox open the message box appears once. The flag is set even
                        // when no box was shown, and neither method clears it.
                        if (!ffRunningWarningShown)
                        {
                            // german selects the language of the warning. MessageBox.Show is modal
                            // and blocks the calling thread until it is dismissed.
                            if (german)
                            {
                                MessageBox.Show("Der Browser Firefox wird zur Zeit verwendet, bitte schließen sie Firefox und versuchen sie es erneut"
                                    , "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else
                            {
                                MessageBox.Show("The browser Firefox is currently in use, please close Firefox and retry"
                                    , "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        ffRunningWarningShown = true;
                        // Returning here skips the summary log and the row update, so the row
                        // keeps its earlier size text.
                        return;
                    }
                }

                long folderBytes = 0;
                // Profiles are sought under Local application data, for example
                // C:\Users\Name\AppData\Local, and the last two segments, AppData and Local, are
                // reused for every profile.
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    // For profile C:\Users\Other this gives
                    // C:\Users\Other\AppData\Local\Mozilla\Firefox\Profiles, whose subfolders are
                    // the individual Firefox profiles.
                    string profilesFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\Mozilla\\Firefox\\Profiles";
                    if (Directory.Exists(profilesFolder))
                    {
                        // One try covers all Firefox profiles of a user, so an error in one
                        // Firefox profile also skips that user's later Firefox profiles.
                        try
                        {
                            foreach (var profile in Directory.GetDirectories(profilesFolder))
                            {
                                // Firefox profiles without a subfolder named Cache are skipped; no
                                // other cache folder name is examined.
                                if (!Directory.Exists(profile + "\\Cache"))
                                {
                                    continue;
                                }
                                String[] files = GetAccessibleFiles(profile + "\\Cache");
                                for (int i = 0; i < files.Length; i++)
                                {
                                    FileInfo fi = new FileInfo(files[i]);
                                    folderBytes = folderBytes + fi.Length;
                                    long deletedBytes = fi.Length;
                                    if (!analyze)
                                    {
                                        try
                                        {
                                            File.Delete(files[i]);
                                            cleanedBytes = cleanedBytes + deletedBytes;
                                        }
                                        catch (Exception exc)
                                        {
                                            Log("Error: " + exc.Message);
                                            // Subtracting the size again keeps folderBytes limited
                                            // to deleted files.
                                            folderBytes -= deletedBytes;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Analysis only adds the size to the running total.
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned Firefox User Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed Firefox User Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }

                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Overwrites the existing size column with the analyzed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Overwrites the existing size column with the cleaned total, prefixed by " -
                    // ".
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Errors outside the per-profile catch end up here and leave the row unchanged.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Has the same shape as ClearFFUserCache, including the running-browser guard and the
        /// shared warning flag, but targets one updates folder per user profile instead of each
        /// Firefox profile's Cache.
        /// </summary>
        private void ClearFFUpdateCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Firefox update cache
                if (!analyze)
                {
                    // In clean mode a running firefox process aborts the method before any path
                    // work. If the flag was already set by either Firefox method, no second box
                    // appears.
                    if (browserIsRunning(new string[] { "firefox" }))
                    {
                        if (!ffRunningWarningShown)
                        {
                            if (german)
                            {
                                MessageBox.Show("Der Browser Firefox wird zur Zeit verwendet, bitte schließen sie Firefox und versuchen sie es erneut"
                                    , "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else
                            {
                                MessageBox.Show("The browser Firefox is currently in use, please close Firefox and retry"
                                    , "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        ffRunningWarningShown = true;
                        // Leaves cleanedBytes and the list row unchanged.
                        return;
                    }
                }

                long folderBytes = 0;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    string updatesFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\Mozilla\\Firefox\\Mozilla Firefox\\updates";
                    if (Directory.Exists(updatesFolder))
                    {
                        // A failure in one profile's updates folder is logged and the next profile
                        // is tried.
                        try
                        {
                            String[] files = GetAccessibleFiles(updatesFolder);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // A failed delete is removed from folderBytes again, so
                                        // the row shows removed bytes only.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts without deleting.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned Firefox Update Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed Firefox Update Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Analysis overwrites an existing size column with the plain bracketed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Cleaning overwrites it with the " - " prefixed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Logs failures outside the inner catch; the row keeps its old text.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Sums or deletes recycle bin contents on every logical drive. It checks both the
        /// $Recycle.Bin folder and the older Recycler folder on each drive and adds both into one
        /// total.
        /// </summary>
        private void ClearRecycler(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Recycler and recycle bin
                string[] logicalDrives = Environment.GetLogicalDrives();
                // folderBytes spans all drives and both folder layouts, so the row shows one
                // combined size.
                long folderBytes = 0;
                // Drives come from Environment.GetLogicalDrives as roots such as C:\. Drives
                // without either folder, including empty removable ones, simply fail the Exists
                // checks, since Directory.Exists returns false rather than throwing.
                foreach (var drive in logicalDrives)
                {
                    string recycleBin = drive + @"\$Recycle.Bin";
                    if (Directory.Exists(recycleBin))
                    {
                        // A failure in this drive's $Recycle.Bin is logged, and the Recycler check
                        // on the same drive still runs.
                        try
                        {
                            String[] files = GetAccessibleFiles(recycleBin);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // The rollback keeps the combined total limited to deleted
                                        // files.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis adds the size without deleting.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                    //XP recycle bin
                    string recycler = drive + @"\Recycler";
                    // Checked independently of $Recycle.Bin, so a drive that has both folders
                    // contributes both.
                    if (Directory.Exists(recycler))
                    {
                        // Errors here are logged and the loop moves to the next drive.
                        try
                        {
                            String[] files = GetAccessibleFiles(recycler);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // A failed delete is taken back out of the combined total.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts the file in place.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned Recycler: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed Recycler: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Analysis overwrites an existing size column with the bracketed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Cleaning overwrites it with the " - " prefixed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Errors outside the per-folder catches, such as from GetLogicalDrives or the list
                // update, are logged here.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Sums or deletes Temporary Internet Files in two layouts: first under each profile's
        /// Local application data\Microsoft\Windows, then directly under each home folder's first
        /// app-data segment. Both passes add into the same folderBytes, and the summary and row
        /// update sit inside the second block, after both passes.
        /// </summary>
        private void ClearTempInternetFiles(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Temporary Internet Files
                long folderBytes = 0;
                // Example: C:\Users\Name\AppData\Local splits into C:, Users, Name, AppData,
                // Local, giving the parent C:\Users.
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    // For profile C:\Users\Other this gives
                    // C:\Users\Other\AppData\Local\Microsoft\Windows\Temporary Internet Files.
                    string tempInternetFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\Microsoft\\Windows\\Temporary Internet Files";
                    if (Directory.Exists(tempInternetFolder))
                    {
                        // A failure in one profile is logged and the first pass continues with the
                        // next profile.
                        try
                        {
                            String[] files = GetAccessibleFiles(tempInternetFolder);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // A failed delete is subtracted so folderBytes reflects
                                        // removed bytes only.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts the file and keeps it.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }
                {
                    // Only the second-to-last segment is reused. In the example above it is
                    // AppData; for C:\Documents and Settings\Name\Local Settings\Application Data
                    // it is Local Settings.
                    string appDataName = appDataParts[(appDataParts.Length - 2)];
                    // Strips the current user's name from the home path to get the profiles
                    // parent: HOMEDRIVE C: plus HOMEPATH \Users\Name, with \Name removed, gives
                    // C:\Users. If HOMEPATH is unset, GetEnvironmentVariable returns null and
                    // Replace throws. The outer catch logs that, and the summary and row update
                    // are skipped.
                    string UsersFolderPath2 = Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                    // This overload lists only top-level folders, matching the first pass's
                    // TopDirectoryOnly.
                    string[] UserDirs2 = Directory.GetDirectories(UsersFolderPath2);
                    foreach (String dir2 in UserDirs2)
                    {
                        // For C:\Users\Other and AppData this gives
                        // C:\Users\Other\AppData\Temporary Internet Files. With the Local Settings
                        // example it gives C:\Documents and Settings\Other\Local
                        // Settings\Temporary Internet Files.
                        string tempInternetFolder2 = dir2 + "\\" + appDataName + "\\Temporary Internet Files";
                        if (Directory.Exists(tempInternetFolder2))
                        {
                            // A failure for one home folder is logged and the second pass moves
                            // on.
                            try
                            {
                                String[] files2 = GetAccessibleFiles(tempInternetFolder2);
                                for (int u = 0; u < files2.Length; u++)
                                {
                                    FileInfo fi2 = new FileInfo(files2[u]);
                                    folderBytes = folderBytes + fi2.Length;
                                    long deletedBytes = fi2.Length;
                                    if (!analyze)
                                    {
                                        try
                                        {
                                            File.Delete(files2[u]);
                                            cleanedBytes = cleanedBytes + deletedBytes;
                                        }
                                        catch (Exception exc)
                                        {
                                            Log("Error: " + exc.Message);
                                            // The rollback applies to the shared total of both
                                            // passes.
                                            folderBytes -= deletedBytes;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Analysis counts the file in place.
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                Log("Error: " + exc.Message);
                            }
                        }
                    }

                    // Logged once, after both passes, with their combined total.
                    if (!analyze)
                    {
                        Log("Cleaned Temporary Internet Files: [" + GetFlexFilesize(folderBytes) + "]");
                    }
                    else
                    {
                        Log("Analyzed Temporary Internet Files: [" + GetFlexFilesize(folderBytes) + "]");
                    }
                    //notify user about success
                    if (lCleaner.Items[index].SubItems.Count == 1)
                    {
                        // size column is empty
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                    }
                    else if (analyze)
                    {
                        // Analysis overwrites an existing size column with the bracketed total.
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                    }
                    else
                    {
                        // Cleaning overwrites it with the " - " prefixed total.
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors from deriving either parent folder or from the list update are logged
                // here, and the row is not updated.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Sums or deletes each profile's Microsoft\Windows\History files under Local application
        /// data. When cleaning with Internet Explorer closed, it also removes the current user's
        /// TypedURLs registry key. The byte total covers the files only; the registry deletion adds
        /// nothing to it.
        /// </summary>
        private void ClearIEHistory(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Internet Explorer History
                bool cleanReg = false;
                // cleanReg stays false unless this clean path finds no iexplore process, so
                // analysis never touches the registry.
                if (!analyze)
                {
                    // Only the process name iexplore is checked.
                    if (browserIsRunning(new string[] { "iexplore" }))
                    {
                        // ieRunningWarningShown is shared with ClearIECookies, so one warning
                        // covers both methods; it is set again even when the box was shown
                        // earlier.
                        if (!ieRunningWarningShown)
                        {
                            if (german)
                            {
                                MessageBox.Show("Der Browser Internet Explorer wird zur Zeit verwendet, bitte schließen sie Internet Explorer und versuchen sie es erneut"
                                    , "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else
                            {
                                MessageBox.Show("The browser Internet Explorerer currently in use, please close Internet Explorer and retry"
                                    , "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        ieRunningWarningShown = true;
                        // Returning before any file work leaves cleanedBytes and the row's size
                        // text as they were.
                        return;
                    }
                    else
                    {
                        cleanReg = true;
                    }
                }
                long folderBytes = 0;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    // For profile C:\Users\Other this gives
                    // C:\Users\Other\AppData\Local\Microsoft\Windows\History.
                    string historyFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\Microsoft\\Windows\\History";
                    if (Directory.Exists(historyFolder))
                    {
                        // A failure in one profile's History folder is logged and the next profile
                        // is tried.
                        try
                        {
                            String[] files = GetAccessibleFiles(historyFolder);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // A failed delete is subtracted so the row shows bytes
                                        // actually removed.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts the file without deleting.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }
                //Clean typed URL history registry entries
                if (!analyze && cleanReg)
                {
                    // Runs after the file work. DeleteSubKeyTree without a flag throws when the
                    // key is absent, for example after an earlier run removed it; that is logged
                    // and the summary and row update still follow.
                    try
                    {
                        // Removes the whole TypedURLs key and its values under HKEY_CURRENT_USER,
                        // for the user running this process only, not for the other profiles whose
                        // files were handled.
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\TypedURLs");
                    }
                    catch (Exception exc)
                    {
                        Log(exc.Message);
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned IE History: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed IE History: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Analysis overwrites an existing size column with the bracketed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Cleaning overwrites it with the " - " prefixed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Errors outside the inner catches are logged and leave the row unchanged.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Sums or deletes cookie files in two places: each profile's Roaming
        /// Microsoft\Windows\Cookies folder and a Cookies folder directly under each home folder.
        /// It has the same Internet Explorer guard as ClearIEHistory but no registry step, and both
        /// places add into one folderBytes.
        /// </summary>
        private void ClearIECookies(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                //Session cookies
                if (!analyze)
                {
                    // Only checked when cleaning; analysis reads sizes even while iexplore runs.
                    if (browserIsRunning(new string[] { "iexplore" }))
                    {
                        if (!ieRunningWarningShown)
                        {
                            if (german)
                            {
                                MessageBox.Show("Der Browser Internet Explorer wird zur Zeit verwendet, bitte schließen sie Internet Explorer und versuchen sie es erneut"
                                    , "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else
                            {
                                MessageBox.Show("The browser Internet Explorerer currently in use, please close Internet Explorer and retry"
                                    , "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        ieRunningWarningShown = true;
                        // Leaves cleanedBytes and the row unchanged.
                        return;
                    }
                }
                long folderBytes = 0;
                // Roaming application data, for example C:\Users\Name\AppData\Roaming, supplies
                // the parent C:\Users and the relative part AppData\Roaming.
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string UsersFolderPath = appDataPath.Split("\\".ToCharArray())[0] + "\\" + appDataPath.Split("\\".ToCharArray())[1];
                string[] UserDirs = Directory.GetDirectories(UsersFolderPath, "*", SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split("\\".ToCharArray());
                foreach (String dir in UserDirs)
                {
                    // Profile C:\Users\Other yields
                    // C:\Users\Other\AppData\Roaming\Microsoft\Windows\Cookies.
                    string cookiesFolder = dir + "\\" + appDataParts[(appDataParts.Length - 2)] + "\\" + appDataParts[(appDataParts.Length - 1)] + "\\Microsoft\\Windows\\Cookies";
                    if (Directory.Exists(cookiesFolder))
                    {
                        // A failure in one profile is logged and the next profile is tried.
                        try
                        {
                            String[] files = GetAccessibleFiles(cookiesFolder);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);
                                folderBytes = folderBytes + fi.Length;
                                long deletedBytes = fi.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // The rollback keeps folderBytes at the bytes removed.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts the file in place.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }
                //Permanent cookies
                string UsersFolderPath2 = Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                // The parent comes from HOMEDRIVE plus HOMEPATH with the current user name
                // removed, as in ClearTempInternetFiles. A missing HOMEPATH throws into the outer
                // catch, which loses the summary and row update even though first-pass deletions
                // have already happened.
                string[] UserDirs2 = Directory.GetDirectories(UsersFolderPath2);
                foreach (String dir2 in UserDirs2)
                {
                    // For C:\Users\Other this checks C:\Users\Other\Cookies.
                    string cookiesFolder2 = dir2 + @"\Cookies";
                    if (Directory.Exists(cookiesFolder2))
                    {
                        // A failure for one home folder is logged and the loop continues.
                        try
                        {
                            String[] files2 = GetAccessibleFiles(cookiesFolder2);
                            for (int i = 0; i < files2.Length; i++)
                            {
                                FileInfo fi2 = new FileInfo(files2[i]);
                                folderBytes = folderBytes + fi2.Length;
                                long deletedBytes = fi2.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        File.Delete(files2[i]);
                                        cleanedBytes = cleanedBytes + deletedBytes;
                                    }
                                    catch (Exception exc)
                                    {
                                        Log("Error: " + exc.Message);
                                        // A failed delete is subtracted from the shared total of
                                        // both places.
                                        folderBytes -= deletedBytes;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Analysis counts without deleting.
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log("Error: " + exc.Message);
                        }
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned IE Cookies: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed IE Cookies: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Analysis overwrites an existing size column with the bracketed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Cleaning overwrites it with the " - " prefixed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Errors outside the inner catches are logged here and the row keeps its old text.
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Sums or deletes Apple installer cache files in two machine-wide folders on the Windows
        /// drive, Apple\Installer Cache and Apple Computer\Installer Cache under ProgramData. Both
        /// folders add into one total.
        /// </summary>
        private void ClearAppleInstallerCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long folderBytes = 0;
                // The windir variable, for example C:\Windows, serves only to find the system
                // drive.
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                // Path.GetPathRoot of C:\Windows returns the root C:\, to which the ProgramData
                // path is appended.
                string driveLetter = Path.GetPathRoot(windowsFolder);
                // ProgramData is written literally rather than taken from the
                // CommonApplicationData special folder, so it matches only where that folder has
                // this name on the Windows drive.
                string appleCache = driveLetter + @"\ProgramData\Apple\Installer Cache";
                if (Directory.Exists(appleCache))
                {
                    // A failure in the first folder is logged and the second folder is still
                    // checked.
                    try
                    {
                        String[] files = GetAccessibleFiles(appleCache);
                        for (int i = 0; i < files.Length; i++)
                        {
                            FileInfo fi = new FileInfo(files[i]);
                            folderBytes = folderBytes + fi.Length;
                            long deletedBytes = fi.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    File.Delete(files[i]);
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                                catch (Exception exc)
                                {
                                    Log("Error: " + exc.Message);
                                    // A failed delete is subtracted so folderBytes counts removed
                                    // bytes only.
                                    folderBytes -= deletedBytes;
                                    continue;
                                }
                            }
                            else
                            {
                                // Analysis counts the file in place.
                                cleanedBytes = cleanedBytes + deletedBytes;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Log("Error: " + exc.Message);
                    }
                }
                // Checked regardless of the first folder; files from both folders add into the
                // same folderBytes.
                string appleCache2 = driveLetter + @"\ProgramData\Apple Computer\Installer Cache";
                if (Directory.Exists(appleCache2))
                {
                    // Errors here are logged and the summary still runs.
                    try
                    {
                        String[] files = GetAccessibleFiles(appleCache2);
                        for (int i = 0; i < files.Length; i++)
                        {
                            FileInfo fi = new FileInfo(files[i]);
                            folderBytes = folderBytes + fi.Length;
                            long deletedBytes = fi.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    File.Delete(files[i]);
                                    cleanedBytes = cleanedBytes + deletedBytes;
                                }
                                catch (Exception exc)
                                {
                                    Log("Error: " + exc.Message);
                                    // The rollback keeps the combined total limited to removed
                                    // files.
                                    folderBytes -= deletedBytes;
                                    continue;
                                }
                            }
                            else
                            {
                                // Analysis counts without deleting.
                                cleanedBytes = cleanedBytes + deletedBytes;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Log("Error: " + exc.Message);
                    }
                }

                if (!analyze)
                {
                    Log("Cleaned Apple Installer Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                else
                {
                    Log("Analyzed Apple Installer Cache: [" + GetFlexFilesize(folderBytes) + "]");
                }
                //notify user about success
                if (lCleaner.Items[index].SubItems.Count == 1)
                {
                    // size column is empty
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(folderBytes) + "]"); }));
                }
                else if (analyze)
                {
                    // Analysis overwrites an existing size column with the bracketed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(folderBytes) + "]"; }));
                }
                else
                {
                    // Cleaning overwrites it with the " - " prefixed total.
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(folderBytes) + "]"; }));
                }
            }
            catch (Exception exc)
            {
                // Errors outside the per-folder catches are logged, and the row is not updated.
                Log(exc.Message);
            }
        }
    }
}
