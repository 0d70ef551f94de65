/*
 * These classes adapt the connection layer's briefcase export and import objects to the
 * repository-access exporter, importer and request objects, which each wrapper keeps as its base
 * class's backing object. The exporter forwards almost every option straight to the wrapped
 * exporter. The one exception is the subfolder recursion flag, which is held locally and only read
 * when entries are added, so it must be set before AddEntry or AddFolder. The importer works step
 * by step: each step method returns the importer's next request wrapped in an
 * LFBriefcaseRequestRA, and its Type, DataAmount and seek fields tell the caller what to do next.
 * Log and warning properties read an optional long operation and fall back to fixed defaults when
 * it is absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Obnevio.Connection;
using Obnevio.Connection.Properties;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  /// <summary>
  /// Defines a class that is used to export a set of documents to a Briefcase.
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> Web, .NET Windows Client<br/>
  /// </remarks>
  internal sealed class LFBriefcaseExporterRA : LFBriefcaseExporter
  {
    /// <summary>
    /// This is the only exporter state not stored on the wrapped exporter. It defaults to false, so
    /// folders are added non-recursively unless RecurseSubfolders is set first.
    /// </summary>
    private bool isRecursive;
    
    internal LFBriefcaseExporterRA(BriefcaseExporter exporter, LFConnection connection)
      : base(exporter, connection)
    {
    }

    public override bool ExcludeAnnotations
    {
      get { return Exporter.ExcludeAnnotations; }
      set { Exporter.ExcludeAnnotations = value; }
    }

    public override bool ExcludeElectFiles
    {
      get { return Exporter.ExcludeElectronicDocuments; }
      set { Exporter.ExcludeElectronicDocuments = value; }
    }

    public override bool ExcludeDocuments
    {
      get { return Exporter.ExcludeDocuments; }
      set { Exporter.ExcludeDocuments = value; }
    }

    public override bool ExcludeImages
    {
      get { return Exporter.ExcludeImages; }
      set { Exporter.ExcludeImages = value; }
    }

    public override bool ExcludeText
    {
      get { return Exporter.ExcludeText; }
      set { Exporter.ExcludeText = value; }
    }

    public override bool ExcludeShortcuts
    {
      get { return Exporter.ExcludeShortcuts; }
      set { Exporter.ExcludeShortcuts = value; }
    }

    public override bool ExcludeThumbnails
    {
      get { return Exporter.ExcludeThumbnails; }
      set { Exporter.ExcludeThumbnails = value; }
    }

    public override bool ExcludeUsernames
    {
      get { return Exporter.ExcludeUserNames; }
      set { Exporter.ExcludeUserNames = value; }
    }

    public override bool IncludeAuditData
    {
      get { return Exporter.IncludeAuditData; }
      set { Exporter.IncludeAuditData = value; }
    }

    public override bool IncludeDocumentSignatures
    {
      get { return Exporter.IncludeDocumentSignatures; }
      set { Exporter.IncludeDocumentSignatures = value; }
    }

    public override bool IncludeFolderTree
    {
      get { return Exporter.PreserveFolderStructure; }
      set { Exporter.PreserveFolderStructure = value; }
    }

    /// <summary>
    /// The value is inverted on the way in and out. Setting true stores
    /// ExcludeRecordsManagementData = false, and reading then returns !false = true.
    /// </summary>
    public override bool IncludeRMData
    {
      get { return !Exporter.ExcludeRecordsManagementData; }
      set { Exporter.ExcludeRecordsManagementData = !value; }
    }

    public override bool IncludeVersionHistory
    {
      get { return Exporter.IncludeVersionHistory; }
      set { Exporter.IncludeVersionHistory = value; }
    }

    public override bool RecurseSubfolders
    {
      get { return isRecursive; }
      set { isRecursive = value; }
    }

    public override bool RedactFiles
    {
      get { return Exporter.RedactDocuments; }
      set { Exporter.RedactDocuments = value; }        
    }

    public override bool HasLog
    {
      get
      {
        // The long operation can be null; in that case this reports false instead of throwing.
        var longOp = Exporter.GetLongOperation();
        return longOp != null && longOp.HasLog;
      }
    }

    public override int WarningCount
    {
      get
      {
        var longOp = Exporter.GetLongOperation();
        if (longOp != null)
          return longOp.WarningCount;
        // -1 separates "no long operation" from an operation that has zero warnings.
        return -1;
      }
    }

    public override string LogFileName
    {
      get
      {
        var longOp = Exporter.GetLongOperation();
        if (longOp != null)
          return longOp.LogFileName;
        return string.Empty;
      }
    }

    private BriefcaseExporter Exporter
    {
      // The base constructor stores the exporter argument as BackingObject, so this cast matches
      // the type passed to the constructor.
      get { return (BriefcaseExporter)BackingObject; }
    }

    public override void AddEntry(ILFEntry entry)
    {
      // Folder entries are redirected only when recursion is on. With isRecursive false, a folder
      // is added from its entry info without source options, just like a document.
      if (isRecursive && (entry.EntryType == LFEntryType.Folder))
        AddFolder((ILFFolder)entry);
      else
        Exporter.AddEntry(entry.GetEntryInfo());
    } 

    public override void AddFolder(ILFFolder folder)
    {
      // Calling AddFolder directly still uses the flag: false gives ExportFolder and true gives
      // ExportSubFolder.
      var options = isRecursive ? BriefcaseSourceOptions.ExportSubFolder : BriefcaseSourceOptions.ExportFolder;
      Exporter.AddEntry(folder.GetEntryInfo(), options);
    }

    public override void AddPassword(string password)
    {
      Exporter.AddPassword(password);
    }

    public override void AddServerSigningThumbprint(string thumbprint)
    {
      Exporter.AddServerSigningCertificate(thumbprint);
    }

    public override void AddVolume(LFVolume volume)
    {
      Exporter.AddVolume(volume.GetVolumeInfo());
    }

    public override void ExportLog(string filename)
    {      
      var longOp = Exporter.GetLongOperation();
      // Without a long operation, nothing is written and no file is created.
      if (longOp != null)
      {
        // Create truncates an existing file, so no old trailing bytes remain
        // after the copy.
        using (var filestream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
        using (System.IO.Stream readstream = longOp.GetLogFile())
          readstream.CopyTo(filestream);
      }
    }

    public override void Export(System.IO.Stream exportStream, CancelEventHandler cancelHandler)
    {
      // The exporter builds the whole briefcase as a stream, which is then copied into the
      // caller's stream starting at that stream's current position.
      System.IO.Stream stream = Exporter.Export();
      stream.CopyTo(exportStream);
    }
  }

  /// <summary>
  /// Defines a class that is used to import documents from a Briefcase.
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> Web, .NET Windows Client<br/>
  /// </remarks>
  internal sealed class LFBriefcaseImporterRA : LFBriefcaseImporter
  {
    public LFBriefcaseImporterRA(BriefcaseImporter importer, LFConnection connection)
      : base(importer, connection)
    {
    }

    public override bool AllowCancel
    {
      // This is a constant; cancellation itself goes through Cancel, which forwards to
      // CancelImport.
      get { return true; }
    }

    public override string BriefcaseName
    {
      get { return Importer.BriefcaseName; }
      set { Importer.BriefcaseName = value; }
    }

    public override bool Stream
    {
      get { return Importer.Stream; }
      set { Importer.Stream = value; }
    }

    public override int LastError
    {
      get
      {
        var longOp = Importer.LongOperation;
        if (longOp != null)
          return longOp.ErrorCode;
        // 0 is returned when there is no long operation, so a caller can't tell that case from a
        // zero error code.
        return 0;
      }
    }

    public override bool HasLog
    {
      get
      {
        var longOp = Importer.LongOperation;
        return longOp != null && longOp.HasLog;
      }
    }

    public override int WarningCount
    {
      get
      {
        var longOp = Importer.LongOperation;
        if (longOp != null)
          return longOp.WarningCount;
        return -1;
      }
    }

    public override string LogFileName
    {
      get
      {
        var longOp = Importer.LongOperation;
        if (longOp != null)
          return longOp.LogFileName;
        return string.Empty;
      }
    }

    public override LFFolderConflictAction FolderConflictOption
    {
      get
      {
        // EnumRA converts in both directions, between the repository-access enum and the
        // connection-layer enum.
        return EnumRA.ParseFolderConflictOption(Importer.OnFolderConflict);
      }
      set
      {
        Importer.OnFolderConflict = EnumRA.ParseFolderConflictOption(value);
      }
    }

    public override LFDocumentConflictAction DocumentConflictOption
    {
      get
      {
        return EnumRA.ParseDocumentConflictOption(Importer.OnDocumentConflict);
      }
      set
      {
        Importer.OnDocumentConflict = EnumRA.ParseDocumentConflictStrategy(value);
      }
    }
    private BriefcaseImporter Importer
    {
      get { return (BriefcaseImporter)BackingObject; }
    }

    /// <summary>
    /// Same log copy as the exporter: it does nothing without a long operation and
    /// truncates an existing file.
    /// </summary>
    public override void ExportLog(string filename)
    {      
      var longOp = Importer.LongOperation;
      if (longOp != null)
      {
        using (var filestream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
        using (System.IO.Stream readstream = longOp.GetLogFile())
          readstream.CopyTo(filestream);
      }
    }

    public override void SetPassword(string password)
    {
      Importer.Password = password;
    }

    public override LFBriefcaseRequest FinishedPassword()
    {
      // Each step method wraps the importer's next request in a new LFBriefcaseRequestRA that
      // shares this connection.
      return new LFBriefcaseRequestRA(Importer.FinishedPassword(), Connection);
    }    

    public override LFBriefcaseRequest Start()
    {
      return new LFBriefcaseRequestRA(Importer.Import(), Connection);
    }

    public override void Cancel()
    {
      Importer.CancelImport();
    }

    public override LFBriefcaseRequest WriteData(byte[] buffer)
    {
      // The whole array length is sent. A 4096-byte buffer holding 100 valid bytes sends all 4096,
      // so the caller must size the array to exactly the data that is ready.
      return new LFBriefcaseRequestRA(Importer.WriteData(buffer, buffer.Length), Connection);
    }

    public override LFBriefcaseRequest SetMatchTemplates()
    {
      return new LFBriefcaseRequestRA(Importer.FinishedMatchingTemplates(), Connection);
    }

    public override LFBriefcaseRequest FinishedSeek()
    {
      return new LFBriefcaseRequestRA(Importer.FinishedSeek(), Connection);
    }

    public override LFBriefcaseRequest TellLocation(long position)
    {
      // The position reported here is the caller's current stream offset, given in answer to a
      // seek request.
      return new LFBriefcaseRequestRA(Importer.TellPosition(position), Connection);
    }

    public override LFBriefcaseRequest FinishedWait()
    {
      return new LFBriefcaseRequestRA(Importer.FinishedWait(), Connection);
    }
  }

  /// <summary>
  /// Defines a class that is used to indicate the importing request 
  /// for source and target processing methods.
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> Web, .NET Windows Client<br/>
  /// </remarks>
  internal sealed class LFBriefcaseRequestRA : LFBriefcaseRequest
  {
    public LFBriefcaseRequestRA(BriefcaseRequest request, LFConnection connection)
      : base(request, connection)
    {
    }

    public override int DataAmount
    {
      // This is the number of bytes the importer wants next, which the caller supplies through
      // WriteData.
      get { return Request.DataRequested; }
    }

    public override int ProcessingProgress
    {
      get { return Request.Progress; }
    }

    public override long SeekOffset
    {
      get { return Request.SeekOffset; }
    }

    public override LFSeekOrigin SeekOrigin
    {
      // The origin is converted from the repository-access enum, and together with SeekOffset it
      // tells the caller where to move its source stream.
      get { return EnumRA.ParseSeekOrigin(Request.SeekOrigin); }
    }

    public override LFBriefcaseRequestType Type
    {
      get 
      {
        // The request type is what the caller switches on to choose the next step method.
        return EnumRA.ParseBriefcaseRequestType(Request.RequestType); 
      }
    }

    private BriefcaseRequest Request
    {
      get { return (BriefcaseRequest)BackingObject; }
    }
  }
}
