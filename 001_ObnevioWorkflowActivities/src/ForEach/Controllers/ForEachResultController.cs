/*
 * Steps a for-each loop through the rows of a data table stored in a file. ShouldExecute reopens
 * the table on each iteration, reads the row at the current index and keeps it only if it is a
 * data row. GetCurrentItem then copies that row's columns into the workflow tokens bound to this
 * activity's CurrentItem and returns the row, so it expects a preceding ShouldExecute that
 * returned true.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach.Controllers
{
	/// <devdoc>
	///     The ForEachResultController controls workflow enumeration over a data table.  There are no properties,
	///     just standard controller code.
	/// </devdoc>
	public class ForEachResultController : IForEachRuntimeController
	{
		[NonSerialized]
		private WorkflowDataRow currentRow = null;

		//Implementing IForEachRuntimeController
		public DependencyProperty RuntimeProperty
		{
			get { return null; }
		}

		public bool ShouldExecute(object collection, ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions)
		{
			// A missing table file records a FailedToGetResults exception, while a collection that
			// is not data-flagged file data returns false without one.
			if (collection is WorkflowFileData fileData && fileData.HasFlag(WorkflowFileFlags.Data))
			{
				WFFileInfo table = new WFFileInfo(fileData.WorkflowPath);
				if (table.Exists)
				{
					using (var tablePath = table.GetWindowsFileReference())
					{
						using (WorkflowDataTableReader reader = new WorkflowDataTableReader(tablePath.WindowsPath))
						{
							// A null row past the end, or any row whose type is not Data, ends the
							// loop and clears the cached row.
							currentRow = reader.GetNthRow(currentIteration);
							if (currentRow != null && currentRow.RowType == WorkflowDataRowType.Data)
								return true;

							currentRow = null;
						}
					}
				}
				else
					exceptions.Add(new Exception(WorkflowErrors.FailedToGetResults));
			}
			return false;
		}

		public object GetCurrentItem(object collection, ActivityExecutionContext context, int currentIteration)
		{
			this.SetManagedTokens(context);
			return this.currentRow;
		}

		/// <summary>
		/// Builds a case-insensitive map from binding values back to token names, then sets one
		/// token for each column that has a binding. Example: for activity Loop1, a map entry
		/// Loop1_Total -&gt; Loop1.CurrentItem[Total] and a row column Total = 42 set token
		/// Loop1_Total to 42; columns without a binding are skipped.
		/// </summary>
		private void SetManagedTokens(ActivityExecutionContext context)
		{
			var fieldMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			var map = ActivityUtils.GetRootActivity(context.Activity).GetValue(TokenBindingMap.TokenBindingMapProperty) as TokenBindingMap;
			string activityPrefix = context.Activity.Name + "_";
			string mapPrefix = context.Activity.Name + ".CurrentItem";
			if (map != null)
			{
				foreach (var kvp in map)
				{
					if (kvp.Key.StartsWith(activityPrefix, StringComparison.OrdinalIgnoreCase) &&
						kvp.Value.StartsWith(mapPrefix, StringComparison.OrdinalIgnoreCase))
					{
						// If two tokens bind the same value, the later one in map order wins.
						fieldMap[kvp.Value] = kvp.Key;
					}
				}
			}

			var tokenService = ActivityUtils.GetTokenService(context);
			foreach (var kvp in currentRow)
			{
				string mapKey = string.Format("{0}.CurrentItem[{1}]", context.Activity.Name, kvp.Key);
				if (fieldMap.TryGetValue(mapKey, out var originalKey))
				{
					tokenService.SetTokenValue(originalKey, kvp.Value);
				}
			}
		}

		public bool IsDynamicToken(Activity activity, string propertyName)
			=> string.Equals(propertyName, "CurrentItem");
	}
}
