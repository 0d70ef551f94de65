/*
 * Describes and runs a find over workflow activities. FindContext holds the criteria, the case and
 * regular-expression settings and a private flag set, and it writes them to and reads them from
 * one XML element. ActivityProxySearcher applies a context to a single activity proxy. Every
 * requested criterion must hold for a match. It can also bring a document forward and select the
 * matched activity.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.ComponentModel.Find
{
    /// <summary>The workflows a find searches.</summary>
    public enum FindScope
    {
        [Obnevio.Workflow.Designer.SRDisplayName("FindScope_CurrentWorkflow")]
        CurrentWorkflow,
        [Obnevio.Workflow.Designer.SRDisplayName("FindScope_OpenWorkflows")]
        OpenWorkflows
    }

    /// <summary>
    /// The values are bit flags, so they can be combined; SetOption and HasOption work on single
    /// bits.
    /// </summary>
    [Flags]
    public enum FindOptions
    {
        None = 0,
        /// <summary>Activities that hold other activities are not matched themselves.</summary>
        SkipGroups = 1
    }

    /// <summary>A window that finds activities in the open workflows.</summary>
    public interface IFindActivities
    {
    }

    /// <summary>What a find looks for: texts in activity names or property values, activities with errors, and how texts match.</summary>
    public class FindContext : ILfSerializable
    {
        /// <summary>
        /// Only SetOption, HasOption and the XML methods reach these flags; no property exposes
        /// them.
        /// </summary>
        private FindOptions options;

        public FindScope Scope { get; set; }
        public bool FindByName { get; set; }
        public string NameSearchText { get; set; }
        public bool FindByProperty { get; set; }
        public string PropertySearchText { get; set; }
        public bool FindByError { get; set; }
        public bool MatchCase { get; set; }
        public bool UseRegEx { get; set; }
        public bool SearchUp { get; set; }
        public bool AllActivities { get; set; }
        public string ActivityFilterText { get; set; }

        /// <summary>
        /// For example, with None set, SetOption(SkipGroups, true) gives 1, and
        /// SetOption(SkipGroups, false) then gives 1 &amp; ~1 = 0.
        /// </summary>
        public void SetOption(FindOptions option, bool value)
        {
            this.options = value ? this.options | option : this.options & ~option;
        }

        /// <summary>
        /// True only when every bit of the option is set. HasOption(None) is therefore always true.
        /// </summary>
        public bool HasOption(FindOptions option)
        {
            return (this.options & option) == option;
        }

        /// <summary>Whether the text holds the searched text (as a regular expression when UseRegEx), case-sensitive when MatchCase.</summary>
        public bool Matches(string text, string searchText)
        {
            // A null text never matches. A null search text counts as empty, and an empty search
            // text matches any non-null text, both as a substring and as a regular expression.
            if (text == null)
                return false;
            // In regex mode the search text is a pattern, so an invalid pattern makes
            // Regex.IsMatch throw ArgumentException.
            if (this.UseRegEx)
                return Regex.IsMatch(text, searchText ?? string.Empty, this.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            // Plain mode uses an ordinal comparison, not a culture-aware one. For example,
            // "SendMail" holds "mail" when MatchCase is off but not when it is on.
            return text.IndexOf(searchText ?? string.Empty, this.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads from the attributes of the current element. Scope, Options and every boolean
            // attribute must be present, since Enum.Parse and XmlConvert.ToBoolean throw on null.
            // A missing text attribute gives null.
            this.Scope = (FindScope)Enum.Parse(typeof(FindScope), reader.GetAttribute("Scope"));
            this.options = (FindOptions)Enum.Parse(typeof(FindOptions), reader.GetAttribute("Options"));
            this.FindByName = XmlConvert.ToBoolean(reader.GetAttribute("FindByName"));
            this.NameSearchText = reader.GetAttribute("NameSearchText");
            this.FindByProperty = XmlConvert.ToBoolean(reader.GetAttribute("FindByProperty"));
            this.PropertySearchText = reader.GetAttribute("PropertySearchText");
            this.FindByError = XmlConvert.ToBoolean(reader.GetAttribute("FindByError"));
            this.MatchCase = XmlConvert.ToBoolean(reader.GetAttribute("MatchCase"));
            this.UseRegEx = XmlConvert.ToBoolean(reader.GetAttribute("UseRegEx"));
            this.SearchUp = XmlConvert.ToBoolean(reader.GetAttribute("SearchUp"));
            this.AllActivities = XmlConvert.ToBoolean(reader.GetAttribute("AllActivities"));
            this.ActivityFilterText = reader.GetAttribute("ActivityFilterText");
            // Moves the reader past the whole element, so the caller continues at the next
            // sibling.
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement("FindContext");
            writer.WriteAttributeString("Scope", this.Scope.ToString());
            // Flags are written by name, for example "None" or "SkipGroups". Enum.Parse in ReadXml
            // reads the same names back, including a comma-separated combination.
            writer.WriteAttributeString("Options", this.options.ToString());
            writer.WriteAttributeString("FindByName", XmlConvert.ToString(this.FindByName));
            // A null text is written as an empty attribute, so after a round trip it comes back as
            // an empty string.
            writer.WriteAttributeString("NameSearchText", this.NameSearchText);
            writer.WriteAttributeString("FindByProperty", XmlConvert.ToString(this.FindByProperty));
            writer.WriteAttributeString("PropertySearchText", this.PropertySearchText);
            writer.WriteAttributeString("FindByError", XmlConvert.ToString(this.FindByError));
            writer.WriteAttributeString("MatchCase", XmlConvert.ToString(this.MatchCase));
            writer.WriteAttributeString("UseRegEx", XmlConvert.ToString(this.UseRegEx));
            writer.WriteAttributeString("SearchUp", XmlConvert.ToString(this.SearchUp));
            writer.WriteAttributeString("AllActivities", XmlConvert.ToString(this.AllActivities));
            writer.WriteAttributeString("ActivityFilterText", this.ActivityFilterText);
            writer.WriteEndElement();
        }
    }

    /// <summary>Tells whether one activity matches a find, and shows it.</summary>
    public class ActivityProxySearcher
    {
        public IActivityProxyEx Activity { get; set; }

        /// <summary>
        /// Whether the activity meets every criterion the context asks for: its display name, one of
        /// its property values, validation errors. A context asking for none matches nothing.
        /// </summary>
        public virtual bool IsMatch(FindContext context)
        {
            // An empty context matches nothing. With SkipGroups set, composite activities are
            // rejected before any text is compared.
            if (!(context.FindByName || context.FindByProperty || context.FindByError)
                || (context.HasOption(FindOptions.SkipGroups) && this.Activity is ICompositeActivityProxyEx))
                return false;
            // The criteria are joined with AND. For example, FindByName "send" with FindByError
            // rejects "Send Mail" when it has no validation errors.
            if (context.FindByName && !context.Matches(this.Activity.DisplayName, context.NameSearchText))
                return false;
            if (context.FindByError && this.Activity.ValidationErrors.Count == 0)
                return false;
            if (context.FindByProperty)
            {
                // The property criterion passes on the first property whose value, turned into a
                // string, matches PropertySearchText. It fails when no property matches, including
                // when the activity has no properties.
                foreach (string property in this.Activity.GetPropertyNames())
                    if (context.Matches(Convert.ToString(this.Activity.GetProperty(property)), context.PropertySearchText))
                        return true;
                return false;
            }
            return true;
        }

        /// <summary>Brings the document forward and selects the activity on it.</summary>
        public virtual void SelectMatchedProperty(IWorkflowUIDocument document)
        {
            // A null document makes the method return without doing anything. Otherwise the
            // document is brought forward before the activity is selected on it.
            if (document == null)
                return;
            DUIManager.Instance.Form.Activate(document);
            document.WorkflowUI.SelectionManager.SelectActivity(this.Activity, true);
        }
    }
}
