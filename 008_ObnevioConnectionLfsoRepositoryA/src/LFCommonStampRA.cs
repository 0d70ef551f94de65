using System;
using Obnevio.Connection;
using Obnevio.Connection.Properties;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  /// <summary>
  /// Defines a class that exposes entry label functionality. An entry lable 
  /// can be applied to an entry to add data to the document. 
  /// To apply an entry label to an entry, use the DocumentService.
  /// This class is used to store entry label images and properties
  /// that are associated with an entry label when its applied to a document. 
  /// Entry labels are created in Obnevio Administration. 
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> Web, .NET Windows Client<br/>
  /// </remarks>
  /// <example>
  /// <code sample="Display Entry Label Properties" lang="cs">
  /// repo.Connect();
  ///try
  /// {
  ///   LFDatabase db = repo.Databases.CurrentDatabase;
  ///   byte[] check;
  ///   string status = string.Empty;
  ///   string name = string.Empty;
  ///   int displayFlags, printFlags, showFlags;
  ///   int creationTime;
  ///   int creator;
  ///  
  ///  
  ///   // Uses 'mystamp' for test, so this must exist
  ///   LFCommonStamp lfStampSetting = db.Settings.GetCommonStampByName("mystamp");
  ///  
  ///   check = (byte[])lfStampSetting.Data;
  ///   int checkLength = 0;
  ///   if ((byte[])lfStampSetting.Data != null)
  ///   {
  ///      checkLength = ((byte[])lfStampSetting.Data).GetLength(0);
  ///   }
  ///  
  ///   int printPriority = lfStampSetting.DeviceFlags;
  ///   int priority = lfStampSetting.Priority;
  ///   int lfStampSettingFlags = lfStampSetting.Flags;
  ///   int stampId = lfStampSetting.ID;
  ///      
  ///   // Convert flags to string representations for display
  ///   name = lfStampSetting.Name;
  ///   bool isCustom = lfStampSetting.IsCustom;
  ///  
  ///   if (lfStampSetting.IsPublicSetting)
  ///       status = "Is Public";
  ///   else
  ///       status = "Is Private";
  ///  
  ///   printFlags = lfStampSettingFlags & 65536;    // 0x10000
  ///   displayFlags = lfStampSettingFlags & 131072; // 0x20000
  ///   showFlags = lfStampSettingFlags & 262144; // 0x40000
  ///   creationTime = lfStampSetting.CreationTime;
  ///   creator = lfStampSetting.Creator;
  ///      
  /// }
  ///finally
  ///{
  ///   repo.Disconnect();
  ///}
  /// </code>
  /// <code sample="Display Entry Label Properties" lang="vbnet">
  /// obnevioServer.Repository.Connect()
  /// Try
  ///     Dim db As LFDatabase = obnevioServer.Repository.Databases.CurrentDatabase
  ///     Dim check As Byte() = Nothing
  ///     Dim status As String = String.Empty
  ///     Dim name As String = String.Empty
  ///     Dim displayFlags As Integer, printFlags As Integer, showFlags As Integer
  ///     Dim creationTime As Integer, creator As Integer
  ///      
  ///      
  ///     ' Uses 'mystamp' for test, so this must exist
  ///     Dim lfStampSetting As LFCommonStamp
  ///     lfStampSetting = db.Settings.GetCommonStampByName("mystamp")
  ///     
  ///     check = CType(lfStampSetting.Data, Byte())
  ///     Dim checkLength As Integer = 0
  ///     If Not CType(lfStampSetting.Data, Byte()) Is Nothing Then
  ///         checkLength = CType(lfStampSetting.Data, Byte()).GetLength(0)
  ///     End If
  ///     
  ///     Dim printPriority As Integer = lfStampSetting.DeviceFlags
  ///     Dim priority As Integer = lfStampSetting.Priority
  ///     Dim lfStampSettingFlags As Integer = lfStampSetting.Flags
  ///     Dim stampId As Integer = lfStampSetting.ID
  ///     
  ///     ' Convert flags to string representations for display
  ///     name = lfStampSetting.Name
  ///     Dim isCustom As Boolean = lfStampSetting.IsCustom
  ///      
  ///     If lfStampSetting.IsPublicSetting Then
  ///         status = "Is Public"
  ///     Else
  ///         status = "Is Private"
  ///     End If
  ///      
  ///     printFlags = lfStampSettingFlags And 65536
  ///     ' 0x10000' 
  ///     displayFlags = lfStampSettingFlags And 131072
  ///     ' 0x20000' 
  ///     showFlags = lfStampSettingFlags And 262144
  ///     ' 0x40000' 
  ///     creationTime = lfStampSetting.CreationTime
  ///     creator = lfStampSetting.Creator
  ///     
  /// Finally
  ///     obnevioServer.Repository.Disconnect()
  /// End Try
  /// </code>
  /// </example>
  internal class LFCommonStampRA : LFCommonStamp
  {
    internal LFCommonStampRA(StampInfo stamp, LFConnection connection)
      : base(stamp, connection)
    {
    }

    public override string Name
    {
      get { return Info.Name; }
      set { Info.Name = value; }
    }

    public override int ID
    {
      get { return Info.Id; }
    }

    public override object Data
    {
      get { return Info.ImageData; }
      // Casts to byte[] and pushes the image to the server at once, so a non-byte value throws
      // before anything is sent.
      set { Info.ImageData = (byte[])value; Info.UpdateImageData(); }
    }

    private StampInfo Info
    {
      get { return (StampInfo)BackingObject; }
    }

    /// <summary>
    /// The db and isPublic arguments are ignored; the stamp is always created with true.
    /// </summary>
    public override void Create(LFDatabase db, string name, bool isPublic)
    {
      Info.Name = name;
      BackingObject = Stamp.Create(Info, true, this.GetSession());
    }

    public override bool IsCustom
    {
      get
      {
        //this is here for backward compatibility   
        try
        {
          // Data1 here is always empty, so this returns false; the check only has an effect in an
          // override of Data1.
          return !string.IsNullOrEmpty(Data1) && Data1.StartsWith("<StampProperties", StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
          return false;
        }
      }
    }

    public override string Data1
    {
      // Always returns an empty string, and the setter discards what it is given.
      get { return string.Empty; }
      set { }
    }

    public override void Update()
    {
      Info.Save();
    }
  }
}
