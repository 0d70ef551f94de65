/*
 * Extends the single-entry path information with a ReturnOption that defaults to Children. It is
 * written as an extra Return attribute after the base attributes and copied on Clone.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable]
    public class FindEntriesPathInformation : FindEntryPathInformation
    {
        private FindEntriesReturnOptions returnOption = FindEntriesReturnOptions.Children;

        public FindEntriesReturnOptions ReturnOption
        {
            get { return returnOption; }
            set { this.returnOption = value; }
        }

        public const string XmlAttributeReturn = "Return";

        protected override void ReadXmlAttributes(XmlReader reader, Version version)
        {
            base.ReadXmlAttributes(reader, version);
            // Base attributes are read first; Return is read without a fallback value, so the
            // Children field default is not what the parser supplies.
            this.ReturnOption = Obnevio.Serialization.XmlUtility.GetAttributeAsEnum<FindEntriesReturnOptions>(reader, XmlAttributeReturn);
        }

        protected override void WriteXmlAttributes(XmlWriter writer)
        {
            base.WriteXmlAttributes(writer);
            writer.WriteAttributeString(XmlAttributeReturn, returnOption.ToString());
        }

        public override FindEntryPathInformation Clone()
        {
            // The cast relies on base.Clone creating an object of this runtime type; returnOption
            // is then copied explicitly onto it.
            FindEntriesPathInformation clone = (FindEntriesPathInformation)base.Clone();
            clone.returnOption = this.returnOption;
            return clone;
        }
    }
}
