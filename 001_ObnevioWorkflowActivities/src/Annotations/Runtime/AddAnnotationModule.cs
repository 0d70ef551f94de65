/*
 * Adds one sticky note, stamp or text box annotation to a single page of a repository document and
 * reports where it was placed. OnExecute loads the entry, checks that it is a document, and
 * resolves the page range to one page that exists and has an image. AddAnnotation then write-locks
 * that page and dispatches on the annotation type. Each Add method creates or reuses an
 * annotation, gets a PagePlacement from CalculatePosition, and applies the merging option to the
 * placement's MergeAnnotation before calling page.Update. Input problems are reported through
 * AddWarning rather than thrown, and a result is added only when an Add method returns an
 * annotation.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using LFSO = Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using System.Drawing;

namespace Obnevio.Workflow.Activities.Annotations.Runtime
{
    public class AddAnnotationModule : ObnevioTaskModuleImpl<AddAnnotationTaskOptions>
    {
        /// <summary>
        /// Upper limit on sticky note text; AddStickyNote cuts longer text to this many characters
        /// and adds a warning, so 4500 characters become 3900.
        /// </summary>
        private const int MaxAnnotationTextLength = 3900;

        /// <summary>
        /// Every failure path adds a warning and returns without adding to results, so a caller
        /// sees either one AddAnnotationTaskResults or none.
        /// </summary>
        protected override void OnExecute(List<object> results)
        {
            using (LFSO.ILFEntry ent = GetEntryById(Options.EntryId, true))
            {
                LFSO.ILFDocument doc = ent as LFSO.ILFDocument;

                if (doc != null)
                {
                    using (LFSO.LFDocumentPages pages = doc.Pages)
                    {
                        int pageNum = 0;

                        //  Default to page one
                        if (string.IsNullOrEmpty(Options.Placement.PageRange))
                            Options.Placement.PageRange = (1).ToString();

                        // Only a range that parses as one integer is accepted: "2" selects page 2,
                        // while "1-3" fails to parse and falls through to the singular-range
                        // warning below.
                        if (IsSinglePage(Options.Placement.PageRange, out pageNum))
                        {
                            // Keeps the number within 1..pages.Count, so for a 3-page document 0,
                            // -1 and 5 are all rejected; an empty document gets its own warning
                            // because no number could succeed.
                            if (pages.Count < pageNum || pageNum < 1)
                            {
                                if (pages.Count == 0)
                                    AddWarning(WER.NewInvalidOperationException(WorkflowErrors.LFDocumentPagesCollection_Exception_NoPagesCannotRetrieveTheDesiredPage));
                                else
                                    AddWarning(WER.NewArgumentOutOfRangeException(CommonWorkflowStrings.PageNumber, string.Format(WorkflowErrors.PageRangeError, pageNum, pages.Count)));
                                return;
                            }

                            using (LFSO.LFPage page = pages.GetPage(pageNum))
                            {
                                //  An annotation can only be added to a page that exists and has an image.
                                if (page == null)
                                {
                                    AddWarning(WER.NewArgumentException(WorkflowErrors.Exception_PageNotFound, pageNum.ToString()));
                                    return;
                                }
                                if (page.Image.IsEmpty)
                                {
                                    AddWarning(WER.NewInvalidOperationException(WorkflowErrors.Exception_PageIsEmptyImage));
                                    return;
                                }
                                // AddAnnotation returns null only when AddStamp catches an
                                // exception during the stamp lookup, and that case has already
                                // added its warning.
                                AnnotationInformation info = AddAnnotation(page);
                                if (info != null)
                                    results.Add(new AddAnnotationTaskResults(info));
                                return;
                            }
                        }
                        // Reached only when IsSinglePage fails, because the single-page branch
                        // returns on every path.
                        AddWarning(WER.NewInvalidOperationException(WorkflowErrors.AddAnnotation_Exception_SingularPageRangeRequired, Options.Placement.PageRange));
                    }
                    return;
                }
                // Reached only for entries that are not documents; the message uses the entry
                // type's display name in lower case.
                AddWarning(WER.NewInvalidOperationException(WorkflowErrors.AddAnnotation_Exception_NotADocument, Obnevio.AttributeHelper.GetEnumDisplayName(ent.EntryType).ToLowerInvariant()));
            }
        }

        /// <summary>
        /// Holds a write lock on the page for the whole add, and the finally block releases it even
        /// when an Add method throws; an unsupported annotation type throws NotImplementedException
        /// instead of adding a warning.
        /// </summary>
        private AnnotationInformation AddAnnotation(LFSO.LFPage page)
        {
            page.LockObject(LFSO.LFLockType.Write);
            try
            {
                switch (Options.AnnotationType)
                {
                    case AnnotationType.StickyNote: return AddStickyNote(page);
                    case AnnotationType.Stamp: return AddStamp(page);
                    case AnnotationType.Textbox: return AddTextbox(page);
                    default:
                        {
                            throw WER.NewNotImplementedException();
                        }
                }
            }
            finally
            {
                page.UnlockObject();
            }
        }

        /// <summary>
        /// The protection setting is copied onto the placement before Calculate runs, and any
        /// warnings the placement collects are forwarded to this task. Sticky notes call this
        /// before any annotation exists, while stamps and text boxes pass the annotation they have
        /// just created.
        /// </summary>
        private PagePlacement CalculatePosition(LFSO.LFPage page, LFSO.ILFAnnotation annotation = null)
        {
            PagePlacement placement = new PagePlacement();
            placement.Protection = Options.Properties.SecurityType;
            placement.Calculate(Options.Placement, page, annotation, Options.AnnotationType);
            foreach (Exception ex in placement.Warnings)
                AddWarning(ex);
            return placement;
        }

        /// <summary>
        /// Creates the stamp and applies color, opacity, rotation and security before the stamp
        /// lookup, then positions it and applies the Replace option.
        /// </summary>
        private AnnotationInformation AddStamp(LFSO.LFPage page)
        {
            PagePlacement placement = null;
            LFSO.ILFStampAnnotation annotation = null;
            string stampName = string.Empty;
            annotation = (LFSO.ILFStampAnnotation)page.AddAnnotation(LFSO.LFAnnotationType.lfAnnotStamp);
            annotation.Color = (uint)Options.Properties.ColorRaw;
            annotation.Opacity = Options.Properties.Opacity;
            annotation.Rotation = Options.Properties.Rotation;
            SetSecurityType(annotation);
            stampName = Options.Properties.Name;
            try
            {
                LFSO.LFCommonStamp stamp;
                // When no public stamp has this name, SetStamp is not called and no warning is
                // added; a custom public stamp is still set, but a warning is added.
                if (Database.TryGetPublicStampByName(stampName, out stamp))
                {
                    annotation.SetStamp(stamp);
                    if (stamp.IsCustom)
                        AddWarning(ActivityWarnings.CustomPublicStampsAreNotSupported);
                }
            }
            catch (Exception ex)
            {
                AddWarning(ex);
                return null;
            }
            placement = CalculatePosition(page, annotation);
            ILFStampAnnotation mergeAnnotation = null;
            // mergeAnnotation stays null unless the merge candidate is itself a stamp.
            if (placement.MergeAnnotation != null && placement.MergeAnnotation is LFSO.ILFStampAnnotation)
                mergeAnnotation = (LFSO.ILFStampAnnotation)placement.MergeAnnotation;

            // The rectangle is built from the top-left corner plus the size: X 100 and width 50
            // give Right 150. It is assigned back to the annotation before being queued for
            // disposal.
            var rec = annotation.Rectangle;
            rec.Left = placement.X;
            rec.Top = placement.Y;
            rec.Right = rec.Left + placement.AnnotationWidth;
            rec.Bottom = rec.Top + placement.AnnotationHeight;
            annotation.Rectangle = rec;
            QueueItemDispose(rec);

            //  Replace contents of highest z-index stamp in placement region
            if (Options.Placement.MergingOptions == AnnotationMergingOption.Replace)
            {
                // Replace removes the merge candidate unless that candidate is the new stamp
                // itself.
                if (placement.MergeAnnotation != null && mergeAnnotation.ID != annotation.ID)
                {
                    page.RemoveAnnotation(placement.MergeAnnotation);
                }
            }

            page.Update();
            AnnotationInformation results = new AnnotationInformation(annotation.ID, Options.EntryId, page.PageNum);
            // Stamps report the center of the placement, whereas sticky notes report the top-left
            // corner.
            results.SetLocationProperty("Left", placement.CenterX);
            results.SetLocationProperty("Top", placement.CenterY);
            return results;
        }


        /// <summary>
        /// Builds a text box from the options, positions it the same way as a stamp, and then
        /// either replaces the merge candidate or appends its text to it. The text is not shortened
        /// here, unlike sticky note text.
        /// </summary>
        private AnnotationInformation AddTextbox(LFSO.LFPage page)
        {
            PagePlacement placement = null;
            LFSO.ILFTextboxAnnotation annotation = (LFSO.ILFTextboxAnnotation)page.AddAnnotation(LFSO.LFAnnotationType.lfAnnotText);
            // Stays uint.MaxValue when the configured color is Transparent; otherwise the raw
            // color is used.
            uint backColor = uint.MaxValue;
            if (Options.Properties.Color != Color.Transparent)
                backColor = (uint)Options.Properties.ColorRaw;
            annotation.BackColor = backColor;
            annotation.BorderColor = (uint)Options.Properties.BorderColorRaw;
            annotation.BorderStyle = Options.Properties.BorderStyle;
            annotation.BorderThickness = Options.Properties.BorderThickness;
            annotation.Opacity = Options.Properties.Opacity;
            annotation.TextSize = Options.Properties.TextSize;
            annotation.Text = Options.Properties.Text;
            annotation.Rotation = Options.Properties.Rotation;
            SetSecurityType(annotation);

            placement = CalculatePosition(page, annotation);
            LFSO.ILFTextboxAnnotation mergeAnnotation = null;
            if (placement.MergeAnnotation != null && placement.MergeAnnotation is LFSO.ILFTextboxAnnotation)
                mergeAnnotation = (LFSO.ILFTextboxAnnotation)placement.MergeAnnotation;
            var rec = annotation.Rectangle;
            rec.Left = placement.X;
            rec.Top = placement.Y;
            rec.Right = rec.Left + placement.AnnotationWidth;
            rec.Bottom = rec.Top + placement.AnnotationHeight;
            annotation.Rectangle = rec;
            QueueItemDispose(rec);

            //  Replace contents of highest z-index note in placement region
            if (Options.Placement.MergingOptions == AnnotationMergingOption.Replace)
            {
                if (placement.MergeAnnotation != null)
                {
                    // Replace removes the merge candidate only when it is a different box from the
                    // one just added.
                    if (mergeAnnotation.ID != annotation.ID)
                        page.RemoveAnnotation(placement.MergeAnnotation);
                }
            }
            //  Append text to highest z-index note in placement region
            else if (Options.Placement.MergingOptions == AnnotationMergingOption.AppendText)
            {
                // Append joins the old and new text with a newline ("A" and "B" give "A", newline,
                // "B") or uses the new text alone when the old text is empty. It then recalculates
                // the placement for the merged box, moves that box, removes the newly added box,
                // and switches annotation to the merged box.
                if (placement.MergeAnnotation != null)
                {
                    string text = string.Empty;
                    if (mergeAnnotation.ID != annotation.ID)
                    {
                        if (string.IsNullOrEmpty(mergeAnnotation.Text))
                            text = Options.Properties.Text;
                        else
                            text = string.Format("{0}{1}{2}", mergeAnnotation.Text, System.Environment.NewLine, Options.Properties.Text);
                        mergeAnnotation.Text = text;
                        // Replaces placement, so the center reported below is that of the merged
                        // box.
                        placement = CalculatePosition(page, mergeAnnotation);
                        var mrec = mergeAnnotation.Rectangle;
                        mrec.Left = placement.X;
                        mrec.Top = placement.Y;
                        mrec.Right = placement.X + placement.AnnotationWidth;
                        mrec.Bottom = placement.Y + placement.AnnotationHeight;
                        mergeAnnotation.Rectangle = mrec;
                        page.RemoveAnnotation((LFSO.LFAnnotation)annotation);
                        annotation = mergeAnnotation;
                    }
                }
            }

            // Save runs whenever there is a text box merge candidate, whatever the merging option.
            if (mergeAnnotation != null)
                mergeAnnotation.Save();
            page.Update();
            // After an append, this reports the id of the box that now holds the text.
            AnnotationInformation results = new AnnotationInformation(annotation.ID, Options.EntryId, page.PageNum);
            results.SetLocationProperty("Left", placement.CenterX);
            results.SetLocationProperty("Top", placement.CenterY);
            return results;
        }

        /// <summary>
        /// Calculates the placement first, without an annotation. With no merge candidate it
        /// creates a new note at the placement's top-left corner; otherwise it edits the candidate
        /// in place, so no second note is added.
        /// </summary>
        private AnnotationInformation AddStickyNote(LFSO.LFPage page)
        {
            PagePlacement placement = CalculatePosition(page);
            LFSO.ILFStickyNote annotation = null;
            LFSO.ILFStickyNote mergeAnnotation = (LFSO.ILFStickyNote)placement.MergeAnnotation;
            string text = string.Empty;
            uint? color = null;
            if (mergeAnnotation == null)
            {
                annotation = page.AddAnnotation(LFSO.LFAnnotationType.lfAnnotStickyNote) as LFSO.ILFStickyNote;
                text = Options.Properties.Text;
                annotation.KeepHistory = true;
                annotation.Color = (uint)Options.Properties.ColorRaw;
                SetSecurityType(annotation);
                var pos = annotation.Position;
                pos.X = placement.X;
                pos.Y = placement.Y;
                annotation.Position = pos;
                QueueItemDispose(pos);
            }
            else
            {
                annotation = mergeAnnotation;
                if (Options.Placement.MergingOptions == AnnotationMergingOption.AppendText)
                {
                    //  Append text to highest z-index note in placement region
                    if (string.IsNullOrEmpty(annotation.Text))
                        text = Options.Properties.Text;
                    else
                        text = string.Format("{0}{1}{2}", annotation.Text, System.Environment.NewLine, Options.Properties.Text);
                }
                else if (Options.Placement.MergingOptions == AnnotationMergingOption.Replace)
                {
                    //  Replace text of highest z-index note in placement region
                    text = Options.Properties.Text;
                    // Only Replace changes the color of an existing note, while AppendText keeps
                    // the note's current color.
                    color = (uint)Options.Properties.ColorRaw;
                }
            }
            // The warning is formatted with the length before truncation.
            if (!string.IsNullOrEmpty(text) && text.Length > MaxAnnotationTextLength)
            {
                int numTruncatedChar = text.Length;
                text = text.Substring(0, MaxAnnotationTextLength);


                AddWarning(string.Format(ActivityWarnings.Annotation_TextTruncatedWarning, numTruncatedChar));
            }
            annotation.Text = text;
            if (color != null)
                annotation.Color = color.Value;
            // Only an existing note is saved explicitly; a newly added note is followed only by
            // page.Update.
            if (mergeAnnotation != null)
                annotation.Save();
            page.Update();
            AnnotationInformation results = new AnnotationInformation(annotation.ID, Options.EntryId, page.PageNum);
            // Sticky notes report the placement's X and Y, not its center.
            results.SetLocationProperty("Left", placement.X);
            results.SetLocationProperty("Top", placement.Y);
            return results;
        }

        /// <summary>
        /// Protected sets Protected and Private sets IsPrivate; any other value leaves both flags
        /// as they are.
        /// </summary>
        private void SetSecurityType(LFSO.ILFAnnotation annotation)
        {
            switch (Options.Properties.SecurityType)
            {
                case AnnotationSecurityType.Protected:
                    annotation.Protected = true;
                    break;
                case AnnotationSecurityType.Private:
                    annotation.IsPrivate = true;
                    break;
            }
        }

        /// <summary>
        /// Parses with NumberStyles.Any in the invariant culture, so " 3 " yields 3; any text that
        /// is not one integer returns false.
        /// </summary>
        private bool IsSinglePage(string pageRange, out int singlePage)
        {
            return int.TryParse(pageRange, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out singlePage);
        }
    }
}
