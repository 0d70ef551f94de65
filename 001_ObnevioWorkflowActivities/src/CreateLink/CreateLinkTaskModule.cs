/*
 * Links every source entry to every target entry using a link type looked up by name, with all
 * inputs taken from CreateLinkTaskOptions. Flagged workflow files are first expanded into entries
 * and appended to the Sources and Targets lists. Each entry is then loaded by id, and the two
 * lists are swapped when the link is reversed. Every pair is then linked, and a failing pair
 * becomes a warning rather than stopping the run. A missing link type produces one warning and no
 * links.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.CreateLink
{
    public sealed class CreateLinkTaskModule : ObnevioTaskModuleImpl<CreateLinkTaskOptions>
    {
        #region OnExecute

        /// <summary>
        /// The outcome is reported through warnings added with AddWarning; nothing here adds to
        /// results.
        /// </summary>
        protected override void OnExecute( List<object> results )
        {
            //Convert WorkflowPath to EntryPath
            foreach ( WorkflowFileData wD in Options.SourceEntryFiles )
            {
                // Only files flagged ConvertWinToLf are expanded, and a file that does not exist
                // is skipped without a warning.
                if ( wD.HasFlag( WorkflowFileFlags.ConvertWinToLf ) )
                {
                    WFFileInfo wFileInfo = new WFFileInfo( wD.WorkflowPath );
                    if ( wFileInfo.Exists )
                    {
                        // AddRange mutates the options object itself, so entries listed in the
                        // file join any entries already in Sources; the using block releases the
                        // Windows file reference once the listing is read.
                        using ( WindowsFileRef windowsFile = wFileInfo.GetWindowsFileReference() )
                            Options.Sources.AddRange( EntryListing.GetEntries( windowsFile.WindowsPath ) );
                    }
                }
            }
            foreach ( WorkflowFileData wD in Options.TargetEntryFiles )
            {
                if ( wD.HasFlag( WorkflowFileFlags.ConvertWinToLf ) )
                {
                    WFFileInfo wFileInfo = new WFFileInfo( wD.WorkflowPath );
                    if ( wFileInfo.Exists )
                    {
                        using ( WindowsFileRef windowsFile = wFileInfo.GetWindowsFileReference() )
                            Options.Targets.AddRange( EntryListing.GetEntries( windowsFile.WindowsPath ) );
                    }
                }
            }

            // Create the lists
            List<ILFEntry> sourceList = new List<ILFEntry>();
            List<ILFEntry> targetList = new List<ILFEntry>();

            // Create the entry lists
            foreach ( EntryInformation82 item in Options.Sources )
            {
                // One entry is loaded per item, so an id listed twice yields two list members and
                // two link attempts for each partner.
                ILFEntry sourceEntry = GetEntryById( item.Id, false );
                sourceList.Add( sourceEntry );
            }
            foreach ( EntryInformation82 item in Options.Targets )
            {
                ILFEntry targetEntry = GetEntryById( item.Id, false );
                targetList.Add( targetEntry );
            }

            // Get the Link type or get null
            LFLinkType linkType;
            // The boolean result is not used; the null check on linkType below decides whether
            // links are made.
            Database.TryGetLinkType( Options.SourceName, Options.TargetName, out linkType );

            // Check for reversed
            if ( Options.LinkIsReversed ) // Reverse the lists
            {
                // With Sources {A} and Targets {B, C} reversed, this swap makes the links B→A and
                // C→A.
                List<ILFEntry> entryList = new List<ILFEntry>();
                entryList = sourceList;
                sourceList = targetList;
                targetList = entryList;
            }

            // Create the links
            if ( linkType != null )
            {
                // The finally disposes the link type once all pairs are done, even if an exception
                // escapes the loops.
                try
                {
                    foreach ( ILFEntry source in sourceList )
                    {
                        // The nested loops try every pair, so 2 sources and 3 targets give 6
                        // Create calls.
                        foreach ( ILFEntry target in targetList )
                        {
                            // A per-pair catch lets the remaining pairs continue after one
                            // failure.
                            try
                            {
                                //Create the link
                                LFEntryLink entryLink = Database.CreateEntryLink();
                                entryLink.Create( source, target, linkType );
                                entryLink.Dispose();
                            }
                            catch ( Exception e )
                            {
                                // If exception is because it already exists, display message if user wants to show warnings
                                bool showGeneralWarning = true;
                                if ( LFSOException.IsLFSOException( e ) )
                                {
                                    LFSOException lfsoe = new LFSOException( e );
                                    // Only the already-exists code is singled out; any other LFSO
                                    // error falls through to the general warning.
                                    if ( lfsoe.ErrorCode == (int)CrErrorEnum.LFCR_E_ALREADY_EXISTS ) // 9002 is LFSO Error for Link already exists
                                    {
                                        showGeneralWarning = false; // We found the specific error, so general warning isn't needed.
                                        if ( Options.WarnIfExists )
                                        {
                                            // The message names both entries and the link type,
                                            // and keeps the original exception as its inner
                                            // exception.
                                            Exception linkAlreadyExists = new Exception( string.Format( ActivityWarnings.CreateLink_LinkAlreadyExists, source.DisplayName, target.DisplayName, linkType.SourceName ), e );
                                            AddWarning( linkAlreadyExists );
                                        }
                                    }
                                }
                                if ( showGeneralWarning )
                                    AddWarning( e );
                            }
                        }
                    }
                }
                finally { linkType.Dispose(); }
            }
            else
            {
                // No link is attempted here, and no exception is thrown; the missing type shows up
                // only as this warning.
                AddWarning( new Exception( WorkflowErrors.LinkTypeNotExist ) );
            }
        }
        #endregion
    }
}
