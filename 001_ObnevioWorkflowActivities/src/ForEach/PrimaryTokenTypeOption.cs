namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// The token type chosen for a for-each-value loop's values (the proxy's TokenType property,
    /// edited by PrimaryTokenTypeEditControl).
    /// </summary>
    public class PrimaryTokenTypeOption
    {
        /// <summary>Text compared without regard to case.</summary>
        public PrimaryTokenTypeOption()
            : this(PrimaryTokenType.CaselessStringToken)
        {
        }

        public PrimaryTokenTypeOption(PrimaryTokenType tokenType)
        {
            this.TokenType = tokenType;
        }

        public PrimaryTokenType TokenType { get; private set; }
    }
}
