/*
 * Creates one ResourceManager for the "Summaries" resources of this assembly on first access and
 * looks up strings and objects through it. GetString returns an empty string for a null or empty
 * name, which the SR summary attributes depend on for unset keys, and can send the lookup to
 * CommonWorkflowSR instead.
 */
namespace Obnevio.Workflow
{
using System.Diagnostics.CodeAnalysis;
using System.Resources;

    using Obnevio.Workflow.ComponentModel;

internal sealed class SummaryResources 
{
		#region static fields
		
		private static SummaryResources instance;
	
		#endregion
	
		#region fields
		
		private ResourceManager resources;
	
		#endregion
	
		#region constructors

		private SummaryResources()
		{
			// The base name is built from the namespace, giving "Obnevio.Workflow.Summaries".
			string resourceClass = typeof(SummaryResources).Namespace + ".Summaries";
			this.resources = new ResourceManager(resourceClass, this.GetType().Assembly);
		}
	
		#endregion

		#region properties
		private static SummaryResources Instance
		{
			get
			{
				// The instance, and its ResourceManager, is created on the first access and reused
				// after that.
				if (instance == null)
				{
					instance = new SummaryResources();
				}
				return instance;
			}
		}
	
		/// <summary>
		/// Permits access to resources via the instance ResourceManager.
		/// </summary>
		public static ResourceManager Resources
		{
			get
			{
				return Instance.resources;
			}
		}
		#endregion
	
		#region methods

		public static object GetObject(string name)
		{
			if (Instance == null)
			{
				return null;
			}
			else
			{
				return Instance.resources.GetObject(name);
			}
		}	

		public static string GetString(string name, bool useCommonResources = false)
		{
			if ( string.IsNullOrEmpty(name) )
			{
				return string.Empty;
			}

			// Common lookups go to CommonWorkflowSR and skip this class's ResourceManager
			// entirely.
			if ( useCommonResources )
			{
				return CommonWorkflowSR.GetString(name);
			}

			if ( Instance == null )
			{
				return null;
			}
			else
			{
				return Instance.resources.GetString(name);
			}
		}

		#endregion
	}
}
