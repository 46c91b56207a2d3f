using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Deletes the files in %windir%\Temp, or with analyze set only measures them. Bytes go
        /// into this category's figure and into the caller's running cleanedBytes. The figure is
        /// then logged and written to the second column of list row index.
        /// </summary>
        private void ClearWindowsTemp(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                // If windir is unset, the null concatenates as empty and the path becomes "\Temp"
                // on the current drive.
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                string windowsTemp = windowsFolder + "\\" + "Temp";
                // A missing folder leaves the figure at zero. The zero is still logged and written
                // to the list.
                if (Directory.Exists(windowsTemp))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(windowsTemp);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            // The size is read before the delete because it cannot be read once
                            // the file is gone. If this read throws, for example for a file
                            // removed since listing, the surrounding catch ends the loop for the
                            // rest of the folder.
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    // The total grows only after a delete succeeds. A failed
                                    // delete is subtracted back from fileSizes, so in clean mode
                                    // both figures count only removed bytes. In analyze mode every
                                    // listed file counts toward both.
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                // This logged size covers only this category. cleanedBytes, by contrast,
                // accumulates across every category the caller runs.
                if (!analyze) { Log("Cleaned Temporary Windows Files: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Temporary Windows Files: [" + GetFlexFilesize(fileSizes) + "]"); }

                // Write to lCleaner
                if (lCleaner.Items[index].SubItems.Count == 1) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(fileSizes) + "]"); })); }
                else
                {
                    // A row that has only its text gets a new size column. Later runs overwrite
                    // that column, and a clean run puts " - " in front of the figure. Invoke runs
                    // each update on the thread that owns lCleaner.
                    if (analyze) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(fileSizes) + "]"; })); }
                    else { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(fileSizes) + "]"; })); }
                }
            }
            catch (Exception ex) { Log(ex.Message); }
        }

        /// <summary>
        /// Same pattern as ClearWindowsTemp, for %windir%\Logs.
        /// </summary>
        private void ClearWindowsLogs(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                string folder = windowsFolder + "\\" + "Logs";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned Windows Logs: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Windows Logs: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Same pattern as ClearWindowsTemp, for %windir%\Prefetch.
        /// </summary>
        private void ClearWindowsPrefetch(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                string folder = windowsFolder + "\\" + "Prefetch";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned Prefetch: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Prefetch: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Same pattern as ClearWindowsTemp, for %windir%\Downloaded Program Files.
        /// </summary>
        private void ClearDownloadedProgFiles(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                string folder = windowsFolder + "\\" + "Downloaded Program Files";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned Downloaded Program Files: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Downloaded Program Files: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Same pattern as ClearWindowsTemp, for %windir%\Downloaded Installations.
        /// </summary>
        private void ClearDownloadedInstallations(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                string folder = windowsFolder + "\\" + "Downloaded Installations";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned Downloaded Installations: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Downloaded Installations: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Same pattern as ClearWindowsTemp, for an ATI folder at the root of the drive that holds
        /// Windows.
        /// </summary>
        private void ClearATIDriverCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                // For a windir of C:\Windows the root is "C:\", so the folder is that drive root
                // followed by "\ATI".
                var rootPath = Path.GetPathRoot(windowsFolder);
                string folder = rootPath + "\\ATI";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned ATI Driver Cache: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed ATI Driver Cache: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Same pattern as ClearWindowsTemp, for an NVIDIA folder at the root of the drive that
        /// holds Windows.
        /// </summary>
        private void ClearNVIDIADriverCache(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                // The root comes from windir, so the drive holding Windows is searched, not the
                // current drive.
                var rootPath = Path.GetPathRoot(windowsFolder);
                string folder = rootPath + "\\NVIDIA";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned NVIDIA Driver Cache: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed NVIDIA Driver Cache: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Cleans %windir%\SoftwareDistribution with the Windows Update service stopped around the
        /// deletion. Analyze mode only measures and leaves the service running.
        /// </summary>
        private void ClearWindowsUpdate(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                // Stopping wuauserv first releases files the service holds open. Those files would
                // otherwise fail to delete and be subtracted from the figure.
                if (!analyze)
                {
                    try
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = "net";
                        process.StartInfo.Arguments = "stop wuauserv";
                        // Shell execute is used with a hidden window, so no console appears while
                        // net runs.
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.Start();
                        // Waiting ensures the stop command has finished before any file is
                        // deleted. A failed stop is only logged. Deletion still runs, and locked
                        // files fail one by one.
                        process.WaitForExit();
                    }
                    catch (Exception ex) { Log(ex.Message); }
                }

                long fileSizes = 0;
                string windowsFolder = Environment.GetEnvironmentVariable("windir");
                string folder = windowsFolder + "\\SoftwareDistribution";
                if (Directory.Exists(folder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(folder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }
                if (!analyze) { Log("Cleaned Windows Update Cache: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Windows Update Cache: [" + GetFlexFilesize(fileSizes) + "]"); }

                // Write to lCleaner
                if (lCleaner.Items[index].SubItems.Count == 1) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[" + GetFlexFilesize(fileSizes) + "]"); })); }
                else
                {
                    if (analyze) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[" + GetFlexFilesize(fileSizes) + "]"; })); }
                    else { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [" + GetFlexFilesize(fileSizes) + "]"; })); }
                }

                // The service is started again only in clean mode, matching the stop above. This
                // happens after the list row is updated.
                if (!analyze)
                {
                    try
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = "net";
                        process.StartInfo.Arguments = "start wuauserv";
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.Start();
                        process.WaitForExit();
                    }
                    catch (Exception ex) { Log(ex.Message); }
                }
            }
            catch (Exception ex) { Log(ex.Message); }
        }

        /// <summary>
        /// Removes the Visual Studio 9.0 FileMRUList key in clean mode. No size is measured, so the
        /// report is always [N/A] and the method takes no byte total.
        /// </summary>
        private void ClearVisualStudioHistory(int index, bool analyze)
        {
            try
            {
                RegistryKey VS2008Key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\VisualStudio\9.0\");
                // A missing VisualStudio\9.0 key yields an empty list, so nothing is deleted and
                // the method just reports.
                string[] VSKeys = VS2008Key != null ? VS2008Key.GetSubKeyNames() : new string[0];
                // The parent key is closed before the tree below it is deleted.
                if (VS2008Key != null) { VS2008Key.Close(); }
                // The presence check keeps DeleteSubKeyTree from throwing on a missing key, which
                // would skip the log line and the list update.
                if (VSKeys.Contains("FileMRUList"))
                {
                    if (!analyze) { Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\VisualStudio\9.0\FileMRUList"); }
                }

                if (!analyze) { Log("Cleaned Visual Studio 2008 History: [N/A]"); }
                else { Log("Analyzed Visual Studio 2008 History: [N/A]"); }

                // Write to lCleaner
                if (lCleaner.Items[index].SubItems.Count == 1) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems.Add("[N/A]"); })); }
                else
                {
                    if (analyze) { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = "[N/A]"; })); }
                    else { Invoke(new MethodInvoker(delegate { lCleaner.Items[index].SubItems[1].Text = " - [N/A]"; })); }
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Clears each profile's Recent folder and the History folder of the current and other
        /// users. In clean mode it also removes several Explorer MRU and cache keys, which are not
        /// counted in bytes.
        /// </summary>
        private void ClearRecentHistory(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // For an ApplicationData path such as C:\Users\name\AppData\Roaming, the first two
                // parts give "C:\Users". If the path has fewer than two separators, the index
                // throws and the outer catch skips the whole category, including the registry
                // keys.
                string usersFolder = appDataPath.Split(@"\".ToCharArray())[0] + "\\" + appDataPath.Split(@"\".ToCharArray())[1];
                string[] userFolders = System.IO.Directory.GetDirectories(usersFolder, "*", System.IO.SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split(@"\".ToCharArray());
                foreach (string dir in userFolders)
                {
                    // The last two parts ("AppData" and "Roaming" in that example) are added to
                    // each profile folder. This assumes every profile uses the same layout as the
                    // current user's. Folders that do not match are dropped by the Exists check.
                    string folder = dir + "\\" + appDataParts[appDataParts.Length - 2] + @"\" + appDataParts[appDataParts.Length - 1] + @"\Microsoft\Windows\Recent";
                    if (Directory.Exists(folder))
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(folder);
                            for (int counter = 0; counter < files.Length; counter++)
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                                fileSizes += fileInfo.Length;
                                long byteSizeDeleted = fileInfo.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(files[counter]);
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


                // The current user's History folder is handled first. Other users' copies are
                // derived from its path below.
                string historyFolder = Environment.GetFolderPath(Environment.SpecialFolder.History);
                if (Directory.Exists(historyFolder))
                {
                    try
                    {
                        string[] files = GetAccessibleFiles(historyFolder);
                        for (int counter = 0; counter < files.Length; counter++)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                            fileSizes += fileInfo.Length;
                            long byteSizeDeleted = fileInfo.Length;
                            if (!analyze)
                            {
                                try
                                {
                                    System.IO.File.Delete(files[counter]);
                                    cleanedBytes = cleanedBytes + byteSizeDeleted;
                                }
                                catch (Exception ex) { Log("Error: " + ex.Message); fileSizes -= byteSizeDeleted; }
                            }
                            else { cleanedBytes = cleanedBytes + byteSizeDeleted; }
                        }
                    }
                    catch (Exception ex) { Log("Error: " + ex.Message); }
                }

                // With HOMEDRIVE "C:" and HOMEPATH "\Users\name" this gives "C:\Users". Replace
                // removes every occurrence of "\name" in the path, not only the trailing one.
                string usersRoot = Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH").Replace(@"\" + Environment.UserName, "");
                string[] users = Directory.GetDirectories(usersRoot);
                for (int i = 0; i < users.Length; i++)
                {
                    // the same History folder in every other user's profile
                    string userHistoryFolder = historyFolder.Replace(Environment.GetEnvironmentVariable("HOMEDRIVE") + Environment.GetEnvironmentVariable("HOMEPATH"), users[i]);
                    // The current user's History folder was already counted above, so skipping it
                    // here keeps its files from being counted twice. If the History path does not
                    // start with the home folder, Replace changes nothing and every user is
                    // skipped.
                    if (Directory.Exists(userHistoryFolder) && userHistoryFolder != historyFolder)
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(userHistoryFolder);
                            for (int counter = 0; counter < files.Length; counter++)
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                                fileSizes += fileInfo.Length;
                                long byteSizeDeleted = fileInfo.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(files[counter]);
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

                // User Assist Registry
                if (!analyze)
                {
                    // Registry keys are deleted only in clean mode, and none of them add to the
                    // byte figures. Each deletion has its own try, so a missing key, which makes
                    // DeleteSubKeyTree throw, does not stop the ones after it.
                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist");
                    }
                    catch (Exception ex) { Log(ex.Message); }
                    try
                    {
                        // HKEY_USERS lists every loaded hive, including the current user's, whose
                        // UserAssist may already be gone from the step above. The Contains check
                        // keeps DeleteSubKeyTree from throwing for it. One try spans the whole
                        // loop, so an exception from any hive ends it for the remaining hives.
                        string[] UserKeys = Registry.Users.GetSubKeyNames();
                        foreach (string key in UserKeys)
                        {
                            RegistryKey explorerKey = Registry.Users.OpenSubKey(key + @"\Software\Microsoft\Windows\CurrentVersion\Explorer");
                            // Hives without this Explorer key are skipped rather than treated as
                            // errors.
                            if (explorerKey == null) { continue; }
                            string[] SoftwareKeys = explorerKey.GetSubKeyNames();
                            // The key is closed before its UserAssist subtree is deleted through a
                            // new path from HKEY_USERS.
                            explorerKey.Close();
                            if (SoftwareKeys.Contains("UserAssist"))
                            {
                                Registry.Users.DeleteSubKeyTree(key + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist");
                            }
                        }
                    }
                    catch (Exception ex) { Log(ex.Message); }
                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");
                    }
                    catch (Exception ex) { Log(ex.Message); }
                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
                    }
                    catch (Exception ex) { Log(ex.Message); }
                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache");
                    }
                    catch (Exception ex) { Log(ex.Message); }
                    try
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Explorer\TypedPaths");
                    }
                    catch (Exception ex) { Log(ex.Message); }
                }


                if (!analyze) { Log("Cleaned Recent History: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Recent History: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Clears Firefox Crash Reports in every profile's roaming data. Profiles are found the
        /// same way as the Recent folders in ClearRecentHistory.
        /// </summary>
        private void ClearFFCrashReports(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // For C:\Users\name\AppData\Roaming this gives "C:\Users". Too few separators
                // throw here and skip the category.
                string usersFolder = appDataPath.Split(@"\".ToCharArray())[0] + "\\" + appDataPath.Split(@"\".ToCharArray())[1];
                string[] userFolders = System.IO.Directory.GetDirectories(usersFolder, "*", System.IO.SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split(@"\".ToCharArray());
                foreach (string dir in userFolders)
                {
                    string folder = dir + "\\" + appDataParts[appDataParts.Length - 2] + @"\" + appDataParts[appDataParts.Length - 1] + @"\Mozilla\Firefox\Crash Reports";
                    if (Directory.Exists(folder))
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(folder);
                            for (int counter = 0; counter < files.Length; counter++)
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                                fileSizes += fileInfo.Length;
                                long byteSizeDeleted = fileInfo.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(files[counter]);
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

                if (!analyze) { Log("Cleaned Firefox Crash Reports: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed Firefox Crash Reports: [" + GetFlexFilesize(fileSizes) + "]"); }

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

        /// <summary>
        /// Clears the OpenOffice.org 3 user temp folder in every profile. Profiles are found the
        /// same way as in ClearRecentHistory.
        /// </summary>
        private void ClearOpenOfficeTemporaryFiles(int index, ref long cleanedBytes, bool analyze)
        {
            try
            {
                long fileSizes = 0;
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // For C:\Users\name\AppData\Roaming this gives "C:\Users". Each subfolder is
                // treated as a profile, and folders that do not match are dropped by the Exists
                // check below.
                string usersFolder = appDataPath.Split(@"\".ToCharArray())[0] + "\\" + appDataPath.Split(@"\".ToCharArray())[1];
                string[] userFolders = System.IO.Directory.GetDirectories(usersFolder, "*", System.IO.SearchOption.TopDirectoryOnly);
                string[] appDataParts = appDataPath.Split(@"\".ToCharArray());
                foreach (string dir in userFolders)
                {
                    string folder = dir + "\\" + appDataParts[appDataParts.Length - 2] + @"\" + appDataParts[appDataParts.Length - 1] + @"\OpenOffice.org\3\user\temp";
                    if (Directory.Exists(folder))
                    {
                        try
                        {
                            string[] files = GetAccessibleFiles(folder);
                            for (int counter = 0; counter < files.Length; counter++)
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(files[counter]);
                                fileSizes += fileInfo.Length;
                                long byteSizeDeleted = fileInfo.Length;
                                if (!analyze)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(files[counter]);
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

                if (!analyze) { Log("Cleaned OpenOffice Temporary Files: [" + GetFlexFilesize(fileSizes) + "]"); }
                else { Log("Analyzed OpenOffice Temporary Files: [" + GetFlexFilesize(fileSizes) + "]"); }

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
