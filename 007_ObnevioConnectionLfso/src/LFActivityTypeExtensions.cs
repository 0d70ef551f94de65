/*
 * Converts LFActivityType into the Activity_Type enums of three LFSO library versions and into the
 * repository-access ActivityType enum. Each conversion is an explicit name-to-name switch, so it
 * does not depend on the enums sharing numbers. Unknown and every value with no case land on the
 * catch-all member lfOther or Other. The LFSO80 and LFSO81 switches have the same twenty-five
 * cases and LFSO82 adds MoveAnnotation. The repository-access switch has twenty-nine, adding the
 * signature activities and WriteAltEdoc, while Versioning has no case in any of the four.
 */
namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Internal, so only this assembly calls these conversions; all four methods return a value for
    /// every input and never throw.
    /// </summary>
    internal static class LFActivityTypeExtensions
    {
        /// <summary>
        /// Maps to the LFSO80Lib activity enum; MoveAnnotation, CreateDocumentSignature,
        /// DeleteDocumentSignature, WriteAltEdoc and Versioning are not listed and so come back as
        /// lfOther.
        /// </summary>
        internal static LFSO80Lib.Activity_Type ToLFSO80(this LFActivityType activityType)
        {
            // Cases run in alphabetical order of the source name; a type added to LFActivityType
            // but missed in any of the four switches silently becomes the catch-all instead of
            // failing.
            switch (activityType)
            {
                case LFActivityType.AssignTag:
                    return LFSO80Lib.Activity_Type.lfassignTag;
                case LFActivityType.AssignTemplate:
                    return LFSO80Lib.Activity_Type.lfassignTemplate;
                // Among the eight types LFActivityData accepts, the entry activities CopyEntry,
                // CreateEntry, DeleteEntry, MoveEntry, ReleaseEntry and RestoreEntry have a member
                // in every target; CreateDocumentSignature and Versioning do not.
                case LFActivityType.CopyEntry:
                    return LFSO80Lib.Activity_Type.lfcopyEntry;
                case LFActivityType.CopyPage:
                    return LFSO80Lib.Activity_Type.lfcopyPage;
                case LFActivityType.CreateAnnotation:
                    return LFSO80Lib.Activity_Type.lfcreateAnn;
                case LFActivityType.CreateEntry:
                    return LFSO80Lib.Activity_Type.lfcreateEntry;
                case LFActivityType.CreatePage:
                    return LFSO80Lib.Activity_Type.lfcreatePage;
                case LFActivityType.DeleteAnnotation:
                    return LFSO80Lib.Activity_Type.lfdeleteAnn;
                case LFActivityType.DeleteEntry:
                    return LFSO80Lib.Activity_Type.lfdeleteEntry;
                case LFActivityType.DeletePage:
                    return LFSO80Lib.Activity_Type.lfdeletePage;
                case LFActivityType.DeleteTemplateField:
                    return LFSO80Lib.Activity_Type.lfdeleteTemplateField;
                case LFActivityType.MigrateDoc:
                    return LFSO80Lib.Activity_Type.lfmigrateDoc;
                case LFActivityType.ModifyAnnotation:
                    return LFSO80Lib.Activity_Type.lfmodifyAnn;
                // One of the few cases where names differ: ModifyDatabaseOption becomes
                // lfmodifyConfig, and Annotation likewise shortens to Ann in the create, delete
                // and modify cases.
                case LFActivityType.ModifyDatabaseOption:
                    return LFSO80Lib.Activity_Type.lfmodifyConfig;
                case LFActivityType.ModifyTemplateField:
                    return LFSO80Lib.Activity_Type.lfmodifyTemplateField;
                case LFActivityType.MoveEntry:
                    return LFSO80Lib.Activity_Type.lfmoveEntry;
                case LFActivityType.MovePage:
                    return LFSO80Lib.Activity_Type.lfmovePage;
                // ReleaseEntry and RestoreEntry map to members of the same name in every target,
                // so these activities keep their identity across all four conversions.
                case LFActivityType.ReleaseEntry:
                    return LFSO80Lib.Activity_Type.lfreleaseEntry;
                case LFActivityType.RestoreEntry:
                    return LFSO80Lib.Activity_Type.lfrestoreEntry;
                case LFActivityType.SetTemplateFieldValue:
                    return LFSO80Lib.Activity_Type.lfsetTemplateFieldValue;
                case LFActivityType.UnassignTag:
                    return LFSO80Lib.Activity_Type.lfunassignTag;
                // Unknown has its own case even though it returns the same member as the default,
                // so both paths give identical results.
                case LFActivityType.Unknown:
                    return LFSO80Lib.Activity_Type.lfOther;
                case LFActivityType.UnsetTemplateFieldValue:
                    return LFSO80Lib.Activity_Type.lfunsetTemplateFieldValue;
                case LFActivityType.WriteEdoc:
                    return LFSO80Lib.Activity_Type.lfwriteEdoc;
                case LFActivityType.WritePage:
                    return LFSO80Lib.Activity_Type.lfwritePage;
                // Catch-all for types this library version has no member for; for example, that an
                // activity was a CreateDocumentSignature is lost at this point.
                default:
                    return LFSO80Lib.Activity_Type.lfOther;
            }
        }

        /// <summary>
        /// Same mapping as ToLFSO80, case for case, into LFSO81Lib's enum; the same five types fall
        /// to lfOther.
        /// </summary>
        internal static LFSO81Lib.Activity_Type ToLFSO81(this LFActivityType activityType)
        {
            switch (activityType)
            {
                case LFActivityType.AssignTag:
                    return LFSO81Lib.Activity_Type.lfassignTag;
                case LFActivityType.AssignTemplate:
                    return LFSO81Lib.Activity_Type.lfassignTemplate;
                // The LFSO81 switch differs from the LFSO80 one only in its target enum; both case
                // lists are identical.
                case LFActivityType.CopyEntry:
                    return LFSO81Lib.Activity_Type.lfcopyEntry;
                case LFActivityType.CopyPage:
                    return LFSO81Lib.Activity_Type.lfcopyPage;
                case LFActivityType.CreateAnnotation:
                    return LFSO81Lib.Activity_Type.lfcreateAnn;
                case LFActivityType.CreateEntry:
                    return LFSO81Lib.Activity_Type.lfcreateEntry;
                case LFActivityType.CreatePage:
                    return LFSO81Lib.Activity_Type.lfcreatePage;
                case LFActivityType.DeleteAnnotation:
                    return LFSO81Lib.Activity_Type.lfdeleteAnn;
                case LFActivityType.DeleteEntry:
                    return LFSO81Lib.Activity_Type.lfdeleteEntry;
                case LFActivityType.DeletePage:
                    return LFSO81Lib.Activity_Type.lfdeletePage;
                case LFActivityType.DeleteTemplateField:
                    return LFSO81Lib.Activity_Type.lfdeleteTemplateField;
                case LFActivityType.MigrateDoc:
                    return LFSO81Lib.Activity_Type.lfmigrateDoc;
                case LFActivityType.ModifyAnnotation:
                    return LFSO81Lib.Activity_Type.lfmodifyAnn;
                // Again the database-option change maps to lfmodifyConfig.
                case LFActivityType.ModifyDatabaseOption:
                    return LFSO81Lib.Activity_Type.lfmodifyConfig;
                case LFActivityType.ModifyTemplateField:
                    return LFSO81Lib.Activity_Type.lfmodifyTemplateField;
                case LFActivityType.MoveEntry:
                    return LFSO81Lib.Activity_Type.lfmoveEntry;
                case LFActivityType.MovePage:
                    return LFSO81Lib.Activity_Type.lfmovePage;
                case LFActivityType.ReleaseEntry:
                    return LFSO81Lib.Activity_Type.lfreleaseEntry;
                case LFActivityType.RestoreEntry:
                    return LFSO81Lib.Activity_Type.lfrestoreEntry;
                case LFActivityType.SetTemplateFieldValue:
                    return LFSO81Lib.Activity_Type.lfsetTemplateFieldValue;
                case LFActivityType.UnassignTag:
                    return LFSO81Lib.Activity_Type.lfunassignTag;
                case LFActivityType.Unknown:
                    return LFSO81Lib.Activity_Type.lfOther;
                case LFActivityType.UnsetTemplateFieldValue:
                    return LFSO81Lib.Activity_Type.lfunsetTemplateFieldValue;
                case LFActivityType.WriteEdoc:
                    return LFSO81Lib.Activity_Type.lfwriteEdoc;
                case LFActivityType.WritePage:
                    return LFSO81Lib.Activity_Type.lfwritePage;
                // Types without a case, including the signature activities, WriteAltEdoc,
                // MoveAnnotation and Versioning, come back as lfOther.
                default:
                    return LFSO81Lib.Activity_Type.lfOther;
            }
        }

        /// <summary>
        /// LFSO82Lib mapping: the LFSO81 list plus MoveAnnotation, so here only
        /// CreateDocumentSignature, DeleteDocumentSignature, WriteAltEdoc and Versioning reach
        /// lfOther.
        /// </summary>
        internal static LFSO82Lib.Activity_Type ToLFSO82(this LFActivityType activityType)
        {
            switch (activityType)
            {
                // The LFSO82 switch follows the same order as the other two library switches,
                // apart from MoveAnnotation inserted after MoveEntry.
                case LFActivityType.AssignTag:
                    return LFSO82Lib.Activity_Type.lfassignTag;
                case LFActivityType.AssignTemplate:
                    return LFSO82Lib.Activity_Type.lfassignTemplate;
                case LFActivityType.CopyEntry:
                    return LFSO82Lib.Activity_Type.lfcopyEntry;
                case LFActivityType.CopyPage:
                    return LFSO82Lib.Activity_Type.lfcopyPage;
                case LFActivityType.CreateAnnotation:
                    return LFSO82Lib.Activity_Type.lfcreateAnn;
                case LFActivityType.CreateEntry:
                    return LFSO82Lib.Activity_Type.lfcreateEntry;
                case LFActivityType.CreatePage:
                    return LFSO82Lib.Activity_Type.lfcreatePage;
                case LFActivityType.DeleteAnnotation:
                    return LFSO82Lib.Activity_Type.lfdeleteAnn;
                case LFActivityType.DeleteEntry:
                    return LFSO82Lib.Activity_Type.lfdeleteEntry;
                case LFActivityType.DeletePage:
                    return LFSO82Lib.Activity_Type.lfdeletePage;
                case LFActivityType.DeleteTemplateField:
                    return LFSO82Lib.Activity_Type.lfdeleteTemplateField;
                case LFActivityType.MigrateDoc:
                    return LFSO82Lib.Activity_Type.lfmigrateDoc;
                case LFActivityType.ModifyAnnotation:
                    return LFSO82Lib.Activity_Type.lfmodifyAnn;
                case LFActivityType.ModifyDatabaseOption:
                    return LFSO82Lib.Activity_Type.lfmodifyConfig;
                case LFActivityType.ModifyTemplateField:
                    return LFSO82Lib.Activity_Type.lfmodifyTemplateField;
                case LFActivityType.MoveEntry:
                    return LFSO82Lib.Activity_Type.lfmoveEntry;
                // Present only in this switch and the repository-access one; the LFSO80 and LFSO81
                // conversions turn MoveAnnotation into lfOther.
                case LFActivityType.MoveAnnotation:
                    return LFSO82Lib.Activity_Type.lfmoveAnn;
                case LFActivityType.MovePage:
                    return LFSO82Lib.Activity_Type.lfmovePage;
                case LFActivityType.ReleaseEntry:
                    return LFSO82Lib.Activity_Type.lfreleaseEntry;
                case LFActivityType.RestoreEntry:
                    return LFSO82Lib.Activity_Type.lfrestoreEntry;
                case LFActivityType.SetTemplateFieldValue:
                    return LFSO82Lib.Activity_Type.lfsetTemplateFieldValue;
                case LFActivityType.UnassignTag:
                    return LFSO82Lib.Activity_Type.lfunassignTag;
                case LFActivityType.Unknown:
                    return LFSO82Lib.Activity_Type.lfOther;
                case LFActivityType.UnsetTemplateFieldValue:
                    return LFSO82Lib.Activity_Type.lfunsetTemplateFieldValue;
                case LFActivityType.WriteEdoc:
                    return LFSO82Lib.Activity_Type.lfwriteEdoc;
                case LFActivityType.WritePage:
                    return LFSO82Lib.Activity_Type.lfwritePage;
                // Catch-all; an unexpected numeric value cast into LFActivityType also ends here
                // rather than throwing.
                default:
                    return LFSO82Lib.Activity_Type.lfOther;
            }
        }

        /// <summary>
        /// Maps to the repository-access enum, the widest target, with twenty-nine cases; member
        /// names match the source names, so no renaming such as lfmodifyConfig happens here.
        /// </summary>
        internal static Obnevio.RepositoryAccess.Activity.ActivityType ToLFSORA(this LFActivityType activityType)
        {
            switch (activityType)
            {
                // Unknown is handled explicitly and, like the default, becomes Other.
                case LFActivityType.Unknown:
                    return RepositoryAccess.Activity.ActivityType.Other;
                // Unlike the alphabetical library switches, this one groups entry, template, page,
                // annotation and tag activities roughly together.
                case LFActivityType.CreateEntry:
                    return RepositoryAccess.Activity.ActivityType.CreateEntry;
                case LFActivityType.DeleteEntry:
                    return RepositoryAccess.Activity.ActivityType.DeleteEntry;
                case LFActivityType.CopyEntry:
                    return RepositoryAccess.Activity.ActivityType.CopyEntry;
                case LFActivityType.MoveEntry:
                    return RepositoryAccess.Activity.ActivityType.MoveEntry;
                case LFActivityType.MigrateDoc:
                    return RepositoryAccess.Activity.ActivityType.MigrateDoc;
                case LFActivityType.SetTemplateFieldValue:
                    return RepositoryAccess.Activity.ActivityType.SetTemplateFieldValue;
                case LFActivityType.UnsetTemplateFieldValue:
                    return RepositoryAccess.Activity.ActivityType.UnsetTemplateFieldValue;
                case LFActivityType.AssignTemplate:
                    return RepositoryAccess.Activity.ActivityType.AssignTemplate;
                case LFActivityType.WriteEdoc:
                    return RepositoryAccess.Activity.ActivityType.WriteEdoc;
                // Page activities from CreatePage through WritePage map one-to-one by name.
                case LFActivityType.CreatePage:
                    return RepositoryAccess.Activity.ActivityType.CreatePage;
                case LFActivityType.DeletePage:
                    return RepositoryAccess.Activity.ActivityType.DeletePage;
                case LFActivityType.CopyPage:
                    return RepositoryAccess.Activity.ActivityType.CopyPage;
                case LFActivityType.MovePage:
                    return RepositoryAccess.Activity.ActivityType.MovePage;
                case LFActivityType.WritePage:
                    return RepositoryAccess.Activity.ActivityType.WritePage;
                // Annotation names keep their full spelling in this enum, unlike the
                // lfcreateAnn-style members of the LFSO enums.
                case LFActivityType.CreateAnnotation:
                    return RepositoryAccess.Activity.ActivityType.CreateAnnotation;
                case LFActivityType.DeleteAnnotation:
                    return RepositoryAccess.Activity.ActivityType.DeleteAnnotation;
                case LFActivityType.ModifyAnnotation:
                    return RepositoryAccess.Activity.ActivityType.ModifyAnnotation;
                case LFActivityType.AssignTag:
                    return RepositoryAccess.Activity.ActivityType.AssignTag;
                case LFActivityType.UnassignTag:
                    return RepositoryAccess.Activity.ActivityType.UnassignTag;
                case LFActivityType.DeleteTemplateField:
                    return RepositoryAccess.Activity.ActivityType.DeleteTemplateField;
                case LFActivityType.ModifyTemplateField:
                    return RepositoryAccess.Activity.ActivityType.ModifyTemplateField;
                // Here the member keeps the source name, whereas the LFSO switches map it to
                // lfmodifyConfig.
                case LFActivityType.ModifyDatabaseOption:
                    return RepositoryAccess.Activity.ActivityType.ModifyDatabaseOption;
                case LFActivityType.ReleaseEntry:
                    return RepositoryAccess.Activity.ActivityType.ReleaseEntry;
                case LFActivityType.RestoreEntry:
                    return RepositoryAccess.Activity.ActivityType.RestoreEntry;
                // The two signature activities exist only in this target; the LFSO conversions
                // have no case for them.
                case LFActivityType.CreateDocumentSignature:
                    return RepositoryAccess.Activity.ActivityType.CreateDocumentSignature;
                case LFActivityType.DeleteDocumentSignature:
                    return RepositoryAccess.Activity.ActivityType.DeleteDocumentSignature;
                case LFActivityType.MoveAnnotation:
                    return RepositoryAccess.Activity.ActivityType.MoveAnnotation;
                // WriteAltEdoc is likewise mapped only here.
                case LFActivityType.WriteAltEdoc:
                    return RepositoryAccess.Activity.ActivityType.WriteAltEdoc;
                // Versioning has no case and so becomes Other, as does any value added to
                // LFActivityType without a matching case here.
                default:
                    return RepositoryAccess.Activity.ActivityType.Other;
            }
        }
    }
}
