/*
 * After the base checks, validates the token string in a search proxy's query text, naming the
 * query property. For any other proxy only the base validation runs.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class SearchValidator : Obnevio.Workflow.ComponentModel.TokenValidatorBase
    {
        public override void Validate(Obnevio.Workflow.ValidationContext context)
        {
            base.Validate(context);
            SearchActivityProxy searchActivity = context.Proxy as SearchActivityProxy;
            if (searchActivity == null)
            {
                return;
            }
            ValidateTokenString(context, searchActivity.Query.Query, Obnevio.Workflow.Resources.SearchActivity_Query_Name);
        }
    }
}
