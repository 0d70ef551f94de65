using Obnevio.Collections;
using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.Designer.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Obnevio.Workflow.Designer.ComponentModel
{
    /// <summary>
    /// Frequently Used Category, which is a special <see cref="ActivityToolboxCategory"/> that 
    /// only contains the top N most used activities used by the <see cref="ActivityToolbox"/>.
    /// </summary>
    public class ActivityToolboxFrequentlyUsedCategory : ActivityToolboxCategory, IComparer<KeyValuePair<string, int>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityToolboxFrequentlyUsedCategory"/> class.
        /// </summary>
        public ActivityToolboxFrequentlyUsedCategory(ActivityToolbox toolbox)
            : base(toolbox, Resources.Toolbox_FrequentlyUsedCategory, string.Empty, !toolbox.AutoCollapseMode) { }

        #region Fields

        /// <summary>
        /// Use counts by DataKey; counts stay after an item leaves the toolbox, and UpdateItems
        /// skips keys without a matching item.
        /// </summary>
        private Dictionary<string, int> frequencyStatisticsByDataKey = new Dictionary<string, int>();

        /// <summary>
        /// Holds the last known name of the item.
        /// </summary>
        /// <remarks>
        /// At first, this seems unnecessary, since we have <see cref="frequencyStatisticsByDataKey"/> keyed by
        /// DataKey. However, an item may be deleted from the toolbox, and at that moment, we will already lose track
        /// of its name (since we won't have a ActivityToolboxItem to look up). Thus, we need to keep track of 
        /// the names of the item even after this category has removed it from the list. This also mitigates
        /// the issue that the FrequentlyUsedCategory directly holds a copy of the item, which may not be up to date
        /// if the item has changed its name.
        /// </remarks>
        private Dictionary<string, string> namesByDatakey = new Dictionary<string, string>();
        /// <summary>
        /// Default number of entries shown; setting MaximumItems to a new value rebuilds the list
        /// at once.
        /// </summary>
        private int maximumItems = 10;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when then a new item must be created.
        /// </summary>
        public event EventHandler<CreateToolboxItemEventArgs> CreateToolboxItem;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the maximum number of items to display in the category.
        /// </summary>
        /// <value>
        /// The maximum number of items to display in the category.
        /// </value>
        public int MaximumItems
        {
            get { return this.maximumItems; }
            set
            {
                // Rebuilds only on a real change, which avoids a layout refresh when the same
                // value is assigned again.
                if (this.maximumItems != value)
                {
                    this.maximumItems = value;
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this item can be deleted.
        /// </summary>
        /// <value><c>true</c> if this item can be deleted; otherwise, <c>false</c>.</value>
        public override bool CanDelete { get { return false; } }

        /// <summary>
        /// Gets a value that indicates whether this item can be moved down one slot in the Toolbox.
        /// </summary>
        /// <value><c>true</c> if this item can be moved down one slot in the Toolbox; otherwise,
        /// <c>false</c>.</value>
        public override bool CanMoveDown { get { return false; } }

        /// <summary>
        /// Gets a value that indicates whether this item can be moved up one slot in the Toolbox.
        /// </summary>
        /// <value><c>true</c> if this item can be moved up one slot in the Toolbox; otherwise,
        /// <c>false</c>.</value>
        public override bool CanMoveUp { get { return false; } }

        /// <summary>
        /// Gets a value that indicates whether the contents of the clipboard can be pasted into the Toolbox.
        /// This is true if you have previously copied or cut a Toolbox member and it has not been
        /// pasted yet.
        /// </summary>
        /// <value><c>true</c> if this the contents of the clipboard can be pasted into the Toolbox;
        /// otherwise, <c>false</c>.</value>
        public override bool CanPaste { get { return false; } }

        /// <summary>
        /// Gets a value that indicates whether this category can be renamed in the Toolbox.
        /// </summary>
        /// <value><c>true</c> if this category can be renamed in the Toolbox; otherwise, <c>false</c>.</value>
        public override bool CanRename { get { return false; } }

        /// <summary>
        /// Gets a values that indicates whether this category can be sorted.
        /// </summary>
        /// <value><c>true</c> if this category can be sorted; otherwise, <c>false</c>.</value>
        public override bool CanSort { get { return false; } }

        #endregion

        #region Writers

        /// <summary>
        /// Writes an XML representation of this Category.
        /// </summary>
        /// <param name="writer">The XmlWriter to which the serialized XML representation should be written.
        /// </param>  
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("FrequentlyUsedCategory");
            Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, "Expanded", IsExpanded);

            // Writes every counted key, including those not shown now, so counts outlive the
            // MaximumItems limit and removed items.
            foreach (string key in this.frequencyStatisticsByDataKey.Keys)
            {
                writer.WriteStartElement("FrequentlyUsedItem");
                writer.WriteElementString("Key", key);
                writer.WriteElementString("Frequency", this.frequencyStatisticsByDataKey[key].ToString());
                // Names can be missing for a key; an empty Name element is written then, and
                // ReadXml skips empty names.
                writer.WriteElementString("Name", this.namesByDatakey.GetValue(key, string.Empty));
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        #endregion

        #region Readers

        /// <summary>
        /// Reads the XML and generates a fresh frequent items collection. Popularity is recalcualted
        /// as the frequencies are read.
        /// </summary>
        /// <param name="reader">The XmlReader from which to read in the serialized XML representation.
        /// </param>       
        public void ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("FrequentlyUsedCategory"))
            {
                IsExpanded = Obnevio.Serialization.XmlUtility.GetAttributeAsBoolean(reader, "Expanded", true);
                // An empty element has no end tag to read, so the reader steps past it and no
                // rebuild happens.
                if (reader.IsEmptyElement)
                {
                    reader.Read(); // advance one element
                    return;
                }

                reader.ReadStartElement("FrequentlyUsedCategory");
                while (reader.IsStartElement("FrequentlyUsedItem"))
                {
                    reader.ReadStartElement("FrequentlyUsedItem");
                    string key = reader.ReadElementString("Key");
                    // A Frequency value that is not an integer makes int.Parse throw and stops the
                    // whole read.
                    int frequency = int.Parse(reader.ReadElementString("Frequency"));
                    string name = reader.ReadElementString("Name");
                    reader.ReadEndElement();

                    if (!string.IsNullOrEmpty(name))
                    {
                        this.namesByDatakey[key] = name;
                    }
                    // A key read twice keeps the last count, with no adding up.
                    this.frequencyStatisticsByDataKey[key] = frequency;
                }
                reader.ReadEndElement();

                // Rebuilt once after every entry is read, not for each entry.
                UpdateItems();
            }
        }

        #endregion 

        /// <summary>
        /// Increments the number of times an item is used.
        /// </summary>
        /// <param name="dataKey">Data key of the item that was used.</param>
        public void Increment(string dataKey)
        {
            // First use of a key starts its count at 1.
            if (this.frequencyStatisticsByDataKey.ContainsKey(dataKey))
                this.frequencyStatisticsByDataKey[dataKey]++;
            else
                this.frequencyStatisticsByDataKey[dataKey] = 1;
            UpdateItems();
        }

        /// <summary>
        /// Updates the items in this frequently used category.
        /// </summary>
        public void UpdateItems()
        {
            // Copied before sorting, since a Dictionary has no order; Sort is not stable, so equal
            // counts can come out in any order.
            var sortedFrequencies = new List<KeyValuePair<string, int>>(this.frequencyStatisticsByDataKey);
            sortedFrequencies.Sort(this);

            try
            {
                // Layout updates stay suspended across the clear and re-add, and the finally block
                // resumes them even when an add throws.
                this.ToolboxInternal.SuspendLayoutUpdates();

                Dictionary<string, IToolboxItem> itemsByDataKey = new Dictionary<string, IToolboxItem>();

                // Keep the items this category already holds so they can be reused
                foreach (IToolboxItem thisItem in ItemsInternal)
                {
                    // Items are frequently added and removed from the FrequentlyUsed category, so make sure
                    // we have the item recorded. See notes on namesByDatakey
                    
                    itemsByDataKey[thisItem.DataKey] = thisItem;
                    // Names are captured before the list is cleared, so renamed items keep their
                    // current name when rebuilt.
                    namesByDatakey[thisItem.DataKey] = thisItem.Name;
                }

                ItemsInternal.Clear();

                int skipped = 0;
                // Fills up to maximumItems slots; skipped moves the read position past keys with
                // no item so a dead key does not use up a slot. Example: with 10 slots and 2 dead
                // keys, 12 entries are read to fill 10.
                for (int i = 0; i < this.maximumItems; i++)
                {
                    int index = i + skipped;
                    if (index >= sortedFrequencies.Count)
                    {
                        break;
                    }
                    else if (sortedFrequencies[index].Value == 0)
                    {
                        // Entries are sorted by count descending, so a zero count means all the
                        // rest are zero too.
                        break;
                    }

                    var dataKey = sortedFrequencies[index].Key;

                    var item = ((ActivityToolbox)Toolbox).GetItemRepresentingDataKey(dataKey);
                    if (item == null)
                    {
                        // Skip keys that no longer have an item in the toolbox.
                        skipped++;
                        // The slot is retried with the next key.
                        i--;
                        continue;
                    }

                    // Existing items are reused; new ones are asked of the event handler, and keys
                    // are left out when nobody handles it or no value comes back.
                    if (!itemsByDataKey.ContainsKey(dataKey) && CreateToolboxItem != null)
                    {
                        var arg = new CreateToolboxItemEventArgs(dataKey);
                        CreateToolboxItem.Invoke(this, arg);

                        if (arg.Handled && arg.Value != null)
                        {
                            if (namesByDatakey.ContainsKey(dataKey))
                                arg.Value.Name = namesByDatakey[dataKey];

                            itemsByDataKey[dataKey] = arg.Value;
                        }
                    }

                    if (itemsByDataKey.ContainsKey(dataKey))
                        AddItem(itemsByDataKey[dataKey], -1);
                }

                // Dispose unused items created for us by CreateToolboxItem.
                foreach (IToolboxItem item in itemsByDataKey.Values)
                {
                    // Items kept from before but not added back are disposed too, not only newly
                    // created ones.
                    if (!ItemsInternal.Contains(item))
                        ((IDisposable)item).Dispose();
                }
            }
            finally
            {
                this.ToolboxInternal.ResumeLayoutUpdates(true);
            }
        }

        int IComparer<KeyValuePair<string, int>>.Compare(KeyValuePair<string, int> first, KeyValuePair<string, int> second)
        {
            // Negated to sort from highest count to lowest.
            return -first.Value.CompareTo(second.Value);
        }

        /// <summary>
        /// Removes the specified <see cref="IToolboxItem"/>.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        internal void Remove(IToolboxItem item)
        {
            // Both the count and the name are dropped, so the item does not come back on the next
            // rebuild or save.
            this.frequencyStatisticsByDataKey.Remove(item.DataKey);
            this.namesByDatakey.Remove(item.DataKey);
            Delete(item, true);
        }

        /// <summary>
        /// Draws a message in the toolbox pointing out that this category has no items in it.
        /// </summary>
        /// <remarks>Overrides ToolboxCategory.DrawEmptyMessage().</remarks>
        protected override void DrawEmptyMessage(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            // Always draws its own message, unlike the base category, which hides it while
            // filtering.
            if (drawingInfo != null && Toolbox != null)
            {
                TextRenderer.DrawText(
                     g,
                     Resources.Toolbox_FrequentlyUsedCategory_EmptyMessage,
                     drawingInfo.Font,
                     this.EmptyBounds,
                     drawingInfo.TextColor,
                     this.ToolboxInternal.EmptyCategoryFlags);
            }
        }

        /// <summary>
        /// Event arguments for a <see cref="ActivityToolboxFrequentlyUsedCategory.CreateToolboxItem"/>
        /// event.
        /// </summary>
        public class CreateToolboxItemEventArgs : RequestEventArgs<IToolboxItem>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="T:CreateToolboxItemEventArgs" /> class.
            /// </summary>
            /// <param name="dataKey">The data key.</param>
            public CreateToolboxItemEventArgs(string dataKey)
                : base(null, dataKey) { }

            /// <summary>
            /// Gets the data key.
            /// </summary>
            /// <value>The data key.</value>
            public string DataKey { get { return (string)UserData; } }
        }
    }
}
