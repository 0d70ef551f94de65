/*
 * Translates the connection's own enums (annotation, column, entry filter and field types) to and
 * from the matching enums of the LFSO80Lib, LFSO81Lib, LFSO82Lib, LFSO83Lib and LFSO90Lib
 * libraries, with one extension method per enum and library. Annotation, entry filter and field
 * types are mapped member by member in switch statements, so each library can use different member
 * names. Column types are converted by casting the integer value, with an upper bound on the
 * values each older library accepts. Conversions are stateless and can be called in any order; a
 * value without its own case gets a fallback or, for field types sent to a library, an exception.
 * The using directive lets the unqualified Entry_Filter in the LFSO80 Parse method resolve to
 * LFSO80Lib.
 */
using LFSO80Lib;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Maps LFAnnotationType to the Annotation_Type enum of each library; names differ between the
    /// two sides, so the mapping is written out case by case rather than cast.
    /// </summary>
    internal static class LFAnnotationTypeExtensions
    {
        /// <summary>
        /// Callout becomes the library's Text type and Bitmap becomes Image. Freehand and Polygon
        /// have no case here, so they reach the default and come out as LFSO_Type_Unknown.
        /// </summary>
        internal static LFSO80Lib.Annotation_Type ToLFSO80(this LFAnnotationType annotType)
        {
            switch (annotType)
            {
                case LFAnnotationType.Attachment:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Attachment;
                case LFAnnotationType.Bitmap:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Image;
                case LFAnnotationType.Blackout:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Blackout;
                case LFAnnotationType.Callout:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Text;
                case LFAnnotationType.Highlight:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Highlight;
                case LFAnnotationType.Line:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Line;
                case LFAnnotationType.Rectangle:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Rect;
                case LFAnnotationType.Stamp:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Stamp;
                case LFAnnotationType.StickyNote:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_StickNote;
                case LFAnnotationType.Strikeout:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Strikeout;
                case LFAnnotationType.Textbox:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_TextBox;
                case LFAnnotationType.Underline:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Underline;
                case LFAnnotationType.Unknown:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Unknown;
                case LFAnnotationType.Vector:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Vector;
                // Any value without its own case, including Freehand and Polygon, ends up as
                // LFSO_Type_Unknown rather than raising an error.
                default:
                    return LFSO80Lib.Annotation_Type.LFSO_Type_Unknown;
            }
        }

        /// <summary>
        /// Unlike the LFSO80 version, this library has LFSO_Type_Unspecified where the other has
        /// Unknown, and it adds Freehand and Polygon.
        /// </summary>
        internal static LFSO81Lib.Annotation_Type ToLFSO81(this LFAnnotationType annotType)
        {
            switch (annotType)
            {
                case LFAnnotationType.Attachment:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Attachment;
                case LFAnnotationType.Bitmap:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Image;
                case LFAnnotationType.Blackout:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Blackout;
                case LFAnnotationType.Callout:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Text;
                case LFAnnotationType.Highlight:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Highlight;
                case LFAnnotationType.Line:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Line;
                case LFAnnotationType.Rectangle:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Rect;
                case LFAnnotationType.Stamp:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Stamp;
                case LFAnnotationType.StickyNote:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_StickNote;
                case LFAnnotationType.Strikeout:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Strikeout;
                case LFAnnotationType.Textbox:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_TextBox;
                case LFAnnotationType.Underline:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Underline;
                case LFAnnotationType.Unknown:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Unspecified;
                // Vector has no counterpart in this library and is sent as Unspecified, the same
                // as Unknown, so the two cannot be told apart once converted.
                case LFAnnotationType.Vector:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Unspecified;
                case LFAnnotationType.Freehand:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_FreeHand;
                case LFAnnotationType.Polygon:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Polygon;
                default:
                    return LFSO81Lib.Annotation_Type.LFSO_Type_Unspecified;
            }
        }

        /// <summary>
        /// Same case table as ToLFSO81, written against the LFSO82Lib enum; Unknown, Vector and
        /// unlisted values all give LFSO_Type_Unspecified.
        /// </summary>
        internal static LFSO82Lib.Annotation_Type ToLFSO82(this LFAnnotationType annotType)
        {
            switch (annotType)
            {
                case LFAnnotationType.Attachment:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Attachment;
                case LFAnnotationType.Bitmap:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Image;
                case LFAnnotationType.Blackout:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Blackout;
                case LFAnnotationType.Callout:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Text;
                case LFAnnotationType.Highlight:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Highlight;
                case LFAnnotationType.Line:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Line;
                case LFAnnotationType.Rectangle:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Rect;
                case LFAnnotationType.Stamp:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Stamp;
                case LFAnnotationType.StickyNote:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_StickNote;
                case LFAnnotationType.Strikeout:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Strikeout;
                case LFAnnotationType.Textbox:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_TextBox;
                case LFAnnotationType.Underline:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Underline;
                case LFAnnotationType.Unknown:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Unspecified;
                case LFAnnotationType.Vector:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Unspecified;
                case LFAnnotationType.Freehand:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_FreeHand;
                case LFAnnotationType.Polygon:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Polygon;
                default:
                    return LFSO82Lib.Annotation_Type.LFSO_Type_Unspecified;
            }
        }
    }

    /// <summary>
    /// Column types go to older libraries by numeric cast and come back by numeric cast, so the
    /// conversion is only correct where both enums give the same integer to the same column type.
    /// </summary>
    internal static class LFColumnTypeExtensions
    {
        /// <summary>
        /// Returns null when the integer value is above 104, so callers must handle a missing
        /// result. For example, a value of 90 passes here but gives null from ToLfso81 and
        /// ToLfso80, whose limit is 86.
        /// </summary>
        internal static LFSO82Lib.Column_Type? ToLfso82(this LFColumnType columnType)
        {
            int i = (int)columnType;
            if (i > 104)
                return null;
            return (LFSO82Lib.Column_Type)columnType;
        }

        /// <summary>
        /// Any value at or below 86 is cast directly; anything above gives null.
        /// </summary>
        internal static LFSO81Lib.Column_Type? ToLfso81(this LFColumnType columnType)
        {
            int i = (int)columnType;
            if (i > 86)
                return null;
            return (LFSO81Lib.Column_Type)columnType;
        }

        /// <summary>
        /// Same limit of 86 as the LFSO81 conversion, so these two accept the same set of values.
        /// </summary>
        internal static LFSO80Lib.Column_Type? ToLfso80(this LFColumnType columnType)
        {
            int i = (int)columnType;
            if (i > 86)
                return null;
            return (LFSO80Lib.Column_Type)columnType;
        }

        /// <summary>
        /// No range check is made when reading back: C# allows an enum to hold a value with no
        /// named member, so an integer the library returns that LFColumnType does not define still
        /// comes through unchanged.
        /// </summary>
        internal static LFColumnType Parse(this LFSO90Lib.Column_Type lfsoEnum)
        {
            return (LFColumnType)lfsoEnum;
        }

        internal static LFColumnType Parse(this LFSO83Lib.Column_Type lfsoEnum)
        {
            return (LFColumnType)lfsoEnum;
        }

        internal static LFColumnType Parse(this LFSO82Lib.Column_Type lfsoEnum)
        {
            return (LFColumnType)lfsoEnum;
        }

        internal static LFColumnType Parse(this LFSO81Lib.Column_Type lfsoEnum)
        {
            return (LFColumnType)lfsoEnum;
        }

        /// <summary>
        /// Like the other Parse overloads, this keeps the integer value and relies on LFColumnType
        /// numbering matching the library's.
        /// </summary>
        internal static LFColumnType Parse(this LFSO80Lib.Column_Type lfsoEnum)
        {
            return (LFColumnType)lfsoEnum;
        }
    }

    /// <summary>
    /// Extension methods for LFEntryFilter enum
    /// </summary>
    internal static class LFEntryFilterExtensions
    {
        /// <summary>
        /// Parses LFEntryFilter enum from Lfso equivalent
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static LFEntryFilter Parse(this LFSO80Lib.Entry_Filter value)
        {
            // Entry_Filter here is LFSO80Lib.Entry_Filter through the using directive at the top
            // of the file.
            switch (value)
            {
                case Entry_Filter.LFSO_EF_ALL:
                    return LFEntryFilter.All;

                case Entry_Filter.LFSO_EF_DOCUMENTS:
                    return LFEntryFilter.Documents;

                case Entry_Filter.LFSO_EF_FOLDERS:
                    return LFEntryFilter.Folders;

                // Any library value other than the three handled ones is read as All.
                default:
                    return LFEntryFilter.All;
            }
        }

        /// <summary>
        /// Converts LFEntryFilter to SOLib80 enum
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static LFSO80Lib.Entry_Filter ToLFSO80(this LFEntryFilter value)
        {
            // The LFSO80 library only gets All, Documents and Folders; DocumentShortcuts,
            // FolderShortcuts, NotDocuments, NotFolders and AllShortcuts all go to the default and
            // are sent as LFSO_EF_ALL.
            switch (value)
            {
                case LFEntryFilter.All:
                    return LFSO80Lib.Entry_Filter.LFSO_EF_ALL;
                case LFEntryFilter.Documents:
                    return LFSO80Lib.Entry_Filter.LFSO_EF_DOCUMENTS;
                case LFEntryFilter.Folders:
                    return LFSO80Lib.Entry_Filter.LFSO_EF_FOLDERS;
                default:
                    return LFSO80Lib.Entry_Filter.LFSO_EF_ALL;
            }
        }

        /// <summary>
        /// Converts LFEntryFilter to SOLib81 enum
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static LFSO81Lib.Entry_Filter ToLFSO81(this LFEntryFilter value)
        {
            // Handles the same three values as the LFSO80 conversion; every other LFEntryFilter
            // member is sent as LFSO_EF_ALL.
            switch (value)
            {
                case LFEntryFilter.All:
                    return LFSO81Lib.Entry_Filter.LFSO_EF_ALL;
                case LFEntryFilter.Documents:
                    return LFSO81Lib.Entry_Filter.LFSO_EF_DOCUMENTS;
                case LFEntryFilter.Folders:
                    return LFSO81Lib.Entry_Filter.LFSO_EF_FOLDERS;
                default:
                    return LFSO81Lib.Entry_Filter.LFSO_EF_ALL;
            }
        }

        /// <summary>
        /// Parses LFEntryFilter enum from Lfso equivalent
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static LFEntryFilter Parse(this LFSO82Lib.Entry_Filter value)
        {
            // LFSO82Lib has all eight filter values, so each library value maps to its own
            // LFEntryFilter member; only values outside these cases fall back to All.
            switch (value)
            {
                case LFSO82Lib.Entry_Filter.LFSO_EF_ALL:
                    return LFEntryFilter.All;
                case LFSO82Lib.Entry_Filter.LFSO_EF_ALLSHORTCUTS:
                    return LFEntryFilter.AllShortcuts;
                case LFSO82Lib.Entry_Filter.LFSO_EF_DOCUMENTS:
                    return LFEntryFilter.Documents;
                case LFSO82Lib.Entry_Filter.LFSO_EF_DOCUMENTSHORTCUTS:
                    return LFEntryFilter.DocumentShortcuts;
                case LFSO82Lib.Entry_Filter.LFSO_EF_FOLDERS:
                    return LFEntryFilter.Folders;
                case LFSO82Lib.Entry_Filter.LFSO_EF_FOLDERSHORTCUTS:
                    return LFEntryFilter.FolderShortcuts;
                case LFSO82Lib.Entry_Filter.LFSO_EF_NOT_DOCUMENTS:
                    return LFEntryFilter.NotDocuments;
                case LFSO82Lib.Entry_Filter.LFSO_EF_NOT_FOLDERS:
                    return LFEntryFilter.NotFolders;
                default:
                    return LFEntryFilter.All;
            }
        }

        /// <summary>
        /// Converts LFEntryFilter to SOLib82 enum
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static LFSO82Lib.Entry_Filter ToLFSO82(this LFEntryFilter value)
        {
            // The full inverse of the LFSO82 Parse above: each of the eight members maps to its
            // own library value, so a round trip through this pair keeps the filter unchanged.
            switch (value)
            {
                case LFEntryFilter.All:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_ALL;
                case LFEntryFilter.Documents:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_DOCUMENTS;
                case LFEntryFilter.Folders:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_FOLDERS;
                case LFEntryFilter.DocumentShortcuts:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_DOCUMENTSHORTCUTS;
                case LFEntryFilter.FolderShortcuts:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_FOLDERSHORTCUTS;
                case LFEntryFilter.NotDocuments:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_NOT_DOCUMENTS;
                case LFEntryFilter.NotFolders:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_NOT_FOLDERS;
                case LFEntryFilter.AllShortcuts:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_ALLSHORTCUTS;
                // Only a value outside the eight named members reaches this fallback.
                default:
                    return LFSO82Lib.Entry_Filter.LFSO_EF_ALL;
            }
        }
    }

    /// <summary>
    /// Extension methods for FieldType enum
    /// </summary>
    internal static class LFFieldTypeExtensions
    {
        /// <summary>
        /// Converts LFFieldType to SOLib80 enum
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        internal static LFSO80Lib.Field_Type ToLFSO80(this LFFieldType fieldType)
        {
            // Each library version has a one-to-one case for all ten listed LFFieldType members,
            // Unknown included.
            switch (fieldType)
            {
                case LFFieldType.Blob:
                    return LFSO80Lib.Field_Type.LFSO_Type_Blob;
                case LFFieldType.Date:
                    return LFSO80Lib.Field_Type.LFSO_Type_Date;
                case LFFieldType.DateTime:
                    return LFSO80Lib.Field_Type.LFSO_Type_DateTime;
                case LFFieldType.List:
                    return LFSO80Lib.Field_Type.LFSO_Type_List;
                case LFFieldType.Long:
                    return LFSO80Lib.Field_Type.LFSO_Type_Long;
                case LFFieldType.Number:
                    return LFSO80Lib.Field_Type.LFSO_Type_Number;
                case LFFieldType.Short:
                    return LFSO80Lib.Field_Type.LFSO_Type_Short;
                case LFFieldType.String:
                    return LFSO80Lib.Field_Type.LFSO_Type_String;
                case LFFieldType.Time:
                    return LFSO80Lib.Field_Type.LFSO_Type_Time;
                case LFFieldType.Unknown:
                    return LFSO80Lib.Field_Type.LFSO_Type_Unknown;
                // Unlike the annotation and entry filter conversions, an unlisted field type is
                // rejected rather than replaced; the text "fieldType" is passed as the exception
                // message, not as the parameter name.
                default:
                    throw new System.ArgumentException("fieldType");
            }
        }

        /// <summary>
        /// Converts LFFieldType to SOLib81 enum
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        internal static LFSO81Lib.Field_Type ToLFSO81(this LFFieldType fieldType)
        {
            switch (fieldType)
            {
                case LFFieldType.Blob:
                    return LFSO81Lib.Field_Type.LFSO_Type_Blob;
                case LFFieldType.Date:
                    return LFSO81Lib.Field_Type.LFSO_Type_Date;
                case LFFieldType.DateTime:
                    return LFSO81Lib.Field_Type.LFSO_Type_DateTime;
                case LFFieldType.List:
                    return LFSO81Lib.Field_Type.LFSO_Type_List;
                case LFFieldType.Long:
                    return LFSO81Lib.Field_Type.LFSO_Type_Long;
                case LFFieldType.Number:
                    return LFSO81Lib.Field_Type.LFSO_Type_Number;
                case LFFieldType.Short:
                    return LFSO81Lib.Field_Type.LFSO_Type_Short;
                case LFFieldType.String:
                    return LFSO81Lib.Field_Type.LFSO_Type_String;
                case LFFieldType.Time:
                    return LFSO81Lib.Field_Type.LFSO_Type_Time;
                case LFFieldType.Unknown:
                    return LFSO81Lib.Field_Type.LFSO_Type_Unknown;
                default:
                    // Same rule as the LFSO80 conversion: any value without a case raises
                    // ArgumentException.
                    throw new System.ArgumentException("fieldType");
            }
        }

        /// <summary>
        /// Converts LFFieldType to SOLib82 enum
        /// </summary>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        internal static LFSO82Lib.Field_Type ToLFSO82(this LFFieldType fieldType)
        {
            switch (fieldType)
            {
                case LFFieldType.Blob:
                    return LFSO82Lib.Field_Type.LFSO_Type_Blob;
                case LFFieldType.Date:
                    return LFSO82Lib.Field_Type.LFSO_Type_Date;
                case LFFieldType.DateTime:
                    return LFSO82Lib.Field_Type.LFSO_Type_DateTime;
                case LFFieldType.List:
                    return LFSO82Lib.Field_Type.LFSO_Type_List;
                case LFFieldType.Long:
                    return LFSO82Lib.Field_Type.LFSO_Type_Long;
                case LFFieldType.Number:
                    return LFSO82Lib.Field_Type.LFSO_Type_Number;
                case LFFieldType.Short:
                    return LFSO82Lib.Field_Type.LFSO_Type_Short;
                case LFFieldType.String:
                    return LFSO82Lib.Field_Type.LFSO_Type_String;
                case LFFieldType.Time:
                    return LFSO82Lib.Field_Type.LFSO_Type_Time;
                case LFFieldType.Unknown:
                    return LFSO82Lib.Field_Type.LFSO_Type_Unknown;
                default:
                    // Same rule as the other library versions: any value without a case raises
                    // ArgumentException.
                    throw new System.ArgumentException("fieldType");
            }
        }

        /// <summary>
        /// Converts to the RepositoryAccess field type; this mapping never throws and is not
        /// one-to-one, so it cannot be reversed exactly.
        /// </summary>
        internal static Obnevio.RepositoryAccess.FieldType ToLFSORA(this LFFieldType fieldType)
        {
            switch (fieldType)
            {
                case LFFieldType.String:
                    return Obnevio.RepositoryAccess.FieldType.String;
                case LFFieldType.List:
                    return Obnevio.RepositoryAccess.FieldType.List;
                case LFFieldType.Number:
                    return Obnevio.RepositoryAccess.FieldType.Number;
                // Long has no separate RepositoryAccess type here and is reported as Number, so
                // Long and Number fields look the same after conversion.
                case LFFieldType.Long:
                    return Obnevio.RepositoryAccess.FieldType.Number;
                case LFFieldType.Short:
                    return Obnevio.RepositoryAccess.FieldType.Short;
                case LFFieldType.Date:
                    return Obnevio.RepositoryAccess.FieldType.Date;
                case LFFieldType.DateTime:
                    return Obnevio.RepositoryAccess.FieldType.DateTime;
                case LFFieldType.Time:
                    return Obnevio.RepositoryAccess.FieldType.Time;
                case LFFieldType.Blob:
                    return Obnevio.RepositoryAccess.FieldType.Blob;
                // Unknown, and any other value without a case, is reported as String.
                default:
                    return Obnevio.RepositoryAccess.FieldType.String;
            }
        }
    }
}
