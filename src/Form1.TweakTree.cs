/*
 * Builds and drives a tree view of registry tweaks, where each tweak is a semicolon-separated
 * record in the tweaks array, grouped under category nodes taken from the categories array and
 * filtered by an operating system id. While the tree is built, each record's registry values are
 * read back and compared with its enable data; a tweak whose values already match starts checked
 * and gets 1 in tweaksStatusOnLoad. Each tweak node's Name holds the record's index in tweaks, and
 * the profile loader, the description view and the check handler use it to find the record again.
 * EnableRegTweak writes a record's enable or disable data back to the registry, and
 * GetFlexFilesize formats byte counts as text. Records use either a short single-value layout of
 * at most 12 fields or a longer layout that starts with a value count and has five fields per
 * registry value.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Globalization;



namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Rebuilds the whole tree and keeps a tweak if its operating system field contains either
        /// OS or secondOS. It then counts the matches into the status bar and, when loadProfile is
        /// true, applies the saved check states in profileData. Problems with single profile
        /// entries are reported through errorLoadingProfile. Any other exception ends the rebuild
        /// and is shown in a message box.
        /// </summary>
        private void LoadTreeView(int OS, bool loadProfile, string[] profileData, ref bool errorLoadingProfile, int secondOS)
        {

            try
            {
                tvTweaks.Nodes.Clear();
                // Re-created with one slot per record, so every slot starts at 0. Records filtered
                // out by OS or category keep that 0.
                tweaksStatusOnLoad = new int[tweaks.Length];
                int compatibleTweaks = 0;
                tvTweaks.Nodes.Clear();
                string[] categoriesWithIndex;



                // For OS id 1 the categories with these names are left out. Each kept entry is
                // stored as "name;originalIndex" because tweak records refer to a category by its
                // position in categories, and that position must survive the filtering. Example:
                // if "Aero" sits at index 3, the category at index 4 is still stored as "Name;4".
                if (OS == 1)
                {
                    categoriesWithIndex = new string[categories.Length - 2];
                    int count = 0;
                    for (int i = 0; i < categories.Length; i++)
                    {
                        if (categories[i] != "User Account Control" && categories[i] != "Benutzerkontensteuerung"
                            && categories[i] != "Aero")
                        {
                            categoriesWithIndex[count] = categories[i] + ";" + i.ToString(CultureInfo.InvariantCulture);
                            count++;
                        }
                    }
                }
                else
                {
                    // For every other OS id all categories are kept, each tagged with its own
                    // index.
                    categoriesWithIndex = new string[categories.Length];
                    for (int i = 0; i < categories.Length; i++)
                    {
                        categoriesWithIndex[i] = categories[i] + ";" + i.ToString(CultureInfo.InvariantCulture);
                    }
                }



                // Creates one top-level node per kept category and scans every tweak record for
                // each category. The cost is categories times tweaks, and each record is split
                // again on every pass.
                for (int i = 0; i < categoriesWithIndex.Length; i++)
                {
                    TreeNode node = new TreeNode(categoriesWithIndex[i].Split(";".ToCharArray())[0]);
                    for (int j = 0; j < tweaks.Length; j++)
                    {
                        // Records with more than 12 fields use the multi-value layout: [0] value
                        // count, [1] OS ids, [2] category index, then five fields per value, then
                        // the texts and the recommendation.
                        string[] tweakline = tweaks[j].Split(";".ToCharArray());
                        if (tweakline.Length > 12)
                        {
                            // The OS test is a substring test, so an OS field such as "123"
                            // matches ids 1, 2 and 3. The category field must equal the original
                            // category index kept after the ";".
                            if ((tweakline[1].Contains(OS.ToString(CultureInfo.InvariantCulture)) == true ||
                                tweakline[1].Contains(secondOS.ToString(CultureInfo.InvariantCulture)) == true) && tweakline[2] == categoriesWithIndex[i].Split(";".ToCharArray())[1])
                            {
                                compatibleTweaks++;
                                // The node is created without text because its label can only be
                                // found after the value count has been parsed.
                                TreeNode linknode = new TreeNode();

                                try
                                {

                                    bool checkedTheTweak = true;
                                    // Value k uses fields 3+5k (key path), 4+5k (value name), 5+5k
                                    // (disable data), 6+5k (enable data) and 7+5k (kind code).
                                    // With a count of 2, the first value uses fields 3 to 7 and
                                    // the second uses fields 8 to 12.
                                    int valueCount = Int32.Parse(tweakline[0], CultureInfo.InvariantCulture);
                                    for (int k = 0; k < valueCount; k++)
                                    {
                                        // Registry.GetValue returns the default 99 when the key
                                        // exists but the value name does not, and null when the
                                        // key itself is missing.
                                        object o = Registry.GetValue((tweakline[3 + 5 * k]), tweakline[4 + 5 * k], 99);
                                        // A binary registry value comes back as byte[], whose
                                        // ToString is the type name. This check is how binary
                                        // values are told apart from the rest.
                                        if (o != null && o.ToString() == "System.Byte[]")
                                        {
                                            byte[] storedBytes = (byte[])o;
                                            // Every character of the enable data becomes one byte,
                                            // parsed as a decimal digit, so "0102" turns into
                                            // {0,1,0,2}. A character that is not a digit makes
                                            // Convert.ToByte throw, and the catch below ends the
                                            // check for this record.
                                            byte[] tweakBytes = new byte[(tweakline[6 + 5 * k]).Length];
                                            for (int l = 0; l < (tweakline[6 + 5 * k]).Length; l++)
                                            {
                                                tweakBytes[l] = Convert.ToByte((tweakline[6 + 5 * k]).Substring(l, 1), CultureInfo.InvariantCulture);
                                            }
                                            // Stored and expected bytes must have the same length.
                                            // The loop below also stops at the first differing
                                            // byte within the shared length.
                                            if (storedBytes.Length != tweakBytes.Length)
                                            {
                                                checkedTheTweak = false;
                                            }
                                            for (int x = 0; x < storedBytes.Length && x < tweakBytes.Length; x++)
                                            {
                                                if (storedBytes[x] != tweakBytes[x])
                                                {
                                                    checkedTheTweak = false;
                                                    break;
                                                }
                                            }



                                        }
                                        // Once any value has failed, checkedTheTweak stays false,
                                        // so the record counts as enabled only if every value
                                        // matches. A non-binary value is compared by its string
                                        // form with the enable data. A value that is absent reads
                                        // back as 99 and is therefore compared as "99".
                                        if (checkedTheTweak && o != null && (o.ToString() == "System.Byte[]" || o.ToString() == tweakline[6 + 5 * k]))
                                        {
                                            checkedTheTweak = true;
                                        }
                                        else
                                        {
                                            checkedTheTweak = false;
                                        }
                                    }
                                    // The result both sets the node's initial check mark and
                                    // records the loaded state (1 or 0) for this record's index.
                                    if (checkedTheTweak == true)
                                    {
                                        linknode.Checked = true;
                                        tweaksStatusOnLoad[j] = 1;
                                    }
                                    else
                                    {
                                        tweaksStatusOnLoad[j] = 0;
                                    }

                                    if (!german)
                                    {
                                        // The texts follow the last value group. English name is
                                        // at 8+5(n-1), German name at 10+5(n-1). With two values
                                        // these are fields 13 and 15.
                                        linknode.Text = tweakline[8 + ((valueCount - 1) * 5)];

                                    }
                                    if (german)
                                    {
                                        linknode.Text = tweakline[10 + ((valueCount - 1) * 5)];
                                    }
                                    // The recommendation field at 12+5(n-1) ("0", "1" or "2")
                                    // picks green, dark orange or red. Any other value keeps the
                                    // default colour.
                                    if (showRecommendationsInColour == true)
                                    {
                                        if (tweakline[12 + ((valueCount - 1) * 5)] == "0")
                                        {
                                            linknode.ForeColor = Color.Green;
                                        }
                                        else if (tweakline[12 + ((valueCount - 1) * 5)] == "1")
                                        {
                                            linknode.ForeColor = Color.DarkOrange;
                                        }
                                        else if (tweakline[12 + ((valueCount - 1) * 5)] == "2")
                                        {
                                            linknode.ForeColor = Color.Red;
                                        }
                                    }
                                    // The node's Name holds the record index j. ShowDescription,
                                    // treeView1_AfterCheck and the profile loader all look records
                                    // up through this Name.
                                    linknode.Name = j.ToString(CultureInfo.InvariantCulture);

                                }
                                catch (Exception)
                                {

                                }
                                // The node is added even when the block above threw, and it keeps
                                // whatever text and check state it had been given up to that
                                // point.
                                node.Nodes.Add(linknode);

                            }
                        }
                        else
                        {
                            // Short layout: [0] OS ids, [1] category index, [2] key path, [3]
                            // value name, [4] disable data, [5] enable data, [6] English name, [7]
                            // kind code, [8] English description, [9] German name, [10] German
                            // description, [11] recommendation.
                            if (tweakline[0].Contains(OS.ToString(CultureInfo.InvariantCulture)) == true || tweakline[0].Contains(secondOS.ToString(CultureInfo.InvariantCulture)) == true)
                            {
                                if (tweakline[1] == categoriesWithIndex[i].Split(";".ToCharArray())[1])
                                {
                                    compatibleTweaks++;

                                    TreeNode linknode;
                                    // The label comes from field 6 in English mode and from field
                                    // 9 in German mode.
                                    if (!german)
                                    {
                                        linknode = new TreeNode(tweakline[6]);

                                    }
                                    else
                                    {
                                        linknode = new TreeNode(tweakline[9]);
                                    }
                                    if (showRecommendationsInColour == true)
                                    {
                                        // Field 11 holds the recommendation level in the short
                                        // layout, with the same colour mapping as the long layout.
                                        if (tweakline[11] == "0")
                                        {
                                            linknode.ForeColor = Color.Green;
                                        }
                                        else if (tweakline[11] == "1")
                                        {
                                            linknode.ForeColor = Color.DarkOrange;
                                        }
                                        else if (tweakline[11] == "2")
                                        {
                                            linknode.ForeColor = Color.Red;
                                        }
                                    }
                                    linknode.Name = j.ToString(CultureInfo.InvariantCulture);
                                    try
                                    {
                                        bool checkedTheTweak = true;
                                        // The same GetValue rules apply here: 99 for a missing
                                        // value name, null for a missing key.
                                        object o = Registry.GetValue((tweakline[2]), tweakline[3], 99);
                                        // If the key is missing, the node stays unchecked and the
                                        // status slot keeps the 0 it was created with.
                                        if (o != null)
                                        {
                                            if (o.ToString() == "System.Byte[]")
                                            {
                                                byte[] storedBytes = (byte[])o;
                                                byte[] tweakBytes = new byte[(tweakline[5]).Length];
                                                for (int x = 0; x < (tweakline[5]).Length; x++)
                                                {
                                                    // Every character of field 5 is read as one decimal
                                                    // digit byte, the same as in the long layout.
                                                    tweakBytes[x] = Convert.ToByte((tweakline[5]).Substring(x, 1), CultureInfo.InvariantCulture);
                                                }
                                                // If the lengths differ the record is treated as
                                                // disabled. Otherwise every byte must match for the
                                                // node to start checked.
                                                if (storedBytes.Length != tweakBytes.Length)
                                                {
                                                    checkedTheTweak = false;
                                                    tweaksStatusOnLoad[j] = 0;
                                                }
                                                else
                                                {
                                                    for (int x = 0; x < storedBytes.Length; x++)
                                                    {
                                                        if (storedBytes[x] != tweakBytes[x])
                                                        {
                                                            checkedTheTweak = false;
                                                            break;

                                                        }
                                                    }

                                                    if (checkedTheTweak == true)
                                                    {
                                                        linknode.Checked = true;
                                                        tweaksStatusOnLoad[j] = 1;
                                                    }


                                                }



                                            }
                                            else if (o.ToString() == tweakline[5])
                                            {

                                                // A non-binary value counts as enabled when its
                                                // string form equals the enable data exactly. For
                                                // example, a DWORD of 1 matches "1", and a missing
                                                // value reads as "99".
                                                linknode.Checked = true;
                                                tweaksStatusOnLoad[j] = 1;
                                            }
                                            else
                                            {
                                                linknode.Checked = false;
                                                tweaksStatusOnLoad[j] = 0;
                                            }

                                        }

                                    }
                                    catch (Exception)
                                    {

                                    }

                                    node.Nodes.Add(linknode);
                                }

                            }

                        }



                    }
                    // The category node is added even when no tweak matched, so empty categories
                    // still appear.
                    tvTweaks.Nodes.Add(node);
                }

                // Sort orders both categories and tweaks alphabetically by text. The profile step
                // below finds nodes by Name, so the new order does not affect it.
                tvTweaks.Sort();


                if (german)
                {
                    // Shows matched records over all records, joined by a backslash; for example,
                    // "Compatible tweaks: 42\60".
                    toolStripStatusLabel2.Text = "Passende Tweaks: " + compatibleTweaks.ToString(CultureInfo.InvariantCulture) + "\\" + tweaks.Length;

                }
                else
                {
                    toolStripStatusLabel2.Text = "Compatible tweaks: " + compatibleTweaks.ToString(CultureInfo.InvariantCulture) + "\\" + tweaks.Length;
                }
                // Each profile entry has the form "recordIndex:state". State 0 unchecks the
                // matching node and any other number checks it. Setting Checked raises
                // treeView1_AfterCheck for each change.
                if (loadProfile == true)
                {
                    for (int i = 0; i < profileData.Length; i++)
                    {
                        try
                        {
                            // A missing ":" or non-numeric text throws here. Only that entry is
                            // skipped: the flag is set, the error is logged, and the loop goes on
                            // with the next entry.
                            int nodeSelect = Int32.Parse((profileData[i].Split(":".ToCharArray())[0]), CultureInfo.InvariantCulture);
                            int boolSelect = Int32.Parse((profileData[i].Split(":".ToCharArray())[1]), CultureInfo.InvariantCulture);
                            if (boolSelect == 0)
                            {
                                // Every child of every category is searched, so a record index
                                // that is not in the tree (filtered out by OS) is simply ignored.
                                for (int v = 0; v < tvTweaks.Nodes.Count; v++)
                                {
                                    for (int a = 0; a < tvTweaks.Nodes[v].Nodes.Count; a++)
                                    {
                                        if (tvTweaks.Nodes[v].Nodes[a].Name == nodeSelect.ToString(CultureInfo.InvariantCulture))
                                        {
                                            tvTweaks.Nodes[v].Nodes[a].Checked = false;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                for (int v = 0; v < tvTweaks.Nodes.Count; v++)
                                {
                                    for (int a = 0; a < tvTweaks.Nodes[v].Nodes.Count; a++)
                                    {
                                        if (tvTweaks.Nodes[v].Nodes[a].Name == nodeSelect.ToString(CultureInfo.InvariantCulture))
                                        {
                                            tvTweaks.Nodes[v].Nodes[a].Checked = true;
                                        }
                                    }

                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            // The caller learns of the failure through the ref flag, while the
                            // other entries are still applied.
                            errorLoadingProfile = true;
                            Log("Error loading profile " + ex.Message);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure while building stops the rebuild, leaving the tree partly filled,
                // and shows only the exception message.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Single-OS variant: tweaks must match OS alone. The "Modern UI" category is dropped for
        /// OS id 1 and whenever isWindows8 is false. Everything else works like the overload above.
        /// </summary>
        private void LoadTreeView(int OS, bool loadProfile, string[] profileData, ref bool errorLoadingProfile)
        {
            try
            {
                tvTweaks.Nodes.Clear();
                tweaksStatusOnLoad = new int[tweaks.Length];
                int compatibleTweaks = 0;
                tvTweaks.Nodes.Clear();
                string[] categoriesWithIndex;


                if (OS == 1)
                {
                    // Four category names are excluded for OS id 1. Each kept entry again carries
                    // its original index after ";".
                    categoriesWithIndex = new string[categories.Length - 3];
                    int count = 0;
                    for (int i = 0; i < categories.Length; i++)
                    {
                        if (categories[i] != "User Account Control" && categories[i] != "Benutzerkontensteuerung"
                            && categories[i] != "Aero" && categories[i] != "Modern UI")
                        {
                            categoriesWithIndex[count] = categories[i] + ";" + i.ToString(CultureInfo.InvariantCulture);
                            count++;
                        }
                    }
                }
                else
                {
                    // For other OS ids, "Modern UI" is kept only when isWindows8 is true. The
                    // array is sized one shorter to leave room for that omission.
                    if (isWindows8 == false)
                    {
                        categoriesWithIndex = new string[categories.Length - 1];
                    }
                    else
                    {
                        categoriesWithIndex = new string[categories.Length];
                    }
                    int count = 0;
                    for (int i = 0; i < categories.Length; i++)
                    {
                        if (isWindows8 == false)
                        {
                            if (categories[i] != "Modern UI")
                            {

                                categoriesWithIndex[count] = categories[i] + ";" + i.ToString(CultureInfo.InvariantCulture);
                                count++;
                            }
                        }
                        else
                        {
                            categoriesWithIndex[count] = categories[i] + ";" + i.ToString(CultureInfo.InvariantCulture);
                            count++;
                        }
                    }
                }



                for (int i = 0; i < categoriesWithIndex.Length; i++)
                {
                    TreeNode node = new TreeNode(categoriesWithIndex[i].Split(";".ToCharArray())[0]);
                    for (int j = 0; j < tweaks.Length; j++)
                    {
                        string[] tweakline = tweaks[j].Split(";".ToCharArray());
                        if (tweakline.Length > 12)
                        {
                            // Only the primary OS id is tested here, using the same substring
                            // rule.
                            if (tweakline[1].Contains(OS.ToString(CultureInfo.InvariantCulture)) == true
                                    && tweakline[2] == categoriesWithIndex[i].Split(";".ToCharArray())[1])
                            {
                                compatibleTweaks++;
                                TreeNode linknode = new TreeNode();

                                try
                                {

                                    bool checkedTheTweak = true;
                                    // The value groups, text offsets and recommendation field
                                    // follow the same five-field layout as the overload above.
                                    int valueCount = Int32.Parse(tweakline[0], CultureInfo.InvariantCulture);
                                    for (int k = 0; k < valueCount; k++)
                                    {
                                        object o = Registry.GetValue((tweakline[3 + 5 * k]), tweakline[4 + 5 * k], 99);
                                        if (o != null && o.ToString() == "System.Byte[]")
                                        {
                                            byte[] storedBytes = (byte[])o;
                                            byte[] tweakBytes = new byte[(tweakline[6 + 5 * k]).Length];
                                            for (int l = 0; l < (tweakline[6 + 5 * k]).Length; l++)
                                            {
                                                tweakBytes[l] = Convert.ToByte((tweakline[6 + 5 * k]).Substring(l, 1), CultureInfo.InvariantCulture);
                                            }
                                            if (storedBytes.Length != tweakBytes.Length)
                                            {
                                                checkedTheTweak = false;
                                            }
                                            for (int x = 0; x < storedBytes.Length && x < tweakBytes.Length; x++)
                                            {
                                                if (storedBytes[x] != tweakBytes[x])
                                                {
                                                    checkedTheTweak = false;
                                                    break;
                                                }
                                            }



                                        }
                                        if (checkedTheTweak && o != null && (o.ToString() == "System.Byte[]" || o.ToString() == tweakline[6 + 5 * k]))
                                        {
                                            checkedTheTweak = true;
                                        }
                                        else
                                        {
                                            checkedTheTweak = false;
                                        }
                                    }
                                    if (checkedTheTweak == true)
                                    {
                                        linknode.Checked = true;
                                        tweaksStatusOnLoad[j] = 1;
                                    }
                                    else
                                    {
                                        tweaksStatusOnLoad[j] = 0;
                                    }

                                    if (!german)
                                    {
                                        linknode.Text = tweakline[8 + ((valueCount - 1) * 5)];

                                    }
                                    if (german)
                                    {
                                        linknode.Text = tweakline[10 + ((valueCount - 1) * 5)];
                                    }
                                    if (showRecommendationsInColour == true)
                                    {
                                        if (tweakline[12 + ((valueCount - 1) * 5)] == "0")
                                        {
                                            linknode.ForeColor = Color.Green;
                                        }
                                        else if (tweakline[12 + ((valueCount - 1) * 5)] == "1")
                                        {
                                            linknode.ForeColor = Color.DarkOrange;
                                        }
                                        else if (tweakline[12 + ((valueCount - 1) * 5)] == "2")
                                        {
                                            linknode.ForeColor = Color.Red;
                                        }
                                    }
                                    linknode.Name = j.ToString(CultureInfo.InvariantCulture);

                                }
                                catch (Exception)
                                {

                                }
                                node.Nodes.Add(linknode);

                            }
                        }
                        else
                        {
                            // Short-layout records are matched on their OS field [0] and category
                            // field [1] alone.
                            if (tweakline[0].Contains(OS.ToString(CultureInfo.InvariantCulture)) == true
                                    && tweakline[1] == categoriesWithIndex[i].Split(";".ToCharArray())[1])
                            {
                                {

                                    compatibleTweaks++;

                                    TreeNode linknode;
                                    if (!german)
                                    {
                                        linknode = new TreeNode(tweakline[6]);

                                    }
                                    else
                                    {
                                        linknode = new TreeNode(tweakline[9]);
                                    }
                                    if (showRecommendationsInColour == true)
                                    {
                                        if (tweakline[11] == "0")
                                        {
                                            linknode.ForeColor = Color.Green;
                                        }
                                        else if (tweakline[11] == "1")
                                        {
                                            linknode.ForeColor = Color.DarkOrange;
                                        }
                                        else if (tweakline[11] == "2")
                                        {
                                            linknode.ForeColor = Color.Red;
                                        }
                                    }
                                    linknode.Name = j.ToString(CultureInfo.InvariantCulture);
                                    try
                                    {
                                        bool checkedTheTweak = true;
                                        // The short layout is read from key [2], value name [3]
                                        // and enable data [5], under the same rules for missing
                                        // keys and missing values.
                                        object o = Registry.GetValue((tweakline[2]), tweakline[3], 99);
                                        if (o != null)
                                        {
                                            if (o.ToString() == "System.Byte[]")
                                            {
                                                byte[] storedBytes = (byte[])o;
                                                byte[] tweakBytes = new byte[(tweakline[5]).Length];
                                                for (int x = 0; x < (tweakline[5]).Length; x++)
                                                {
                                                    tweakBytes[x] = Convert.ToByte((tweakline[5]).Substring(x, 1), CultureInfo.InvariantCulture);
                                                }
                                                if (storedBytes.Length != tweakBytes.Length)
                                                {
                                                    checkedTheTweak = false;
                                                    tweaksStatusOnLoad[j] = 0;
                                                }
                                                else
                                                {
                                                    for (int x = 0; x < storedBytes.Length; x++)
                                                    {
                                                        if (storedBytes[x] != tweakBytes[x])
                                                        {
                                                            checkedTheTweak = false;
                                                            break;

                                                        }
                                                    }

                                                    if (checkedTheTweak == true)
                                                    {
                                                        linknode.Checked = true;
                                                        tweaksStatusOnLoad[j] = 1;
                                                    }


                                                }



                                            }
                                            else if (o.ToString() == tweakline[5])
                                            {

                                                linknode.Checked = true;
                                                tweaksStatusOnLoad[j] = 1;
                                            }
                                            else
                                            {
                                                linknode.Checked = false;
                                                tweaksStatusOnLoad[j] = 0;
                                            }

                                        }

                                    }
                                    catch (Exception)
                                    {

                                    }

                                    node.Nodes.Add(linknode);
                                }
                            }

                        }



                    }
                    tvTweaks.Nodes.Add(node);
                }

                tvTweaks.Sort();


                if (german)
                {
                    toolStripStatusLabel2.Text = "Passende Tweaks: " + compatibleTweaks.ToString(CultureInfo.InvariantCulture) + "\\" + tweaks.Length;

                }
                else
                {
                    toolStripStatusLabel2.Text = "Compatible tweaks: " + compatibleTweaks.ToString(CultureInfo.InvariantCulture) + "\\" + tweaks.Length;
                }
                // Profile entries "recordIndex:state" are applied after sorting, exactly as in the
                // two-OS overload.
                if (loadProfile == true)
                {
                    for (int i = 0; i < profileData.Length; i++)
                    {
                        try
                        {
                            int nodeSelect = Int32.Parse((profileData[i].Split(":".ToCharArray())[0]), CultureInfo.InvariantCulture);
                            int boolSelect = Int32.Parse((profileData[i].Split(":".ToCharArray())[1]), CultureInfo.InvariantCulture);
                            if (boolSelect == 0)
                            {
                                for (int v = 0; v < tvTweaks.Nodes.Count; v++)
                                {
                                    for (int a = 0; a < tvTweaks.Nodes[v].Nodes.Count; a++)
                                    {
                                        if (tvTweaks.Nodes[v].Nodes[a].Name == nodeSelect.ToString(CultureInfo.InvariantCulture))
                                        {
                                            tvTweaks.Nodes[v].Nodes[a].Checked = false;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                for (int v = 0; v < tvTweaks.Nodes.Count; v++)
                                {
                                    for (int a = 0; a < tvTweaks.Nodes[v].Nodes.Count; a++)
                                    {
                                        if (tvTweaks.Nodes[v].Nodes[a].Name == nodeSelect.ToString(CultureInfo.InvariantCulture))
                                        {
                                            tvTweaks.Nodes[v].Nodes[a].Checked = true;
                                        }
                                    }

                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            errorLoadingProfile = true;
                            Log("Error loading profile " + ex.Message);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Shows the selected tweak in the description box: its name on top in red, a blank line,
        /// then its description in black. The font is Microsoft Sans Serif when OSid is 1 and
        /// Calibri otherwise. Any exception is swallowed, so the box may be left partly filled.
        /// </summary>
        private void ShowDescription(object sender, TreeViewEventArgs e)
        {

            try
            {
                // Selecting a category node, which has no parent, only empties the box.
                if (e.Node.Parent != null)
                {
                    txtdescription.Text = null;
                    // The selected node's Name is the record index given to it when the tree was
                    // built.
                    string[] tweakline = tweaks[int.Parse(tvTweaks.SelectedNode.Name, CultureInfo.InvariantCulture)].Split(";".ToCharArray());
                    int valueCount = 0;
                    if (!categories.Contains(tvTweaks.SelectedNode.Text))
                    {
                        if (tweakline.Length <= 12)
                        {
                            if (!german)
                            {
                                txtdescription.Text = tweakline[6] + System.Environment.NewLine + System.Environment.NewLine;
                            }
                            else
                            {
                                txtdescription.Text = (tweakline[9]) + System.Environment.NewLine + System.Environment.NewLine;
                            }
                        }
                        else
                        {
                            // For the long layout, the value count decides where the texts start,
                            // as in LoadTreeView.
                            valueCount = int.Parse(tweakline[0], CultureInfo.InvariantCulture);
                            if (!german)
                            {
                                txtdescription.Text = (tweakline[8 + ((valueCount - 1) * 5)]) + System.Environment.NewLine + System.Environment.NewLine;
                            }
                            else
                            {
                                txtdescription.Text = tweakline[10 + ((valueCount - 1) * 5)] + System.Environment.NewLine + System.Environment.NewLine;
                            }


                        }


                        // Selecting the text written so far lets the font and red colour apply to
                        // the name line.
                        txtdescription.Select(0, txtdescription.Text.Length);
                        if (OSid == 1)
                        {
                            txtdescription.SelectionFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
                        }
                        else
                        {
                            txtdescription.SelectionFont = new Font("Calibri", 9, FontStyle.Regular);
                        }

                        txtdescription.SelectionColor = Color.Red;
                        if (tweakline.Length <= 12)
                        {
                            if (!german)
                            {


                                // Counts the "(newline)" markers before they are replaced. Each
                                // replacement adds Environment.NewLine ("\r\n"), but the rich text
                                // box keeps each line break as one character. The selection length
                                // is therefore the text length minus one per marker. Example:
                                // "ab(newline)cd" counts 1 marker and becomes "ab\r\ncd" (length
                                // 6), so the last 5 characters are selected.
                                string text = tweakline[8];
                                int newlineCount = 0;
                                int indexLast = 0;
                                int index = text.IndexOf("(newline)", 0);
                                if (index > 0)
                                {
                                    while (index > indexLast)
                                    {
                                        newlineCount++;
                                        indexLast = index;
                                        index = text.IndexOf("(newline)", indexLast + 1);
                                    }
                                }
                                text = text.Replace("(newline)", System.Environment.NewLine);
                                txtdescription.Text = txtdescription.Text + text;
                                // Selects the appended description so that the font and colour set
                                // after this branch apply only to it.
                                txtdescription.Select(txtdescription.Text.Length - (text.Length - newlineCount), text.Length - newlineCount);
                            }
                            else
                            {


                                // The German description of the short layout is field 10.
                                string text = (tweakline[10]);
                                int newlineCount = 0;
                                int indexLast = 0;
                                int index = text.IndexOf("(newline)", 0);
                                if (index > 0)
                                {
                                    while (index > indexLast)
                                    {
                                        newlineCount++;
                                        indexLast = index;
                                        index = text.IndexOf("(newline)", indexLast + 1);
                                    }
                                }
                                text = text.Replace("(newline)", System.Environment.NewLine);
                                txtdescription.Text = txtdescription.Text + text;
                                txtdescription.Select(txtdescription.Text.Length - (text.Length - newlineCount), text.Length - newlineCount);
                            }
                        }
                        else
                        {
                            if (!german)
                            {
                                // Long layout English description sits at 9+5(n-1), for example
                                // field 14 with two values. The German one sits at 11+5(n-1).
                                string text = tweakline[9 + ((valueCount - 1) * 5)];
                                int newlineCount = 0;
                                int indexLast = 0;
                                int index = text.IndexOf("(newline)", 0);
                                if (index > 0)
                                {
                                    while (index > indexLast)
                                    {
                                        newlineCount++;
                                        indexLast = index;
                                        index = text.IndexOf("(newline)", indexLast + 1);
                                    }
                                }
                                text = text.Replace("(newline)", System.Environment.NewLine);
                                txtdescription.Text = txtdescription.Text + text;
                                txtdescription.Select(txtdescription.Text.Length - (text.Length - newlineCount), text.Length - newlineCount);


                            }
                            else
                            {



                                string text = (tweakline[11 + ((valueCount - 1) * 5)]);
                                int newlineCount = 0;
                                int indexLast = 0;
                                int index = text.IndexOf("(newline)", 0);
                                if (index > 0)
                                {
                                    while (index > indexLast)
                                    {
                                        newlineCount++;
                                        indexLast = index;
                                        index = text.IndexOf("(newline)", indexLast + 1);
                                    }
                                }
                                text = text.Replace("(newline)", System.Environment.NewLine);
                                txtdescription.Text = txtdescription.Text + text;
                                txtdescription.Select(txtdescription.Text.Length - (text.Length - newlineCount), text.Length - newlineCount);

                            }



                        }
                        // Sets the regular font and black colour on the description that was just
                        // selected.
                        if (OSid == 1)
                        {
                            txtdescription.SelectionFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
                        }
                        else
                        {
                            txtdescription.SelectionFont = new Font("Calibri", 9, FontStyle.Regular);
                        }
                        txtdescription.SelectionColor = Color.Black;
                    }
                    else
                    {
                        txtdescription.Text = "";
                    }
                }
                else
                {
                    // Top-level category nodes leave the box empty.
                    txtdescription.Text = null;

                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Runs after any node's check state changes, including changes made by code such as
        /// profile loading.
        /// </summary>
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Category nodes are not allowed to stay checked. Unchecking one raises this handler
            // again with Checked false, and that second call changes nothing.
            if (e.Node.Level == 0)
            {
                if (e.Node.Checked == true)
                {
                    e.Node.Checked = false;
                }
            }
            // Unchecking the node for record 83 also unchecks every node for record 89, so record
            // 89 is never left checked without record 83.
            if (e.Node.Name == "83")
            {
                if (e.Node.Checked == false)
                {
                    for (int v = 0; v < tvTweaks.Nodes.Count; v++)
                    {
                        for (int a = 0; a < tvTweaks.Nodes[v].Nodes.Count; a++)
                        {
                            if (tvTweaks.Nodes[v].Nodes[a].Name == "89")
                            {
                                tvTweaks.Nodes[v].Nodes[a].Checked = false;
                            }
                        }
                    }

                }
            }
            // Processes pending window messages so the tree redraws while many check changes run
            // one after another.
            Application.DoEvents();
        }
        /// <summary>
        /// Writes the enable data of record index, or its disable data when disable is true, to the
        /// registry. The value kind is chosen from the record's kind code. Writing with
        /// Registry.SetValue creates the key if it is missing. Failures are caught and shown
        /// instead of being passed to the caller.
        /// </summary>
        private void EnableRegTweak(int index, bool disable)
        {
            string[] tweak = tweaks[index].Split(";".ToCharArray());

            try
            {
                if (tweak.Length > 12)
                {

                    // Each value group in the long layout is written in order. If a write fails,
                    // the loop ends and the values already written stay written.
                    int valueCount = Int32.Parse(tweak[0], CultureInfo.InvariantCulture);
                    for (int i = 0; i < valueCount; i++)
                    {
                        // The log line is written once per record, using the English name found
                        // after the last value group.
                        if (i == 0)
                        {
                            if (!disable)
                            {
                                Log("Enabled Tweak: " + tweak[8 + (5 * (valueCount - 1))]);
                            }
                            else
                            {
                                Log("Disabled Tweak: " + tweak[8 + (5 * (valueCount - 1))]);
                            }
                        }
                        string data = "";
                        if (!disable)
                        {
                            // Field 6+5i holds the enable data and field 5+5i holds the disable
                            // data, as used by the check in LoadTreeView.
                            data = (tweak[6 + (5 * i)]);


                        }
                        else
                        {
                            data = (tweak[5 + (5 * i)]);

                        }

                        // Kind codes: 1 Binary, 2 DWord, 3 ExpandString, 4 MultiString, 5 QWord, 6
                        // String. Any other code writes nothing.
                        if (tweak[7 + (5 * i)] == "1")
                        {
                            // Binary data is written as one byte parsed from the whole string as a
                            // decimal number, so "1" becomes {1}. A value above 255 throws an
                            // OverflowException, which ends up in the message box below.
                            byte[] b = { Convert.ToByte(data, CultureInfo.InvariantCulture) };

                            Registry.SetValue((tweak[3 + (5 * i)]), tweak[4 + (5 * i)], b, RegistryValueKind.Binary);

                        }
                        else if (tweak[7 + (5 * i)] == "2")
                        {
                            // The string is passed as it is together with the kind, so any numeric
                            // conversion is left to Registry.SetValue, which throws if the text
                            // cannot be converted.
                            Registry.SetValue((tweak[3 + (5 * i)]), tweak[4 + (5 * i)], data, RegistryValueKind.DWord);
                        }
                        else if (tweak[7 + (5 * i)] == "3")
                        {
                            Registry.SetValue((tweak[3 + (5 * i)]), tweak[4 + (5 * i)], data, RegistryValueKind.ExpandString);

                        }
                        else if (tweak[7 + (5 * i)] == "4")
                        {
                            // A multi-string value is written with the data as its only string.
                            Registry.SetValue((tweak[3 + (5 * i)]), tweak[4 + (5 * i)], new string[] { data }, RegistryValueKind.MultiString);
                        }
                        else if (tweak[7 + (5 * i)] == "5")
                        {
                            Registry.SetValue((tweak[3 + (5 * i)]), tweak[4 + (5 * i)], data, RegistryValueKind.QWord);
                        }
                        else if (tweak[7 + (5 * i)] == "6")
                        {
                            Registry.SetValue((tweak[3 + (5 * i)]), tweak[4 + (5 * i)], data, RegistryValueKind.String);
                        }
                    }

                }
                else
                {
                    // In the short layout, [5] holds the enable data and [4] the disable data,
                    // with key [2], value name [3] and kind [7].
                    string data = "";
                    if (!disable)
                    {
                        data = (tweak[5]);
                        Log("Enabled Tweak: " + tweak[6]);
                    }
                    else
                    {
                        data = (tweak[4]);
                        Log("Disabled Tweak: " + tweak[6]);
                    }

                    if (tweak[7] == "1")
                    {
                        // The same single-byte rule applies here as in the long layout.
                        byte[] b = { Convert.ToByte(data, CultureInfo.InvariantCulture) };

                        Registry.SetValue((tweak[2]), tweak[3], b, RegistryValueKind.Binary);

                    }
                    else if (tweak[7] == "2")
                    {
                        Registry.SetValue((tweak[2]), tweak[3], data, RegistryValueKind.DWord);
                    }
                    else if (tweak[7] == "3")
                    {
                        Registry.SetValue((tweak[2]), tweak[3], data, RegistryValueKind.ExpandString);

                    }
                    else if (tweak[7] == "4")
                    {
                        Registry.SetValue((tweak[2]), tweak[3], new string[] { data }, RegistryValueKind.MultiString);
                    }
                    else if (tweak[7] == "5")
                    {
                        Registry.SetValue((tweak[2]), tweak[3], data, RegistryValueKind.QWord);
                    }
                    else if (tweak[7] == "6")
                    {
                        Registry.SetValue((tweak[2]), tweak[3], data, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing-rights failure is shown only once, for as long as
                // missingRightsErrorShown stays true. This way a batch of tweaks produces a single
                // warning instead of one per tweak.
                if (ex.GetType().ToString() == "System.UnauthorizedAccessException")
                {
                    if (!missingRightsErrorShown)
                    {
                        if (!german)
                        {
                            MessageBox.Show("You need administrator rights to apply the chosen tweak(s)!");

                        }
                        else
                        {
                            MessageBox.Show("Sie benötigen Administratorrechte um die gewählten Tweaks zu speichern");
                        }
                        missingRightsErrorShown = true;
                    }
                }
                else
                {
                    // Every other failure is shown and also logged together with its source.
                    MessageBox.Show(ex.Message);
                    Log("Error: " + ex.Message + " Source: " + ex.Source);
                }
            }

        }
        /// <summary>
        /// Formats a byte count with binary units, rounded to two decimals and using "." as the
        /// decimal mark. Negative counts fall into the bytes branch. Counts of 1024^4 bytes or more
        /// match no branch and return an empty string.
        /// </summary>
        private static String GetFlexFilesize(long fileLength)
        {

            // A file has less than 1024 bytes
            // return with some simple math the filesize
            // and pass the right byte name next to it
            if (fileLength < 1024)
            {

                return fileLength.ToString(CultureInfo.InvariantCulture) + " B";
            }


            // A file has at least 1024 bytes and is less than
            // ((1024 * 1024) Bytes) then go ahead and do the math
            // for Kilobytes
            else if (1024 <= fileLength && fileLength < Math.Pow(1024, 2))
            {

                // Example: 1536 bytes divided by 1024 gives 1.5, which is returned as "1.5 KB".
                double roundedSize = Math.Round((fileLength / Math.Pow(1024, 1)), 2);

                return roundedSize.ToString(CultureInfo.InvariantCulture) + " KB";
            }

            // A file has at least 1048576 Bytes ((1024 * 1024) Bytes)
            // and is less than 1073741824 Bytes (1024 * 1024 * 1024)
            // Megabytes
            else if (Math.Pow(1024, 2) <= fileLength && fileLength < Math.Pow(1024, 3))
            {

                // Example: 5,000,000 bytes divided by 1,048,576 is about 4.768, which rounds to
                // "4.77 MB".
                double roundedSize = Math.Round((fileLength / Math.Pow(1024, 2)), 2);

                return roundedSize.ToString(CultureInfo.InvariantCulture) + " MB";

            }

            // A file has at least 1024 MB
            // and is less than (1024 * 1024 * 1024 * 1024) Bytes
            // Gigabytes
            else if (Math.Pow(1024, 3) <= fileLength && fileLength < Math.Pow(1024, 4))
            {

                return Math.Round((fileLength / Math.Pow(1024, 3)), 2).ToString(CultureInfo.InvariantCulture) + " GB";

            }

            // This is reached only for counts at or above 1024^4 bytes.
            return "";
        }
    }
}
