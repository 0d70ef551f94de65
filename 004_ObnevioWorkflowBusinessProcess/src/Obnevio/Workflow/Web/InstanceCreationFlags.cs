namespace Obnevio.Workflow.Web
{
    [System.Runtime.Serialization.DataContractAttribute(Name = "InstanceCreationFlags", Namespace = "http://schemas.datacontract.org/2004/07/Obnevio.Workflow.ComponentModel.DataContracts.Creation")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    internal enum InstanceCreationFlags : long
    {

        [System.Runtime.Serialization.EnumMember()]
        None = 0,

        [System.Runtime.Serialization.EnumMember()]
        FromMessageQueue = 1,

        [System.Runtime.Serialization.EnumMember()]
        FromUser = 2,

        [System.Runtime.Serialization.EnumMember()]
        FromInvokeWorkflow = 4,

        [System.Runtime.Serialization.EnumMember()]
        DebuggingEnabled = 8,
    }
}
