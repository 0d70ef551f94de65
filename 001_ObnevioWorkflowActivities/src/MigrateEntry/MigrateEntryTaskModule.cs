using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Workflow.ComponentModel;

using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.MigrateEntry
{
  #region MigrateEntryTaskModule

  /// <summary>
  /// An activity that migrates an entry from one volume to another.
  /// </summary>
  public sealed class MigrateEntryTaskModule : ObnevioTaskModuleImpl<MigrateEntryTaskOptions>
  {
    /// <inheritdoc cref="IObnevioTaskModuleImpl.OnExecute(List{object})"/>
    protected override void OnExecute( List<object> results )
    {
      // The entry is disposed when execution ends, including when no volume is found or the
      // migration throws.
      using( ILFEntry entry = GetEntryById( Options.Entry.Id, true ) )
      {
        LFVolume volume;

        // Any lookup type other than the two handled ends the task without migrating and without
        // an error.
        switch( Options.Options.VolumeInfo.LookupType )
        {
          case VolumeLookupType.FindByName:
            // Find the volume associated with the name or ID.
            volume = Database.GetVolumeByName( Options.Options.VolumeInfo.SearchValue );
            break;
          case VolumeLookupType.UseParentVolume:
            // Find the volume associated with the parent folder
            if( entry.ParentFolder != null )
              volume = entry.ParentFolder.DefaultVolume;
            else
              volume = ( (ILFFolder)entry ).DefaultVolume;
            break;
          default:
            return;
        }

        // A missing target volume is reported as an error rather than silently skipping the
        // migration.
        if( volume != null )
        {
          // Entries that are neither folders nor documents are left where they are and raise no
          // error.
          if( entry is ILFFolder )
            MigrateFolder( (ILFFolder)entry, volume );
          else if( entry is ILFDocument )
            MigrateDocument( (ILFDocument)entry, volume );
        }
        else
          throw WER.NewArgumentNullException( "target volume" );
      }
    }

    /// <summary>
    /// Migrates the folder and waits for all the items to complete.
    /// </summary>
    /// <param name="folder">The folder to migrate.</param>
    /// <param name="volume">The volume to migrate to.</param>
    private void MigrateFolder( ILFFolder folder, LFVolume volume )
    {
      // A null progress means there is nothing to wait for and no error to surface.
      LFProgress progress = folder.Migrate( volume );
      if( progress != null )
      {
        // Polling starts at 125 ms and doubles to a 500 ms ceiling: 125, 250, 500, then 500
        // thereafter, so short moves finish quickly without busy waiting on long ones.
        int sleepTime = 125;

        // Wait for the progress to complete
        while( !progress.IsComplete && !Cancelled )
        {
          System.Threading.Thread.Sleep( sleepTime );
          progress.Refresh();
          if( sleepTime < 500 )
            sleepTime *= 2;
        }

        // Cancel the progress if the migration has been aborted but is not
        // yet complete.
        if( Cancelled && !progress.IsComplete )
          progress.Cancel();

        // Errors recorded during the move surface only after the wait, once the progress reports
        // completion or is cancelled.
        progress.ThrowLastError();
      }
    }

    /// <summary>
    /// Migrates the document and waits for all the items to complete.
    /// </summary>
    /// <param name="document">The document to migrate.</param>
    /// <param name="volume">The volume to migrate to.</param>
    private void MigrateDocument( ILFDocument document, LFVolume volume )
    {
      LFProgress progress = document.Migrate( volume );
      if( progress != null )
      {
        int sleepTime = 125;

        // Wait for the progress to complete
        while( !progress.IsComplete && !Cancelled )
        {
          System.Threading.Thread.Sleep( sleepTime );
          progress.Refresh();
          if( sleepTime < 500 )
            sleepTime *= 2;
        }

        // Cancel the progress if the migration has been aborted but is not
        // yet complete.
        if( Cancelled && !progress.IsComplete )
          progress.Cancel();

        // Runs after a cancellation too, so any error the move recorded is still raised.
        progress.ThrowLastError();
      }
    }

    /// <summary>
    /// Migrates the shortcut.
    /// </summary>
    /// <param name="shortcut">The shortcut.</param>
    /// <param name="volume">The volume.</param>
    void MigrateShortcut( ILFShortcut shortcut, LFVolume volume )
    {
      // The referenced entry is disposed once its migration returns, including on nested shortcut
      // calls.
      using( ILFEntry entryRef = shortcut.EntryReferenced )
      {
        LFEntryType linkType = shortcut.EntryReferencedType;

        // Shortcuts to shortcuts recurse until a document or folder is reached; other referenced
        // types are ignored.
        switch( linkType )
        {
          case LFEntryType.Document:
            MigrateDocument( (ILFDocument)entryRef, volume );
            break;
          case LFEntryType.Shortcut:
            MigrateShortcut( (ILFShortcut)entryRef, volume );
            break;
          case LFEntryType.Folder:
          case LFEntryType.Series:
            MigrateFolder( (ILFFolder)entryRef, volume );
            break;
        }
      }
    }

  }

  /// <summary>
  /// Task module options
  /// </summary>
  [Serializable]
  public class MigrateEntryTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
  {
    /// <summary>The xml element name for this object</summary>
    public const string XmlElementName = "MigrateEntryTaskOptions";

    /// <summary>
    /// Fields start populated so a freshly created options object can be written to XML without
    /// null checks.
    /// </summary>
    ObnevioTaskProfile profile = new ObnevioTaskProfile();
    ObnevioTaskEntry entry = new ObnevioTaskEntry();
    MigrateEntryOptions options = new MigrateEntryOptions();

    /// <summary>
    /// Gets the name of the xml element corresponding to this options.
    /// </summary>
    public string ElementName
    {
      get { return XmlElementName; }
    }

    /// <summary>
    /// Gets or sets the profile.
    /// </summary>
    /// <value>The profile.</value>
    public ObnevioTaskProfile Profile
    {
      get { return profile; }
      set { profile = value; }
    }

    /// <summary>
    /// Gets or sets the entry.
    /// </summary>
    /// <value>The entry.</value>
    public ObnevioTaskEntry Entry
    {
      get { return entry; }
      set { entry = value; }
    }

    /// <summary>
    /// Gets or sets the options.
    /// </summary>
    /// <value>The options.</value>
    public MigrateEntryOptions Options
    {
      get { return options; }
      set { options = value; }
    }

    /// <summary>
    /// Reads the options from the passed in XML reader
    /// </summary>
    public void ReadXml( XmlReader reader, Version version, IServiceProvider provider )
    {
      // If the reader is not on this element nothing is consumed, leaving every child at its
      // default.
      if( reader.Name == XmlElementName )
      {
        reader.Read();
        // Children are read in the same order WriteXml emits them; changing one order breaks
        // reading saved options.
        Profile.ReadXml( reader, null, provider );
        Entry.ReadXml( reader, null, provider );
        Options.ReadXml( reader, null, provider );
        reader.ReadEndElement();
      }
    }

    /// <summary>
    /// Writes the options to the passed in XML reader
    /// </summary>
    public void WriteXml( XmlWriter writer, IServiceProvider provider )
    {
      // Element order must match ReadXml: profile, entry, then volume options.
      writer.WriteStartElement( XmlElementName );
      Profile.WriteXml( writer, provider );
      Entry.WriteXml( writer, provider );
      Options.WriteXml( writer, provider );
      writer.WriteEndElement();
    }

    /// <summary>
    /// Gets the type of the module corresponding with these options.
    /// </summary>
    /// <returns>The type of the module.</returns>
    public Type GetModule()
    {
      return typeof( MigrateEntryTaskModule );
    }
  }

  /// <summary>
  /// Options specific for MigrateEntryTask
  /// </summary>
  [Serializable]
  [PrimitiveSerializable]
  [MemberwiseSerializable]
  public sealed class MigrateEntryOptions : Obnevio.Serialization.ILfSerializable, ICloneable
  {
    #region Static Fields

    /// <summary>Xml element name for Migrate Entry options</summary>
    public const string XmlElementName = "Options";

    #endregion

    #region Fields

    /// <summary>
    /// Defaults to the parent folder's volume with an empty search value, so new options need no
    /// volume name.
    /// </summary>
    VolumeLookup volumeInfo = new VolumeLookup( VolumeLookupType.UseParentVolume, string.Empty );

    #endregion

    #region Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public MigrateEntryOptions()
    { }

    #endregion

    #region Public Properties

    /// <summary>
    /// Volume Lookup parameters.
    /// </summary>
    public VolumeLookup VolumeInfo
    {
      get { return volumeInfo; }
      set { volumeInfo = value; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// This function deserializes Migrate Entry Options from XML and populates the property
    /// field.
    /// </summary>
    public void ReadXml( XmlReader reader, Version version, IServiceProvider provider )
    {
      // A different element name leaves the default volume lookup in place and consumes nothing.
      if( reader.Name == XmlElementName )
      {
        reader.Read();
        VolumeInfo.ReadXml( reader, version, provider );
        reader.ReadEndElement();
      }
    }

    /// <summary>
    /// This function serializes Migrate Entry Options from property field to XML.
    /// </summary>
    /// <param name="writer">The <c>XmlWriter</c> to write the serialized Migrate Entry Options XML to.</param>
    /// <param name="provider">Service provider.</param>
    public void WriteXml( XmlWriter writer, IServiceProvider provider )
    {
      writer.WriteStartElement( XmlElementName );
      volumeInfo.WriteXml( writer, provider );
      writer.WriteEndElement();
    }

    #endregion

    #region Clone Methods

    /// <summary>
    /// Creates a deep copy of this object.
    /// </summary>
    /// <returns></returns>
    public MigrateEntryOptions Clone()
    {
      MigrateEntryOptions ret = (MigrateEntryOptions)MemberwiseClone();

      // The volume lookup is cloned so edits to the copy's lookup do not reach the original.
      ret.volumeInfo = volumeInfo.Clone();

      return ret;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
    #endregion
  }

  #endregion
}
