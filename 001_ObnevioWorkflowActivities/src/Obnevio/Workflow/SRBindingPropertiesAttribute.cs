/*
 * Holds resource keys for the texts of a binding-property picker and turns each key into display
 * text when it is read. Each text has its own flag that picks CommonWorkflowSR when true and SR
 * otherwise. The raw keys are kept by the base attribute. The constructors all chain into the base
 * constructor, and only the eight-argument one sets the flags. Lookups run on every read and
 * nothing is cached, so changing a flag or TextFormat after construction changes what the next
 * read returns.
 */
using System;
using System.Drawing.Design;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow
{
	internal sealed class SRBindingPropertiesAttribute : BindingPropertiesAttribute
	{
		/// <summary>
		/// Passes a null noBindingsText, so NoBindingsText returns null without any lookup. No flag
		/// is set, so every text is looked up through SR.
		/// </summary>
		public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle)
			: this(propertyName, propertyNotSelectedText, browseDialogTitle, null)
		{
		}

		public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, string noBindingsText)
			: base(propertyName, propertyNotSelectedText, browseDialogTitle, noBindingsText)
		{
		}

		public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, bool allAreCommon)
			: this(propertyName, propertyNotSelectedText, browseDialogTitle, null, allAreCommon)
		{
		}

		/// <summary>
		/// A single flag picks the table for all four texts. With true, every key is looked up
		/// through CommonWorkflowSR.
		/// </summary>
		public SRBindingPropertiesAttribute(string propertyName, string propertyNotSelectedText, string browseDialogTitle, string noBindingsText, bool allAreCommon)
			: this(propertyName, allAreCommon, propertyNotSelectedText, allAreCommon, browseDialogTitle, allAreCommon, noBindingsText, allAreCommon)
		{
		}

		public SRBindingPropertiesAttribute(string propertyName, bool propertyIsCommon, string propertyNotSelectedText, bool textIsCommon,
			string browseDialogTitle, bool titleIsCommon)
			: this(propertyName, propertyIsCommon, propertyNotSelectedText, textIsCommon,
			browseDialogTitle, titleIsCommon, null, false)
		{
		}

		/// <summary>
		/// This is the only constructor that sets flags.
		/// BindingTargetPropertyNameOverrideIsCommonString stays false unless it is assigned
		/// afterwards.
		/// </summary>
		public SRBindingPropertiesAttribute(string propertyName, bool propertyIsCommon, string propertyNotSelectedText, bool textIsCommon,
			string browseDialogTitle, bool titleIsCommon, string noBindingsText, bool noBindingsTextIsCommon)
			: base(propertyName, propertyNotSelectedText, browseDialogTitle, noBindingsText)
		{
			this.PropertyNameIsCommonString = propertyIsCommon;
			this.PropertyNotSelectedTextIsCommonString = textIsCommon;
			this.BrowseDialogTitleIsCommonString = titleIsCommon;
			this.NoBindingsTextIsCommonString = noBindingsTextIsCommon;
		}

		public bool BrowseDialogTitleIsCommonString
		{
			get;
			set;
		}

		public bool PropertyNameIsCommonString
		{
			get;
			set;
		}

		public bool PropertyNotSelectedTextIsCommonString
		{
			get;
			set;
		}

		public bool NoBindingsTextIsCommonString
		{
			get;
			set;
		}

		public bool BindingTargetPropertyNameOverrideIsCommonString
		{
			get;
			set;
		}

		/// <summary>
		/// A composite format string in which {0} is replaced by the resolved not-selected text.
		/// Null or empty means no formatting is done.
		/// </summary>
		public string TextFormat
		{
			get;
			set;
		}

		public override string PropertyName
		{
			get
			{
				string name = this.RawPropertyName;
				if(this.PropertyNameIsCommonString)
				{
					name = CommonWorkflowSR.GetString(name);
					// Only the common path adds a colon. A lookup returning "Name" becomes
					// "Name:", "Name:" is kept as it is, and a null result passes through
					// unchanged.
					if (name != null && !name.EndsWith(":"))
					{
						name = string.Format("{0}:", name);
					}
				}
				else
				{
					name = SR.GetString(name);
				}

				return name;
			}
		}

		public override string PropertyNotSelectedText
		{
			get
			{
				string text = this.RawPropertyNotSelectedText;
				if(this.PropertyNotSelectedTextIsCommonString)
				{
					text = CommonWorkflowSR.GetString(text);
				}
				else
				{
					text = SR.GetString(text);
				}

				// Formatting comes after the lookup. For example, a format of "({0})" and a
				// resolved text of "none" give "(none)".
				if (!string.IsNullOrEmpty(this.TextFormat))
				{
					text = string.Format(this.TextFormat, text);
				}

				return text;
			}
		}

		public override string BrowseDialogTitle
		{
			get
			{
				string title = this.RawBrowseDialogTitle;
				if(this.BrowseDialogTitleIsCommonString)
				{
					title = CommonWorkflowSR.GetString(title);
				}
				else
				{
					title = SR.GetString(title);
				}

				return title;
			}
		}

		public override string NoBindingsText
		{
			get
			{
				string text = this.RawNoBindingsText;
				// A null or empty key is returned as it is, without a lookup, so the null passed
				// by the shorter constructors reaches callers as null.
				if (!string.IsNullOrEmpty(text))
				{
					if (this.NoBindingsTextIsCommonString)
					{
						text = CommonWorkflowSR.GetString(text);
					}
					else
					{
						text = SR.GetString(text);
					}
				}

				return text;
			}
		}

		public override string BindingTargetPropertyNameOverride
		{
			get
			{
				string name = this.RawBindingTargetPropertyNameOverride;
				if (!string.IsNullOrEmpty(name))
				{
					if (this.BindingTargetPropertyNameOverrideIsCommonString)
					{
						name = CommonWorkflowSR.GetString(name);
					}
					else
					{
						name = SR.GetString(name);
					}
				}

				return name;
			}
			// Stores the key unresolved. The getter looks it up again on every read.
			set
			{
				this.RawBindingTargetPropertyNameOverride = value;
			}
		}
	}
}
