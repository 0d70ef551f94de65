/*
 * Resolves a list of values once per activity and then indexes into it on each loop iteration.
 * GetResolvedItems reads the ResolvedOptions attached property, falls back to wrapping a
 * ResolvedItems list, or else builds the values with CreateResolvedItems and stores them in
 * ResolvedOptions so later iterations reuse them. ShouldExecute checks the iteration index against
 * that list, and GetCurrentItem returns the item and publishes it as the ForEachValue_CurrentValue
 * token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach.Controllers
{
	/// <devdoc>
	///     The ForEachValueController controls workflow enumeration over a ForEachValueBase based object.  Those
	///     objects can either contain a resolved list of values or none (its up to the controller to resolve them).
	///     Because of this, this controller resolves those values (using the token service) at workflow runtime
	///     based on a attached property, which is intended for temporary state during the workflow.
	/// </devdoc>
	public class ForEachValueController : IForEachRuntimeController
	{
        public const string ResolvedItemsPropertyName = "ResolvedItems";
        /// <summary>
        /// Attached list of values, read only when ResolvedOptions is not set, and reported as this
        /// controller's RuntimeProperty.
        /// </summary>
        public static DependencyProperty ResolvedItemsProperty = DependencyProperty.RegisterAttached(ResolvedItemsPropertyName, typeof(List<object>), typeof(ForEachValueController));

        public const string ResolvedOptionsPropertyName = "ResolvedOptions";
        /// <summary>
        /// Attached cache of the resolved values; once it is set, later calls skip token resolution
        /// entirely.
        /// </summary>
        public static DependencyProperty ResolvedOptionsProperty = DependencyProperty.RegisterAttached(ResolvedOptionsPropertyName, typeof(ForEachValueRuntimeOptions), typeof(ForEachValueController));

		public DependencyProperty RuntimeProperty
		{
			get { return ResolvedItemsProperty; }
		}

		/// <summary>
		/// Reads and writes the ResolvedItems list directly, bypassing the ResolvedOptions cache
		/// that GetResolvedItems checks first.
		/// </summary>
		[Obsolete("Do not call any longer.")]
		public List<object> this[ActivityExecutionContext context]
		{
			get { return (List<object>)context.Activity.GetValue(this.RuntimeProperty); }
			set { context.Activity.SetValue(this.RuntimeProperty, value); }
		}

		public bool ShouldExecute(object collection, ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions)
		{
			List<object> resolvedItems = this.GetResolvedItems(collection, context);
            return currentIteration < resolvedItems.Count && currentIteration >= 0;
		}

		public object GetCurrentItem(object collection, ActivityExecutionContext context, int currentIteration)
		{
			List<object> resolvedItems = this.GetResolvedItems(collection, context);
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
			if (currentIteration >= 0 && currentIteration < resolvedItems.Count)
			{
				// The token is not set when no token service is available, but the item is still
				// returned.
				tokenService?.SetTokenValue(Resources.ResourceManager, context.Activity, "ForEachValue_CurrentValue", resolvedItems[currentIteration]);
				return resolvedItems[currentIteration];
			}
			return null;
		}

		public bool IsDynamicToken(Activity activity, string propertyName) 
            => string.Equals(propertyName, "CurrentValue");

		private List<object> GetResolvedItems(object collection, ActivityExecutionContext context)
        {
			ForEachValueRuntimeOptions options = null;

			object optionsObject = context.Activity.GetValue(ResolvedOptionsProperty);
			if (optionsObject is ForEachValueRuntimeOptions foreachOptions)
			{
				options = foreachOptions;
			}
			else 
			{
				object resolvedItems = context.Activity.GetValue(ResolvedItemsProperty);

				// fallback on the "legacy" method of resolved values from 8.0
				if (resolvedItems is List<object> resolvedItemsList)
				{
					// This wrapper is not stored, so it is rebuilt from the list on every call.
					options = new ForEachValueRuntimeOptions();
					options.Values.AddRange(resolvedItemsList);
				}
			}

			if (options == null)
			{
				options = this.CreateResolvedItems(collection, context);
				context.Activity.SetValue(ResolvedOptionsProperty, options);
			}

			return options.Values;
		}

		private ForEachValueRuntimeOptions CreateResolvedItems(object collection, ActivityExecutionContext context)
		{
			// Proxy options are unwrapped so that their unresolved values are enumerated instead.
			if (collection is ForEachValueProxyOptions)
			{
				collection = ((ForEachValueProxyOptions)collection).UnresolvedValues;
			}

			List<object> resolvedItems = new List<object>();
			// Anything not enumerable gives an empty list, so the loop runs zero times; a plain
			// string is enumerable and yields one item per character.
			if (collection is IEnumerable enumerable)
			{
				ITokenService tokenService = ActivityUtils.GetTokenService(context);
				ResolveTokenOptions options = new ResolveTokenOptions();
				options.ReplaceWithBlanks = false;
				options.ContextActivity = context.Activity;
				options.CustomTokens = null;
				options.ResolveMethod = ResolveTokenMethod.NoStatus;
				foreach (object item in enumerable)
				{
					// Each item is tested as text, but only items containing tokens are resolved;
					// other items are kept as their original object, not as the string.
					string strItem = Convert.ToString(item);
					List<TokenParserMatch> matches = TokenParser.RetrieveTokens(strItem);
					if (tokenService != null && matches.Count > 0)
					{
						options.Text = strItem;
						var resolveTokenResults = tokenService.ResolveTokens(options);
						// A single tokenized item contributes whatever number of values the
						// resolve result adds, so the list length can differ from the input count.
						resolveTokenResults.AddResultValuesToList(resolvedItems, false);
					}
					else
					{
						resolvedItems.Add(item);
					}
				}
			}
			var result = new ForEachValueRuntimeOptions();
			result.Values.AddRange(resolvedItems);
			return result;
		}
	}
}
