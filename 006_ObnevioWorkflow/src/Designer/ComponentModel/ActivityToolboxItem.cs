using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using System.Collections.Generic;

namespace Obnevio.Workflow.Designer.ComponentModel
{
    /// <summary>
    /// ToolboxItem override with additional activity metadata.
    /// </summary>
    public class ActivityToolboxItem : Obnevio.UI.Toolbox2.ToolboxItem, IActivityToolboxItem
    {
        public ActivityToolboxItem(
            ActivityToolbox toolbox,
            string name,
            string dataKey,
            string description,
            string category,
            string imageKey,
            params string[] metadata) 
            : base(toolbox, name, dataKey, description, category, imageKey)
        {
            // metadata is a set, so repeated descriptors are stored once.
            if (metadata != null && metadata.Length > 0)
            {
                this.metadata.UnionWith(metadata);
            }
        }

        /// <summary>
        /// Backing data member <see cref="RestoreToCategory"/>.
        /// </summary>
        private string restoreToCategory;

        /// <summary>
        /// Backing data member for <see cref="RestoreToIndex"/>.
        /// </summary>
        private int restoreToIndex;

        /// <summary>
        /// Used to restore missing Items to their original locations.
        /// </summary>
        public string RestoreToCategory { get { return restoreToCategory; } set { restoreToCategory = value; } }

        /// <summary>
        /// Used to restore missing Items to their original locations.
        /// </summary>
        public int RestoreToIndex { get { return restoreToIndex; } set { restoreToIndex = value; } }

        #region IActivityToolboxItem members

        /// <summary>
        /// Backing data member for <see cref="Metadata"/>.
        /// </summary>
        private HashSet<string> metadata = new HashSet<string>();

        /// <summary>
        /// Gets the set of metadata descriptors for this item.
        /// </summary>
        public HashSet<string> Metadata
        {
            get { return this.metadata; }
        }

        #endregion

        /// <summary>
        /// Gets a value that indicates whether this item can be cut to the clipboard.
        /// </summary>
        /// <value><c>true</c> if this item can be cut to the clipboard; otherwise, <c>false</c>.</value>
        public override bool CanCut
        {
            // Items in the frequently used category are copies driven by counts, so cut, paste,
            // move and delete are refused for them.
            get
            {
                //  Restrict this action to non-compulsory categories only
                if (Category == Resources.Toolbox_FrequentlyUsedCategory)
                    return false;

                return base.CanCut;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can paste.
        /// </summary>
        /// <value><c>true</c> if this instance can paste; otherwise, <c>false</c>.</value>
        public override bool CanPaste
        {
            get
            {
                //  Restrict this action to non-compulsory categories only
                if (Category == Resources.Toolbox_FrequentlyUsedCategory)
                    return false;

                return base.CanPaste;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can move up.
        /// </summary>
        /// <value><c>true</c> if this instance can move up; otherwise, <c>false</c>.</value>
        public override bool CanMoveUp
        {
            get
            {
                //  Restrict this action to non-compulsory categories only
                if (Category == Resources.Toolbox_FrequentlyUsedCategory)
                    return false;

                return base.CanMoveUp;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can move down.
        /// </summary>
        /// <value><c>true</c> if this instance can move down; otherwise, <c>false</c>.</value>
        public override bool CanMoveDown
        {
            get
            {
                //  Restrict this action to non-compulsory categories only
                if (Category == Resources.Toolbox_FrequentlyUsedCategory)
                    return false;
                return base.CanMoveDown;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can delete.
        /// </summary>
        /// <value><c>true</c> if this instance can delete; otherwise, <c>false</c>.</value>
        public override bool CanDelete
        {
            get
            {
                //  Restrict this action to non-compulsory categories only
                if (Category == Resources.Toolbox_FrequentlyUsedCategory)
                    return false;

                return base.CanDelete;
            }
        }

        /// <summary>
        /// The frequently used category holds its own copy of the item, found by DataKey, so a
        /// rename is passed on to it; only the first match is updated.
        /// </summary>
        protected override void OnNameChanged(string oldName, string newName)
        {
            base.OnNameChanged(oldName, newName);
            // Update FrequentlyUsedCategory entry. See notes in elsewhere regarding manually managing the 
            // activity name.
            var items = ((ActivityToolbox)this.Toolbox).FrequentlyUsedCategory.Items;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].DataKey == this.DataKey)
                {
                    items[i].Name = newName;
                    return;
                }
            }
        }
    }
}
