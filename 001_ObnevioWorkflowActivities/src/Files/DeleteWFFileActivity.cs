using System;
using System.Workflow.ComponentModel;

using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.Files
{
    /// <summary>
    /// The DeleteWFFileActivity is used to delete a file or directory given a path.
    /// If the user specifies deleting a directory, it will be deleted along with all of its contents.
    /// </summary>
    public class DeleteWFFileActivity : ActivityBase
    {
        internal const string OptionsPropertyName = "Options";
        internal static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(DeleteWFFileOptions), typeof(DeleteWFFileActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>
        /// Gets or sets the options of this activity.
        /// </summary>
        public DeleteWFFileOptions Options
        {
            get { return (DeleteWFFileOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public DeleteWFFileActivity()
        { }

        /// <summary>
        /// File IO failures are logged as warnings and all others as errors; either way the
        /// activity closes so the workflow moves on.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            try
            {
                DeleteWFFileOptions options = Options;

                // With no options set the step does nothing and still closes.
                if (options != null)
                {
                    DeleteWFFileModule m = new DeleteWFFileModule();
                    // Works on a copy so the module never changes the activity's stored options.
                    m.DoWork(executionContext, options.Clone());
                }
            }
            catch (WorkflowIOException ex)
            {
                TrackWarning(ex);
            }
            catch (Exception ex)
            {
                TrackError(ex);
            }
            return ActivityExecutionStatus.Closed;
        }
    }
}
