/*
 * Creates one ResourceManager for the "TokenNames" resources of this assembly on first access and
 * looks up token display names through it. TokenDisplayNameAttribute uses the current-culture
 * lookup, and the TN token attributes use the overload that takes a culture. Unlike
 * SummaryResources, GetString has no empty-name check, so a null name goes straight to the
 * ResourceManager.
 */
namespace Obnevio.Workflow
{
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;

internal sealed class TokenNameSR 
{
		#region static fields
		
		private static TokenNameSR instance;
	
		#endregion
	
		#region fields
		
		private ResourceManager resources;
        /// <summary>
        /// Field initializers run before the constructor body, so the base name
        /// "Obnevio.Workflow.TokenNames" is set by the time the ResourceManager is built.
        /// </summary>
        private string resourceClass = typeof(TokenNameSR).Namespace + ".TokenNames";
	
		#endregion
	
		#region constructors

		private TokenNameSR()
		{
			this.resources = new ResourceManager(resourceClass, this.GetType().Assembly);
		}
	
		#endregion

		#region properties
		private static TokenNameSR Instance
		{
			get
			{
				if (instance == null)
				{
					// Created on the first access and reused after that.
					instance = new TokenNameSR();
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
	
		public static string GetString(string name)
		{
			if (Instance == null)
			{
				return null;
			}
			else
			{
				return Instance.resources.GetString(name);
			}
		}

        public static string GetString(string name, System.Globalization.CultureInfo cultureInfo)
        {
            if (Instance == null)
            {
                return null;
            }
            else
            {
                // Looks up the name for the given culture; ResourceManager falls back through
                // parent cultures to the neutral resources.
                return Instance.resources.GetString(name, cultureInfo);
            }
        }
		
		#endregion
	}
}
