/*
 * Measures or deletes the files of each cleaner item and reports the sizes. Each Clear… method
 * names one item and its folders, then hands them to ClearFolders. UserFolders builds the same
 * AppData sub-path for every profile under the users folder. GetAccessibleFiles collects the files
 * of each folder that exists. ClearFolders runs on the cleaner thread: it adds up sizes into the
 * shared cleanedBytes total, deletes unless analyze is set, logs the result and writes the size
 * into the item's row through Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        private void ClearTerminalServerCache(int index, ref long cleanedBytes, bool analyze)
        {
            // Every cleaner method shares this signature: index is the item's row in lCleaner, and
            // cleanedBytes is the running total for the whole run, so each call adds to it rather
            // than resetting it.
            ClearFolders(index, ref cleanedBytes, analyze, "Terminal Server Cache", UserFolders(Environment.SpecialFolder.LocalApplicationData, @"Microsoft\Terminal Server Client\Cache"));
        }

        private void ClearWebsiteCache(int index, ref long cleanedBytes, bool analyze)
        {
            // Only one folder under the Windows directory, not one per user, so UserFolders is not
            // used here.
            ClearFolders(index, ref cleanedBytes, analyze, "Website Cache", Environment.GetEnvironmentVariable("windir") + "\\" + "Offline Web Pages");
        }

        private void ClearBurningCache(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Burning Cache", UserFolders(Environment.SpecialFolder.LocalApplicationData, @"Microsoft\Windows\Burn\Burn"));
        }

        private void ClearGeneralCache(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "General Cache", UserFolders(Environment.SpecialFolder.LocalApplicationData, @"Microsoft\Windows\Caches"));
        }

        private void ClearUserTemp(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Temporary User Files", UserFolders(Environment.SpecialFolder.LocalApplicationData, "Temp"));
        }

        private void ClearFlashPlayerChache(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Flash Player Cache", UserFolders(Environment.SpecialFolder.ApplicationData, @"Adobe\Flash Player\AssetCache"));
        }

        private void ClearAppleCookies(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Apple Cookies", UserFolders(Environment.SpecialFolder.ApplicationData, @"Apple Computer\Safari\Cookies"));
        }

        private void ClearFlashCookies(int index, ref long cleanedBytes, bool analyze)
        {
            // Concat joins the profile folders of both sub-paths into one array, so both count
            // under one item and one size.
            ClearFolders(index, ref cleanedBytes, analyze, "Flash Player Cookies", UserFolders(Environment.SpecialFolder.ApplicationData, @"Macromedia\Flash Player\#SharedObjects")
                .Concat(UserFolders(Environment.SpecialFolder.ApplicationData, @"Macromedia\Flash Player\macromedia.com\support\flashplayer\sys")).ToArray());
        }

        private void ClearOfficeHistory(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Office History", UserFolders(Environment.SpecialFolder.ApplicationData, @"Microsoft\Office\Recent"));
        }

        private void ClearStickyNotes(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Sticky Notes", UserFolders(Environment.SpecialFolder.ApplicationData, @"Microsoft\Sticky Notes"));
        }

        private void ClearIECompatCache(int index, ref long cleanedBytes, bool analyze)
        {
            ClearFolders(index, ref cleanedBytes, analyze, "Compatibility Cache", UserFolders(Environment.SpecialFolder.LocalApplicationData, @"Microsoft\Windows\IECompatCache"));
        }

        private void ClearDaemonToolsCache(int index, ref long cleanedBytes, bool analyze)
        {
            // The Lite and Pro folders are both listed and reported together as one item.
            ClearFolders(index, ref cleanedBytes, analyze, "DAEMON Tools Cache (+History)", UserFolders(Environment.SpecialFolder.ApplicationData, "DAEMON Tools Lite")
                .Concat(UserFolders(Environment.SpecialFolder.ApplicationData, "DAEMON Tools Pro")).ToArray());
        }

        /// <summary>
        /// the folder at subPath inside the given AppData folder of every user
        /// </summary>
        private static string[] UserFolders(Environment.SpecialFolder appData, string subPath)
        {
            string appDataPath = Environment.GetFolderPath(appData);
            // The first two path segments must be the drive and the users folder, and the last two
            // the per-user AppData suffix; any other layout builds different paths.
            string usersFolder = appDataPath.Split(@"\".ToCharArray())[0] + "\\" + appDataPath.Split(@"\".ToCharArray())[1];
            string[] appDataParts = appDataPath.Split(@"\".ToCharArray());
            // Every directory directly under the users folder is treated as a profile. Paths are
            // built without checking that they exist; ClearFolders skips missing ones.
            return System.IO.Directory.GetDirectories(usersFolder, "*", System.IO.SearchOption.TopDirectoryOnly)
                .Select(dir => dir + "\\" + appDataParts[appDataParts.Length - 2] + @"\" + appDataParts[appDataParts.Length - 1] + @"\" + subPath).ToArray();
        }

        /// <summary>
        /// the files in the folder and all its subfolders; a subfolder that denies access is logged and left out
        /// </summary>
        private string[] GetAccessibleFiles(string folder)
        {
            // Files directly in the folder come first, then each subfolder recursively. An access
            // error on the top folder itself is not caught here and reaches the caller.
            List<string> files = new List<string>(Directory.GetFiles(folder));
            foreach (string subfolder in Directory.GetDirectories(folder))
            {
                // Only UnauthorizedAccessException is caught per subfolder; the rest of the list
                // is still gathered.
                try { files.AddRange(GetAccessibleFiles(subfolder)); }
                catch (UnauthorizedAccessException ex) { Log("Error: " + ex.Message); }
            }
            return files.ToArray();
        }

        /// <summary>
        /// deletes the files in the folders of a cleaner item (or only adds up their size) and writes the size into its line
        /// </summary>
        private void ClearFolders(int index, ref long cleanedBytes, bool analyze, string itemName, params string[] folders)
        {
            try
            {
                // fileSizes is this item's figure; cleanedBytes is the run's total shared by every
                // item.
                long fileSizes = 0;
                foreach (string folder in folders)
                {
                    // Folders that do not exist add nothing and raise no error.
                    if (Directory.Exists(folder))
                    {
                        try
                        {
                            // An exception anywhere in this folder stops the rest of its files,
                            // but bytes already counted stay in both totals.
                            string[] files = GetAccessibleFiles(folder);
                            for (int counter = 0; counter < files.Length; counter++)
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                                // The size is counted before deleting. If the delete fails it is
                                // subtracted again, so after a clean the figure holds only deleted
                                // bytes. Example: 100 B deleted plus 30 B locked shows 100 B.
                                fileSizes += fileInfo.Length;
                                long byteSizeDeleted = fileInfo.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(files[counter]);
                                        // cleanedBytes grows only when Delete returns; in analyze
                                        // mode every file's size is added.
                                        cleanedBytes = cleanedBytes + byteSizeDeleted;
                                    }
                                    catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                                }
                                else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                            }
                        }
                        catch (Exception ex) { Log("Error: " + ex.Message); }
                    }
                }
                // The same total is logged as "Cleaned" or "Analyzed", depending on the mode.
                if (!analyze) { Log("Cleaned " + itemName + ": [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed " + itemName + ": [" + GetFlexFilesize(fileSizes) + "]"); }

                // Write to lCleaner
                if (lCleaner.Items[index].SubItems.Count == 1) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(fileSizes) + "]"); })); }
                else
                {
                    if (analyze) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(fileSizes) + "]"; })); }
                    else { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(fileSizes) + "]"; })); }
                }
            }
            catch (Exception ex) { Log(ex.Message); }
        }
    }
}
