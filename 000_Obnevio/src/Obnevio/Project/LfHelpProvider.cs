using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.Project
{
    /// <summary>What asked for help.</summary>
    public enum HelpEventSource
    {
        Unknown, Other, System, UI, Control, Designer, DesignerBusinessProcess, ExposedAPI, LaunchFromInsideApp, NormalHelp,
        Button, ButtonClick, PushButton, HelpButton, HelpButtonClick, FromButton, HyperlinkClick,
        Command, Menu, ContextMenu, Esc, WindowsMessage, HelpRequest,
        F1, F1Key, F1Press, FromF1, FKey, ForceKey, HelpKey, Keyboard, KeyboardShortcut,
    }

    /// <summary>
    /// Shows the help topics of the application's windows: a registered control opens its topic
    /// when F1 is pressed in it.
    /// </summary>
    public static class LfHelpProvider
    {
        private static readonly Dictionary<Control, string> topics = new Dictionary<Control, string>();

        /// <summary>The help file (or address) the topics are in; without one no help is shown.</summary>
        public static string HelpNamespace { get; set; }

        /// <summary>The help that was shown last: its navigator, keyword and source.</summary>
        public static string LastTopic { get; private set; }

        public static void RegisterControl(Control control)
        {
            RegisterControl(control, control.Name);
        }

        public static void RegisterControl(Control control, string topic)
        {
            if (!topics.ContainsKey(control))
            {
                control.HelpRequested += HandleHelpRequested;
                control.Disposed += HandleDisposed;
            }
            topics[control] = topic;
        }

        public static void UnregisterControl(Control control)
        {
            if (topics.Remove(control))
            {
                control.HelpRequested -= HandleHelpRequested;
                control.Disposed -= HandleDisposed;
            }
        }

        public static bool IsControlRegistered(Control control)
        {
            return topics.ContainsKey(control);
        }

        public static void ShowHelp(Control parent, HelpNavigator navigator, string keyword)
        {
            ShowHelp(parent, navigator, keyword, true, HelpEventSource.NormalHelp);
        }

        public static void ShowHelp(Control parent, HelpNavigator navigator, string keyword, bool showErrorMessage, HelpEventSource helpEventSource = HelpEventSource.NormalHelp)
        {
            ShowHelp(parent, navigator, keyword, showErrorMessage, helpEventSource, null);
        }

        /// <summary>Opens the help of the application at its table of contents.</summary>
        public static void ShowHelp(Control parent, bool useDefaultFile, HelpEventSource source, string context)
        {
            ShowHelp(parent, HelpNavigator.TableOfContents, null, useDefaultFile, source, context);
        }

        /// <summary>Opens the topic (or table of contents, index...) in the help of the application.</summary>
        public static void ShowHelp(Control parent, HelpNavigator navigator, string keyword, bool useDefaultFile, HelpEventSource source, string context)
        {
            LastTopic = keyword;
            if (string.IsNullOrEmpty(HelpNamespace))
                return;
            if (navigator == HelpNavigator.Topic || navigator == HelpNavigator.KeywordIndex || navigator == HelpNavigator.AssociateIndex)
                Help.ShowHelp(parent, HelpNamespace, navigator, keyword);
            else
                Help.ShowHelp(parent, HelpNamespace, navigator);
        }

        private static void HandleHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Control control = (Control)sender;
            string topic;
            if (!topics.TryGetValue(control, out topic))
                return;
            ShowHelp(control, HelpNavigator.Topic, topic, true, HelpEventSource.F1, null);
            hlpevent.Handled = true;
        }

        private static void HandleDisposed(object sender, EventArgs e)
        {
            UnregisterControl((Control)sender);
        }
    }
}
