/*
 * Validation support for forms activities. When the activity proxy has a web service and a form
 * reference, it opens a default connection and runs FormFieldSynchronizer against the validation
 * context's cache. Synchronized options are written back into the proxy. Warnings are reported
 * both as validation warnings and in the proxy's FieldValidationErrors, with duplicates skipped.
 * Any exception is reported once as an error, wrapped in the server-not-found message.
 */
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects.Options;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Activities.Forms
{
    public abstract class FormsValidatorBase : TokenValidatorBase
    {
        protected void ValidateAndSynchronizeFormFields(ValidationContext context, IFormsFieldActivityProxy castProxy, IContainFieldValidationErrors errorsProxy)
        {
            try
            {
                WorkflowWebService formsService = castProxy.GetWebService();
                if (formsService != null)
                {
                    ObnevioFormBusinessProcessReferenceOptions businessProcess = castProxy.Fields?.Form;
                    if (businessProcess != null)
                    {
                        using (var connection = WorkflowConnection.CreateDefaultConnection())
                        {
                            FormFieldSynchronizer.SynchronizeFormFieldOptionResults results = RunSynchronizer(context, castProxy, formsService, businessProcess, connection);
                            if (results.OptionsUpdated)
                            {
                                // The first run may replace castProxy.Fields, so the second run
                                // re-checks the updated fields. Only the second run's warnings are
                                // reported. Both runs use the same context cache, so the second
                                // run reuses the server data loaded by the first.
                                results = RunSynchronizer(context, castProxy, formsService, businessProcess, connection);
                            }

                            foreach (Exception ex in results.Warnings)
                            {
                                AddError(ex.Message, castProxy, Workflow.ErrorLevel.Warning, true);

                                if (errorsProxy != null)
                                {
                                    // The error list is created on first use, and the Contains
                                    // check keeps each message only once.
                                    if (errorsProxy.FieldValidationErrors == null)
                                    {
                                        errorsProxy.FieldValidationErrors = new List<string>();
                                    }
                                    if (!errorsProxy.FieldValidationErrors.Contains(ex.Message))
                                    {
                                        errorsProxy.FieldValidationErrors.Add(ex.Message);
                                    }
                                }
                            }
                            // Called after all warnings are recorded, so the Fields property shows
                            // the new errors.
                            castProxy.RefreshPropertyValidationErrors(nameof(IFormsFieldActivityProxy.Fields));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the block, including opening the connection, becomes a single
                // error-level message.
                AddError(string.Format(Resources.Validation_RetrieveFormFields_ServerNotFound, ex.Message), castProxy, ErrorLevel.Error, false);
            }
        }

        /// <summary>
        /// Creates a new synchronizer over the shared context cache each time. If the results carry
        /// an Error, it is reported and the fields are left unchanged. Otherwise the proxy's fields
        /// are replaced only when OptionsUpdated is set.
        /// </summary>
        private FormFieldSynchronizer.SynchronizeFormFieldOptionResults RunSynchronizer(ValidationContext context, IFormsFieldActivityProxy castProxy, WorkflowWebService service,
            ObnevioFormBusinessProcessReferenceOptions formOptions, Workflow.WorkflowConnection connection)
        {
            var synchronizer = new FormFieldSynchronizer(context.Cache);
            FormFieldSynchronizer.SynchronizeFormFieldOptionResults results = synchronizer.TrySynchronizeFormFields(service, castProxy.Fields, connection);
            if (results.Error != null)
            {
                this.AddError(results.Error.Message, castProxy, Workflow.ErrorLevel.Error, false);
            }
            else if (results.Error == null && results.OptionsUpdated)
            {
                castProxy.Fields = results.SynchronizedOptions;
            }
            return results;
        }
    }
}
