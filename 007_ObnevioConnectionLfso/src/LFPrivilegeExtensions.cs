/*
 * Converts the connection layer's LFPrivilege into the privilege enum of each library version and
 * into RepositoryAccess.Privileges. The three library methods are name-to-name switches in the
 * same case order, and they differ only in which newer privileges still return null. ToRA instead
 * casts by number after checking that the number is declared. All four return a nullable, so a
 * missing privilege comes back as a value rather than as an exception.
 */
using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso
{
  /// <summary>
  /// Per-library conversions. A null result means the target library has no such privilege, and
  /// callers must treat that as "not held".
  /// </summary>
  static class LFPrivilegeExtensions
  {
    /// <summary>
    /// The 8.0 library has no matching value for BypassPropertyPasswords, RepositoryProperties,
    /// Certificates, SetEntryComment, DeleteRevision or Discussions, so those return null.
    /// </summary>
    internal static Nullable<LFSO80Lib.Privilege> ToLFSO80(this LFPrivilege privilege)
    {
      // Each case maps by member name, so the numeric values of LFPrivilege and the library enum
      // may differ. A member added to LFPrivilege without a case here falls through to default and
      // comes back as null.
      switch (privilege)
      {
        #region conversions

        // None is never a real privilege in any library, so it always maps to null.
        case LFPrivilege.None:
          return null;
        case LFPrivilege.Trustee:
          // For instance, Trustee becomes Privilege_Trustee whatever number either enum assigns
          // it.
          return LFSO80Lib.Privilege.Privilege_Trustee;
        case LFPrivilege.Volume:
          return LFSO80Lib.Privilege.Privilege_Volume;
        case LFPrivilege.Property:
          return LFSO80Lib.Privilege.Privilege_Property;
        case LFPrivilege.EntryAccess:
          return LFSO80Lib.Privilege.Privilege_EntryAccess;
        case LFPrivilege.ReadAccess:
          return LFSO80Lib.Privilege.Privilege_ReadAccess;
        case LFPrivilege.RecordManager:
          return LFSO80Lib.Privilege.Privilege_RecordManager;
        case LFPrivilege.Connection:
          return LFSO80Lib.Privilege.Privilege_Connection;
        case LFPrivilege.ViewAudit:
          return LFSO80Lib.Privilege.Privilege_ViewAudit;
        case LFPrivilege.BypassPropertyPasswords:
          // Returns null rather than a nearby privilege or Privilege_All, so no broader right
          // stands in for one this library lacks.
          return null;
        case LFPrivilege.ConfigureAudit:
          // From ConfigureAudit onward 8.0 has values again, so BypassPropertyPasswords is the
          // only null in the middle of the list.
          return LFSO80Lib.Privilege.Privilege_ConfigureAudit;
        case LFPrivilege.ConfigureSettings:
          return LFSO80Lib.Privilege.Privilege_ConfigureSettings;
        case LFPrivilege.ConfigureSearch:
          return LFSO80Lib.Privilege.Privilege_ConfigureSearch;
        case LFPrivilege.SetPrivileges:
          return LFSO80Lib.Privilege.Privilege_SetPrivileges;
        case LFPrivilege.ViewActivityLog:
          return LFSO80Lib.Privilege.Privilege_ViewActivityLog;
        case LFPrivilege.PurgeEntries:
          return LFSO80Lib.Privilege.Privilege_PurgeEntries;
        case LFPrivilege.BypassFilters:
          return LFSO80Lib.Privilege.Privilege_BypassFilters;
        case LFPrivilege.ExternalTable:
          return LFSO80Lib.Privilege.Privilege_ExternalTable;
        case LFPrivilege.BypassBrowse:
          return LFSO80Lib.Privilege.Privilege_BypassBrowse;
        case LFPrivilege.SeeAllUserAreas:
          return LFSO80Lib.Privilege.Privilege_SeeAllUserAreas;
        case LFPrivilege.ModifyAllUserAreas:
          return LFSO80Lib.Privilege.Privilege_ModifyAllUserAreas;
        case LFPrivilege.Stamp:
          return LFSO80Lib.Privilege.Privilege_Stamp;
        case LFPrivilege.FilterExpressions:
          return LFSO80Lib.Privilege.Privilege_FilterExpressions;
        case LFPrivilege.Tag:
          return LFSO80Lib.Privilege.Privilege_Tag;
        case LFPrivilege.CreateField:
          return LFSO80Lib.Privilege.Privilege_CreateField;
        case LFPrivilege.EntryLink:
          return LFSO80Lib.Privilege.Privilege_EntryLink;
        case LFPrivilege.RepositoryProperties:
          // RepositoryProperties and the four cases after it have no 8.0 value; for example,
          // ToLFSO80(LFPrivilege.Certificates) is null, while ToLFSO82 gives
          // Privilege_Certificates.
          return null;
        case LFPrivilege.Certificates:
          return null;
        case LFPrivilege.SetEntryComment:
          return null;
        case LFPrivilege.DeleteRevision:
          return null;
        case LFPrivilege.Discussions:
          return null;
        case LFPrivilege.All:
          // All goes to the library's own All member instead of being built from the individual
          // cases, so its meaning is whatever that library defines.
          return LFSO80Lib.Privilege.Privilege_All;
        // Values outside the declared members, for example an int cast to LFPrivilege, also map to
        // null instead of throwing.
        default:
          return null;

        #endregion
      }
    }

    /// <summary>
    /// Compared with 8.0, the 8.1 library adds BypassPropertyPasswords and RepositoryProperties.
    /// Certificates, SetEntryComment, DeleteRevision and Discussions still map to null.
    /// </summary>
    internal static Nullable<LFSO81Lib.Privilege> ToLFSO81(this LFPrivilege privilege)
    {
      // Uses the same case order as ToLFSO80 and ToLFSO82, which keeps the versions easy to
      // compare line by line; a new LFPrivilege member needs a case in all three.
      switch (privilege)
      {
        #region conversions

        case LFPrivilege.None:
          return null;
        case LFPrivilege.Trustee:
          return LFSO81Lib.Privilege.Privilege_Trustee;
        case LFPrivilege.Volume:
          return LFSO81Lib.Privilege.Privilege_Volume;
        case LFPrivilege.Property:
          return LFSO81Lib.Privilege.Privilege_Property;
        case LFPrivilege.EntryAccess:
          return LFSO81Lib.Privilege.Privilege_EntryAccess;
        case LFPrivilege.ReadAccess:
          return LFSO81Lib.Privilege.Privilege_ReadAccess;
        case LFPrivilege.RecordManager:
          return LFSO81Lib.Privilege.Privilege_RecordManager;
        case LFPrivilege.Connection:
          return LFSO81Lib.Privilege.Privilege_Connection;
        case LFPrivilege.ViewAudit:
          return LFSO81Lib.Privilege.Privilege_ViewAudit;
        case LFPrivilege.BypassPropertyPasswords:
          // Worked example: BypassPropertyPasswords gives null from ToLFSO80 but this value here,
          // so the same privilege counts as not held on an 8.0 connection and can be held on 8.1.
          return LFSO81Lib.Privilege.Privilege_BypassPropertyPasswords;
        case LFPrivilege.ConfigureAudit:
          return LFSO81Lib.Privilege.Privilege_ConfigureAudit;
        case LFPrivilege.ConfigureSettings:
          return LFSO81Lib.Privilege.Privilege_ConfigureSettings;
        case LFPrivilege.ConfigureSearch:
          return LFSO81Lib.Privilege.Privilege_ConfigureSearch;
        case LFPrivilege.SetPrivileges:
          return LFSO81Lib.Privilege.Privilege_SetPrivileges;
        case LFPrivilege.ViewActivityLog:
          return LFSO81Lib.Privilege.Privilege_ViewActivityLog;
        case LFPrivilege.PurgeEntries:
          return LFSO81Lib.Privilege.Privilege_PurgeEntries;
        case LFPrivilege.BypassFilters:
          return LFSO81Lib.Privilege.Privilege_BypassFilters;
        case LFPrivilege.ExternalTable:
          return LFSO81Lib.Privilege.Privilege_ExternalTable;
        case LFPrivilege.BypassBrowse:
          return LFSO81Lib.Privilege.Privilege_BypassBrowse;
        case LFPrivilege.SeeAllUserAreas:
          return LFSO81Lib.Privilege.Privilege_SeeAllUserAreas;
        case LFPrivilege.ModifyAllUserAreas:
          return LFSO81Lib.Privilege.Privilege_ModifyAllUserAreas;
        case LFPrivilege.Stamp:
          return LFSO81Lib.Privilege.Privilege_Stamp;
        case LFPrivilege.FilterExpressions:
          return LFSO81Lib.Privilege.Privilege_FilterExpressions;
        case LFPrivilege.Tag:
          return LFSO81Lib.Privilege.Privilege_Tag;
        case LFPrivilege.CreateField:
          return LFSO81Lib.Privilege.Privilege_CreateField;
        case LFPrivilege.EntryLink:
          return LFSO81Lib.Privilege.Privilege_EntryLink;
        case LFPrivilege.RepositoryProperties:
          // RepositoryProperties also first gets a value in this version.
          return LFSO81Lib.Privilege.Privilege_RepositoryProperties;
        case LFPrivilege.Certificates:
          // Certificates through Discussions stay null until the 8.2 mapping.
          return null;
        case LFPrivilege.SetEntryComment:
          return null;
        case LFPrivilege.DeleteRevision:
          return null;
        case LFPrivilege.Discussions:
          return null;
        case LFPrivilege.All:
          // All again maps to this library's own member.
          return LFSO81Lib.Privilege.Privilege_All;
        default:
          // Undeclared values such as (LFPrivilege)999 still return null.
          return null;

        #endregion
      }
    }

    /// <summary>
    /// The 8.2 library maps every member except None.
    /// </summary>
    internal static Nullable<LFSO82Lib.Privilege> ToLFSO82(this LFPrivilege privilege)
    {
      // The switch has the same shape as the two earlier ones; here only None and values without a
      // case reach null.
      switch (privilege)
      {
        #region conversions

        case LFPrivilege.None:
          return null;
        case LFPrivilege.Trustee:
          return LFSO82Lib.Privilege.Privilege_Trustee;
        case LFPrivilege.Volume:
          return LFSO82Lib.Privilege.Privilege_Volume;
        case LFPrivilege.Property:
          return LFSO82Lib.Privilege.Privilege_Property;
        case LFPrivilege.EntryAccess:
          return LFSO82Lib.Privilege.Privilege_EntryAccess;
        case LFPrivilege.ReadAccess:
          return LFSO82Lib.Privilege.Privilege_ReadAccess;
        case LFPrivilege.RecordManager:
          return LFSO82Lib.Privilege.Privilege_RecordManager;
        case LFPrivilege.Connection:
          return LFSO82Lib.Privilege.Privilege_Connection;
        case LFPrivilege.ViewAudit:
          return LFSO82Lib.Privilege.Privilege_ViewAudit;
        case LFPrivilege.BypassPropertyPasswords:
          return LFSO82Lib.Privilege.Privilege_BypassPropertyPasswords;
        case LFPrivilege.ConfigureAudit:
          return LFSO82Lib.Privilege.Privilege_ConfigureAudit;
        case LFPrivilege.ConfigureSettings:
          return LFSO82Lib.Privilege.Privilege_ConfigureSettings;
        case LFPrivilege.ConfigureSearch:
          return LFSO82Lib.Privilege.Privilege_ConfigureSearch;
        case LFPrivilege.SetPrivileges:
          return LFSO82Lib.Privilege.Privilege_SetPrivileges;
        case LFPrivilege.ViewActivityLog:
          return LFSO82Lib.Privilege.Privilege_ViewActivityLog;
        case LFPrivilege.PurgeEntries:
          return LFSO82Lib.Privilege.Privilege_PurgeEntries;
        case LFPrivilege.BypassFilters:
          return LFSO82Lib.Privilege.Privilege_BypassFilters;
        case LFPrivilege.ExternalTable:
          return LFSO82Lib.Privilege.Privilege_ExternalTable;
        case LFPrivilege.BypassBrowse:
          return LFSO82Lib.Privilege.Privilege_BypassBrowse;
        case LFPrivilege.SeeAllUserAreas:
          return LFSO82Lib.Privilege.Privilege_SeeAllUserAreas;
        case LFPrivilege.ModifyAllUserAreas:
          return LFSO82Lib.Privilege.Privilege_ModifyAllUserAreas;
        case LFPrivilege.Stamp:
          return LFSO82Lib.Privilege.Privilege_Stamp;
        case LFPrivilege.FilterExpressions:
          return LFSO82Lib.Privilege.Privilege_FilterExpressions;
        case LFPrivilege.Tag:
          return LFSO82Lib.Privilege.Privilege_Tag;
        case LFPrivilege.CreateField:
          return LFSO82Lib.Privilege.Privilege_CreateField;
        case LFPrivilege.EntryLink:
          return LFSO82Lib.Privilege.Privilege_EntryLink;
        case LFPrivilege.RepositoryProperties:
          return LFSO82Lib.Privilege.Privilege_RepositoryProperties;
        case LFPrivilege.Certificates:
          // Certificates, SetEntryComment, DeleteRevision and Discussions map for the first time
          // in this method.
          return LFSO82Lib.Privilege.Privilege_Certificates;
        case LFPrivilege.SetEntryComment:
          return LFSO82Lib.Privilege.Privilege_SetEntryComment;
        case LFPrivilege.DeleteRevision:
          return LFSO82Lib.Privilege.Privilege_DeleteRevision;
        case LFPrivilege.Discussions:
          return LFSO82Lib.Privilege.Privilege_Discussions;
        case LFPrivilege.All:
          return LFSO82Lib.Privilege.Privilege_All;
        default:
          // Returns null for any value without a case, for example an int cast to LFPrivilege.
          return null;

        #endregion
      }
    }

    /// <summary>
    /// Converts by numeric value, not by name. For example, Trustee is 1 here and becomes whatever
    /// Privileges member has the value 1. The result is null only when no Privileges member has
    /// that number.
    /// </summary>
    internal static Nullable<Obnevio.RepositoryAccess.Privileges> ToRA(this LFPrivilege privilege)
    {
      // Only the enum's number is carried across, and names are never compared. ToRA and ToLFSO82
      // can therefore disagree on which privilege a value means if the two enums number their
      // members differently.
      int value = (int)privilege;
      // Without this check, the cast on the next line would silently produce an undeclared
      // Privileges value.
      if (Enum.IsDefined(typeof(Privileges), value))
      {
        // Enum.IsDefined matches only an exact declared value, so a combined flag value that no
        // single Privileges member equals also returns null. None is not special-cased: if
        // Privileges declares None's number, ToRA returns that member, unlike the three library
        // methods.
        return (Privileges)value;
      }
      // For example, a value of 999 with no Privileges member of that number ends here.
      return null;
    }
  }
}
