using Obnevio.Workflow.Activities.Xml;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The read XML activity's parsing rule (001 XmlParsingManager): XPath over a document whose default
    // namespace is cleared, prefixes from the namespace options, node sets in document order, scalars as one
    // value, and a bad expression gives no values instead of throwing.
    public class ReadXmlTests
    {
        [Fact]
        public void XPathReadsNodesScalarsAndPrefixedNamesAndSurvivesBadExpressions()
        {
            const string xml = "<order xmlns=\"urn:o\" xmlns:p=\"urn:p\"><item id=\"a\">Pen</item><item id=\"b\">Ink</item><p:note>rush</p:note></order>";
            var namespaces = new XmlNamespaceOptions { ClearDefaultNamespaces = true };
            namespaces.Namespaces.Add(new XmlNamespace { NamespacePrefix = "q", NamespaceValue = "urn:p" });
            var manager = new XmlParsingManager();

            Assert.Equal(new[] { "Pen", "Ink" }, manager.ParseXml(xml, new XmlParsingOptions { XPathExpression = "/order/item" }, namespaces).Values);
            Assert.Equal(new[] { "b" }, manager.ParseXml(xml, new XmlParsingOptions { XPathExpression = "//item[2]/@id" }, namespaces).Values);
            Assert.Equal(new[] { "2" }, manager.ParseXml(xml, new XmlParsingOptions { XPathExpression = "count(//item)" }, namespaces).Values);
            Assert.Equal(new[] { "rush" }, manager.ParseXml(xml, new XmlParsingOptions { XPathExpression = "//q:note" }, namespaces).Values);

            var bad = manager.ParseXml(xml, new XmlParsingOptions { XPathExpression = "//item[" }, namespaces);
            Assert.Empty(bad.Values);
        }
    }
}
