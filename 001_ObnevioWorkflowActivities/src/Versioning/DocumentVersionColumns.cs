/*
 * Bit flags selecting version-history columns, from Version at 0x1 to Signatures at 0x40. Each
 * column member carries a common display name plus an unlocalized token name with meta-type flags
 * describing that token; None has only a display name. Combining members picks several columns at
 * once, for example Version with CreationDate gives 0x5.
 */
using System;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Versioning
{
    [Flags]
    public enum DocumentVersionColumns
    {
        [CommonWorkflowDisplayName("None")]
        None = 0x0,
        /// <summary>
        /// Version, CreatedBy and CreationDate are the only columns whose token flags include
        /// ReadOnly.
        /// </summary>
        [CommonWorkflowDisplayName("Version")]
        [UnlocalizedTokenInfo("Version", MetaTypes = TokenMetaTypes.Basic | TokenMetaTypes.Document | TokenMetaTypes.Integer | TokenMetaTypes.Public | TokenMetaTypes.Regular | TokenMetaTypes.ReadOnly)]
        Version = 0x1,
        /// <summary>
        /// Unlike the other columns, CreatedBy's token flags include User, Group and Initiator but
        /// neither Document nor Public.
        /// </summary>
        [CommonWorkflowDisplayName("CreatedBy")]
        [UnlocalizedTokenInfo("Created By", MetaTypes = TokenMetaTypes.Group | TokenMetaTypes.Initiator | TokenMetaTypes.Processable | TokenMetaTypes.ReadOnly | TokenMetaTypes.Regular | TokenMetaTypes.User)]
        CreatedBy = 0x2,
        [CommonWorkflowDisplayName("CreationDate")]
        [UnlocalizedTokenInfo("Creation Date", MetaTypes = TokenMetaTypes.DateTime | TokenMetaTypes.Document | TokenMetaTypes.Public | TokenMetaTypes.ReadOnly | TokenMetaTypes.Regular)]
        CreationDate = 0x4,
        [CommonWorkflowDisplayName("Comments")]
        [UnlocalizedTokenInfo("Comments", MetaTypes = TokenMetaTypes.Basic | TokenMetaTypes.Document | TokenMetaTypes.Public | TokenMetaTypes.Regular)]
        Comments = 0x8,
        [CommonWorkflowDisplayName("Labels")]
        [UnlocalizedTokenInfo("Labels", MetaTypes = TokenMetaTypes.Basic | TokenMetaTypes.Document | TokenMetaTypes.Public | TokenMetaTypes.Regular)]
        Labels = 0x10,
        [CommonWorkflowDisplayName("Changes")]
        [UnlocalizedTokenInfo("Changes", MetaTypes = TokenMetaTypes.Basic | TokenMetaTypes.Document | TokenMetaTypes.Public | TokenMetaTypes.Regular)]
        Changes = 0x20,
        [CommonWorkflowDisplayName("Signatures")]
        [UnlocalizedTokenInfo("Signatures", MetaTypes = TokenMetaTypes.Basic | TokenMetaTypes.Document | TokenMetaTypes.Public | TokenMetaTypes.Regular)]
        Signatures = 0x40,
    }
}
