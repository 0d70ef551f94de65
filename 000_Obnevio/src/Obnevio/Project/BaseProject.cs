using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Obnevio.Project
{
    public delegate void StringEventHandler(object source, StringArgs e);

    /// <summary>
    /// The application as the framework sees it: its name and culture, its commands and layouts,
    /// the status message and the reporting of errors to the user.
    /// </summary>
    public static class BaseProject
    {
        private static readonly CommandCollection commandManager = new CommandCollection();
        private static readonly LayoutManager layoutManager = new LayoutManager();
        private static readonly MenuSystem menuSystem = new MenuSystem();
        private static readonly ToolbarSystem toolbarSystem = new ToolbarSystem();
        private static string name;
        private static string defaultStatusMessage = string.Empty;
        private static string activeCultureName;

        /// <summary>Raised for every error reported through ShowErrorMessage; a handler may show it its own way.</summary>
        public static event ErrorHandler ShowError;

        public static event StringEventHandler ApplicationStatusMessageChanged;

        public static CommandCollection CommandManager
        {
            get { return commandManager; }
        }

        /// <summary>The application's settings, by section.</summary>
        public static Settings Settings { get; } = new Settings();

        public static LayoutManager LayoutManager
        {
            get { return layoutManager; }
        }

        public static MenuSystem MenuSystem
        {
            get { return menuSystem; }
        }

        public static ToolbarSystem ToolbarSystem
        {
            get { return toolbarSystem; }
        }

        /// <summary>The application's name, as shown in captions: the product name unless set.</summary>
        public static string Name
        {
            get { return name ?? Application.ProductName; }
            set { name = value; }
        }

        /// <summary>The folder of the running program, with a trailing separator.</summary>
        public static string ExecutingPath
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? typeof(BaseProject).Assembly;
                return Path.GetDirectoryName(entry.Location) + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>The form of the application that is active, else its first open form.</summary>
        public static Form ActiveForm
        {
            get { return Form.ActiveForm ?? (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null); }
        }

        /// <summary>The culture the user interface shows; the current UI culture unless set.</summary>
        public static string ActiveCultureName
        {
            get { return activeCultureName ?? CultureInfo.CurrentUICulture.Name; }
        }

        /// <summary>Makes the culture the one the user interface shows, on this thread and those that call SetThreadCulture.</summary>
        public static void SetActiveCulture(string cultureName)
        {
            activeCultureName = cultureName;
            SetThreadCulture();
        }

        /// <summary>Gives the current thread the active culture.</summary>
        public static void SetThreadCulture()
        {
            if (string.IsNullOrEmpty(activeCultureName))
                return;
            CultureInfo culture = CultureInfo.GetCultureInfo(activeCultureName);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        public static string DefaultStatusMessage
        {
            get { return defaultStatusMessage; }
            set { defaultStatusMessage = value ?? string.Empty; }
        }

        /// <summary>Shows the message in the status bar.</summary>
        public static void SetStatusMessage(object source, string message)
        {
            ApplicationStatusMessageChanged?.Invoke(source, new StringArgs(message ?? DefaultStatusMessage));
        }

        /// <summary>Puts the default message back in the status bar.</summary>
        public static void SetStatusMessage()
        {
            SetStatusMessage(null, DefaultStatusMessage);
        }

        public static void ShowErrorMessage(Exception exception)
        {
            ShowErrorMessage(exception, true);
        }

        /// <summary>
        /// Reports the error to the ShowError handlers; with none, shows it in a message box (with
        /// the inner exceptions' messages when showDetails is set).
        /// </summary>
        public static void ShowErrorMessage(Exception exception, bool showDetails)
        {
            string message = exception.Message;
            if (showDetails)
                for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
                    message += Environment.NewLine + inner.Message;
            Report(message, exception.HResult);
        }

        public static void ShowErrorMessage(string message)
        {
            Report(message, 0);
        }

        public static void ShowErrorMessage(string message, Exception exception)
        {
            ShowErrorMessage(message, exception, true);
        }

        public static void ShowErrorMessage(string message, Exception exception, bool showDetails)
        {
            ShowErrorMessage(new ApplicationException(message, exception), showDetails);
        }

        private static void Report(string message, int errorId)
        {
            ErrorHandler handler = ShowError;
            if (handler != null)
                handler(null, new ErrorEventArgs(message, errorId, false));
            else
                MessageBox.Show(ActiveForm, message, Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
