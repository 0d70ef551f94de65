/*
 * Builds the one-line summary for a copy-options value. It joins lowercase labels for template,
 * fields and tags with ", ", or returns the "none" text when none of those three flags is set.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
	/// <summary>
	/// Generates a summary for a CopyMetadataCopyOptions property edit control.
	/// </summary>
	public class CopyOptionsSummaryAttribute : SummaryGenerationAttribute
	{
		/// <summary>
		/// Outputs the summary text for a CopyMetadataCopyOptions property.
		/// </summary>
		public override string GetSummary(ActivitySummaryContext context)
		{
			// Any other value type, including null, yields an empty summary.
			if (!(context.Value is CopyMetadataCopyOptions))
			{
				return string.Empty;
			}

			CopyMetadataCopyOptions copyOptions = (CopyMetadataCopyOptions)context.Value;
			if (!copyOptions.HasFlag(CopyMetadataCopyOptions.Template)
				&& !copyOptions.HasFlag(CopyMetadataCopyOptions.FieldData)
				&& !copyOptions.HasFlag(CopyMetadataCopyOptions.Tags))
			{
				return Summaries.CopyMetadata_Summary_None;
			}

			bool copyTemplate = (copyOptions & CopyMetadataCopyOptions.Template) == CopyMetadataCopyOptions.Template;
			bool copyFieldData = (copyOptions & CopyMetadataCopyOptions.FieldData) == CopyMetadataCopyOptions.FieldData;
			bool copyTags = (copyOptions & CopyMetadataCopyOptions.Tags) == CopyMetadataCopyOptions.Tags;

			var tempCopySummary = new System.Collections.Generic.List<string>();
			if (copyTemplate)
			{
				tempCopySummary.Add(CommonWorkflowStrings.ObnevioTemplate.ToLowerInvariant());
			}
			if (copyFieldData)
			{
				var strLabel = CommonWorkflowStrings.ObnevioFields.ToLowerInvariant();
				// The no-empty-fields text replaces the fields label rather than being appended to
				// it, and it is not lowercased.
				if (copyOptions.HasFlag(CopyMetadataCopyOptions.DoNotCopyBlankFields))
				{
					strLabel = Summaries.CopyMetadata_NoEmptyFields;
				}
				tempCopySummary.Add(strLabel);
			}
			if (copyTags)
			{
				var strLabel = CommonWorkflowStrings.ObnevioTags.ToLowerInvariant();
				if (copyOptions.HasFlag(CopyMetadataCopyOptions.DoNotCopySecurityTags))
				{
					// Example: Template, Tags and DoNotCopySecurityTags give the template label,
					// then the tags label followed by the no-security text in parentheses.
					strLabel = string.Format("{0} ({1})", strLabel, Summaries.CopyMetadata_Summary_NoSecurityTags);
				}
				tempCopySummary.Add(strLabel);
			}
			return string.Join(", ", tempCopySummary);
		}
	}
}
