/*
 * Event handlers for the main window of the tweaker. The apply button walks the two-level tweak
 * tree and compares each tweak's checkbox with tweaksStatusOnLoad. It calls EnableRegTweak only
 * for tweaks whose state differs, and then rebuilds the tree with LoadTweakerUI. Profiles are
 * plain "id:state" entries: they are exported from the tree to a file, and they are read back from
 * a file or a built-in string into LoadTreeView. The cleaner buttons set the shared analyze flag
 * and start Cleaner on the single thread held in thr, and the settings checkboxes write their
 * values through SaveSettings. The four tweaksOnTop, cleanerOnTop, autostartOnTop and contextOnTop
 * flags are shared between the panel click handlers and the mouse-leave handlers, and the german
 * flag picks both the message language and the localized button images.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WindowsDynamicRegistryTweaker.Properties;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// trigger changing of registry tweaks
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Any exception, such as a FormatException from a node Name that is not an integer,
            // ends the loop and is only logged. Tweaks already handled before the failing node
            // stay applied, and LoadTweakerUI is then skipped.
            try
            {
                // Set when a changed tweak has ID 124 or 125. After the loop it decides whether to
                // offer the service restart.
                bool restartAero = false;

                // Top-level nodes are categories and only their direct children are tweaks. Each
                // child's Name must parse as an integer index into tweaksStatusOnLoad.
                for (int i = 0; i < tvTweaks.Nodes.Count; i++)
                {
                    for (int Child = 0; Child < tvTweaks.Nodes[i].Nodes.Count; Child++)
                    {
                        TreeNode tweak = tvTweaks.Nodes[i].Nodes[Child];

                        // A tweak is passed to EnableRegTweak only when its checkbox no longer
                        // matches the status recorded at load time. An unchanged tweak causes no
                        // registry write.
                        if (tweak.Checked == false)
                        {
                            // Unchecked node with a load-time status other than 0: EnableRegTweak
                            // gets this ID and true as its second argument.
                            if (tweaksStatusOnLoad[int.Parse(tweak.Name, CultureInfo.InvariantCulture)] != 0)
                            {
                                // The two branches make the same EnableRegTweak call. They differ
                                // only in that IDs 124 and 125 also set restartAero.
                                if (int.Parse(tweak.Name, CultureInfo.InvariantCulture) == 124 || int.Parse(tweak.Name, CultureInfo.InvariantCulture) == 125)
                                {
                                    restartAero = true;
                                    EnableRegTweak(int.Parse(tweak.Name, CultureInfo.InvariantCulture), true);
                                }
                                else
                                {
                                    EnableRegTweak(int.Parse(tweak.Name, CultureInfo.InvariantCulture), true);
                                }
                            }
                        }
                        else if (tweak.Checked == true)
                        {
                            // Checked node with a load-time status other than 1: EnableRegTweak
                            // gets this ID and false as its second argument. For example, a node
                            // named "124" that is checked while tweaksStatusOnLoad[124] is 0 sets
                            // restartAero and calls EnableRegTweak(124, false).
                            if (tweaksStatusOnLoad[int.Parse(tweak.Name, CultureInfo.InvariantCulture)] != 1)
                            {
                                if (int.Parse(tweak.Name, CultureInfo.InvariantCulture) == 124 || int.Parse(tweak.Name, CultureInfo.InvariantCulture) == 125)
                                {
                                    restartAero = true;
                                    EnableRegTweak(int.Parse(tweak.Name, CultureInfo.InvariantCulture), false);
                                }
                                else
                                {
                                    EnableRegTweak(int.Parse(tweak.Name, CultureInfo.InvariantCulture), false);
                                }
                            }
                        }
                    }
                }

                // The German and English branches run the same restart sequence and differ only in
                // the prompt text.
                if (german == true)
                {
                    if (restartAero == true)
                    {
                        DialogResult DR = MessageBox.Show("Sie haben Aero aktiviert/deaktiviert, wollen sie den Service neustarten um die Aero Einstellungen ohne einen Neustart des Systems zu übernehmen?", "Aero Service neustarten?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (DR == DialogResult.Yes)
                        {
                            // One Process object is reused for both commands. WaitForExit after
                            // "net stop uxsms" makes "net start uxsms" begin only once the stop
                            // command has returned.
                            Process process = new Process();
                            process.StartInfo.FileName = "net";
                            process.StartInfo.Arguments = "stop uxsms";
                            process.StartInfo.UseShellExecute = true;
                            process.Start();
                            process.WaitForExit();

                            process.StartInfo.FileName = "net";
                            process.StartInfo.Arguments = "start uxsms";
                            process.StartInfo.UseShellExecute = true;
                            process.Start();
                            process.WaitForExit();
                            process.Dispose();
                        }
                    }
                }
                else
                {
                    if (restartAero == true)
                    {
                        DialogResult DR = MessageBox.Show("You enabled/disabled Aero, do you want to restart the service now to apply the new Aero settings without rebooting your machine?", "Restart Aero service?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        if (DR == DialogResult.Yes)
                        {
                            // Same sequence as the German branch: stop the uxsms service, wait,
                            // then start it again.
                            Process process = new Process();
                            process.StartInfo.FileName = "net";
                            process.StartInfo.Arguments = "stop uxsms";
                            process.StartInfo.UseShellExecute = true;
                            process.Start();
                            process.WaitForExit();

                            process.StartInfo.FileName = "net";
                            process.StartInfo.Arguments = "start uxsms";
                            process.StartInfo.UseShellExecute = true;
                            process.Start();
                            process.WaitForExit();
                            process.Dispose();
                        }
                    }
                }
                // Rebuilds the tweak tree so that the checkboxes and the load-time statuses
                // reflect the registry after the changes.
                LoadTweakerUI(true);
            }
            catch (Exception ex)
            {
                Log("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// trigger cancel, close application click
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // Ends the message loop without applying any pending tweak changes.
            Application.Exit();
        }

        /// <summary>
        /// trigger link to our page, tweak me
        /// </summary>
        private void toolStripStatusLabel3_Click(object sender, EventArgs e)
        {
            Process.Start("http://vendor.example/tweak-me/");
        }

        /// <summary>
        /// trigger link to our page, donations
        /// </summary>
        private void toolStripStatusLabel4_Click(object sender, EventArgs e)
        {
            Process.Start("http://vendor.example/donations/");
        }

        /// <summary>
        /// checkbox change, use colours to highly the tweaks
        /// </summary>
        private void cbUseColours_CheckedChanged(object sender, EventArgs e)
        {
            // Runs only when the checkbox disagrees with showRecommendationsInColour. Reverting
            // the checkbox in a No branch fires this handler again, but then the two values match
            // and nothing happens. Example: showRecommendationsInColour is false, the user ticks
            // the box and answers No. Checked is set back to false, the nested call finds false ==
            // false and returns, and the outer call still reaches SaveSettings.
            if (cbUseColours.Checked != showRecommendationsInColour)
            {
                // Enabling colours prompts only when UseColorHighlighting is not already 1. If it
                // already is, neither branch runs and only SaveSettings is called.
                if (cbUseColours.Checked == true && UseColorHighlighting != 1)
                {
                    if (german == true)
                    {
                        DialogResult DR = MessageBox.Show("Alle bisherigen Änderungen werden verworfen, wenn die Liste farbig neu geladen wird, sind Sie sicher?",
                                                          "Änderungen verwerfen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        switch (DR)
                        {
                            // Yes updates the in-memory flag and the stored setting together, then
                            // reloads the tree. This reload drops any unsaved checkbox changes, as
                            // the prompt warns.
                            case DialogResult.Yes:
                                Log("Setting: UseColorHighlighting changed to 1");
                                showRecommendationsInColour = true;
                                UseColorHighlighting = 1;
                                LoadTweakerUI(true);
                                break;

                            case DialogResult.No:
                                // No undoes the user's tick so that the checkbox again matches
                                // showRecommendationsInColour.
                                cbUseColours.Checked = false;
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        DialogResult DR = MessageBox.Show("Once the list reloads using colours, all changes you have commited so far will be lost. Are you sure?",
                                                          "Dismiss changes?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        switch (DR)
                        {
                            case DialogResult.Yes:
                                Log("Setting: UseColorHighlighting changed to 1");
                                showRecommendationsInColour = true;
                                UseColorHighlighting = 1;
                                LoadTweakerUI(true);
                                break;

                            case DialogResult.No:
                                cbUseColours.Checked = false;
                                break;

                            default:
                                break;
                        }
                    }
                }
                else if (cbUseColours.Checked == false && UseColorHighlighting != 0)
                {
                    if (german == true)
                    {
                        DialogResult DR = MessageBox.Show("Alle bisherigen Änderungen werden verworfen, wenn die Liste ohne Farben neu geladen wird, sind Sie sicher?",
                                                          "Änderungen verwerfen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        switch (DR)
                        {
                            case DialogResult.Yes:
                                Log("Setting: UseColorHighlighting changed to 0");
                                showRecommendationsInColour = false;
                                UseColorHighlighting = 0;
                                LoadTweakerUI(true);
                                break;

                            case DialogResult.No:
                                cbUseColours.Checked = true;
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        DialogResult DR = MessageBox.Show("Once the list reloads without colours, all changes you have commited so far will be lost. Are you sure?",
                                                          "Dismiss changes?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        switch (DR)
                        {
                            case DialogResult.Yes:
                                Log("Setting: UseColorHighlighting changed to 0");
                                showRecommendationsInColour = false;
                                UseColorHighlighting = 0;
                                LoadTweakerUI(true);
                                break;

                            case DialogResult.No:
                                cbUseColours.Checked = true;
                                break;

                            default:
                                break;
                        }
                    }
                }
                // Saves settings whenever the checkbox and showRecommendationsInColour differed at
                // entry, even when the user answered No.
                SaveSettings();
            }
        }

        /// <summary>
        /// trigger link to our fb page
        /// </summary>
        private void toolStripStatusLabel5_Click(object sender, EventArgs e)
        {
            Process.Start("http://facebook.com/SampleVendorPage");
        }

        /// <summary>
        /// trigger the cleaning process - but with limited access
        /// </summary>
        private void btnAnalyze_Click(object sender, EventArgs e)
        {
            try
            {
                // The cleaner settings are saved before the thread starts.
                SaveCleanerSettings();
                lCleanedSpace.Text = "";
                // analyze is a field shared with Cleaner. This handler sets it to true, and
                // btnClean_Click sets it to false. It is assigned before the running check, so it
                // is written even when a cleaner thread is still alive.
                analyze = true;
                // thr holds the only cleaner thread. A new thread is created only when none exists
                // yet or the previous one has finished, so two Cleaner runs never overlap from
                // these buttons.
                if (thr != null)
                {
                    if (thr.IsAlive == false)
                    {
                        thr = new Thread(Cleaner);
                        thr.Start();
                    }
                    else
                    {
                        Log("Cleaner thread already running");
                    }
                }
                else
                {
                    thr = new Thread(Cleaner);
                    thr.Start();
                }
            }
            catch (Exception er)
            {
                Log(er.Message);
            }
        }

        /// <summary>
        /// trigger the real cleaning process
        /// </summary>
        private void btnClean_Click(object sender, EventArgs e)
        {
            try
            {
                // Same start logic as btnAnalyze_Click, except that analyze is false and
                // lCleanedSpace is not cleared.
                SaveCleanerSettings();
                analyze = false;
                if (thr != null)
                {
                    if (thr.IsAlive == false)
                    {
                        thr = new Thread(Cleaner);
                        thr.Start();
                    }
                    else
                    {
                        Log("Cleaner thread already running");
                    }
                }
                else
                {
                    thr = new Thread(Cleaner);
                    thr.Start();
                }
            }
            catch (Exception er)
            {
                Log(er.Message);
            }
        }

        /// <summary>
        /// select/deselect all target paths for deletion
        /// </summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            // Acts as a toggle. If any item is unchecked, every item is checked; if all are
            // already checked, every item is unchecked. For an empty list allSelected stays true
            // and the clear loop does nothing.
            bool allSelected = true;

            for (int i = 0; i < lCleaner.Items.Count; i++)
            {
                if (lCleaner.Items[i].Checked == false)
                {
                    allSelected = false;
                    break;
                }
            }

            if (allSelected == false)
            {
                for (int i = 0; i < lCleaner.Items.Count; i++)
                {
                    lCleaner.Items[i].Checked = true;
                }
            }
            else
            {
                for (int i = 0; i < lCleaner.Items.Count; i++)
                {
                    lCleaner.Items[i].Checked = false;
                }
            }
        }

        /// <summary>
        /// close button click
        /// </summary>
        private void btnExit2_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// checkbox changed, automatically check if there are updates avaiblable if the program starts
        /// </summary>
        private void cAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            // When the box is checked, the setting is only logged if it actually changed. When
            // unchecked, it is set to 0 and logged every time. SaveSettings runs in both cases.
            if (cAutoUpdate.Checked == true)
            {
                if (AutoUpdateCheck != 1)
                {
                    AutoUpdateCheck = 1;
                    Log("Setting: AutoUpdateCheck changed to 1");
                }
            }
            else
            {
                AutoUpdateCheck = 0;
                Log("Setting: AutoUpdateCheck changed to 0");
            }
            SaveSettings();
        }

        /// <summary>
        /// checkbox changed, shall an restore point be created before saving
        /// </summary>
        private void cRestorePoint_CheckedChanged(object sender, EventArgs e)
        {
            // Same pattern as cAutoUpdate_CheckedChanged, applied to RestorePointCreation.
            if (cRestorePoint.Checked == true)
            {
                if (RestorePointCreation != 1)
                {
                    RestorePointCreation = 1;
                    Log("Setting: RestorePointCreation changed to 1");
                }
            }
            else
            {
                RestorePointCreation = 0;
                Log("Setting: RestorePointCreation changed to 0");
            }
            SaveSettings();
        }

        /// <summary>
        /// trigger saving a profile
        /// </summary>
        private void btnSaveProfile_Click(object sender, EventArgs e)
        {
            // Built up as one line per tweak in the form "id:state", where state is 1 for checked
            // and 0 for unchecked. btnLoadProfile_Click reads this same format back with
            // ReadAllLines.
            string output = "";
            try
            {
                for (int i = 0; i < tvTweaks.Nodes.Count; i++)
                {
                    for (int z = 0; z < tvTweaks.Nodes[i].Nodes.Count; z++)
                    {
                        TreeNode tweak = tvTweaks.Nodes[i].Nodes[z];

                        if (tweak.Checked == false)
                        {
                            // Parsing and reformatting writes the ID in invariant form, so a node
                            // named "043" is exported as "43:0". A non-numeric Name throws before
                            // the dialog opens, so no file is written.
                            output = output + int.Parse(tweak.Name, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ":0" + Environment.NewLine;
                        }
                        else
                        {
                            output = output + int.Parse(tweak.Name, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ":1" + Environment.NewLine;
                        }
                    }
                }

                SaveFileDialog save = new SaveFileDialog();
                save.Filter = "Tweak Me! Profile File (*.TweakMe)|*.TweakMe";
                // The dialog result is not read. A cancelled dialog leaves FileName empty, which
                // the check below treats as a failed export.
                save.ShowDialog();

                if (string.IsNullOrEmpty(save.FileName) == false)
                {
                    // WriteAllText replaces the whole content of an existing file at that path.
                    File.WriteAllText(save.FileName, output);

                    Log("Profile: Exported to " + save.FileName);

                    if (german == true)
                    {
                        MessageBox.Show("Das Profil wurde erfolgreich gespeichert!", "Exportiert...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("The profile has been successfully exported!", "Exported...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    Log("Profile: NOT Exported due to wrong filename");

                    if (german == true)
                    {
                        MessageBox.Show("Das Profil wurde nicht gespeichert", "Fehler...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        MessageBox.Show("The profile could not be exported!", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// trigger loading a profile
        /// </summary>
        private void btnLoadProfile_Click(object sender, EventArgs e)
        {
            // The dialog result is ignored here too. A cancelled dialog leaves FileName empty, and
            // File.Exists then returns false.
            OpenFileDialog load = new OpenFileDialog();
            load.Filter = "Tweak Me! Profile File (*.TweakMe)|*.TweakMe";
            load.ShowDialog();

            // Replaced by the file's lines when the file exists. In the else branch it is never
            // used.
            string[] profileData = new string[1];

            if (File.Exists(load.FileName) == true)
            {
                profileData = File.ReadAllLines(load.FileName);
                Log("Profile: Imported from " + load.FileName);
                bool errorLoadingProfile = false;
                // Passes the file's lines, one "id:state" entry each, to LoadTreeView for the
                // current OSid. The success message below is shown without reading
                // errorLoadingProfile.
                LoadTreeView(OSid, true, profileData, ref errorLoadingProfile);

                if (german == true)
                {
                    MessageBox.Show("Das Profil wurde erfolgreich geladen!", "Geladen...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("The profile has been successfully imported!", "Imported...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                Log("Profile: NOT imported, missing profile file");

                if (german == true)
                {
                    MessageBox.Show("Das Profil wurde nicht geladen!", "Fehler...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    MessageBox.Show("The profile could not be imported!", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// export the log file into a single text document
        /// </summary>
        private void cMenuLogStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The context menu is closed first so it does not stay open behind the modal save
            // dialog.
            cMenuLogStrip.Close();
            SaveFileDialog saveLog = new SaveFileDialog();
            saveLog.Filter = "Log File (*.log)|*.log";
            saveLog.ShowDialog();

            if (String.IsNullOrEmpty(saveLog.FileName) == false)
            {
                // Each character of Environment.NewLine is a separator on its own, so the text is
                // split at every carriage return and at every line feed.
                string[] lines = rtbLog.Text.Split(Environment.NewLine.ToCharArray());

                // WriteAllLines writes each element followed by a newline, overwriting any
                // existing file.
                File.WriteAllLines(saveLog.FileName, lines);

                Log("Log: Exported to " + saveLog.FileName);

                if (german == true)
                {
                    MessageBox.Show("Die Logdatei wurde erfolgreich gespeichert!", "Exportiert...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("The log file has been successfully exported!", "Exported...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                Log("Log: NOT Exported due to wrong filename");

                if (german == true)
                {
                    MessageBox.Show("Die Logdatei wurde nicht gespeichert", "Fehler...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    MessageBox.Show("The log file could not be exported!", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// trigger the settings of the tweaks to the recommended ones
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            // Built-in profiles for each OSid. Each is a list of "id:state" pairs separated by
            // '*'. Splitting on '*' gives the same line shape as an exported profile file, so both
            // can go through LoadTreeView.
            string XP_Profile    = "43:0*164:0*83:0*89:0*128:0*11:0*12:0*118:0*153:0*141:0*168:0*46:0*87:0*14:0*13:0*42:0*28:0*27:0*116:0*44:1*76:0*121:0*143:0*4:0*8:0*151:0*157:0*112:0*22:0*139:0*21:0*113:0*1:0*56:0*106:0*105:0*85:1*88:0*101:0*37:0*25:0*145:0*117:0*146:0*100:0*135:0*133:0*132:0*64:0*24:0*91:0*159:0*122:0*60:0*34:0*92:0*103:0*152:0*49:0*26:1*142:0*80:0*79:0*65:0*134:0*96:0*95:0*94:0*68:1*62:0*67:0*70:0*69:0*102:0*2:0*10:0*16:0*15:0*18:0*17:0*19:1*20:0*23:0*0:0*137:0*66:0*97:0*169:0*3:0*36:0*140:0*61:0*58:0*98:0*57:0*165:0*90:0*99:0*77:0*75:0*7:0*84:0*71:0*72:0*81:0*82:0*78:0*73:0*74:0*59:0*93:0*50:0*6:0*115:0*9:0*148:0*5:0*45:0*147:0*39:0*162:0*111:0*51:0*108:0*110:0*109:0*53:0*86:0*47:0*55:0*54:0*107:0*52:0*119:0*63:0*120:0*33:0*32:0";
            string VISTA_Profile = "123:0*125:0*124:0*154:0*164:0*83:0*89:0*128:0*11:0*12:0*118:0*153:0*141:0*168:0*46:0*87:0*14:0*13:0*42:0*28:0*27:0*116:0*44:1*121:0*143:0*8:0*151:0*158:0*112:0*22:1*139:0*21:0*114:0*167:0*166:0*161:0*1:0*130:0*150:0*149:1*30:0*85:0*88:0*101:0*37:0*25:0*145:0*117:0*146:0*100:0*136:0*133:0*132:0*64:0*91:0*160:0*122:0*60:0*34:0*92:0*103:0*131:0*152:0*48:0*26:1*142:0*80:0*79:0*65:0*96:0*95:0*94:0*68:1*62:0*67:0*70:0*69:0*2:0*10:0*155:0*16:0*15:0*18:0*17:0*19:0*156:0*20:0*41:0*38:0*29:0*23:0*0:0*137:0*97:0*169:0*3:0*36:0*40:0*140:0*170:0*61:0*58:0*98:0*90:0*31:0*99:0*77:0*75:0*7:0*73:0*74:0*93:0*50:0*6:0*115:0*9:0*148:0*45:0*147:0*39:0*162:0*111:0*51:0*108:0*110:0*109:0*53:0*86:0*47:0*55:0*54:0*107:1*52:0*119:0*63:0*120:0*33:0*32:0";
            string SEVEN_Profile = "124:0*104:0*35:0*138:0*123:0*125:0*154:0*164:0*89:0*83:0*38:0*41:0*29:0*150:1*149:1*126:0*121:0*143:0*151:0*112:0*22:1*139:0*21:0*8:0*114:0*158:0*166:0*161:0*1:0*130:0*30:0*44:1*116:0*14:0*13:0*118:0*153:0*46:0*11:0*141:0*168:0*12:0*28:0*128:0*87:0*42:0*27:0*142:0*2:0*26:1*88:0*62:0*85:0*37:0*91:0*25:0*145:0*117:0*132:0*133:0*146:0*136:0*64:0*92:0*160:0*60:0*100:0*34:0*122:0*103:0*131:0*152:0*67:0*68:1*96:0*95:0*94:0*65:0*70:0*69:0*80:0*79:0*48:0*10:0*101:0*155:0*15:0*16:0*19:0*17:0*18:0*156:0*20:0*127:0*50:0*23:0*0:0*137:0*98:0*3:0*36:0*97:0*140:0*170:0*40:0*39:0*61:0*58:0*144:0*90:0*31:0*74:0*73:0*129:0*93:0*7:0*75:0*77:0*99:0*147:0*115:0*148:0*6:0*9:0*45:0*169:0*52:0*111:0*108:0*110:0*51:0*109:0*163:0*55:0*47:0*54:0*53:0*86:0*107:1*63:0*119:0*120:0*32:0*33:0";


            // Only OSid values 1 to 3 replace this array. OSid 4 returns early, and any other
            // value leaves it as the one-element array created here.
            string[] profileData = new string[1];

            if (OSid == 1)
            {
                // Example: "43:0*164:0" splits into the two entries "43:0" and "164:0".
                profileData = XP_Profile.Split("*".ToCharArray());
                Log("Profile: Imported default profile : XP");
            }
            else if (OSid == 2)
            {
                profileData = VISTA_Profile.Split("*".ToCharArray());
                Log("Profile: Imported default profile : Vista");
            }
            else if (OSid == 3)
            {
                profileData = SEVEN_Profile.Split("*".ToCharArray());
                Log("Profile: Imported default profile : 7");
            }
            else if (OSid == 4)
            {
                MessageBox.Show("Not available");
                return;
            }

            // LoadTreeView sets this flag through ref when a profile entry cannot be applied on
            // this system. That decides which message is shown below.
            bool errorLoadingProfile = false;

            LoadTreeView(OSid, true, profileData, ref errorLoadingProfile);

            if (errorLoadingProfile == false)
            {
                if (german == true)
                {
                    MessageBox.Show("Das Profil wurde erfolgreich geladen!", "Geladen...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("The profile has been successfully imported!", "Imported...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                if (german == true)
                {
                    // The partial-load message uses the information icon and the same caption as
                    // the success case.
                    MessageBox.Show("Das Profil konnte nicht komplett geladen werden, da es Einstellungen beinhaltet, die nicht zu Ihrem System passen!", "Geladen...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("The profile couldn't be completely imported since it contains tweak which do not apply to your system", "Imported...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// tweak grafic events
        /// </summary>
        private void pBigButtonTweaks_MouseEnter(object sender, System.EventArgs e)
        {
            // Hover and mouse-up show the active image. Mouse-leave restores the normal image only
            // when the tweak panel is not on top, so the selected panel's button keeps its
            // highlight.
            pBigButtonTweaks.BackgroundImage = Resources.big_btn_tweak_hover_active;
        }

        /// <summary>
        /// tweak grafic events
        /// </summary>
        private void pBigButtonTweaks_MouseLeave(object sender, EventArgs e)
        {
            // tweaksOnTop is set by the panel click handlers. Because of this guard,
            // ResetButtonImagesAfterBringToFront can call this handler and still skip the selected
            // button.
            if (tweaksOnTop == false)
            {
                pBigButtonTweaks.BackgroundImage = Resources.big_btn_tweak_normal;
            }
        }

        /// <summary>
        /// tweak grafic events
        /// </summary>
        private void pBigButtonTweaks_MouseDown(object sender, MouseEventArgs e)
        {
            pBigButtonTweaks.BackgroundImage = Resources.big_btn_tweak_mousedown;
        }

        /// <summary>
        /// tweak grafic events
        /// </summary>
        private void pBigButtonTweaks_MouseUp(object sender, MouseEventArgs e)
        {
            pBigButtonTweaks.BackgroundImage = Resources.big_btn_tweak_hover_active;
        }

        /// <summary>
        /// cleaner grafic events
        /// </summary>
        private void pBigButtonCleaner_MouseDown(object sender, MouseEventArgs e)
        {
            // Same image scheme as the tweak button, with cleanerOnTop guarding the reset on
            // leave.
            pBigButtonCleaner.BackgroundImage = Resources.big_btn_cleaner_mousedown;
        }

        /// <summary>
        /// cleaner grafic events
        /// </summary>
        private void pBigButtonCleaner_MouseEnter(object sender, EventArgs e)
        {
            pBigButtonCleaner.BackgroundImage = Resources.big_btn_cleaner_hover_active;
        }

        /// <summary>
        /// cleaner grafic events
        /// </summary>
        private void pBigButtonCleaner_MouseUp(object sender, MouseEventArgs e)
        {
            pBigButtonCleaner.BackgroundImage = Resources.big_btn_cleaner_hover_active;
        }

        /// <summary>
        /// cleaner grafic events
        /// </summary>
        private void pBigButtonCleaner_MouseLeave(object sender, EventArgs e)
        {
            // Skipped while the cleaner panel is on top, so its button stays highlighted.
            if (cleanerOnTop == false)
            {
                pBigButtonCleaner.BackgroundImage = Resources.big_btn_cleaner_normal;
            }
        }

        /// <summary>
        /// autostart grafic events
        /// </summary>
        private void pBigButtonStartup_MouseDown(object sender, MouseEventArgs e)
        {
            // The startup button has separate German image resources, chosen by the german flag in
            // every state.
            if (german == true)
            {
                pBigButtonStartup.BackgroundImage = Resources.big_btn_autostart_mousedown;
            }
            else
            {
                pBigButtonStartup.BackgroundImage = Resources.big_btn_startup_mousedown;
            }
        }

        /// <summary>
        /// autostart grafic events
        /// </summary>
        private void pBigButtonStartup_MouseEnter(object sender, EventArgs e)
        {
            if (german == true)
            {
                pBigButtonStartup.BackgroundImage = Resources.big_btn_autostart_hover_active;
            }
            else
            {
                pBigButtonStartup.BackgroundImage = Resources.big_btn_startup_hover_active;
            }
        }

        /// <summary>
        /// autostart grafic events
        /// </summary>
        private void pBigButtonStartup_MouseLeave(object sender, EventArgs e)
        {
            // Restores the normal image in the language picked by german, but only when the
            // autostart panel is not on top.
            if (autostartOnTop == false)
            {
                if (german == true)
                {
                    pBigButtonStartup.BackgroundImage = Resources.big_btn_autostart_normal;
                }
                else
                {
                    pBigButtonStartup.BackgroundImage = Resources.big_btn_startup_normal;
                }
            }
        }

        /// <summary>
        /// context grafic events
        /// </summary>
        private void pBigButtonContext_MouseDown(object sender, MouseEventArgs e)
        {
            // The context menu button also uses separate German images in every state.
            if (german == true)
            {
                pBigButtonContext.BackgroundImage = Resources.big_btn_kontextmenue_mousedown;
            }
            else
            {
                pBigButtonContext.BackgroundImage = Resources.big_btn_contextmenu_mousedown;
            }
        }

        /// <summary>
        /// context grafic events
        /// </summary>
        private void pBigButtonContext_MouseEnter(object sender, EventArgs e)
        {
            if (german == true)
            {
                pBigButtonContext.BackgroundImage = Resources.big_btn_kontextmenue_hover_active;
            }
            else
            {
                pBigButtonContext.BackgroundImage = Resources.big_btn_contextmenu_hover_active;
            }
        }

        /// <summary>
        /// context grafic events
        /// </summary>
        private void pBigButtonContext_MouseLeave(object sender, EventArgs e)
        {
            // contextOnTop keeps the selected context button highlighted after the mouse leaves
            // it.
            if (contextOnTop == false)
            {
                if (german == true)
                {
                    pBigButtonContext.BackgroundImage = Resources.big_btn_kontextmenue_normal;
                }
                else
                {
                    pBigButtonContext.BackgroundImage = Resources.big_btn_contextmenu_normal;
                }
            }
        }

        /// <summary>
        /// context grafic events
        /// </summary>
        private void pBigButtonContext_MouseUp(object sender, MouseEventArgs e)
        {
            if (german == true)
            {
                pBigButtonContext.BackgroundImage = Resources.big_btn_kontextmenue_hover_active;
            }
            else
            {
                pBigButtonContext.BackgroundImage = Resources.big_btn_contextmenu_hover_active;
            }
        }

        /// <summary>
        /// toolbar grafic enter event
        /// </summary>
        private void pTopTweakMe_MouseEnter(object sender, EventArgs e)
        {
            // OSid 1 selects the XP variants of the toolbar images, and every other OSid uses the
            // default images.
            if (OSid == 1)
            { pTopTweakMe.BackgroundImage = Resources.top_btn_tweakme_hover_xp; }
            else
            { pTopTweakMe.BackgroundImage = Resources.top_btn_tweakme_hover; }
        }

        /// <summary>
        /// toolbar grafic leave event
        /// </summary>
        private void pTopTweakMe_MouseLeave(object sender, EventArgs e)
        {
            if (OSid == 1)
            { pTopTweakMe.BackgroundImage = Resources.top_btn_tweakme_normal_xp; }
            else
            { pTopTweakMe.BackgroundImage = Resources.top_btn_tweakme_normal; }
        }

        /// <summary>
        /// toolbar grafic enter event
        /// </summary>
        private void pTopClose_MouseEnter(object sender, EventArgs e)
        {
            // Same OSid-based choice of image as pTopTweakMe.
            if (OSid == 1)
            { pTopClose.BackgroundImage = Resources.top_btn_close_hover_xp; }
            else
            { pTopClose.BackgroundImage = Resources.top_btn_close_hover; }
        }

        /// <summary>
        /// toolbar grafic leave event
        /// </summary>
        private void pTopClose_MouseLeave(object sender, EventArgs e)
        {
            if (OSid == 1)
            { pTopClose.BackgroundImage = Resources.top_btn_close_normal_xp; }
            else
            { pTopClose.BackgroundImage = Resources.top_btn_close_normal; }
        }

        /// <summary>
        /// toolbar grafic enter event
        /// </summary>
        private void pTopMinimize_MouseEnter(object sender, EventArgs e)
        {
            // The minimize button has a single image set for all OSid values.
            pTopMinimize.BackgroundImage = Resources.top_btn_minimize_hover;
        }

        /// <summary>
        /// toolbar grafic leave event
        /// </summary>
        private void pTopMinimize_MouseLeave(object sender, EventArgs e)
        {
            pTopMinimize.BackgroundImage = Resources.top_btn_minimize_normal;
        }

        /// <summary>
        /// toolbar grafic minimize event
        /// </summary>
        private void pTopMinimize_Click(object sender, EventArgs e)
        {
            // Minimizes only. The application stays running.
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// toolbar grafic close event
        /// </summary>
        private void pTopClose_Click(object sender, EventArgs e)
        {
            // Exits the application the same way as the cancel and close buttons.
            Application.Exit();
        }

        /// <summary>
        /// if one button requested to be the top button, recreate the button graphic
        /// </summary>
        private void ResetButtonImagesAfterBringToFront()
        {
            // Calls the mouse-leave handlers directly with null arguments; they only read the
            // OnTop flags and never the arguments. Each button whose flag is false gets its normal
            // image back, and the one on top keeps its current image.
            if (tweaksOnTop == false)
            {
                pBigButtonTweaks_MouseLeave(null, null);
            }

            if (cleanerOnTop == false)
            {
                pBigButtonCleaner_MouseLeave(null, null);
            }

            if (autostartOnTop == false)
            {
                pBigButtonStartup_MouseLeave(null, null);
            }

            if (contextOnTop == false)
            {
                pBigButtonContext_MouseLeave(null, null);
            }
        }

        /// <summary>
        /// trigger the tweak panel load
        /// </summary>
        private void pBigButtonTweaks_Click(object sender, EventArgs e)
        {
            // Each panel click brings its panel to the front and sets exactly one of the four
            // OnTop flags. The reset must run after the flags are set, or the previously selected
            // button would keep its highlight.
            pTweaks.BringToFront();
            tweaksOnTop = true;
            cleanerOnTop = false;
            autostartOnTop = false;
            contextOnTop = false;
            ResetButtonImagesAfterBringToFront();
        }

        /// <summary>
        /// trigger the cleaner panel load
        /// </summary>
        private void pBigButtonCleaner_Click(object sender, EventArgs e)
        {
            // Brings the cleaner panel forward and makes cleanerOnTop the only true flag before
            // the images are reset.
            pCleaner.BringToFront();
            tweaksOnTop = false;
            cleanerOnTop = true;
            autostartOnTop = false;
            contextOnTop = false;
            ResetButtonImagesAfterBringToFront();
        }

        /// <summary>
        /// trigger the autorun panel load
        /// </summary>
        private void pBigButtonStartup_Click(object sender, EventArgs e)
        {
            // Brings the autorun panel forward, so the startup button stays highlighted while the
            // other three are reset.
            pAutorun.BringToFront();
            tweaksOnTop = false;
            cleanerOnTop = false;
            autostartOnTop = true;
            contextOnTop = false;
            ResetButtonImagesAfterBringToFront();
        }

        /// <summary>
        /// trigger the context menu panel load
        /// </summary>
        private void pBigButtonContext_Click(object sender, EventArgs e)
        {
            // Brings the context menu panel forward, so the context button stays highlighted while
            // the other three are reset.
            pContextMenu.BringToFront();
            tweaksOnTop = false;
            cleanerOnTop = false;
            autostartOnTop = false;
            contextOnTop = true;
            ResetButtonImagesAfterBringToFront();
        }
    }
}
