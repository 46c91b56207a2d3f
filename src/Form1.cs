/*
 * Each method here either measures or clears one cleaner entry, chosen by the row index in
 * lCleaner. The entries are browser cache, history and cookie files found under every profile
 * folder's local application data path, or history keys and values in the current user's registry
 * hive. When analyze is true, the file-based methods only add up file sizes and the registry-based
 * ones change nothing. When analyze is false, a method first checks whether the browser process is
 * running; if it is, the method returns at once and shows a warning only the first time for each
 * browser flag. File-based methods add their bytes both to a caller-owned ref counter and to a
 * local total for the entry. Every method that does not return early writes its result into the
 * second column of its row through Invoke.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Clears the temporary internet files at index from the Safari browser.
        /// </summary>
        private void ClearTempInternetFilesSafari(int index, ref long cleanedBytes, bool analyze)
        {
            // Exceptions that the inner handlers do not catch land in the final catch and are
            // logged with no prefix. Examples are a null HOMEPATH, an unreadable profiles folder
            // or a bad row index. In that case the row's size column is not updated.
            try
            {
                // The running-browser check only applies in clean mode. An analysis still totals
                // Safari's files while the browser is open.
                if (!analyze)
                {
                    // When browserIsRunning reports the "safari" process, the method leaves before
                    // it touches any file, the ref counter or the list row.
                    if (browserIsRunning(new string[] { "safari" }))
                    {
                        // safariRunningWarningShown limits the message box to the first blocked
                        // attempt. Later blocked calls return silently, because the flag stays set
                        // and none of these methods clear it.
                        if (!this.safariRunningWarningShown)
                        {
                            // The german field picks the language of the warning. Both branches
                            // show the same OK button and exclamation icon.
                            if (this.german)
                                MessageBox.Show("Der Browser Safari wird zur Zeit verwendet, bitte schließen sie Safari und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else
                                MessageBox.Show("The browser Safari currently in use, please close Safari and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        // The flag is set whether or not the box was just shown. Setting it again
                        // on later calls has no effect.
                        this.safariRunningWarningShown = true;

                        // An early return leaves cleanedBytes unchanged and leaves the row's
                        // second column as it was, so no size appears for this entry.
                        return;
                    }
                }

                // cleanedSize is this entry's own total, shown in the log and the row.
                // cleanedBytes is the caller's running total across all entries, so both grow per
                // file.
                long cleanedSize = 0;

                // HOMEDRIVE supplies the drive letter, such as "C:", which is joined with the
                // trimmed HOMEPATH below.
                string drive = Environment.GetEnvironmentVariable("HOMEDRIVE");
                // Removing "\" plus the user name turns a HOMEPATH such as "\Users\someone" into
                // "\Users". Joined with the drive, this gives "C:\Users", the folder that holds
                // every profile.
                string path = Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                // users holds full paths such as "C:\Users\someone", one for each profile folder,
                // including shared ones like Public.
                string[] users = Directory.GetDirectories(drive + path);

                // The current user's local application data path supplies the relative tail that
                // is reused for every profile.
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Splitting a path such as "C:\Users\someone\AppData\Local" on backslashes gives
                // ["C:", "Users", "someone", "AppData", "Local"]. The last two parts are the
                // "AppData\Local" tail used below.
                string[] localAppDataSplit = localAppData.Split("\\".ToCharArray());

                // Each profile folder is probed on its own, so one user's missing or locked data
                // does not stop the others.
                for (int i = 0; i < users.Length; i++)
                {
                    // For the example above this gives "C:\Users\someone\AppData\Local\Apple
                    // Computer\Safari".
                    string userFilesPath = users[i] + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Apple Computer\\Safari";

                    // Profiles without a Safari folder are skipped silently and add nothing to
                    // either total.
                    if (Directory.Exists(userFilesPath))
                    {
                        // Some errors are caught only here: a failure in GetAccessibleFiles, or a
                        // FileInfo.Length that throws because a file has vanished. Such an error
                        // abandons the rest of this folder only, and other profiles are still
                        // processed.
                        try
                        {
                            string[] files = GetAccessibleFiles(userFilesPath);

                            for (int j = 0; j < files.Length; j++)
                            {
                                // The size is read before the delete, because a deleted file's
                                // length can no longer be queried.
                                FileInfo fi = new FileInfo(files[j]);
                                // The size is counted first and taken back later if deletion
                                // fails. This way cleanedSize ends as bytes actually removed in
                                // clean mode, or bytes found in analyze mode.
                                cleanedSize = cleanedSize + fi.Length;

                                // Keeping the length in a local lets the success and failure paths
                                // adjust both totals by the same amount.
                                long deletedByteCount = fi.Length;

                                // In analyze mode nothing is deleted, and every file found counts
                                // toward cleanedBytes.
                                if (!analyze)
                                {
                                    try
                                    {
                                        // A file that is locked or denied throws here, so only
                                        // successful deletions reach the next line.
                                        File.Delete(files[j]);
                                        // cleanedBytes only grows after File.Delete returns, so
                                        // the caller's total reflects freed space.
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                    }
                                    catch (Exception ex)
                                    {
                                        // The failure is logged per file and the loop continues
                                        // with the next file in the same folder.
                                        Log("Error: " + ex.Message);
                                        // Example: with files of 100, 200 and 300 bytes where the
                                        // 200-byte delete fails, cleanedSize ends at 400.
                                        // cleanedBytes also gains 400.
                                        cleanedSize -= deletedByteCount;
                                    }
                                }
                                else
                                    cleanedBytes = cleanedBytes + deletedByteCount;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The "Error: " prefix marks folder-level failures, while per-file
                            // failures are logged the same way inside the loop.
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // The log line shows the entry total formatted by GetFlexFilesize, and the verb
                // tells whether files were removed or only measured.
                if (!analyze)
                    Log("Cleaned Safari Temporary Internet Files: [" + GetFlexFilesize(cleanedSize) + "]");
                else
                    Log("Analyzed Safari Temporary Internet Files: [" + GetFlexFilesize(cleanedSize) + "]");

                // A row with one subitem has not been given a size column yet, so one is added.
                // Later runs overwrite that second column instead of adding more.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(cleanedSize) + "]"); }));
                else
                {
                    // An analysis shows "[size]", while a clean prefixes " - " so the row shows
                    // the entry was cleaned. Invoke runs each update on the thread that owns
                    // lCleaner.
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(cleanedSize) + "]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(cleanedSize) + "]"; }));
                }

            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the temporary internet files at index from the Opera browser.
        /// </summary>
        private void ClearTempInternetFilesOpera(int index, ref long cleanedBytes, bool analyze)
        {
            // This follows the same flow as the Safari method, except that it walks several fixed
            // Opera folders per profile instead of one.
            try
            {
                if (!analyze)
                {
                    // The check looks for the "opera" process, and only in clean mode, so analysis
                    // still runs with the browser open.
                    if (browserIsRunning(new string[] { "opera" }))
                    {
                        // operaRunningWarningShown is separate from the other browsers' flags, so
                        // an earlier Safari or Chromium warning does not hide this one.
                        if (!this.operaRunningWarningShown)
                        {
                            if (this.german)
                                MessageBox.Show("Der Browser Opera wird zur Zeit verwendet, bitte schließen sie Opera und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else
                                MessageBox.Show("The browser Opera currently in use, please close Opera and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        // The flag stays set after the first blocked call, so later blocked calls
                        // return without a message box.
                        this.operaRunningWarningShown = true;

                        return;
                    }
                }

                // This is the entry total across all six Opera folders and all profiles. It is
                // kept apart from the caller's cleanedBytes.
                long cleanedSize = 0;

                // The profile list comes from HOMEDRIVE plus HOMEPATH with the user name removed,
                // giving the folder that holds every profile.
                string drive = Environment.GetEnvironmentVariable("HOMEDRIVE");
                string path = Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                string[] users = Directory.GetDirectories(drive + path);

                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The last two parts of the split local application data path, such as "AppData"
                // and "Local", form the tail added to each profile.
                string[] localAppDataSplit = localAppData.Split("\\".ToCharArray());

                // Each entry starts with a backslash so it can be appended straight after the
                // "AppData\Local" tail. Folders that do not exist for a profile are skipped.
                string[] dataPaths = { "\\Opera\\Opera\\cache",
                                       "\\Opera\\Opera\\icons",
                                       "\\Opera\\Opera\\opcache",
                                       "\\Opera\\Opera\\temporary_downloads",
                                       "\\Opera\\Opera\\thumbnails",
                                       "\\Opera\\Opera\\vps" };

                for (int i = 0; i < users.Length; i++)
                {
                    // The six data folders are tried separately, so a missing or failing folder
                    // does not block the rest for the same profile.
                    foreach (string dataPath in dataPaths)
                    {
                        // For a profile "C:\Users\someone" and the cache entry, this gives
                        // "C:\Users\someone\AppData\Local\Opera\Opera\cache".
                        string userFilesPath = users[i] + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + dataPath;

                        if (Directory.Exists(userFilesPath))
                        {
                            // A failure while listing or sizing files abandons only the current
                            // data folder. The next data folder and profile still run.
                            try
                            {
                                string[] files = GetAccessibleFiles(userFilesPath);

                                for (int j = 0; j < files.Length; j++)
                                {
                                    FileInfo fi = new FileInfo(files[j]);
                                    // Files are counted before deletion so the entry total can
                                    // show analyzed size. The amount is taken back below if the
                                    // delete fails.
                                    cleanedSize = cleanedSize + fi.Length;

                                    long deletedByteCount = fi.Length;

                                    if (!analyze)
                                    {
                                        try
                                        {
                                            // A locked file throws here, which skips the
                                            // cleanedBytes update on the next line.
                                            File.Delete(files[j]);
                                            cleanedBytes = cleanedBytes + deletedByteCount;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            // Taking back the failed file's size keeps cleanedSize
                                            // equal to the bytes actually deleted in clean mode.
                                            cleanedSize -= deletedByteCount;
                                        }
                                    }
                                    else
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log("Error: " + ex.Message);
                            }
                        }
                    }
                }

                // Both modes log the entry total, while the registry-based entries log only when
                // they clean.
                if (!analyze)
                    Log("Cleaned Opera Temporary Internet Files: [" + GetFlexFilesize(cleanedSize) + "]");
                else
                    Log("Analyzed Opera Temporary Internet Files: [" + GetFlexFilesize(cleanedSize) + "]");

                // The first run adds the size column, and later runs overwrite it, with " - "
                // marking a clean rather than an analysis.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(cleanedSize) + "]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(cleanedSize) + "]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(cleanedSize) + "]"; }));
                }

            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the history at index from the Windows Open and Save file dialog.
        /// </summary>
        private void ClearOpenSaveFileDialogHistory(int index, bool analyze)
        {
            // Registry entries have no size, so the method takes no ref counter and the row shows
            // "[N/A]" instead of a byte count.
            try
            {
                // In analyze mode no key is touched, and the method only marks the row.
                if (!analyze)
                {
                    // Each key is deleted in its own try, so a key that is absent or denied is
                    // logged and the remaining keys are still attempted.
                    try
                    {
                        // DeleteSubKeyTree removes the key and all its subkeys under the current
                        // user's hive. When the key does not exist, it throws ArgumentException,
                        // which is logged here.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ComDlg32\\OpenSavePidlMRU");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }

                    try
                    {
                        // Absence of this key does not stop deletion of the keys after it.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ComDlg32\\LastVisitedPidlMRU");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }

                    try
                    {
                        // This key is handled independently like the others, and a failure is only
                        // logged.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ComDlg32\\LastVisitedPidlMRULegacy");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }

                    try
                    {
                        // This key is deleted on its own so that earlier failures do not prevent
                        // it.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ComDlg32\\CIDSizeMRU");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }

                    try
                    {
                        // This is the last of the five keys, and its failure is also only logged
                        // before the summary line.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ComDlg32\\FirstFolder");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }
                }

                // The summary is logged even if some or all deletions above failed, because those
                // failures were caught and logged individually.
                if (!analyze)
                    Log("Cleaned Open/Save File Dialog History");

                // The first run adds an "[N/A]" column, and later runs overwrite it, prefixed with
                // " - " after a clean.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[N/A]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[N/A]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [N/A]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the history at index in the Windows Registry Editor.
        /// </summary>
        private void ClearRegEditHistory(int index, bool analyze)
        {
            // Only one registry value is removed here, not a whole key, so the Regedit key itself
            // stays in place.
            try
            {
                // Analyze mode skips the deletion and only updates the row.
                if (!analyze)
                {
                    try
                    {
                        // OpenSubKey with true opens the key writable and returns null when the
                        // key is absent; the call on null then throws NullReferenceException.
                        // DeleteValue throws when LastKey is missing. Either exception is caught
                        // and logged below.
                        Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Applets\\Regedit", true).DeleteValue("LastKey");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }
                }

                // The success message is written after the inner catch, so it also appears when
                // the value could not be removed.
                if (!analyze)
                    Log("Cleaned Registry Editor History");

                // Like the other registry entries, the row gets "[N/A]" because no size is
                // measured.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[N/A]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[N/A]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [N/A]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the history at index in the Windows Media Player.
        /// </summary>
        private void ClearMediaPlayerHistory(int index, bool analyze)
        {
            // This works like the other registry-only entries: one key tree is deleted in clean
            // mode and the row is marked "[N/A]".
            try
            {
                if (!analyze)
                {
                    try
                    {
                        // Deleting the tree removes the recent file list key with everything below
                        // it. If the key is already gone, the thrown exception is logged.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\MediaPlayer\\Player\\RecentFileList");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }
                }

                // This message is logged in clean mode regardless of whether the delete above
                // succeeded.
                if (!analyze)
                    Log("Cleaned Windows Media Player History");

                // The first run adds the "[N/A]" column, and later runs rewrite it with or without
                // the " - " marker.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[N/A]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[N/A]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [N/A]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the history at index of the Windows Desktop Wallpaper.
        /// </summary>
        private void ClearWallpaperHistory(int index, bool analyze)
        {
            // This follows the same pattern as the media player entry, but targets the wallpaper
            // history key tree.
            try
            {
                if (!analyze)
                {
                    try
                    {
                        // A missing key makes DeleteSubKeyTree throw ArgumentException, which is
                        // caught and logged.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Wallpaper\\MRU");
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }
                }

                // The clean message does not depend on the outcome of the delete above.
                if (!analyze)
                    Log("Cleaned Wallpaper History");

                // With no size to report, the row shows "[N/A]" in both modes.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[N/A]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[N/A]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [N/A]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the Auto Complete content at index from the Internet Explorer browser.
        /// </summary>
        private void ClearIEAutoComplete(int index, bool analyze)
        {
            // This combines the browser-running guard of the file-based entries with registry key
            // deletion. It reports "[N/A]" because no size is measured.
            try
            {
                if (!analyze)
                {
                    // The guard looks for the "iexplore" process and only blocks clean mode.
                    if (browserIsRunning(new string[] { "iexplore" }))
                    {
                        if (!this.ieRunningWarningShown)
                        {
                            if (this.german)
                                MessageBox.Show("Der Browser Internet Explorer wird zur Zeit verwendet, bitte schließen sie Internet Explorer und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else
                                MessageBox.Show("The browser Internet Explorerer currently in use, please close Internet Explorer and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        // ieRunningWarningShown suppresses the message box on later blocked calls.
                        // The method still returns before deleting anything.
                        this.ieRunningWarningShown = true;

                        return;
                    }
                }

                if (!analyze)
                {
                    try
                    {
                        // Storage1 and Storage2 are deleted in separate tries, so a missing
                        // Storage1 does not prevent deleting Storage2.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Internet Explorer\\IntelliForms\\Storage1");
                    }
                    catch (Exception e) { Log(e.Message); }
                    try
                    {
                        // A failure here is logged, and the method still goes on to log the
                        // summary and update the row.
                        Registry.CurrentUser.DeleteSubKeyTree("Software\\Microsoft\\Internet Explorer\\IntelliForms\\Storage2");
                    }
                    catch (Exception e) { Log(e.Message); }
                }

                if (!analyze)
                    Log("Cleaned Internet Explorer Auto Complete");

                // The first run adds the "[N/A]" column, and later runs overwrite it, marking a
                // clean with " - ".
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[N/A]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[N/A]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [N/A]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the temporary internet files at index from the Chromium browser.
        /// </summary>
        private void ClearTempInternetFilesChromium(int index, ref long cleanedBytes, bool analyze)
        {
            // This clears every file under each profile's Chromium Default cache folder. It uses
            // the same counting and rollback rules as the Safari method.
            try
            {
                if (!analyze)
                {
                    // Although the folders are Chromium's, the running check looks for the
                    // "chrome" process name.
                    if (browserIsRunning(new string[] { "chrome" }))
                    {
                        if (!this.chromiumRunningWarningShown)
                        {
                            if (this.german)
                                MessageBox.Show("Der Browser Chromium wird zur Zeit verwendet, bitte schließen sie Chromium und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else
                                MessageBox.Show("The browser Chromium currently in use, please close Chromium and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        // chromiumRunningWarningShown is shared by the cache, history and cookie
                        // methods. Once any of them shows the warning, the other two also return
                        // silently when blocked.
                        this.chromiumRunningWarningShown = true;
                        return;
                    }
                }

                // cleanedSize is the cache total for this row, and the caller's cleanedBytes keeps
                // accumulating across rows.
                long cleanedSize = 0;

                string drive = Environment.GetEnvironmentVariable("HOMEDRIVE");
                string path = Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                // The profile list comes from HOMEDRIVE plus HOMEPATH with the user name removed,
                // for example "C:\Users".
                string[] users = Directory.GetDirectories(drive + path);

                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The last two parts of the split local application data path give the
                // "AppData\Local" tail for each profile.
                string[] localAppDataSplit = localAppData.Split("\\".ToCharArray());

                for (int i = 0; i < users.Length; i++)
                {
                    // All files returned for the Cache folder are candidates, with no name filter.
                    string userFilesPath = users[i] + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default\\Cache";

                    if (Directory.Exists(userFilesPath))
                    {
                        try
                        {
                            // A failure while listing or sizing files abandons the rest of this
                            // profile's cache but not other profiles.
                            string[] files = GetAccessibleFiles(userFilesPath);

                            for (int j = 0; j < files.Length; j++)
                            {
                                FileInfo fi = new FileInfo(files[j]);
                                // The file is counted before deletion, and its size is subtracted
                                // again below if the delete throws.
                                cleanedSize = cleanedSize + fi.Length;

                                long deletedByteCount = fi.Length;

                                if (!analyze)
                                {
                                    try
                                    {
                                        // Only a delete that returns adds to the caller's
                                        // cleanedBytes.
                                        File.Delete(files[j]);
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                    }
                                    catch (Exception ex)
                                    {
                                        Log("Error: " + ex.Message);
                                        // After a failed delete the entry total is reduced again,
                                        // so the row shows only freed bytes in clean mode.
                                        cleanedSize -= deletedByteCount;
                                    }
                                }
                                else
                                    cleanedBytes = cleanedBytes + deletedByteCount;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // The log line reports the entry total in both modes, and the verb distinguishes
                // clean from analysis.
                if (!analyze)
                    Log("Cleaned Chromium Temporary Internet Files: [" + GetFlexFilesize(cleanedSize) + "]");
                else
                    Log("Analyzed Chromium Temporary Internet Files: [" + GetFlexFilesize(cleanedSize) + "]");

                // The size column is added on the first run and overwritten on later ones, with
                // the " - " prefix marking a clean.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(cleanedSize) + "]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(cleanedSize) + "]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(cleanedSize) + "]"; }));
                }

            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the history at index from the Chromium browser.
        /// </summary>
        private void ClearHistoryChromium(int index, ref long cleanedBytes, bool analyze)
        {
            // The method works in two passes over profile folders. The first pass uses the
            // HOMEDRIVE-based list; the second uses the root derived from the local application
            // data path and skips folders already visited.
            try
            {
                if (!analyze)
                {
                    // Chromium history files are guarded by the same "chrome" process check and
                    // shared warning flag as the cache and cookie methods.
                    if (browserIsRunning(new string[] { "chrome" }))
                    {
                        if (!this.chromiumRunningWarningShown)
                        {
                            if (this.german)
                                MessageBox.Show("Der Browser Chromium wird zur Zeit verwendet, bitte schließen sie Chromium und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else
                                MessageBox.Show("The browser Chromium currently in use, please close Chromium and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        this.chromiumRunningWarningShown = true;

                        return;
                    }
                }

                // Both passes below add into this one total, so the row shows their combined size.
                long cleanedSize = 0;

                string drive = Environment.GetEnvironmentVariable("HOMEDRIVE");
                string path = Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                string[] users = Directory.GetDirectories(drive + path);

                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string[] localAppDataSplit = localAppData.Split("\\".ToCharArray());

                for (int i = 0; i < users.Length; i++)
                {
                    // The whole Default folder is listed here, and the name filter below picks out
                    // the history-related files.
                    string userFilesPath = users[i] + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default";

                    if (Directory.Exists(userFilesPath))
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(userFilesPath);

                            for (int j = 0; j < files.Length; j++)
                            {
                                // Contains tests the full path string, not just the file name. A
                                // file such as "History-journal" matches, and so does any file
                                // whose folder path contains one of the three words.
                                if (files[j].Contains("History") || files[j].Contains("Thumbnails") || files[j].Contains("Visited Links"))
                                {
                                    FileInfo fi = new FileInfo(files[j]);
                                    // Only matching files are counted and, in clean mode, deleted.
                                    // The rest of the Default folder is left alone.
                                    cleanedSize = cleanedSize + fi.Length;

                                    long deletedByteCount = fi.Length;

                                    if (!analyze)
                                    {
                                        try
                                        {
                                            // A locked history file throws here, so its size is
                                            // subtracted below instead of being added to
                                            // cleanedBytes.
                                            File.Delete(files[j]);
                                            cleanedBytes = cleanedBytes + deletedByteCount;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            // This keeps cleanedSize equal to bytes actually freed
                                            // when some deletions fail.
                                            cleanedSize -= deletedByteCount;
                                        }
                                    }
                                    else
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // Joining the first two split parts gives the profiles root from the local
                // application data path. For "C:\Users\someone\AppData\Local" this is "C:\Users".
                string localAppDataRoot = localAppDataSplit[0] + "\\" + localAppDataSplit[1];

                // Only the root's immediate subfolders are returned, as full paths built on
                // localAppDataRoot.
                string[] userFolders = Directory.GetDirectories(localAppDataRoot, "*", SearchOption.TopDirectoryOnly);

                foreach (string userFolder in userFolders)
                {
                    string userFilesPath = userFolder + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default";

                    // Array.IndexOf compares exact strings, so a folder already processed in the
                    // first pass is skipped. When both roots are spelled the same, typically every
                    // folder matches and this pass does nothing.
                    if (Directory.Exists(userFilesPath) && Array.IndexOf(users, userFolder) < 0)
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(userFilesPath);

                            for (int j = 0; j < files.Length; j++)
                            {
                                // This second pass matches only paths containing "History", not
                                // the Thumbnails or Visited Links names used in the first pass.
                                if (files[j].Contains("History"))
                                {
                                    FileInfo fi = new FileInfo(files[j]);
                                    // The size is counted before deletion and taken back below if
                                    // the delete fails, as in the first pass.
                                    cleanedSize = cleanedSize + fi.Length;

                                    long deletedByteCount = fi.Length;

                                    if (!analyze)
                                    {
                                        try
                                        {
                                            // Only a successful delete adds to the caller's
                                            // cleanedBytes.
                                            File.Delete(files[j]);
                                            cleanedBytes = cleanedBytes + deletedByteCount;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            // After a failed delete the entry total is reduced by
                                            // the file's size.
                                            cleanedSize -= deletedByteCount;
                                        }
                                    }
                                    else
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // The logged size covers matches from both passes.
                if (!analyze)
                    Log("Cleaned Chromium History: [" + GetFlexFilesize(cleanedSize) + "]");
                else
                    Log("Analyzed Chromium History: [" + GetFlexFilesize(cleanedSize) + "]");

                // The size column is added on the first run and overwritten later, with " - "
                // after a clean.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(cleanedSize) + "]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(cleanedSize) + "]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(cleanedSize) + "]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears the Cookies at index from the Chromium browser.
        /// </summary>
        private void ClearCookiesChromium(int index, ref long cleanedBytes, bool analyze)
        {
            // This mirrors the Chromium history method, with two passes over profile folders, but
            // selects cookie files in both passes.
            try
            {
                if (!analyze)
                {
                    // The same "chrome" process check and shared Chromium warning flag block clean
                    // mode while the browser runs.
                    if (browserIsRunning(new string[] { "chrome" }))
                    {
                        if (!this.chromiumRunningWarningShown)
                        {
                            if (this.german)
                                MessageBox.Show("Der Browser Chromium wird zur Zeit verwendet, bitte schließen sie Chromium und versuchen sie es erneut", "Browser aktiv", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            else
                                MessageBox.Show("The browser Chromium currently in use, please close Chromium and retry", "Browser running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }

                        this.chromiumRunningWarningShown = true;

                        return;
                    }
                }

                // Cookie files from both passes add into this one total for the row.
                long cleanedSize = 0;

                string drive = Environment.GetEnvironmentVariable("HOMEDRIVE");
                string path = Environment.GetEnvironmentVariable("HOMEPATH").Replace("\\" + Environment.UserName, "");
                string[] users = Directory.GetDirectories(drive + path);

                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string[] localAppDataSplit = localAppData.Split("\\".ToCharArray());

                for (int i = 0; i < users.Length; i++)
                {
                    // The Default folder is listed in full, and only paths containing "Cookies"
                    // are acted on.
                    string userFilesPath = users[i] + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default";

                    if (Directory.Exists(userFilesPath))
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(userFilesPath);

                            for (int j = 0; j < files.Length; j++)
                            {
                                // A full-path match catches related files such as
                                // "Cookies-journal", and also any file under a folder whose name
                                // contains "Cookies".
                                if (files[j].Contains("Cookies"))
                                {
                                    FileInfo fi = new FileInfo(files[j]);
                                    // Each matching file is counted before the delete attempt and
                                    // subtracted again if the delete fails.
                                    cleanedSize = cleanedSize + fi.Length;

                                    long deletedByteCount = fi.Length;

                                    if (!analyze)
                                    {
                                        try
                                        {
                                            // A failed delete skips the cleanedBytes update and
                                            // falls into the catch below.
                                            File.Delete(files[j]);
                                            cleanedBytes = cleanedBytes + deletedByteCount;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            // After a failed delete, the file's size is taken back
                                            // out of the entry total.
                                            cleanedSize -= deletedByteCount;
                                        }
                                    }
                                    else
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // For "C:\Users\someone\AppData\Local" this gives "C:\Users", the second root to
                // scan for profiles.
                string localAppDataRoot = localAppDataSplit[0] + "\\" + localAppDataSplit[1];

                // This returns full paths of the root's immediate subfolders only.
                string[] userFolders = Directory.GetDirectories(localAppDataRoot, "*", SearchOption.TopDirectoryOnly);

                foreach (string userFolder in userFolders)
                {
                    string userFilesPath = userFolder + "\\" + localAppDataSplit[localAppDataSplit.Length - 2] + "\\" + localAppDataSplit[localAppDataSplit.Length - 1] + "\\Chromium\\User Data\\Default";

                    // Folders whose exact path string already appeared in the first pass are
                    // skipped, so each profile is counted once when both lists spell it the same
                    // way.
                    if (Directory.Exists(userFilesPath) && Array.IndexOf(users, userFolder) < 0)
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(userFilesPath);

                            for (int j = 0; j < files.Length; j++)
                            {
                                // Unlike the history method, this second pass uses the same filter
                                // as the first.
                                if (files[j].Contains("Cookies"))
                                {
                                    FileInfo fi = new FileInfo(files[j]);
                                    // The size is counted before the delete and taken back if the
                                    // delete fails.
                                    cleanedSize = cleanedSize + fi.Length;

                                    long deletedByteCount = fi.Length;

                                    if (!analyze)
                                    {
                                        try
                                        {
                                            // A locked cookie file throws here and is handled by
                                            // the catch below.
                                            File.Delete(files[j]);
                                            cleanedBytes = cleanedBytes + deletedByteCount;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log("Error: " + ex.Message);
                                            // This keeps the row's total limited to bytes actually
                                            // freed in clean mode.
                                            cleanedSize -= deletedByteCount;
                                        }
                                    }
                                    else
                                        cleanedBytes = cleanedBytes + deletedByteCount;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Error: " + ex.Message);
                        }
                    }
                }

                // The logged total covers both passes, and the verb tells whether files were
                // removed or only measured.
                if (!analyze)
                    Log("Cleaned Chromium Cookies: [" + GetFlexFilesize(cleanedSize) + "]");
                else
                    Log("Analyzed Chromium Cookies: [" + GetFlexFilesize(cleanedSize) + "]");

                // The first run adds the size column, and later runs overwrite it, with the " - "
                // prefix marking a clean rather than an analysis.
                if (lCleaner.Items[index].SubItems.Count == 1)
                    Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(cleanedSize) + "]"); }));
                else
                {
                    if (analyze)
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(cleanedSize) + "]"; }));
                    else
                        Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(cleanedSize) + "]"; }));
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }
    }
}
