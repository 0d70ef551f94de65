using System;
using System.Text;
using System.Resources;
using System.Globalization;

namespace Obnevio
{
    /// <summary>
    /// Maps Components error codes to localized text held in the "Obnevio.CrError" resources,
    /// keyed by the CrErrorEnum member name.
    /// </summary>
    public class CrError
    {
        private static System.Resources.ResourceManager m_RM;
        private static CultureInfo culture = null;

        private static ResourceManager ResourceManager
        {
            get
            {
                // Built lazily on first use. Two threads racing here can each create a manager,
                // and the last one assigned wins.
                if (m_RM == null)
                {
                    m_RM = new ResourceManager("Obnevio.CrError", typeof(CrError).Assembly);
                }
                return m_RM;
            }
        }

        /// <summary>
        /// Gets or sets the culture for the Workflow error message.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return CrError.culture; }
            set { CrError.culture = value; }
        }

        /// <summary>
        /// Gets the error string associated with the Workflow Client error code.
        /// </summary>
        /// <param name="errorcode">Workflow Client error code</param>
        /// <returns>Error string</returns>
        public static string GetErrorString(Obnevio.CrErrorEnum errorcode)
        {
            // GetName returns null for a value with no enum member, so the ToString call below
            // throws and the catch turns that into an empty string.
            string enumName = System.Enum.GetName(typeof(CrErrorEnum), errorcode);
            try
            {
                return ResourceManager.GetString(enumName.ToString(), Culture);
            }
            catch (Exception)
            {
            }
            // Reached when the lookup throws; a key missing from the resources instead returns
            // null from GetString.
            return string.Empty;
        }

        /// <summary>
        /// Gets the error string associated with the Workflow Client error code.
        /// </summary>
        /// <param name="errorcode">Workflow Client error code</param>
        /// <returns>Error string</returns>
        public static string GetErrorString(int errorcode)
        {
            // Takes the raw code already offset-free, for example 5 rather than the full HRESULT;
            // an undefined value ends in an empty string.
            string enumName = System.Enum.GetName(typeof(CrErrorEnum), errorcode);
            try
            {
                return ResourceManager.GetString(enumName.ToString(), Culture);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
