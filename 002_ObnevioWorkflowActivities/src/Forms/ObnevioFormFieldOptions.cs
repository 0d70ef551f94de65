/*
 * Holds an ordered list of form field descriptors plus an optional business process reference, and
 * supports deep copying, comparison and XML persistence. On write, a process options element
 * always comes first, followed by the Fields list. On read, the process element is optional; when
 * present it must come before Fields, and an empty reference is turned back into null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Xml;
using Obnevio.Project;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.Common;


namespace Obnevio.Workflow.Activities.Forms
{
    public class ObnevioFormFieldOptions : List<FormAttributeInfo>, IEquatable<ObnevioFormFieldOptions>, ILfSerializable, ICloneable
    {
        public const string XmlElementFormFields = "Fields";

        private ObnevioFormBusinessProcessReferenceOptions processReference;

        public ObnevioFormBusinessProcessReferenceOptions Form
        {
            get
            {
                return this.processReference;
            }
            set
            {
                this.processReference = value;
            }
        }

        public ObnevioFormFieldOptions Clone()
        {
            // Builds a new list holding each field's Clone result in the same order; the reference
            // is cloned only when it is non-null, so a null reference stays null in the copy.
            ObnevioFormFieldOptions obj = new ObnevioFormFieldOptions();
            foreach (FormAttributeInfo field in this)
            {
                obj.Add(field.Clone());
            }

            if (this.processReference != null)
            {
                obj.processReference = this.processReference.Clone();
            }

            return obj;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(ObnevioFormFieldOptions other)
        {
            // The static helper treats two null references as equal and exactly one null as
            // unequal.
            if (!ObnevioFormBusinessProcessReferenceOptions.Equals(this.processReference, other.processReference))
            {
                return false;
            }

            if (this.Count != other.Count)
            {
                return false;
            }

            // Fields are compared by index, so the same fields in a different order make the lists
            // unequal.
            for (int i = 0; i < this.Count; i++)
            {
                FormAttributeInfo thisField = this[i];
                FormAttributeInfo otherField = other[i];
                if (!thisField.Equals(otherField))
                {
                    return false;
                }
            }

            return true;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the process element is absent, processReference keeps its current value and
            // reading moves straight to the Fields list.
            if (reader.IsStartElement(ObnevioFormBusinessProcessReferenceOptions.XmlElementName))
            {
                this.processReference = new ObnevioFormBusinessProcessReferenceOptions();
                this.processReference.ReadXml(reader, version, provider);
                // A reference whose name and id are both null or whitespace, such as the one
                // written for a null Form, is stored as null.
                if (this.processReference.IsEmptyReference)
                {
                    this.processReference = null;
                }
            }

            var formFields = XmlUtility.ReadList<FormAttributeInfo>(reader, XmlElementFormFields, version, provider);
            // AddRange appends, so reading into a list that already holds fields keeps those
            // fields ahead of the new ones.
            this.AddRange(formFields);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            ObnevioFormBusinessProcessReferenceOptions processReference = this.Form;
            // An empty reference stands in for a null Form so the process element is still written
            // ahead of Fields.
            if (processReference == null)
            {
                processReference = new ObnevioFormBusinessProcessReferenceOptions();
            }

            processReference.WriteXml(writer, provider);
            XmlUtility.WriteList(writer, this, XmlElementFormFields, provider);
        }

        public override string ToString()
        {
            // A summary is produced only when a process name exists; for example, name "Hiring"
            // with 3 fields passes ("Hiring", 3) to the format, otherwise the result is an empty
            // string.
            string formName = this.Form != null ? this.Form.ProcessName : string.Empty;
            if (!string.IsNullOrEmpty(formName))
            {
                return string.Format(Obnevio.Workflow.Summaries.FormFieldOptions_Summary, formName, this.Count);
            }

            return string.Empty;
        }
    }
}
