using System;
using System.Linq;
using Obnevio.RepositoryAccess;
using Obnevio.Connection;
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  /// <summary> 
  /// Defines a class that represents a business process definition on the server. 
  /// Use the properties and methods of this class to create, retrieve, modify, 
  /// and delete business process definitions.
  /// </summary>
  /// <remarks>
  /// <b>Platforms:</b> <term>Web,</term> <term>.NET Client</term><br/>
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
  /// <code sample="Create Process Definision" lang="cs">
  /// repo.Connect();
  /// try
  /// {
  ///   LFBusinessProcessDatabase processDb = repo.BusinessProcesses;
  ///   LFBusinessProcess myProcess = processDb.CreateBusinessProcess();
  ///       
  ///   // Give the process definition a name, security policy and start instructions
  ///   myProcess.Name = "Procure PO";      
  ///   myProcess.SecurityPolicy = "ProcessingTeam";
  ///   myProcess.StartInstructions = "Please review and approve this PO.";
  ///  
  ///   // Add the definition and its data to the repository.
  ///   myProcess.Create();        
  /// }
  /// finally
  /// {
  ///   repo.Disconnect();
  /// }
  /// </code>
  /// <code sample="Create Process Definision" lang="vbnet">
  /// obnevioServer.Repository.Connect()
  /// Try
  ///     Dim processDb As LFBusinessProcessDatabase = obnevioServer.Repository.BusinessProcesses
  ///     Dim myProcess As LFBusinessProcess = processDb.CreateBusinessProcess()
  ///          
  ///     ' Give the process definition a name, security policy and start instructions
  ///     myProcess.Name = "Procure PO"        
  ///     myProcess.SecurityPolicy = "ProcessingTeam"
  ///     myProcess.StartInstructions = "Please review and approve this PO."
  ///    
  ///     ' Add the definition and its data to the repository.
  ///     myProcess.Create()       
  /// Finally
  ///     obnevioServer.Repository.Disconnect()
  /// End Try 
  /// </code>
  /// </example>
  internal class LFBusinessProcessRA : LFBusinessProcess
  {
    /// <summary>
    /// The info object becomes BackingObject; Create swaps it for the server's copy.
    /// </summary>
    public LFBusinessProcessRA(BusinessProcessInfo info, LFConnection connection)
      : base(info, connection)
    {
    }

    /// <summary> Gets the Id of the process definition on the server. The server sets 
    /// this property when a process definition is created.  A process definition 
    /// must be created on the server before an instance of it can be 
    /// created (started). </summary>
    public override int Id
    {
      get { return Info.Id; }
    }

    /// <summary> Gets or sets the name of the process definition on the server. 
    /// This is a user-supplied string and has no meaning to the server other 
    /// than as an identifier. The length of name depends on the 
    /// repository database column width for business process definition name.
    /// By default, the longest allowable name is 125 characters. </summary>
    public override string Name
    {
      get { return Info.Name; }
      set { Info.Name = value; }
    }

    /// <summary> Gets or sets the version number of the process definition. This should be 
    /// controlled when the process definition is modified. The system uses
    /// the version information when creating and restoring instances. Instances 
    /// are stamped with the version from the process definition so that future 
    /// process definitions will not affect instances that are already in the system. </summary>
    public override int Version
    {
      get { return Info.Version; }
      set { Info.Version = value; }
    }

    /// <summary> Gets or sets the security policy string associated with the process 
    /// definition.  This is also known as the user string in LFRepository 6 and 8. 
    /// The format of the security policy string should be describable by the Lowest 
    /// Common Denominator language. </summary>
    public override string SecurityPolicy
    {
      get { return Info.SecurityPolicy; }
      set { Info.SecurityPolicy = value; }
    }

    /// <summary> Gets or sets the start instructions string associated with the process definition. </summary>
    public override string StartInstructions
    {
      get { return Info.StartInstructions; }
      set { Info.StartInstructions = value; }
    }

    /// <summary> Gets or sets the process definition string associated with the process definition. </summary>
    public override string Definition
    {
      get { return Info.Definition; }
      set { Info.Definition = value; }
    }

    /// <summary> Gets or sets the source supplied by a vendor (typically a Build 
    /// Process) and is specific to their product.</summary>
    public override string Source
    {
      get { return Info.Source; }
      set { Info.Source = value; }
    }

    /// <summary> Gets or sets the number of times the business process definition 
    /// has been executed. </summary> 
    public override long Executions
    {
      get { return Info.Executions; }
      set { Info.Executions = value; }
    }

    /// <summary> Gets or sets the average execution time of the definition when it is 
    /// run, measured from the start of the instance until it stops or becomes 
    /// asleep.</summary> 
    public override double AverageDuration
    {
      get { return Info.AverageDuration; }
      set { Info.AverageDuration = value; }
    }

    /// <summary> Gets or sets the maximum execution time of the process definition. </summary>
    public override double MaximumDuration
    {
      get { return Info.MaximumDuration; }
      set { Info.MaximumDuration = value; }
    }

    /// <summary> Gets or sets a flag that indicates whether the definition is shared
    /// (versus it being created by LFBuildProcess). A shared definition is one that can
    /// be extracted from a flow and used in other flows, whereas definitions that are
    /// compiled in the same procedure that the process is started under should not be
    /// shared. </summary> 
    public override LFBusinessProcessFlags Flags
    {
      // The flags are converted through EnumRA in both directions, so only values the converter
      // maps pass through.
      get { return EnumRA.ParseBusinessProcessFlags(Info.Flags); }
      set { Info.Flags = EnumRA.ParseBusinessProcessFlags(value); }
    }
    
    private BusinessProcessInfo Info
    {
      get { return (BusinessProcessInfo)this.BackingObject; }
    }
    
    /// <summary> Creates a new process definition in the repository with the current 
    /// process definition property, and save the process definition properties to the 
    /// repository. This method can only be called once, after which it will throw 
    /// an exception. Update must be used to make future changes to the process 
    /// definition. Fills in the Id property. </summary>
    public override void Create()
    {
      // The returned server object replaces the local info, which is how Id gets filled in.
      this.BackingObject = BusinessProcess.Create(Info, this.GetSession());
    }

    /// <summary> Called to save modified properties to the repository. The Create
    /// method must be called prior to using this method. Make sure
    /// there are no overlaps between threads using the same process object, 
    /// as this will cause indeterminable modification to the definition. </summary>
    public override void Update()
    {
      // Saves only on the existing backing info, so it needs Create to have run first for a new
      // definition.
      Info.Save();
    }

    /// <summary> Deletes the business process definition from the repository. </summary>
    public override void Delete()
    {
      // Unlike the entity's Delete, no Save follows this call.
      Info.Delete();
    }
  }
}
