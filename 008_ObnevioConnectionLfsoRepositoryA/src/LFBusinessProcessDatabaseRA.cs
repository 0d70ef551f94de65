using System;
using Obnevio.RepositoryAccess;
using Obnevio.Connection;
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  /// <summary>
  /// Defines a class that exposes Business Process functionalities at the 
  /// repository level. You can create, modify, and delete business processes,
  /// and monitor the progress of a business process that is executing. 
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> Web, .NET Windows Client<br/>
  /// <b>Licensing:</b> Requires a Business Process Management license to execute<br/>
  /// </remarks>
  /// <example>
  /// <code sample="Enumerate Process Definitions" lang="cs">
  /// repo.Connect();
  /// try
  /// {
  ///   LFBusinessProcessDatabase processDb = repo.BusinessProcesses;   
  ///   
  ///   LFCollection collection = processDb.GetAllProcesses();   
  ///   foreach (LFBusinessProcess process in collection)
  ///   {
  ///     Console.WriteLine("Id: " + process.Id);
  ///     Console.WriteLine("Version: " + process.Version);
  ///     Console.WriteLine("Enum conversion test: " + process.Flags);
  ///     Console.WriteLine();
  ///   }
  /// }
  /// finally
  /// {
  ///   repo.Disconnect(); 
  /// }
  /// </code>
  /// <code sample="Enumerate Process Definitions" lang="vbnet">
  /// obnevioServer.Repository.Connect()
  /// Try
  ///     Dim processDb As LFBusinessProcessDatabase = obnevioServer.Repository.BusinessProcesses
  ///     Dim collection As LFCollection = processDb.GetAllProcesses()   
  ///     For Each process As LFBusinessProcess In collection
  ///         Console.WriteLine("Id: " + process.Id)
  ///         Console.WriteLine("Version: " + process.Version)
  ///         Console.WriteLine("Enum conversion test: " + process.Flags)
  ///         Console.WriteLine()
  ///     Next
  /// Finally
  ///     obnevioServer.Repository.Disconnect()
  /// End Try
  /// </code>
  /// </example>
  internal class LFBusinessProcessDatabaseRA : LFBusinessProcessDatabase
  {
    #region Constructors
    /// <summary>
    /// Has no backing object; every call builds what it needs from the connection's session.
    /// </summary>
    public LFBusinessProcessDatabaseRA(LFConnection connection)
      : base(null, connection)
    {
    }
    #endregion

    /// <summary> Returns a collection of LFBusinessProcess objects corresponding to 
    /// all process definitions residing in the repository. </summary>
    public override LFCollection<LFBusinessProcess> GetAllProcesses()
    {
      // The reader is read fully into a list before it is disposed, so the returned collection
      // does not rely on the open reader.
      using (BusinessProcessInfoReader reader = BusinessProcess.EnumAll(this.GetSession()))
        return new LFCollectionRA<LFBusinessProcess, BusinessProcessInfo>(reader, this.Connection); 
    }

    /// <summary> Returns an LFBusinessProcess object corresponding to the specified process definition ID. </summary>
    /// <param name="id"> A 32-bit signed integer containing the Id of the process definition to fetch. </param>
    public override LFBusinessProcess LookupProcessByID(int id)
    {
      // Wraps whatever GetInfo returns; no null check is made before wrapping.
      BusinessProcessInfo info = BusinessProcess.GetInfo(id, this.GetSession());
      return new LFBusinessProcessRA(info, this.Connection);
    }

    /// <summary> Returns a collection of LFBusinessProcess objects corresponding to 
    /// process definition names matching the provided name. </summary>
    /// <param name="name"> A string containing the name of the process definition to fetch. </param>
    public override LFCollection<LFBusinessProcess> GetProcessesByName(string name)
    {
      using (BusinessProcessInfoReader reader = BusinessProcess.EnumByName(name, this.GetSession()))
        return new LFCollectionRA<LFBusinessProcess, BusinessProcessInfo>(reader, this.Connection); 
    }

    /// <summary> Gets a business process entity based on its Id. </summary>
    /// <param name="id"> The id of the business process entity to return. </param>
    /// <returns> An LFBusinessProcessEntity corresponding to the id. </returns>
    public override LFBusinessProcessEntity LookupEntityByID(long id)
    {
      BusinessProcessEntityInfo info = BusinessProcessEntity.GetInfo(id, this.GetSession());  
      return new LFBusinessProcessEntityRA(info, this.Connection);
    }

    /// <summary> Gets a collection of business process entities based on their source Id. </summary>
    /// <param name="sourceId"> The source Id of the business process entities to return. </param>
    /// <returns> An LFCollection of LFBusinessProcessEntity objects corresponding to the source id. </returns>
    public override LFCollection<LFBusinessProcessEntity> GetEntitiesBySource(string sourceId)
    {
      // As with the other enumerations, the results are materialised before the reader is
      // disposed.
      using (BusinessProcessEntityInfoReader reader = BusinessProcessEntity.EnumBySource(sourceId, this.GetSession()))
        return new LFCollectionRA<LFBusinessProcessEntity, BusinessProcessEntityInfo>(reader, this.Connection); 
    }

    /// <summary> Gets a collection of business process entity based on their parent Id. </summary>
    /// <param name="parentId"> The parent Id of the business process entities to return. 
    /// To get a list of entities that have no parent, use the 
    /// DocumentService.NullEntryId as the parent id. </param>
    /// <returns> An LFCollection of LFBusinessProcessEntity objects corresponding to the parent id. </returns>
    public override LFCollection<LFBusinessProcessEntity> GetEntitiesByParentID(long parentId)
    {
      using (BusinessProcessEntityInfoReader reader = BusinessProcessEntity.EnumByParent(parentId, this.GetSession()))
        return new LFCollectionRA<LFBusinessProcessEntity, BusinessProcessEntityInfo>(reader, this.Connection); 
    }

    /// <summary> Gets a collection of business process entity based on their accociated 
    /// entry Ids. </summary>
    /// <param name="entryId"> One of the accociated entry Ids to on business 
    /// process entities to return. </param>
    /// <returns> An LFCollection of LFBusinessProcessEntity objects corresponding
    /// to the entry id. </returns>
    public override LFCollection<LFBusinessProcessEntity> GetEntitiesByEntryID(int entryId)
    {
      using (BusinessProcessEntityInfoReader reader = BusinessProcessEntity.EnumByEntry(entryId, this.GetSession()))
        return new LFCollectionRA<LFBusinessProcessEntity, BusinessProcessEntityInfo>(reader, this.Connection); 
    }

    /// <summary> Deletes a business process definition that has the specified Id. </summary>
    /// <param name="id"> An Id of the business process to be deleted. </param>
    public override void DeleteProcessByID(int id)
    {
      BusinessProcess.Delete(id, this.GetSession());
    }

    /// <summary> Deletes a business process entity that has the specified Id. </summary>
    /// <param name="id"> An Id of the business process entity to be deleted. </param>
    /// <param name="flags"> Not used. </param>
    public override void DeleteEntityById(long id, int flags)
    {
      BusinessProcessEntity.Delete(id, this.GetSession());
    }

    /// <summary> Deletes all business process entities that uses the entry with the specified Id. </summary>
    /// <param name="id"> The id of the entry associated with the business process entities to be deleted. </param>
    /// <returns> The number of business process entities that was deleted. </returns>
    public override int DeleteEntitiesByEntryId(int id)
    {
      // Returns the number of entities the server removed; this is 0 when none used the entry.
      return BusinessProcessEntity.DeleteByEntry(id, this.GetSession());
    }

    /// <summary> Creates an empty business process entity, in memory only, hence any changes made here 
    /// will not be reflected in the repository until you call the save method. </summary>
    /// <returns> An empty business process entity object. </returns>
    public override LFBusinessProcessEntity CreateBusinessProcessEntity()
    {
      // Bound to the current session but not stored until Create is called on the result.
      return new LFBusinessProcessEntityRA(new BusinessProcessEntityInfo(this.GetSession()), this.Connection);
    }

    /// <summary> Creates an empty business process definition, in memory only, hence any changes made here 
    /// will not be reflected in the repository until you call the save method. </summary>
    /// <returns> An empty LFBusinessProcess object. </returns>
    public override LFBusinessProcess CreateBusinessProcess()
    {
      return new LFBusinessProcessRA(new BusinessProcessInfo(this.GetSession()), this.Connection);
    }
  }
}
