/*
 * Runs the base token checks, then, for FindEntry and FindEntries proxies, validates the token
 * string in either the entry ID or the path, as the FindById flag selects. Other proxies get only
 * the base validation. The property display name is passed along with the value being checked.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class FindEntryValidator : Obnevio.Workflow.ComponentModel.TokenValidatorBase
	{
		public override void Validate(Obnevio.Workflow.ValidationContext context)
		{
			base.Validate(context);

			FindEntryPathInformation information;
			string propertyDisplayName;
			if (context.Proxy is FindEntryActivityProxy)
			{
				information = (context.Proxy as FindEntryActivityProxy).EntryPath;
				propertyDisplayName = Obnevio.Workflow.Resources.FindEntryActivity_EntryPath_Name;
			}
			else if (context.Proxy is FindEntriesActivityProxy)
			{
				information = (context.Proxy as FindEntriesActivityProxy).EntryPath;
				propertyDisplayName = Obnevio.Workflow.Resources.FindEntriesActivity_EntryPath_Name;
			}
			else
			{
				return;
			}

			if (information.FindById)
			{
				this.ValidateTokenString(context, information.EntryID, propertyDisplayName);
			}
			else
			{
				this.ValidateTokenString(context, information.Path, propertyDisplayName);
			}
		}
	}
}
