/*
 * Reads a server's version text, serial number, license regime and ports through the LFSO90Lib COM
 * API and packages them as an LFServerInformation. Create first looks the server up by name. If
 * that throws and ConnectionManager.CreateWithSSL is set to true, it retries with the SSL lookup;
 * otherwise the original exception is rethrown. The constructor turns the free-form version text
 * into a numeric Version. The COM server object is released in a finally block on every path.
 */
using System;
using System.Text.RegularExpressions;
using Obnevio.Connection.Lfso;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso
{
    public class LFServerInformation
    {
        /// <summary>
        /// FullVersion keeps the raw text, while Version holds only the major.minor pair parsed
        /// from it; Port and SecurePort are not set here and stay 0 unless Create assigns them.
        /// </summary>
        internal LFServerInformation(string versionString, string serial, LFLicenseRegime regime)
        {
            this.FullVersion = versionString;
            this.Serial = serial;
            this.Regime = regime;

            try
            {
                // Picks the first two numbers after the word Server, in any letter case. For
                // example, text containing "server 10.4" gives groups "10" and "4".
                string pattern = @"Server (\d+)\.(\d+)";
                Match m = Regex.Match(versionString, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (m != null && m.Groups.Count == 3)
                {
                    // FullVersion was stored before this point, so reusing the parameter for the
                    // "major.minor" string leaves it unchanged.
                    versionString = string.Format("{0}.{1}", m.Groups[1], m.Groups[2]);
                    Version = new Version(versionString);
                }
                else
                {
                    Version = new Version(8, 0, 0, 0);
                }
            }
            catch (Exception e)
            {
                Version = new Version(8, 0, 0, 0);
                // A parse failure is reported as a diagnostic and is not thrown, so construction
                // still succeeds.
                Obnevio.ExceptionHandler.DiagnosticException(e);
            }
        }

        public Version Version { get; set; }

        public string FullVersion { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// Filled from the COM server's SSLPort by Create.
        /// </summary>
        public int SecurePort { get; set; }

        public int Port { get; set; }

        public LFLicenseRegime Regime { get; set; }

        public static LFServerInformation Create(string serverName)
        {
            LFSO90Lib.ILFApplication lfApp = new LFApplicationClass();

            LFSO90Lib.ILFServer server = null;

            try
            {
                server = lfApp.GetServerByName(serverName);
                LFLicenseRegime lfLicenseRegime = LFLicenseRegime.Unknown;
                // Maps the COM license enum to the library's own enum; any other value stays
                // Unknown.
                switch (server.LicenseRegime)
                {
                    case License_Regime.LRG_AVANTE:
                        lfLicenseRegime = LFLicenseRegime.Avante;
                        break;
                    case License_Regime.LRG_CLASSIC:
                        lfLicenseRegime = LFLicenseRegime.Classic;
                        break;
                    case License_Regime.LRG_RIO:
                        lfLicenseRegime = LFLicenseRegime.Rio;
                        break;
                    default:
                        break;
                }
                LFServerInformation lfServerInformation = new LFServerInformation(server.Version, server.Serial, lfLicenseRegime);
                lfServerInformation.Port = server.ListeningPort;
                lfServerInformation.SecurePort = server.SSLPort;
                return lfServerInformation;
            }
            catch (Exception e)
            {
                // Adds the server name to the exception's Data so it travels with the rethrown
                // exception.
                e.Data["ServerName"] = serverName;
                try
                {
                    if (server != null)
                    {
                        // Releases the failed lookup's COM object and clears the variable, so the
                        // finally block does not release it a second time.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                        server = null;
                    }

                    // The SSL lookup runs only when CreateWithSSL has a value and that value is
                    // true.
                    if (ConnectionManager.CreateWithSSL.HasValue && ConnectionManager.CreateWithSSL.Value)
                    {
                        server = lfApp.GetSSLServerByName(serverName);
                        LFLicenseRegime lfLicenseRegime = LFLicenseRegime.Unknown;
                        switch (server.LicenseRegime)
                        {
                            case License_Regime.LRG_AVANTE:
                                lfLicenseRegime = LFLicenseRegime.Avante;
                                break;
                            case License_Regime.LRG_CLASSIC:
                                lfLicenseRegime = LFLicenseRegime.Classic;
                                break;
                            case License_Regime.LRG_RIO:
                                lfLicenseRegime = LFLicenseRegime.Rio;
                                break;
                            default:
                                break;
                        }
                        LFServerInformation lfServerInformation = new LFServerInformation(server.Version, server.Serial, lfLicenseRegime);
                        lfServerInformation.Port = server.ListeningPort;
                        lfServerInformation.SecurePort = server.SSLPort;
                        return lfServerInformation;
                    }
                }
                catch (Exception e1)
                {
                    e1.Data["ServerName"] = serverName;
                    // If the SSL attempt also fails, its own exception propagates instead of the
                    // first one.
                    throw;
                }
                // Reached only when no SSL retry was made, so it rethrows the first lookup's
                // exception.
                throw;
            }
            finally
            {
                // This also runs after a successful return; the returned object holds only values
                // read before the release.
                if (server != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(server)) System.Runtime.InteropServices.Marshal.ReleaseComObject(server);
                }
            }
        }
    }
}
