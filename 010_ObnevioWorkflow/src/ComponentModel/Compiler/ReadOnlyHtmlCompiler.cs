/*
 * Builds an XHTML page as a string from a tree of activity proxies. The root's display name
 * becomes both the title and the heading. An overridable header comes next, then the children as
 * ordered lists nested as deep as the tree goes. The derived class adds the instructions it was
 * given to that header, after the root description.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// A workflow shown read-only as an HTML page: its name, then its activities as nested lists
    /// (display name, activity type, description; disabled ones marked), in the current UI culture.
    /// </summary>
    public class ReadOnlyHtmlCompiler
    {
        private readonly ICompositeActivityProxyEx root;

        public ReadOnlyHtmlCompiler(ICompositeActivityProxyEx root)
        {
            // Rejects a null root here, so SaveXml can use it without checks.
            this.root = root ?? throw new ArgumentNullException(nameof(root));
        }

        /// <summary>The page as XHTML, with an XML declaration.</summary>
        public string SaveXml()
        {
            StringBuilder text = new StringBuilder();
            // A StringWriter reports UTF-16, so the XML declaration names that encoding.
            using (XmlWriter writer = XmlWriter.Create(new StringWriter(text), new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("html");
                writer.WriteStartElement("head");
                writer.WriteElementString("title", this.root.DisplayName);
                writer.WriteEndElement();
                writer.WriteStartElement("body");
                writer.WriteElementString("h1", this.root.DisplayName);
                this.WriteHeader(writer);
                WriteActivities(writer, this.root);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // The text is complete only here, after disposing the writer has flushed it into the
            // builder.
            return text.ToString();
        }

        /// <summary>What stands between the workflow's name and its activities.</summary>
        protected virtual void WriteHeader(XmlWriter writer)
        {
            // Only the text of Description is printed, and the root must have a non-null
            // Description.
            if (!string.IsNullOrEmpty(this.root.Description.Description))
                writer.WriteElementString("p", this.root.Description.Description);
        }

        private static void WriteActivities(XmlWriter writer, ICompositeActivityProxyEx parent)
        {
            // A composite with no children writes no empty list.
            if (parent.Children.Count == 0)
                return;
            writer.WriteStartElement("ol");
            foreach (IActivityProxyEx activity in parent.Children)
            {
                writer.WriteStartElement("li");
                if (!activity.Enabled)
                    writer.WriteAttributeString("class", "disabled");
                writer.WriteElementString("b", activity.DisplayName);
                // The type label comes from the proxy object's own runtime type, with its short
                // name passed to AttributeHelper.GetDisplayName.
                Type type = activity.GetType();
                writer.WriteString(" (" + AttributeHelper.GetDisplayName(type, type.Name) + ")");
                if (!string.IsNullOrEmpty(activity.Description.Description))
                    writer.WriteElementString("p", activity.Description.Description);
                ICompositeActivityProxyEx composite = activity as ICompositeActivityProxyEx;
                if (composite != null)
                    WriteActivities(writer, composite);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>The business process designer's read-only page: the workflow with its starting instructions above its activities.</summary>
    public class ReadOnlyBpHtmlCompiler : ReadOnlyHtmlCompiler
    {
        private readonly string instructions;

        public ReadOnlyBpHtmlCompiler(ICompositeActivityProxyEx root, string instructions)
            : base(root)
        {
            this.instructions = instructions;
        }

        protected override void WriteHeader(XmlWriter writer)
        {
            // The base runs first, so the root description comes before the instructions.
            base.WriteHeader(writer);
            if (!string.IsNullOrEmpty(this.instructions))
            {
                writer.WriteStartElement("div");
                writer.WriteAttributeString("class", "instructions");
                // WriteString escapes markup, so the instructions show as plain text and cannot
                // add elements.
                writer.WriteString(this.instructions);
                writer.WriteEndElement();
            }
        }
    }
}
