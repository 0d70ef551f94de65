using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Permissions;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Xml;

using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.UI.EditPanel;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.AssignTemplate.UI;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
  /// <summary>
  /// This activity assigns a template
  /// to an <see cref="IRepositoryEntry">entry</see> in a <see cref="IRepository">Obnevio repository</see>.
  /// </summary>
  /// <remarks>
  /// If a repository entry already has a template assigned to it, the specified template will be added to the entry
  /// instead of replacing the existing template.
  /// 
  /// </remarks>
  [ProxyFor(typeof(AssignTemplateTaskActivity))]
  [SRDisplayName("AssignTemplateActivity_Name")]
  [SRDescription("AssignTemplateActivity_Desc")]
  [CommonWorkflowCategory("CategoryMetadata")]
  [SRBitmap("Template")]
  [DesignerVisible(true)]
  [System.ComponentModel.DefaultProperty("FieldData")]
  [HelpTopic("Assign Field Values")]
  [System.ComponentModel.Designer(typeof(AssignTemplateValidator), typeof(LFValidatorBase))]
  [SRManagedToken("AssignTemplate_TemplateName", typeof(string), true, MetaTypes = TokenMetaTypes.TemplateName)]
  [SRManagedToken("AssignTemplate_TemplateName1", typeof(string), true, MetaTypes = TokenMetaTypes.TemplateName)]
  [SRManagedToken("AssignTemplate_TemplateId", typeof(int), true, MetaTypes = TokenMetaTypes.TemplateId)]
  [CombinedPropertiesSummary(nameof(ProfileId), nameof(EntryInformation), nameof(Template), nameof(FieldData))]
  public class AssignTemplateActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
  {
    /// <summary>
    /// The options XML element of this activity.
    /// </summary>
    public const string XmlElementOptions = "Options";

    /// <summary>
    /// The name of the template property.
    /// </summary>
    public const string XmlElementTemplate = "Template";

    /// <summary>
    /// The name of the template property.
    /// </summary>
    public const string TemplatePropertyName = "Template";

    /// <summary>
    /// The name of the FieldData property.
    /// </summary>
    public const string XmlElementFields = "Fields";

    /// <summary>
    /// The name of the FieldData property.
    /// </summary>
    public const string FieldDataPropertyName = "FieldData";

    /// <summary>
    /// The name of the OverrideDefaultForBlank property.
    /// </summary>
    public const string OverrideDefaultForBlankPropertyName = "OverrideDefaultForBlank";

    /// <summary>
    /// All three public properties keep their data here, so one read or write of this object covers
    /// Template, FieldData and OverrideDefaultForBlank together.
    /// </summary>
    private AssignTemplateProxyOptions options = new AssignTemplateProxyOptions();

    #region Properties

    /// <summary>
    /// Gets or sets the management of a template that will be created and processed by this activity.
    /// </summary>
    /// <value>
    /// The template definition which includes actions to add templates, remove templates, or
    /// a literal (or managed token) template name to use for this operation.
    /// </value>
    /// <remarks>
    /// Example parameters:
    ///   <list>
    ///     <item>
    ///       <description>[=General Letter]</description>
    ///       <description>'My Company DocType'</description>
    ///       <description>['Invoice', 'Voucher']</description>
    ///       <description>['[=My Dynamic Template Name]']</description>
    ///     </item>
    ///   </list>
    /// </remarks>
    [SRDisplayName("AssignTemplateActivity_Template_Name")]
    [Sortable(11)]
    [EditControl(typeof(TemplateEditControl))]
    [PropertyDependency(nameof(ProfileId))]
    [TemplateProxyOptionsSummary]
    public TemplateProxyOptions Template
    {
      get { return options.Template; }
      set
      {
        // Comparison uses !=, which is reference inequality for this class, so assigning an equal
        // but separate instance still raises the change.
        if (options.Template != value)
        {
          var oldValue = options.Template;
          options.Template = value;
          OnPropertyChanged(TemplatePropertyName, oldValue, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets a collection of field values that will be assigned to the repository entry.
    /// </summary>
    /// <value>The collection of field values.</value>
    /// <remarks>
    /// <para>For setting the values of integer and double fields, the variables used should be defined
    ///  as the correct data type.</para>
    /// Example parameters:
    /// <list>
    ///  <item>
    ///   <description>Name: ['Invoice Number']</description>
    ///   <description>Condition: Set as</description>
    ///   <description>Values: ['10000']</description>
    ///   <description>Value Note: Alphanumeric value</description>
    ///  </item>
    ///  <item>
    ///   <description>Name: ['Invoice Amount']</description>
    ///   <description>Condition: Set as</description>
    ///   <description>Values: ['10000']</description>
    ///   <description>Value Note: where the ['Invoice Amount'] field is a double field</description>
    ///  </item>
    ///  <item>
    ///   <description>Name: ['Invoice Number']</description>
    ///   <description>Condition: Clear Value</description>
    ///   <description>Values: [..]</description>
    ///   <description>Value Note: Clears any existing value(s)</description>
    ///  </item>
    ///  <item>
    ///   <description>Name: ['Invoice Number']</description>
    ///   <description>Condition: Clear &amp; Add</description>
    ///   <description>Values value: ['10000']</description>
    ///   <description>Value Note: Works on multi-valued fields only, new value is inserted at first index</description>
    ///  </item>
    ///  <item>
    ///   <description>Name: ['Invoice Number']</description>
    ///   <description>Condition: Add Value</description>
    ///   <description>Values value: ['10000']</description>
    ///   <description>Value Note: If first value, same as <i>Set as</i>, new value is added to end of 
    ///   collection for multi-valued fields</description>
    ///  </item>
    /// </list>
    /// </remarks>
    [SRDisplayName("FieldData_Property_Name")]
    [Sortable(13)]
    [EditControl(typeof(EditFieldValuesEditControl), false)]
    [PropertyDependency(nameof(ProfileId))]
    [HelpTopic("Field Data (Assign Template)")]
    [SRListSummary("FieldValues", UseBullets = true)]
    public List<FieldValue> FieldData
    {
      get
      {
        return options.FieldData;
      }
      set
      {
        // Reference comparison as well: changing the list in place raises no change notice.
        if (options.FieldData != value)
        {
          var oldValue = options.FieldData;
          options.FieldData = value;
          OnPropertyChanged(FieldDataPropertyName, oldValue, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets an <see cref="EntryInformation82" /> object for the entry being processed.
    /// </summary>
    /// <value>An <see cref="EntryInformation82">EntryInformation object</see>.</value>
    /// <remarks>
    /// Example parameters:
    /// <list>
    ///   <item>
    ///     <description>[%Parent Folder%]\[%AssignedEntryName%]</description>
    ///   </item>
    /// </list>
    /// </remarks>
    [SRDisplayName("AssignTemplateActivity_EntryInformation_Name")]
    [Sortable(80)]
    [BindingTarget(true)]
    [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
    [SingleEntrySummary]
    public override EntryInformation82 EntryInformation
    {
      get
      {
        return base.EntryInformation;
      }

      set
      {
        base.EntryInformation = value;
      }
    }

    /// <summary>
    /// Gets or sets whether or not to Override the Default Template Field setting for blank fields.
    /// </summary>
    /// <value> 
    /// true: Override the Default Template Field setting for blank fields;
    /// false: Do not override the Default Template Field setting for blank fields.
    /// </value>
    [SRDisplayName("AssignTemplateActivity_Override_Default_For_Blank_Name")]
    [SRInstructions("AssignTemplateActivity_Override_Default_For_Blank_Text")]
    [DefaultVisible(true)]
    [SRCategory("Advanced")]
    [EditControl(typeof(EditCheckboxControl), false, ShowInstructions = false)]
    [Sortable(100)]
    public bool OverrideDefaultForBlank
    {
      get
      {
        return options.OverrideDefaultForBlank;
      }
      set
      {
        // Compared against the getter, so a change is raised only when the value really flips.
        if (OverrideDefaultForBlank != value)
        {
          var oldValue = OverrideDefaultForBlank;
          options.OverrideDefaultForBlank = value;
          OnPropertyChanged(OverrideDefaultForBlankPropertyName, oldValue, value);
        }
      }
    }

    /// <summary>
    /// Allows the dynamic inspection of a property (to do validations, analyses, etc.)
    /// </summary>
    public override object GetProperty(string propertyName)
    {
      switch (propertyName)
      {
        case TemplatePropertyName:
          return Template;
        case OverrideDefaultForBlankPropertyName:
          return OverrideDefaultForBlank;
        case FieldDataPropertyName:
          return FieldData;
        default:
          return base.GetProperty(propertyName);
      }
    }

    /// <summary>
    /// Allows the dynamic setting of a property (to do validations, analyses, etc.)
    /// </summary>
    public override bool SetProperty(string propertyName, object value)
    {
      switch (propertyName)
      {
        case TemplatePropertyName:
          // The casts throw if a caller passes a value of the wrong type; a null for the bool
          // property throws as well.
          Template = (TemplateProxyOptions)value;
          return true;
        case FieldDataPropertyName:
          FieldData = (List<FieldValue>)value;
          return true;
        case OverrideDefaultForBlankPropertyName:
          OverrideDefaultForBlank = (bool)value;
          return true;
        default:
          return base.SetProperty(propertyName, value);
      }
    }

    /// <summary>
    /// Allows the dynamic enumeration of properties (to do validations, analyses, etc.)
    /// </summary>
    public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
    {
      List<string> names = new List<string>(base.GetPropertyNames());
      names.Add(TemplatePropertyName);
      names.Add(FieldDataPropertyName);
      names.Add(OverrideDefaultForBlankPropertyName);

      return names.AsReadOnly();
    }

    /// <summary>
    /// Publishes the properties of this proxy.
    /// </summary>
    /// <param name="publisher">The <see cref="IWorkflowProxyPublisher"/> to publish to.</param>
    public override void Publish(IWorkflowProxyPublisher publisher)
    {
      base.Publish(publisher);
      // The runtime gets a converted copy, so later edits on the proxy do not reach what has
      // already been published.
      AssignTemplateOptions activityOptions = options.ToActivityOptions();
      publisher.AssignToProperty(this, XmlElementOptions, activityOptions);
    }

    /// <summary>
    /// Raises the <see cref="ITokenRenamedTarget.OnTokenRenamed"/> event.
    /// </summary>
    /// <param name="oldName">The old name.</param>
    /// <param name="newName">The new name.</param>
    /// <param name="source">The source.</param>
    /// <param name="part">The part.</param>
    /// <param name="data">The data.</param>
    void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
    {
      string templateNameResult;
      List<FieldValue> fieldDataResult;

      if (ActivityTokenUtil.UpdateNameOfTokens(options.Template.TemplateName, oldName,
            newName, part, data, out templateNameResult))
      {
        // A new options object is built and not the name changed in place, so a Template object
        // handed out earlier keeps its old name. RequiredFields is copied by the setter.
        var newTemplate = new TemplateProxyOptions { Action = options.Template.Action, RequiredFields = options.Template.RequiredFields, RemoveTemplateFields = options.Template.RemoveTemplateFields, TemplateName = templateNameResult };
        options.Template = newTemplate;

        // The template name and the field values are checked separately; a token may appear in
        // both, and each match triggers its own refresh.
        NotifyPropertyRefresh(TemplatePropertyName, false, true, true);
        Description.RefreshSummary();
      }

      if (UpdateNameOfTokens(options.FieldData, oldName, newName, part, data, out fieldDataResult))
      {
        options.FieldData = fieldDataResult;
        NotifyPropertyRefresh(FieldDataPropertyName, false, false, true);
        Description.RefreshSummary();
      }
    }

    #endregion

    /// <summary>
    /// Reads the XML elements of this class.
    /// </summary>
    /// <param name="reader">The reader to use when reading the XML for this node.</param>
    protected override void ReadProperties(XmlReader reader)
    {
      base.ReadProperties(reader);
      // The version and provider are passed as null, so the options reader never takes
      // version-specific paths here.
      options.ReadXml(reader, null, null);
    }

    /// <summary>
    /// Writes the XML representation of this object.
    /// </summary>
    /// <param name="writer">The reader to use when writing the XML for this node.</param>
    protected override void WriteProperties(XmlWriter writer)
    {
      base.WriteProperties(writer);
      options.WriteXml(writer, null);
    }

    /// <summary>
    /// Validates a property.
    /// </summary>
    /// <param name="propertyName">Name of the property to validate.</param>
    /// <param name="collection">The <see cref="IValidationErrorCollection"/> to add errors to. If this collection is null, return silently.</param>
    protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
    {
      base.ValidateProperty(propertyName, collection);
      if (propertyName == TemplatePropertyName)
      {
        if (Template.Action == AssignTemplateAction.AssignByName && string.IsNullOrEmpty(Template.TemplateName))
        {
          // This assumes collection is not null, although the parameter notes say a null
          // collection should return silently.
          collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.AssignTemplateActivity_Template_Name.ToLowerInvariant());
        }

        // The FieldData rules depend on the template action and name, so changing the template has
        // to recheck them.
        RefreshPropertyValidationErrors(FieldDataPropertyName);
      }
      else if (propertyName == FieldDataPropertyName)
      {
        // The outer test lets every case except a named assignment through; the inner test then
        // keeps only Apply, or AssignByName with a blank name. So Remove never requires fields.
        if (Template.Action != AssignTemplateAction.AssignByName || string.IsNullOrEmpty(Template.TemplateName))
        {
          if (Template.Action == AssignTemplateAction.Apply ||
            (Template.Action == AssignTemplateAction.AssignByName && string.IsNullOrEmpty(Template.TemplateName)))
          {
            if (FieldData == null || FieldData.Count == 0)
            {
              collection.AddError(ActivityWarnings.Validation_FieldsRequiredIfNotSettingTemplate);
            }
          }
        }

        if (FieldData != null && FieldData.Count > 0)
        {
          IFieldValidator validator = new FieldValidation();
          foreach (FieldValue field in FieldData)
          {
            // Fields whose definition is not loaded, and fields set to Clear, are not checked,
            // because there is no type to check against or no value to write.
            if (field.Field.IsLoaded && field.MultivalueHandling != FieldValue.MultivalueFieldHandling.Clear)
            {
              if (field.Field.IsMultivalued)
              {
                if (field.Value != null && field.Value.Length > 0)
                {
                  // The index i is passed so the warning can point to the exact value, e.g. the
                  // third value in a multi-value field gives i = 2.
                  for (int i = 0; i < field.Value.Length; i++)
                  {
                    string message;
                    if (!validator.ValidateField(field.Field, field.Value[i], out message))
                    {
                      collection.AddWarning(ActivityWarnings.Validation_InvalidMVFieldValue, field.Field.Name, message, i);
                    }
                  }
                }
              }
              else
              {
                string message;
                // A single-value field with no values is checked as an empty string, so a required
                // or typed field can still produce a warning.
                string value = field.Value != null && field.Value.Length > 0 ? field.Value[0] : string.Empty;
                if (!validator.ValidateField(field.Field, value, out message))
                {
                  collection.AddWarning(ActivityWarnings.Validation_InvalidFieldValue, field.Field.Name, message);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Called when a property is changed.
    /// </summary>
    /// <param name="property">The property that has changed.</param>
    /// <param name="oldValue">The old property value.</param>
    /// <param name="newValue">The new property value.</param>
    protected override void OnPropertyChanged(string property, object oldValue, object newValue)
    {
      base.OnPropertyChanged(property, oldValue, newValue);
      if (property == nameof(ProfileId))
      {
        // A profile change can change which templates are valid, so the template editor is
        // refreshed.
        NotifyPropertyRefresh(TemplatePropertyName, false, true, false);
      }
    }

    /// <summary>
    /// Used when the token has been renamed to update any places where the token is used.
    /// </summary>
    /// <param name="fieldValues">The field values to evaluate for replacing tokens.</param>
    /// <param name="oldName">The old name.</param>
    /// <param name="newName">The new name.</param>
    /// <param name="part">The part to operate on.</param>
    /// <param name="data">The data to pass to the handler.</param>
    /// <param name="newFieldValues">The new field values.</param>
    /// <returns><c>true</c> if a name has changed; otherwise, <c>false</c>.</returns>
    public static bool UpdateNameOfTokens(List<FieldValue> fieldValues, string oldName, string newName, TokenRenamedPart part,
      object data, out List<FieldValue> newFieldValues)
    {
      bool changedAnything = false;
      newFieldValues = new List<FieldValue>();
      // The result list always has the same count and order as the input; unchanged entries are
      // the same instances, not copies.
      foreach (FieldValue fieldValue in fieldValues)
      {
        string fieldValueResult;

        bool changedThis = false;
        List<string> customFieldValueResult = new List<string>();

        // A field with a null value array has no values to update.
        foreach (string customActivityField in fieldValue.Value ?? new string[0])
        {
          if (ActivityTokenUtil.UpdateNameOfTokens(customActivityField, oldName,
            newName, part, data, out fieldValueResult))
          {
            customFieldValueResult.Add(fieldValueResult);
            changedThis = true;
          }
          else
          {
            customFieldValueResult.Add(customActivityField);
          }
        }

        if (changedThis)
        {
          // Changed entries are cloned before their values are replaced, so the original list and
          // its FieldValue objects are left unchanged.
          FieldValue newValue = fieldValue.Clone();
          newValue.Value = customFieldValueResult.ToArray();

          newFieldValues.Add(newValue);
          changedAnything = true;
          continue;
        }

        newFieldValues.Add(fieldValue);
      }

      return changedAnything;
    }
  }
}
