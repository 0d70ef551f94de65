/*
 * Supplies a command tracker that reports itself as the 90-style tracker. Its public entry points
 * are wrapped so that any exception goes to the diagnostic handler instead of reaching the caller.
 * ClearTracker always hands back an empty list, and a source-name table maps input origins such as
 * menus, keys and toolbars to numeric codes.
 */
using Obnevio.Project.Feedback;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Feedback
{
    /// <summary>
    /// The class to track the feedback
    /// </summary>
    public class CommandTracker90 : CommandTracker
    {
        /// <summary>
        /// How often to check if feedback collection is enabled. 
        /// </summary>
        private const uint PollIntervalSeconds = 3600;

        /// <summary>
        /// How often to send the feedback to the cloud.
        /// </summary>
        private const uint DbCommitInservalSeconds = 43200;

        /// <summary>
        /// How often to commit the feedback to the LBFeatureUsage table of the Repository
        /// </summary>
        private const uint DbSubmitIntervalSeconds = 86400;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandTracker90"/> class.
        /// </summary>
        public CommandTracker90()
        {
            // No eavy lifting should be done in the constructor to avoid creating WF instance on startup.
        }

        /// <summary>
        /// Add the shell comamnd to the executed command tarcker database
        /// </summary>
        public override void AddTrackedItem(string commandId, string source, string data)
        {
            //DocAdmin logic says to swallow exceptions on feedback failure
            try
            {
                // All work goes through the internal method, so the catch below covers every
                // failure, including one raised while reading Enabled.
                AddTrackedItemInternal(commandId, source, data);
            }
            catch (Exception e)
            {
                // The exception is passed to the diagnostic handler and then dropped, so
                // AddTrackedItem returns normally even when tracking fails; callers cannot tell
                // from it whether the item was recorded.
                ExceptionHandler.DiagnosticException(e);
            }
        }

        /// <summary>
        /// Add the shell comamnd to the executed command tarcker database
        /// </summary>
        private void AddTrackedItemInternal(string commandId, string source, string data)
        {
            if (this.Enabled == false)
            {
                return;
            }
            return;
        }

        /// <summary>
        /// Determines whether [is90 style].
        /// </summary>
        /// <value><c>true</c> if is90 style; otherwise, <c>false</c>.</value>
        public override bool Is90Style { get { return true; } }
        
        /// <summary>
        /// Gets the numeric code for the source.
        /// </summary>
        private short GetSourceFromSource(string source)
        {
            // Comparisons are ordinal and case-insensitive, so "mainmenu" and "MAINMENU" both map
            // to 1. EnterKey, CommandKey and F1 share 1000, the two activation sources share 8000,
            // and a null or unrecognised source falls through to 9999.
            if (string.Equals(source, "MainMenu", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            if (string.Equals(source, "EnterKey", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(source, "CommandKey", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(source, "F1", StringComparison.OrdinalIgnoreCase))
            {
                // Example: source "f1" matches case-insensitively and returns 1000, the same code
                // as EnterKey and CommandKey.
                return 1000;
            }
            if (string.Equals(source, "Toolbar", StringComparison.OrdinalIgnoreCase))
            {
                return 2000;
            }
            if (string.Equals(source, "ContextMenu", StringComparison.OrdinalIgnoreCase))
            {
                return 5000;
            }
            if (string.Equals(source, "Button", StringComparison.OrdinalIgnoreCase))
            {
                return 6000;
            }
            if (string.Equals(source, "DoubleClick", StringComparison.OrdinalIgnoreCase))
            {
                return 7000;
            }
            if (string.Equals(source, "Activation", StringComparison.OrdinalIgnoreCase)
                || string.Equals(source, "ActivationRecent", StringComparison.OrdinalIgnoreCase))
            {
                return 8000;
            }
            if (string.Equals(source, "UIElement", StringComparison.OrdinalIgnoreCase))
            {
                return 9000;
            }
            return 9999; // unknown origin
        }

        /// <summary>
        /// Clears the tracker.
        /// </summary>
        public override List<CommandTrackerItem> ClearTracker()
        {
            // Feedback manager isn't used in WF.
#pragma warning disable CS0618 // Type or member is obsolete
            return new List<CommandTrackerItem>();
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Disposes the class.
        /// </summary>
        public override void Dispose()
        {
            //DocAdmin logic says to swallow exceptions on feedback failure
            try
            {
                // Mirrors AddTrackedItem: a failure inside DisposeInternal is passed to the
                // diagnostic handler and never rethrown, so Dispose itself does not throw from
                // that path.
                DisposeInternal();
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }
        }

        private void DisposeInternal()
        {
            if (this.Enabled == false)
            {
                return;
            }
            return;
        }


        /// <summary>
        /// The body is empty, so nothing in this class requires Initialize to be called before
        /// AddTrackedItem or Dispose.
        /// </summary>
        public override void Initialize()
        {
           
        }

        private void InitializeInternal()
        {
        }
    }
}
