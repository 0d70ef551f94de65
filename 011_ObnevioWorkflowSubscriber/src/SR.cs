using System;
using System.ComponentModel;

namespace Obnevio.Workflow.Subscriber {
	//=================================================================
	// class SRDisplayNameAttribute (specialized DisplayNameAttribute)
	//
	// Localize DisplayNames in your Designer property sheet.
	//
	// Localization is done by modifying Class Member, Attribute, and 
	// Parameter strings. First do a search/replace on the SubStrings
	// you don't want to convert to a merge symbol.  Convert all strings
	// to merge symbols. DO NOT remove any SubStrings from strings.
	// Search for strings using SRDescriptionAttribute or
	// SRDisplayAttribute and convert the literal to a Merge-Symbol.
	// Add *quoted* string literals back to SubStrings. Examples:
	//    "Property" -->  SR.GetString(SR.Property_PropertiesTitle)
	//  ""Property'" --> "'" + SR.GetString(SR.Property_PropertiesTitle) + "'"
	//=================================================================
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class SRDisplayNameAttribute : DisplayNameAttribute {
		/// <summary>
		/// The ID is looked up on the first read only; after that the localized text is cached in
		/// DisplayNameValue.
		/// </summary>
		private bool replaced;

		public SRDisplayNameAttribute(string stringId) : base(stringId) {
		}

		public override string DisplayName {
			get {
				// Not locked, so two threads reading at once may both run the lookup; both store
				// the same value.
				if (!replaced) {
					DisplayNameValue = SR.GetString(base.DisplayName);
					replaced = true;
				}
				return base.DisplayName;
			}
		}
	}

	//=================================================================
	// class SRDescriptionAttribute (Specialized DescriptionAttribute)
	//
	// Localize Descriptions in your Designer property sheet.
	//
	// Localization is done by modifying Class Member, Attribute, and 
	// Parameter strings. First do a search/replace on the SubStrings
	// you don't want to convert to a merge symbol.  Convert all strings
	// to merge symbols. DO NOT remove any SubStrings from strings.
	// Search for strings using SRDescriptionAttribute or
	// SRDisplayAttribute and convert the literal to a Merge-Symbol.
	// Add *quoted* string literals back to SubStrings. Examples:
	//    "Property" -->  SR.GetString(SR.Property_PropertiesTitle)
	//  ""Property'" --> "'" + SR.GetString(SR.Property_PropertiesTitle) + "'"
	//=================================================================
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class SRDescriptionAttribute : DescriptionAttribute {
		/// <summary>
		/// Same one-time lookup as SRDisplayNameAttribute, cached in DescriptionValue.
		/// </summary>
		private bool replaced;

		public SRDescriptionAttribute(string stringId) : base(stringId) {
		}

		public override string Description {
			get {
				if (!replaced) {
					DescriptionValue = SR.GetString(base.Description);
					replaced = true;
				}
				return base.Description;
			}
		}
	}

	//=================================================================
	// class SRCategoryAttribute (Specialized CategoryAttribute)
	//
	// Localize Categories in your Designer property sheet.
	//
	// 1. Add "using XXX.Resources"  where your resources are
	// 2. Enter category strings in resource file manually and calc the
	//    the value for them. For an example of the resulting merge
	//    symbol, see Appearance_CategoryName below.
	// 3. Replace your [category()] attributes. Example:
	//    Before: [Category("Appearance")]
	//    After : [SRCategoryAttribute(SR.Appearance_CategoryName)]
	//=================================================================
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class SRCategoryAttribute : CategoryAttribute {
		public SRCategoryAttribute(string stringId) : base(stringId) {
		}

		/// <summary>
		/// CategoryAttribute calls this to localize the ID that was passed to the constructor.
		/// </summary>
		protected override string GetLocalizedString(string value) {
			return SR.GetString(value);
		}
	}
}
