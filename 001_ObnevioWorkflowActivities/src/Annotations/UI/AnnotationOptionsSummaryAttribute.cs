/*
 * Builds the one-line designer summary for an annotation activity from the AnnotationOptions held
 * in the summary context. Page range and position come first, followed by the fields that apply to
 * the chosen annotation type, and then the merge option if one is set. Colors are shown by name,
 * and the border style is shown as a small text drawing of the line.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
    /// <exclude />
    public class AnnotationOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        /// <summary>
        /// Overrides SummaryGenerationAttribute.GetSummary, generates a summary based on the given context.
        /// </summary>
        /// <param name="context">Accessor to the activity being generated.</param>
        public override string GetSummary( ActivitySummaryContext context )
        {
            // The `as` cast gives null when the context value is missing or is not
            // AnnotationOptions, and the method then returns an empty string instead of throwing.
            AnnotationOptions options = context.Value as AnnotationOptions;
            if ( options != null )
            {
                AnnotationPlacement placement = options.Placement;
                AnnotationProperties properties = options.Properties;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Page range and position are written for every annotation type, so they always
                // lead the summary text.
                sb.AppendPropertySummary( CommonWorkflowStrings.ObnevioPage, placement.PageRange, ActivitySummaryFormatFlags.None );
                sb.AppendPropertySummary( CommonWorkflowStrings.Position, placement.GetPositionSummary(),  ActivitySummaryFormatFlags.None );
                // Only sticky notes, textboxes and stamps add type-specific fields. Any other type
                // ends up with just page, position and, possibly, the merge option.
                if ( options.Type == AnnotationType.StickyNote )
                {
                    sb.AppendPropertySummary( CommonWorkflowStrings.Text, properties.Text, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    // Colors are passed through ColorHelper.GetColorName, so the summary shows a
                    // readable name rather than the raw color value.
                    sb.AppendPropertySummary( CommonWorkflowStrings.Color, ColorHelper.GetColorName( properties.Color ), ActivitySummaryFormatFlags.None );
                }
                else if ( options.Type == AnnotationType.Textbox )
                {
                    // Textboxes list the most fields: text, size, color, opacity, rotation and
                    // three border settings.
                    sb.AppendPropertySummary( CommonWorkflowStrings.Text, properties.Text, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.TextSize, properties.TextSize, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.Color, ColorHelper.GetColorName( properties.Color ), ActivitySummaryFormatFlags.None );
                    sb.AppendPropertySummary( CommonWorkflowStrings.Opacity, properties.Opacity, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.Rotation, properties.Rotation, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.BorderColor, ColorHelper.GetColorName( properties.BorderColor ), ActivitySummaryFormatFlags.None );
                    sb.AppendPropertySummary( CommonWorkflowStrings.BorderThickness, properties.BorderThickness, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    // The border style is drawn as a short text pattern by GetLineStyleForSummary
                    // instead of being shown as the enum name.
                    sb.AppendPropertySummary( CommonWorkflowStrings.BorderStyle, GetLineStyleForSummary( properties.BorderStyle ), ActivitySummaryFormatFlags.BringIntoReferenceView );
                }
                // Stamps show their name in place of text, followed by opacity, rotation and
                // color.
                if ( options.Type == AnnotationType.Stamp )
                {
                    sb.AppendPropertySummary( CommonWorkflowStrings.Name, properties.Name, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.Opacity, properties.Opacity, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.Rotation, properties.Rotation, ActivitySummaryFormatFlags.BringIntoReferenceView );
                    sb.AppendPropertySummary( CommonWorkflowStrings.Color, ColorHelper.GetColorName( properties.Color ), ActivitySummaryFormatFlags.None );
                }

                // The merge option is left out when it equals None, which keeps the summary short
                // for placements that do not merge.
                if( placement.MergingOptions != AnnotationMergingOptions.None )
                {
                    sb.AppendPropertySummary( Summaries.MergeOption, placement.MergingOptions, ActivitySummaryFormatFlags.None );
                }

                return sb.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Maps a border style to a row of dots, underscores and spaces that looks like the line.
        /// For example, DotDash becomes "._._._._.". Any style not listed gives an empty string, so
        /// that entry shows no pattern.
        /// </summary>
        private string GetLineStyleForSummary( BorderStyle style )
        {
            switch ( style )
            {
                case BorderStyle.Dotted:
                    return ".........";
                case BorderStyle.Line:
                    return "_______";
                case BorderStyle.DotDash:
                    return "._._._._.";
                case BorderStyle.DotDotDash:
                    return "._ _._ _.";
                case BorderStyle.Dash:
                    return "_ _ _ _ _";
                default:
                    return string.Empty;
            }
        }
    }
}
