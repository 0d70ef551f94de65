/*
 * Reads a numeric workflow option from the registry, preferring the current user's Options key
 * over the local machine's and falling back to a caller-supplied default.
 */
using System.Globalization;
using Microsoft.Win32;

namespace Obnevio.Workflow.Activities.Data.Runtime
{
    internal static class DataProcessUtilities
    {
        /// <summary>
        /// Reads an value from HKEY_CURRENT_USER\SOFTWARE\Obnevio\Workflow\Options\'valueName'
        /// if that doesn't exist, then it reads the value from HKEY_LOCAL_MACHINE\SOFTWARE\Obnevio\Workflow\Options\'valueName'
        /// if this value is not present, then the 'defaultValue' is returned
        /// </summary>
        public static double ReadRegistryValue(string valueName, double defaultValue)
        {
            // Each failure (a missing key, a missing value, unparsable text or any exception)
            // moves on to the next source and finally to defaultValue, so this method does not
            // throw.
            try
            {
                double result;
                //try HKEY_CURRENT_USER first
                using (RegistryKey ObnevioKey = Registry.CurrentUser.OpenSubKey(@"Software\Obnevio\Workflow\Options", false))
                {
                    if (ObnevioKey != null)
                    {
                        try
                        {
                            object value = ObnevioKey.GetValue(valueName, null);
                            if (value != null)
                            {
                                // The value is turned into text and parsed with invariant culture
                                // and NumberStyles.Any, so a DWORD 5 or a string "2.5" both parse.
                                // A user value of "abc" falls through to the machine value.
                                string valueName2 = System.Convert.ToString(value);
                                if (double.TryParse(valueName2, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) return result;
                            }
                        }
                        catch { }
                    }
                }

                //then local machine
                using (RegistryKey ObnevioKey = Registry.LocalMachine.OpenSubKey(@"Software\Obnevio\Workflow\Options", false))
                {
                    if (ObnevioKey != null)
                    {
                        try
                        {
                            object value = ObnevioKey.GetValue(valueName, null);
                            if (value != null)
                            {
                                string valueName2 = System.Convert.ToString(value);
                                if (double.TryParse(valueName2, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) return result;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }

            // Reached when neither hive yields a parsable number.
            return defaultValue;
        }

    }
}
