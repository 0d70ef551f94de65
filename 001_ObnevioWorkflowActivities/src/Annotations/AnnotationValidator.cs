/*
 * Validates the three annotation proxies (sticky note, stamp and textbox) with one shared check.
 * After the base validation it checks the token strings in the options' text, page range and, for
 * custom placement, the first point's coordinates. ValidateDesign adds one more check, for sticky
 * notes only, which reports empty text as invalid.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Annotations
{
    public class AnnotationValidator : TokenValidatorBase
    {
        public override void Validate(Obnevio.Workflow.ValidationContext context)
        {
            base.Validate(context);
            
            AnnotationOptions options = null;
            if (context.Proxy is AddStickyNoteActivityProxy)
            {
                options = ((AddStickyNoteActivityProxy)context.Proxy).AnnotationOptions;
            }
            else if (context.Proxy is AddStampActivityProxy)
            {
                options = ((AddStampActivityProxy)context.Proxy).AnnotationOptions;
            }
            else if (context.Proxy is AddTextboxActivityProxy)
            {
                options = ((AddTextboxActivityProxy)context.Proxy).AnnotationOptions;
            }
            else
            {
                // Other proxy types get only the base validation.
                return;
            }

            base.ValidateTokenString(context, options.Properties.Text, CommonWorkflowStrings.Text, null);
            base.ValidateTokenString(context, options.Placement.PageRange, CommonWorkflowStrings.Page, null);
            // As in the stamp proxy's token rename, only the first custom point is checked, and
            // only when one exists.
            if (options.Placement.PagePart == PagePart.Custom && options.Placement.CustomPoints.Count > 0)
            {
                base.ValidateTokenString(context, options.Placement.CustomPoints[0].X, CommonWorkflowStrings.Location, null);
                base.ValidateTokenString(context, options.Placement.CustomPoints[0].Y, CommonWorkflowStrings.Location, null);
            }
        }

        public override void ValidateDesign(ValidationContext context)
        {
            AddStickyNoteActivityProxy proxy = context.Proxy as AddStickyNoteActivityProxy;
            if (proxy == null)
            {
                return;
            }

            // Null and empty text are reported the same way.
            if (string.IsNullOrEmpty(proxy.AnnotationOptions.Properties.Text))
            {
                this.AddError(new MetadataValidationError(ActivityWarnings.Validation_StickyNoteInvalid, proxy), context);
            }
        }
    }
}
