/*
 * Lists the security levels an annotation can carry, Public, Protected and Private as 0, 1 and 2,
 * with each member tagged by a resource-key description and a display name for the designer.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using System.Workflow.Runtime.Hosting;
using System.Drawing.Design;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Annotations 
{
    #region AnnotationSecurityType enum
    [Serializable]
    public enum AnnotationSecurityType
    {
        /// <summary>
        /// Public is 0, so a field of this type left unset reads as Public.
        /// </summary>
        [SRDescription("AnnotationSecurityType_Public_Description")]
        [CommonWorkflowDisplayName("Public")]
        Public = 0,

        [SRDescription("AnnotationSecurityType_Protected_Description")]
        [CommonWorkflowDisplayName("Protected")]
        Protected = 1,

        [SRDescription("AnnotationSecurityType_Private_Description")]
        [CommonWorkflowDisplayName("Private")]
        Private = 2,
    }
    #endregion
}
