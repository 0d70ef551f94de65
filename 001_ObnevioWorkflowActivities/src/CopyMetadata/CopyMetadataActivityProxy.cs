/*
 * Designer-side proxy for the copy-metadata workflow activity. It exposes the source entry, the
 * target entry and a flags value of copy options as editable properties, and keeps the flags
 * inside a CopyMetadataOptions object. When published, it writes that object into the runtime
 * activity's "Options" property, and it serializes the object after the base properties and reads
 * it back in the same order. Validation requires at least one of template, field data or tags. It
 * also rejects a source/target pair whose bindings are equal or both absent.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
	[ProxyFor(typeof(CopyMetadataTaskActivity))]
	[SRDisplayName("CopyMetadataActivity_Name")]
	[SRDescription("CopyMetadataActivity_Desc")]
	[CommonWorkflowCategory("CategoryMetadata")]
    [SRBitmap("metadataCopy")]
	[DefaultProperty("CopyOptions")]
    [Obnevio.ComponentModel.HelpTopic("Copy Metadata")]
	[SRFormatSummary("CopyMetadata_Summary", "ProfileId", "CopyOptions", "TargetEntry", "EntryInformation", "ReplaceMultivaluedFields")]
	public class CopyMetadataActivityProxy : Activities.Proxies.DoubleEntryActivityProxy
	{
		/// <summary>
		/// Name used both for property-change notifications and for the string dispatch in
		/// GetProperty, SetProperty, GetPropertyNames and ValidateProperty.
		/// </summary>
		protected const string CopyOptionsPropertyName = "CopyOptions";

		/// <summary>
		/// Only GetProperty answers to this name; it is also one of the arguments SRFormatSummary
		/// passes to the summary format.
		/// </summary>
		protected const string ReplaceMultivaluedFieldsPropertyName = "ReplaceMultivaluedFields";

		[SRDisplayName("CopyMetadataActivity_TargetEntry_Name")]
		[Sortable(85)]
		[BindingTarget(true)]
		[EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
		[Activities.Proxies.EntryInformationSummary()]
		public override EntryInformation82 TargetEntry
		{
			get { return base.TargetEntry; }
			set { base.TargetEntry = value; }
		}

		[SRDisplayName("CopyMetadataActivity_SourceEntry_Name")]
		[Sortable(80)]
		[BindingTarget(true)]
		[EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
		[Activities.Proxies.EntryInformationSummary()]
		public override EntryInformation82 EntryInformation
		{
			get { return base.EntryInformation; }
			set { base.EntryInformation = value; }
		}

		[SRDisplayName("CopyMetadataActivity_CopyOptions_Name")]
		[EditControl(typeof(CopyMetadataEditControl), false)]
		[Sortable(11)]
		[CopyOptionsSummary]
		public CopyMetadataCopyOptions CopyOptions
		{
			get { return options.CopyOptions; }
			// Raises the change notification only when the flags actually differ, passing the old
			// value along with the new one.
			set
			{
				if (options.CopyOptions != value)
				{
					CopyMetadataCopyOptions oldValue = options.CopyOptions;
					options.CopyOptions = value;
					OnPropertyChanged(CopyOptionsPropertyName, oldValue, value);
				}
			}
		}

		/// <summary>
		/// Derived and read-only: null when field data is not being copied, otherwise true for
		/// replace and false for append, which SRBooleanSummary turns into the replace or append
		/// text. Example: FieldData alone gives false; FieldData plus ReplaceMultivalueFieldData
		/// gives true; Tags alone gives null.
		/// </summary>
		[Browsable(false)]
		[SRBooleanSummary("CopyMetadata_Summary_MVReplace", "CopyMetadata_Summary_MVAppend")]
		public Nullable<bool> ReplaceMultivaluedFields
		{
			get
			{
				if (CopyOptions.HasFlag(CopyMetadataCopyOptions.FieldData))
				{
					return CopyOptions.HasFlag(CopyMetadataCopyOptions.ReplaceMultivalueFieldData);
				}
				return null;
			}
		}

		public override object GetProperty(string propertyName)
		{
			if (propertyName == CopyOptionsPropertyName)
			{
				return CopyOptions;
			}
			if (propertyName == nameof(TargetEntry))
			{
				return TargetEntry;
			}
			if (propertyName == ReplaceMultivaluedFieldsPropertyName)
			{
				return ReplaceMultivaluedFields;
			}
			return base.GetProperty(propertyName);
		}

		/// <summary>
		/// Values are cast directly, so a caller must pass a CopyMetadataCopyOptions or an
		/// EntryInformation82 for these names; any other name falls through to the base.
		/// </summary>
		public override bool SetProperty(string propertyName, object value)
		{
			if (propertyName == CopyOptionsPropertyName)
			{
				CopyOptions = (CopyMetadataCopyOptions)value;
				return true;
			}
			if (propertyName == nameof(TargetEntry))
			{
				TargetEntry = (EntryInformation82)value;
				return true;
			}
			return base.SetProperty(propertyName, value);
		}

		public override ReadOnlyCollection<string> GetPropertyNames()
		{
			List<string> names = new List<string>(base.GetPropertyNames());
			names.Add(CopyOptionsPropertyName);
			names.Add(nameof(TargetEntry));
			return names.AsReadOnly();
		}

		/// <summary>
		/// Holds the copy flags for the lifetime of the proxy; CopyOptions reads and writes through
		/// it, and Publish hands this instance to the runtime activity.
		/// </summary>
		CopyMetadataOptions options = new CopyMetadataOptions();

		public override void Publish(IWorkflowProxyPublisher publisher)
		{
			base.Publish(publisher);
			publisher.AssignToProperty(this, "Options", options);
		}
		
		/// <summary>
		/// Base properties are read first, so the options element must follow them in the stream,
		/// matching the order WriteProperties uses; CopyMetadataOptions.ReadXml only consumes input
		/// when the reader sits on its "Options" element.
		/// </summary>
		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
			options.ReadXml(reader, null, null);
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			options.WriteXml(writer, null);
		}

		protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
		{
			base.ValidateProperty(propertyName, collection);
			if (propertyName == CopyOptionsPropertyName)
			{
				if (!CopyOptions.HasFlag(CopyMetadataCopyOptions.Template) && 
					!CopyOptions.HasFlag(CopyMetadataCopyOptions.FieldData) &&
					!CopyOptions.HasFlag(CopyMetadataCopyOptions.Tags))
				{
					collection.AddError(ActivityWarnings.Validation_CopyMetadata_Type);
				}
			}
			else if (propertyName == nameof(TargetEntry))
			{
				// Bindings are compared rather than values: two unbound entries, or a target bound
				// to the same thing as the source, are both reported as identical entries.
				var sourceEntryBinding = GetBinding(nameof(EntryInformation));
				var targetEntryBinding = GetBinding(nameof(TargetEntry));
				if ((sourceEntryBinding == null) && (targetEntryBinding == null))
				{
					collection.AddError(ActivityWarnings.Validation_CopyEntriesIdentical);
				}
				else if ((targetEntryBinding != null) && targetEntryBinding.Equals(sourceEntryBinding))
				{
					collection.AddError(ActivityWarnings.Validation_CopyEntriesIdentical);
				}
			}
			else if (propertyName == nameof(EntryInformation))
			{
				// The target check depends on the source binding, so a change to the source
				// re-runs the target's validation.
				RefreshPropertyValidationErrors(nameof(TargetEntry));
			}
		}
	}
}
