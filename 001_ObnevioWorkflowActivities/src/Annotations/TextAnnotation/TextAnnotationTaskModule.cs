/*
 * Runs the text annotation task. It loads the configured entry, runs every pattern as a regular
 * expression over the text of each page, and adds one annotation per match, or one per successful
 * capture group. CreateAnnotation maps the matched character range to rectangles on the page
 * image: it splits the page text into words with LocationHelpers, finds the first and last word of
 * the range with FindRegion, and takes the page's word rectangles at those same word indexes. The
 * result records whether anything matched, the match count, and the numbers of the pages with
 * matches; a document whose pages all lack text only gets a warning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Linq;

using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Common;
using Obnevio.Collections;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    public class TextAnnotationTaskModule : ObnevioTaskModuleImpl<TextAnnotationTaskOptions>
    {
        /// <summary>
        /// Inflation padding is 10% of the word height but never less than 5 on each side. For
        /// example, a word 30 high gets 3, which is raised to 5, while a word 80 high gets 8.
        /// </summary>
        static int EXPAND_MIN = 5;
        static double EXPAND_MULTIPLIER = 0.1;

        protected override void OnExecute(List<object> results)
        {
            TextAnnotationTaskResult result = new TextAnnotationTaskResult();
            results.Add(result);

            // The entry stays open until every page has been annotated and is disposed when the
            // using block ends.
            using (ILFEntry entry = GetEntryById(this.Options.Entry.Id, true))
            {
                if (entry is ILFDocument)
                {
                    long totalMatches = 0;

                    ILFDocument doc = (ILFDocument)entry;
                    LFDocumentPages pageList = doc.Pages;
                    
                    List<string> pageNumbers = new List<string>();

                    // Check we found any pages for the document
                    if (pageList == null || pageList.Count == 0)
                    {
                        // A document with no pages is an error, unlike a document whose pages
                        // merely lack text, which only produces a warning further down.
                        throw WER.NewException(WFErr.AnnotationDocumentHasNoPages);
                    }

                    bool noTextFound = true;

                    foreach(LFPage page in pageList)
                    {
                        bool foundMatchInPage = false;

                        if (page.HasText)
                        {
                            noTextFound = false;
                            foreach (var pattern in this.Options.Options.Patterns)
                            {
                                string regexPattern = pattern.Pattern;
                                // page.Text.Text is the same string that CreateAnnotation splits
                                // into words, so match indexes and word start indexes share one
                                // coordinate space.
                                var matches = RegExUtility.GetMatches(page.Text.Text, 
                                    regexPattern, pattern.MatchCase);
                                // Counts whole matches, not annotations: a match with three
                                // successful groups adds 1 here but creates three annotations.
                                totalMatches += matches.Count;
                                if(matches.Count > 0)
                                {
                                    foundMatchInPage = true;
                                }


                                foreach (Match match in matches)
                                {
                                    // Groups[0] is always the whole match, so a count of 1 or less
                                    // means the pattern has no capture groups and the whole match
                                    // is annotated. End indexes are inclusive: a match at index 10
                                    // of length 4 gives 10..13.
                                    if (match.Groups.Count <= 1)
                                    {
                                        int start = match.Index;
                                        int end = start + match.Length - 1;
                                        CreateAnnotation(page, start, end);
                                    }
                                    else
                                    {
                                        for (int i = 1; i < match.Groups.Count; i++)
                                        {
                                            var group = match.Groups[i];
                                            // A group that took no part in the match would
                                            // otherwise produce an empty range at index 0.
                                            if (!group.Success)
                                            {
                                                continue;
                                            }
                                            int start = group.Index;
                                            int end = start + group.Length - 1;
                                            CreateAnnotation(page, start, end);
                                        }
                                    }
                                }
                            }
                        }

                        if (foundMatchInPage)
                        {
                            // Each page number is added once, as a string in page order, no matter
                            // how many matches the page had.
                            pageNumbers.Add(page.PageNum.ToString());
                        }
                    }

                    result.MatchFound = totalMatches > 0;
                    result.NumMatches = totalMatches;
                    result.AnnotatedPages = pageNumbers;

                    if (noTextFound)
                    {
                        this.AddWarning(string.Format(ActivityWarnings.TextAnnotation_DocumentHasNoText, doc.DisplayName));
                    }
                }
                else
                {
                    throw WER.NewArgumentException(WFErr.AnnotationCanOnlyBeAddedToDocuments, AttributeHelper.GetDisplayName(entry.EntryType));
                }
            }
        }

        /// <summary>
        /// Creates text annotation given a matched text.
        /// </summary>
        /// <param name="page">The page to add annotation to.</param>
        /// <param name="start">Starting character index of the matched text</param>
        /// <param name="end">Ending character index of the matched text</param>
        private void CreateAnnotation(LFPage page, int start, int end)
        {
            // Any annotation type other than the four listed falls back to CopyRectangle.
            var sepAnno = this.Options.Options.AnnotationProperties.AnnotationType;

            LFAnnotationType annoType;
            switch(sepAnno)
            {
                    case TextAnnotationType.Redaction:
                    annoType = LFAnnotationType.Redaction;
                    break;

                    case TextAnnotationType.Highlight:
                    annoType = LFAnnotationType.Highlight;
                    break;

                    case TextAnnotationType.Strikethrough:
                    annoType = LFAnnotationType.StrikeOut;
                    break;

                    case TextAnnotationType.Underline:
                    annoType = LFAnnotationType.Underline;
                    break;

                    default:
                    annoType = LFAnnotationType.CopyRectangle;
                    break;
            }

            var anno = page.AddAnnotation(annoType);

            // Add redaction reason if redaction
            if (annoType == LFAnnotationType.Redaction)
            {
                Int32 reasonId = this.Options.Options.AnnotationProperties.RedactionReason.ID;

                // A reason ID of -1 means no reason was chosen, so ReasonId is not set.
                if (reasonId != -1)
                {
                    var repoAnno = ((LFObject)anno).BackingObject as AnnotationBase;

                    repoAnno.ReasonId = reasonId;
                }
            }

            var textAnno = ((LFObject)anno).BackingObject as Obnevio.RepositoryAccess.TextAnnotation;

            // With no page image there are no word rectangles to place, so the annotation keeps
            // only its text range, protection and color.
            if (!page.Image.IsEmpty)
            {
                // Only each word's start index is kept; FindRegion searches these ascending
                // starts.
                List<int> wordTextLocs = LocationHelpers.GetWordTextLocs(page.Text.Text).Select(x => x.First).ToList();

                List<Rectangle> wordImageLocs;
                wordImageLocs = page.WordLocations.Locations.ToList();

                var region = FindRegion(wordTextLocs, start, end);
                // Each word index in the region selects the rectangle at the same index in the
                // page's word locations. Indexes past the end of that list are skipped, so text
                // with more words than rectangles gets fewer boxes.
                for(int i = region.First; i <= region.Second; i++)
                {
                    if (i < wordImageLocs.Count)
                    {
                        var loc = wordImageLocs[i];
                        if(this.Options.Options.InflateAnnotation)
                        {
                            int expandSize = (int)(loc.Height * EXPAND_MULTIPLIER);
                            if (expandSize < EXPAND_MIN)
                            {
                                expandSize = EXPAND_MIN;
                            }
                            loc.Inflate(expandSize, expandSize);
                        }
                        var rects = textAnno.ImageRectangles;
                        // ImageRectangles is reassigned with a new list that copies the existing
                        // rectangles and appends this one, instead of adding to the list the
                        // getter returned.
                        textAnno.ImageRectangles = new List<LfRectangle>(rects)
                        {
                            LfRectangle.FromLTRB(loc.Left, loc.Top, loc.Right, loc.Bottom)
                        };
                    }
                }
            }

            // Private implies protected: Protected sets only IsProtected, while Private sets both
            // IsProtected and IsPrivate.
            textAnno.IsProtected = this.Options.Options.SecurityType == AnnotationSecurityType.Protected || 
                this.Options.Options.SecurityType == AnnotationSecurityType.Private;
            
            textAnno.IsPrivate = this.Options.Options.SecurityType == AnnotationSecurityType.Private;
            textAnno.TextStart = start;
            textAnno.TextEnd = end;
            // ColorRaw is interpreted as a BGR value.
            textAnno.Color = Obnevio.RepositoryAccess.Common.LfColor.FromBgr(this.Options.Options.AnnotationProperties.ColorRaw);
            // Update runs once per annotation, after every property has been set.
            page.Update();
        }

        /// <summary>
        /// Returns the first and last word indexes that cover the inclusive character range
        /// start..end. For example, with word starts [0,6,12,20], start 13 and end 22, the search
        /// begins at index 2: start 12 is at or before 13, and the next start 20 is after it, so
        /// the search stops there. The end scan then takes 20 as well, giving (2,3). An empty word
        /// list gives (0,0).
        /// </summary>
        private Pair<int, int> FindRegion(List<int> wordTextLocs, int start, int end)
        {
            int totalLength = wordTextLocs.Count;
            int startIndex = totalLength / 2;
            if (startIndex == 0 && totalLength > 1)
            {
                startIndex = 1;
            }

            int divisor = 4;

            // Reaching index 0 ends the search, and the range is then taken to begin at the first
            // word.
            while (startIndex != 0 && startIndex != totalLength)
            {
                if (wordTextLocs[startIndex] <= start)
                {
                    if (startIndex + 1 == totalLength)
                    {
                        break;
                    }

                    if (wordTextLocs[startIndex + 1] > start)
                    {
                        break;
                    }
                }

                int increment;
                
                // The step shrinks as the divisor doubles: for 40 words the steps are 10, 5, 2,
                // then 1. Once the step reaches 1, the divisor stops growing.
                increment = totalLength / divisor;
                // we don't want the increment to be 0
                if (increment == 0)
                {
                    increment = 1; 
                }
    
                // Moves right while the current word starts before the range, and left otherwise.
                if (wordTextLocs[startIndex] < start)
                {
                    startIndex = startIndex + increment;
                }
                else
                {
                    startIndex = startIndex - increment;
                }

                // we don't want to increase divisor, otherwise increment will always be 1
                if (increment != 1)
                {
                    divisor *= 2;
                }
            }

            int endIndex = startIndex;
            // Because end is inclusive, a word that starts exactly at end is included.
            while (endIndex + 1 < totalLength && wordTextLocs[endIndex + 1] <= end)
            {
                endIndex++;
            }

            return new Pair<int, int>(startIndex, endIndex);
        }
    }
}
