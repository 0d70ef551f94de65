/*
 * Server operation that kills an external process by id. Initialize checks the id parameter and
 * the caller's server permission and stores the id. Execute then asks the ExternalProcessSystem to
 * kill that process and reports any failure in the result instead of throwing.
 */
using System;
using System.Security.Principal;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Workflow.Runtime.Tracking;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Operations
{
    internal sealed class KillProcessOperation : WcfOperationBase
    {
        #region Properties

        protected override KnownOperation Operation
        {
            get { return KnownOperation.KillProcess; }
        }

        #endregion Properties

        #region Fields

        // SINGLE
        private int processId;

        #endregion Fields

        #region Methods

        public override void Initialize(WcfOperationContext context)
        {
            int? id = context.Parameters.GetIdParameter<int>();
            // A missing id stops initialization before the permission check, so processId is never
            // set and base.Initialize is never reached.
            if (!id.HasValue)
            {
                throw WER.NewArgumentNullException("Id");
            }

            PermissionChecker.CheckPermission(WorkflowServerActionTypes.Server);

            this.processId = id.Value;

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            ExternalProcessSystem process = ServerApplication.GetSystem<ExternalProcessSystem>();

            // An exception from KillProcess is returned as the result's Error rather than thrown;
            // success returns the shared DefaultSuccess result.
            try
            {
                process.KillProcess(this.processId);
            }
            catch (Exception e)
            {
                return new WcfOperationResult() { Error = e };
            }

            return WcfOperationResult.DefaultSuccess;
        }

        #endregion Methods
    }
}
