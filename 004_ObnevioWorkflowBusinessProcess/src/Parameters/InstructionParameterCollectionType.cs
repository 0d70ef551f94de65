namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    /// <summary>
    /// None is 0. Unknown is the fallback when XML names a collection type this version does not
    /// know.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum InstructionParameterCollectionType
    {
        /// <summary>
        /// A 4x process definition.
        /// </summary>
        None = 0,

        /// <summary>
        /// A 5x semantic process definition.
        /// </summary>
        Form,

        /// <summary>
        /// A arbitrary collection of parameters.
        /// </summary>
        Collection,

        /// <summary>
        /// Any parameter collection not issued by this version of WFEngine.
        /// </summary>
        Unknown
    }
}
