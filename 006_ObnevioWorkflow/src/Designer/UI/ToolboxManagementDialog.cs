/*
 * Shows a modal dialog for managing the activity toolbox. The left list holds assemblies and the
 * right holds checkable activity types grouped by toolbox category. Initialize builds both lists
 * from the toolbox, the known assembly names and the registered type infos. Import, remove,
 * rename, metadata edits and check changes are only recorded in pending lists and maps.
 * ApplyChanges later writes those lists into the toolbox and the caller's assembly collection.
 * Import depends on a handler of ResolveActivityTypes to turn an assembly name into type infos,
 * and OnClosing can keep the dialog open after OK if the user cancels the change summary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// The form is also its own sorter for the activity list. ListView.ListViewItemSorter takes the
    /// non-generic IComparer, so both interfaces are implemented, and the non-generic one forwards
    /// to the generic one.
    /// </summary>
    public class ToolboxManagementDialog : Form, IComparer<ListViewItem>, System.Collections.IComparer
    {
        // Data
        private Dictionary<ListViewItem, List<ActivityTypeItem>> assemblyToItemsMapping = new Dictionary<ListViewItem, List<ActivityTypeItem>>();
        /// <summary>
        /// Maps each activity row to the ListViewGroup it belongs to. The group is reassigned
        /// whenever rows are re-added to the list, and its Header is the category name used when
        /// the row is added to the toolbox.
        /// </summary>
        private Dictionary<ActivityTypeItem, ListViewGroup> itemToGroupMapping = new Dictionary<ActivityTypeItem, ListViewGroup>();

        /// <summary>
        /// Rows whose display text changed. Each row is added at most once because every add is
        /// guarded by Contains. Entries are ignored in ApplyChanges and ShowSummary when the row is
        /// also in itemsRemoved.
        /// </summary>
        private List<ActivityTypeItem> itemsRenamed = new List<ActivityTypeItem>();
        /// <summary>
        /// Rows whose metadata was edited or reset, kept unique the same way as itemsRenamed.
        /// </summary>
        private List<ActivityTypeItem> itemsWithChangedMetadata = new List<ActivityTypeItem>();

        // The following items will not be updated unless OK is pressed.
        private List<ActivityTypeItem> itemsAdded = new List<ActivityTypeItem>();
        /// <summary>
        /// Rows that already had a toolbox item and were unchecked. ApplyChanges deletes their
        /// toolbox items, and they take precedence over renames and metadata edits.
        /// </summary>
        private List<ActivityTypeItem> itemsRemoved = new List<ActivityTypeItem>();
        /// <summary>
        /// Type infos to register with the toolbox, filled by import. A later re-import cancels a
        /// pending unregister instead of adding here, and Remove_Click takes entries back out.
        /// </summary>
        private List<ActivityTypeItem> itemsToRegister = new List<ActivityTypeItem>();
        private List<ActivityTypeItem> itemsToUnregister = new List<ActivityTypeItem>();
        /// <summary>
        /// Assembly rows created by import whose names ApplyChanges adds to the caller's collection
        /// unless an equal name is already there.
        /// </summary>
        private List<ListViewItem> assembliesAdded = new List<ListViewItem>();
        private List<ListViewItem> assembliesRemoved = new List<ListViewItem>();
        /// <summary>
        /// Existing assembly rows re-imported from a file, mapped to the newly read name.
        /// ApplyChanges swaps the row's Tag name for this value in the caller's collection.
        /// </summary>
        private Dictionary<ListViewItem, System.Reflection.AssemblyName> assembliesUpdated = new Dictionary<ListViewItem, System.Reflection.AssemblyName>();

        // Lock certain assemblies (e.g. CommonBase) from being removed.
        private List<ListViewItem> requiredAssemblyItems = new List<ListViewItem>();

        // Special items
        private ListViewItem allAssembliesItem;

        // Designer support
        private System.ComponentModel.IContainer components = null;
        
        private Button uxCancel;
        private Button uxOK;
        private FlickerFreeListView uxAssemblies;
        private ColumnHeader uxAssemblyName;
        private ColumnHeader uxAssemblyVersion;
        private ColumnHeader uxLocation;
        private Button uxImport;
        private Button uxDownload;
        private Button uxRemove;
        private FlickerFreeListView uxActivityTypes;
        private ColumnHeader uxDisplayName;
        private ColumnHeader uxType;
        private ColumnHeader uxMetadata;
        private System.Windows.Forms.Label uxActivitiesLabel;
        private System.Windows.Forms.Label uxAssembliesLabel;
        private Button uxResetItem;
        private Button uxEditMetadata;
        private Button uxRename;
        private ImageList uxImageList;
        private System.Windows.Forms.Label uxNoAssemblySelectedLabel;
        private LfTextBox uxError;
        private Button uxHelp;
        private RtlSplitContainer uxSplitContainer;

        /// <summary>
        /// Topic passed to LfHelpProvider by both the F1 and Help button paths.
        /// </summary>
        string helpTopic = "Toolbox";

        public ToolboxManagementDialog()
        {
            // Required designer support
            InitializeComponent();
        }

        /// <summary>
        /// Raised once per imported assembly name. The handler must set Handled and fill Value,
        /// Error or Exception, and an unhandled request imports nothing.
        /// </summary>
        public event EventHandler<ResolveActivityTypesEventArgs> ResolveActivityTypes;

        /// <summary>
        /// Expects a fresh dialog. The two mapping tables are cleared, but the list views,
        /// requiredAssemblyItems and the pending lists are not, so a second call would duplicate
        /// rows.
        /// </summary>
        public void Initialize(ActivityToolbox toolbox, System.Collections.ObjectModel.ReadOnlyCollection<System.Reflection.AssemblyName> assemblies, System.Collections.ObjectModel.ReadOnlyDictionary<string, ActivityTypeInfo> activityTypes, System.Collections.ObjectModel.ReadOnlyCollection<System.Reflection.AssemblyName> requiredAssemblies)
        {
            // Reset
            assemblyToItemsMapping.Clear();
            // The all-assemblies row has a null Tag. FindAssemblyItem skips it for that reason,
            // and adding it to requiredAssemblyItems keeps the Remove button disabled while it is
            // selected.
            itemToGroupMapping.Clear();

            // Initialize assemblies
            allAssembliesItem = new ListViewItem(Resources.Toolbox_AllAssemblies);
            // The two empty sub-items fill the version and location columns so the row has the
            // same three columns as real assembly rows.
            allAssembliesItem.SubItems.Add(String.Empty);
            allAssembliesItem.SubItems.Add(String.Empty);
            // Every activity row is also added to the all-assemblies list, which is what the
            // activity list shows when that row is selected.
            uxAssemblies.Items.Add(allAssembliesItem);
            // Marks this row and the required assemblies as locked against removal.
            requiredAssemblyItems.Add(allAssembliesItem);
            assemblyToItemsMapping.Add(allAssembliesItem, new List<ActivityTypeItem>());
            // Each known assembly gets a row tagged with its AssemblyName and an empty type list,
            // which types are added to below.
            foreach (System.Reflection.AssemblyName assemblyName in assemblies)
            {
                ListViewItem newItem = CreateAssemblyItem(assemblyName);
                uxAssemblies.Items.Add(newItem);
                if (requiredAssemblies.Contains(assemblyName))
                {
                    requiredAssemblyItems.Add(newItem);
                }
                assemblyToItemsMapping.Add(newItem, new List<ActivityTypeItem>());
            }

            // Initialize activity types
            List<string> seenTypes = new List<string>(activityTypes.Keys);
            // Starts with every registered type key. Every key found in a visible,
            // non-frequently-used category is crossed off, and whatever is left becomes an
            // unchecked row further down.
            foreach (ToolboxCategory category in toolbox.Categories)
            {
                // Hidden categories and the frequently used category are skipped before their
                // items are examined. A type that only appears there therefore stays in seenTypes
                // and is offered as not yet added.
                if (!category.Visible || category == toolbox.FrequentlyUsedCategory) continue;
                // The category name is used as both key and header, and ProcessTypes and
                // ApplyChanges later match on the header.
                ListViewGroup group = new ListViewGroup(category.Name, category.Name);
                // Groups are created here even when no item in the category passes the visibility
                // check.
                uxActivityTypes.Groups.Add(group);
                foreach (IToolboxItem toolboxItem in category.Items)
                {
                    // The key is crossed off before the visibility check, so a toolbox item for a
                    // hidden or unknown type gets no row at all, not even an unchecked one.
                    seenTypes.Remove(toolboxItem.DataKey);
                    // Skips keys with no registered info, a null info, or an info marked not
                    // visible.
                    if (!activityTypes.ContainsKey(toolboxItem.DataKey) || activityTypes[toolboxItem.DataKey] == null || !activityTypes[toolboxItem.DataKey].IsVisible) continue;

                    ActivityTypeItem item = CreateActivityTypeItem(activityTypes[toolboxItem.DataKey]);
                    // The row shows the toolbox item's current name, which may differ from
                    // TypeInfo.DisplayName. ResetItem_Click compares against DisplayName to undo a
                    // custom name.
                    item.Text = toolboxItem.Name; // use the custom name
                    // Checked rows with a ToolboxItem are existing toolbox entries, and unchecking
                    // one later queues it for removal in ActivityTypes_ItemChecked.
                    item.Checked = true;
                    item.ToolboxItem = toolboxItem;
                    if (toolboxItem is IActivityToolboxItem)
                    {
                        // Copies the toolbox item's metadata into an array owned by the row, so
                        // edits made in the dialog do not touch the toolbox until ApplyChanges.
                        item.Metadata = ((IActivityToolboxItem)toolboxItem).Metadata.ToArray();
                    }

                    // A type from an assembly with no row still appears under the all-assemblies
                    // row, but under no specific assembly.
                    ListViewItem assemblyItem = FindAssemblyItem(activityTypes[toolboxItem.DataKey].Type);
                    if (assemblyItem != null)
                    {
                        assemblyToItemsMapping[assemblyItem].Add(item);
                    }
                    assemblyToItemsMapping[allAssembliesItem].Add(item);
                    // Add throws if the same row object were mapped twice. Each row is created
                    // fresh here, so every key is unique.
                    itemToGroupMapping.Add(item, group);
                }
            }

            // Initialize remaining unknown types (ones that are not installed but are represented in the toolbox)
            List<ActivityTypeInfo> unknownTypeInfos = new List<ActivityTypeInfo>();
            // seenTypes now holds only keys that had no row created in the category loop.
            foreach (string seenType in seenTypes)
            {
                if (activityTypes[seenType].IsVisible)
                    unknownTypeInfos.Add(activityTypes[seenType]);
            }
            // These rows start unchecked with no toolbox item, so checking one queues it in
            // itemsAdded.
            ProcessTypes(unknownTypeInfos);

            // Visual stuff
            uxAssemblies.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            uxActivityTypes.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            // Selecting the all-assemblies row makes Assemblies_SelectedIndexChanged fill the
            // activity list with every row.
            allAssembliesItem.Selected = true;

            // In multi-category mode the list keeps insertion order within groups. Otherwise rows
            // are sorted by their text through the Compare methods below.
            if (!WFSettings.Current.AllowMultipleToolboxCategories)
            {
                // Assigning a sorter makes the ListView sort its items by it.
                uxActivityTypes.ListViewItemSorter = this;
            }
        }

        /// <summary>
        /// Must be called with the same toolbox the dialog was initialized from. The caller's
        /// assemblies collection is changed in place. The steps run in a fixed order: registration,
        /// new toolbox items, renames and metadata, deletions, assembly names, then frequently used
        /// cleanup.
        /// </summary>
        public void ApplyChanges(ActivityToolbox toolbox, ICollection<System.Reflection.AssemblyName> assemblies)
        {
            // Register new types
            foreach (ActivityTypeItem item in itemsToRegister)
            {
                // Registration comes before the add loop, which calls AddToToolbox on these same
                // type infos.
                toolbox.RegisterActivityTypeInfo(item.TypeInfo);
            }
            foreach (ActivityTypeItem item in itemsToUnregister)
            {
                toolbox.UnregisterActivityTypeInfo(item.TypeInfo);
            }

            // Add new items to toolbox
            foreach (ActivityTypeItem item in itemsAdded)
            {
                // The new toolbox item is placed in the category named by the row's group header.
                // Storing it on the row at 167 lets the rename and metadata loops below also reach
                // rows that were just added.
                Obnevio.UI.Toolbox2.IToolboxItem toolboxItem = item.TypeInfo.AddToToolbox(toolbox, itemToGroupMapping[item].Header);
                item.ToolboxItem = toolboxItem;
            }

            // Update existing toolbox items
            foreach (ActivityTypeItem item in itemsRenamed)
            {
                // Rows queued for deletion and rows that never got a toolbox item are not renamed.
                if (!itemsRemoved.Contains(item) && item.ToolboxItem != null)
                {
                    item.ToolboxItem.Name = item.Text;
                }
            }

            foreach (ActivityTypeItem item in itemsWithChangedMetadata)
            {
                // Metadata is replaced wholesale, clearing the set and then adding the row's
                // array, but only for activity toolbox items with non-null metadata.
                if (!itemsRemoved.Contains(item) && item.ToolboxItem is Obnevio.Workflow.ComponentModel.IActivityToolboxItem && item.Metadata != null)
                {
                    ((Obnevio.Workflow.ComponentModel.IActivityToolboxItem)item.ToolboxItem).Metadata.Clear();
                    ((Obnevio.Workflow.ComponentModel.IActivityToolboxItem)item.ToolboxItem).Metadata.UnionWith(item.Metadata);
                }
            }

            // Delete toolbox items
            foreach (ActivityTypeItem item in itemsRemoved)
            {
                // A row is deleted from every category whose Name equals the toolbox item's
                // Category.
                if (item.ToolboxItem != null)
                {
                    foreach (IToolboxCategory toolboxCategory in toolbox.Categories)
                    {
                        if (item.ToolboxItem.Category == toolboxCategory.Name)
                        {
                            ((ToolboxCategory)toolboxCategory).Delete(item.ToolboxItem, true);
                        }
                    }
                }
            }

            // Add new assemblies
            foreach (ListViewItem assemblyItem in assembliesAdded)
            {
                System.Reflection.AssemblyName assemblyName = (System.Reflection.AssemblyName)assemblyItem.Tag;
                // IsIn prevents adding a name the caller's collection already has.
                if (!assemblyName.IsIn(assemblies))
                {
                    assemblies.Add(assemblyName);
                }
            }

            // Remove old assemblies
            foreach (ListViewItem assemblyItem in assembliesRemoved)
            {
                // The name removed is the row's Tag, which is the one read at import or given to
                // Initialize.
                assemblies.Remove((System.Reflection.AssemblyName)assemblyItem.Tag);
            }

            //Update assemblies
            foreach (var kvp in assembliesUpdated)
            {
                // The row's Tag still holds the old name. The old name is removed and the newly
                // imported name is added in its place.
                var assemblyName = (System.Reflection.AssemblyName)kvp.Key.Tag;
                assemblies.Remove(assemblyName);
                assemblies.Add(kvp.Value);
            }

            // Ensure Frequently Used Items Category contains only valid items - hacked around the fact that assembliesRemoved is boxed.
            List<IToolboxItem> frequentlyUsedToBeDeleted = new List<IToolboxItem>();
            // Frequently used items are not tied to rows, so any whose type comes from a removed
            // assembly are found by comparing assembly names.
            foreach (IToolboxItem item in toolbox.FrequentlyUsedCategory.Items)
            {
                // The assembly name comes from the registered data for the item's key.
                System.Reflection.AssemblyName itemAssemblyName = toolbox.GetData(item.DataKey).Assembly.GetName(); // Activity Assembly
                bool foundMatch = false;

                foreach (ListViewItem listItem in assembliesRemoved)
                {
                    // TypeGetter.IsSameAssembly decides equality, the same test used for duplicate
                    // detection during import.
                    if (Obnevio.TypeGetter.IsSameAssembly(itemAssemblyName, (System.Reflection.AssemblyName)listItem.Tag))
                    {
                        foundMatch = true;
                        break;
                    }
                }

                if (foundMatch)
                {
                    // Items are collected first and removed afterwards, because removing inside
                    // the loop would change the collection being enumerated.
                    frequentlyUsedToBeDeleted.Add(item);
                }
            }

            // Remove frequently used items
            foreach (IToolboxItem item in frequentlyUsedToBeDeleted)
            {
                toolbox.FrequentlyUsedCategory.Remove(item);
            }
        }

        /// <summary>
        /// With OK, a summary of pending changes is shown. Choosing Cancel there cancels the close,
        /// so the dialog stays open with every recorded change intact.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Summary for Yes/No
            if (DialogResult == DialogResult.OK && ShowSummary() == DialogResult.Cancel) e.Cancel = true;
        }

        /// <summary>
        /// Builds a row for one type. Column 0 is the display name, column 1 the metadata text and
        /// column 2 the full type name, matching the designer's column order.
        /// </summary>
        private ActivityTypeItem CreateActivityTypeItem(ActivityTypeInfo activityType)
        {
            ActivityTypeItem result = new ActivityTypeItem(activityType.DisplayName);
            // The empty sub-item must exist before the Metadata setter runs, because the setter
            // writes into SubItems[1].
            result.SubItems.Add(String.Empty);
            result.SubItems.Add(activityType.Type.FullName);
            result.ImageKey = activityType.ImageKey;
            result.ToolTipText = activityType.Description;
            result.TypeInfo = activityType;
            result.Metadata = activityType.Metadata;

            // The image is added to the list's image list under the type's ImageKey. When no image
            // is returned, the key is still set but the row shows no icon.
            Image image = ActivityUIFactory.GetActivityImage(activityType.Type, 1M);
            if (image != null)
            {
                uxImageList.Images.Add(activityType.ImageKey, image);
            }

            return result;
        }

        /// <summary>
        /// The AssemblyName goes into Tag. FindAssemblyItem, ImportAssembly, Remove_Click and
        /// ApplyChanges all read it back from there.
        /// </summary>
        private ListViewItem CreateAssemblyItem(System.Reflection.AssemblyName assemblyName)
        {
            ListViewItem result = new ListViewItem(assemblyName.Name);
            result.SubItems.Add(assemblyName.Version.ToString());
            result.SubItems.Add(Resources.Toolbox_LocalAssembly);
            result.Tag = assemblyName;
            return result;
        }

        /// <summary>
        /// Creates unchecked rows for type infos that have no toolbox item yet and returns every
        /// row it created. In multi-category mode a type gets one row per category, so a type
        /// listing categories "A" and "B" produces two rows, one in each group. A type with no
        /// categories produces none.
        /// </summary>
        private ActivityTypeItem[] ProcessTypes(IEnumerable<ActivityTypeInfo> typeInfos)
        {
            List<ActivityTypeItem> results = new List<ActivityTypeItem>();
            foreach (ActivityTypeInfo typeInfo in typeInfos)
            {
                IEnumerable<string> userSelectableCategories;
                if (WFSettings.Current.AllowMultipleToolboxCategories)
                {
                    userSelectableCategories = typeInfo.Categories;
                }
                else
                {
                    // In single-category mode every type gets exactly one row, in the group named
                    // by the all-activities resource string.
                    userSelectableCategories = new string[] {Resources.Toolbox_AllActivities};
                }

                foreach (string category in userSelectableCategories)
                {
                    ActivityTypeItem item = CreateActivityTypeItem(typeInfo);
                    item.Checked = false;
                    // A null ToolboxItem marks the row as not yet in the toolbox, which decides
                    // how ActivityTypes_ItemChecked treats a check change.
                    item.ToolboxItem = null;

                    ListViewItem assemblyItem = FindAssemblyItem(typeInfo.Type);
                    if (assemblyItem != null)
                    {
                        assemblyToItemsMapping[assemblyItem].Add(item);
                    }
                    assemblyToItemsMapping[allAssembliesItem].Add(item);

                    // See if there is an existing group for this item
                    foreach (ListViewGroup group in uxActivityTypes.Groups)
                    {
                        // Groups are matched by header text. A category seen for the first time
                        // gets a new group below.
                        if (group.Header == category)
                        {
                            itemToGroupMapping.Add(item, group);
                            break;
                        }
                    }
                    // If no existing group matched, the row has no mapping yet and a group is
                    // created for it.
                    if (!itemToGroupMapping.ContainsKey(item))
                    {
                        // Need to add a new group 
                        ListViewGroup group = new ListViewGroup(category, category);
                        uxActivityTypes.Groups.Add(group);
                        itemToGroupMapping.Add(item, group);
                    }
                    results.Add(item);
                }
            }
            return results.ToArray();
        }

        // Find the list view item that contains activityType or null if not found.
        private ListViewItem FindAssemblyItem(Type activityType)
        {
            // Returns the first row whose tagged name matches the type's assembly, or null. The
            // all-assemblies row has no Tag and is never returned.
            foreach (ListViewItem assemblyItem in assemblyToItemsMapping.Keys)
            {
                System.Reflection.AssemblyName assemblyName = (System.Reflection.AssemblyName)assemblyItem.Tag;
                if (assemblyName != null)
                {
                    if (TypeGetter.IsSameAssembly(assemblyName, activityType.Assembly.GetName()))
                    {
                        return assemblyItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the chosen paths, or null if the user cancels.
        /// </summary>
        private string[] BrowseForActivityAssemblies()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = Resources.Toolbox_Import;
                // Hack to show local folder but still be compatible across all platforms.  If this does not exist, it will just use whatever the last used dialog directory.
                ofd.InitialDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Obnevio\\WF\\Activities");
                // Several assemblies can be imported in one go, and Import_Click processes them in
                // order.
                ofd.Multiselect = true;
                ofd.Filter = CommonWorkflowSR.Files.JoinFileFilters(CommonWorkflowSR.Files.ClassLibraryFileFilter, CommonWorkflowSR.Files.AllFilesFileFilter);
                // FilterIndex is 1-based, so the class library filter is preselected.
                ofd.FilterIndex = 1;
                if (ofd.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
                return ofd.FileNames;
            }
        }

        /// <summary>
        /// Lists the pending additions, removals, renames and metadata changes, and asks for OK or
        /// Cancel. When nothing is pending it returns OK without showing anything.
        /// </summary>
        private DialogResult ShowSummary()
        {
            System.Text.StringBuilder summary = new System.Text.StringBuilder();

            if (itemsAdded.Count > 0)
            {
                foreach (ActivityTypeItem item in itemsAdded)
                {
                    // Each added row is reported with the category, taken from its group header,
                    // that it will be placed in.
                    summary.AppendLine(String.Format(Resources.Toolbox_ManagementSummary_Added, item.Text, itemToGroupMapping[item].Header));
                }
            }

            if (itemsRemoved.Count > 0)
            {
                foreach (ActivityTypeItem item in itemsRemoved)
                {
                    summary.AppendLine(String.Format(Resources.Toolbox_ManagementSummary_Removed, item.Text));
                }
            }

            if (itemsRenamed.Count > 0)
            {
                foreach (ActivityTypeItem item in itemsRenamed)
                {
                    if (!itemsRemoved.Contains(item)) // only show if not removed
                    {
                        // Renames are not applied yet, so the old name is still on the toolbox
                        // item. For rows not yet in the toolbox, the type's display name is used
                        // instead.
                        string originalName = item.ToolboxItem != null ? item.ToolboxItem.Name : item.TypeInfo.DisplayName;
                        summary.AppendLine(String.Format(Resources.Toolbox_ManagementSummary_Renamed, originalName, item.Text));
                    }
                }
            }
            if (itemsWithChangedMetadata.Count > 0)
            {
                foreach (ActivityTypeItem item in itemsWithChangedMetadata)
                {
                    if (!itemsRemoved.Contains(item)) // only show if not removed
                    {
                        summary.AppendLine(String.Format(Resources.Toolbox_ManagementSummary_MetadataChanged, item.Text));
                    }
                }
            }

            // The intro text is only prepended when at least one change line was written.
            if (summary.Length > 0)
            {
                summary.Insert(0, Resources.Toolbox_ManagementSummary_Intro + Environment.NewLine + Environment.NewLine);
                return LfMessageBox.Show(summary.ToString(), Resources.Toolbox_ManagementSummary, LfMessageBoxConfiguration.OKCancel);
            }
            return DialogResult.OK;
        }

        #region Activity Assemblies

        /// <summary>
        /// Rebuilds the activity list from the selected assembly rows and refreshes the button
        /// states.
        /// </summary>
        private void Assemblies_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refresh states
            bool atLeastOneIsRequired = false;
            foreach (ListViewItem item in uxAssemblies.SelectedItems)
            {
                // The Remove button is disabled if any selected row is required, including the
                // all-assemblies row.
                atLeastOneIsRequired |= requiredAssemblyItems.Contains(item);
            }
            uxRemove.Enabled = uxAssemblies.SelectedItems.Count > 0 && !atLeastOneIsRequired;

            // Refresh activity types
            uxActivityTypes.Items.Clear();
            // When the all-assemblies row is selected, it alone decides the content. Other
            // selected rows are ignored, so no row is added twice.
            if (uxAssemblies.SelectedItems.Contains(allAssembliesItem))
            {
                foreach (ActivityTypeItem item in assemblyToItemsMapping[allAssembliesItem])
                {
                    if (itemToGroupMapping.ContainsKey(item))
                    {
                        // The group is set again each time the row is re-added after Items.Clear,
                        // and only when a group is still recorded for it.
                        item.Group = itemToGroupMapping[item];
                    }
                    uxActivityTypes.Items.Add(item);
                }
            }
            else
            {
                foreach (ListViewItem selectedItem in uxAssemblies.SelectedItems)
                {
                    foreach (ActivityTypeItem item in assemblyToItemsMapping[selectedItem])
                    {
                        if (itemToGroupMapping.ContainsKey(item))
                        {
                            item.Group = itemToGroupMapping[item];
                        }
                        uxActivityTypes.Items.Add(item);
                    }
                }
            }

            // Hide errors
            uxError.Visible = false;

            // Visual stuff
            uxNoAssemblySelectedLabel.Visible = uxAssemblies.SelectedItems.Count == 0;
            if (uxActivityTypes.Items.Count > 0)
            {
                uxActivityTypes.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            // Rename needs exactly one selected row, while metadata editing and reset accept any
            // non-empty selection.
            uxRename.Enabled = uxActivityTypes.SelectedItems.Count == 1;
            uxEditMetadata.Enabled = uxActivityTypes.SelectedItems.Count > 0;
            uxResetItem.Enabled = uxActivityTypes.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Keeps the same button rules as the end of Assemblies_SelectedIndexChanged.
        /// </summary>
        private void ActivityTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            uxRename.Enabled = uxActivityTypes.SelectedItems.Count == 1;
            uxEditMetadata.Enabled = uxActivityTypes.SelectedItems.Count > 0;
            uxResetItem.Enabled = uxActivityTypes.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Handles one assembly name from Import_Click. An existing row is treated as an update.
        /// Otherwise the name is resolved through ResolveActivityTypes, and a new row and unchecked
        /// type rows are created and then checked. Failures are appended to the shared errors
        /// buffer.
        /// </summary>
        private void ImportAssembly(System.Reflection.AssemblyName assemblyName, System.Text.StringBuilder errors)
        {
            // Check already existing assembly
            ListViewItem existingItem = null;
            foreach (ListViewItem item in uxAssemblies.Items)
            {
                // Every row in the assembly list is compared, including the all-assemblies row,
                // whose Tag is null.
                if (TypeGetter.IsSameAssembly((System.Reflection.AssemblyName)item.Tag, assemblyName))
                {
                    existingItem = item;
                    break;
                }
            }
            if (existingItem != null)
            {
                // The indexer replaces any earlier pending update for the same row. No types are
                // resolved on this path.
                assembliesUpdated[existingItem] = assemblyName;
                existingItem.Selected = true;
                return;
            }

            // Nothing is resolved without a name or without a subscriber.
            if (assemblyName != null && ResolveActivityTypes != null)
            {
                ResolveActivityTypesEventArgs args = new ResolveActivityTypesEventArgs(assemblyName);
                ResolveActivityTypes(this, args);

                // Import
                if (args.Handled)
                {
                    if (args.Exception != null)
                    {
                        // The error log entry formats the message and exception. Its Details text
                        // is what gets collected.
                        ErrorLogView.ErrorLogEntry entry = new ErrorLogView.ErrorLogEntry(args.Error, args.Exception.Message, args.Exception);
                        // Entries after the first are separated by a line of equals signs, so
                        // several failed files stay readable in one text box.
                        if (errors.Length > 0)
                        {
                            errors.AppendLine();
                            errors.Append("=============================================");
                            errors.AppendLine();
                        }
                        errors.AppendLine();
                        errors.Append(entry.Details);
                    }
                    else
                    {
                        // Show the warning, if any
                        if (!String.IsNullOrEmpty(args.Error))
                        {
                            DUIManager.Instance.ShowMessageBox(args.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        // An empty or missing type list falls through to the "no activities"
                        // message.
                        if (args.Value != null && args.Value.Count > 0)
                        {
                            // Get actual assembly name for Assembly item
                            System.Reflection.AssemblyName actualAssemblyName = args.Value[0].Type.Assembly.GetName();
                            if (!TypeGetter.IsSameAssembly(actualAssemblyName, assemblyName))
                            {
                                assemblyName = actualAssemblyName;
                                foreach (ListViewItem item in uxAssemblies.Items)
                                {
                                    if (TypeGetter.IsSameAssembly((System.Reflection.AssemblyName)item.Tag, assemblyName))
                                    {
                                        existingItem = item;
                                        break;
                                    }
                                }
                                // If the loaded name matches an existing row, that row is just
                                // selected. Nothing is added and no update is recorded.
                                if (existingItem != null)
                                {
                                    existingItem.Selected = true;
                                    return;
                                }
                            }

                            // Add new assembly
                            ListViewItem assemblyItem = CreateAssemblyItem(assemblyName);
                            uxAssemblies.Items.Add(assemblyItem);
                            assemblyToItemsMapping.Add(assemblyItem, new List<ActivityTypeItem>());

                            // Add new types
                            ActivityTypeItem[] newItems = ProcessTypes(args.Value);
                            foreach (ActivityTypeItem item in newItems)
                            {
                                // If an assembly is deleted and then the user attempts to import that same assembly, then we need to delete it from the unregistered list or the assembly won't be updated.
                                bool foundMatch = false;
                                // Iterates over a copy because the list is changed inside the
                                // loop. A matching pending unregister is cancelled instead of
                                // registering the type again.
                                foreach (ActivityTypeItem itemToUnregister in itemsToUnregister.ToArray())
                                {
                                    if (item.TypeInfo.Type == itemToUnregister.TypeInfo.Type)
                                    {
                                        itemsToUnregister.Remove(itemToUnregister);
                                        foundMatch = true;
                                        break;
                                    }
                                }

                                if (!foundMatch)
                                {
                                    itemsToRegister.Add(item);
                                }
                            }

                            // Show as existing
                            assemblyItem.Selected = true;
                            foreach (ActivityTypeItem item in newItems)
                            {
                                item.Checked = true;
                            }

                            // If an assembly is deleted and then the user attempts to import that same assembly, then we need to delete it from the assemblies removed list or the assembly won't be updated.
                            bool foundMatchAssembly = false;
                            // Also iterates over a copy. A re-import of an assembly removed
                            // earlier in this session cancels that removal instead of queueing an
                            // addition.
                            foreach (ListViewItem listItem in assembliesRemoved.ToArray())
                            {
                                if (TypeGetter.IsSameAssembly((System.Reflection.AssemblyName)listItem.Tag, (System.Reflection.AssemblyName)assemblyItem.Tag))
                                {
                                    assembliesRemoved.Remove(listItem);
                                    foundMatchAssembly = true;
                                    break;
                                }
                            }

                            if (!foundMatchAssembly)
                            {
                                assembliesAdded.Add(assemblyItem);
                            }
                        }
                        else
                        {
                            DUIManager.Instance.ShowMessageBox(String.Format(Resources.Toolbox_NoActivitiesInAssembly, assemblyName.FullName), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the assembly name of each chosen file and imports it. All collected errors are
        /// shown in the red text box at the end.
        /// </summary>
        private void Import_Click(object sender, EventArgs e)
        {
            string[] files = BrowseForActivityAssemblies();
            if (files == null || files.Length == 0) return;
            // Clearing the selection first means only the rows selected during this import remain
            // selected afterwards.
            uxAssemblies.SelectedItems.Clear();

            // Parse file paths
            System.Text.StringBuilder errors = new System.Text.StringBuilder();
            // The loaded assemblies are captured once and used to warn about files whose assembly
            // is already loaded in this process.
            System.Reflection.Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (string activityAssemblyPath in files)
            {
                // An assembly that is already loaded is locked, so warn that it cannot be copied over.
                System.Reflection.AssemblyName assemblyName = null;
                try
                {
                    assemblyName = System.Reflection.AssemblyName.GetAssemblyName(activityAssemblyPath);
                }
                catch (Exception ex)
                {
                    // With several files a failure is only logged, so one bad file does not stop
                    // the rest with a dialog. With a single file the error is shown directly.
                    // Either way the message goes into the errors text.
                    if (files.Length > 1)
                    {
                        ExceptionHandler.DiagnosticException(ex);
                    }
                    else
                    {
                        ShortErrorDialog.ShowDialog(ex);
                    }
                    errors.AppendLine(ex.Message);
                }
                
                // The warning does not stop the import. The file is still passed on to
                // ImportAssembly.
                foreach (System.Reflection.Assembly loadedAssembly in loadedAssemblies)
                {
                    if (TypeGetter.IsSameAssembly(loadedAssembly.GetName(), assemblyName))
                    {
                        // Then we have the assembly loaded and will fail to copy it over.
                        RtlMessageBox.Show(this, String.Format(Resources.Toolbox_CannotUpdateAssembly, assemblyName.FullName), Resources.Toolbox_CannotUpdateAssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                }

                // After a failed read the name is still null. ImportAssembly only raises
                // ResolveActivityTypes for a non-null name.
                ImportAssembly(assemblyName, errors);
            }

            if (errors.Length > 0)
            {
                uxError.Text = errors.ToString();
                // The error text box is placed in front of the activity list, which it shares a
                // panel with.
                uxError.ForeColor = System.Drawing.Color.FromArgb(0xE1, 0, 0x28);
                uxError.Visible = true;
                uxError.BringToFront();
            }
        }

        private void Download_Click(object sender, EventArgs e)
        {
            throw WER.NewNotImplementedException();
        }

        /// <summary>
        /// After confirmation, each selected assembly row is removed from the dialog. Its types are
        /// queued for unregistration and unchecked, and the row is queued for removal from the
        /// caller's collection.
        /// </summary>
        private void Remove_Click(object sender, EventArgs e)
        {
            if (RtlMessageBox.Show(this, Resources.Toolbox_Management_RemoveAssemblyWarning, Resources.Toolbox_Management_RemoveAssemblyWarningTitle,
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The selection is copied first because removing rows from uxAssemblies inside the
                // loop changes SelectedItems.
                System.Collections.ArrayList submissionList = new System.Collections.ArrayList(uxAssemblies.SelectedItems);

                foreach (ListViewItem item in submissionList)
                {
                    List<ActivityTypeItem> types = assemblyToItemsMapping[item];
                    itemsToUnregister.AddRange(types);
                    // Types imported earlier in this session and not yet registered are taken back
                    // out of itemsToRegister.
                    itemsToRegister.RemoveRange(types);
                    foreach (ActivityTypeItem activityTypeItem in types)
                    {
                        // Remove is disabled while the all-assemblies row is selected, so these
                        // rows are the ones shown in the activity list. Unchecking them goes
                        // through ActivityTypes_ItemChecked, which queues existing toolbox items
                        // for deletion and drops pending additions.
                        activityTypeItem.Checked = false;
                        itemToGroupMapping.Remove(activityTypeItem);
                        // The rows are also dropped from the all-assemblies list, so they no
                        // longer appear anywhere in the dialog.
                        assemblyToItemsMapping[allAssembliesItem].Remove(activityTypeItem);
                    }

                    assemblyToItemsMapping.Remove(item);
                    uxAssemblies.Items.Remove(item);
                    assembliesRemoved.Add(item);
                    assembliesAdded.Remove(item);
                    // Any pending addition or update for this row is dropped, and only the removal
                    // remains.
                    assembliesUpdated.Remove(item);
                }
            }

        }
        #endregion

        #region Activity Types

        /// <summary>
        /// Renames the first selected row. The row is recorded only when the rename dialog reports
        /// a change, and the new text is written to the toolbox item in ApplyChanges.
        /// </summary>
        private void Rename_Click(object sender, EventArgs e)
        {
            if (uxActivityTypes.SelectedItems.Count > 0)
            {
                ActivityTypeItem item = (ActivityTypeItem)uxActivityTypes.SelectedItems[0];
                using (RenameDialog form = new RenameDialog())
                {
                    form.Name = item.Text;
                    if (form.ShowDialogRtl(this) == DialogResult.OK && form.HasChanged)
                    {
                        item.Text = form.Name;
                        if (!itemsRenamed.Contains(item)) itemsRenamed.Add(item);
                        uxActivityTypes.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
                    }
                }
            }
        }

        private void EditMetadata_Click(object sender, EventArgs e)
        {
            // With several rows selected the dialog starts empty. The tags entered are merged into
            // each row, while with one row the row's metadata is shown and replaced.
            bool multiselect = uxActivityTypes.SelectedItems.Count > 1;
            using (ToolboxMetadataDialog form = new ToolboxMetadataDialog())
            {
                if (multiselect)
                {
                    form.Metadata = new string[] { };
                    form.Text = Resources.Toolbox_EditingMultipleMetadata;
                }
                else
                {
                    ActivityTypeItem item = (ActivityTypeItem)uxActivityTypes.SelectedItems[0];
                    form.Metadata = item.Metadata;
                    // The dialog's title is used as a format string with the row's text as its
                    // argument.
                    form.Text = String.Format(form.Text, item.Text);
                }

                if (form.ShowDialogRtl(this) == DialogResult.OK)
                {
                    if (multiselect)
                    {
                        foreach (ActivityTypeItem item in uxActivityTypes.SelectedItems)
                        {
                            // Merging only adds tags and never removes them. For example, a row
                            // with {a, b} and dialog tags {b, c} ends up with {a, b, c}.
                            List<string> newMetadata = new List<string>(item.Metadata);
                            foreach (string metadata in form.Metadata)
                            {
                                bool alreadyExists = false;
                                foreach (string existingMetadata in item.Metadata)
                                {
                                    if (existingMetadata == metadata)
                                    {
                                        alreadyExists = true;
                                        break;
                                    }
                                }
                                if (!alreadyExists)
                                {
                                    newMetadata.Add(metadata);
                                }
                            }
                            item.Metadata = newMetadata.ToArray();
                            // Each selected row is marked as changed, even if no new tag was added
                            // to it.
                            if (!itemsWithChangedMetadata.Contains(item)) itemsWithChangedMetadata.Add(item);
                        }
                    }
                    else
                    {
                        ActivityTypeItem item = (ActivityTypeItem)uxActivityTypes.SelectedItems[0];
                        item.Metadata = form.Metadata;
                        if (!itemsWithChangedMetadata.Contains(item)) itemsWithChangedMetadata.Add(item);
                    }
                }
                // The metadata column is resized even when the dialog was cancelled.
                uxActivityTypes.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        /// <summary>
        /// Only the first selected row is reset, even when several are selected.
        /// </summary>
        private void ResetItem_Click(object sender, EventArgs e)
        {
            // Reset selected item to original state
            ActivityTypeItem item = (ActivityTypeItem)uxActivityTypes.SelectedItems[0];
            // Restores the type's own display name, clearing a custom name taken from the toolbox
            // item.
            if (item.Text != item.TypeInfo.DisplayName)
            {
                item.Text = item.TypeInfo.DisplayName; // Reset to original display name.
                if (!itemsRenamed.Contains(item)) itemsRenamed.Add(item);
                uxActivityTypes.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            // Compares contents rather than references, so only a real difference records a
            // metadata change.
            if (!item.Metadata.HasSameContents(item.TypeInfo.Metadata))
            {
                item.Metadata = item.TypeInfo.Metadata;
                if (!itemsWithChangedMetadata.Contains(item)) itemsWithChangedMetadata.Add(item);
                uxActivityTypes.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        /// <summary>
        /// A check change on a row without a toolbox item toggles a pending addition. A check
        /// change on a row with a toolbox item toggles a pending removal, so re-checking it undoes
        /// that removal.
        /// </summary>
        private void ActivityTypes_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ActivityTypeItem item = (ActivityTypeItem)e.Item;
            if (item.ToolboxItem == null)
            {
                if (e.Item.Checked)
                {
                    itemsAdded.Add(item);
                }
                else
                {
                    itemsAdded.Remove(item);
                }
            }
            else 
            {
                if (!e.Item.Checked)
                {
                    itemsRemoved.Add(item);
                }
                else
                {
                    itemsRemoved.Remove(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// Setting Handled before calling base stops Control.OnHelpRequested from passing the
        /// request on to a parent after this form shows its own topic.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            ShowHelp(false);
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }

        private void Help_Click(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            // The last argument selects whether the request is reported as coming from the Help
            // button or from F1.
            Obnevio.Project.LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, fromButton ? Obnevio.Project.HelpEventSource.Button : Obnevio.Project.HelpEventSource.F1, null);
        }

        /// <summary>
        /// Culture-sensitive comparison of the row text. It is only used when the sorter is
        /// assigned in Initialize.
        /// </summary>
        int IComparer<ListViewItem>.Compare(ListViewItem x, ListViewItem y)
        {
            return x.Text.CompareTo(y.Text);
        }

        /// <summary>
        /// ListView calls this non-generic overload. It throws NotSupportedException for anything
        /// that is not a ListViewItem.
        /// </summary>
        int System.Collections.IComparer.Compare(object x, object y)
        {
            if (x is ListViewItem && y is ListViewItem)
            {
                return ((IComparer<ListViewItem>)this).Compare((ListViewItem)x, (ListViewItem)y);
            }
            throw new NotSupportedException();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregisters the form from LfHelpProvider before the designer components are
                // disposed.
                Obnevio.Project.LfHelpProvider.UnregisterControl(this);
                if (components != null)
                {
                    components.Dispose();
                }


            }
            base.Dispose(disposing);
        }
        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolboxManagementDialog));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxAssemblies = new Obnevio.Workflow.Designer.UI.ToolboxManagementDialog.FlickerFreeListView();
            this.uxAssemblyName = new System.Windows.Forms.ColumnHeader();
            this.uxAssemblyVersion = new System.Windows.Forms.ColumnHeader();
            this.uxLocation = new System.Windows.Forms.ColumnHeader();
            this.uxImport = new System.Windows.Forms.Button();
            this.uxDownload = new System.Windows.Forms.Button();
            this.uxRemove = new System.Windows.Forms.Button();
            this.uxActivityTypes = new Obnevio.Workflow.Designer.UI.ToolboxManagementDialog.FlickerFreeListView();
            this.uxDisplayName = new System.Windows.Forms.ColumnHeader();
            this.uxMetadata = new System.Windows.Forms.ColumnHeader();
            this.uxType = new System.Windows.Forms.ColumnHeader();
            this.uxImageList = new System.Windows.Forms.ImageList(this.components);
            this.uxActivitiesLabel = new System.Windows.Forms.Label();
            this.uxAssembliesLabel = new System.Windows.Forms.Label();
            this.uxResetItem = new System.Windows.Forms.Button();
            this.uxEditMetadata = new System.Windows.Forms.Button();
            this.uxRename = new System.Windows.Forms.Button();
            this.uxNoAssemblySelectedLabel = new System.Windows.Forms.Label();
            this.uxError = new Obnevio.UI.LfTextBox();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxSplitContainer = new Obnevio.UI.RtlSplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.AutoEllipsis = true;
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.AutoEllipsis = true;
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxAssemblies
            // 
            resources.ApplyResources(this.uxAssemblies, "uxAssemblies");
            this.uxAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxAssemblyName,
            this.uxAssemblyVersion,
            this.uxLocation});
            this.uxAssemblies.FullRowSelect = true;
            this.uxAssemblies.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.uxAssemblies.HideSelection = false;
            this.uxAssemblies.Name = "uxAssemblies";
            this.uxAssemblies.UseCompatibleStateImageBehavior = false;
            this.uxAssemblies.View = System.Windows.Forms.View.Details;
            this.uxAssemblies.SelectedIndexChanged += new System.EventHandler(this.Assemblies_SelectedIndexChanged);
            // 
            // uxAssemblyName
            // 
            resources.ApplyResources(this.uxAssemblyName, "uxAssemblyName");
            // 
            // uxAssemblyVersion
            // 
            resources.ApplyResources(this.uxAssemblyVersion, "uxAssemblyVersion");
            // 
            // uxLocation
            // 
            resources.ApplyResources(this.uxLocation, "uxLocation");
            // 
            // uxImport
            // 
            resources.ApplyResources(this.uxImport, "uxImport");
            this.uxImport.AutoEllipsis = true;
            this.uxImport.Name = "uxImport";
            this.uxImport.UseVisualStyleBackColor = true;
            this.uxImport.Click += new System.EventHandler(this.Import_Click);
            // 
            // uxDownload
            // 
            resources.ApplyResources(this.uxDownload, "uxDownload");
            this.uxDownload.AutoEllipsis = true;
            this.uxDownload.Name = "uxDownload";
            this.uxDownload.UseVisualStyleBackColor = true;
            this.uxDownload.Click += new System.EventHandler(this.Download_Click);
            // 
            // uxRemove
            // 
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.AutoEllipsis = true;
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.UseVisualStyleBackColor = true;
            this.uxRemove.Click += new System.EventHandler(this.Remove_Click);
            // 
            // uxActivityTypes
            // 
            resources.ApplyResources(this.uxActivityTypes, "uxActivityTypes");
            this.uxActivityTypes.CheckBoxes = true;
            this.uxActivityTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.uxDisplayName,
            this.uxMetadata,
            this.uxType});
            this.uxActivityTypes.FullRowSelect = true;
            this.uxActivityTypes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.uxActivityTypes.HideSelection = false;
            this.uxActivityTypes.Name = "uxActivityTypes";
            this.uxActivityTypes.ShowItemToolTips = true;
            this.uxActivityTypes.SmallImageList = this.uxImageList;
            this.uxActivityTypes.UseCompatibleStateImageBehavior = false;
            this.uxActivityTypes.View = System.Windows.Forms.View.Details;
            this.uxActivityTypes.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.ActivityTypes_ItemChecked);
            this.uxActivityTypes.SelectedIndexChanged += new System.EventHandler(this.ActivityTypes_SelectedIndexChanged);
            // 
            // uxDisplayName
            // 
            resources.ApplyResources(this.uxDisplayName, "uxDisplayName");
            // 
            // uxMetadata
            // 
            resources.ApplyResources(this.uxMetadata, "uxMetadata");
            // 
            // uxType
            // 
            resources.ApplyResources(this.uxType, "uxType");
            // 
            // uxImageList
            // 
            this.uxImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.uxImageList, "uxImageList");
            this.uxImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // uxActivitiesLabel
            // 
            resources.ApplyResources(this.uxActivitiesLabel, "uxActivitiesLabel");
            this.uxActivitiesLabel.Name = "uxActivitiesLabel";
            // 
            // uxAssembliesLabel
            // 
            resources.ApplyResources(this.uxAssembliesLabel, "uxAssembliesLabel");
            this.uxAssembliesLabel.Name = "uxAssembliesLabel";
            // 
            // uxResetItem
            // 
            resources.ApplyResources(this.uxResetItem, "uxResetItem");
            this.uxResetItem.AutoEllipsis = true;
            this.uxResetItem.Name = "uxResetItem";
            this.uxResetItem.UseVisualStyleBackColor = true;
            this.uxResetItem.Click += new System.EventHandler(this.ResetItem_Click);
            // 
            // uxEditMetadata
            // 
            resources.ApplyResources(this.uxEditMetadata, "uxEditMetadata");
            this.uxEditMetadata.AutoEllipsis = true;
            this.uxEditMetadata.Name = "uxEditMetadata";
            this.uxEditMetadata.UseVisualStyleBackColor = true;
            this.uxEditMetadata.Click += new System.EventHandler(this.EditMetadata_Click);
            // 
            // uxRename
            // 
            resources.ApplyResources(this.uxRename, "uxRename");
            this.uxRename.AutoEllipsis = true;
            this.uxRename.Name = "uxRename";
            this.uxRename.UseVisualStyleBackColor = true;
            this.uxRename.Click += new System.EventHandler(this.Rename_Click);
            // 
            // uxNoAssemblySelectedLabel
            // 
            resources.ApplyResources(this.uxNoAssemblySelectedLabel, "uxNoAssemblySelectedLabel");
            this.uxNoAssemblySelectedLabel.BackColor = System.Drawing.SystemColors.Window;
            this.uxNoAssemblySelectedLabel.Name = "uxNoAssemblySelectedLabel";
            // 
            // uxError
            // 
            resources.ApplyResources(this.uxError, "uxError");
            this.uxError.BackColor = System.Drawing.SystemColors.Window;
            this.uxError.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.uxError.Name = "uxError";
            this.uxError.ReadOnly = true;
            this.uxError.UseInternalContextMenu = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.AutoEllipsis = true;
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.Help_Click);
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.Controls.Add(this.uxAssembliesLabel);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxAssemblies);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxImport);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxDownload);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxRemove);
            // 
            // uxSplitContainer.Panel2
            // 
            this.uxSplitContainer.Panel2.Controls.Add(this.uxActivitiesLabel);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxNoAssemblySelectedLabel);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxActivityTypes);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxResetItem);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxRename);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxEditMetadata);
            this.uxSplitContainer.Panel2.Controls.Add(this.uxError);
            this.uxSplitContainer.RightToLeftLayout = false;
            // 
            // ToolboxManagementDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxSplitContainer);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ToolboxManagementDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel1.PerformLayout();
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            this.uxSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Carries one import request. The AssemblyName to resolve goes in, and Value (the resolved
        /// type infos), Error or Exception come back, along with Handled from the base request
        /// type.
        /// </summary>
        public class ResolveActivityTypesEventArgs : RequestEventArgs<System.Collections.ObjectModel.ReadOnlyCollection<ActivityTypeInfo>>
        {
            private string error;
            private Exception exception;
            public ResolveActivityTypesEventArgs(System.Reflection.AssemblyName assemblyName)
                : base(null, assemblyName)
            {
            }

            /// <summary>
            /// The name passed to the constructor is stored by the base class as UserData and read
            /// back here.
            /// </summary>
            public System.Reflection.AssemblyName AssemblyName { get { return (System.Reflection.AssemblyName)UserData; } }

            // Contract: if Exception is non-null, Error is ignored.  If Exception is null and Value is null and Error is non-empty, Error is displayed as a MessageBox.
            public string Error { get { return error; } set { error = value; } }
            /// <summary>
            /// When set, ImportAssembly writes the exception into the error text box and ignores
            /// Value.
            /// </summary>
            public Exception Exception { get { return exception; } set { exception = value; } }
        }
        /// <summary>
        /// A ListView with double buffering turned on, used for both lists, which are cleared and
        /// refilled on each selection change.
        /// </summary>
        private class FlickerFreeListView : ListView
        {
            public FlickerFreeListView()
            {
                this.DoubleBuffered = true;
            }
        }

        /// <summary>
        /// One activity row. It ties the row to its type info, to its toolbox item (null until the
        /// type is added to the toolbox), and to the row's own copy of the metadata.
        /// </summary>
        private class ActivityTypeItem : ListViewItem
        {
            private ActivityTypeInfo typeInfo;
            /// <summary>
            /// Null for rows created by ProcessTypes. ApplyChanges fills it in when the row is
            /// added to the toolbox.
            /// </summary>
            private Obnevio.UI.Toolbox2.IToolboxItem toolboxItem;

            // Here instead of Metadata collection to support multiselect effectively since it does not have a reference ActivityInfo or toolbox item.
            private string[] metadata; 

            public ActivityTypeItem(string text) : base(text)
            { }

            public ActivityTypeInfo TypeInfo { get { return typeInfo; } set { typeInfo = value; } }
            public Obnevio.UI.Toolbox2.IToolboxItem ToolboxItem { get { return toolboxItem; } set { toolboxItem = value; } }
            /// <summary>
            /// The setter keeps column 1 in sync, so metadata must only be assigned after the row
            /// has its sub-items.
            /// </summary>
            public string[] Metadata 
            { 
                get 
                { 
                    return metadata; 
                } 
                set 
                { 
                    metadata = value; 
                    SubItems[1].Text = FormatMetadata(value); 
                }
            }

            /// <summary>
            /// Joins the tags with a comma and a space. For example, "x" and "y" give "x, y", and
            /// an empty set gives an empty string.
            /// </summary>
            private string FormatMetadata(IEnumerable<string> metadata)
            {
                System.Text.StringBuilder buffer = new System.Text.StringBuilder();
                foreach (string data in metadata)
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append(", ");
                    }
                    buffer.Append(data);
                }
                return buffer.ToString();
            }
        }
    }
}
