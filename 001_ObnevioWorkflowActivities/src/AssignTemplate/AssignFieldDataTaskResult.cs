using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.AssignTemplate
{
    /// <summary>
    /// The task result returned after a successful execution of the assign field data task.
    /// </summary>
    [Serializable]
    public sealed class AssignFieldDataTaskResult : ILfSerializable
    {
        /// <summary>
        /// The element names here fix the XML layout that ReadXml expects. Template comes first,
        /// then FieldError.
        /// </summary>
        public const string XmlElementName = "TaskResult";
        public const string XmlElementBadFields = "FieldError";
        public const string XmlElementTemplate = "Template";
        public const string XmlAttributeId = "Id";
        private String templateName;
        private int templateId;

        /// <summary>
        /// Starts as an empty list. ReadXml appends to it rather than replacing it.
        /// </summary>
        public List<BadFieldValue> BadFieldValues
        {
            get { return this.badFieldValues; }
            set { this.badFieldValues = value; }
        }

        List<BadFieldValue> badFieldValues = new List<BadFieldValue>();

        /// <summary>
        /// Gets or sets the document template name that was activated.
        /// </summary>
        public String TemplateName
        {
            get { return this.templateName; }
            set { this.templateName = value; }
        }

        /// <summary>
        /// Gets or sets the Id of the document template that was activated.
        /// </summary>
        public int TemplateId
        {
            get { return this.templateId; }
            set { this.templateId = value; }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public AssignFieldDataTaskResult()
        { }
       
        /// <summary>
        /// Called to deserialize this class.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the element name does not match, nothing is consumed and no error is raised,
            // unlike the briefcase results.
            if (reader.Name == XmlElementName)
            {
               // Moves from the TaskResult start tag to its first child. Template and FieldError
               // are both optional when reading.
               reader.Read();
               if (reader.Name == XmlElementTemplate)
               {
                   /*
                    * Example:
                   <Template Id='12'>Reusable Words</Template>
                    *
                    * The if branch handles the above case.
                    */ 

                   this.templateId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId, -1);
                   // A missing Id attribute gives a TemplateId of -1.
                   this.templateName = reader.ReadElementContentAsString();
               }
               
               if (reader.Name == XmlElementBadFields)
               {
                   /*
                    * Example:
                    <FieldError>
                       <Field Name='Date' Position='5' Type='datetime' />
                       <Field Name='Reusable Text' Position='2' Type='string' />
                       <Field Position='6' Type='invalid' />
                    </FieldError>
                    *
                    * The if branch handles the above case.
                    */

                   bool empty = reader.IsEmptyElement;
                   // After this Read the reader sits on the first Field, or past the self-closing
                   // FieldError element.
                   reader.Read();

                   // The loop assumes at least one Field. It stops at the FieldError end tag or at
                   // the end of the input, so a truncated document cannot loop forever.
                   if ( !empty) // Nothing to read if empty...
                   {
                        // Read over BadFields 
                        do
                        {
                           BadFieldValue badFieldValue = new BadFieldValue();
                           badFieldValue.ReadXml( reader, version, provider );
                           // Entries are appended, so reading twice into the same instance
                           // duplicates them.
                           this.badFieldValues.Add(badFieldValue);
                        }
                        while (reader.Name != XmlElementBadFields && reader.NodeType != XmlNodeType.None);

                        // Consume the Field end element tag 
                        reader.ReadEndElement();
                   }
               }
               // Consumes the TaskResult end tag. Any other unexpected child makes this call
               // throw.
               reader.ReadEndElement(); //consume the TaskElement tag
            }
        }

        /// <summary>
        /// Called to serialize this class.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Begin TaskResult
            writer.WriteStartElement(XmlElementName);
            
            /*
             * Produces:
             -------------------
            <Template Id='1'>The template name</Template>
             */
            
            // Begin Template
            writer.WriteStartElement(XmlElementTemplate); 
            // The Template element is always written, even when no template was set; TemplateId
            // then writes as 0.
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, templateId);
            writer.WriteValue(templateName);
            writer.WriteEndElement(); // End Template

            /*
             * Produces:
             -------------------
              <FieldError>
                 <Field Name='Date' Position='5' Type='datetime' />
                 <Field Name='Reusable Text' Position='2' Type='string' />
                 <Field Position='6' Type='invalid' />
              </FieldError>
             */

            // Begin BadFieldValues
            writer.WriteStartElement(XmlElementBadFields);

            // An empty list writes an empty FieldError element, which ReadXml handles through its
            // IsEmptyElement check.
            foreach (var badFieldValue in this.badFieldValues)
            {
                badFieldValue.WriteXml(writer, provider);
            }
            writer.WriteEndElement(); // End BadFieldValues

            // End TaskResult 
            writer.WriteEndElement();
        }
       
    }
}
