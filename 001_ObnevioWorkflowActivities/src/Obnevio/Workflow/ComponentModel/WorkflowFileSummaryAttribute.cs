/*
 * Produces the summary text for a property that holds a workflow file. The format string is loaded
 * once in the constructor. GetSummary then builds three parts, the path text, the entry summary
 * and the file location name, and places them in the format as {0}, {1} and {2}. The path text
 * depends on whether the property is bound and on the file's flags.
 */
using A = Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using System;


namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Extension of the SummaryGenerationAttribute that builds a summary string for a WorkflowFileData object.
    /// </summary>
    public class WorkflowFileSummaryAttribute : SummaryGenerationAttribute
    {
        private string format;

        /// <summary>
        /// Instantiates a <see cref="WorkflowFileSummaryAttribute"/> given a formatID.
        /// </summary>
        /// <param name="formatID">The resource identifier of the summary format.</param>
        public WorkflowFileSummaryAttribute(string formatID)
        {
            // Loaded once per attribute instance; GetSummary fills placeholders {0} to {2} of this
            // string.
            format = SummaryResources.GetString(formatID, false);
        }

        /// <summary>
        /// Gets the summary of the specified value
        /// </summary>
        /// <param name="context">Context of the summary.</param>
        /// <returns>
        /// The value's summary.
        /// </returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Values that are not WorkflowFileData produce an empty summary.
            WorkflowFileData file = context.Value as WorkflowFileData;
            if (file != null)
            {
                A.Proxies.EntryInformationSummaryAttribute entrySummary = new A.Proxies.EntryInformationSummaryAttribute(true);
                // The entry text always comes from the activity's "EntryInformation" property,
                // whichever property is being summarized.
                string entryText = entrySummary.GetSummary(new ActivitySummaryContext(context.Activity, "EntryInformation"));

                string workflowPathText;
                // A bound property shows its binding summary, and this takes precedence over any
                // of the file's flags.
                if (context.Activity.IsBound(context.PropertyName))
                {
                    A.Proxies.EntryInformationSummaryAttribute workflowPathSummary = new A.Proxies.EntryInformationSummaryAttribute(false);
                    workflowPathText = workflowPathSummary.GetSummary(new ActivitySummaryContext(context.Activity, context.PropertyName));
                }
                else if (file.HasFlag(WorkflowFileFlags.IsAttachment))
                {
                    IAttachedPropertyContainer attachmentContainer = context.Activity.RootActivity as IAttachedPropertyContainer;
                    if (attachmentContainer != null)
                    {
                        IAttachedPropertyCollection attachedPropertyCollection =
                            AttachedPropertyUtils.GetAttachments(attachmentContainer);
                        if (attachedPropertyCollection != null)
                        {
                            // The attachment is looked up by using WorkflowPath as the attached
                            // property's key. A missing container, collection or linked property
                            // leaves the path text empty.
                            ILinkedProperty property = attachedPropertyCollection.GetProperty(file.WorkflowPath) as ILinkedProperty;
                            if (property != null)
                            {
                                workflowPathText = property.ToString();
                            }
                            else
                            {
                                workflowPathText = string.Empty;
                            }
                        }
                        else
                        {
                            workflowPathText = string.Empty;
                        }
                    }
                    else
                    {
                        workflowPathText = string.Empty;
                    }
                }
                else if (file.HasFlag(WorkflowFileFlags.IsFilePath) || file.HasFlag(WorkflowFileFlags.IsLocalPath))
                {
                    // File paths and local paths are shown exactly as stored.
                    workflowPathText = file.WorkflowPath;
                }
                else
                {
                    //old workflow  file with unknown path definition
                    workflowPathText = string.Empty;
                }

                ServerFilePathBrowserEditControl.FilePathType pathType;

                WorkflowFileFlags flags = file.Flags;

                // The location is chosen separately from the path text. IsAttachment wins over
                // IsLocalPath, so a file with both flags shows Server, and a file marked only
                // IsFilePath shows None.
                if (flags.HasFlag(WorkflowFileFlags.IsAttachment))
                {
                    pathType = ServerFilePathBrowserEditControl.FilePathType.Server;
                }
                else if (flags.HasFlag(WorkflowFileFlags.IsLocalPath))
                {
                    pathType = ServerFilePathBrowserEditControl.FilePathType.Local;
                }
                else
                {
                    pathType = ServerFilePathBrowserEditControl.FilePathType.None;
                }

                // The display name of the chosen path type becomes placeholder {2}.
                string fileLocationText = pathType.GetEnumDisplayName();
                return string.Format(format, workflowPathText, entryText, fileLocationText);
            }
            return string.Empty;
        }
    }
}
