using System.Xml;

namespace Obnevio.UI.Toolbox2
{
    /// <summary>A toolbox whose layout (its categories and the items in them) is read from XML.</summary>
    public interface IToolbox
    {
        void ReadXml(XmlReader reader);
    }
}
