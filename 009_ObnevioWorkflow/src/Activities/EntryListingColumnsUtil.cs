/*
 * Maps repository entry-listing column kinds to the typing used by workflow data columns.
 * GetTokenMetaTypeForColumn is the central table that gives each column a set of meta-type flags.
 * GetRealTypeForColumnType and GetDefaultColumnValue read those flags in the same priority order
 * to pick a CLR type and a matching default value. IsNonsupportedColumn overrides both to string
 * for a fixed set of columns. CreateDataColumn combines these, naming the column after its enum
 * display name with spaces removed.
 */
using System;
using System.IO;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel.Data;

namespace Obnevio.Workflow.Activities
{
    public static class EntryListingColumnsUtil
    {
        /// <summary>
        /// Extension on LFColumnType. The space-free display name is passed as both the column name
        /// and the token name, together with the CLR type and the meta flags. For example,
        /// CreationTime has the flag LFTime, so its column is typed DateTime.
        /// </summary>
        public static WorkflowDataColumn CreateDataColumn(this LFColumnType columnType)
        {
            TokenMetaTypes metaTypes = GetTokenMetaTypeForColumn(columnType);
            Type realType = GetRealTypeForColumnType(columnType, metaTypes);
            string tokenName = GetTokenNameForColumn(columnType);
            return new Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumn(GetTokenNameForColumn(columnType), realType, tokenName, metaTypes);
        }

