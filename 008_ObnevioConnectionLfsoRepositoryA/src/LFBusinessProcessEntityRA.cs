using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Connection;

using Obnevio.RepositoryAccess;
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  /// <summary>
  /// Defines a class that represents a business process instance running 
  /// at the server. Use the properties and methods
  /// provided by this class to view, modify, and delete 
  /// business process instances. To create a business process
  /// instance (that is to start a business process), use the <see cref="Lfso.Start"/>
  /// method at the Document service.
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> <term>Web,</term> <term>.NET Client</term><br/>
  /// <b>Licensing:</b> Requires a Business Process Management license to execute<br/>
  /// </remarks>
  /// <example>
  /// <code sample="Enumerate Process Instances" lang="cs">
  /// repo.Connect();
  /// try
  /// {
  ///   LFBusinessProcessDatabase processDb = repo.BusinessProcesses;
  ///   LFCollection collection = processDb.GetEntitiesByParentID(DocumentService.NullEntryId);
  ///   foreach (LFBusinessProcessEntity entity in collection)
  ///   {
  ///     Console.WriteLine("Id: " + entity.Id);
  ///     Console.WriteLine("Source Id: " + entity.SourceId);
  ///     Console.WriteLine("Business Process Id: " + entity.BusinessProcessId);
  ///   }  
  /// }
  /// finally
  /// {
  ///   repo.Disconnect();
  /// }
  /// </code>
  /// <code sample="Enumerate Process Instances" lang="vbnet">
  /// obnevioServer.Repository.Connect()
  /// Try
  ///     Dim processDb As LFBusinessProcessDatabase = obnevioServer.Repository.BusinessProcesses
  ///     Dim collection As LFCollection = processDb.GetEntitiesByParentID(DocumentService.NullEntryId)
  ///     For Each entity As LFBusinessProcessEntity In collection
  ///         Console.WriteLine("Id: " + entity.Id)
  ///         Console.WriteLine("Source Id: " + entity.SourceId)
  ///         Console.WriteLine("Business Process Id: " + entity.BusinessProcessId)
  ///     Next
  /// Finally
  ///     obnevioServer.Repository.Disconnect()
  /// End Try
  /// </code>
  /// <code sample="Delete Process Instance" lang="cs">
  /// repo.Connect();
  /// try
  /// {
  ///   LFBusinessProcessDatabase processDb = repo.BusinessProcesses;
  ///   LFCollection collection = processDb.GetEntitiesByParentID(DocumentService.NullEntryId);
  ///   foreach (LFBusinessProcessEntity entity in collection)
  ///   {
  ///     if (entity.SourceId == "Sample Process Source Id")
  ///     {
  ///       Console.WriteLine("Deleting business process entity " + entity.Name);
  ///       // Delete the business process instance
  ///       entity.Delete();
  ///       break;
  ///     }
  ///   }
  /// }
  /// finally
  /// {
  ///   repo.Disconnect();
  /// }
  /// </code>
  /// <code sample="Delete Process Instance" lang="vbnet">
  /// obnevioServer.Repository.Connect()
  /// Try
  ///     Dim processDb As LFBusinessProcessDatabase = obnevioServer.Repository.BusinessProcesses
  ///     Dim collection As LFCollection = processDb.GetEntitiesByParentID(DocumentService.NullEntryId)
  ///     For Each entity As LFBusinessProcessEntity In collection
  ///         If entity.SourceId = "Sample Process Source Id" Then
  ///             Console.WriteLine("Deleting business process entity " + entity.Name)
  ///             ' Delete the business process instance
  ///             entity.Delete()
  ///             Exit For
  ///         Else
  ///         End If
  ///     Next
  /// Finally
  ///     obnevioServer.Repository.Disconnect()
  /// End Try
  /// </code>
  /// </example>
  internal class LFBusinessProcessEntityRA : LFBusinessProcessEntity
  {
    
    /// <summary>
    /// The info object becomes BackingObject; Create replaces it with the object the server
    /// returns.
    /// </summary>
    public LFBusinessProcessEntityRA(BusinessProcessEntityInfo info, LFConnection connection)
      : base(info, connection)
    {
    }

    /// <summary> Gets the id of the business process entity. The server sets this property
    /// when asked to start a business process instance. </summary>
    /// <value> Read only </value>
    public override long Id
    {
      get { return Entity.Id; }
    }

    /// <summary> Gets or sets the name of the business process entity. The server looks 
    /// for this property if the business process instance was not started with the
    /// specific business process instance data explicitly set. All definitions
    /// must have a name. </summary>
    public override string Name
    {
      get { return Entity.Name; }
      set { Entity.Name = value; }
    }

    /// <summary> Gets or sets the source Id of the business process entity. </summary>
    public override string SourceID
    {
      get { return Entity.SourceId; }
      set { Entity.SourceId = value; }
    }

    /// <summary> Gets or sets the id of the business process definition. </summary>
    public override int BusinessProcessId
    {
      get { return Entity.BusinessProcessId; }
      set { Entity.BusinessProcessId = value; }
    }

    /// <summary> Gets or sets the current status of the business process entity.</summary>
    public override string Status
    {
      get { return Entity.Status; }
      protected set { Entity.Status = value; }
    }

    /// <summary> Gets or sets the UTC time at which the business process instance began. </summary>
    public override DateTime StartDate
    {
      get { return Entity.StartTime; }
      // Reads StartTime but writes StartTimeUtc, converting the value to UTC first; a local time
      // is shifted and a UTC value stays as it is.
      set { Entity.StartTimeUtc = value.ToUniversalTime(); }
    }

    /// <summary> Gets or sets the UTC time at which the business process instance ended. </summary>
    public override DateTime? EndDate
    {
      get 
      {
        // DateTime.MinValue stands for "not ended" and is shown as null.
        if (Entity.EndTime == DateTime.MinValue)
          return null;
        return Entity.EndTime; 
      }
      set 
      {
        // Null is stored as DateTime.MinValue so that the getter maps it back to null.
        if (value == null)
          Entity.EndTimeUtc = DateTime.MinValue;
        else
          Entity.EndTimeUtc = value.Value.ToUniversalTime(); 
      }
    }

    /// <summary> Gets or sets the specific instructions from the user for the start 
    /// of this business process instance. This string should indicate why 
    /// the business process should start, what the business process will accomplish, 
    /// and any other relevant information for the recipient. User instructions 
    /// are saved and restored with the instance so that the next recipient 
    /// can have useful information about the purpose of this business process.
    /// <value>Read-write</value>
    /// </summary>
    public override string UserInstructions
    {
      get { return Entity.UserInstructions; }
      set { Entity.UserInstructions = value; }
    }

    /// <summary> Gets or sets the id of the parent business process entity.  </summary>
    public override long? ParentEntityId
    {
      get 
      {
        // Ids of zero or below mean there is no parent.
        if (Entity.ParentEntityId <= 0)
          return null;
        return Entity.ParentEntityId; 
      }
      // Null, zero and negative values are all stored as 0, which the getter then reports as null.
      set { Entity.ParentEntityId = value > 0 && value != null ? value.Value : 0L; }
    }

    /// <summary> Gets or sets the list of associated entry ids. </summary>
    public override int[] AssociatedEntryIds
    {
      get
      {
        return Entity.AssociatedEntryIds;
      }
      set
      {
        // Replaces the list rather than merging it; a null value clears the list before the add is
        // attempted.
        this.Entity.ClearAssociatedEntries();
        this.Entity.AddAssociatedEntries(value);
      }
    }

    /// <summary> Gets or sets the list of associated trustee ids. </summary>
    public override string[] AssociatedTrusteeIds
    {
      get
      {
        // A HashSet removes duplicate SIDs, so the array can be shorter than the stored list, and
        // its order is not guaranteed.
        var sidList = new HashSet<string>();
        foreach (var sid in Entity.AssociatedTrusteeSids)
          sidList.Add(sid.Value);

        return sidList.ToArray();
      }
      set
      {
        Entity.ClearAssociatedTrustees();
        // Every string must be a valid SID; a malformed one throws from the SecurityIdentifier
        // constructor after the existing trustees have already been cleared.
        var sidList = new HashSet<System.Security.Principal.SecurityIdentifier>();
        foreach (var sid in value)
          sidList.Add(new System.Security.Principal.SecurityIdentifier(sid));
        Entity.AddAssociatedTrustees(sidList);
      }
    }
    
    private BusinessProcessEntityInfo Entity
    {
      get { return (BusinessProcessEntityInfo)BackingObject; }
    }

    /// <summary> Creates the business process entity in the repository. </summary>
    public override void Create()
    {
      // The server's copy replaces the local info, so Id and the other fields filled in by the
      // server become visible.
      BackingObject = BusinessProcessEntity.Create(Entity, this.GetSession());
    }

    /// <summary> Updates the business process entity in the repository. </summary>
    public override void Update()
    {
      Entity.Save();
    }

    /// <summary> Delete the business process entity from the repository. </summary>
    public override void Delete()
    {
      // Delete only marks the entity; the row is removed by the Save that follows.
      Entity.Delete();
      Entity.Save();                  //delete the record in the database
    }

    /// <summary> Creates a journal associated with the business process entity. </summary>
    /// <returns> An LFJournal corresponding to the entity journal. </returns>
    public override LFJournal CreateJournal()
    {
      // The journal is bound to the current backing entity; calling Create afterwards swaps that
      // entity out.
      return new LFJournalRA(new Journal(Entity), this.Connection);      
    }
  }
}
