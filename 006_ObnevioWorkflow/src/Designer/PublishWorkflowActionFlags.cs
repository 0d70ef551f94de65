using System;

namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// Options controlling how a workflow is published.
    /// </summary>
    [Flags]
    public enum PublishWorkflowActionFlags
    {
        /// <summary>
        /// Each value is one bit so flags combine, for example ShowProgress | UpdateWithoutPrompt
        /// is 20.
        /// </summary>
        None = 0,
        PublishOnSave = 1,
        IsTemplate = 2,
        ShowProgress = 4,
        GenerateCanvasKey = 8,
        UpdateWithoutPrompt = 16,
        HideRulePrompt = 32,
        HideResultPrompt = 64,
        WasPublishedFromRunWorkflow = 128,
    }
}
