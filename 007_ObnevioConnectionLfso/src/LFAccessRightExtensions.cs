/*
 * Turns LFAccessRight values into display text and into the Access_Right enums of three LFSO
 * library versions. GetShortName and GetLongName each switch over the same twenty rights. One
 * returns a three-character code and the other a string from ObnevioResources, and both fall back
 * to a placeholder for any other value. The ToLFSO80/81/82 conversions do no lookup at all: they
 * reinterpret the underlying number, so they stay correct only while each library numbers its
 * rights as LFAccessRight does.
 */
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// This class contains extension methods for <see cref="LFAccessRight" />. 
    /// </summary>
    public static class LFAccessConvertExtension
    {
        /// <summary>
        /// Gets the short name assigned to the access right.
        /// </summary>
        public static string GetShortName(this LFAccessRight right)
        {
            // Each of the twenty cases yields a distinct three-character code, so a code
            // identifies a single right; new codes need to stay unique and of the same length for
            // that to hold.
            switch (right)
            {
                case LFAccessRight.VolumeRead:
                    return "Brs";
                case LFAccessRight.AccessDelete:
                    return "Del";
                case LFAccessRight.EntryRename:
                    return "Ren";
                case LFAccessRight.EntryCreateDoc:
                    return "CrD";
                case LFAccessRight.EntryCreateFolder:
                    return "CrF";
                case LFAccessRight.EntryRead:
                    return "Rea";
                case LFAccessRight.EntryWriteContent:
                    return "MCn";
                case LFAccessRight.EntryAddPage:
                    return "ADa";
                case LFAccessRight.EntryRemovePage:
                    return "DPg";
                case LFAccessRight.EntrySeeAnnotations:
                    return "SAn";
                case LFAccessRight.EntryAnnotate:
                    return "Ann";
                case LFAccessRight.EntrySeeThroughRedactions:
                    return "Red";
                case LFAccessRight.EntryWriteProp:
                    return "WMe";
                case LFAccessRight.AccessReadAcl:
                    return "RAc";
                case LFAccessRight.AccessWriteAcl:
                    return "WAc";
                case LFAccessRight.AccessWriteOwner:
                    return "COw";
                case LFAccessRight.EntrySetReviewDate:
                    return "SRD";
                case LFAccessRight.EntryFreeze:
                    return "Frz";
                case LFAccessRight.EntrySetEventDate:
                    return "EvT";
                case LFAccessRight.EntryClose:
                    return "Cls";
                default:
                    // Any value without its own case, such as a number outside the listed members,
                    // gets this placeholder rather than an exception; it has the same
                    // three-character width as the real codes.
                    return "---";
            }
        }

        /// <summary>
        /// Gets the long name assigned to the access right.
        /// </summary>
        /// <param name="right">The access right.</param>
        /// <returns>The long name assigned to the access right.</returns>
        public static string GetLongName(this LFAccessRight right)
        {
            // Covers the same twenty rights as GetShortName, so a right added to only one of the
            // two switches shows a real value from that one and the fallback from the other.
            switch (right)
            {
                case LFAccessRight.VolumeRead:
                    return ObnevioResources.AccessRight_Browse_Desc;
                case LFAccessRight.AccessDelete:
                    return ObnevioResources.AccessRight_Delete_Desc;
                case LFAccessRight.EntryRename:
                    return ObnevioResources.AccessRight_Rename_Desc;
                case LFAccessRight.EntryCreateDoc:
                    return ObnevioResources.AccessRight_CreateDoc_Desc;
                case LFAccessRight.EntryCreateFolder:
                    return ObnevioResources.AccessRight_CreateFolder_Desc;
                case LFAccessRight.EntryRead:
                    return ObnevioResources.AccessRight_ReadContents_Desc;
                case LFAccessRight.EntryWriteContent:
                    return ObnevioResources.AccessRight_ModifyContents_Desc;
                case LFAccessRight.EntryAddPage:
                    return ObnevioResources.AccessRight_AddPage_Desc;
                case LFAccessRight.EntryRemovePage:
                    return ObnevioResources.AccessRight_RemovePage_Desc;
                case LFAccessRight.EntrySeeAnnotations:
                    return ObnevioResources.AccessRight_SeeAnnotation_Desc;
                case LFAccessRight.EntryAnnotate:
                    return ObnevioResources.AccessRight_Annotate_Desc;
                case LFAccessRight.EntrySeeThroughRedactions:
                    return ObnevioResources.AccessRight_SeeThroughRedaction_Desc;
                case LFAccessRight.EntryWriteProp:
                    return ObnevioResources.AccessRight_WriteMetadata_Desc;
                case LFAccessRight.AccessReadAcl:
                    return ObnevioResources.AccessRight_ReadAcl_Desc;
                case LFAccessRight.AccessWriteAcl:
                    return ObnevioResources.AccessRight_WriteAcl_Desc;
                case LFAccessRight.AccessWriteOwner:
                    return ObnevioResources.AccessRight_WriteOwner_Desc;
                case LFAccessRight.EntrySetReviewDate:
                    return ObnevioResources.AccessRight_SetReviewDate_Desc;
                case LFAccessRight.EntryFreeze:
                    return ObnevioResources.AccessRight_Freeze_Desc;
                case LFAccessRight.EntrySetEventDate:
                    return ObnevioResources.AccessRight_SetEventDate_Desc;
                case LFAccessRight.EntryClose:
                    return ObnevioResources.AccessRight_Close_Desc;
                default:
                    // Unlisted values get the generic resource text instead of throwing, mirroring
                    // the "---" fallback of GetShortName.
                    return ObnevioResources.AccessRight_Default;
            }
        }
    }

    /// <summary>
    /// This class contains internal extension methods for <see cref="LFAccessRight" />.
    /// </summary>
    internal static class LFAccessRightExtensions
    {
        /// <summary>
        /// An enum-to-enum cast keeps the number and ignores names, and C# does not check that the
        /// result is a defined member, so a right with no same-valued counterpart in LFSO80Lib
        /// passes through silently as an undefined value.
        /// </summary>
        internal static LFSO80Lib.Access_Right ToLFSO80(this LFAccessRight accessRight)
        {
            return (LFSO80Lib.Access_Right)accessRight;
        }

        /// <summary>
        /// Same numeric reinterpretation as ToLFSO80, here relying on LFSO81Lib numbering its
        /// rights identically.
        /// </summary>
        internal static LFSO81Lib.Access_Right ToLFSO81(this LFAccessRight accessRight)
        {
            return (LFSO81Lib.Access_Right)accessRight;
        }

        /// <summary>
        /// Same numeric reinterpretation again, for LFSO82Lib; none of the three conversions can
        /// fail at runtime.
        /// </summary>
        internal static LFSO82Lib.Access_Right ToLFSO82(this LFAccessRight accessRight)
        {
            return (LFSO82Lib.Access_Right)accessRight;
        }
    }
}
