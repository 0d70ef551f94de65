/*
 * Multivalued list control whose rows each hold an XmlNamespaceParameter for one namespace.
 * SetHost supplies the dialog that every row created afterward receives. GetValueControls lets the
 * dialog reach the row editors, and IsItemValueDefault treats a row with an empty prefix and an
 * empty value as blank.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using Obnevio.UI;
using System.Collections.Generic;
using System.Drawing.Design;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System.Linq;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    public partial class XmlNamespaceParametersControl : MultivaluedControlXmlNamespaceDesignable
    {
        #region Construction

        private XmlNamespaceDialog host;

        public XmlNamespaceParametersControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only rows created after this call receive the host; earlier rows keep whatever host was
        /// current when they were created.
        /// </summary>
        public void SetHost(XmlNamespaceDialog host)
        {
            this.host = host;
        }

        #endregion

        #region MultivaluedControlBase<XmlNamespace> Members

        protected override Control CreateValueControl()
        {
            return new XmlNamespaceParameter(this.host);
        }

        public List<XmlNamespaceParameter> GetValueControls()
        {
            var results = new List<XmlNamespaceParameter>();
            // Only child items whose value control is an XmlNamespaceParameter are returned, in
            // the order of the Controls collection.
            foreach(MultivaluedItemBase<XmlNamespace> item in this.Controls.OfType<MultivaluedItemBase<XmlNamespace>>())
            {
                if (item.ValueControl is XmlNamespaceParameter)
                {
                    results.Add(item.ValueControl as XmlNamespaceParameter);
                }
            }
            return results;
        }

        protected override bool IsItemValueDefault(MultivaluedItemBase<XmlNamespace> item)
        {
            // A row counts as blank only when both prefix and value are null or empty; a prefix
            // alone makes it a real entry.
            return string.IsNullOrEmpty(item.Value.NamespacePrefix) && string.IsNullOrEmpty(item.Value.NamespaceValue);
        }

        #endregion
    }
}
