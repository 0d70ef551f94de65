using System;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Obnevio.Configuration
{
    /// <summary>
    /// The state of the system's FIPS policy (only FIPS-validated algorithms allowed), the
    /// product's override of it (value "FIPSOverride" under HKLM\<see cref="FIPSKeyPath"/>), and
    /// scopes in which legacy decryption may use a non-FIPS algorithm.
    /// </summary>
    public static class FIPSUtil
    {
        [ThreadStatic]
        private static int decryptionOverrides;

        /// <summary>
        /// The registry key (under HKEY_LOCAL_MACHINE) that holds the product's FIPS settings.
        /// </summary>
        public static string FIPSKeyPath { get; set; }

        /// <summary>
        /// True while the system policy allows only FIPS algorithms and the product does not
        /// override it.
        /// </summary>
        public static bool IsFipsEnabled
        {
            get { return CryptoConfig.AllowOnlyFipsAlgorithms && !IsFipsOverriden; }
        }

        public static bool IsFipsOverriden { get; private set; }

        /// <summary>
        /// True on this thread inside a <see cref="OverrideForDecryptions"/> scope.
        /// </summary>
        public static bool OverrideForDecryption
        {
            get { return decryptionOverrides > 0; }
        }

        /// <summary>
        /// Opens a scope, on this thread, in which data written by older versions may be decrypted
        /// with the algorithms they used; disposing it closes the scope.
        /// </summary>
        public static IDisposable OverrideForDecryptions()
        {
            decryptionOverrides++;
            return new DecryptionScope();
        }

        /// <summary>
        /// Reads the product's override setting; a non-empty value other than "0" overrides the
        /// system policy.
        /// </summary>
        private static void CheckFipsOverride()
        {
            if (string.IsNullOrEmpty(FIPSKeyPath))
                return;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FIPSKeyPath, false))
            {
                string value = key == null ? null : Convert.ToString(key.GetValue("FIPSOverride"));
                IsFipsOverriden = !string.IsNullOrEmpty(value) && value != "0";
            }
        }

        private sealed class DecryptionScope : IDisposable
        {
            private bool disposed;

            public void Dispose()
            {
                if (!this.disposed)
                {
                    this.disposed = true;
                    decryptionOverrides--;
                }
            }
        }
    }
}
