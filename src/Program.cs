using System;
using System.Globalization;
using System.Windows.Forms;

namespace WindowsDynamicRegistryTweaker
{
    static class Program
    {
        /// <summary>
        /// The start of Tweak Me!
        /// Options: -en (English), -de (German), -os N (Windows version: 1 XP, 2 Vista, 3 7, 4 8; detected without it)
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form1 form = new Form1();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-en")
                {
                    form.langParEn = true;
                }
                else if (args[i] == "-de")
                {
                    form.langParDeu = true;
                }
                else if (args[i] == "-os" && i + 1 < args.Length)
                {
                    form.overrideOSID = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
            }
            Application.Run(form);
        }
    }
}
