/*
 * Builds a checklist of shell context-menu handlers from four machine-wide registry keys and
 * switches a handler off or on by adding or removing a leading minus sign on the class identifier
 * in its default value. The autorun checklist handler applies the same minus-sign scheme to a
 * single value under a run key. Three integer options and the cleaner list's checkbox states are
 * kept as small text files in the executable's folder: the options as key=value lines and the
 * checkboxes as index:flag lines, both read back by position. The fix buttons, SSD checkboxes and
 * boot-menu buttons write registry values or start system tools (sfc, powercfg, fsutil, bcdedit).
 * The load flags contextLoaded, lvAutorunIsLoaded and SSDPanelLoaded stop check-change events from
 * writing back while the code is still filling the controls.
 */
using System;
using System.Collections;
using System.Timers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        #region Load/Save Contextmenu
        /// <summary>
        /// Rebuilds lvContext from four keys in a fixed order: all files (*), directories, drives
        /// and the directory background. Their items go into groups 0 to 3, so lvContext needs at
        /// least four groups. Each section has its own outer catch and a catch for each item, so a
        /// missing key or one bad entry is logged and loading goes on with the rest. contextLoaded
        /// is set back to true at the end even when sections failed.
        /// </summary>
        void LoadContextMenuManager()
        {
            // Must be false before any item is added. Adding an item whose Checked is already set
            // raises ItemChecked, and lvContext_ItemChecked would then rewrite the registry value
            // it has only just read.
            contextLoaded = false;
            lvContext.Items.Clear();
            Log("Loading Context Menu");

            // Shared by all four sections and reset to null for each item, so a path resolved for
            // one handler can't appear in the next handler's row when that handler's lookup fails.
            string DLLPath = null;

            try
            {
                // OpenSubKey returns null when the key is absent, so GetSubKeyNames then throws
                // and the outer catch skips the whole section. The subkey names are copied out and
                // the key is closed before the loop, because every later read goes through
                // Registry.GetValue with a full path.
                RegistryKey handlersKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\*\\shellex\\ContextMenuHandlers");
                string[] keys = handlersKey.GetSubKeyNames();
                handlersKey.Close();
                DLLPath = null;
                foreach (string name in keys)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Subkeys whose names begin with "{" are not listed at all, so they
                            // can't be toggled from this list.
                            if (!name.StartsWith("{", StringComparison.OrdinalIgnoreCase))
                            {
                                ListViewItem lvi = new ListViewItem();
                                DLLPath = null;

                                // The full path of the handler's subkey is kept in the item's
                                // Name. lvContext_ItemChecked uses it to read and rewrite the
                                // default value directly, without needing to know which of the
                                // four groups the item is in.
                                lvi.Name = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\*\\shellex\\ContextMenuHandlers\\" + name;
                                lvi.Group = lvContext.Groups[0];

                                // A null value name reads the subkey's default value. "-1" comes
                                // back when the key exists but has no default value. A value that
                                // starts with "-" marks a handler that this tool has switched off.
                                string GUID = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\*\\shellex\\ContextMenuHandlers\\" + name, null, "-1").ToString();

                                // Example: "-{X}" gives GUID "{X}" and an unchecked item, while
                                // "{X}" stays as it is and the item is checked. A missing default
                                // value gives "-1", which becomes GUID "1" and an unchecked item.
                                if (GUID.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                                {
                                    GUID = GUID.Substring(1, GUID.Length - 1);
                                    lvi.Checked = false;
                                }
                                else
                                {
                                    lvi.Checked = true;
                                }

                                try
                                {
                                    // Finds the handler's server file in the default value of
                                    // CLSID\<GUID>\InProcServer32 under HKEY_CLASSES_ROOT; an
                                    // empty name and null both address the default value. If that
                                    // key doesn't exist, GetValue returns null and ToString
                                    // throws. The empty catch then leaves DLLPath null, and the
                                    // row takes the red "N/A" layout further down.
                                    DLLPath = Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\" + GUID + "\\InProcServer32", "", "-1").ToString();
                                }
                                catch (Exception)
                                {
                                }

                                // A null or empty path means nothing could be looked up, so this
                                // branch is skipped and the else branch below builds the "N/A" row
                                // with a red path cell.
                                if (!string.IsNullOrEmpty(DLLPath))
                                {
                                    // Expands %NAME% tokens by walking the process environment.
                                    // For each variable whose name occurs in the path, the text
                                    // %name% is replaced with its value. Example:
                                    // "%SystemRoot%\system32\h.dll", with SystemRoot set to
                                    // C:\Windows, becomes "C:\Windows\system32\h.dll". A token
                                    // that matches no variable stays in the path, and File.Exists
                                    // then fails on it.
                                    if (DLLPath.Contains("%"))
                                    {
                                        IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                                        IDictionaryEnumerator environmentNames = environmentVariables.GetEnumerator();

                                        if (!string.IsNullOrEmpty(DLLPath))
                                        {
                                            // The enumerator is moved once per entry, so the loop
                                            // visits every variable exactly once. MoveNext has to
                                            // come before Current, because a new enumerator starts
                                            // before the first element.
                                            for (int i = 0; i < environmentVariables.Count; i++)
                                            {
                                                environmentNames.MoveNext();
                                                DictionaryEntry entry = (DictionaryEntry)environmentNames.Current;
                                                string envName = entry.Key.ToString();

                                                if (DLLPath.Contains(envName))
                                                {
                                                    string envValue = Environment.GetEnvironmentVariable(envName);
                                                    string envNameComplete = "%" + envName + "%";

                                                    if (DLLPath.Contains(envNameComplete))
                                                    {
                                                        DLLPath = DLLPath.Replace(envNameComplete, envValue);
                                                    }

                                                }
                                            }
                                        }
                                    }


                                    // The path resolved to an existing file, so its version
                                    // resource fills the description and company columns. A blank
                                    // field shows "N/A". The fourth column holds the expanded
                                    // path.
                                    if (File.Exists(DLLPath))
                                    {
                                        FileVersionInfo dllInfo = FileVersionInfo.GetVersionInfo(DLLPath);

                                        lvi.Text = name;
                                        if (!string.IsNullOrEmpty(dllInfo.FileDescription))
                                        {
                                            lvi.SubItems.Add(dllInfo.FileDescription);
                                        }
                                        else
                                        {
                                            lvi.SubItems.Add("N/A");
                                        }

                                        if (!string.IsNullOrEmpty(dllInfo.CompanyName))
                                        {
                                            lvi.SubItems.Add(dllInfo.CompanyName);
                                        }
                                        else
                                        {
                                            lvi.SubItems.Add("N/A");
                                        }

                                        if (!string.IsNullOrEmpty(DLLPath))
                                        {
                                            lvi.SubItems.Add(DLLPath);
                                        }
                                        else
                                        {
                                            lvi.SubItems.Add("N/A");
                                        }
                                    }
                                    else
                                    {
                                        // The item's own style is switched off so that the path
                                        // cell's red ForeColor is shown. With the item style in
                                        // force, every subitem takes the item's colours. Red marks
                                        // a handler whose file could not be found at the resolved
                                        // path.
                                        lvi.UseItemStyleForSubItems = false;
                                        lvi.Text = name;
                                        lvi.SubItems.Add("N/A");
                                        lvi.SubItems.Add("N/A");
                                        ListViewItem.ListViewSubItem pathItem = new ListViewItem.ListViewSubItem();

                                        if (!string.IsNullOrEmpty(DLLPath))
                                        {
                                            pathItem.Text = DLLPath;
                                        }
                                        else
                                        {
                                            pathItem.Text = "N/A";
                                        }

                                        pathItem.ForeColor = Color.Red;
                                        lvi.SubItems.Add(pathItem);
                                    }

                                }
                                else
                                {
                                    // Same red layout as above, for a handler whose InProcServer32
                                    // lookup gave no path at all. The path cell then reads "N/A".
                                    lvi.UseItemStyleForSubItems = false;
                                    lvi.Text = name;
                                    lvi.SubItems.Add("N/A");
                                    lvi.SubItems.Add("N/A");
                                    ListViewItem.ListViewSubItem pathItem = new ListViewItem.ListViewSubItem();

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        pathItem.Text = DLLPath;
                                    }
                                    else
                                    {
                                        pathItem.Text = "N/A";
                                    }

                                    pathItem.ForeColor = Color.Red;
                                    lvi.SubItems.Add(pathItem);
                                }

                                // The item is added with Checked already set. Because
                                // contextLoaded is still false, the ItemChecked event this raises
                                // writes nothing.
                                lvContext.Items.Add(lvi);
                            }
                        }

                    }
                    catch (Exception exc)
                    {
                        // A failure on one subkey is logged and the loop moves on to the next
                        // subkey, so the rest of this section still loads.
                        Log(exc.Message);
                    }


                }
            }
            catch (Exception exc)
            {
                // Reached when the handler key can't be opened or read. The whole file-type
                // section is then missing from the list, but the three sections below still run.
                Log(exc.Message);
            }

            // Directory handlers, placed in group 1. The steps are the same as for the all-files
            // section, except that the environment is read for every item and the default value is
            // read with a null name.
            try
            {
                RegistryKey handlersKey = Registry.LocalMachine.OpenSubKey("Software\\Classes\\Directory\\ShellEx\\ContextMenuHandlers");
                string[] keys = handlersKey.GetSubKeyNames();
                handlersKey.Close();

                foreach (string name in keys)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(name))
                        {

                            if (!name.StartsWith("{", StringComparison.OrdinalIgnoreCase))
                            {
                                ListViewItem lvi = new ListViewItem();
                                DLLPath = null;

                                lvi.Name = "HKEY_LOCAL_MACHINE\\Software\\Classes\\Directory\\ShellEx\\ContextMenuHandlers\\" + name;
                                // Group 1 holds the directory handlers; the order of the groups
                                // must match the order of the four sections.
                                lvi.Group = lvContext.Groups[1];

                                // Default value of the handler subkey; "-1" when the value is
                                // absent. A leading "-" means the handler is switched off, as in
                                // the first section.
                                string GUID = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Classes\\Directory\\ShellEx\\ContextMenuHandlers\\" + name, null, "-1").ToString();

                                if (GUID.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                                {
                                    GUID = GUID.Substring(1, GUID.Length - 1);
                                    lvi.Checked = false;
                                }
                                else
                                {
                                    lvi.Checked = true;
                                }

                                try
                                {
                                    // If the CLSID key is missing, GetValue returns null and
                                    // ToString throws. The empty catch keeps DLLPath null, which
                                    // leads to the red "N/A" row.
                                    DLLPath = Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\" + GUID + "\\InProcServer32", null, "-1").ToString();
                                }
                                catch (Exception)
                                {
                                }

                                // The environment is read here for every item, even when the path
                                // has no '%'. It is only walked when the path does contain one.
                                IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                                IDictionaryEnumerator environmentNames = environmentVariables.GetEnumerator();

                                // %NAME% tokens are replaced with the variable's value, exactly as
                                // in the first section.
                                if (!string.IsNullOrEmpty(DLLPath))
                                {
                                    if (DLLPath.Contains("%"))
                                    {
                                        for (int i = 0; i < environmentVariables.Count; i++)
                                        {
                                            environmentNames.MoveNext();
                                            DictionaryEntry entry = (DictionaryEntry)environmentNames.Current;
                                            string envName = entry.Key.ToString();

                                            if (DLLPath.Contains(envName))
                                            {
                                                string envValue = Environment.GetEnvironmentVariable(envName);
                                                string envNameComplete = "%" + envName + "%";

                                                if (DLLPath.Contains(envNameComplete))
                                                {
                                                    DLLPath = DLLPath.Replace(envNameComplete, envValue);
                                                }
                                            }
                                        }
                                    }
                                }

                                // File.Exists returns false for null and for paths that still
                                // contain unexpanded tokens, so both end up in the red-path
                                // branch.
                                if (File.Exists(DLLPath))
                                {

                                    FileVersionInfo dllInfo = FileVersionInfo.GetVersionInfo(DLLPath);

                                    lvi.Text = name;
                                    if (!string.IsNullOrEmpty(dllInfo.FileDescription))
                                    {
                                        lvi.SubItems.Add(dllInfo.FileDescription);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }

                                    if (!string.IsNullOrEmpty(dllInfo.CompanyName))
                                    {
                                        lvi.SubItems.Add(dllInfo.CompanyName);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        lvi.SubItems.Add(DLLPath);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }
                                }
                                else
                                {
                                    // Turning off the item style lets the red path cell keep its
                                    // own colour.
                                    lvi.UseItemStyleForSubItems = false;
                                    lvi.Text = name;
                                    lvi.SubItems.Add("N/A");
                                    lvi.SubItems.Add("N/A");
                                    ListViewItem.ListViewSubItem pathItem = new ListViewItem.ListViewSubItem();

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        pathItem.Text = DLLPath;
                                    }
                                    else
                                    {
                                        pathItem.Text = "N/A";
                                    }

                                    pathItem.ForeColor = Color.Red;
                                    lvi.SubItems.Add(pathItem);
                                }

                                // contextLoaded is still false, so the ItemChecked event raised
                                // here writes nothing.
                                lvContext.Items.Add(lvi);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Only this directory handler is lost; the loop continues with the next
                        // subkey.
                        Log(exc.Message);
                    }
                }
            }
            catch (Exception exc)
            {
                // An unreadable directory key skips the directory group but still lets the drive
                // and background sections load.
                Log(exc.Message);
            }

            // Drive handlers, placed in group 2. The lookup, expansion and row layout are the same
            // as in the directory section.
            try
            {
                RegistryKey handlersKey = Registry.LocalMachine.OpenSubKey("Software\\Classes\\Drive\\ShellEx\\ContextMenuHandlers");
                string[] keys = handlersKey.GetSubKeyNames();
                handlersKey.Close();

                foreach (string name in keys)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (!name.StartsWith("{", StringComparison.OrdinalIgnoreCase))
                            {
                                ListViewItem lvi = new ListViewItem();
                                DLLPath = null;

                                lvi.Name = "HKEY_LOCAL_MACHINE\\Software\\Classes\\Drive\\ShellEx\\ContextMenuHandlers\\" + name;
                                // Group 2 holds the drive handlers.
                                lvi.Group = lvContext.Groups[2];

                                // Default value of the handler subkey; a leading "-" gives an
                                // unchecked item with the minus sign stripped from the GUID.
                                string GUID = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Classes\\Drive\\ShellEx\\ContextMenuHandlers\\" + name, null, "-1").ToString();

                                if (GUID.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                                {
                                    GUID = GUID.Substring(1, GUID.Length - 1);
                                    lvi.Checked = false;
                                }
                                else
                                {
                                    lvi.Checked = true;
                                }

                                try
                                {
                                    // When the CLSID key is missing, the exception from ToString
                                    // is swallowed here and DLLPath stays null.
                                    DLLPath = Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\" + GUID + "\\InProcServer32", null, "-1").ToString();
                                }
                                catch (Exception)
                                {
                                }

                                IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                                IDictionaryEnumerator environmentNames = environmentVariables.GetEnumerator();

                                // %NAME% tokens in the path are expanded from the process
                                // environment before the existence check.
                                if (!string.IsNullOrEmpty(DLLPath))
                                {
                                    if (DLLPath.Contains("%"))
                                    {
                                        for (int i = 0; i < environmentVariables.Count; i++)
                                        {
                                            environmentNames.MoveNext();
                                            DictionaryEntry entry = (DictionaryEntry)environmentNames.Current;
                                            string envName = entry.Key.ToString();

                                            if (DLLPath.Contains(envName))
                                            {
                                                string envValue = Environment.GetEnvironmentVariable(envName);
                                                string envNameComplete = "%" + envName + "%";

                                                if (DLLPath.Contains(envNameComplete))
                                                {
                                                    DLLPath = DLLPath.Replace(envNameComplete, envValue);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Existing files give description and company columns; a missing
                                // or unresolved path gives the red row below.
                                if (File.Exists(DLLPath))
                                {
                                    FileVersionInfo dllInfo = FileVersionInfo.GetVersionInfo(DLLPath);

                                    lvi.Text = name;
                                    if (!string.IsNullOrEmpty(dllInfo.FileDescription))
                                    {
                                        lvi.SubItems.Add(dllInfo.FileDescription);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }

                                    if (!string.IsNullOrEmpty(dllInfo.CompanyName))
                                    {
                                        lvi.SubItems.Add(dllInfo.CompanyName);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        lvi.SubItems.Add(DLLPath);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }
                                }
                                else
                                {
                                    // Red path cell marks a drive handler whose file wasn't found.
                                    lvi.UseItemStyleForSubItems = false;
                                    lvi.Text = name;
                                    lvi.SubItems.Add("N/A");
                                    lvi.SubItems.Add("N/A");
                                    ListViewItem.ListViewSubItem pathItem = new ListViewItem.ListViewSubItem();

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        pathItem.Text = DLLPath;
                                    }
                                    else
                                    {
                                        pathItem.Text = "N/A";
                                    }

                                    pathItem.ForeColor = Color.Red;
                                    lvi.SubItems.Add(pathItem);
                                }

                                // contextLoaded is still false, so adding this checked or
                                // unchecked item writes nothing.
                                lvContext.Items.Add(lvi);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Only this drive handler is dropped; the loop goes on to the next subkey.
                        Log(exc.Message);
                    }

                }
            }
            catch (Exception exc)
            {
                // An unreadable drive key skips only the drive group.
                Log(exc.Message);
            }

            // Handlers for the directory background, placed in group 3. This section reads
            // InProcServer32 with an empty value name, like the all-files section; both forms
            // address the default value.
            try
            {
                RegistryKey handlersKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\Directory\\Background\\shellex\\ContextMenuHandlers");
                string[] keys = handlersKey.GetSubKeyNames();
                handlersKey.Close();

                foreach (string name in keys)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (!name.StartsWith("{", StringComparison.OrdinalIgnoreCase))
                            {
                                ListViewItem lvi = new ListViewItem();
                                DLLPath = null;

                                lvi.Name = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\Directory\\Background\\shellex\\ContextMenuHandlers\\" + name;
                                // Group 3 holds the directory-background handlers, the last of the
                                // four groups.
                                lvi.Group = lvContext.Groups[3];

                                // Same enable rule as the other sections: a leading "-" on the
                                // stored GUID shows the item unchecked.
                                string GUID = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\Directory\\Background\\shellex\\ContextMenuHandlers\\" + name, null, "-1").ToString();

                                if (GUID.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                                {
                                    GUID = GUID.Substring(1, GUID.Length - 1);
                                    lvi.Checked = false;
                                }
                                else
                                {
                                    lvi.Checked = true;
                                }

                                try
                                {
                                    // A missing CLSID key makes ToString throw; the empty catch
                                    // keeps DLLPath null.
                                    DLLPath = Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\" + GUID + "\\InProcServer32", "", "-1").ToString();
                                }
                                catch (Exception)
                                {
                                }

                                IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                                IDictionaryEnumerator environmentNames = environmentVariables.GetEnumerator();

                                // Expands %NAME% tokens before checking whether the file exists.
                                if (!string.IsNullOrEmpty(DLLPath))
                                {
                                    if (DLLPath.Contains("%"))
                                    {
                                        for (int i = 0; i < environmentVariables.Count; i++)
                                        {
                                            environmentNames.MoveNext();
                                            DictionaryEntry entry = (DictionaryEntry)environmentNames.Current;
                                            string envName = entry.Key.ToString();

                                            if (DLLPath.Contains(envName))
                                            {
                                                string envValue = Environment.GetEnvironmentVariable(envName);
                                                string envNameComplete = "%" + envName + "%";

                                                if (DLLPath.Contains(envNameComplete))
                                                {
                                                    DLLPath = DLLPath.Replace(envNameComplete, envValue);
                                                }
                                            }
                                        }
                                    }
                                }

                                // File.Exists is false for null paths too, so every failed lookup
                                // falls into the red row.
                                if (File.Exists(DLLPath))
                                {
                                    FileVersionInfo dllInfo = FileVersionInfo.GetVersionInfo(DLLPath);

                                    lvi.Text = name;
                                    if (!string.IsNullOrEmpty(dllInfo.FileDescription))
                                    {
                                        lvi.SubItems.Add(dllInfo.FileDescription);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }

                                    if (!string.IsNullOrEmpty(dllInfo.CompanyName))
                                    {
                                        lvi.SubItems.Add(dllInfo.CompanyName);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        lvi.SubItems.Add(DLLPath);
                                    }
                                    else
                                    {
                                        lvi.SubItems.Add("N/A");
                                    }
                                }
                                else
                                {
                                    // Item style is turned off so the red path colour shows.
                                    lvi.UseItemStyleForSubItems = false;
                                    lvi.Text = name;
                                    lvi.SubItems.Add("N/A");
                                    lvi.SubItems.Add("N/A");
                                    ListViewItem.ListViewSubItem pathItem = new ListViewItem.ListViewSubItem();

                                    if (!string.IsNullOrEmpty(DLLPath))
                                    {
                                        pathItem.Text = DLLPath;
                                    }
                                    else
                                    {
                                        pathItem.Text = "N/A";
                                    }

                                    pathItem.ForeColor = Color.Red;
                                    lvi.SubItems.Add(pathItem);
                                }

                                // The item is added while contextLoaded is still false, so the
                                // ItemChecked event it raises writes nothing.
                                lvContext.Items.Add(lvi);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Only this background handler is lost; loading continues with the next
                        // subkey.
                        Log(exc.Message);
                    }
                }
            }
            catch (Exception exc)
            {
                // An unreadable background key leaves group 3 empty.
                Log(exc.Message);
            }
            // From here on, check changes made by the user write to the registry through
            // lvContext_ItemChecked.
            contextLoaded = true;
        }

        /// <summary>
        /// Writes the user's check change to the handler's default value, using the subkey path
        /// stored in e.Item.Name. Unchecking prefixes "-", and checking drops the first character
        /// without testing what it is. It therefore relies on the item's check state matching the
        /// registry value as loaded. Example: "{X}" unchecked becomes "-{X}", and checked again
        /// becomes "{X}". If the key is gone, GetValue returns null and ToString throws, so the
        /// catch logs the error and nothing is written.
        /// </summary>
        void lvContext_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if (contextLoaded)
                {
                    if (e.Item.Checked)
                    {
                        // The value is read again rather than cached, so the edit starts from
                        // whatever is stored in the registry now.
                        String guid = Registry.GetValue(e.Item.Name, null, "-1").ToString();
                        guid = guid.Substring(1, guid.Length - 1);
                        // An empty value name writes the default value, which is the same value
                        // that was read with a null name.
                        Registry.SetValue(e.Item.Name, "", guid);
                    }
                    else
                    {
                        String guid = Registry.GetValue(e.Item.Name, null, "-1").ToString();
                        // Prefixing "-" keeps the class identifier in the value, so checking the
                        // item again can restore it.
                        Registry.SetValue(e.Item.Name, "", "-" + guid);
                    }
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
            }
        }
        #endregion

        #region Autorun
        /// <summary>
        /// Switches one value under an autostart key on or off with the same minus-sign rule as the
        /// context menu: uncheck prefixes "-", check removes the first character. e.Item.Name holds
        /// the full key path, which starts with its hive name. Only a path that starts with
        /// HKEY_CURRENT_USER uses the current-user hive; any other path is opened under the
        /// local-machine hive. A missing key makes OpenSubKey return null, and the call on it
        /// throws into the catch.
        /// </summary>
        void lvAutorun_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if (lvAutorunIsLoaded)
                {
                    // the item keeps its key; its value is found by the name (SubItems[2]) shown, or else by the path (SubItems[3]) shown
                    RegistryKey root = e.Item.Name.StartsWith("HKEY_CURRENT_USER", StringComparison.OrdinalIgnoreCase) ? Registry.CurrentUser : Registry.LocalMachine;
                    // The hive name is cut off at the first backslash. Example:
                    // "HKEY_CURRENT_USER\Software\A\Run" opens "Software\A\Run" under CurrentUser.
                    RegistryKey runKey = root.OpenSubKey(e.Item.Name.Substring(e.Item.Name.IndexOf('\\') + 1));
                    string[] names = runKey.GetValueNames();
                    runKey.Close();
                    // Decided once, before the loop. When the name column exactly matches a value
                    // name, only that value can match. Otherwise the first value whose data
                    // contains the path column matches, and an empty path column matches the first
                    // value.
                    bool named = Array.IndexOf(names, e.Item.SubItems[2].Text) >= 0;
                    foreach (string name in names)
                    {
                        String value = Registry.GetValue(e.Item.Name, name, "-1").ToString();
                        // Example: name column "Tool" with values "Tool" and "Other" toggles
                        // "Tool". With a name column that matches no value, and a path column
                        // "C:\t.exe", the first value whose data contains that path is toggled.
                        if (named ? name == e.Item.SubItems[2].Text : value.Contains(e.Item.SubItems[3].Text))
                        {
                            if (e.Item.Checked)
                            {
                                // Drops the first character on the assumption that it is the "-"
                                // written when the item was unchecked.
                                value = value.Substring(1, value.Length - 1);
                                Registry.SetValue(e.Item.Name, name, value);
                            }
                            else
                            {
                                Registry.SetValue(e.Item.Name, name, "-" + value);
                            }
                            // Stops after the first match, so at most one value changes even when
                            // several values contain the same path.
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
            }
        }
        #endregion

        #region SaveLoadSettings
        /// <summary>
        /// Writes the three options as key=value lines in a fixed order. LoadSettings reads them
        /// back by line position, so any change to this order or count must be made in both
        /// methods. The file sits next to the executable, and a failed write, such as in a folder
        /// the process can't write to, is only logged.
        /// </summary>
        void SaveSettings()
        {
            try
            {
                string[] content = new string[3];

                content[0] = "AutoUpdateCheck=" + AutoUpdateCheck;
                content[1] = "RestorePointCreation=" + RestorePointCreation;
                content[2] = "UseColorHighlighting=" + UseColorHighlighting;


                System.IO.File.WriteAllLines(Application.StartupPath + "\\TweakMe!.settings", content);
            }
            catch (Exception exc)
            {
                Log("Saving Config Error: " + exc.Message);
            }
        }

        /// <summary>
        /// Restores the three integer options from the settings file. A missing file sets the
        /// defaults quietly. A file with fewer than three lines, or a value that isn't an integer,
        /// shows a message and resets all three options to their defaults, including any that were
        /// already read.
        /// </summary>
        void LoadSettings()
        {
            if (File.Exists(Application.StartupPath + "\\" + "TweakMe!.settings"))
            {
                try
                {
                    string[] content = System.IO.File.ReadAllLines(Application.StartupPath + "\\" + "TweakMe!.settings");

                    // Each line is matched by position. The key text is removed wherever it occurs
                    // and the rest is trimmed. Example: "AutoUpdateCheck= 1" becomes "1" and then
                    // 1. A line holding a different key keeps that key's text, so the parse fails
                    // and all defaults are used.
                    AutoUpdateCheck = int.Parse(content[0].Replace("AutoUpdateCheck=", null).Trim(), CultureInfo.InvariantCulture);
                    RestorePointCreation = int.Parse(content[1].Replace("RestorePointCreation=", null).Trim(), CultureInfo.InvariantCulture);
                    UseColorHighlighting = int.Parse(content[2].Replace("UseColorHighlighting=", null).Trim(), CultureInfo.InvariantCulture);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + Environment.NewLine + "Loaded default settings");
                    Log("Loading Config Error: " + exc.Message);
                    AutoUpdateCheck = defaultAutoUpdateCheck;
                    RestorePointCreation = defaultRestorePointCreation;
                    UseColorHighlighting = defaultUseColorHighlighting;
                }
            }
            else
            {
                AutoUpdateCheck = defaultAutoUpdateCheck;
                RestorePointCreation = defaultRestorePointCreation;
                UseColorHighlighting = defaultUseColorHighlighting;
            }
        }

        /// <summary>
        /// Saves one "index:flag" line for each lCleaner item, in list order. Example: three items
        /// with only the second unchecked gives "0:1", "1:0", "2:1". The index is the item's
        /// position, so reordering or inserting items changes which item a saved line applies to.
        /// </summary>
        void SaveCleanerSettings()
        {
            try
            {
                string[] content = new string[lCleaner.Items.Count];
                for (int i = 0; i < lCleaner.Items.Count; i++)
                {
                    if (lCleaner.Items[i].Checked)
                    {
                        content[i] = i.ToString(CultureInfo.InvariantCulture) + ":1";
                    }
                    else
                    {
                        content[i] = i.ToString(CultureInfo.InvariantCulture) + ":0";
                    }
                }
                File.WriteAllLines(Application.StartupPath + "\\TweakMe!-Cleaner.settings", content);
            }
            catch (Exception exc)
            {
                Log("Saving Cleaner-Config Error: " + exc.Message);
            }
        }

        /// <summary>
        /// Applies the saved checkbox states to lCleaner by index. A flag of 0 unchecks the item
        /// and any other integer checks it. A line with an index beyond the list, with no ':' or
        /// with a non-integer part throws: the lines before it stay applied, the rest are skipped,
        /// and the error is logged. Without a file, the current checks are left as they are.
        /// </summary>
        void LoadCleanerSettings()
        {
            if (File.Exists(Application.StartupPath + "\\TweakMe!-Cleaner.settings"))
            {
                try
                {
                    string[] content = File.ReadAllLines(Application.StartupPath + "\\TweakMe!-Cleaner.settings");

                    for (int i = 0; i < content.Length; i++)
                    {
                        // Splitting on ':' gives the index first and the flag second. The index is
                        // used directly as the position in lCleaner.Items.
                        int id = int.Parse(content[i].Split(":".ToCharArray())[0], CultureInfo.InvariantCulture);
                        int check = int.Parse(content[i].Split(":".ToCharArray())[1], CultureInfo.InvariantCulture);
                        if (check == 0)
                        {
                            lCleaner.Items[id].Checked = false;
                        }
                        else
                        {
                            lCleaner.Items[id].Checked = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Log("Loading Cleaner-Config Error: " + exc.Message);
                }
            }
        }
        #endregion

        #region UI

        /// <summary>
        /// On mouse-up the large startup button gets its hover-active image, with a German or an
        /// English version depending on the german flag.
        /// </summary>
        void pBigButtonStartup_MouseUp(object sender, MouseEventArgs e)
        {
            if (german)
            {
                pBigButtonStartup.BackgroundImage = global::WindowsDynamicRegistryTweaker.Properties.Resources.big_btn_autostart_hover_active;
            }
            else
            {
                pBigButtonStartup.BackgroundImage = global::WindowsDynamicRegistryTweaker.Properties.Resources.big_btn_startup_hover_active;
            }
        }
        #endregion

        #region Button clicks
        void btnDiscard_Click(object sender, EventArgs e)
        {
            LoadTweakerUI(true);
        }
        #endregion

        void linkLabel14_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://www.developer.example");
        }

        void linkLabel13_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://designer.example");
        }

        #region Fix & Optimize
        /// <summary>
        /// Starts sfc /SCANNOW. Start returns without waiting, so the completion message in the
        /// finally block appears as soon as sfc has been launched. That message also appears after
        /// an error has already been shown.
        /// </summary>
        void b_Fix_ScanSysFiles_Click(object sender, EventArgs e)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "sfc.exe";
                process.StartInfo.Arguments = "/SCANNOW";
                process.Start();

            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Brings the fixes panel to the front and clears all four on-top flags, since none of
        /// those panels is in front any longer. It then calls ResetButtonImagesAfterBringToFront.
        /// The SSD menu item below follows the same pattern.
        /// </summary>
        void fixesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pFixes.BringToFront();
            tweaksOnTop = false;
            cleanerOnTop = false;
            autostartOnTop = false;
            contextOnTop = false;
            ResetButtonImagesAfterBringToFront();
        }

        /// <summary>
        /// Writes "Y" as a string to the same value that c_SSD_BootDefrag sets to "N" when checked,
        /// so this button has the same effect as unchecking that box.
        /// </summary>
        void b_Fix_BootDefrag_Click(object sender, EventArgs e)
        {
            try
            {
                Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Dfrg\\BootOptimizeFunction", "Enable", "Y", RegistryValueKind.String);
            }
            catch(Exception exc){
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
            if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// SetValue with the DWord kind converts the numeric strings to integers. EnablePrefetcher
        /// 3 and SysMain Start 2 are the values c_SSD_Prefetch writes when unchecked. That checkbox
        /// also writes EnableSuperfetch, which the next button sets.
        /// </summary>
        void b_Fix_Prefetch_Click(object sender, EventArgs e)
        {
            try
            {
                Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management\\PrefetchParameters", "EnablePrefetcher", "3", RegistryValueKind.DWord);
                Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\SysMain", "Start", "2", RegistryValueKind.DWord);
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Writes EnableSuperfetch 3 and SysMain Start 2. Together with the prefetch button, this
        /// restores all three values that c_SSD_Prefetch writes in its unchecked state.
        /// </summary>
        void b_Fix_Superfetch_Click(object sender, EventArgs e)
        {
            try
            {
                Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management\\PrefetchParameters", "EnableSuperfetch", "3", RegistryValueKind.DWord);
                Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\SysMain", "Start", "2", RegistryValueKind.DWord);
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Starts powercfg with "-h on" without waiting, so the completion message doesn't confirm
        /// that the change took effect.
        /// </summary>
        void b_Fix_HibernationOn_Click(object sender, EventArgs e)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "powercfg.exe";
                process.StartInfo.Arguments = "-h on";
                process.Start();

            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Same as the button above with "-h off"; powercfg is launched and not awaited.
        /// </summary>
        void b_Fix_HibernationOff_Click(object sender, EventArgs e)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "powercfg.exe";
                process.StartInfo.Arguments = "-h off";
                process.Start();

            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Sets NoCDBurning to 0 in the current user's Explorer policies. The service Start value
        /// is written only when isXP is set. Both writes share one try, so if the first one throws,
        /// the second is skipped.
        /// </summary>
        void b_Fix_Burning_Click(object sender, EventArgs e)
        {
            try
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoCDBurning", "0", RegistryValueKind.DWord);

                //required in xp
                if (isXP)
                {
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\ImapiService", "Start", "3", RegistryValueKind.DWord);
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Writes 145 to NoDriveTypeAutoRun in the current user's Explorer policies. The service
        /// Start value is written only when isXP is set.
        /// </summary>
        void b_Fix_Autoplay_Click(object sender, EventArgs e)
        {
            try
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\Explorer", "NoDriveTypeAutoRun", "145", RegistryValueKind.DWord);

                //required in xp
                if (isXP)
                {
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\ShellHWDetection", "Start", "2", RegistryValueKind.DWord);
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Writes only when isWindows7 is set. On other systems nothing changes, yet the completion
        /// message is still shown.
        /// </summary>
        void b_Fix_AHCI_Click(object sender, EventArgs e)
        {
            try
            {
                if (isWindows7)
                {
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\msahci", "Start", "0", RegistryValueKind.DWord);
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        /// <summary>
        /// Sets DisableTaskMgr to 0 for the current user, the .default profile under HKEY_USERS and
        /// the local machine, in that order. The writes share one try, so the first write that
        /// throws skips those after it, and the ones before it stay in place.
        /// </summary>
        void b_Fix_Taskman_Click(object sender, EventArgs e)
        {
            try
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "DisableTaskMgr", "0", RegistryValueKind.DWord);
                Registry.SetValue("HKEY_USERS\\.default\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "DisableTaskMgr", "0", RegistryValueKind.DWord);
                Registry.SetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\System", "DisableTaskMgr", "0", RegistryValueKind.DWord);
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }

        #endregion

        /// <summary>
        /// Brings the SSD panel forward and clears the same four on-top flags as the fixes menu
        /// item.
        /// </summary>
        void sSDOptimizationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pSSD.BringToFront();
            tweaksOnTop = false;
            cleanerOnTop = false;
            autostartOnTop = false;
            contextOnTop = false;
            ResetButtonImagesAfterBringToFront();
        }

        /// <summary>
        /// Runs fsutil to set DisableDeleteNotify, 0 when checked and 1 when unchecked, and reads
        /// its output to confirm. Output redirection needs UseShellExecute false, and ReadToEnd
        /// blocks until fsutil closes its output. The text after the first "=" is checked for "0"
        /// first, then for "1". Example: "DisableDeleteNotify = 0" keeps the box checked. Output
        /// with no "=" disables the box. Setting Checked to a different value raises this event
        /// again, which reruns fsutil with the new state.
        /// </summary>
        void c_SSD_Trim_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (SSDPanelLoaded)
                {
                    Process process = new Process();
                    process.StartInfo.FileName = "fsutil";
                    if (c_SSD_Trim.Checked)
                    {
                        process.StartInfo.Arguments = "behavior Set DisableDeleteNotify 0";
                    }
                    else
                    {
                        process.StartInfo.Arguments = "behavior Set DisableDeleteNotify 1";
                    }
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.Start();

                    var content = process.StandardOutput.ReadToEnd();

                    if (content.Contains("="))
                    {
                        if (content.Split("=".ToCharArray())[1].Contains("0"))
                        {
                            c_SSD_Trim.Checked = true;
                        }
                        else if (content.Split("=".ToCharArray())[1].Contains("1"))
                        {
                            c_SSD_Trim.Checked = false;
                        }
                    }
                    else
                    {
                        c_SSD_Trim.Enabled = false;
                    }
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Writes only once SSDPanelLoaded is true, so setting the box while the panel fills leaves
        /// the registry alone.
        /// </summary>
        void c_SSD_Defrag_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (SSDPanelLoaded)
                {
                    // the disk defragmenter service: 4 disabled, 3 manual (as installed)
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\defragsvc", "Start", c_SSD_Defrag.Checked ? "4" : "3", RegistryValueKind.DWord);
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
            }
        }

        /// <summary>
        /// Inverted mapping: checked writes "N" and unchecked writes "Y", as a string value. The
        /// boot defrag fix button writes the same "Y".
        /// </summary>
        void c_SSD_BootDefrag_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (SSDPanelLoaded)
                {
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Dfrg\\BootOptimizeFunction", "Enable", c_SSD_BootDefrag.Checked ? "N" : "Y", RegistryValueKind.String);
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
            }
        }

        /// <summary>
        /// One box drives three values. Checked writes 0 to EnablePrefetcher and EnableSuperfetch
        /// and 4 to SysMain Start. Unchecked writes 3, 3 and 2, which are the values the prefetch
        /// and superfetch fix buttons write. The writes run in this order in one try, so a failure
        /// partway leaves the earlier values changed.
        /// </summary>
        void c_SSD_Prefetch_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (SSDPanelLoaded)
                {
                    string prefetch = c_SSD_Prefetch.Checked ? "0" : "3";
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management\\PrefetchParameters", "EnablePrefetcher", prefetch, RegistryValueKind.DWord);
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management\\PrefetchParameters", "EnableSuperfetch", prefetch, RegistryValueKind.DWord);
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\SysMain", "Start", c_SSD_Prefetch.Checked ? "4" : "2", RegistryValueKind.DWord);
                }
            }
            catch (Exception exc)
            {
                Log(exc.Message);
            }
        }

        #region Legacy Bootloader (Windows 8)
        void b_FixesEnableLBL_Click(object sender, EventArgs e)
        {
            // Passes "legacy" as the bootmenupolicy for the default boot entry.
            SetBootMenuPolicy("legacy");
        }

        void b_FixesDisableLBL_Click(object sender, EventArgs e)
        {
            // Passes "standard", which sets the boot menu policy back from legacy.
            SetBootMenuPolicy("standard");
        }

        /// <summary>
        /// Runs bcdedit hidden to set bootmenupolicy on the {default} entry, and waits for it to
        /// exit before logging. The log line and the completion message follow the wait whatever
        /// bcdedit's exit code is. A failure to start bcdedit is shown and logged, and then the
        /// completion message appears too.
        /// </summary>
        void SetBootMenuPolicy(string policy)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "bcdedit.exe";
                process.StartInfo.Arguments = "/set {default} bootmenupolicy " + policy;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                process.WaitForExit();
                Log("Bootmenupolicy: " + policy);
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageBox.Show(exc.Message);
            }

            finally
            {
                if (!german)
                {
                    MessageBox.Show("Done!");
                }
                else
                {
                    MessageBox.Show("Fertig!");
                }
            }
        }
        #endregion

    }
}
