using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// Base class for documents kept as XML. Subclasses build and parse the DOM, and the object
    /// also serves as the IServiceProvider passed to loaders.
    /// </summary>
    [ComVisible(false)]
    public abstract class XmlDocumentBase : IServiceProvider
    {
        /// <summary>
        /// Reports UTF-8 so that XmlDocument.Save writes encoding="utf-8" in the declaration
        /// instead of the UTF-16 a StringWriter normally reports.
        /// </summary>
        private class UTF8StringWriter : StringWriter
        {
            /// <summary>
            /// Creates an instance of the StringWriter class using the specified StringBuilder and format provider.
            /// </summary>
            /// <param name="builder">The StringBuilder to write to.</param>
            public UTF8StringWriter(StringBuilder builder) : base(builder, CultureInfo.InvariantCulture)
            {
            }

            /// <summary>
            /// Creates an instance of the StringWriter class using the specified StringBuilder and format provider.
            /// </summary>
            /// <param name="builder">The StringBuilder to write to.</param>
            /// <param name="cultureInfo">A CultureInfo object that controls formatting.</param>
            public UTF8StringWriter(StringBuilder builder, CultureInfo cultureInfo) : base(builder, cultureInfo)
            {
            }


            /// <summary>
            /// String writer should always use a UTF8 encoding, but
            /// we need to override it.
            /// </summary>
            public override Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }

        }

        private ServiceContainer serviceContainer;

        protected abstract void ConstructXmlDocument(XmlDocument document);
        protected abstract void ParseDocument(XmlDocument document);

        protected IServiceContainer ServiceContainer
        {
            get { return serviceContainer; }
        }

        public void SaveXml(TextWriter writer)
        {
            XmlDocument doc = new XmlDocument();
            ConstructXmlDocument(doc);
            doc.Save(writer);
        }

        public void SaveXml(Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            ConstructXmlDocument(doc);
            doc.Save(stream);
        }

        public void SaveXml(XmlWriter writer)
        {
            XmlDocument doc = new XmlDocument();
            ConstructXmlDocument(doc);
            doc.Save(writer);
        }

        /// <summary>
        /// Returns and xml string that represents the current object
        /// </summary>
        /// <returns></returns>
        public string SaveXml()
        {
            // An empty document saves as null rather than as an empty root element.
            if (IsEmptyDocument())
            {
                return null;
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                using(StringWriter stringWriter = new UTF8StringWriter(sb))
                {
                    SaveXml(stringWriter);
                    stringWriter.Flush();
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Null or empty input is ignored and leaves the current state in place; malformed XML
        /// throws from XmlDocument.LoadXml.
        /// </summary>
        public void LoadXml(string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                ParseDocument(doc);
            }
        }

        public void SetServiceContainer(ServiceContainer container)
        {
            serviceContainer = container;
        }

        protected virtual bool IsEmptyDocument()
        {
            return false;
        }

        /// <summary>
        /// Returns null when no container is set, and also raises a debug assertion in debug
        /// builds.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceContainer != null)
            {
                return serviceContainer.GetService(serviceType);
            }
            else
            {
                Debug.Fail("No service container was set");
                return null;
            }
        }
    }
}
