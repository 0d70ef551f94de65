/*
 * Runtime activity that turns the published copy options, the profile and the resolved source and
 * target entries into a CopyMetadataTaskOptions, which names CopyMetadataTaskModule as the code
 * that performs the work.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
	public sealed class CopyMetadataTaskActivity : DoubleEntryTaskActivityBase {
		public CopyMetadataOptions Options
		{
			// Typed view over OptionsBase; the proxy's Publish assigns this property.
			get { return (CopyMetadataOptions)OptionsBase; }
			set { OptionsBase = value; }
		}

		protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
		{
			CopyMetadataTaskOptions options = new CopyMetadataTaskOptions();
			// Cloned so the task works on its own copy of the flags rather than the activity's
			// instance.
			options.Options = Options.Clone();
			options.Profile = GetProfile(context);
			EntryInformation82 sourceEntry = GetEntryInformation(context);
			EntryInformation82 targetEntry = GetTargetEntry(context);
			options.Entry = ConvertEntryInformationToTaskEntry(sourceEntry);
			options.TargetEntry = ConvertEntryInformationToTaskEntry(targetEntry);
			// Both entries are checked against the profile's repository only after they have been
			// converted into task entries.
			ActivityUtils.VerifyEntry(sourceEntry, options.Profile.Profile.Repository, context);
			ActivityUtils.VerifyEntry(targetEntry, options.Profile.Profile.Repository, context);
			return options;
		}
	}
}
