/*
 * Walks the rows of a cleaner list view and sends each checked row to one clear routine. The row
 * is matched by its display text, in English or German, and where the same text serves several
 * groups, also by its group's Tag. Each routine gets the row index, a running byte total passed by
 * ref and the analyze flag. With analyze set, the final total goes to lCleanSpace under a
 * "Garbage" or "Müll" prefix. Otherwise it goes to lCleanedSpace under "Cleaned" or "Gelöscht".
 * The german field picks the prefix.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Principal;
using Microsoft.Win32;
 
namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the total after a run with analyze false, prefixed "Cleaned: " or "Gelöscht: ".
        /// </summary>
        private Label lCleanedSpace;
        /// <summary>
        /// Tracks progress over every row of lCleaner; its Maximum is set to the row count at the
        /// start of each run and its Value is put back to 0 at the end.
        /// </summary>
        private ProgressBar pbCleaner;
        /// <summary>
        /// Shows the total after a run with analyze set, prefixed "Garbage: " or "Müll: "; it is
        /// blanked at the start of such a run so an old figure does not stay up while scanning.
        /// </summary>
        private Label lCleanSpace;
        /// <summary>
        /// Holds the cleaner entries; a row's Text and Checked state and its Group.Tag pick what
        /// Cleaner does with it.
        /// </summary>
        private ListView lCleaner;
        /// <summary>
        /// When true, the result labels get German prefixes; the row matching below accepts both
        /// languages regardless of this flag.
        /// </summary>
        private bool german;
        /// <summary>
        /// Picks the mode of a run: it chooses which label gets the total and is handed unchanged
        /// to every clear routine.
        /// </summary>
        private bool analyze;

        /// <summary>
        /// Sums bytes into one long shared by ref with the routines that take it, so the figure
        /// shown at the end is the sum over all checked rows handled by those routines.
        /// </summary>
        private void Cleaner()
        {
            // the cleaner thread scans and deletes; it hands each change of the controls to the window's thread
            long numberOfBytes = 0;
            // Only the analyze mode blanks its label here; lCleanedSpace keeps its old text until
            // the end of a clean run.
            if (analyze == true)
            {
                Invoke(new MethodInvoker(delegate { lCleanSpace.Text = null; }));
            }
            // The Maximum equals the number of rows, not the number of checked rows, because the
            // loop below steps the bar once for every row.
            Invoke(new MethodInvoker(delegate { pbCleaner.Maximum = lCleaner.Items.Count; }));
            // Items.Count is read again on each pass, so the loop follows the current size of the
            // list.
            for (int i = 0; i < lCleaner.Items.Count; i++)
            {
                // This step runs before the Checked test, so unchecked rows also move the bar.
                // After the last row, Value equals Maximum only if Value was 0 when the run began.
                // The reset at the end of the method keeps that true for the next run. Example:
                // with 40 rows and 3 checked, the bar still takes 40 steps.
                Invoke(new MethodInvoker(delegate { pbCleaner.Value += 1; }));
 
                // Rows whose text matches none of the branches below are passed over without any
                // effect, apart from the progress step and column resize.
                if (lCleaner.Items[i].Checked)
                {
                    // The chain is tested top to bottom and stops at the first match. A text-only
                    // branch placed above a text-and-tag branch with the same text would take
                    // every such row.
                    if (lCleaner.Items[i].Text == "Terminal Server Cache")
                    {
                        // The row index i lets the routine address this row in lCleaner;
                        // numberOfBytes is passed by ref, so whatever the routine adds carries on
                        // into the next row.
                        ClearTerminalServerCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Website Cache" || lCleaner.Items[i].Text == "Webseiten Cache")
                    {
                        ClearWebsiteCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Burning Cache" || lCleaner.Items[i].Text == "Brenn-Cache")
                    {
                        ClearBurningCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "General Cache" || lCleaner.Items[i].Text == "Allgemeiner Cache")
                    {
                        ClearGeneralCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Temporary User Files" || lCleaner.Items[i].Text == "Temporäre Benutzerdateien")
                    {
                        ClearUserTemp(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Flash Player Cache")
                    {
                        ClearFlashPlayerChache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Apple Cookies")
                    {
                        ClearAppleCookies(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Flash Player Cookies")
                    {
                        ClearFlashCookies(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Office History" || lCleaner.Items[i].Text == "Office Verlauf")
                    {
                        ClearOfficeHistory(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Sticky Notes" || lCleaner.Items[i].Text == "Kurznotizen")
                    {
                        ClearStickyNotes(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Compatibility Cache" || lCleaner.Items[i].Text == "Kompatibilitätscache")
                    {
                        ClearIECompatCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "DAEMON Tools Cache (+History)" || lCleaner.Items[i].Text == "DAEMON Tools Cache (+Verlauf)")
                    {
                        ClearDaemonToolsCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Temporary Windows Files" || lCleaner.Items[i].Text == "Temporäre Windowsdateien")
                    {
                        ClearWindowsTemp(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Logs")
                    {
                        ClearWindowsLogs(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Prefetch")
                    {
                        ClearWindowsPrefetch(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Downloaded Program Files" || lCleaner.Items[i].Text == "Heruntergeladene Programmdateien")
                    {
                        ClearDownloadedProgFiles(i, ref numberOfBytes, analyze);
                    }
                     else if (lCleaner.Items[i].Text == "Downloaded Installations" || lCleaner.Items[i].Text == "Heruntergeladene Installationen")
                    {
                        ClearDownloadedInstallations(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "ATI Driver Cache" || lCleaner.Items[i].Text == "ATI Treiber-Cache")
                    {
                        ClearATIDriverCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "NVIDIA Driver Cache" || lCleaner.Items[i].Text == "NVIDIA Treiber-Cache")
                    {
                        ClearNVIDIADriverCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Windows Update Cache")
                    {
                        ClearWindowsUpdate(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Recent History" || lCleaner.Items[i].Text == "Verlauf")
                    {
                        // Rows with this text are split by their group's Tag. The Tag is read
                        // through ToString, so such rows need a group whose Tag is set. A tag
                        // other than "cr", "chromium" or "win" leads to no call.
                        if (lCleaner.Items[i].Group.Tag.ToString() == "cr")
                        {
                            ClearHistoryChrome(i, ref numberOfBytes, analyze);
                        }
                        else if (lCleaner.Items[i].Group.Tag.ToString() == "chromium")
                        {
                            ClearHistoryChromium(i, ref numberOfBytes, analyze);
                        }
                        else if (lCleaner.Items[i].Group.Tag.ToString() == "win")
                        {
                            ClearRecentHistory(i, ref numberOfBytes, analyze);
                        }
                    }
                    else if (lCleaner.Items[i].Text == "Thumbnails" && lCleaner.Items[i].Group.Tag.ToString() == "cr")
                    {
                        ClearThumbnailsChrome(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Thumbnails" && lCleaner.Items[i].Group.Tag.ToString() == "chromium")
                    {
                        ClearThumbnailsChromium(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Cookies" && lCleaner.Items[i].Group.Tag.ToString() == "ie")
                    {
                        // Three "Cookies" branches share the text and differ only by tag ("ie",
                        // "cr", "chromium"); any other tag leaves the row without a call.
                        ClearIECookies(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Cookies" && lCleaner.Items[i].Group.Tag.ToString() == "cr")
                    {
                        ClearCookiesChrome(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Cookies" && lCleaner.Items[i].Group.Tag.ToString() == "chromium")
                    {
                        ClearCookiesChromium(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Firefox Crash Reports" || lCleaner.Items[i].Text == "Firefox Fehlerberichte")
                    {
                        ClearFFCrashReports(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "OpenOffice Temporary Files" || lCleaner.Items[i].Text == "OpenOffice temporäre Dateien")
                    {
                        ClearOpenOfficeTemporaryFiles(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "TeraCopy History" || lCleaner.Items[i].Text == "TeraCopy Verlauf")
                    {
                        ClearTeraCopyHistory(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Adobe Update Cache")
                    {
                        ClearAdobeUpdateCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "O&O Defrag Reports" || lCleaner.Items[i].Text == "O&O Defrag Berichte")
                    {
                        ClearOODefragReports(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Firefox User Cache" || lCleaner.Items[i].Text == "Firefox Benutzer Cache")
                    {
                        ClearFFUserCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Firefox Update Cache")
                    {
                        ClearFFUpdateCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Recycle Bin" || lCleaner.Items[i].Text == "Papierkorb")
                    {
                        ClearRecycler(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Temporary Internet Files" || lCleaner.Items[i].Text == "Temporäre Internetdateien")
                    {
                        // As with "Recent History", the text alone enters this branch and the tag
                        // then picks one of five routines ("ie", "cr", "chromium", "op", "sa");
                        // any other tag does nothing.
                        if (lCleaner.Items[i].Group.Tag.ToString() == "ie")
                        {
                            ClearTempInternetFiles(i, ref numberOfBytes, analyze);
                        }
                        else if (lCleaner.Items[i].Group.Tag.ToString() == "cr")
                        {
                            ClearTempInternetFilesChrome(i, ref numberOfBytes, analyze);
                        }
                        else if (lCleaner.Items[i].Group.Tag.ToString() == "chromium")
                        {
                            ClearTempInternetFilesChromium(i, ref numberOfBytes, analyze);
                        }
                        else if (lCleaner.Items[i].Group.Tag.ToString() == "op")
                        {
                            ClearTempInternetFilesOpera(i, ref numberOfBytes, analyze);
                        }
                        else if (lCleaner.Items[i].Group.Tag.ToString() == "sa")
                        {
                            ClearTempInternetFilesSafari(i, ref numberOfBytes, analyze);
                        }
                    }
                    else if (lCleaner.Items[i].Text == "Internet History" || lCleaner.Items[i].Text == "Internet Verlauf")
                    {
                        ClearIEHistory(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Apple Installer Cache")
                    {
                        ClearAppleInstallerCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Antivir Logs")
                    {
                        ClearAntivirLogs(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Antivir Reports" || lCleaner.Items[i].Text == "Antivir Berichte")
                    {
                        ClearAntivirReports(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Antivir Temporary Files" || lCleaner.Items[i].Text == "Antivir temporäre Dateien")
                    {
                        ClearAntivirTemp(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "DVD Shrink Analysis Results" || lCleaner.Items[i].Text == "DVD Shrink Analyseergebnisse")
                    {
                        ClearDVDShrinkAnalysisResults(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "3DMark Vantage Cache")
                    {
                        Clear3DMarkVantageCache(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Ad-Aware Logs")
                    {
                        ClearAdAwareLogs(i, ref numberOfBytes, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Visual Studio 2008 Verlauf" || lCleaner.Items[i].Text == "Visual Studio 2008 History")
                    {
                        // This routine and the five after it get no byte total, so rows handled by
                        // them add nothing to the figure shown at the end of the run.
                        ClearVisualStudioHistory(i, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Datei öffnen-/speichern Dialog Verlauf" || lCleaner.Items[i].Text == "Open-/Save Dialogs' History")
                    {
                        ClearOpenSaveFileDialogHistory(i, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Registry Editor Verlauf" || lCleaner.Items[i].Text == "Registry Editor History")
                    {
                        ClearRegEditHistory(i, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Windows Media Player Verlauf" || lCleaner.Items[i].Text == "Windows Media Player History")
                    {
                        ClearMediaPlayerHistory(i, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Hintergrundbilder Verlauf" || lCleaner.Items[i].Text == "Wallpaper History")
                    {
                        ClearWallpaperHistory(i, analyze);
                    }
                    else if (lCleaner.Items[i].Text == "Autovervollständigung" || lCleaner.Items[i].Text == "Autocomplete")
                    {
                        ClearIEAutoComplete(i, analyze);
                    }
                    // Runs once after each checked row, whether or not a branch matched, so the
                    // column widths track the list's content as the run goes on.
                    Invoke(new MethodInvoker(delegate { lCleaner.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent); }));
                }
            }
            // Putting the bar back to 0 keeps the step-per-row counting above within Maximum on
            // the next run.
            Invoke(new MethodInvoker(delegate { pbCleaner.Value = 0; }));
            if (analyze == true)
            {
                // In this mode the total is formatted on the worker thread before the Invoke, so
                // the delegate only sets the text.
                string flexFileSize = GetFlexFilesize(numberOfBytes);
                // The german field picks only the prefix; the formatted size from GetFlexFilesize
                // is the same in both languages.
                if (german == true)
                {
                    Invoke(new MethodInvoker(delegate { lCleanSpace.Text = "Müll: " + flexFileSize; }));
                }
                else
                {
                    Invoke(new MethodInvoker(delegate { lCleanSpace.Text = "Garbage: " + flexFileSize; }));
                }
            }
            else
            {
                // In clean mode the formatting call sits inside each delegate, so GetFlexFilesize
                // runs on the window's thread here. The analyze branch runs it on the worker
                // thread instead.
                if (german == true)
                {
                    Invoke(new MethodInvoker(delegate { lCleanedSpace.Text = "Gelöscht: " + GetFlexFilesize(numberOfBytes); }));
                }
                else
                {
                    Invoke(new MethodInvoker(delegate { lCleanedSpace.Text = "Cleaned: " + GetFlexFilesize(numberOfBytes); }));
                }
            }
        }
    }
}
