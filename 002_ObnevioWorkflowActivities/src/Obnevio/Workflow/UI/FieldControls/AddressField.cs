using System.Xml.Linq;

namespace Obnevio.Workflow.UI.FieldControls
{
    /// <summary>A value that a field keeps as XML text and reads back from it.</summary>
    public interface ICanConvertFromXml
    {
        void LoadXml(string xml);
    }

    /// <summary>
    /// A postal address as an address field keeps it: one element whose attributes are its parts
    /// (Street, City, State, Zip, Country); a part that is absent reads as null.
    /// </summary>
    public class AddressField : ICanConvertFromXml
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        public void LoadXml(string xml)
        {
            XElement address = XElement.Parse(xml);
            Street = (string)address.Attribute("Street");
            City = (string)address.Attribute("City");
            State = (string)address.Attribute("State");
            Zip = (string)address.Attribute("Zip");
            Country = (string)address.Attribute("Country");
        }
    }
}
