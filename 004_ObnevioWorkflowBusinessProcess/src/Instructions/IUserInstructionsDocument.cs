namespace Obnevio.Workflow.BusinessProcess.Instructions
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Represents the user step instructions document that reside on the step.
    /// </summary>
    [System.Runtime.InteropServices.Guid("5867BEE5-5501-40F4-923D-10FB9CB10642")]
    public interface IUserInstructionsDocument
    {
        /// <summary>
        /// Instructions are indexed from 0 to InstructionCount minus 1. LoadXml fills the document
        /// from XML.
        /// </summary>
        int InstructionCount { get; }
        IStepInstructions GetStepInstructions(int index);
        void LoadXml(string xml);
    }
}
