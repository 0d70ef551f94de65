/*
 * Maps repository entry column names to integer codes. Every member from Id through
 * CheckedOutBySid2 is tagged with a display-name key through SRDisplayName; members from
 * CreateTime on carry no such attribute. Values are set explicitly up to AccessRights = 140, with
 * gaps such as 3 and 16 to 25. The long run after that takes implicit values counting up from 141,
 * and lfUnknown = 0 closes the enum. Because the codes are plain integers, changing a value, or
 * the order of names in the implicit run, changes what a stored or exchanged code means.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// A Repository entry column.
    /// </summary>
    public enum LFColumnType
    {
        /// <summary>Id</summary>
        [SRDisplayName("EntryColumn_Id")]
        Id = 1,
        /// <summary>Name</summary>
        [SRDisplayName("EntryColumn_Name")]
        Name = 2,
        /// <summary>TemplateName</summary>
        [SRDisplayName("EntryColumn_TemplateName")]
        TemplateName = 4,
        /// <summary>VolumeName</summary>
        [SRDisplayName("EntryColumn_VolumeName")]
        VolumeName = 5,
        /// <summary>LinkTo</summary>
        [SRDisplayName("EntryColumn_LinkTo")]
        LinkTo = 6,
        /// <summary>Flags</summary>
        [SRDisplayName("EntryColumn_Flags")]
        Flags = 7,
        /// <summary>CreateDate</summary>
        [SRDisplayName("EntryColumn_CreateDate")]
        CreateDate = 8,
        /// <summary>LastDate</summary>
        [SRDisplayName("EntryColumn_LastDate")]
        LastDate = 9,
        /// <summary>NumPages</summary>
        [SRDisplayName("EntryColumn_NumPages")]
        NumPages = 10,
        /// <summary>HighestPage</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        HighestPage = 11,
        /// <summary>MimeType</summary>
        [SRDisplayName("EntryColumn_MimeType")]
        MimeType = 12,
        /// <summary>Extension</summary>
        [SRDisplayName("EntryColumn_Extension")]
        Extension = 13,
        /// <summary>Permissions</summary>
        [SRDisplayName("EntryColumn_Permissions")]
        Permissions = 14,
        /// <summary>LinkType</summary>
        [SRDisplayName("EntryColumn_LinkType")]
        LinkType = 15,
        /// <summary>VolumeId</summary>
        [SRDisplayName("EntryColumn_VolumeId")]
        VolumeId = 26,
        /// <summary>TemplateId</summary>
        [SRDisplayName("EntryColumn_TemplateId")]
        TemplateId = 27,
        /// <summary>OcrPages</summary>
        [SRDisplayName("EntryColumn_OcrPages")]
        OcrPages = 28,
        /// <summary>Version</summary>
        [SRDisplayName("EntryColumn_Version")]
        Version = 31,
        /// <summary>IsLatestVersion</summary>
        [SRDisplayName("EntryColumn_IsLatestVersion")]
        IsLatestVersion = 32,
        /// <summary>HasChildFolders</summary>
        [SRDisplayName("EntryColumn_HasChildFolders")]
        HasChildFolders = 34,
        /// <summary>ParentId</summary>
        [SRDisplayName("EntryColumn_ParentId")]
        ParentId = 35,
        /// <summary>Path</summary>
        [SRDisplayName("EntryColumn_Path")]
        Path = 36,
        /// <summary>HitCount</summary>
        [SRDisplayName("EntryColumn_HitCount")]
        HitCount = 37,
        /// <summary>DisplayName</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        DisplayName = 38,
        /// <summary>EntryType</summary>
        [SRDisplayName("EntryColumn_EntryType")]
        EntryType = 39,
        /// <summary>IsIndexed</summary>
        [SRDisplayName("EntryColumn_Indexed")]
        IsIndexed = 40,
        /// <summary>PermissionsRaw</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        PermissionsRaw = 41,
        //ColCreatorSID
        [SRDisplayName("EntryColumn_CreatorSID")]
        CreatorSID = 42,
        /// <summary>Color</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        Color = 43,
        /// <summary>Language</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        Language = 44,
        /// <summary>DocLink</summary>
        [SRDisplayName("EntryColumn_DocLink")]
        DocLink = 48,
        /// <summary>Tags</summary>
        [SRDisplayName("EntryColumn_Tags")]
        Tags = 49,
        /// <summary>Uuid</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        Uuid = 51,
        /// <summary>ElecSize</summary>
        [SRDisplayName("EntryColumn_ElecSize")]
        ElecSize = 52,
        /// <summary>CreatorName</summary>
        [SRDisplayName("EntryColumn_CreatorName")]
        CreatorName = 53,
        /// <summary>PLockOwnerName</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        PLockOwnerName = 54,
        /// <summary>PlockOwnerSID</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        PlockOwnerSID = 55,
        /// <summary>PLockComment</summary>
        [SRDisplayName("EntryColumn_PLockComment")]
        PLockComment = 56,
        /// <summary>IsNotIndexable</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        IsNotIndexable = 57,
        /// <summary>Comment</summary>
        [SRDisplayName("EntryColumn_Comment")]
        Comment = 58,
        /// <summary>LockOwnerName</summary>
        [SRDisplayName("EntryColumn_LockOwnerName")]
        LockOwnerName = 59,
        /// <summary>LockOwnerSID</summary>
        [SRDisplayName("EntryColumn_LockOwnerSID")]
        LockOwnerSid = 60,
        /// <summary>LockType</summary>
        [SRDisplayName("EntryColumn_LockType")]
        LockType = 61,
        /// <summary>RecordFolderId</summary>
        [SRDisplayName("EntryColumn_RecordFolderId")]
        RecordFolderId = 62,
        /// <summary>SeriesCode</summary>
        [SRDisplayName("EntryColumn_SeriesCode")]
        SeriesCode = 63,
        /// <summary>CutoffCycle</summary>
        [SRDisplayName("EntryColumn_CutoffCycle")]
        CutoffCycle = 64,
        /// <summary>ReviewCycle</summary>
        [SRDisplayName("EntryColumn_ReviewCycle")]
        ReviewCycle = 65,
        /// <summary>LocationName</summary>
        [SRDisplayName("EntryColumn_LocationName")]
        LocationName = 66,
        /// <summary>RetentionSchedule</summary>
        [SRDisplayName("EntryColumn_RetentionSchedule")]
        RetentionSchedule = 67,
        /// <summary>CutoffCriterion</summary>
        [SRDisplayName("EntryColumn_CutoffCriterion")]
        CutoffCriterion = 68,
        /// <summary>EventDate</summary>
        [SRDisplayName("EntryColumn_EventDate")]
        EventDate = 69,
        /// <summary>CutoffDate</summary>
        [SRDisplayName("EntryColumn_CutoffDate")]
        CutoffDate = 70,
        /// <summary>CutoffElig</summary>
        [SRDisplayName("EntryColumn_CutoffEligibility")]
        CutoffElig = 71,
        /// <summary>LastReviewDate</summary>
        [SRDisplayName("EntryColumn_LastReviewDate")]
        LastReviewDate = 72,
        /// <summary>NextReviewDate</summary>
        [SRDisplayName("EntryColumn_NextReviewDate")]
        NextReviewDate = 73,
        /// <summary>IsFrozen</summary>
        [SRDisplayName("EntryColumn_IsFrozen")]
        IsFrozen = 74,
        /// <summary>IsClosed</summary>
        [SRDisplayName("EntryColumn_IsClosed")]
        IsClosed = 75,
        /// <summary>IsCutoff</summary>
        [SRDisplayName("EntryColumn_IsCutoff")]
        IsCutoff = 76,
        /// <summary>IsVital</summary>
        [SRDisplayName("EntryColumn_IsVital")]
        IsVital = 77,
        /// <summary>DispType</summary>
        [SRDisplayName("EntryColumn_DispType")]
        DispType = 78,
        /// <summary>Location</summary>
        [SRDisplayName("EntryColumn_Location")]
        Location = 79,
        /// <summary>DispAction</summary>
        [SRDisplayName("EntryColumn_DispAction")]
        DispAction = 80,
        /// <summary>OwnerSID</summary>
        [SRDisplayName("EntryColumn_OwnerSID")]
        OwnerSID = 81,
        /// <summary>OwnerName</summary>
        [SRDisplayName("EntryColumn_OwnerName")]
        OwnerName = 82,
        /// <summary>FilingDate</summary>
        [SRDisplayName("EntryColumn_FilingDate")]
        FilingDate = 83,
        /// <summary>FinalDispDate</summary>
        [SRDisplayName("EntryColumn_FinalDispositionDate")]
        FinalDispDate = 84,
        /// <summary>FilterExpr</summary>
        [SRDisplayName("EntryColumn_Unknown")]
        FilterExpr = 85,
        //ColInheritFilter
        [SRDisplayName("EntryColumn_Unknown")]
        InheritFilter = 86,
        //ColEtag
        [SRDisplayName("EntryColumn_Unknown")]
        Etag = 87,
        //ColModifierName
        [SRDisplayName("EntryColumn_ModifierName")]
        ModifierName = 88,
        //ColModifierSID
        [SRDisplayName("EntryColumn_ModifierSID")]
        ModifierSID = 89,
        //ColFeatureRights
        [SRDisplayName("EntryColumn_Unknown")]
        FeatureRights = 90,
        //ColFeatureRightsRaw
        [SRDisplayName("EntryColumn_Unknown")]
        FeatureRightsRaw = 91,
        //ColTotalDocSize
        [SRDisplayName("EntryColumn_TotalDocSize")]
        TotalDocSize = 92,
        //ColRelevanceRanking
        [SRDisplayName("EntryColumn_Relevance")]
        RelevanceRanking = 93,
        //ColVersioned
        [SRDisplayName("EntryColumn_Versioned")]
        Versioned = 94,
        //ColCheckedOut
        [SRDisplayName("EntryColumn_IsCheckedOut")]
        CheckedOut = 95,
        //ColCheckedOutByName
        [SRDisplayName("EntryColumn_CheckedOutByName")]
        CheckedOutByName = 96,
		/// <summary>
		/// Shares the display key EntryColumn_Unknown with HighestPage, DisplayName,
		/// PermissionsRaw, Color, Language, Uuid and others. That key therefore does not identify
		/// one column, and mapping the key back to a member is ambiguous. CheckedOutBySid2 = 113
		/// carries its own key, EntryColumn_CheckedOutBySID.
		/// </summary>
		[SRDisplayName("EntryColumn_Unknown")]
		CheckedOutBySID = 97,
		//ColLatestRevision
		[SRDisplayName("EntryColumn_LatestRevision")]
		LatestRevision = 98,
		//ColClassLvl
		[SRDisplayName("EntryColumn_ClassificationLevel")]
		ClassificationLevel = 99,
		//ColClassLvlName
		[SRDisplayName("EntryColumn_Unknown")]
		ClassLvlName = 100,
		//ColAutoVerChildren
		[SRDisplayName("EntryColumn_Unknown")]
		AutoVerChildren = 101,
		//ColEdocLastModified
		[SRDisplayName("EntryColumn_EdocLastModified")]
		EdocLastModified = 102,
		//ColDocSigCount
		[SRDisplayName("EntryColumn_DocSigCount")]
		DocSigCount = 103,
		//ColIsDispositioned
		[SRDisplayName("EntryColumn_IsDispositioned")]
		IsDispositioned = 104,
		//ColHasEdoc
		[SRDisplayName("EntryColumn_HasEDoc")]
		HasEdoc = 105,
		//ColHasText
		[SRDisplayName("EntryColumn_HasText")]
		HasText = 106,
		//ColHasImage
		[SRDisplayName("EntryColumn_HasImage")]
		HasImage = 107,
		//ColHasThumb
		[SRDisplayName("EntryColumn_HasThumbnails")]
		HasThumbnail = 108,
		//ColHasLocs
		[SRDisplayName("EntryColumn_HasLocations")]
		HasLocations = 109,
		//ColHasSigs
		[SRDisplayName("EntryColumn_HasSignatures")]
		HasSignatures = 110,
		//ColTemplateColor
		[SRDisplayName("EntryColumn_TemplateColor")]
		TemplateColor = 111,
		//ColCheckedOutBy
		[SRDisplayName("EntryColumn_CheckedOutBy")]
		CheckedOutByName2 = 112,
		//ColCheckedOutBySID
		[SRDisplayName("EntryColumn_CheckedOutBySID")]
		CheckedOutBySid2 = 113,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        CreateTime = 114,
        /// <summary>
        /// From CreateTime = 114 through UserOrGroupRights = 133 each value is written out, so
        /// reordering these lines changes no value, unlike the implicit run further down. Reading
        /// SRDisplayName with GetCustomAttribute on any of these returns null, so code that reads
        /// the display key must handle a missing attribute.
        /// </summary>
        CurrentStateDuration = 115,
        CurrentStateStartDate = 116,
        DispositionEligibilityDateTime = 117,
        HasFullTextSearchOverlay = 118,
        HasOverlay = 119,
        ModifyDate = 120,
        ModifyTime = 121,
        OcrState = 122,
        RetentionAction = 123,
        RetentionMinimumDate = 124,
        RetentionReviewDate = 125,
        RetentionTime = 126,
        RetentionType = 127,
        RetentionYears = 128,
        ThumbnailId = 129,
        Timer1 = 130,
        Timer2 = 131,
        Timer3 = 132,
        /// <summary>
        /// UserOrGroupRights = 133 is followed by FullPath = 134, so the two explicit blocks run
        /// without a gap from 114 to 140.
        /// </summary>
        UserOrGroupRights = 133,
        /// <summary>The names that 010's client-rule check gives.</summary>
        FullPath = 134,
        DefaultName = 135,
        /// <summary>
        /// TemplateName2 = 136 and EntryType2 = 137 are separate members, not aliases. They do not
        /// equal TemplateName = 4 or EntryType = 39, so a switch or comparison on one never matches
        /// the other.
        /// </summary>
        TemplateName2 = 136,
        EntryType2 = 137,
        SourceRepoType = 138,
        PostProcessingUserRights = 139,
        /// <summary>
        /// AccessRights = 140 anchors the implicit run that follows. Because none of those names
        /// has a value, ShortcutTarget becomes 141 and each later name adds one. Changing this
        /// value shifts every member from ShortcutTarget to ModificationDateT by the same amount.
        /// </summary>
        AccessRights = 140,
        /// <summary>The names that 009's entry listing columns give.</summary>
        ShortcutTarget, ApplicationStamp, Envelope, AccessList, DocumentAdmin, EntryCreatorApplicationStamp,
        /// <summary>
        /// DocumentAvailability comes out as 147, because the six names on the line above took 141
        /// to 146. Inserting, deleting or moving any name in this run renumbers every name after
        /// it.
        /// </summary>
        DocumentAvailability, Timestamp, EmailFileLetter, File, FixedLength, Origin, IsRemote, SignatureName,
        SignatureReason, UserFieldE, EmailSubject, Barcode, DocumentAdmin2, Replica, EntryInfo, Owner, Template,
        /// <summary>
        /// TemplateID = 171 differs only in case from TemplateId = 27, as VolumeID = 176 does from
        /// VolumeId = 26, ID = 190 from Id = 1 and MIMEType = 192 from MimeType = 12. C# treats
        /// each pair as two members with different values, so a case-insensitive name match cannot
        /// tell them apart.
        /// </summary>
        AccessRightsMask, CreationDate, ModificationDate, Type, Comments, DocComment, EntryPath, TemplateID,
        CreatorOwnerID, CreatorOwnerName, CurrentPageCount, ContinuousState, VolumeID, PageSizeType, ParentPath,
        Diary, Enabled, EntryOwnerRenamingFlag, EndPageCount, EmailBcc, EmailCc, EmailReceiver, EmailSender,
        /// <summary>
        /// Counting on from ReturnAddress = 187 gives FileLetter 188, DocumentFormat 189, ID 190,
        /// ModifierOwnerID 191, MIMEType 192 and ModifierOwnerName 193.
        /// </summary>
        ReturnAddress, FileLetter, DocumentFormat, ID, ModifierOwnerID, MIMEType, ModifierOwnerName,
        LastModifiedByUsername, OwnerUserFullName, OwnerCompanyName, CreationTime, ModificationTime, CRFTime,
        SignatureTime, SignatureDate, IsImage, IsInherited, IsMultimedia, IsOriginNativeImage, Title, NamingMethod,
        SerialNumber, LastAccessTime, DeletionTime, NextEntryID, Reserved, RenditionStatus, TemplateDocument,
        Revision, UserName, CreationDateT, PrintingRights, CRFLengthFlag, CRFType, Shortcut, ACLInheritanceFlag,
        /// <summary>
        /// IsLocked = 225 here is a column code that shares only its name with
        /// LFActivityProperty.IsLocked = 4. Casting between the two enums by number does not carry
        /// a name across.
        /// </summary>
        OwnerType, IsReadOnly, IsLocked, IsArchived, UserFullName, BarcodeImage, MD5Digest, OCRTextObject,
        /// <summary>
        /// ModificationDateT = 235 ends the implicit run. lfUnknown below is set to 0 explicitly,
        /// which is also default(LFColumnType), since no other member uses zero. A new name added
        /// after lfUnknown without a value would become 1 and collide with Id, so new implicit
        /// names belong before it.
        /// </summary>
        PostscriptImageForPrint, Thumbnail, ElectronicFileSize, Keywords, ModificationDateT,
        /// <summary>No column (FindEntry's sort by a field).</summary>
        lfUnknown = 0
    }

}
