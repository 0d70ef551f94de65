using System;
using System.Text;
using System.Resources;
using System.Globalization;

namespace Obnevio
{
    /// <summary>
    /// This class is intended for display purposes only,
    /// so all the error information is in one place.
    /// </summary>
    public class LfError
    {
        /// <summary>
        /// Maps repository error codes to localized text held in the "Obnevio.LfError" resources,
        /// keyed by the LfErrorEnum member name.
        /// </summary>
        private static System.Resources.ResourceManager m_RM;
        private static CultureInfo culture = null;

        private static ResourceManager ResourceManager
        {
            get
            {
                // Built lazily on first use; concurrent first calls may each construct a manager.
                if (m_RM == null)
                {
                    m_RM = new ResourceManager("Obnevio.LfError", typeof(LfError).Assembly);
                }
                return m_RM;
            }
        }

        /// <summary>
        /// Gets or sets the culture for the Workflow error message.
        /// </summary>
        public static CultureInfo Culture
        {
            // A null culture makes the resource lookup use the current UI culture.
            get { return LfError.culture; }
            set { LfError.culture = value; }
        }

        /// <summary>
        /// Gets the error string associated with the Workflow Client error code.
        /// </summary>
        /// <param name="errorcode">Workflow Client error code</param>
        /// <returns>Error string</returns>
        public static string GetErrorString(Obnevio.LfErrorEnum errorcode)
        {
            // An undefined enum value yields a null name, which throws below and ends in an empty
            // string.
            string enumName = System.Enum.GetName(typeof(LfErrorEnum), errorcode);
            try
            {
                return ResourceManager.GetString(enumName.ToString(), Culture);
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the error string associated with the Workflow Client error code.
        /// </summary>
        /// <param name="errorcode">Workflow Client error code</param>
        /// <returns>Error string</returns>
        public static string GetErrorString(int errorcode)
        {
            // The code must already have the 0x80040000 base removed; a full HRESULT matches no
            // member and returns an empty string.
            string enumName = System.Enum.GetName(typeof(LfErrorEnum), errorcode);
            try
            {
                return ResourceManager.GetString(enumName.ToString(), Culture);
            }
            catch (Exception) { }
            return string.Empty;
        }
    }
}
