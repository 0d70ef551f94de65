/*
 * Wraps an interop folder object and exposes it through ILFFolder. Each member casts BackingObject
 * to the interop folder interface and forwards the call. Interop objects that come back are
 * wrapped in the matching 90 wrapper classes, which share this instance's Connection. Wrapper
 * arguments are unwrapped through their BackingObject before being passed on.
 */
extern alias IntOp90;

using IntOp90::LFSO90Lib;
using System.IO;

namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFFolder90 : LFEntry90, ILFFolder
    {
        /// <summary>
        /// Starts from a newly constructed interop folder object rather than an existing one.
        /// </summary>
        public LFFolder90(LFConnection connection)
            : base(new LFFolderClass(), connection)
        { }
        public LFFolder90(object folder, LFConnection connection)
            : base(folder, connection)
        { }

        public bool IsRecordFolder
        {
            get { return LFSO.IsRecordFolder; }
        }

        /// <summary>
        /// Every member goes through this cast, so a BackingObject that is not an interop folder
        /// fails here with InvalidCastException.
        /// </summary>
        private LFSO90Lib.ILFFolder LFSO
        {
            get { return (LFSO90Lib.ILFFolder)BackingObject; }
        }

        public LFVolume DefaultVolume
        {
            get
            {
                // When there is no default volume this returns null rather than a wrapper.
                if (LFSO.DefaultVolume != null)
                    return new LFVolume90(LFSO.DefaultVolume, Connection);
                else
                    return null;
            }
            set
            {
                // A null value throws NullReferenceException here, before any change is made.
                LFSO.DefaultVolume = (LFSO90Lib.LFVolume)value.BackingObject;
                // The assignment is saved straight away through Update, so callers need no
                // separate save step.
                LFSO.Update();
            }
        }

        public LFCollection<LFObject> GetChildren()
        {
            return new LFCollection90<LFObject>((object)LFSO.GetChildren(), Connection);
        }

        public string GetNameSuggestion(string name)
        {
            return LFSO.GetNameSuggestion(name);
        }

        public void Create(string name, ILFFolder parentFolder, bool autoRename)
        {
            // The parent must be an LFFolder90; any other ILFFolder implementation throws
            // InvalidCastException.
            LFFolder90 parent = (LFFolder90)parentFolder;
            LFSO.Create(name, (LFSO90Lib.LFFolder)parent.BackingObject, autoRename);
        }

        public LFFolderStats GetStats(bool recursive)
        {
            return new LFFolderStats90(LFSO.get_Stats(recursive), Connection);
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData90(LFSO.FieldData, Connection); }
        }

        public LFTemplate Template
        {
            get
            {
                LFSO90Lib.ILFTemplate temp = LFSO.Template;
                if (temp != null)
                    return new LFTemplate90(temp, Connection);
                else
                    return null;
            }
        }

        public LFProgress Migrate(LFVolume volume)
        {
            LFSO90Lib.LFVolume lfVol = null;
            // A null volume is passed on to Migrate as null instead of being unwrapped.
            if (volume != null)
                lfVol = (LFSO90Lib.LFVolume)volume.BackingObject;
            LFSO90Lib.ILFProgress prog = LFSO.Migrate(lfVol);
            return new LFProgress90(prog, Connection);
        }

        public LFBriefcaseImporter ImportBriefcase(LFVolume volume)
        {
            // Unlike Migrate, a null volume is not checked and throws NullReferenceException.
            LFSO90Lib.ILFBriefcaseImporter importer = LFSO.ImportBriefcase((LFSO90Lib.LFVolume)volume.BackingObject);
            return new LFBriefcaseImporter90(importer, Connection);
        }

        public LFEntryListing GetEntryListing(LFEntryListingParams entryListParams, int rowsToPreload)
        {
            LFSO90Lib.ILFEntryListing listing = LFSO.GetEntryListing((LFSO90Lib.LFEntryListingParams)entryListParams.BackingObject, rowsToPreload);
            return new LFEntryListing90(listing, Connection);
        }

        public LFFieldData PreloadFields()
        {
            // Unlike the FieldData property, this reads through get_FieldDataEx with true.
            return new LFFieldData90(LFSO.get_FieldDataEx(true), Connection);
        }
    }
}
