/*
 * The window's shared state and its frame: start options, OS flags, settings, panel flags, the
 * cleaner thread and drag state. Program sets the start options before the form runs. Run loads
 * the settings before building any panel, because the option boxes read them. Log may be called
 * from any thread. Dragging moves the borderless window. Closing waits for the cleaner thread,
 * then saves. The menu brings panels to the front.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using WindowsDynamicRegistryTweaker.Properties;

namespace WindowsDynamicRegistryTweaker
{
    public partial class Form1 : Form
    {
        #region State
        // start options, set by Program
        internal bool langParEn;
        internal bool langParDeu;
        internal int overrideOSID = 1337; // 1337 = detect the OS

        // 1 XP, 2 Vista, 3 7, 4 8
        int OSid;
        bool isXP;
        bool isWindows7;
        bool isWindows8;

        int[] tweaksStatusOnLoad;
        bool showRecommendationsInColour;
        bool missingRightsErrorShown;

        // settings (TweakMe!.settings)
        int AutoUpdateCheck;
        int RestorePointCreation;
        int UseColorHighlighting;
        const int defaultAutoUpdateCheck = 0;
        const int defaultRestorePointCreation = 0;
        const int defaultUseColorHighlighting = 0;

        // which big button's panel is on top
        bool tweaksOnTop;
        bool cleanerOnTop;
        bool autostartOnTop;
        bool contextOnTop;

        bool contextLoaded;
        bool lvAutorunIsLoaded;
        bool SSDPanelLoaded;

        // cleaner
        Thread thr;
        bool chromeRunningWarningShown;
        bool chromiumRunningWarningShown;
        bool ffRunningWarningShown;
        bool ieRunningWarningShown;
        bool operaRunningWarningShown;
        bool safariRunningWarningShown;

        // dragging the borderless window
        bool dragging;
        /// <summary>
        /// The press point in client coordinates, kept as the offset of the cursor within the
        /// window.
        /// </summary>
        Point dragStart;
        #endregion

        public Form1()
        {
            InitializeComponent();
        }

        public string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // Expects the assembly to carry an AssemblyTitleAttribute; with none,
                // attributes[0] throws.
                return ((AssemblyTitleAttribute)attributes[0]).Title;
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// writes a line into the log panel, from any thread
        /// </summary>
        void Log(string text)
        {
            // From another thread the call is queued with BeginInvoke, so the worker does not
            // wait, and the window's thread appends the line when it runs Log again.
            if (rtbLog.InvokeRequired)
            {
                rtbLog.BeginInvoke(new Action<string>(Log), text);
                return;
            }
            // Each line is prefixed with the 24-hour time and ends with a newline, so entries
            // never run together.
            rtbLog.AppendText(DateTime.Now.ToString("HH:mm:ss") + " " + text + Environment.NewLine);
        }

        /// <summary>
        /// loads the settings and every panel once the window is there
        /// </summary>
        void Run(object sender, EventArgs e)
        {
            // Must come first: the checkboxes below and the panel loaders depend on the loaded
            // values.
            LoadSettings();
            showRecommendationsInColour = UseColorHighlighting == 1;
            cbUseColours.Checked = showRecommendationsInColour;
            cAutoUpdate.Checked = AutoUpdateCheck == 1;
            cRestorePoint.Checked = RestorePointCreation == 1;

            LoadTweakerUI(false);
            LoadCleaner();
            LoadAutorunManager();
            LoadContextMenuManager();
            // Set only after every panel has loaded.
            SSDPanelLoaded = true;
        }

        bool gotElevatedRights()
        {
            try
            {
                // Any failure to read the current identity counts as not elevated, so callers get
                // false rather than an exception.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        void AdaptUIforXP()
        {
            pTopTweakMe.BackgroundImage = Resources.top_btn_tweakme_normal_xp;
            pTopClose.BackgroundImage = Resources.top_btn_close_normal_xp;
        }

        #region Window
        void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                dragStart = e.Location;
            }
        }

        void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                // e is relative to the window, which moves with each step, so the window moves by
                // the cursor's offset from dragStart. Example: pressed at (10,5), now at (14,8),
                // so the window moves by (4,3).
                Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
            }
        }

        void Form1_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }

        void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // the cleaner thread hands its changes to the window's thread: let it finish before the window goes
            while (thr != null && thr.IsAlive) Application.DoEvents();
            // Saved after the worker has stopped, so no run changes the cleaner list while it is
            // being saved.
            SaveSettings();
            SaveCleanerSettings();
        }

        void pTopTweakMe_Click(object sender, EventArgs e)
        {
            // The menu opens directly below the title button, at its lower-left corner.
            cMenuTopStrip.Show(pTopTweakMe, new Point(0, pTopTweakMe.Height));
        }

        void linkURL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link's visible text is started as the target.
            Process.Start(linkURL.Text);
        }
        #endregion

        #region Menu
        void BringPanelToFront(Panel panel)
        {
            panel.BringToFront();
            tweaksOnTop = false;
            cleanerOnTop = false;
            autostartOnTop = false;
            contextOnTop = false;
            // The button images are reset after the flags are cleared, so none shows as active.
            ResetButtonImagesAfterBringToFront();
        }

        void profilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BringPanelToFront(pProfiles);
        }

        void logToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BringPanelToFront(pLog);
        }

        void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BringPanelToFront(pOptions);
        }

        void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BringPanelToFront(pAbout);
        }

        void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        #endregion
    }
}
