/*
 * Builds the runtime options for signing one repository entry and publishes the resulting
 * signature id as a workflow token. GetTaskOptions gathers the profile and entry, checks the
 * entry, works from a clone of Options, resolves tokens in the comment and in every target
 * signature id, then fills in the certificate and the optional signature image from the workflow's
 * attached property containers and the server options store. ProcessIdValue flattens resolved
 * token values into integer ids, and any failure there makes GetTaskOptions return null.
 * ProcessResults runs after the task and stores the signature id, or -1, in the "SignatureId"
 * token.
 */
using System;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Signs a single document with a digital Signature
    /// </summary>
    public class SignDocumentActivity : SingleEntryTaskObnevioActivityBase 
    {
        /// <summary>
        /// The options for the signing operation
        /// </summary>
        public SignDocumentOptions Options 
        {

            // A direct cast, so the getter returns null when OptionsBase is null and throws
            // InvalidCastException when it holds some other options type.
            get { return (SignDocumentOptions)OptionsBase; }
            set { OptionsBase = value; }
        }


        /// <inheritdoc />
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            var taskOptions = new Runtime.SignDocumentSignatureTaskOptions();
            taskOptions.Profile = GetProfile(context);
            Obnevio.Workflow.ComponentModel.EntryInformation82 entry = GetEntryInformation(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(entry);
            ActivityUtils.VerifyEntry(entry, taskOptions.Profile.Profile.Repository, context);
            // Token resolution and id parsing below act on the value returned by Clone(), not on
            // Options itself.
            taskOptions.ProxyOptions = this.Options.Clone();
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // Without a token service the comment is used as stored, and this loop adds nothing to
            // TargetSignatureIds.
            if (tokenService != null)
            {
                taskOptions.ProxyOptions.Properties.Comment = tokenService.ResolveTokens(context.Activity, taskOptions.ProxyOptions.Properties.Comment);
                if (taskOptions.ProxyOptions.Target.IncludeSignatureIds && taskOptions.ProxyOptions.Target.TargetSignatureIds != null)
                {
                    foreach (string tokenString in taskOptions.ProxyOptions.Target.TargetSignatureIds)
                    {
                        // One stored id string can resolve to several values. They are flattened
                        // into a list and passed as one array so ProcessIdValue handles each in
                        // turn; for example, a token resolving to 3 and "7" adds both ids.
                        ResolveTokenResults values = tokenService.ResolveTokens(context.Activity, tokenString, ResolveTokenMethod.TokenNames, false);
                        System.Collections.Generic.List<object> resolvedTokens = new System.Collections.Generic.List<object>();
                        values.AddResultValuesToList(resolvedTokens, true);
                        // An empty result array counts as success. If any element fails, null is
                        // returned at once and the certificate and image steps below never run.
                        if (!this.ProcessIdValue(taskOptions, resolvedTokens.ToArray(), context, true))
                        {
                            return null;
                        }
                    }
                }
            }
            // SetCertificateId throws rather than returning when no certificate can be found, so a
            // returned options object has a thumbprint set.
            SetCertificateId(taskOptions, context);
            SetAttachmentFile(taskOptions, context);
            return taskOptions;
        }

        private void SetAttachmentFile(Runtime.SignDocumentSignatureTaskOptions taskOptions, ActivityExecutionContext context)
        {
            // Cleared first so that each quiet exit below leaves the task with no image. A missing
            // attachment id, container or attachment means signing goes ahead without one even
            // when IncludeImage is true.
            taskOptions.SignatureImage.WorkflowPath = string.Empty;
            taskOptions.SignatureImage.Flags = ComponentModel.WorkflowFileFlags.None;
            if (taskOptions.ProxyOptions.Properties.IncludeImage)
            {
                var attachmentCollection = (ComponentModel.AttachedProperties.WorkflowAttachmentFileCollection)ActivityUtils.GetAttachedPropertyContainer(context, Obnevio.Workflow.ComponentModel.AttachedProperties.WorkflowAttachmentFileCollection.AttachmentCollectionProperty);
                if (attachmentCollection != null && !String.IsNullOrEmpty(taskOptions.ProxyOptions.Properties.ImageAttachmentId))
                {
                    ComponentModel.AttachedProperties.WorkflowAttachmentFile attachmentProperty = attachmentCollection.GetProperty(taskOptions.ProxyOptions.Properties.ImageAttachmentId);
                    if (attachmentProperty != null)
                    {
                        Obnevio.Workflow.Runtime.OptionsSystem options = ServerApplication.GetOptions();
                        if (options != null)
                        {
                            string xml = options.GetExternalObjectXml(attachmentProperty.Name, ComponentModel.WorkflowExternalObjectType.Attachment, true);
                            if (string.IsNullOrEmpty(xml))
                            {
                                // Unlike the cases skipped above, an attachment that is registered
                                // but has no stored XML stops the activity.
                                throw WER.NewFileNotFoundException(attachmentProperty.Name);
                            }
                            var attachment = new ComponentModel.AttachmentOptionSerializer();
                            attachment.LoadXml(xml, "FileAttachment", null, null, false);
                            // The stored path is prefixed with "$:\"; for a Path of "img\sig.png"
                            // this gives "$:\img\sig.png", marked as internal by the flag on the
                            // next line.
                            taskOptions.SignatureImage.WorkflowPath = "$" + @":\" + attachment.Path;
                            taskOptions.SignatureImage.Flags = ComponentModel.WorkflowFileFlags.IsInternal;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Sets the properties of the signing
        /// </summary>
        /// <param name="taskOptions">The options for the signing operation</param>
        /// <param name="context">The context of the shaing operation</param>
        private void SetCertificateId(Runtime.SignDocumentSignatureTaskOptions taskOptions, ActivityExecutionContext context)
        {
            ComponentModel.AttachedProperties.X509CertificateReferenceCollection certCollection = (ComponentModel.AttachedProperties.X509CertificateReferenceCollection)ActivityUtils.GetAttachedPropertyContainer(context, Obnevio.Workflow.ComponentModel.AttachedProperties.X509CertificateReferenceCollection.X509CertificateReferenceCollectionProperty);
            ComponentModel.AttachedProperties.X509CertificateReference certReference = null;
            Obnevio.Workflow.Runtime.OptionsSystem options = Obnevio.Workflow.ServerApplication.GetOptions();
            string certificateXml = null;
            if (certCollection != null)
            {
                // The reference is looked up by the options' InternalCertificateId.
                certReference = certCollection.GetProperty(taskOptions.ProxyOptions.InternalCertificateId);
                if (certReference != null)
                {
                    certificateXml = options.GetExternalObjectXml(certReference.Name, ComponentModel.WorkflowExternalObjectType.X509Certificate, true);
                    if (!string.IsNullOrWhiteSpace(certificateXml))
                    {
                        ComponentModel.Objects.CertificateProperties certificate = new ComponentModel.Objects.CertificateProperties();
                        certificate.LoadXml(certificateXml, "Certificate", null, null, false);
                        taskOptions.CertificateThumbprint = certificate.Thumbprint;
                        // Certificates found here are always reported with this fixed store name
                        // together with the thumbprint read from their XML.
                        taskOptions.CertificateStore = "Workflow Store";
                    }
                }
            }
            // One check covers each failure point: no certificate container, an id not in it, or
            // XML that is null, empty or whitespace.
            if (certCollection == null || certReference == null || string.IsNullOrWhiteSpace(certificateXml))
            {
                ThrowCertificateNotFoundError(context, certCollection, certReference, certificateXml);
            }
        }
        /// <inheritdoc />
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // The base handling runs first; the token below is set whether or not the task
            // succeeded.
            base.ProcessResults(executionContext, results);
            
            // -1 stays when the task failed, returned no results, or returned no
            // SignDocumentSignatureTaskResult, so later activities always find a value under
            // "SignatureId".
            Int32 signatureId = -1;
            if (results.SuccessWithResults)
            {
                Runtime.SignDocumentSignatureTaskResult sigResult = results.GetFirstResult<Runtime.SignDocumentSignatureTaskResult>();
                if (sigResult != null)
                {
                    signatureId = sigResult.SignatureId;
                }
            }
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, executionContext.Activity, "SignatureId", signatureId);
        }

        /// <summary>
        /// Returns true only when every id in value was parsed and added. Arrays are walked element
        /// by element, strings go through int.TryParse, and any other non-null object goes through
        /// Convert.ToInt32.
        /// </summary>
        private Boolean ProcessIdValue(Runtime.SignDocumentSignatureTaskOptions taskOptions, object value, ActivityExecutionContext context, bool reportWarning = true)
        {
            if (value != null)
            {
                var array = value as Array;
                if (array != null)
                {
                    try
                    {
                        var memberResult = true;
                        for (int i = 0; i < array.Length; i++)
                        {
                            try
                            {
                                var idValue = array.GetValue(i);
                                // Recurses with &= so every element is still tried after a
                                // failure; for ["4", "x", "9"], ids 4 and 9 are added, "x" logs a
                                // warning, and the result is false.
                                memberResult &= ProcessIdValue(taskOptions, idValue, context, false);
                            }
                            catch (FormatException ex)
                            {
                                //log each item that fails, but continue and return failure at the end
                                TrackWarning(ex);
                                memberResult = false;
                            }
                        }
                        return memberResult;
                    }
                    catch (Exception ex)
                    {
                        TrackWarning(ex);
                        return false;
                    }
                }
                var stringValue = value as string;
                if (stringValue != null)
                {
                    // An empty string skips parsing and reaches the final return false without
                    // logging any warning.
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        int intValue;
                        // For example, "12" adds 12, while "1.5", "abc" or a value beyond Int32
                        // fails with a warning.
                        if (!int.TryParse((string)value, out intValue))
                        {
                            TrackWarning(WER.NewInvalidOperationException(WFErr.CouldNotParseId, value));
                            return false;
                        }
                        else
                        {
                            taskOptions.TargetSignatureIds.Add(intValue);
                            return true;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Numeric values are converted, so a long 42 gives 42 and a double 2.5
                        // rounds to 2. An out-of-range number or a non-convertible object throws
                        // and is caught below.
                        var entryId = Convert.ToInt32(value);
                        taskOptions.TargetSignatureIds.Add(entryId);
                        return true;
                    }
                    catch (Exception e)
                    {
                        TrackWarning(WER.NewInvalidOperationException(WFErr.CouldNotParseId, value));
                        WfLog.TraceActivity(e.ToString());
                        return false;
                    }
                }
            }
            // Reached for null values and empty strings; both count as failure without a warning.
            return false;
        }
        private void ThrowCertificateNotFoundError(ActivityExecutionContext context, ComponentModel.AttachedProperties.X509CertificateReferenceCollection collection, ComponentModel.AttachedProperties.X509CertificateReference reference, string certificateXml)
        {
            // The data entries show which lookup stage failed: -1 or the not-applicable string
            // marks a piece that was never found. For example, a container of 3 references with an
            // unknown id gives CertCollCount 3, N/A for the reference fields and Xml -1.
            var error = WER.NewInvalidOperationException(WFErr.ObjectNotFound);
            error.Data["CertCollCount"] = collection != null ? collection.Count : -1;
            error.Data["CertId "] = reference != null ? reference.Id.ToString() : CommonWorkflowStrings.NotApplicable;
            error.Data["CertIID"] = reference != null ? reference.InternalId.ToString() : CommonWorkflowStrings.NotApplicable;
            error.Data["CertName"] = reference != null ? reference.Name : CommonWorkflowStrings.NotApplicable;
            error.Data["CertThumbprint"] = reference != null ? reference.Thumbprint : CommonWorkflowStrings.NotApplicable;
            // Only the length of the certificate XML is recorded, not its content.
            error.Data["Xml"] = certificateXml != null ? certificateXml.Length : -1;
            WriteDiagnosticDataToException(error, context);
            // This method never returns normally; callers depend on that to stop the activity.
            throw error;
        }
    }
}
