using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Activities.Xml;
using Obnevio.Workflow.Activities.Xml.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // A multi-valued list is a user control holding one row a value, stacked top to bottom; the
    // Read XML namespace dialog keeps a blank row last and gives back the filled rows in order.
    public class MultivaluedListTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void TheNamespaceDialogStacksItsRowsKeepsABlankOneLastAndReturnsTheFilledOnes()
        {
            var options = new XmlNamespaceOptions();
            options.Namespaces.Add(new XmlNamespace { NamespacePrefix = "a", NamespaceValue = "urn:a" });
            options.Namespaces.Add(new XmlNamespace { NamespacePrefix = "b", NamespaceValue = "urn:b" });
            using (var dialog = new XmlNamespaceDialog(null, options))
            {
                var list = (XmlNamespaceParametersControl)dialog.Controls.Find("uxNamespaces", true).Single();
                Assert.IsAssignableFrom<UserControl>(list);
                var rows = list.GetValueControls();
                Assert.Equal(3, rows.Count);
                Assert.Equal("", rows[2].Value.NamespacePrefix);
                Assert.True(rows[1].Parent.Top >= rows[0].Parent.Bottom);
                Assert.True(rows[2].Parent.Top >= rows[1].Parent.Bottom);

                Assert.Equal(new[] { "a:urn:a", "b:urn:b" }, dialog.GetOptions().Namespaces.Select(n => n.NamespacePrefix + ":" + n.NamespaceValue));
            }
        }
    }
}
