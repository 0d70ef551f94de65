using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Designer.ComponentModel
{
    /// <summary>
    /// Workflow's category implementation.
    /// </summary>
    public class ActivityToolboxCategory : ToolboxCategory, IComparer<IToolboxItem>
    {
        /// <summary>
        /// Creates a new ToolboxCategory instance with a given default name, description, and initial
        /// expanded state.
        /// </summary>
        /// <param name="toolbox">The Toolbox into which the new ToolboxCategory is being added.</param>
        /// <param name="defaultName">The default name of this ToolboxCategory.</param>
        /// <param name="description">The description of this ToolboxCategory.</param>
        /// <param name="expanded">The initial expanded state of this ToolboxCategory.</param>
        public ActivityToolboxCategory(Toolbox toolbox, string defaultName, string description, bool expanded) : base(toolbox, defaultName, description, expanded) { }


        /// <summary>
        /// Gets or sets a value indicating whether or not the activities in this category are displayed.
        /// </summary>
        /// <remarks>
        /// This member was overriden so that the object can behave differently when filtering; namely,
        /// it always returns true when in filtered state.
        /// </remarks>
        public override bool IsExpanded
        {
            // While a filter is applied every category reports expanded so matching items stay
            // visible, whatever the stored state.
            get { return base.IsExpanded || ((ActivityToolbox)this.Toolbox).IsFilterApplied; }
            set
            {
                // Setting is ignored during filtering so the user's own expanded state survives
                // and comes back once the filter is cleared.
                if (!((ActivityToolbox)this.Toolbox).IsFilterApplied)
                {
                    base.IsExpanded = value;
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates if category can be renamed.
        /// </summary>
        /// <remarks>
        /// This member was overriden so that the category behave differently depending on 
        /// <see cref="ActivityToolbox.UseOneMasterCategory"/>.
        /// </remarks>
        public override bool CanRename
        {
            // With one master category in use, no category can be renamed, even where the base
            // class would allow it.
            get { return base.CanRename && !((ActivityToolbox)Toolbox).UseOneMasterCategory; }
        }

        /// <summary>
        /// Validates a proposed new name for this Toolbox member to make sure this name is acceptable.
        /// </summary>
        /// <param name="newName">The proposed new name for this Toolbox member. This name should not
        /// be assigned to the Name property in this method, but only validated to make sure it is
        /// acceptable.</param>
        /// <param name="validationError">If the name is not acceptable, this <paramref name="validationError"/>
        /// should be set to a message describing the reason the name is not acceptable.</param>
        /// <returns>True if <paramref name="validationError"/> is a valid name, otherwise false.</returns>
        public override bool ValidateName(string newName, out string validationError)
        {
            bool valid = true;
            validationError = null;
            // Names shown by the toolbox itself are reserved so a user category cannot be mistaken
            // for them; both checks reuse the same validation message with the reserved name
            // filled in.
            if (newName == Resources.Toolbox_AllActivities)
            {
                validationError = string.Format(Resources.Toolbox_Validation_CategoryCantBeNamedAllActivities, Resources.Toolbox_AllActivities);
                valid = false;
            }
            else if (newName == Resources.Toolbox_FrequentlyUsedCategory)
            {
                validationError = string.Format(Resources.Toolbox_Validation_CategoryCantBeNamedAllActivities, Resources.Toolbox_FrequentlyUsedCategory);
                valid = false;
            }

            // Base validation runs only after the reserved names pass, so its error never
            // overwrites the reserved-name message.
            if (valid)
                valid = base.ValidateName(newName, out validationError);
            return valid;
        }

        /// <summary>
        /// Compares two items.
        /// </summary>
        /// <param name="x">The first item.</param>
        /// <param name="y">The second item.</param>
        /// <returns>An integer indicating the result of the comparison</returns>
        int IComparer<IToolboxItem>.Compare(IToolboxItem x, IToolboxItem y)
        {
            // Orders items by their saved RestoreToIndex; every item compared must be an
            // ActivityToolboxItem or the cast throws.
            return ((ActivityToolboxItem)x).RestoreToIndex.CompareTo(((ActivityToolboxItem)y).RestoreToIndex);
        }


        /// <summary>
        /// Releases all resources used by this category.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Draws a message in the toolbox pointing out that this category has no items in it.
        /// </summary>
        protected override void DrawEmptyMessage(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            var toolbox = this.Toolbox as ActivityToolbox;
            // Empty categories are routine while a filter hides items, so the empty message is
            // drawn only when no filter is applied.
            if (toolbox != null && !toolbox.IsFilterApplied)
                base.DrawEmptyMessage(g, drawingInfo);
        }

        /// <summary>
        /// Does additional cleanup when an item is added to this category.
        /// </summary>
        /// <param name="item">The IToolboxItem that was added.</param>
        /// <param name="index">The index at which the item was added.</param>
        protected override void OnItemAdded(IToolboxItem item, int index)
        {
            base.OnItemAdded(item, index);
            ActivityToolbox toolbox = (ActivityToolbox)this.Toolbox;
            // Skipped while the default layout is restored, since items arrive in bulk then and a
            // refresh for each add would be wasted.
            if (!toolbox.RestoringDefaultLayout && this != toolbox.FrequentlyUsedCategory)
            {
                toolbox.FrequentlyUsedCategory.UpdateItems();
            }
        }

        /// <summary>
        /// Does additional cleanup when an item is removed from this category.
        /// </summary>
        /// <param name="item">The IToolboxItem that was removed.</param>
        protected override void OnItemRemoved(IToolboxItem item)
        {
            base.OnItemRemoved(item);
            ActivityToolbox toolbox = (ActivityToolbox)this.Toolbox;
            // Refreshes the frequently used list only when it showed the removed item, matched by
            // DataKey, so it does not keep pointing at an item gone from the toolbox.
            if (this != toolbox.FrequentlyUsedCategory)
            {
                var items = toolbox.FrequentlyUsedCategory.Items;
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].DataKey == item.DataKey)
                    {
                        toolbox.FrequentlyUsedCategory.UpdateItems();
                        return;
                    }
                }
            }
        }
    }
}
