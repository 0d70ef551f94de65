using System;
using System.Collections.ObjectModel;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// Invoke Workflow Reference.
    /// </summary>
    public class InvokeWorkflowReference : ICloneable
    {
        private ReadOnlyCollection<IWorkflowParameter> parameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeWorkflowReference"/> class.
        /// </summary>
        public InvokeWorkflowReference()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvokeWorkflowReference"/> class.
        /// </summary>
        /// <param name="workflow">The workflow.</param>
        public InvokeWorkflowReference(PublishedWorkflow workflow)
        {
            this.WorkflowId = workflow.Id;
            this.WorkflowName = workflow.Name;
        }

        /// <summary>
        /// Gets or sets the id of the workflow that we want to invoke.  This value corresponds to the values in Obnevio.Workflow.Objects.PublishedWorkflow
        /// </summary>
        public int WorkflowId { get; set; }

        /// <summary>
        /// Gets or sets the name of the workflow that we want to invoke.
        /// </summary>
        /// <value>
        /// The name of the workflow.
        /// </value>
        public string WorkflowName { get; set; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public ReadOnlyCollection<IWorkflowParameter> Parameters
        {
            get
            {
                return this.parameters;
            }
            set
            {
                this.parameters = value;
            }
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static InvokeWorkflowReference ReadXml(XmlReader reader, string propertyName)
        {
            InvokeWorkflowReference reference = null;

            if (reader.Name == propertyName)
            {
                // An empty element yields a null reference, the same shape WriteXml produces for a
                // null reference.
                bool emptyContent = reader.IsEmptyElement;
                reader.Read();

                if (!emptyContent)
                {
                    reference = new InvokeWorkflowReference();
                    // The stored id is always reset to -1, so a loaded reference is found by name
                    // alone; WriteXml also always writes -1.
                    reference.WorkflowId = reader.ReadElementContentAsInt(null, -1);
                    if (reference.WorkflowId != -1)
                    {
                        reference.WorkflowId = -1;
                    }

                    // Elements are read in a fixed order, Id then Name then an optional Parameters
                    // element, and must match the order WriteXml writes them.
                    reference.WorkflowName = reader.ReadElementContentAsString();

                    if (reader.IsStartElement(SyncableInvokeWorkflowActivity.ParametersPropertyName))
                    {
                        reference.Parameters = ParameterSerializer.ReadParameters(reader, SyncableInvokeWorkflowActivity.ParametersPropertyName);
                    }

                    // Reads the closing tag of the property element, leaving the reader after this
                    // reference.
                    reader.ReadEndElement();
                }
            }

            return reference;
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="propertyName">Name of the property.</param>
        public static void WriteXml(InvokeWorkflowReference reference, XmlWriter writer, string propertyName)
        {
            writer.WriteStartElement(propertyName);

            // A null reference is saved as an empty element so ReadXml can return null again.
            if (reference != null)
            {
                writer.WriteElementString("Id", -1);
                writer.WriteElementString("Name", reference.WorkflowName);
                ParameterSerializer.WriteParameters(writer, reference.Parameters, SyncableInvokeWorkflowActivity.ParametersPropertyName);
            }

            writer.WriteEndElement();
        }

        #region ICloneable Members
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        object ICloneable.Clone()
        {
            InvokeWorkflowReference value = new InvokeWorkflowReference();
            value.WorkflowId = this.WorkflowId;
            value.WorkflowName = this.WorkflowName;

            // Every parameter is cloned so that editing the copy leaves the original untouched; a
            // null list stays null.
            if (this.parameters != null)
            {
                System.Collections.Generic.List<IWorkflowParameter> list = new System.Collections.Generic.List<IWorkflowParameter>();

                foreach (IWorkflowParameter parameter in this.parameters)
                {
                    list.Add((IWorkflowParameter)((ICloneable)parameter).Clone());
                }

                value.parameters = list.AsReadOnly();
            }

            return value;
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.WorkflowName;
        }
    }
}
