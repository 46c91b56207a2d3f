/*
 * Rebuilds the autorun list view from six registry keys: Run and RunOnce under the local machine,
 * under its 32-bit Wow6432Node view, and under the current user. Each key goes through the same
 * block. The block reads the value names and cuts each command line down to an executable path.
 * Data that starts with a dash gives an unchecked row, and each named value becomes one row. Rows
 * for files that exist get the shell's small icon, description and company, while rows for missing
 * files show their path in red. Run entries go to the first list group and RunOnce entries to the
 * second, and a failure in one key is logged without stopping the others.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Clears and refills lvAutorun and its image list iAutorun in one pass, logging progress
        /// through Log. The six blocks differ only in hive, key path and list group, so any change
        /// to parsing or column layout must be made in every block to keep the rows consistent.
        /// </summary>
        private void LoadAutorunManager()
        {
            // The loaded flag stays false for the whole rebuild and becomes true only after the
            // last block and the empty-list placeholder, so it is never true while the list is
            // half filled.
            lvAutorunIsLoaded = false;
            lvAutorun.Items.Clear();
            // Images are cleared together with the items so that the image indexes assigned below
            // start again at zero and refer only to rows of this load.
            iAutorun.Images.Clear();
            Log("Loading Autorun");

            #region HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run
            // Each key has its own try block. An error in one key, such as a key that does not
            // exist, ends only that block, keeps the rows it already added and lets the next key
            // load.
            try
            {
                // OpenSubKey opens read-only and returns null when the key is absent;
                // GetValueNames on null then throws and lands in the catch below, so a missing key
                // just produces a log line.
                RegistryKey runKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                // The names are copied into an array before the key is closed; each value's data
                // is read later by full path through the static Registry.GetValue, which does not
                // use this handle.
                string[] names = runKey.GetValueNames();
                runKey.Close();
                foreach (string name in names) {
                    // GetValueNames reports the key's unnamed default value as an empty string;
                    // that entry is skipped, so only named values become rows.
                    if (!String.IsNullOrEmpty(name))
                    {
                        ListViewItem lvi = new ListViewItem();
                        // Run entries go into the first group of the list view; if the list
                        // defines no group this index throws and the whole block ends in its
                        // catch.
                        lvi.Group = lvAutorun.Groups[0];
                        // The item name holds the full key path the value came from, so the row
                        // alone identifies which hive and key it belongs to.
                        lvi.Name = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                        // The fallback "-1" is returned only if the value is gone by the time it
                        // is read; because it starts with a dash it would take the disabled branch
                        // below and leave "1".
                        string value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", name, "-1").ToString();
                        // A leading dash is read as a disabled entry: the row is unchecked and the
                        // dash is stripped before parsing. Example: "-C:\Tools\app.exe" becomes
                        // "C:\Tools\app.exe" with the box cleared, while data without a dash shows
                        // checked.
                        if (value.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                        {
                            // Removes exactly one character, so a second leading dash would remain
                            // and be treated as part of the path.
                            value = value.Substring(1, value.Length - 1);
                            lvi.Checked = false;
                        }
                        else
                            lvi.Checked = true;

                        // Only the first matching rule runs, in this order: quotes, then " /",
                        // then " -". Example: "\"C:\Program Files\App\app.exe\" /min" splits on
                        // quotes into "", the path and " /min", and element 1 is the path, so
                        // arguments after the quotes are dropped.
                        if (value.Contains('"'))
                        {
                            // A string that contains a quote always splits into at least two
                            // parts, so index 1 exists; an opening quote with no closing one
                            // yields everything after it.
                            try { value = value.Split('"')[1]; }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" /"))
                        {
                            // Splits on every slash, not only the one after the space, and keeps
                            // the text before the first. Example: "C:\Tools\sync.exe /background"
                            // gives "C:\Tools\sync.exe" once the trailing space is trimmed.
                            try { value = value.Split('/')[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" -"))
                        {
                            // Splits on the two-character separator " -" and keeps the first part.
                            // Example: "C:\Tools\svc.exe -silent" becomes "C:\Tools\svc.exe". An
                            // unquoted path with spaces and arguments that match none of the three
                            // rules stays whole, fails the existence check and is shown in red.
                            try { value = value.Split(new string[] { " -" }, StringSplitOptions.None)[0].TrimEnd(); }
                            catch (Exception) { }
                        }

                        // Check if file exists
                        if (File.Exists(value))
                        {
                            // SHGetFileInfo with the icon and small-icon flags fills hIcon in this
                            // structure with a shell icon handle for the file; the size argument
                            // tells the call how large the structure is.
                            Shfileinfo shinfo = new Shfileinfo();
                            Win32.SHGetFileInfo(value, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            // Icon.FromHandle wraps the shell handle so it can be handed to the
                            // image list.
                            System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                            iAutorun.Images.Add(myIcon);
                            // The handle is destroyed only after the image list Add, so the icon
                            // is still valid while it is taken in; moving this call above the Add
                            // would hand the list a destroyed handle.
                            Win32.DestroyIcon(shinfo.hIcon);
                            // The icon just added is the last image, so Count - 1 is its index;
                            // with two icons already added in this load, this row gets index 2.
                            lvi.ImageIndex = iAutorun.Images.Count - 1;

                            // Version information is read from the resolved path; the row text is
                            // the file description, falling back to the registry value name when
                            // the file carries none.
                            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(value);
                            if (String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (name);
                            else if (!String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (myFileVersionInfo.FileDescription);
                            else
                                lvi.Text = ("N/A");

                            // After the text the columns follow in a fixed order: company,
                            // registry value name, then the resolved path. A missing field shows
                            // "N/A" so every row has the same number of sub items.
                            if (!String.IsNullOrEmpty(myFileVersionInfo.CompanyName))
                                lvi.SubItems.Add(myFileVersionInfo.CompanyName);
                            else
                                lvi.SubItems.Add("N/A");

                            // Empty names were filtered out above, so this column shows the
                            // registry value name for each row built here.
                            if (!String.IsNullOrEmpty(name))
                                lvi.SubItems.Add(name);
                            else
                                lvi.SubItems.Add("N/A");

                            // The path is non-empty at this point because File.Exists returned
                            // true for it.
                            if (!String.IsNullOrEmpty(value))
                                lvi.SubItems.Add(value);
                            else
                                lvi.SubItems.Add("N/A");
                        }
                        // File does not exist
                        else
                        {
                            // Without turning off the item style, the list view draws every sub
                            // item in the item's colors and the red color set on the path column
                            // below would not appear.
                            lvi.UseItemStyleForSubItems = false;
                            // For a missing file the row text is the file name without directory
                            // or extension, e.g. "C:\Old\tool.exe" gives "tool"; no image index is
                            // set, so the row has no icon.
                            lvi.Text = (Path.GetFileNameWithoutExtension(value));
                            // Company is unknown without a file, so this column is "N/A".
                            lvi.SubItems.Add("N/A");
                            // Unlike rows for existing files, this column repeats the file name
                            // rather than the registry value name; an empty path, or one ending in
                            // a separator, gives "N/A".
                            if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(value)))
                                lvi.SubItems.Add(Path.GetFileNameWithoutExtension(value));
                            else
                                lvi.SubItems.Add("N/A");

                            // The path column is built as its own sub item so that only it is
                            // colored red, marking an entry whose target could not be found.
                            ListViewItem.ListViewSubItem itemColor = new ListViewItem.ListViewSubItem();
                            if (!String.IsNullOrEmpty(value))
                                itemColor.Text = value;
                            else
                                itemColor.Text = "N/A";
                            itemColor.ForeColor = System.Drawing.Color.Red;
                            lvi.SubItems.Add(itemColor);
                        }
                        // The row is added only after all its columns are filled; an exception
                        // before this point drops the row and ends this key's block.
                        this.lvAutorun.Items.Add(lvi);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without naming the key that failed.
                Log(ex.Message);
            }
            #endregion

            #region HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run
            // Same steps as the block above against the Wow6432Node key, where 64-bit Windows
            // keeps Run entries for 32-bit programs; on systems without that node OpenSubKey
            // returns null and the block ends in its catch.
            try
            {
                RegistryKey runKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run");
                string[] names = runKey.GetValueNames();
                runKey.Close();
                foreach (string name in names) {
                    if (!String.IsNullOrEmpty(name))
                    {
                        ListViewItem lvi = new ListViewItem();
                        // Still the first group, so 32-bit Run entries are listed together with
                        // the native ones.
                        lvi.Group = lvAutorun.Groups[0];
                        // The Wow6432Node path in the item name is what tells these rows apart
                        // from native Run rows that may carry the same value names.
                        lvi.Name = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run";
                        string value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run", name, "-1").ToString();
                        // Same disabled-entry rule: a leading dash unchecks the row and is removed
                        // before parsing.
                        if (value.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                        {
                            value = value.Substring(1, value.Length - 1);
                            lvi.Checked = false;
                        }
                        else
                            lvi.Checked = true;

                        // Same three parsing rules in the same order as in the native Run block;
                        // only the first that matches is applied.
                        if (value.Contains('"'))
                        {
                            try { value = value.Split('"')[1]; }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" /"))
                        {
                            try { value = value.Split('/')[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        else if(value.Contains(" -"))
                        {
                            try { value = value.Split(new string[] { " -" }, StringSplitOptions.None)[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        
                        // Check if file exists
                        if (File.Exists(value))
                        {
                            // Existing file: icon, version details and columns are built exactly
                            // as in the native Run block.
                            Shfileinfo shinfo = new Shfileinfo();
                            Win32.SHGetFileInfo(value, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                            iAutorun.Images.Add(myIcon);
                            Win32.DestroyIcon(shinfo.hIcon);
                            // The image list is shared by all six blocks, so indexes keep counting
                            // from the earlier blocks rather than restarting per key.
                            lvi.ImageIndex = iAutorun.Images.Count - 1;

                            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(value);
                            if (String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (name);
                            else if (!String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (myFileVersionInfo.FileDescription);
                            else
                                lvi.Text = ("N/A");

                            if (!String.IsNullOrEmpty(myFileVersionInfo.CompanyName))
                                lvi.SubItems.Add(myFileVersionInfo.CompanyName);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(name))
                                lvi.SubItems.Add(name);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(value))
                                lvi.SubItems.Add(value);
                            else
                                lvi.SubItems.Add("N/A");
                        }
                        // File does not exist
                        else
                        {
                            // Missing file: row text and name column come from the file name, and
                            // the path column is red, as above.
                            lvi.UseItemStyleForSubItems = false;
                            lvi.Text = (Path.GetFileNameWithoutExtension(value));
                            lvi.SubItems.Add("N/A");
                            if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(value)))
                                lvi.SubItems.Add(Path.GetFileNameWithoutExtension(value));
                            else
                                lvi.SubItems.Add("N/A");

                            ListViewItem.ListViewSubItem itemColor = new ListViewItem.ListViewSubItem();
                            if (!String.IsNullOrEmpty(value))
                                itemColor.Text = value;
                            else
                                itemColor.Text = "N/A";
                            itemColor.ForeColor = System.Drawing.Color.Red;
                            lvi.SubItems.Add(itemColor);
                        }
                        // Added to the same list as the native entries, after them, because this
                        // block runs second.
                        this.lvAutorun.Items.Add(lvi);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and continues with the current-user Run key.
                Log(ex.Message);
            }
            #endregion

            #region HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run
            // Current-user Run key, read from the registry hive of the user running this program
            // rather than from the local machine.
            try
            {
                // Only this current-user path is read; there is no Wow6432Node variant for the
                // current-user keys in this method.
                RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
                string[] names = runKey.GetValueNames();
                runKey.Close();
                foreach (string name in names) {
                    if (!String.IsNullOrEmpty(name))
                    {
                        ListViewItem lvi = new ListViewItem();
                        // Also the first group, so rows from all three Run keys share one group
                        // and are told apart only by their item names.
                        lvi.Group = lvAutorun.Groups[0];
                        lvi.Name = "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Run";
                        // Reads through the full HKEY_CURRENT_USER path so the data comes from the
                        // same key the names were listed from.
                        string value = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Run", name, "-1").ToString();
                        // A leading dash unchecks the row, as in the machine keys.
                        if (value.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                        {
                            value = value.Substring(1, value.Length - 1);
                            lvi.Checked = false;
                        }
                        else
                            lvi.Checked = true;

                        if (value.Contains('"'))
                        {
                            // Example: "\"C:\Users\Public\app.exe\" --tray" yields
                            // "C:\Users\Public\app.exe"; the quote rule wins even though " -" is
                            // also present.
                            try { value = value.Split('"')[1]; }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" /"))
                        {
                            try { value = value.Split('/')[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" -"))
                        {
                            try { value = value.Split(new string[] { " -" }, StringSplitOptions.None)[0].TrimEnd(); }
                            catch (Exception) { }
                        }

                        // Check if file exists
                        if (File.Exists(value))
                        {
                            Shfileinfo shinfo = new Shfileinfo();
                            Win32.SHGetFileInfo(value, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                            iAutorun.Images.Add(myIcon);
                            Win32.DestroyIcon(shinfo.hIcon);
                            // Index example: if the two machine Run blocks added five icons, the
                            // first icon from this key gets index 5.
                            lvi.ImageIndex = iAutorun.Images.Count - 1;

                            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(value);
                            if (String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (name);
                            else if (!String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (myFileVersionInfo.FileDescription);
                            else
                                lvi.Text = ("N/A");

                            if (!String.IsNullOrEmpty(myFileVersionInfo.CompanyName))
                                lvi.SubItems.Add(myFileVersionInfo.CompanyName);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(name))
                                lvi.SubItems.Add(name);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(value))
                                lvi.SubItems.Add(value);
                            else
                                lvi.SubItems.Add("N/A");
                        }
                        // File does not exist
                        else
                        {
                            // Turned off so the red path column below keeps its own color.
                            lvi.UseItemStyleForSubItems = false;
                            lvi.Text = (Path.GetFileNameWithoutExtension(value));
                            lvi.SubItems.Add("N/A");
                            if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(value)))
                                lvi.SubItems.Add(Path.GetFileNameWithoutExtension(value));
                            else
                                lvi.SubItems.Add("N/A");

                            ListViewItem.ListViewSubItem itemColor = new ListViewItem.ListViewSubItem();
                            if (!String.IsNullOrEmpty(value))
                                itemColor.Text = value;
                            else
                                itemColor.Text = "N/A";
                            itemColor.ForeColor = System.Drawing.Color.Red;
                            lvi.SubItems.Add(itemColor);
                        }
                        // The row joins the first group after the machine Run rows.
                        this.lvAutorun.Items.Add(lvi);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and continues with the RunOnce keys.
                Log(ex.Message);
            }
            #endregion

            #region HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce
            // RunOnce keys follow; the steps are those of the Run blocks, with rows placed in the
            // second group.
            try
            {
                RegistryKey runKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
                string[] names = runKey.GetValueNames();
                runKey.Close();
                foreach (string name in names)
                {
                    if (!String.IsNullOrEmpty(name))
                    {
                        ListViewItem lvi = new ListViewItem();
                        // The second group holds RunOnce entries; if the list view defines fewer
                        // than two groups this line throws and the block ends in its catch.
                        lvi.Group = lvAutorun.Groups[1];
                        // The RunOnce path in the item name separates these rows from Run rows
                        // with the same value name.
                        lvi.Name = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
                        string value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce", name, "-1").ToString();
                        // The same dash rule decides the check box for RunOnce entries.
                        if (value.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                        {
                            value = value.Substring(1, value.Length - 1);
                            lvi.Checked = false;
                        }
                        else
                            lvi.Checked = true;

                        if (value.Contains('"'))
                        {
                            try { value = value.Split('"')[1]; }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" /"))
                        {
                            try { value = value.Split('/')[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" -"))
                        {
                            try { value = value.Split(new string[] { " -" }, StringSplitOptions.None)[0].TrimEnd(); }
                            catch (Exception) { }
                        }

                        // Check if file exists
                        if (File.Exists(value))
                        {
                            Shfileinfo shinfo = new Shfileinfo();
                            // Same small-icon lookup as the Run blocks, feeding the shared image
                            // list.
                            Win32.SHGetFileInfo(value, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                            iAutorun.Images.Add(myIcon);
                            Win32.DestroyIcon(shinfo.hIcon);
                            lvi.ImageIndex = iAutorun.Images.Count - 1;

                            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(value);
                            if (String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (name);
                            else if (!String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (myFileVersionInfo.FileDescription);
                            else
                                lvi.Text = ("N/A");

                            if (!String.IsNullOrEmpty(myFileVersionInfo.CompanyName))
                                lvi.SubItems.Add(myFileVersionInfo.CompanyName);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(name))
                                lvi.SubItems.Add(name);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(value))
                                lvi.SubItems.Add(value);
                            else
                                lvi.SubItems.Add("N/A");
                        }
                        // File does not exist
                        else
                        {
                            // Missing targets are marked in red here as in the Run blocks.
                            lvi.UseItemStyleForSubItems = false;
                            lvi.Text = (Path.GetFileNameWithoutExtension(value));
                            lvi.SubItems.Add("N/A");
                            if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(value)))
                                lvi.SubItems.Add(Path.GetFileNameWithoutExtension(value));
                            else
                                lvi.SubItems.Add("N/A");

                            ListViewItem.ListViewSubItem itemColor = new ListViewItem.ListViewSubItem();
                            if (!String.IsNullOrEmpty(value))
                                itemColor.Text = value;
                            else
                                itemColor.Text = "N/A";
                            itemColor.ForeColor = System.Drawing.Color.Red;
                            lvi.SubItems.Add(itemColor);
                        }
                        // Appended after all three Run blocks, inside the second group.
                        this.lvAutorun.Items.Add(lvi);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and continues with the 32-bit RunOnce key.
                Log(ex.Message);
            }
            #endregion

            #region HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce
            // 32-bit RunOnce entries under Wow6432Node; on systems without that node the block
            // ends in its catch and loads nothing.
            try
            {
                RegistryKey runKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
                string[] names = runKey.GetValueNames();
                runKey.Close();
                foreach (string name in names)
                {
                    if (!String.IsNullOrEmpty(name))
                    {
                        ListViewItem lvi = new ListViewItem();
                        // Second group, together with the native RunOnce entries.
                        lvi.Group = lvAutorun.Groups[1];
                        lvi.Name = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
                        string value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\RunOnce", name, "-1").ToString();
                        if (value.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                        {
                            value = value.Substring(1, value.Length - 1);
                            lvi.Checked = false;
                        }
                        else
                            lvi.Checked = true;

                        // Same parsing order: quotes, then " /", then " -".
                        if (value.Contains('"'))
                        {
                            try { value = value.Split('"')[1]; }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" /"))
                        {
                            try { value = value.Split('/')[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" -"))
                        {
                            try { value = value.Split(new string[] { " -" }, StringSplitOptions.None)[0].TrimEnd(); }
                            catch (Exception) { }
                        }

                        // Check if file exists
                        if (File.Exists(value))
                        {
                            Shfileinfo shinfo = new Shfileinfo();
                            Win32.SHGetFileInfo(value, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                            iAutorun.Images.Add(myIcon);
                            // Destroyed after the Add, as in every block.
                            Win32.DestroyIcon(shinfo.hIcon);
                            lvi.ImageIndex = iAutorun.Images.Count - 1;

                            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(value);
                            if (String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (name);
                            else if (!String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (myFileVersionInfo.FileDescription);
                            else
                                lvi.Text = ("N/A");

                            if (!String.IsNullOrEmpty(myFileVersionInfo.CompanyName))
                                lvi.SubItems.Add(myFileVersionInfo.CompanyName);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(name))
                                lvi.SubItems.Add(name);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(value))
                                lvi.SubItems.Add(value);
                            else
                                lvi.SubItems.Add("N/A");
                        }
                        // File does not exist
                        else
                        {
                            // Red path column for a missing file.
                            lvi.UseItemStyleForSubItems = false;
                            lvi.Text = (Path.GetFileNameWithoutExtension(value));
                            lvi.SubItems.Add("N/A");
                            if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(value)))
                                lvi.SubItems.Add(Path.GetFileNameWithoutExtension(value));
                            else
                                lvi.SubItems.Add("N/A");

                            ListViewItem.ListViewSubItem itemColor = new ListViewItem.ListViewSubItem();
                            if (!String.IsNullOrEmpty(value))
                                itemColor.Text = value;
                            else
                                itemColor.Text = "N/A";
                            itemColor.ForeColor = System.Drawing.Color.Red;
                            lvi.SubItems.Add(itemColor);
                        }
                        this.lvAutorun.Items.Add(lvi);
                    }
                }
            }
            catch(Exception ex)
            {
                // Logs the message and continues with the current-user RunOnce key.
                Log(ex.Message);
            }
            #endregion

            #region HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce
            // Current-user RunOnce key, the last of the six blocks.
            try
            {
                RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\RunOnce");
                string[] names = runKey.GetValueNames();
                runKey.Close();
                foreach (string name in names)
                {
                    if (!String.IsNullOrEmpty(name))
                    {
                        ListViewItem lvi = new ListViewItem();
                        // Second group, so all three RunOnce keys share it.
                        lvi.Group = lvAutorun.Groups[1];
                        lvi.Name = "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
                        // The value is read by full path from the same key the names came from.
                        string value = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\RunOnce", name, "-1").ToString();
                        if (value.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                        {
                            value = value.Substring(1, value.Length - 1);
                            lvi.Checked = false;
                        }
                        else
                            lvi.Checked = true;

                        if (value.Contains('"'))
                        {
                            try { value = value.Split('"')[1]; }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" /"))
                        {
                            try { value = value.Split('/')[0].TrimEnd(); }
                            catch (Exception) { }
                        }
                        else if (value.Contains(" -"))
                        {
                            try { value = value.Split(new string[] { " -" }, StringSplitOptions.None)[0].TrimEnd(); }
                            catch (Exception) { }
                        }

                        // Check if file exists
                        if (File.Exists(value))
                        {
                            Shfileinfo shinfo = new Shfileinfo();
                            // Small icon for the current-user RunOnce entry.
                            Win32.SHGetFileInfo(value, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                            iAutorun.Images.Add(myIcon);
                            Win32.DestroyIcon(shinfo.hIcon);
                            lvi.ImageIndex = iAutorun.Images.Count - 1;

                            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(value);
                            if (String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (name);
                            else if (!String.IsNullOrEmpty(myFileVersionInfo.FileDescription))
                                lvi.Text = (myFileVersionInfo.FileDescription);
                            else
                                lvi.Text = ("N/A");

                            if (!String.IsNullOrEmpty(myFileVersionInfo.CompanyName))
                                lvi.SubItems.Add(myFileVersionInfo.CompanyName);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(name))
                                lvi.SubItems.Add(name);
                            else
                                lvi.SubItems.Add("N/A");

                            if (!String.IsNullOrEmpty(value))
                                lvi.SubItems.Add(value);
                            else
                                lvi.SubItems.Add("N/A");
                        }
                        // File does not exist
                        else
                        {
                            // Red path column for a missing file.
                            lvi.UseItemStyleForSubItems = false;
                            lvi.Text = (Path.GetFileNameWithoutExtension(value));
                            lvi.SubItems.Add("N/A");
                            if (!String.IsNullOrEmpty(Path.GetFileNameWithoutExtension(value)))
                                lvi.SubItems.Add(Path.GetFileNameWithoutExtension(value));
                            else
                                lvi.SubItems.Add("N/A");

                            ListViewItem.ListViewSubItem itemColor = new ListViewItem.ListViewSubItem();
                            if (!String.IsNullOrEmpty(value))
                                itemColor.Text = value;
                            else
                                itemColor.Text = "N/A";
                            itemColor.ForeColor = System.Drawing.Color.Red;
                            lvi.SubItems.Add(itemColor);
                        }

                        // The last rows of the load; after this only the empty-list check remains.
                        this.lvAutorun.Items.Add(lvi);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message; the method still finishes and sets the loaded flag.
                Log(ex.Message);
            }
            #endregion

            // The placeholder is added only when all six keys together produced no rows, whether
            // they were empty or every block failed.
            if (lvAutorun.Items.Count == 0)
            {
                // The german flag chooses the placeholder language; the placeholder has no group,
                // image, name or sub items and is the list's only row.
                if (german)
                    this.lvAutorun.Items.Add("keine Einträge gefunden");
                else
                    this.lvAutorun.Items.Add("no items found");
            }
            // Set after the placeholder so the flag turns true only once the list is final.
            lvAutorunIsLoaded = true;
            // Logged whether or not any of the six blocks failed.
            Log("Finished loading Autorun");
        }
    }
}