        /// <summary>
        /// The type comes from the column's own meta flags, and the first match wins in the order
        /// Int64, Boolean, Guid, String, DateTime. LFBinary, LFNumber, LFList and anything else
        /// fall back to String. For example, TemplateID carries LFInt64|Object|Template and yields
        /// Int64, while ElectronicFileSize (LFNumber) and Keywords (LFList) yield String.
        /// </summary>
        internal static System.Type GetRealTypeForColumnType(LFColumnType columnType, TokenMetaTypes metaTypes)
        {
            // Unsupported columns are typed as string whatever their flags say. Timestamp, for
            // instance, is flagged LFGuid but becomes String.
            if (IsNonsupportedColumn(columnType))
            {
                return typeof(string);
            }
            TokenMetaTypes metaType = GetTokenMetaTypeForColumn(columnType);
            if (metaType.HasFlag(TokenMetaTypes.LFInt64))
            {
                return typeof(System.Int64);
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFBoolean))
            {
                return typeof(System.Boolean);
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFGuid))
            {
                return typeof(System.Guid);
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFString))
            {
                return typeof(System.String);
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFDate) || metaType.HasFlag(TokenMetaTypes.LFTime))
            {
                return typeof(System.DateTime);
            }
            return typeof(System.String);
        }

        internal static string GetTokenNameForColumn(LFColumnType columnType)
        {
            // Spaces are removed from the invariant display name, so a display name like "Page
            // Count" gives "PageCount".
            return Obnevio.AttributeHelper.GetEnumInvariantDisplayName(columnType).Replace(" ", string.Empty);
        }

        /// <summary>
        /// Listed columns are treated as plain strings by GetRealTypeForColumnType and
        /// GetDefaultColumnValue. Any column not listed here is supported.
        /// </summary>
        internal static bool IsNonsupportedColumn(LFColumnType columnType)
        {
            switch (columnType)
            {
                case LFColumnType.ShortcutTarget:
                case LFColumnType.ApplicationStamp:
                case LFColumnType.Flags:
                case LFColumnType.Envelope:
                case LFColumnType.AccessList:
                case LFColumnType.DocumentAdmin:
                case LFColumnType.EntryCreatorApplicationStamp:
                case LFColumnType.DocumentAvailability:
                case LFColumnType.Timestamp:
                case LFColumnType.EmailFileLetter:
                case LFColumnType.File:
                case LFColumnType.FixedLength:
                case LFColumnType.Origin:
                case LFColumnType.IsRemote:
                case LFColumnType.SignatureName:
                case LFColumnType.SignatureReason:
                case LFColumnType.UserFieldE:
                case LFColumnType.EmailSubject:
                case LFColumnType.Barcode:
                case LFColumnType.DocumentAdmin2:
                case LFColumnType.Replica:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns a default that matches GetRealTypeForColumnType branch for branch, so the value
        /// fits the column's type: 0L for Int64, false, Guid.Empty, an empty string, or
        /// DateTime.MinValue. For example, CheckedOut (LFBoolean) gives false, while Envelope,
        /// although flagged LFString, is unsupported and gives an empty string.
        /// </summary>
        internal static object GetDefaultColumnValue(LFColumnType columnType)
        {
            if (IsNonsupportedColumn(columnType))
            {
                return string.Empty;
            }
            TokenMetaTypes metaType = GetTokenMetaTypeForColumn(columnType);
            if (metaType.HasFlag(TokenMetaTypes.LFInt64))
            {
                return 0L;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFBoolean))
            {
                return false;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFGuid))
            {
                return System.Guid.Empty;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFString))
            {
                return string.Empty;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFDate) || metaType.HasFlag(TokenMetaTypes.LFTime))
            {
                return System.DateTime.MinValue;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFBinary | TokenMetaTypes.Object))
            {
                return string.Empty;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFNumber))
            {
                return string.Empty; ;
            }
            else if (metaType.HasFlag(TokenMetaTypes.LFList))
            {
                return string.Empty; ;
            }
            return string.Empty;
        }

        /// <summary>
        /// Central flag table. Each case includes exactly one of LFInt64, LFString, LFBoolean,
        /// LFGuid, LFDate, LFTime, LFBinary, LFNumber or LFList, sometimes combined with
        /// descriptive flags such as Object, XML, Entry, Trustee, Template, Volume, Email,
        /// Enumeration or BitMask. Any column not listed falls to the default and is treated as
        /// LFString.
        /// </summary>
        internal static TokenMetaTypes GetTokenMetaTypeForColumn(LFColumnType column)
        {
            switch (column)
            {
                case LFColumnType.ShortcutTarget:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object | TokenMetaTypes.Entry;

                case LFColumnType.EntryInfo:
                    return TokenMetaTypes.LFString | TokenMetaTypes.XML | TokenMetaTypes.Entry;

                case LFColumnType.Owner:
                    return TokenMetaTypes.LFString | TokenMetaTypes.XML | TokenMetaTypes.Trustee;

                case LFColumnType.Template:
                    return TokenMetaTypes.LFString | TokenMetaTypes.XML | TokenMetaTypes.Template;

                case LFColumnType.AccessRightsMask:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object;

                case LFColumnType.ApplicationStamp:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.CreationDate:
                case LFColumnType.ModificationDate:
                    return TokenMetaTypes.LFDate;

                // Type, PageSizeType and PrintingRights combine LFInt64 with Enumeration, so they
                // are typed Int64 and default to 0L.
                case LFColumnType.Type:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Enumeration;

                case LFColumnType.Flags:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.BitMask;

                case LFColumnType.Name:
                    return TokenMetaTypes.LFString;

                case LFColumnType.Comments:
                    return TokenMetaTypes.LFString;

                case LFColumnType.DocComment:
                    return TokenMetaTypes.LFString;

                case LFColumnType.EntryPath:
                    return TokenMetaTypes.LFString | TokenMetaTypes.Entry;

                case LFColumnType.TemplateID:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object | TokenMetaTypes.Template;

                case LFColumnType.CreatorOwnerID:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object | TokenMetaTypes.Trustee;

                case LFColumnType.CreatorOwnerName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.CurrentPageCount:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.CheckedOut:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.ContinuousState:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.VolumeID:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object | TokenMetaTypes.Volume;

                case LFColumnType.Envelope:
                    return TokenMetaTypes.LFString | TokenMetaTypes.Entry;

                case LFColumnType.PageSizeType:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Enumeration;

                case LFColumnType.AccessList:
                    return TokenMetaTypes.LFString | TokenMetaTypes.XML;

                case LFColumnType.ParentPath:
                    return TokenMetaTypes.LFString | TokenMetaTypes.Entry;

                case LFColumnType.Diary:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.DocumentAdmin:
                    return TokenMetaTypes.LFString;

                case LFColumnType.EntryCreatorApplicationStamp:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.DocumentAvailability:
                    return TokenMetaTypes.LFString;

                case LFColumnType.Enabled:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.EntryOwnerRenamingFlag:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.Timestamp:
                    return TokenMetaTypes.LFGuid | TokenMetaTypes.Object;

                case LFColumnType.EndPageCount:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.EmailBcc:
                case LFColumnType.EmailFileLetter:
                case LFColumnType.EmailCc:
                case LFColumnType.EmailReceiver:
                case LFColumnType.EmailSender:
                case LFColumnType.EmailSubject:
                case LFColumnType.ReturnAddress:
                    return TokenMetaTypes.LFString | TokenMetaTypes.Email;

                case LFColumnType.FixedLength:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.FileLetter:
                case LFColumnType.DocumentFormat:
                    return TokenMetaTypes.LFString;

                case LFColumnType.ID:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.ModifierOwnerID:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object;

                case LFColumnType.MIMEType:
                    return TokenMetaTypes.LFString;

                case LFColumnType.ModifierOwnerName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.LastModifiedByUsername:
                    return TokenMetaTypes.LFString;

                case LFColumnType.OwnerName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.OwnerUserFullName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.OwnerCompanyName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.CreationTime:
                    return TokenMetaTypes.LFTime;

                case LFColumnType.ModificationTime:
                    return TokenMetaTypes.LFTime;

                case LFColumnType.CRFTime:
                    return TokenMetaTypes.LFTime;

                case LFColumnType.SignatureTime:
                    return TokenMetaTypes.LFTime;

                // SignatureDate is flagged LFTime rather than LFDate. Either way it is typed
                // DateTime and defaults to DateTime.MinValue.
                case LFColumnType.SignatureDate:
                    return TokenMetaTypes.LFTime;

                case LFColumnType.IsImage:
                case LFColumnType.IsInherited:
                case LFColumnType.IsMultimedia:
                case LFColumnType.IsOriginNativeImage:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.Title:
                    return TokenMetaTypes.LFString;

                case LFColumnType.NamingMethod:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Object;

                case LFColumnType.SerialNumber:
                    return TokenMetaTypes.LFString;

                case LFColumnType.LastAccessTime:
                    return TokenMetaTypes.LFTime;

                case LFColumnType.DeletionTime:
                    return TokenMetaTypes.LFTime;

                case LFColumnType.Origin:
                    return TokenMetaTypes.LFString;

                case LFColumnType.IsRemote:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.SignatureName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.SignatureReason:
                    return TokenMetaTypes.LFString;

                case LFColumnType.UserFieldE:
                    return TokenMetaTypes.LFString;

                case LFColumnType.NextEntryID:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.Reserved:
                    return TokenMetaTypes.LFString;

                case LFColumnType.RenditionStatus:
                case LFColumnType.TemplateDocument:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.Revision:
                    return TokenMetaTypes.LFInt64;

                case LFColumnType.UserName:
                    return TokenMetaTypes.LFString;

                case LFColumnType.DocumentAdmin2:
                    return TokenMetaTypes.LFString;

                case LFColumnType.Replica:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.CreationDateT:
                    return TokenMetaTypes.LFDate;

                case LFColumnType.PrintingRights:
                    return TokenMetaTypes.LFInt64 | TokenMetaTypes.Enumeration;

                case LFColumnType.CRFLengthFlag:
                case LFColumnType.CRFType:
                case LFColumnType.Shortcut:
                case LFColumnType.ACLInheritanceFlag:
                case LFColumnType.OwnerType:
                case LFColumnType.IsReadOnly:
                case LFColumnType.IsLocked:
                case LFColumnType.IsArchived:
                    return TokenMetaTypes.LFBoolean;

                case LFColumnType.UserFullName:
                    return TokenMetaTypes.LFString;

                // File and Barcode are also listed as unsupported. The other binary columns here
                // still end up as String with an empty default, because no branch picks another
                // type for LFBinary.
                case LFColumnType.BarcodeImage:
                case LFColumnType.File:
                case LFColumnType.MD5Digest:
                case LFColumnType.OCRTextObject:
                case LFColumnType.PostscriptImageForPrint:
                case LFColumnType.Barcode:
                case LFColumnType.Thumbnail:
                    return TokenMetaTypes.LFBinary | TokenMetaTypes.Object;

                case LFColumnType.ElectronicFileSize:
                    return TokenMetaTypes.LFNumber;

                case LFColumnType.Keywords:
                    return TokenMetaTypes.LFList;

                case LFColumnType.ModificationDateT:
                    return TokenMetaTypes.LFDate;

                // Unlisted columns are treated as LFString, which gives type String and an
                // empty-string default.
                default:
                    return TokenMetaTypes.LFString;
            }
        }
    }
}
