using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// An activity type as the toolbox offers it: a designer proxy (ProxyFor) with the name,
    /// description and categories its attributes give; DesignerVisible(false) hides it (the
    /// type's own visibility attribute over its base's).
    /// </summary>
    public class ActivityTypeInfo
    {
        public ActivityTypeInfo(Type type)
        {
            this.Type = type;
            AttributeCollection attributes = TypeDescriptor.GetAttributes(type);
            DisplayNameAttribute name = (DisplayNameAttribute)attributes[typeof(DisplayNameAttribute)];
            this.DisplayName = name == null || string.IsNullOrEmpty(name.DisplayName) ? type.Name : name.DisplayName;
            this.Description = ((DescriptionAttribute)attributes[typeof(DescriptionAttribute)]).Description;
            DesignerVisibleAttribute visible = AttributeHelper.GetAttribute<DesignerVisibleAttribute>(type, true);
            this.IsVisible = visible == null || visible.Visible;
            List<string> categories = new List<string>();
            foreach (CategoryAttribute category in type.GetCustomAttributes(typeof(CategoryAttribute), true))
                categories.Add(category.Category);
            this.Categories = categories;
            MetadataAttribute metadata = (MetadataAttribute)attributes[typeof(MetadataAttribute)];
            this.Metadata = metadata == null ? new string[0] : metadata.Metadata;
        }

        public Type Type { get; private set; }

        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        public bool IsVisible { get; private set; }

        public IEnumerable<string> Categories { get; private set; }

        /// <summary>The search tags (metadata) the type's attribute gives; none without one.</summary>
        public string[] Metadata { get; private set; }

        /// <summary>What the toolbox item carries: the proxy type's name.</summary>
        public string DataKey
        {
            get { return this.Type.AssemblyQualifiedName; }
        }

        public string ImageKey
        {
            get { return this.Type.FullName; }
        }

        /// <summary>Adds an item of the type, with its tags, to the end of the toolbox's category of the name (made when it has none).</summary>
        public IToolboxItem AddToToolbox(ActivityToolbox toolbox, string category)
        {
            IToolboxCategory target = toolbox.Categories.FirstOrDefault(c => c != toolbox.FrequentlyUsedCategory && c.Name == category);
            if (target == null)
                toolbox.AddCategory(target = new ActivityToolboxCategory(toolbox, category, string.Empty, !toolbox.AutoCollapseMode));
            IToolboxItem item = new ActivityToolboxItem(toolbox, this.DisplayName, this.DataKey, this.Description, category, this.ImageKey, this.Metadata);
            ((ToolboxCategory)target).AddItem(item, -1);
            return item;
        }

        /// <summary>The activity types of the assembly: its public, creatable designer proxies (ProxyFor, their own or a base's) that carry a display name.</summary>
        public static IEnumerable<ActivityTypeInfo> GetActivityTypes(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
                if (!type.IsAbstract && typeof(IActivityProxyEx).IsAssignableFrom(type)
                    && type.IsDefined(typeof(ProxyForAttribute), true) && type.IsDefined(typeof(DisplayNameAttribute), true) && type.GetConstructor(Type.EmptyTypes) != null)
                    yield return new ActivityTypeInfo(type);
        }
    }

    /// <summary>
    /// The designer's toolbox of activities: the frequently used ones first, then the activity
    /// types registered with it, in one category of all activities or, when the options allow
    /// several, in the categories the types name.
    /// </summary>
    public class ActivityToolbox : Toolbox, IActivityToolbox, ISupportEditMenu, IToolbox
    {
        private readonly Dictionary<string, ActivityTypeInfo> activityTypes = new Dictionary<string, ActivityTypeInfo>();
        private ActivityToolboxFrequentlyUsedCategory frequentlyUsedCategory;

        /// <summary>The toolbox the window shows (the window is the toolbox itself).</summary>
        public ActivityToolbox Toolbox
        {
            get { return this; }
        }

        /// <summary>
        /// Reads a toolbox layout (the reader on its Toolbox element or before it): its Category
        /// elements (Name, Expanded) in order, each with the Item elements (Name, DataKey) of its
        /// activities. Items of types not registered are passed over; the frequently used category
        /// stays as it is.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            this.SuspendLayoutUpdates();
            try
            {
                foreach (IToolboxCategory category in new List<IToolboxCategory>(this.Categories))
                    if (category != this.frequentlyUsedCategory)
                        this.RemoveCategory(category);
                if (!this.Categories.Contains(this.FrequentlyUsedCategory))
                    this.AddCategory(this.FrequentlyUsedCategory);
                reader.MoveToContent();
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }
                reader.ReadStartElement("Toolbox");
                reader.MoveToContent();
                while (reader.IsStartElement("Category"))
                {
                    string name = reader.GetAttribute("Name");
                    ToolboxCategory category = new ActivityToolboxCategory(this, name, string.Empty, reader.GetAttribute("Expanded") != "false");
                    this.AddCategory(category);
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement();
                        reader.MoveToContent();
                        while (reader.IsStartElement("Item"))
                        {
                            ActivityTypeInfo info;
                            if (this.activityTypes.TryGetValue(reader.GetAttribute("DataKey") ?? string.Empty, out info))
                                category.AddItem(this.CreateItem(reader.GetAttribute("Name") ?? info.DisplayName, info.DataKey, info.Description, name, info.ImageKey), -1);
                            reader.Skip();
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement();
                    }
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }
            finally
            {
                this.FrequentlyUsedCategory.UpdateItems();
                this.ResumeLayoutUpdates(true);
            }
        }

        /// <summary>The categories start collapsed and open one at a time.</summary>
        public bool AutoCollapseMode { get; set; }

        /// <summary>All activities stand in one category (the options allow no others).</summary>
        public bool UseOneMasterCategory
        {
            get { return !WFSettings.Current.AllowMultipleToolboxCategories; }
        }

        /// <summary>Set while RestoreDefault fills the toolbox.</summary>
        public bool RestoringDefaultLayout { get; private set; }

        /// <summary>The text the shown activities must contain; empty shows them all.</summary>
        public string FilterText { get; set; }

        public bool IsFilterApplied
        {
            get { return !string.IsNullOrEmpty(this.FilterText); }
        }

        public ActivityToolboxFrequentlyUsedCategory FrequentlyUsedCategory
        {
            get
            {
                if (this.frequentlyUsedCategory == null)
                {
                    this.frequentlyUsedCategory = new ActivityToolboxFrequentlyUsedCategory(this);
                    this.frequentlyUsedCategory.CreateToolboxItem += this.CreateFrequentlyUsedItem;
                }
                return this.frequentlyUsedCategory;
            }
        }

        /// <summary>The registered activity types whose name holds the text (case ignored).</summary>
        public IEnumerable<ActivityTypeInfo> GetFilteredActivityList(string filterText)
        {
            return this.activityTypes.Values.Where(info => info.DisplayName.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public void RegisterActivityTypeInfo(ActivityTypeInfo info)
        {
            this.activityTypes[info.DataKey] = info;
        }

        public void UnregisterActivityTypeInfo(ActivityTypeInfo info)
        {
            this.activityTypes.Remove(info.DataKey);
        }

        /// <summary>The activity type an item's data key names (the registered one, else the type the name loads).</summary>
        public Type GetData(string dataKey)
        {
            ActivityTypeInfo info;
            return this.activityTypes.TryGetValue(dataKey, out info) ? info.Type : Type.GetType(dataKey);
        }

        /// <summary>An item of the categories other than the frequently used one that carries the key.</summary>
        public IToolboxItem GetItemRepresentingDataKey(string dataKey)
        {
            foreach (IToolboxCategory category in this.Categories)
                if (category != this.frequentlyUsedCategory)
                    foreach (IToolboxItem item in category.Items)
                        if (item.DataKey == dataKey)
                            return item;
            return null;
        }

        /// <summary>
        /// Puts the toolbox back to its default: the frequently used category (emptied unless
        /// keepFrequentlyUsed) and every visible registered activity type.
        /// </summary>
        public void RestoreDefault(bool keepFrequentlyUsed)
        {
            this.SuspendLayoutUpdates();
            this.RestoringDefaultLayout = true;
            try
            {
                foreach (IToolboxCategory category in new List<IToolboxCategory>(this.Categories))
                    if (category != this.frequentlyUsedCategory || !keepFrequentlyUsed)
                        this.RemoveCategory(category);
                if (!keepFrequentlyUsed)
                    this.frequentlyUsedCategory = null;
                if (!this.Categories.Contains(this.FrequentlyUsedCategory))
                    this.AddCategory(this.FrequentlyUsedCategory);
                List<ActivityTypeInfo> types = new List<ActivityTypeInfo>(this.activityTypes.Values);
                types.Sort((x, y) => string.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCulture));
                foreach (ActivityTypeInfo info in types)
                {
                    if (!info.IsVisible)
                        continue;
                    List<string> categories = new List<string>(info.Categories);
                    if (this.UseOneMasterCategory || categories.Count == 0)
                        categories = new List<string> { Resources.Toolbox_AllActivities };
                    foreach (string name in categories)
                    {
                        IToolboxCategory category = null;
                        foreach (IToolboxCategory existing in this.Categories)
                            if (existing != this.frequentlyUsedCategory && existing.Name == name)
                                category = existing;
                        if (category == null)
                            this.AddCategory(category = new ActivityToolboxCategory(this, name, string.Empty, !this.AutoCollapseMode));
                        ((ToolboxCategory)category).AddItem(this.CreateItem(info.DisplayName, info.DataKey, info.Description, name, info.ImageKey), -1);
                    }
                }
            }
            finally
            {
                this.RestoringDefaultLayout = false;
                this.FrequentlyUsedCategory.UpdateItems();
                this.ResumeLayoutUpdates(true);
            }
        }

        /// <summary>The frequently used category shows a copy of the item that carries the key.</summary>
        private void CreateFrequentlyUsedItem(object sender, ActivityToolboxFrequentlyUsedCategory.CreateToolboxItemEventArgs e)
        {
            IToolboxItem source = this.GetItemRepresentingDataKey(e.DataKey);
            if (source == null)
                return;
            e.Value = this.CreateItem(source.Name, source.DataKey, source.Description, this.frequentlyUsedCategory.Name, source.ImageKey);
            e.Handled = true;
        }

        protected override IToolboxItem CreateItem(string name, string dataKey, string description, string category, string imageKey)
        {
            return new ActivityToolboxItem(this, name, dataKey, description, category, imageKey);
        }

        /// <summary>Brings the toolbox window to the front and gives it the keyboard.</summary>
        public void FocusFilter()
        {
            DUIManager.Instance.Form.Activate(this);
            this.Focus();
        }

        // The edit menu on the toolbox deletes the selected category or item; the toolbox keeps no
        // undo history, clipboard or multiple selection.
        public bool CanDelete()
        {
            return this.SelectedMember != null && this.SelectedMember.CanDelete;
        }

        public void Delete()
        {
            if (!this.CanDelete())
                return;
            IToolboxItem item = this.SelectedMember as IToolboxItem;
            if (item == null)
                this.RemoveCategory((IToolboxCategory)this.SelectedMember);
            else
                ((ToolboxCategory)this.Categories.First(c => c.Items.Contains(item))).Delete(item, true);
            this.SelectedMember = null;
            this.Invalidate();
        }

        public bool CanUndo() { return false; }

        public bool CanRedo() { return false; }

        public bool CanCut() { return false; }

        public bool CanCopy() { return false; }

        public bool CanPaste() { return false; }

        public bool CanSelectAll() { return false; }

        public void Undo() { }

        public void Redo() { }

        public void Cut() { }

        public void Copy() { }

        public void Paste() { }

        public void SelectAll() { }
    }
}
