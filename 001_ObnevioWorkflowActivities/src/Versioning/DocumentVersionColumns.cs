using System;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Versioning
{
    /// <summary>
    /// Flags choosing which version columns to return; each column has its own bit, 0x1 through
    /// 0x40.
    /// </summary>
    [Flags]
    public enum DocumentVersionColumns
    {
        [CommonWorkflowDisplayName("None")]
        None = 0x0,
        /// <summary>
        /// Each column also carries token info; the name in quotes is the token name and MetaTypes
        /// describe its kind.
        /// </summary>
        [CommonWorkflowDisplayName("Version")]
        [UnlocalizedTokenInfo("Version", MetaTypes = ComponentModel.TokenMetaTypes.Basic | ComponentModel.TokenMetaTypes.Document | ComponentModel.TokenMetaTypes.Integer | ComponentModel.TokenMetaTypes.Public | ComponentModel.TokenMetaTypes.Regular | ComponentModel.TokenMetaTypes.ReadOnly)]
        Version = 0x1,
        /// <summary>
        /// CreatedBy is typed as user, group and initiator, not as a document value.
        /// </summary>
        [CommonWorkflowDisplayName("CreatedBy")]
        [UnlocalizedTokenInfo("Created By", MetaTypes = ComponentModel.TokenMetaTypes.Group | ComponentModel.TokenMetaTypes.Initiator | ComponentModel.TokenMetaTypes.Processable | ComponentModel.TokenMetaTypes.ReadOnly | ComponentModel.TokenMetaTypes.Regular | ComponentModel.TokenMetaTypes.User)]
        CreatedBy = 0x2,
        /// <summary>
        /// CreationDate is the only DateTime column.
        /// </summary>
        [CommonWorkflowDisplayName("CreationDate")]
        [UnlocalizedTokenInfo("Creation Date", MetaTypes = ComponentModel.TokenMetaTypes.DateTime | ComponentModel.TokenMetaTypes.Document | ComponentModel.TokenMetaTypes.Public | ComponentModel.TokenMetaTypes.ReadOnly | ComponentModel.TokenMetaTypes.Regular)]
        CreationDate = 0x4,
        /// <summary>
        /// Comments, Labels, Changes and Signatures share one set of types and, unlike the first
        /// three columns, are not ReadOnly.
        /// </summary>
        [CommonWorkflowDisplayName("Comments")]
        [UnlocalizedTokenInfo("Comments", MetaTypes = ComponentModel.TokenMetaTypes.Basic | ComponentModel.TokenMetaTypes.Document | ComponentModel.TokenMetaTypes.Public | ComponentModel.TokenMetaTypes.Regular)]
        Comments = 0x8,
        [CommonWorkflowDisplayName("Labels")]
        [UnlocalizedTokenInfo("Labels", MetaTypes = ComponentModel.TokenMetaTypes.Basic | ComponentModel.TokenMetaTypes.Document | ComponentModel.TokenMetaTypes.Public | ComponentModel.TokenMetaTypes.Regular)]
        Labels = 0x10,
        [CommonWorkflowDisplayName("Changes")]
        [UnlocalizedTokenInfo("Changes", MetaTypes = ComponentModel.TokenMetaTypes.Basic | ComponentModel.TokenMetaTypes.Document | ComponentModel.TokenMetaTypes.Public | ComponentModel.TokenMetaTypes.Regular)]
        Changes = 0x20,
        [CommonWorkflowDisplayName("Signatures")]
        [UnlocalizedTokenInfo("Signatures", MetaTypes = ComponentModel.TokenMetaTypes.Basic | ComponentModel.TokenMetaTypes.Document | ComponentModel.TokenMetaTypes.Public | ComponentModel.TokenMetaTypes.Regular)]
        Signatures = 0x40,
    }
}
