/*
 * Checks a create-list-item activity at design time. After the base token checks, it opens a
 * default connection, finds the activity's web service by name, tests it, and loads the named
 * SharePoint list. It then checks the Url and Folder tokens. Each configured field's name is
 * checked against the list's creatable fields, and its values' tokens are validated. Every
 * required list field must also be supplied. Each problem adds an error to the context; failures
 * in lookup, test or list loading stop further checks.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.SharePoint;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.SharePoint
{
    internal sealed class CreateSharePointListItemActivityValidator : TokenValidatorBase
    {
        public override bool RequiresProfile()
        {
            return false;
        }

        public override void Validate(ValidationContext context)
        {
            // Base validation runs first, so its errors are reported even when the checks below
            // return early.
            base.Validate(context);

            // The cast sits outside every try block, so a proxy of another type throws here
            // instead of becoming a validation error.
            CreateSharePointListItemActivityProxy createActivity = (CreateSharePointListItemActivityProxy)context.Proxy;
            CreateSharePointListItemProxyOptions options = createActivity.Options;
            WorkflowWebService connector = createActivity.WorkflowWebServiceReference;

            WebServiceReference webServiceReference = null;

            SharePointServer server = null;

            SharePointList list = null;

            if (connector == null)
            {
                //error already handled in base
                return;
            }

            // The connection is disposed when validation ends, including on each early return
            // inside the block.
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                try
                {
                    Objects.Options.WebServiceOptions webServiceOptions = null;
                    // Any exception while finding the web service or reading its options is
                    // reported as a missing server, and validation stops.
                    try
                    {
                        webServiceReference = connection.Settings.WebServices.GetItem(connector.Name);
                        webServiceOptions = webServiceReference.GetWebServiceOptions();
                    }
                    catch
                    {
                        this.AddError(new MetadataValidationError(string.Format(Resources.Validation_SharepointServerDoesNotExist, connector.Name), createActivity, Workflow.ErrorLevel.Error), context);
                        return;
                    }

                    // A failed service test is logged as a diagnostic before the same
                    // missing-server error is reported.
                    try
                    {
                        connection.Settings.WebServices.TestServiceReference(webServiceOptions);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.DiagnosticException(ex);

                        this.AddError(new MetadataValidationError(string.Format(Resources.Validation_SharepointServerDoesNotExist, connector.Name), createActivity, Workflow.ErrorLevel.Error), context);
                        return;
                    }

                    // A failure while building the server or loading the list named in the options
                    // is reported as a missing list on that connector.
                    try
                    {
                        server = new SharePointServer(connection, webServiceReference);
                        list = server.GetList(options.ListName);
                    }
                    catch
                    {
                        this.AddError(new MetadataValidationError(string.Format(Resources.Validation_SharepointListDoesNotExist, options.ListName, connector.Name), createActivity), context);
                        return;
                    }

                    // Url and Folder are optional; their tokens are validated only when they are
                    // non-null.
                    if (options.Url != null)
                    {
                        ValidateTokenString(context, options.Url);
                    }

                    if (options.Folder != null)
                    {
                        ValidateTokenString(context, options.Folder);
                    }

                    List<SharePointListField> fieldList = list.GetAllFieldsForCreation() as List<SharePointListField>; //anticipate change from list to readonlycollection

                    // Only fields available for creation are collected, and their names form the
                    // set that each configured field is checked against.
                    HashSet<string> fieldNames = new HashSet<string>();
                    foreach (SharePointListField sharepointListField in fieldList)
                    {
                        fieldNames.Add(sharepointListField.Name);
                    }

                    // This set holds only configured names that exist in the list, so a misspelled
                    // field cannot also satisfy a required one.
                    HashSet<string> fieldDataNames = new HashSet<string>();

                    foreach (SharePointFieldProxyData field in options.FieldData)
                    {
                        // Suppose the list has Title and Status and the options name Title and
                        // Owner: Owner gets a not-in-list error, and Title is recorded.
                        if (!fieldNames.Contains(field.Name))
                        {
                            this.AddError(new MetadataValidationError(
                                string.Format(
                                    Resources.Validation_SharePointFieldNotInList,
                                    field.DisplayName,
                                    list.Title),
                                createActivity), context);
                        }
                        else
                        {
                            fieldDataNames.Add(field.Name);
                        }

                        // Values are token-checked even for fields missing from the list, and null
                        // Data is skipped.
                        if (field.Data != null)
                        {
                            foreach (string value in field.Data)
                            {
                                //Report all validation errors with the 'field' as the disambiguator
                                ValidateTokenString(context, value, field.DisplayName);
                            }
                        }
                    }

                    // Each Required list field must appear among the recorded names; a required
                    // field with an empty value still passes this check.
                    foreach (SharePointListField sharepointListField in fieldList)
                    {
                        if (sharepointListField.HasAttribute(SharePointListFieldAttributes.Required))
                        {
                            if (!fieldDataNames.Contains(sharepointListField.Name))
                            {
                                this.AddError(new MetadataValidationError(
                                    string.Format(
                                        Resources.Validation_SharePointRequiredFieldNotIncluded,
                                        sharepointListField.DisplayName),
                                    createActivity), context);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception not handled above becomes one error carrying its message, and
                    // validation stops.
                    this.AddError(new MetadataValidationError(ex.Message, createActivity), context);
                    return;
                }
            }
        }
    }
}
