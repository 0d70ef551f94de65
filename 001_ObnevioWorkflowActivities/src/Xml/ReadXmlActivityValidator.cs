/*
 * Checks the token syntax in a ReadXmlActivityProxy: the input XML, each option's XPath expression
 * and, when an option does not generate its own token, its surrogate token name. For AllMatchesMV
 * options, the first token in the surrogate name must also be multivalued. For any other proxy
 * type, only the base validation runs.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Xml
{
    public class ReadXmlActivityValidator : TokenValidatorBase
    {
        /// <inheritdoc />
        public override bool RequiresProfile()
        {
            // Validation here needs no profile.
            return false;
        }

        /// <inheritdoc />
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            var proxy = context.Proxy as ReadXmlActivityProxy;
            if(proxy == null)
            {
                return ;
            }
            this.ValidateTokenString(context, proxy.InputXml);

            foreach (var e in proxy.Options)
            {
                this.ValidateTokenString(context, e.XPathExpression, e.Name);
                if (!e.GenerateToken)
                {
                    this.ValidateTokenString(context, e.SurrogateTokenName, e.Name);
                    if (e.MatchType == PatternMatchingMatchType.AllMatchesMV)
                    {
                        // Only the first token found in the surrogate name is checked for being
                        // multivalued; if none is found, the check is skipped.
                        var tokens = TokenParser.RetrieveTokens(e.SurrogateTokenName);
                        if (tokens != null && tokens.Count > 0)
                        {
                            ValidateTokenIsMultiValue(context, tokens[0], e.Name);
                        }
                    }
                }
            }
        }
    }
}
