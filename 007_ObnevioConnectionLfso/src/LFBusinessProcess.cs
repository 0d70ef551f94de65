using System;
using LFSO = LFSO90Lib;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represent a saved workflow that declares a business process (saved business process).
	/// </summary>
	public abstract class LFBusinessProcess : LFObject
	{
		#region Constructor(s)
		/// <summary>
		/// Internal, so only this assembly can derive from this class or construct it.
		/// </summary>
		internal LFBusinessProcess(object backingObject, LFConnection connection) : base(backingObject, connection) { }
		#endregion
		#region Public Property(s)
		/// <summary>
		/// Id of this object
		/// </summary>
		public abstract int Id { get; }
		/// <summary>
		/// Name of this object
		/// </summary>
		public abstract string Name { get; set; }
		/// <summary>
		/// Version of this object
		/// </summary>
		public abstract int Version { get; set; }
		/// <summary>
		/// Security policy of this object
		/// </summary>
		public abstract string SecurityPolicy { get; set; }
		/// <summary>
		/// Start instructions of this object
		/// </summary>
		public abstract string StartInstructions { get; set; }
		/// <summary>
		/// Definition of this object
		/// </summary>
		public abstract string Definition { get; set; }
		/// <summary>
		/// Source for compiling of this object
		/// </summary>
		public abstract string Source { get; set; }
		/// <summary>
		/// Number of times this object has been executed
		/// </summary>
		public abstract long Executions { get; set; }
		/// <summary>
		/// Average duration of executions of this object
		/// </summary>
		public abstract double AverageDuration { get; set; }
		/// <summary>
		/// Longest duration of executions of this object
		/// </summary>
		public abstract double MaximumDuration { get; set; }
		/// <summary>
		/// Flags of this object
		/// </summary>
		public abstract LFBusinessProcessFlags Flags { get; set; }
		#endregion
		#region Public Method(s)
		/// <summary>
		/// Create this object
		/// </summary>
		public abstract void Create();
		/// <summary>
		/// Update this object
		/// </summary>
		public abstract void Update();
		/// <summary>
		/// Delete this object
		/// </summary>
		public abstract void Delete();
		/// <summary>
		/// Returns the name combined with the major version of the workflow, or only the name if major version is 0.
		/// </summary>
		public string WorkflowDisplayName
		{
			get
			{
				// A positive Version is appended after a colon. Name "Invoice" with Version 3
				// gives "Invoice:3", and Version 0 or less gives "Invoice".
				if (this.Version > 0)
					return string.Format("{0}:{1}", Name, Version);
				else
					return Name;
			}
		}
		/// <summary>
		/// Return true if this object is not disabled, false otherwise
		/// </summary>
		public bool IsActive
		{
			get
			{
				// Only the Disabled bit counts here, so a removed process that is not disabled
				// still reports active.
				return !(this.Flags.HasFlag(LFBusinessProcessFlags.IsDisabled));
			}
			set
			{
				// Inverse of IsDisabled: setting true clears the Disabled bit and leaves every
				// other flag as it was.
				this.SetAsDisabled(!value);
			}
		}
		/// <summary>
		/// Check whether the flag "Diabled" is on
		/// </summary>
		public bool IsDisabled
		{
			get
			{
				return (this.Flags.HasFlag(LFBusinessProcessFlags.IsDisabled));
			}
			set
			{
				this.SetAsDisabled(value);
			}
		}
		/// <summary>
		/// Check whether the flag "Removed" is on
		/// </summary>
		public bool IsRemoved
		{
			get
			{
				return (this.Flags.HasFlag(LFBusinessProcessFlags.IsRemoved));
			}
			set
			{
				this.SetAsRemoved(value);
			}
		}
		/// <summary>
		/// Return the name combined with version, only name if version number is 0.
		/// </summary>
		public override string ToString()
		{
			return WorkflowDisplayName;
		}
		/// <summary>
		/// Set "Disabled" flag
		/// </summary>
		public void SetAsDisabled(bool isDisabled)
		{
			// Reads Flags and writes the whole value back, keeping the other bits. With Disabled
			// and Removed both set, passing false leaves only Removed.
			if (isDisabled)
				this.Flags |= LFBusinessProcessFlags.IsDisabled;
			else
				this.Flags &= ~LFBusinessProcessFlags.IsDisabled;
		}
		/// <summary>
		/// Set "Remove" flag
		/// </summary>
		public void SetAsRemoved(bool isRemoved)
		{
			if (isRemoved)
				this.Flags |= LFBusinessProcessFlags.IsRemoved;
			else
				this.Flags &= ~LFBusinessProcessFlags.IsRemoved;
		}
		#endregion

		/// <summary>
		/// Create a new ClientStartingRuleDocument object to represent the current Obnevio Business Process
		/// </summary>
		/// <returns>A new ClientStartingRuleDocument object, with its properties copied from the current object.</returns>
		public virtual Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument ToStartingRuleDocument()
		{
			// Builds a new document on each call. Repository name, GUID and server come from this
			// object's repository, not from the process itself.
			Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument clientStartingRuleDocument = new Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument();

			clientStartingRuleDocument.BusinessProcessId = this.Id;
			clientStartingRuleDocument.BusinessProcessName = this.Name;
			clientStartingRuleDocument.ObnevioRepository = this.Repository.DatabaseName;
			clientStartingRuleDocument.ObnevioRepositoryId = this.Repository.GUID;
			clientStartingRuleDocument.ObnevioServer = this.Repository.ServerName;
			// The strings are taken as they are at this moment, so later changes to this process
			// do not reach the returned document.
			clientStartingRuleDocument.SecurityPolicyDocument = this.SecurityPolicy;
			clientStartingRuleDocument.DefinitionDocument = this.Definition;
			clientStartingRuleDocument.StartingInstructionsDocument = this.StartInstructions;

			return clientStartingRuleDocument;
		}
	}
}
