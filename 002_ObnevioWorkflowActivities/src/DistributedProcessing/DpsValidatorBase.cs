/*
 * Validates DPS activities in the designer. After the base token validation, only proxies that are
 * DpsProxyBase get a server check. ValidateServer runs only when the root activity holds attached
 * properties and the application is connected. It synchronizes the server list, resolves the
 * default or the selected server, and reports a missing one as a warning. A resolved server is
 * fetched through the validation cache; its cached error is then reported, or else its connection
 * is tested. Exceptions during the check become warnings carrying their message.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>
    /// Represents a validator for DPS activities
    /// </summary>
    public class DpsValidatorBase : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // Other proxy types get only the base validation.
            DpsProxyBase dpsProxy = context.Proxy as DpsProxyBase;
            if (dpsProxy == null)
            {
                return;
            }

            this.ValidateServer(context, dpsProxy);
        }

        protected virtual void ValidateServer(ValidationContext context, DpsProxyBase proxy)
        {
            IAttachedPropertyContainer container = proxy.RootActivity as IAttachedPropertyContainer;
            string dpsInternalId = proxy.DpsServerOptions.InternalID;
            try
            {
                if ((container != null) && WorkflowApplication.Default.IsConnected)
                {
                    DistributedProcessingServerReferenceCollection dpsCol = AttachedPropertyUtils.SynchronizeDpsServers(
                        container,
                        new PropertyDesignerOptions(),
                        true);

                    // UseDefault picks the collection's DefaultItem; otherwise the saved
                    // InternalID is looked up.
                    DistributedProcessingServerReference dpsRef = !proxy.DpsServerOptions.UseDefault ?
                        dpsCol.GetProperty(dpsInternalId) : dpsCol.DefaultItem;
                    // The two checks split the missing case: with UseDefault and no default server
                    // only DpsRequired is added, and with a named choice that no longer resolves
                    // only DpsMissing is added.
                    if (proxy.DpsServerOptions.UseDefault && (dpsRef == null))
                    {
                        AddError(WER.GetErrorMessage((int)WorkflowErrorCode.DpsRequired, null), proxy, ErrorLevel.Warning, false);
                    }
                    if (!proxy.DpsServerOptions.UseDefault && (dpsRef == null))
                    {
                        AddError(WER.GetErrorMessage((int)WorkflowErrorCode.DpsMissing, null), proxy, ErrorLevel.Warning, false);
                    }
                    else if (dpsRef != null)
                    {
                        // check if we've already validated this server
                        object dpsInfo = ValidationCacheHelper.GetDistributedProcessingServer(dpsRef.Name, dpsRef.Id, context.Proxy, context.Cache);
                        if (dpsInfo is MetadataValidationError)
                        {
                            AddError((MetadataValidationError)dpsInfo, context);
                        }
                        else if (dpsInfo is DistributedProcessingServer)
                        {
                            TestServer(context, proxy, (DistributedProcessingServer)dpsInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while synchronizing or looking up servers is reported as a warning
                // with the exception message rather than stopping validation.
                AddError(e.Message, proxy, ErrorLevel.Warning, false);
            }
        }

        // tests the connection to this dps.
        protected virtual bool TestServer(ValidationContext context, DpsProxyBase proxy, DistributedProcessingServer server)
        {
            MetadataValidationError dpsError = ValidationCacheHelper.TestConnection(server, context.Proxy, context.Cache);
            // A null result means the test found no problem; a non-null error is both logged as a
            // diagnostic and added to the results.
            if (dpsError != null)
            {
                Obnevio.ExceptionHandler.DiagnosticException(dpsError.Error);
                AddError(dpsError, context);
            }

            return (dpsError == null);
        }
    }
}
