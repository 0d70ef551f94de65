using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The tags (meta types) of a token as check boxes. It offers every single meta type until
    /// ResetTokenTypes names the ones to offer; flags of the value that are not offered are kept.
    /// </summary>
    public class TokenTagsControl : RtlUserControl
    {
        private readonly CheckedListBox list = new CheckedListBox();
        private TokenMetaTypes hidden;
        private bool readOnly;

        public TokenTagsControl()
        {
            this.list.Dock = DockStyle.Fill;
            this.list.CheckOnClick = true;
            this.list.BorderStyle = BorderStyle.None;
            this.list.ItemCheck += (s, e) => { if (this.readOnly) e.NewValue = e.CurrentValue; };
            this.Controls.Add(this.list);
            this.ResetTokenTypes(Enum.GetValues(typeof(TokenMetaTypes)).Cast<TokenMetaTypes>()
                .Where(t => t != TokenMetaTypes.None && ((long)t & ((long)t - 1)) == 0));
        }

        public TokenMetaTypes MetaTypes
        {
            get
            {
                TokenMetaTypes value = this.hidden;
                foreach (TokenMetaTypes type in this.list.CheckedItems)
                    value |= type;
                return value;
            }
            set
            {
                TokenMetaTypes offered = TokenMetaTypes.None;
                for (int i = 0; i < this.list.Items.Count; i++)
                {
                    TokenMetaTypes type = (TokenMetaTypes)this.list.Items[i];
                    offered |= type;
                    this.list.SetItemChecked(i, (value & type) == type);
                }
                this.hidden = value & ~offered;
            }
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set { this.readOnly = value; }
        }

        /// <summary>Offers only these meta types; the value keeps its flags.</summary>
        public void ResetTokenTypes(IEnumerable<TokenMetaTypes> types)
        {
            TokenMetaTypes value = this.MetaTypes;
            this.list.Items.Clear();
            foreach (TokenMetaTypes type in types.Distinct().OrderBy(t => t.ToString(), StringComparer.CurrentCulture))
                this.list.Items.Add(type);
            this.MetaTypes = value;
        }

        public void UncheckAllTokenTypes()
        {
            for (int i = 0; i < this.list.Items.Count; i++)
                this.list.SetItemChecked(i, false);
            this.hidden = TokenMetaTypes.None;
        }

        /// <summary>Lays the tags out in columns (or one column) as wide as the widest tag.</summary>
        public void AdjustColumnWidths(bool multiColumn)
        {
            this.list.MultiColumn = multiColumn;
            int width = 0;
            foreach (object item in this.list.Items)
                width = Math.Max(width, TextRenderer.MeasureText(item.ToString(), this.list.Font).Width);
            this.list.ColumnWidth = width + SystemInformation.MenuCheckSize.Width + 8;
        }
    }
}
