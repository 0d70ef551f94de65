/*
 * ScriptEntryPointAttribute is a memberless marker attribute. ScriptActivityOptions holds the
 * script language, which defaults to C#, and a set of advanced options, and saves both as an
 * Options element. When written, Options holds a Language element followed by whatever the
 * advanced options write. When read, the AdvancedScriptingOptions element is optional, and if it
 * is absent the existing advanced options are kept.
 */
using System;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.Activities.Proxies;

using Obnevio.Workflow.Activities.Scripting;
using Obnevio.Workflow.Runtime.Scripting;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Scripting
{
    public class ScriptEntryPointAttribute : Attribute
    {
    }

    [Serializable]
    [PrimitiveSerializable]
    public class ScriptActivityOptions : ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlElementLanguage = "Language";

        private Obnevio.ComponentModel.ScriptLanguage language = Obnevio.ComponentModel.ScriptLanguage.CSharp;
        private AdvancedScriptingOptions advancedOptions = new AdvancedScriptingOptions();

        public ScriptActivityOptions()
        {
        }

        public ScriptLanguage Language
        {
            get { return language; }
            set { language = value; }
        }

        public AdvancedScriptingOptions Advanced
        {
            get { return advancedOptions; }
            set { advancedOptions = value; }
        }

        #region ILFSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is not on an Options element, nothing is read and both fields keep
            // their current values.
            if (reader.Name == XmlElementName)
            {
                // Steps past the Options start tag so the reader rests on the Language element.
                reader.Read();

                language = Obnevio.Serialization.XmlUtility.ReadElementContentAsEnum<ScriptLanguage>(reader);

                // The advanced block is read only when it comes directly after Language.
                if (reader.Name == "AdvancedScriptingOptions")
                {
                    advancedOptions.ReadXml(reader, version, provider);
                }

                // Consumes the closing Options tag, so the reader must be on it at this point.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteElementString(writer, XmlElementLanguage, language);
            // Advanced options are always written, nested inside Options after Language.
            advancedOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
