/*
 * Adds one journal entry to a repository entry. It looks up the entry named in the options,
 * creates a journal for it, and appends a message whose content-type header and text depend on the
 * configured entry type. HTML messages are filtered and have their newlines processed before being
 * appended; any other type is stored as given under a plain-text header.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obnevio.Workflow;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Connection;


namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    /// <summary>
    /// The activities implementation.
    /// </summary>
    public sealed class AddJournalEntryTaskModule : ObnevioTaskModuleImpl<AddJournalEntryTaskOptions>
    {
    
        protected override void OnExecute(List<object> results)
        {
            // On an unsupported server the task only records a warning and returns, so no entry is
            // opened and nothing is written.
            if( Connection.IsUnsupportedServer())
            {
                AddWarning(ActivityWarnings.BusinessProcessActivity_Warning);
                return;
            }

            using (var entry = GetEntryById(Options.Entry.Id, true))
            {
                // Create a journal for the entry.
                var journal = Database.CreateJournal();
                journal.CreateJournal(entry);

                // Append the entry
                string schema = GetSchema(Options.ProxyOptions.JournalEntryType);
                string text = ProcessText(Options.ProxyOptions.JournalEntryType, Options.ProxyOptions.Message);
                journal.AppendEntry(schema, text);

                // The single Commit follows the append and runs inside the using block, while the
                // entry is still open.
                journal.Commit();
            }
        }


        /// <summary>
        /// Processes the text.
        /// </summary>
        /// <param name="journalEntryType">Type of the journal entry.</param>
        /// <param name="text">The text.</param>
        private string ProcessText(JournalEntryType journalEntryType, string text)
        {
            // Only HTML text is changed; plain text, other types and a null message are returned
            // as passed in. Filtering runs before newline processing, so newlines are converted in
            // text that has already been filtered.
            if (journalEntryType == JournalEntryType.Html && text != null)
            {
                text = text.FilterHTML();
                text = text.ProcessNewLines();
            }

            return text;
        }


        /// <summary>
        /// Gets the scheme.
        /// </summary>
        /// <param name="journalEntryType">Type of the journal entry.</param>
        private string GetSchema(JournalEntryType journalEntryType)
        {
            // Any type other than Html gets the text/plain header, the same one PlainText
            // gets.
            switch (journalEntryType)
            {
             case JournalEntryType.PlainText:
                return string.Format(
                        "Content-Type: text/plain; X-Content-Source: {0}",
                        "Workflow 9.0"
                    );

            case JournalEntryType.Html:
                return string.Format(
                        "Content-Type: text/html; X-Content-Source: {0}",
                        "Workflow 9.0"
                    );

            default:
                return string.Format(
                        "Content-Type: text/plain; X-Content-Source: {0}",
                        "Workflow 9.0"
                    );
            }
        }

    }
}
