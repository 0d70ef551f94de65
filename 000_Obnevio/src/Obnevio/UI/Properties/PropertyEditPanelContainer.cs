/*
 * Builds a properties pane from an object's component-model descriptors.
 * PropertyEditPanelContainer filters and sorts the properties of SelectedObject, wraps each in a
 * PropertyEditPanel whose edit control is picked by attribute or by type, and lays the panels out
 * in a vertical flow, optionally one category at a time behind a strip of buttons. Edits come back
 * through HandleValueChanged, which re-evaluates every PropertyDependency before passing the event
 * on. Visibility overrides, the active category and a suspension counter are state shared by the
 * public methods, and the active category can also be kept in a static field or written to and
 * read from XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.UI;
using PropertyValueChangedEventArgs = Obnevio.ComponentModel.PropertyValueChangedEventArgs;

namespace Obnevio.UI.Properties
{
    /// <summary>The colours of a properties pane.</summary>
    public interface IPropertyEditPanelTheme : IEditPanelTheme
    {
        Color TitleBackColor { get; }

        Color TitleForeColor { get; }

        Color SelectedTitleBackColor { get; }
    }

    /// <summary>What a property's panel needs of another property before it can be edited.</summary>
    public enum PropertyDependencyRequirement
    {
        /// <summary>
        /// Met by any value other than null, an empty string or Guid.Empty, which is the default
        /// branch of IsMetBy.
        /// </summary>
        Set,
        /// <summary>
        /// Met by a non-null value whose own panel lists no ExternalErrorsEx messages.
        /// </summary>
        Valid,
        /// <summary>
        /// Met only by a boxed Guid other than Guid.Empty; null or a value of another type fails.
        /// </summary>
        NonEmptyGuid,
        /// <summary>
        /// Has no case of its own in IsMetBy, so it is checked exactly like Set.
        /// </summary>
        RequiresNotNull,
        /// <summary>
        /// These names share the numeric values of Set and Valid, so a switch on the enum cannot
        /// tell them apart and IsMetBy treats each exactly as the member it equals.
        /// </summary>
        Required = Set,
        RequiredProperty = Set,
        Require = Set,
        MustBeSet = Set,
        HasValue = Set,
        NotEmpty = Set,
        NotNullOrEmpty = Set,
        ActivitySaved = Valid,
    }

    /// <summary>The property can only be edited once the named property meets the requirement.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public sealed class PropertyDependencyAttribute : Attribute
    {
        /// <summary>
        /// Defaults the requirement to Set.
        /// </summary>
        public PropertyDependencyAttribute(string propertyName)
            : this(propertyName, PropertyDependencyRequirement.Set)
        {
        }

        public PropertyDependencyAttribute(string propertyName, PropertyDependencyRequirement requirement)
        {
            this.PropertyName = propertyName;
            this.Requirement = requirement;
        }

        public string PropertyName { get; private set; }

        public PropertyDependencyRequirement Requirement { get; private set; }

        /// <summary>
        /// Returning the instance gives every attribute its own TypeId, so several
        /// PropertyDependency attributes on one property stay separate entries in TypeDescriptor's
        /// attribute collections instead of collapsing to one; UpdateDependencies loops over all of
        /// them.
        /// </summary>
        public override object TypeId
        {
            get { return this; }
        }

        /// <summary>Whether the value of the named property meets the requirement.</summary>
        public bool IsMetBy(object value, bool valid)
        {
            // The valid flag is computed by the caller from the other panel's messages and matters
            // only for Valid. For Set, null, "" and Guid.Empty fail while 0 or false pass, since
            // only strings and Guids have an empty form here.
            switch (this.Requirement)
            {
                case PropertyDependencyRequirement.NonEmptyGuid:
                    return value is Guid && (Guid)value != Guid.Empty;
                case PropertyDependencyRequirement.Valid:
                    return value != null && valid;
                default:
                    return value != null && !(value is string && ((string)value).Length == 0) && !(value is Guid && (Guid)value == Guid.Empty);
            }
        }
    }

    /// <summary>
    /// The panel of one property: its title over the control that edits it (the EditControl
    /// attribute's, else one for its type), and the validation messages of the property.
    /// </summary>
    public class PropertyEditPanel : EditPanel.EditPanel
    {
        private readonly AutoSizingLabel title = new AutoSizingLabel();
        private readonly AutoSizingLabel errors = new AutoSizingLabel();
        private readonly IEditPanelControl editControl;
        /// <summary>
        /// Never null, since the setter turns null into empty; ShowErrors reads its Length
        /// directly.
        /// </summary>
        private string externalErrors = string.Empty;
        /// <summary>
        /// May be null; ShowErrors treats null like an empty list.
        /// </summary>
        private List<Obnevio.UI.LFValidationError> externalErrorsEx;

        /// <summary>
        /// Docked controls are laid out from the back of the z-order forward and each Add goes to
        /// the back, so the title, added last, takes the top edge first and the edit control sits
        /// under it, with the messages docked at the bottom. Context is set before Value and Load
        /// so the control has the instance and services while loading.
        /// </summary>
        public PropertyEditPanel(object instance, PropertyDescriptor property, IServiceProvider services)
        {
            this.PropertyInfo = property;
            this.Title = property.DisplayName;
            // A property without a category falls into the default one, so every panel has a
            // non-null Category for grouping and for the Categories list.
            this.Category = string.IsNullOrEmpty(property.Category) ? CategoryAttribute.Default.Category : property.Category;
            this.title.Text = this.Title;
            this.title.Font = new Font(this.Font, FontStyle.Bold);
            this.title.Dock = DockStyle.Top;
            this.errors.ForeColor = Color.Firebrick;
            this.errors.Dock = DockStyle.Bottom;
            // Hidden until ShowErrors finds at least one message.
            this.errors.Visible = false;
            this.editControl = CreateEditControl(property);
            Control control = this.editControl.Control;
            control.Dock = DockStyle.Top;
            this.Controls.Add(this.errors);
            this.Controls.Add(control);
            this.Controls.Add(this.title);
            this.editControl.Context = new PropertyEditContext(instance, property, services);
            // The starting value is read from the instance through the descriptor.
            this.editControl.Value = property.GetValue(instance);
            this.editControl.Load();
            // Height is recomputed whenever the edit control resizes, since UpdateHeight sets it
            // explicitly from the children.
            control.SizeChanged += (s, e) => this.UpdateHeight();
            this.UpdateHeight();
        }

        public PropertyDescriptor PropertyInfo { get; private set; }

        public IEditPanelControl EditControl
        {
            get { return this.editControl; }
        }

        public string Title { get { return this.title.Text; } set { this.title.Text = value; } }

        public string Category { get; private set; }

        /// <summary>Validation messages found outside the edit control.</summary>
        public string ExternalErrors
        {
            get { return this.externalErrors; }
            // Each set redraws the messages and the height at once.
            set { this.externalErrors = value ?? string.Empty; this.ShowErrors(); }
        }

        public List<Obnevio.UI.LFValidationError> ExternalErrorsEx
        {
            get { return this.externalErrorsEx; }
            set { this.externalErrorsEx = value; this.ShowErrors(); }
        }

        /// <summary>
        /// Joins the plain message and each LFValidationError message, one per line; "Bad" plus two
        /// errors gives three lines. With no lines the label is hidden and UpdateHeight then leaves
        /// its height out.
        /// </summary>
        private void ShowErrors()
        {
            List<string> lines = new List<string>();
            if (this.externalErrors.Length > 0)
                lines.Add(this.externalErrors);
            if (this.externalErrorsEx != null)
                foreach (Obnevio.UI.LFValidationError error in this.externalErrorsEx)
                    lines.Add(error.Message);
            this.errors.Text = string.Join(Environment.NewLine, lines.ToArray());
            this.errors.Visible = lines.Count > 0;
            this.UpdateHeight();
        }

        /// <summary>
        /// Title, control and vertical padding, plus the error label only while it is visible: 15 +
        /// 20 + 6 for padding 3 above and below gives 41, or 71 with a 30-pixel error label.
        /// </summary>
        private void UpdateHeight()
        {
            int height = this.title.Height + this.editControl.Control.Height + this.Padding.Vertical;
            if (this.errors.Visible)
                height += this.errors.Height;
            this.Height = height;
        }

        /// <summary>The control named by the property's EditControl attribute, else the one for its type.</summary>
        private static IEditPanelControl CreateEditControl(PropertyDescriptor property)
        {
            // An EditControl attribute with a type wins; that type is created through the
            // constructor matching ConstructorArguments, or the parameterless one when they are
            // null, and must implement IEditPanelControl or the cast throws.
            EditControlAttribute attribute = (EditControlAttribute)property.Attributes[typeof(EditControlAttribute)];
            if (attribute != null && attribute.EditControlType != null)
                return (IEditPanelControl)Activator.CreateInstance(attribute.EditControlType, attribute.ConstructorArguments ?? new object[0]);
            // Nullable types are unwrapped, so bool? gets the same checkbox as bool.
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(bool))
                return new EditCheckboxControl();
            // Flags enums fall through to the later checks and end in the text control.
            if (type.IsEnum && !type.IsDefined(typeof(FlagsAttribute), false))
                return new EditRadioEnumControl(type);
            if (typeof(Obnevio.Workflow.ComponentModel.CompositeConditionEx).IsAssignableFrom(type))
                return new Obnevio.Workflow.UI.Conditions.ConditionExEditControl();
            // Everything else, including strings and numbers, gets the text control.
            return new EditTextControl();
        }
    }

    /// <summary>
    /// The properties pane: one PropertyEditPanel per property of SelectedObject that can be seen
    /// (browsable, DesignerVisible, not hidden by PropertyVisibleOverrides), in Sortable order,
    /// grouped by category when the header style is Category. It tracks the selected panel, keeps
    /// panels whose PropertyDependency is unmet disabled, and raises PropertyValueChanged for
    /// every edit. Its category strip carries the container as its Tag, for the title bar renderer
    /// that draws it: the theme's title colour fading into the panel colour, with the panels' border.
    /// </summary>
    public class PropertyEditPanelContainer : EditPanelContainer, IPropertySelector, ITitleBarRendererSupportable
    {
        /// <summary>
        /// Static, so shared by every container: written by ActiveCategory when
        /// StaticallyCacheSelectedCategory is on and by Load always, and read when panels are built
        /// with StaticallyCacheSelectedCategory on.
        /// </summary>
        private static string cachedCategory;
        /// <summary>
        /// Every panel built for the selected object, in sorted order, whether shown or not; body
        /// holds only the shown ones.
        /// </summary>
        private readonly List<PropertyEditPanel> panels = new List<PropertyEditPanel>();
        /// <summary>
        /// Property name to shown or hidden; BuildPanels does not clear it, so entries carry over
        /// to the next selected object.
        /// </summary>
        private readonly Dictionary<string, bool> visibleOverrides = new Dictionary<string, bool>();
        private readonly FlowPanel body = new FlowPanel();
        private readonly Label message = new Label();
        private readonly ToolStrip categoryStrip = new ThemedToolStrip();
        private object selectedObject;
        private PropertyEditPanel selectedProperty;
        private string activeCategory;
        /// <summary>
        /// Nesting count for SuspendPropertyValueUpdates; the UpdatePropertyValue overloads do
        /// nothing while it is above zero.
        /// </summary>
        private int suspendUpdates;

        public PropertyEditPanelContainer()
            : this(null)
        {
        }

        /// <summary>
        /// The strip, added last, docks first and sits above the body, and the message fills the
        /// rest while no object is selected. The header style starts as BoldLabel, so panels are
        /// not grouped by category until DefaultHeaderOptions is given the Category style.
        /// </summary>
        public PropertyEditPanelContainer(IPropertyEditPanelTheme theme)
        {
            this.Theme = theme;
            this.AutoScroll = true;
            this.body.Orientation = Orientation.Vertical;
            this.body.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.Width;
            this.body.Dock = DockStyle.Top;
            this.message.Dock = DockStyle.Fill;
            this.message.TextAlign = ContentAlignment.MiddleCenter;
            this.categoryStrip.Dock = DockStyle.Top;
            this.categoryStrip.Visible = false;
            this.categoryStrip.Tag = this;
            this.Controls.Add(this.message);
            this.Controls.Add(this.body);
            this.Controls.Add(this.categoryStrip);
            this.DefaultHeaderOptions = new EditPanelHeaderAttribute(EditPanelHeaderStyle.BoldLabel);
            this.MaxLineLengthForValidationMessages = 80;
        }

        /// <summary>
        /// Raised once per property while panels are built, starting from the descriptor's own
        /// read-only flag.
        /// </summary>
        public event EventHandler<QueryPropertyReadOnlyEventArgs> QueryPropertyReadOnly;

        /// <summary>
        /// Raised only when the selected panel changes; building panels clears the selection
        /// without raising it.
        /// </summary>
        public event EventHandler<ChangedEventArgs<PropertyEditPanel>> SelectedPropertyChanged;

        /// <summary>
        /// Raised after dependencies are re-evaluated, with the edit control as sender.
        /// </summary>
        public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged;

        /// <summary>
        /// Raised before ActiveCategory changes; a handler that sets Cancel keeps the current
        /// category.
        /// </summary>
        public event EventHandler<SelectingCategoryArgs> SelectingCategory;

        public IPropertyEditPanelTheme Theme { get; private set; }

        public IServiceProvider ServiceProvider { get; set; }

        public EditPanelHeaderAttribute DefaultHeaderOptions { get; set; }

        public EditPanelDisplayOptionsAttribute DefaultDisplayOptions { get; set; }

        public ToolStripRenderer MenuControlRenderer
        {
            get { return this.categoryStrip.Renderer; }
            set { this.categoryStrip.Renderer = value; }
        }

        Color ITitleBarRendererSupportable.BackColor { get { return this.Theme.TitleBackColor; } }

        Color ITitleBarRendererSupportable.GradientColor { get { return this.Theme.PanelBackColor; } }

        LinearGradientMode ITitleBarRendererSupportable.GradientMode { get { return LinearGradientMode.Vertical; } }

        Color ITitleBarRendererSupportable.BorderColor { get { return this.Theme.TitleForeColor; } }

        int ITitleBarRendererSupportable.BorderWidth { get { return this.DefaultDisplayOptions.Border; } }

        public bool ApplySpacingVerticallyOnly { get; set; }

        /// <summary>Keeps the selected category for the next container made.</summary>
        public bool StaticallyCacheSelectedCategory { get; set; }

        public int MaxLineLengthForValidationMessages { get; set; }

        /// <summary>Shows (true) or hides (false) properties by name, over their own visibility.</summary>
        public Dictionary<string, bool> PropertyVisibleOverrides
        {
            // The live dictionary: a change takes effect at the next arrangement, such as after
            // ShowPanel, HidePanel, a category change or a new selected object.
            get { return this.visibleOverrides; }
        }

        /// <summary>What the pane says while no object is selected.</summary>
        public string DefaultMessage
        {
            get { return this.message.Text; }
            set { this.message.Text = value; }
        }

        public string SelectedObjectName { get; set; }

        public object SelectedObject
        {
            get { return this.selectedObject; }
            set
            {
                // Compared by reference, so setting the same object again does not rebuild, while
                // an equal but distinct object does.
                if (ReferenceEquals(this.selectedObject, value))
                    return;
                this.selectedObject = value;
                this.BuildPanels();
            }
        }

        public PropertyEditPanel SelectedProperty
        {
            get { return this.selectedProperty; }
            set
            {
                // Setting the current panel again raises nothing.
                if (this.selectedProperty == value)
                    return;
                PropertyEditPanel old = this.selectedProperty;
                this.selectedProperty = value;
                this.SelectedPropertyChanged?.Invoke(this, new ChangedEventArgs<PropertyEditPanel>(old, value));
            }
        }

        /// <summary>The categories of the selected object's properties, in their order.</summary>
        public ReadOnlyCollection<string> Categories
        {
            // Categories in first-seen order of the panels, which follows Sortable order: panels
            // in A, B, A, C give A, B, C. Empty while nothing is selected.
            get
            {
                List<string> categories = new List<string>();
                foreach (PropertyEditPanel panel in this.panels)
                    if (!categories.Contains(panel.Category))
                        categories.Add(panel.Category);
                return categories.AsReadOnly();
            }
        }

        /// <summary>The category whose properties show when properties are grouped by category.</summary>
        public string ActiveCategory
        {
            get { return this.activeCategory; }
            set
            {
                // An unchanged value returns before SelectingCategory is raised.
                if (this.activeCategory == value)
                    return;
                SelectingCategoryArgs e = new SelectingCategoryArgs(value, this.selectedObject);
                this.SelectingCategory?.Invoke(this, e);
                if (e.Cancel)
                    return;
                // Stored only when no handler cancelled; the static cache follows only while
                // StaticallyCacheSelectedCategory is on.
                this.activeCategory = value;
                if (this.StaticallyCacheSelectedCategory)
                    cachedCategory = value;
                this.ArrangePanels();
            }
        }

        /// <summary>Same as ActiveCategory.</summary>
        public string SelectedCategory
        {
            get { return this.ActiveCategory; }
            set { this.ActiveCategory = value; }
        }

        private bool GroupByCategory
        {
            // Null header options count as not grouped.
            get { return this.DefaultHeaderOptions != null && this.DefaultHeaderOptions.Style == EditPanelHeaderStyle.Category; }
        }

        /// <summary>Moves to the next category (after the last, the first).</summary>
        public void ToggleCategory()
        {
            // A null or unknown active category gives index -1, so the move goes to the first;
            // with A, B, C and B active, (1 + 1) % 3 = 2 picks C, and from C (2 + 1) % 3 = 0 wraps
            // to A. It goes through ActiveCategory, so a handler can cancel it.
            ReadOnlyCollection<string> categories = this.Categories;
            if (categories.Count == 0)
                return;
            int index = categories.IndexOf(this.activeCategory);
            this.ActiveCategory = categories[(index + 1) % categories.Count];
        }

        public List<PropertyEditPanel> GetProperties()
        {
            // A copy, so callers cannot change the container's own list.
            return new List<PropertyEditPanel>(this.panels);
        }

        public PropertyEditPanel GetProperty(string propertyName)
        {
            // Exact, case-sensitive match on the descriptor name; the first match, or null.
            return this.panels.Find(p => p.PropertyInfo.Name == propertyName);
        }

        public PropertyEditPanel FindPropertyPanel(string propertyName)
        {
            return this.GetProperty(propertyName);
        }

        /// <summary>The panel of the object's DefaultProperty, else the first.</summary>
        public PropertyEditPanel GetDefaultProperty()
        {
            if (this.selectedObject == null)
                return null;
            DefaultPropertyAttribute attribute = (DefaultPropertyAttribute)TypeDescriptor.GetAttributes(this.selectedObject)[typeof(DefaultPropertyAttribute)];
            // A DefaultProperty naming a property with no panel, say a hidden or non-browsable
            // one, falls back to the first panel.
            PropertyEditPanel panel = attribute == null || attribute.Name == null ? null : this.GetProperty(attribute.Name);
            return panel ?? (this.panels.Count > 0 ? this.panels[0] : null);
        }

        public bool IsPanelVisible(PropertyEditPanel panel)
        {
            // A panel counts as visible only while the last arrangement put it in body and its
            // Visible flag is set; a panel hidden by override or in another category is not.
            return panel.Parent == this.body && ControlUtil.IsVisibleSet(panel);
        }

        public override void ShowPanel(PropertyEditPanel panel)
        {
            // The override stays true for later objects with a property of that name until
            // HidePanel. Showing does not switch category, so in grouped mode a panel of another
            // category stays out of body.
            this.visibleOverrides[panel.PropertyInfo.Name] = true;
            this.ArrangePanels();
            this.ScrollControlIntoView(panel);
        }

        public void HidePanel(PropertyEditPanel panel)
        {
            this.visibleOverrides[panel.PropertyInfo.Name] = false;
            this.ArrangePanels();
        }

        public void SelectProperty(string propertyName)
        {
            PropertyEditPanel panel = this.GetProperty(propertyName);
            if (panel == null)
                return;
            // Switches category first so that ShowPanel can put the panel in body.
            if (this.GroupByCategory)
                this.ActiveCategory = panel.Category;
            this.ShowPanel(panel);
            this.SelectedProperty = panel;
            panel.EditControl.EditProperty();
        }

        /// <summary>Selects the visible panel after the selected one and puts it in editing.</summary>
        public void SelectNextProperty()
        {
            // Only panels now in body take part, in panel order. With no selection, or a selection
            // no longer shown, index is -1 and the first shown panel is picked; from the last
            // shown panel the modulo wraps to the first.
            List<PropertyEditPanel> visible = this.panels.FindAll(this.IsPanelVisible);
            if (visible.Count == 0)
                return;
            int index = this.selectedProperty == null ? -1 : visible.IndexOf(this.selectedProperty);
            PropertyEditPanel next = visible[(index + 1) % visible.Count];
            this.SelectedProperty = next;
            next.EditControl.EditProperty();
        }

        /// <summary>Has the selected panel's control take its value from its inputs.</summary>
        public void SaveCurrentValue()
        {
            if (this.selectedProperty != null)
                this.selectedProperty.EditControl.Save();
        }

        public void Save(string propertyName)
        {
            PropertyEditPanel panel = this.GetProperty(propertyName);
            if (panel != null)
                panel.EditControl.Save();
        }

        /// <summary>Shows the property's current value again (as it is now on the object).</summary>
        public void UpdatePropertyValue(string propertyName)
        {
            // Skipped entirely while updates are suspended, the dependency pass included.
            if (this.suspendUpdates > 0)
                return;
            PropertyEditPanel panel = this.GetProperty(propertyName);
            if (panel != null)
                panel.EditControl.RefreshValue();
            // Dependencies are re-evaluated even when no panel has that name.
            this.UpdateDependencies();
        }

        public void UpdatePropertyValue(string propertyName, object value)
        {
            if (this.suspendUpdates > 0)
                return;
            PropertyEditPanel panel = this.GetProperty(propertyName);
            // Puts the given value in the control without reading it from the object.
            if (panel != null)
                panel.EditControl.Value = value;
            this.UpdateDependencies();
        }

        /// <summary>Shows every property's current value again; with rearrange, lays the panels out anew first (after a header style change).</summary>
        public void UpdatePropertyValues(bool rearrange)
        {
            // Arranges before refreshing, so a changed header style is applied before the values
            // show again.
            if (rearrange)
                this.ArrangePanels();
            // Each call repeats the suspension check and a full dependency pass, so n panels give
            // n passes.
            foreach (PropertyEditPanel panel in this.panels)
                this.UpdatePropertyValue(panel.PropertyInfo.Name);
        }

        public void SuspendPropertyValueUpdates()
        {
            this.suspendUpdates++;
        }

        public void ResumePropertyValueUpdates()
        {
            // An unmatched Resume leaves the count at zero instead of going negative.
            if (this.suspendUpdates > 0)
                this.suspendUpdates--;
        }

        /// <summary>Writes the pane's state: its active category.</summary>
        public void Save(XmlWriter writer)
        {
            // Gives e.g. <PropertiesPane Category="Misc" />; with no active category the attribute
            // is left out.
            writer.WriteStartElement("PropertiesPane");
            if (this.activeCategory != null)
                writer.WriteAttributeString("Category", this.activeCategory);
            writer.WriteEndElement();
        }

        public void Load(XmlReader reader)
        {
            // Reads only a PropertiesPane element at the current content node and leaves any other
            // element unread. The category goes to both the field and the static cache without
            // rearranging, so it shows at the next build if the selected object has that category.
            reader.MoveToContent();
            if (reader.Name != "PropertiesPane")
                return;
            string category = reader.GetAttribute("Category");
            if (category != null)
                this.activeCategory = cachedCategory = category;
            reader.Skip();
        }

        private void BuildPanels()
        {
            this.SuspendLayout();
            // Resumed even when an edit control fails to build: the pane lays itself out again at the next selection.
            try
            {
                this.BuildPanelsOfSelectedObject();
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        private void BuildPanelsOfSelectedObject()
        {
            // Old panels are removed and disposed before new ones are built, and the selection is
            // cleared without raising SelectedPropertyChanged.
            foreach (PropertyEditPanel panel in this.panels)
            {
                this.body.Controls.Remove(panel);
                panel.Dispose();
            }
            this.panels.Clear();
            this.selectedProperty = null;
            if (this.selectedObject != null)
            {
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.selectedObject))
                {
                    DesignerVisibleAttribute visible = (DesignerVisibleAttribute)property.Attributes[typeof(DesignerVisibleAttribute)];
                    // Browsable as the property's own declaration says: an override (a For Each step's Collection) shows
                    // unless it is marked hidden itself, whatever the overridden property says.
                    PropertyInfo declaration = property.ComponentType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    // Without a public instance declaration on the component type itself, the
                    // descriptor's merged attributes decide instead.
                    BrowsableAttribute browsable = declaration == null ? (BrowsableAttribute)property.Attributes[typeof(BrowsableAttribute)] : (BrowsableAttribute)Attribute.GetCustomAttribute(declaration, typeof(BrowsableAttribute), false);
                    // A missing Browsable or DesignerVisible attribute counts as visible.
                    if ((browsable == null || browsable.Browsable) && (visible == null || visible.Visible))
                        properties.Add(property);
                }
                // Properties without Sortable get int.MaxValue and go last; List.Sort is not
                // stable, so properties with equal Order may change places.
                properties.Sort((a, b) => Order(a).CompareTo(Order(b)));
                foreach (PropertyDescriptor property in properties)
                {
                    PropertyEditPanel panel = new PropertyEditPanel(this.selectedObject, property, this.ServiceProvider);
                    // A handler may turn the read-only flag either way.
                    QueryPropertyReadOnlyEventArgs query = new QueryPropertyReadOnlyEventArgs(property.Name, property.IsReadOnly);
                    this.QueryPropertyReadOnly?.Invoke(this, query);
                    panel.EditControl.ReadOnly = query.IsReadOnly;
                    panel.EditControl.ValueChanged += this.HandleValueChanged;
                    EditPanelControlBase control = panel.EditControl as EditPanelControlBase;
                    if (control != null)
                        control.SelectNextPropertyRequested += (s, e) => this.SelectNextProperty();
                    // Focus entering a panel makes it the selected property.
                    panel.Enter += (s, e) => this.SelectedProperty = (PropertyEditPanel)s;
                    this.panels.Add(panel);
                }
                ReadOnlyCollection<string> categories = this.Categories;
                // The wanted category is kept if the new object has it, else the first category,
                // or null when there are none: wanted Data with Misc and Layout gives Misc.
                string wanted = this.StaticallyCacheSelectedCategory ? cachedCategory : this.activeCategory;
                this.activeCategory = categories.Contains(wanted) ? wanted : categories.Count > 0 ? categories[0] : null;
            }
            this.message.Visible = this.selectedObject == null;
            this.body.Visible = this.selectedObject != null;
            // Arranged first, then the dependency pass enables or disables panels by the new
            // object's values.
            this.ArrangePanels();
            this.UpdateDependencies();
        }

        private static int Order(PropertyDescriptor property)
        {
            SortableAttribute sortable = (SortableAttribute)property.Attributes[typeof(SortableAttribute)];
            return sortable == null ? int.MaxValue : sortable.Order;
        }

        private void ArrangePanels()
        {
            // Rebuilds body and the category strip from scratch each time, so it can follow any
            // change of overrides, category or header style.
            this.body.SuspendLayout();
            this.body.Controls.Clear();
            bool group = this.GroupByCategory;
            this.categoryStrip.Items.Clear();
            if (group)
                foreach (string category in this.Categories)
                {
                    ToolStripButton button = new ToolStripButton(category) { Checked = category == this.activeCategory };
                    string name = category;
                    // Each button goes through ActiveCategory, which ignores a click on the
                    // current category.
                    button.Click += (s, e) => this.ActiveCategory = name;
                    this.categoryStrip.Items.Add(button);
                }
            // The strip shows only with two or more categories; with one, its panels still show
            // because it is the active one.
            this.categoryStrip.Visible = group && this.categoryStrip.Items.Count > 1;
            foreach (PropertyEditPanel panel in this.panels)
            {
                bool shown;
                // A name with no override is shown.
                if (!this.visibleOverrides.TryGetValue(panel.PropertyInfo.Name, out shown))
                    shown = true;
                // In grouped mode only panels of the active category go into body; otherwise every
                // shown panel does.
                if (shown && (!group || panel.Category == this.activeCategory))
                    this.body.Controls.Add(panel);
            }
            this.body.ResumeLayout();
        }

        /// <summary>
        /// A panel is enabled only when every PropertyDependency on it is met; with one on Id
        /// requiring NonEmptyGuid, it stays disabled while Id is Guid.Empty. The value is read from
        /// the object through a fresh descriptor lookup, not from the other panel's control, and a
        /// name the object lacks counts as met.
        /// </summary>
        private void UpdateDependencies()
        {
            foreach (PropertyEditPanel panel in this.panels)
            {
                bool met = true;
                foreach (Attribute attribute in panel.PropertyInfo.Attributes)
                {
                    PropertyDependencyAttribute dependency = attribute as PropertyDependencyAttribute;
                    if (dependency == null)
                        continue;
                    PropertyDescriptor other = TypeDescriptor.GetProperties(this.selectedObject)[dependency.PropertyName];
                    PropertyEditPanel otherPanel = this.GetProperty(dependency.PropertyName);
                    // The other property counts as valid when it has no panel or its panel lists
                    // no ExternalErrorsEx; plain ExternalErrors text does not count.
                    bool valid = otherPanel == null || otherPanel.ExternalErrorsEx == null || otherPanel.ExternalErrorsEx.Count == 0;
                    if (other != null && !dependency.IsMetBy(other.GetValue(this.selectedObject), valid))
                        met = false;
                }
                panel.Enabled = met;
            }
        }

        private void HandleValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Re-evaluated before listeners run, so they already see the panels' updated enabled
            // state.
            this.UpdateDependencies();
            this.PropertyValueChanged?.Invoke(sender, e);
        }

        /// <summary>Asks whether a property is to be shown read only; a handler sets IsReadOnly.</summary>
        public class QueryPropertyReadOnlyEventArgs : EventArgs
        {
            public QueryPropertyReadOnlyEventArgs(string propertyName, bool isReadOnly)
            {
                this.PropertyName = propertyName;
                // Starts at the descriptor's own read-only flag, which a handler may change.
                this.IsReadOnly = isReadOnly;
            }

            public string PropertyName { get; private set; }

            public bool IsReadOnly { get; set; }
        }

        /// <summary>A category is about to be shown; Cancel keeps the current one.</summary>
        public class SelectingCategoryArgs : CancelEventArgs
        {
            public SelectingCategoryArgs(string category, object selectedObject)
            {
                this.Category = category;
                // The object is passed along so a handler can judge the category by what is
                // selected.
                this.SelectedObject = selectedObject;
            }

            public string Category { get; private set; }

            public object SelectedObject { get; private set; }
        }
    }
}
