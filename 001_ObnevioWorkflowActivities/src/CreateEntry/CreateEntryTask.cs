/*
 * Runs the Create Entry activity. The activity copies its design-time options, resolves their
 * tokens and passes them to a task module. The module finds or creates the parent folder, either
 * reuses an existing entry or creates a folder or document in the selected volume, and returns the
 * new entry, its parent and whether the parent path was newly created. ProcessResults then stores
 * those entries in dependency properties for binding, records tracking data, can make the entry
 * the starting entry, and always sets the EntryPath_CreatedFolder token.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    #region activity
    /// <summary>
    /// Run-time side of the activity; its Options are assigned by the proxy's Publish.
    /// </summary>
    public sealed class CreateEntryTaskActivity : ProfileTaskObnevioActivityBase
    {
        internal const string OutputEntryPropertyName = "OutputEntry";
        internal const string ParentEntryPropertyName = "ParentEntry";
        /// <summary>
        /// The entry values are kept in registered dependency properties, so the workflow runtime
        /// holds them and other activities can bind to OutputEntry and ParentEntry.
        /// </summary>
        private static DependencyProperty OutputEntryProperty = DependencyProperty.Register("OutputEntry", typeof(Obnevio.Workflow.ComponentModel.EntryInformation82), typeof(CreateEntryTaskActivity));
        private static DependencyProperty ParentEntryProperty = DependencyProperty.Register("ParentEntry", typeof(Obnevio.Workflow.ComponentModel.EntryInformation82), typeof(CreateEntryTaskActivity));

        /// <summary>
        /// Stored in the base OptionsBase slot and cast back to the Create Entry type when read.
        /// </summary>
        public CreateEntryOptions Options
        {
            get
            {
                return (CreateEntryOptions)base.OptionsBase;
            }
            set
            {
                base.OptionsBase = value;
            }
        }

        /// <summary>
        /// Returns OutputEntryInformation object
        /// </summary>
        public Obnevio.Workflow.ComponentModel.EntryInformation82 OutputEntry
        {
            get
            {
                return (Obnevio.Workflow.ComponentModel.EntryInformation82)base.GetValue(OutputEntryProperty);
            }
            set
            {
                base.SetValue(OutputEntryProperty, value);
            }
        }

        public Obnevio.Workflow.ComponentModel.EntryInformation82 ParentEntry
        {
            get
            {
                return (Obnevio.Workflow.ComponentModel.EntryInformation82)base.GetValue(ParentEntryProperty);
            }
            set
            {
                base.SetValue(ParentEntryProperty, value);
            }
        }


        /// <summary>
        /// Builds the per-run task input. The options are cloned first, so resolving tokens never
        /// overwrites the designed settings.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            CreateEntryTaskOptions task = new CreateEntryTaskOptions();
            task.Options = Options.Clone();
            task.Profile = base.GetProfile(context);

            ITokenService tokenSvc = ActivityUtils.GetTokenService(context);
            // With no execution context, tokens are resolved against this activity itself.
            Activity tokenActivity = context != null ? context.Activity : this;

            // Backslashes are removed after resolution, so a token value such as "A\B" gives the
            // name "AB" and cannot add a path level. The parent path and volume text are resolved
            // without this stripping.
            task.Options.EntryName = tokenSvc.ResolveTokens(tokenActivity, task.Options.EntryName).Replace(@"\", string.Empty);
            task.Options.ParentPath.Path = tokenSvc.ResolveTokens(tokenActivity, task.Options.ParentPath.Path);
            task.Options.VolumeLookup.SearchValue = tokenSvc.ResolveTokens(tokenActivity, task.Options.VolumeLookup.SearchValue);

            return task;
        }

        /// <summary>
        /// Turns the module's result into output values. When the run produced no usable result,
        /// the entries stay unset and the token is set to false.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            bool boolTokenValue = false;
            var tokenSvc = ActivityUtils.GetTokenService(executionContext);

            if (results.SuccessWithResults)
            {
                CreateEntryTaskResult res = results.GetFirstResult<CreateEntryTaskResult>();
                if (res != null)
                {
                    // CreatedNew comes from the parent folder lookup, so the token reports whether
                    // the parent path had to be created.
                    boolTokenValue = res.CreatedNew;

                    // With the CreateAndReport setting, having to create the parent folder is
                    // recorded as a warning, not an error.
                    if (res.CreatedNew
                        && Options.ParentPath.ValidateFolderStructure == EntryPathValidation.CreateAndReport)
                    {
                        TrackWarning(WorkflowErrors.FailedToValidateFolderStructure_CreatedFolder);
                    }

                    OutputEntry = ActivityUtils.ConvertTaskEntryToEntryInformation(res.OutputEntry);

                    // The starting-entry update runs after OutputEntry is assigned, because it is
                    // passed that value.
                    if (Options.CreationOptions.HasFlag(AdvancedCreationOptions.MakeStartingEntry))
                    {
                        SequentialWorkflow.UpdateStartingEntry(executionContext, OutputEntry, tokenSvc, null);
                    }

                    ParentEntry = ActivityUtils.ConvertTaskEntryToEntryInformation(res.ParentEntry);

                    // The output entry is always tracked; the parent is tracked as well only when
                    // it was newly created.
                    TrackData("{11}", OutputEntry);
                    if (res.CreatedNew)
                    {
                        TrackData("{11}", ParentEntry);
                    }
                }
            }

            // Set outside the success branch, so downstream activities see false after a failed or
            // empty run.
            if (tokenSvc != null)
            {
                tokenSvc.SetTokenValue(Resources.ResourceManager, executionContext.Activity,
                    "EntryPath_CreatedFolder", boolTokenValue);
            }

        }
    }
    #endregion

    #region Module
    /// <summary>
    /// Executes the creation against the repository using the resolved options and adds at most one
    /// CreateEntryTaskResult.
    /// </summary>
    public sealed class CreateEntryTaskModule : ObnevioTaskModuleImpl<CreateEntryTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            ILFEntry newEntry = null;
            try
            {
                var options = this.Options.Options;

                String entryName = options.EntryName;

                // original folder argument
                EntryCreateType entryType = options.EntryType;

                VolumeLookup lookup = options.VolumeLookup;
                EntryPath entryPath = options.ParentPath;
                bool returnExistingEntry = options.CreationOptions.HasFlag(AdvancedCreationOptions.ReturnExistingEntry);
                bool createdNew;

                // A document that looks up its volume by name needs that name; folders and the
                // parent-volume lookup do not.
                if (lookup.LookupType == VolumeLookupType.FindByName
                        && string.IsNullOrEmpty(lookup.SearchValue)
                        && entryType == EntryCreateType.Document)
                    throw Obnevio.Workflow.WER.NewArgumentNullException("volume");

                if (string.IsNullOrEmpty(entryName))
                    throw Obnevio.Workflow.WER.NewArgumentNullException("entry name");

                if (string.IsNullOrEmpty(entryPath.Path))
                    throw Obnevio.Workflow.WER.NewArgumentNullException("parent entry");

                // Trailing whitespace is trimmed, for example "Report  " becomes "Report"; leading
                // spaces are kept.
                entryName = entryName.TrimEnd();


                // The parent folder is found or created first and disposed by the using block. The
                // out flag records whether it had to be created.
                using (ILFFolder parent = entryPath.FindOrCreate(Database, true, Warnings, out createdNew))
                {
                    // Let's do a check to see if an entry of the same type already exists in the system
                    if (returnExistingEntry)
                    {
                        // Builds the child path and adds a separator only when one is missing:
                        // "\Invoices" with "May" gives "\Invoices\May", and the root "\" with
                        // "May" gives "\May".
                        string path = parent.FullPath;
                        if (path != null && !path.EndsWith(@"\"))
                            path += @"\";
                        path += entryName;

                        ILFEntry checkEntry;
                        if (Database.TryGetEntryByPath(path, out checkEntry))
                        {
                            // An existing entry is reused only when its kind fits. A folder
                            // request accepts a folder or a shortcut; a document request accepts
                            // only a document. On a mismatch, newEntry stays null and a new entry
                            // is created below.
                            if (entryType == EntryCreateType.Folder
                                    && (checkEntry.EntryType == LFEntryType.Folder || checkEntry.EntryType == LFEntryType.Shortcut))
                                newEntry = checkEntry;
                            else if (entryType == EntryCreateType.Document
                                    && checkEntry.EntryType == LFEntryType.Document)
                            {
                                newEntry = checkEntry;
                                if (newEntry.EntryType == LFEntryType.Document
                                    && options.CreationOptions.HasFlag(AdvancedCreationOptions.PlaceUnderVersionControl))
                                {
                                    try
                                    {
                                        ILFDocument d = (ILFDocument)newEntry;
                                        d.PutUnderVersionControl();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Failing to version an existing document becomes a
                                        // warning, and the existing entry is still returned.
                                        this.AddWarning(ex);
                                    }
                                }
                            }
                        }
                    }

                    // Reached when reuse is off or no matching entry was found.
                    if (newEntry == null)
                    {
                        if (entryType == EntryCreateType.Folder)
                        {
                            LFVolume createIn = null;
                            // The volume comes from the name lookup (null when the name is empty)
                            // or from the parent's default volume. For any other lookup type,
                            // createIn stays null.
                            if (lookup.LookupType == VolumeLookupType.FindByName)
                            {
                                createIn = FindDestinationVolume(parent, lookup.SearchValue);
                            }
                            else if (lookup.LookupType == VolumeLookupType.UseParentVolume
                                     && parent != null)
                            {
                                createIn = parent.DefaultVolume;
                            }
                            if (newEntry == null)
                            {
                                newEntry = LFEntryHelper.CreateFolder(Database, parent, entryName, true, true, createIn);
                            }
                        }

                        else if (entryType == EntryCreateType.Document)
                        {
                            // Servers that accept a volume name get the name directly; older ones
                            // need the volume object, which is resolved in the else branch.
                            if (Connection.VersionSupports.SupportsVolumeByName)
                            {
                                string volumeName = null;
                                if (lookup.LookupType == VolumeLookupType.FindByName)
                                {
                                    volumeName = lookup.SearchValue;
                                }
                                else if (lookup.LookupType == VolumeLookupType.UseParentVolume
                                         && parent != null)
                                {
                                    volumeName = ((ILFFolder91)parent).DefaultVolumeName;
                                }
                                // The document is created locked, which the finally block relies
                                // on: it unlocks the document even if creation or versioning
                                // throws.
                                newEntry = Database.CreateNewEntry(LFEntryType.Document);
                                dynamic entry = newEntry;
                                try
                                {
                                    // newEntry may not be of type ILFDocument here depending on the local SafeDocSuite,
                                    // so use dynamic to call Create(ByVal String As String, ByVal 
                                    // ParentEntry As ILFFolder, ByVal VolumeName As String, ByVal Lock As Boolean) As ILFDocument
                                    entry.Create(entryName, parent, volumeName, true);

                                    if (options.CreationOptions.HasFlag(AdvancedCreationOptions.PlaceUnderVersionControl))
                                    {
                                        var lockedDoc = (ILFDocument)entry;
                                        lockedDoc.PutUnderVersionControl();
                                    }
                                }
                                finally
                                {
                                    // Unlocks only when the entry is still locked, so the entry is
                                    // never left checked out after this step.
                                    if(entry != null && entry.IsLocked)
                                    {
                                        entry.UnlockObject();
                                    }
                                }

                            }
                            else
                            {
                                // Same volume choice as for folders, but passed to Create as a
                                // volume object.
                                LFVolume createIn = null;
                                if (lookup.LookupType == VolumeLookupType.FindByName)
                                {
                                    createIn = FindDestinationVolume(parent, lookup.SearchValue);
                                }
                                else if (lookup.LookupType == VolumeLookupType.UseParentVolume
                                         && parent != null)
                                {
                                    createIn = parent.DefaultVolume;
                                }
                                newEntry = Database.CreateNewEntry(LFEntryType.Document);
                                ILFDocument entry = (ILFDocument)newEntry;
                                try
                                {
                                    entry.Create(entryName, parent, createIn, true);

                                    if (options.CreationOptions.HasFlag(AdvancedCreationOptions.PlaceUnderVersionControl))
                                    {
                                        entry.PutUnderVersionControl();
                                    }
                                }
                                finally
                                {
                                    if(entry != null && entry.IsLocked)
                                    {
                                        entry.UnlockObject();
                                    }
                                }

                            }
                        }
                    }
                    // Only a found or created entry produces a result; otherwise results stays
                    // empty and ProcessResults falls back to false.
                    if (newEntry != null)
                    {
                        // Copies identity data, including path, server, repository, GUID and ID,
                        // into plain task entries before the finally block disposes newEntry and
                        // the using block disposes parent.
                        Obnevio.Workflow.ComponentModel.ObnevioTaskEntry output_entry = new Obnevio.Workflow.ComponentModel.ObnevioTaskEntry();
                        output_entry.FullPath = newEntry.FullPath;
                        output_entry.Server = Options.Profile.Profile.Server;
                        output_entry.Repository = Options.Profile.Profile.Repository;
                        output_entry.EntryGuid = newEntry.EntryGUID;
                        output_entry.Id = newEntry.ID;

                        Obnevio.Workflow.ComponentModel.ObnevioTaskEntry parent_entry = new Obnevio.Workflow.ComponentModel.ObnevioTaskEntry();
                        parent_entry.FullPath = parent.FullPath;
                        parent_entry.Server = Options.Profile.Profile.Server;
                        parent_entry.Repository = Options.Profile.Profile.Repository;
                        parent_entry.EntryGuid = parent.EntryGUID;
                        parent_entry.Id = parent.ID;

                        CreateEntryTaskResult res = new CreateEntryTaskResult();
                        res.OutputEntry = output_entry;
                        res.ParentEntry = parent_entry;
                        // Reports the parent path's creation state, not whether the entry itself
                        // was new.
                        res.CreatedNew = createdNew;
                        results.Add(res);

                    }
                }
            }
            finally
            {
                // The entry handle is released whether the method succeeds or throws; only the
                // copied values leave this method.
                if (newEntry != null)
                {
                    newEntry.Dispose();
                    newEntry = null;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty volume name; otherwise looks the volume up by name in the
        /// database.
        /// </summary>
        private LFVolume FindDestinationVolume(ILFFolder parent, string volumeName)
        {

            if (string.IsNullOrEmpty(volumeName))
                return null;
            return Database.GetVolumeByName(volumeName);

        }
    }
    #endregion
}
