/*
 * Edit panel for a list of date/time tokens, where each token is a record. A record's title is the
 * token name, its three columns (date, time, adjustments) come from the token's summary, and its
 * tag is the token object itself. Loading rebuilds the records from Value, and saving collects the
 * tags back in record order. Adding, copying or editing a record opens CreateDateTimeDialog and
 * stores the result only when it differs from what was there.
 */
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EditPanel = Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.CreateDateTime.UI
{
	public partial class CreateDateTimeEditControl : EditPanel.EditRecordControl
	{
		public CreateDateTimeEditControl()
		{
			InitializeComponent();

			RecordList.AllowReordering = true;
			RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
			RecordList.DefaultTitle = Resources.DateArithmetic_TokenTitle;
			// One empty default per column, matching the three subjects set below.
			RecordList.DefaultValues = new object[] { string.Empty, string.Empty, string.Empty };

			var strDate = string.Format("{0}:", CommonWorkflowStrings.Date);
			var strTime = string.Format("{0}:", CommonWorkflowStrings.Time);
			var strAdjustments = string.Format("{0}:", CommonWorkflowStrings.Adjustments);
			RecordList.Subjects = new string[3] { strDate, strTime, strAdjustments };
		}

		protected override Type ExpectedValueTypeInternal
		{
			get { return typeof(List<CreateDateTimeTokenProxy>); }
		}

		/// <summary>
		/// PreventLoad blocks re-entry while records are being rebuilt and lets callers suppress
		/// reloads; RefreshValue clears it temporarily to force one.
		/// </summary>
		protected override void LoadInternal()
		{
			if (!PreventLoad)
			{
				PreventLoad = true;

				List<CreateDateTimeTokenProxy> invokeSchemas = (Value as List<CreateDateTimeTokenProxy>);

				// Records are cleared even when Value is not a token list, so a null or mismatched
				// value leaves the list empty.
				RecordList.ClearRecords(false);
				if (invokeSchemas != null)
				{
					List<Pair<string, object[]>> tokenNames = new List<Pair<string, object[]>>();
					foreach (CreateDateTimeTokenProxy schema in invokeSchemas)
					{
						string tokenName = schema.TokenName;

						if (string.IsNullOrEmpty(tokenName))
						{
							// A blank name is shown under a generated unique title; the token
							// object itself keeps its empty name.
							tokenName = GetUniqueTitle(Resources.DateArithmetic_TokenTitle);
						}

						var summaries = schema.GetSummary(true);
						object[] values = summaries;
						tokenNames.Add(new Pair<string, object[]>(tokenName, values));
					}
					// Titles with column values and the token tags are passed as parallel arrays
					// in the same order as the source list.
					var addedRecords = RecordList.AddRecordRange(tokenNames.ToArray(), invokeSchemas.ToArray());
				}

				PreventLoad = false;
			}
		}

		protected override void SaveInternal()
		{
			// Order follows the records as displayed, so reordering in the list changes the order
			// of the saved tokens.
			List<CreateDateTimeTokenProxy> schemas = new List<CreateDateTimeTokenProxy>();

			foreach (RecordList.Record record in RecordList.Records)
			{
				schemas.Add((CreateDateTimeTokenProxy)record.Tag);
			}

			Value = schemas;
		}

		public override void RefreshValue()
		{
			bool oldPreventLoad = PreventLoad;

			PreventLoad = false; // Allow refresh
			LoadInternal();

			PreventLoad = oldPreventLoad; // Revert to old value
		}

		protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
		{
			try
			{
				// Snapshot of all current tokens, handed to the dialog together with the token
				// being edited.
				List<CreateDateTimeTokenProxy> existingSchemas = new List<CreateDateTimeTokenProxy>();
				foreach (RecordList.Record record in RecordList.Records)
				{
					existingSchemas.Add((CreateDateTimeTokenProxy)record.Tag);
				}

				CreateDateTimeTokenProxy newSchema;

				// A new record starts from a default token. Date and time come from tokens, next
				// Monday and the first day of next month are relative to that date, and the
				// component parts are split from the same tokens, all under a fresh id.
				if (e.Action == RecordList.EditRecordSourceAction.NewRecord)
				{
					StringDate date = new StringDate(TokenParser.CreateToken(Resources.DateToken));
					StringTime time = new StringTime(TokenParser.CreateToken(Resources.TimeToken));
					NextDayOfWeekDate nextMonday = new NextDayOfWeekDate(DayOfWeek.Monday, date.Date);
					NextMonthDate firstDayOfNextMonth = new NextMonthDate(1, date.Date);
					ComponentDate componentDate = new ComponentDate(TokenParser.CreateToken(Resources.DateToken, true, "%M"), TokenParser.CreateToken(Resources.DateToken, true, "%d"), TokenParser.CreateToken(Resources.DateToken, true, "yyy"));
					ComponentTime componentTime = new ComponentTime(TokenParser.CreateToken(Resources.TimeToken, true, "%H"), TokenParser.CreateToken(Resources.TimeToken, true, "%m"), TokenParser.CreateToken(Resources.TimeToken, true, "%s"), Obnevio.ComponentModel.HourStyle.TwentyFour, TokenParser.CreateToken(Resources.TimeToken, true, "tt"));

					newSchema = new CreateDateTimeTokenProxy(e.Title, Obnevio.ComponentModel.DateSpecificationStyle.StringDate, Obnevio.ComponentModel.TimeSpecificationStyle.StringTime, date, nextMonday, firstDayOfNextMonth, componentDate, time, componentTime, null, Guid.NewGuid());
				}
				else if (e.Action == RecordList.EditRecordSourceAction.CopyRecord)
				{
					var existingSchema = (CreateDateTimeTokenProxy)e.RecordTag;

					// A copy gets a new id and the title chosen for the new record, so it does not
					// share identity with its source.
					newSchema = existingSchema.Clone();
					newSchema.TokenId = Guid.NewGuid();
					newSchema.TokenName = e.Title;
				}
				else
				{
					newSchema = (CreateDateTimeTokenProxy)e.RecordTag;
				}

				using (CreateDateTimeDialog dialog = new CreateDateTimeDialog((Obnevio.Workflow.ComponentModel.IActivityProxyEx)Context.Instance, newSchema, existingSchemas.AsReadOnly()))
				{
					dialog.Text = e.Action != RecordList.EditRecordSourceAction.EditExistingRecord ? Resources.DateArithmetic_CreatingItem : CommonWorkflowStrings.Edit + " " + newSchema.TokenName;
					dialog.ReadOnly = ReadOnly;
					DialogResult dr = dialog.ShowDialogRtl(this);
					if (dr == DialogResult.OK)
					{
						CreateDateTimeTokenProxy resultSchema = dialog.DateTimeToken;
						// An edit that yields an equal token is cancelled so no change is
						// recorded; closing the dialog without OK also cancels.
						if (e.Action == RecordList.EditRecordSourceAction.EditExistingRecord && resultSchema.Equals(newSchema))
						{
							e.Cancel = true;
						}
						else
						{
							e.NewValues = resultSchema.GetSummary(true);
							e.NewTitle = resultSchema.TokenName;
							e.NewRecordTag = resultSchema;
							e.Cancel = false;
						}
					}
					else
					{
						e.Cancel = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are shown to the user rather than propagated.
				Project.BaseProject.ShowErrorMessage(ex, false);
			}
		}

		/// <summary>
		/// Two lists are equal only when they are the same list, or have the same length and hold
		/// the very same token objects in the same positions. Equal but distinct token objects
		/// therefore count as a change. Two nulls are equal; one null is not.
		/// </summary>
		protected override bool AreValuesEqual(object oldValue, object newValue)
		{
			List<CreateDateTimeTokenProxy> s1 = oldValue as List<CreateDateTimeTokenProxy>;
			List<CreateDateTimeTokenProxy> s2 = newValue as List<CreateDateTimeTokenProxy>;
			if (object.ReferenceEquals(s1, s2))
				return true;
			if ((s1 == null) || (s2 == null))
				return false;
			if (s1.Count != s2.Count)
				return false;
			for (int ii = 0; ii < s1.Count; ii++)
			{
				if (!object.ReferenceEquals(s1[ii], s2[ii]))
					return false;
			}
			return true;
		}
	}
}
