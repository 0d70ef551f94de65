/*
 * Writes a layout to an XmlWriter and reads it back from an XmlReader.
 */
namespace Obnevio.Workflow.Activities.PDF.UI
{
    using System.Xml;

    public interface ILayoutSerialize
    {
        void SaveLayout(XmlWriter writer);
        void LoadLayout(XmlReader reader);
    }
}
