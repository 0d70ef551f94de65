using System.Collections.Generic;
using System.Workflow.ComponentModel;

using Obnevio.Workflow.Activities.Web.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.Web.WebForm
{
    /// <summary>
    /// The TaskActivity object for setting the result of a WebFormTaskActivity.
    /// </summary>
    public class WebFormTaskActivity : HttpWebRequestTaskActivity
    {
        /// <summary>
        /// Option Dependency Property.
        /// </summary>
        public static DependencyProperty FormDataProperty;

        /// <summary>
        /// Option Dependency Property Name.
        /// </summary>
        public static string FormDataPropertyName = "FormData";

        /// <summary>
        /// Static FormWebRequestTaskActivity Constructor.
        /// </summary>
        static WebFormTaskActivity()
        {
            FormDataProperty = System.Workflow.ComponentModel.DependencyProperty.Register(
                FormDataPropertyName,
                typeof(FormDataOptions),
                typeof(WebFormTaskActivity),
                new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// Gets/Sets the Options.
        /// </summary>
        public FormDataOptions FormData
        {
            get
            {
                return (FormDataOptions)GetValue(FormDataProperty);
            }
            set
            {
                SetValue(FormDataProperty, value);
            }
        }

        /// <summary>
        /// Create the HttpWebRequestTaskOptions that will be used to execute the request.
        /// Subclasses will override this to provide different HttpWebRequestTaskOptions.
        /// </summary>
        protected override HttpWebRequestTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            // The base options are built first, so the URL, headers and body are already resolved
            // before the form fields are added.
            HttpWebRequestTaskOptions taskOptions = base.CreateTaskOptions(executionContext, tokenService);

            taskOptions.HasForm = true;

            // The form data is cloned so that resolving the fields never changes the designed
            // FormData.
            FormDataOptions formData = FormData.Clone();
            foreach (FormField field in formData.FormFields)
            {
                ResolveField(field, executionContext, tokenService);
            }

            taskOptions.FormData = formData;

            return taskOptions;
        }

        /// <summary>
        /// Resolves the Name and the Value fields, and the fields
        /// in the AdvancedFormOptions.
        /// </summary>
        /// <param name="field">The form field to resolve.</param>
        private void ResolveField(FormField field, ActivityExecutionContext executionContext, ITokenService tokenService)
        {
            List<WorkflowFileData> bookmarks = new List<WorkflowFileData>();
            // Any files the value's token refers to are collected into bookmarks.
            bool hasFiles = WorkflowFileDataExtensions.RetrieveFilesFromToken(executionContext, tokenService, field.Value, bookmarks);
            // A field is manual when auto-configure is off and its type is not File; a manual
            // field is always sent as text, even when its token refers to files.
            bool manual = !field.Options.AutoConfigure && (field.Options.FieldType != WebFormFieldTypesEnum.File);
            if (hasFiles && !manual)
            {
                // HasFile is set even when no bookmarks were gathered; in that case Bookmark stays
                // as it was.
                if (bookmarks.Count > 0)
                {
                    field.Bookmarks = bookmarks.ConvertToBookmarks(executionContext);
                    field.Bookmark = field.Bookmarks[0];
                }

                field.HasFile = true;

                // We do not want to have the file name in the value field since this value is used only when it is not file, such
                // as when only test is selected.
                field.Value = string.Empty;
            }
            else
            {
                // Do not resolve a file token into URIs because the web request activity will make a request
                // to the URIs to get the text.
                field.Value = tokenService.ResolveTokens(executionContext.Activity, field.Value);
            }

            // The name and header options are resolved for every field, whether it is a file or
            // text.
            field.Name = tokenService.ResolveTokens(executionContext.Activity, field.Name);
            field.Options.ContentType = tokenService.ResolveTokens(executionContext.Activity, field.Options.ContentType);
            field.Options.Filename = tokenService.ResolveTokens(executionContext.Activity, field.Options.Filename);
            field.Options.ContentTransferEncoding = tokenService.ResolveTokens(executionContext.Activity, field.Options.ContentTransferEncoding);
        }
    }
}
