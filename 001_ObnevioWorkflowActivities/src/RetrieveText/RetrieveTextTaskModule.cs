/*
 * Runtime module for Retrieve Text. It loads the entry named in the task options, requires it to
 * be a document with at least one page, and writes the text of each page inside the page range to
 * the options' file path. For each page it writes, it records the byte offsets where that page's
 * text starts and ends. A non-document entry or a document with no pages ends the run with a
 * warning, and then no result is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.Collections;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.RetrieveText
{
    public sealed class RetrieveTextTaskModule : ObnevioTaskModuleImpl<RetrieveTextTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            WFFileInfo file = new WFFileInfo(Options.FilePath);
            RetrieveTextTaskResult result = new RetrieveTextTaskResult();
            // The entry is disposed when the block ends, after all page text has been read.
            using (ILFEntry entry = GetEntryById(Options.Entry.Id, true))
            {
                ILFDocument doc = null;
                LFDocumentPages pages = null;

                doc = entry as ILFDocument;

                if (doc == null)
                {
                    // Returns early, so no RetrieveTextTaskResult is added to results.
                    this.AddWarning(WER.NewException(WFErr.SourceEntryIsNotDocument, entry.DisplayName));
                    return;
                }

                pages = doc.Pages;
                if (pages == null || pages.Count == 0)
                {
                    this.AddWarning(WER.NewException(WFErr.DocumentHadNoPages));
                    return;
                }

                // The range text comes from the nested RetrieveTextOptions. Pages outside it are
                // skipped below.
                PageRange range = new PageRange();
                range.Range = Options.Options.PageRange;

                // Creates the parent directory first, so creating the file does not fail on a
                // missing folder.
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                using (StreamWriter textStream = new StreamWriter(WFFile.Create(Options.FilePath)))
                {
                    // Page numbers start at 1 and run up to pages.Count, the numbering the range
                    // is checked against.
                    for (int i = 1; i <= pages.Count; i++)
                    {
                        if (range.IsInRange(i))
                        {
                            RetrieveTextTaskResultPage taskPage = new RetrieveTextTaskResultPage();
                            taskPage.StartPosition = textStream.BaseStream.Position; //record start position
                            LFPage page = pages.GetPage(i);
                            LFText text = page.Text;
                            textStream.WriteLine(text.Text);
                            // StreamWriter buffers its output, so without this flush the stream
                            // position would not yet include this page's text. For example, a
                            // first page "abc" written with the writer's default UTF-8 encoding
                            // starts at 0 and ends at 5, including "\r\n". The next page then
                            // starts at 5.
                            textStream.Flush();
                            taskPage.EndPosition = textStream.BaseStream.Position; //record end position
                            result.Pages.Add(taskPage);
                        }
                    }
                }
            }

            // Reached only after the file has been written and closed.
            results.Add(result);
        }
    }
}
