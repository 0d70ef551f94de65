using System;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// A template of the business process notification e-mails (the server's NotificationTemplates
    /// external objects): text and HTML bodies with tokens, and their CSS, for one step state.
    /// </summary>
    public class NotificationTemplateXmlDocument
    {
        public const string XmlElementName = "NotificationTemplate";

        public enum TemplateType
        {
            Pending,
            AtRisk,
            Overdue
        }

        [Flags]
        public enum OptionFlags
        {
            None = 0,
            /// <summary>A template of the server (administrator), not of a user.</summary>
            Admin = 1
        }

        public int TemplateId { get; set; }

        public string TemplateName { get; set; }

        public TemplateType Type { get; set; }

        public OptionFlags TemplateFlags { get; set; }

        public string TemplateText { get; set; }

        public string TemplateHTMLText { get; set; }

        public string TemplateCSS { get; set; }

        /// <summary>Reads &lt;NotificationTemplate Type="" Flags=""&gt;&lt;Text/&gt;&lt;Html/&gt;&lt;Css/&gt;&lt;/NotificationTemplate&gt;.</summary>
        public static NotificationTemplateXmlDocument Parse(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement root = document.DocumentElement;
            return new NotificationTemplateXmlDocument
            {
                Type = (TemplateType)Enum.Parse(typeof(TemplateType), root.GetAttribute("Type"), true),
                TemplateFlags = root.HasAttribute("Flags") ? (OptionFlags)Enum.Parse(typeof(OptionFlags), root.GetAttribute("Flags"), true) : OptionFlags.None,
                TemplateText = root["Text"]?.InnerText,
                TemplateHTMLText = root["Html"]?.InnerText,
                TemplateCSS = root["Css"]?.InnerText
            };
        }
    }
}
