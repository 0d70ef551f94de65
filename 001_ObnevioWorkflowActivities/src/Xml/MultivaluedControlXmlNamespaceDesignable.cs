/*
 * Gives the generic multivalued edit control a concrete, non-generic type for XmlNamespace items.
 */
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.EditPanel;
using System.ComponentModel.Design;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.Xml
{
    public class MultivaluedControlXmlNamespaceDesignable : MultivaluedControlBase<XmlNamespace>
    {
    }
}
