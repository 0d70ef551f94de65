using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.Formula.TokenImp
{
    /// <summary>
    /// Data type used for formula tokens, corresponds to <see cref="EvalType"/>
    /// </summary>
    internal struct TokenTypesFlag
    {
        /// <summary>
        /// Each constant is a bit mask over TokenMetaTypes, used to group token types by their
        /// evaluation type.
        /// </summary>
        public const TokenMetaTypes
            NumberTypes = (TokenMetaTypes)0x20000C380C, BoolTypes = (TokenMetaTypes)0x1, DateTypes = (TokenMetaTypes)0x10, DateTimeTypes = (TokenMetaTypes)0xE0, StringTypes = (TokenMetaTypes)0x202;
    }
}
