/*
 * Reads the .NET Framework setup entries under HKLM's NDP key and returns the first three
 * characters of the Version value of each entry marked installed. It checks each top-level key
 * under NDP and then each of its direct subkeys, so one framework can be listed more than once; no
 * duplicates are removed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsDynamicRegistryTweaker
{
    class FrameWorkDetector
    {
        private FrameWorkDetector() //Purely Static class
        {
        }
        public static String[] GetExistingFrameworks()
        {
            List<String> existingFrameworks = new List<string>();
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
            String[] topLevelKeyNames = rootKey.GetSubKeyNames();
            rootKey.Close();

            foreach (String key in topLevelKeyNames)
            {
                RegistryKey frameworkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key);
                String[] subKeyNames = frameworkKey.GetSubKeyNames();
                frameworkKey.Close();
                // The "-1" default stands in for a missing Install value, so only entries whose
                // Install reads as "1" are reported.
                String install = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key, "Install", "-1").ToString();
                String version;

                if (install == "1")
                {
                    version = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key, "Version", "-1").ToString();
                    // Requiring more than three characters keeps Substring(0, 3) in range:
                    // "4.8.04084" gives "4.8", while a bare "2.0" is skipped.
                    if (version != "-1" && version.Length > 3)
                    {
                        existingFrameworks.Add(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key, "Version", "-1").ToString().Substring(0, 3));
                    }
                }
                // Only one level of subkeys is visited; deeper keys are never read.
                foreach (String subKey in subKeyNames)
                {
                    install = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key + @"\" + subKey, "Install", "-1").ToString();
                    if (install == "1")
                    {
                        version = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key + @"\" + subKey, "Version", "-1").ToString();
                        if (version != "-1" && version.Length > 3)
                        {
                            existingFrameworks.Add(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\" + key + @"\" + subKey, "Version", "-1").ToString().Substring(0, 3));
                        }
                    }
                }
            }
            // Each parent key's version comes before those of its subkeys, in the order the
            // registry lists them.
            return existingFrameworks.ToArray();
        }
    }
}
