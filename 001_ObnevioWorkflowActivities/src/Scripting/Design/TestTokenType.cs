/*
 * Value types for test tokens, numbered 0 to 6 from Object to Long, each shown through a localized
 * display-name key.
 */
using System;

namespace Obnevio.Workflow.Activities.Scripting.Design
{
    public enum TestTokenType
    {
        [SRDisplayName("Script_ObjectToken")]
        Object,
        [SRDisplayName("Script_StringToken")]
        String,
        [SRDisplayName("Script_IntegerToken")]
        Integer,
        /// <summary>
        /// Decimal is displayed through the Script_NumberToken key.
        /// </summary>
        [SRDisplayName("Script_NumberToken")]
        Decimal,
        [SRDisplayName("Script_BooleanToken")]
        Bool,
        [SRDisplayName("Script_DateToken")]
        DateTime,
        [SRDisplayName("Script_LongIntegerToken")]
        Long
    }
}
