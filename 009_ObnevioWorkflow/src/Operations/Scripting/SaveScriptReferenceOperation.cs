/*
 * Initialize checks the request, parses the stored form into a ScriptReferenceInformation and
 * checks the caller's permission. Execute then saves the reference as a ScriptReference external
 * object and answers with its id. Execute depends on the fields that Initialize sets, so
 * Initialize must run first.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Scripting
{
    /// <summary>Stores a script reference (Value: its stored form; Id: the one it replaces, 0 for a new one); answers its id.</summary>
    internal sealed class SaveScriptReferenceOperation : WcfOperationBase
    {
        private ScriptReferenceInformation reference;
        private int id;

        protected override KnownOperation Operation => KnownOperation.SaveScriptReference;

        public override void Initialize(WcfOperationContext context)
        {
            string value = context.Parameters.GetParameter<string>("Value");
            // A null or empty Value is rejected before any parsing is tried.
            if (string.IsNullOrEmpty(value))
                throw WER.NewArgumentNullException("Value");
            this.reference = new ScriptReferenceInformation();
            // The reference is parsed through SetOptionData from an object that carries only the
            // value.
            this.reference.SetOptionData(new ExternalObjectData { Value = value });
            // A missing Id becomes 0, which marks a new reference.
            this.id = context.Parameters.GetNullableParameter<int>("Id") ?? 0;
            // The permission check comes after the parameters are read, and before
            // base.Initialize.
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.OtherServerFunctionsFlag);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // The name comes from the parsed assembly name, and the value is written again with
            // SaveValue rather than stored as the raw text received.
            ExternalObjectData data = new ExternalObjectData { Id = this.id, Name = this.reference.AssemblyName, Type = WorkflowExternalObjectType.ScriptReference, Value = this.reference.SaveValue() };
            return WcfOperationResult.Create(ServerApplication.GetOptions().SetExternalObject(data));
        }
    }
}
