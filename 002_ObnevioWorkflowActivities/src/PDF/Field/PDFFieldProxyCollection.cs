using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using System.Resources;

namespace Obnevio.Workflow.Activities.PDF.Field
{

    /// <summary>
    /// Collection of PDF Fields with methods helping to find, update, and compare Fields with another collection.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class PDFFieldProxyCollection : List<PDFFieldProxy>, ICloneable, ILfSerializable, IEquatable<PDFFieldProxyCollection>
    {
        /// <summary>
        /// The XML element name to use when reading and writing.
        /// </summary>
        public const string XmlElementName = "Fields";
        /// <summary>
        /// XML attribute on the Fields element that holds IsMatched.
        /// </summary>
        public const string XmlAttributeIsMatched = "IsMatched";
        public const string XmlElementErrors = "Errors";
        public const string XmlElementError = "Error";

        private bool isMatched;
        private List<PDFFieldError> errors = new List<PDFFieldError>();

        /// <summary>
        /// Initializes a new instance of the PDFFieldProxyCollection class.
        /// </summary>
        public PDFFieldProxyCollection()
        {
        }
        /// <summary>
        /// Initializes a new instance of the PDFFieldProxyCollection class with the values from the PDFFieldCollection object.
        /// </summary>
        /// <param name="fieldsToCopy">The PDFFieldCollection object to use to initialize the contents of the PDFFieldProxyCollection.</param>
        /// <param name="oldFields">The old PDFFieldProxyCollection object. Set it to preserve the old field values and old field selection status.</param>
        public PDFFieldProxyCollection(PDFFieldCollection fieldsToCopy, PDFFieldProxyCollection oldFields = null)
            : base(fieldsToCopy != null ? fieldsToCopy.Count : 0)
        {
            // A null source gives an empty collection rather than an exception.
            if (fieldsToCopy == null)
            {
                return;
            }
            foreach(Obnevio.Workflow.ComponentModel.PDF.Field.PDFField field in fieldsToCopy)
            {
                try
                {
                    // The factory returns null for field types it does not handle, and such fields
                    // are skipped.
                    PDFFieldProxy proxy = PDFFieldProxyFactory.CreatePDFFieldProxy(field.Name, field.Caption, field.Type, field.Page, field.TabOrder);
                    if (proxy != null)
                    {
                        // Data from the document is read first, so when an old proxy is copied
                        // below, its values win.
                        proxy.ReadFieldData(field.FieldData);
                        //preserve existing selection status if old fields is specified
                        if (oldFields != null)
                        {
                            // Names are matched exactly, with case; the first proxy with that name
                            // is used.
                            PDFFieldProxy oldProxy = oldFields.Find(x => x.Name == proxy.Name);
                            //only preserving users' changes if the old proxy is selected and the type is the same.
                            if (oldProxy != null
                               && oldProxy.Selected
                               && (oldProxy.Type == proxy.Type || (oldProxy.Type == PDFFieldType.CheckBox && proxy.Type == PDFFieldType.RadioButton)))
                            {
                                proxy.Selected = true;
                                proxy.CloneFieldData(oldProxy);
                            }
                        }
                        this.Add(proxy);
                    }
                }
                catch (Exception ex)
                {
                    // A field that fails to convert is logged and left out, so one bad field does
                    // not stop the whole collection from loading.
                    ExceptionHandler.DiagnosticException(ex);
                }
            }
        }

        /// <summary>
        /// Gets or sets a Boolean that indicates whether all selected fields are the same as the PDF document's fields.
        /// </summary>
        public bool IsMatched
        {
            get
            {
                return this.isMatched;
            }
            set
            {
                this.isMatched = value;
            }
        }

        /// <summary>
        /// List of errors detected when assigning named capture group value in sub pattern with indices.
        /// </summary>
        public List<PDFFieldError> Errors
        {
            get
            {
                return this.errors;
            }
            set
            {
                this.errors = value;
            }
        }

        /// <summary>
        /// Updates fields in the PDFFieldProxyCollection with the values from a PDFFieldCollection.
        /// </summary>
        /// <param name="otherFields">PDF Fields to set values from.</param>
        public void ReadDataFromPDFFields(PDFFieldCollection otherFields)
        {
            foreach(PDFFieldProxy pdfField in this)
            {
                foreach(Obnevio.Workflow.ComponentModel.PDF.Field.PDFField otherField in otherFields)
                {
                    // Matching here is ordinal and case sensitive, unlike MatchToPDFFields, which
                    // ignores case.
                    if (string.Equals(otherField.Name, pdfField.Name))
                    {
                        pdfField.ReadFieldData(otherField.FieldData);
                        // Only the first document field with a given name is read.
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Determines if the PDFFieldProxyCollection and another PDFFieldCollection share the same field names.
        /// Sets <see cref="IsMatched"/> to false when there is a field name in the PDFFieldProxyCollection
        /// not in the other PDFFieldCollection.
        /// </summary>
        /// <param name="otherFields">PDFFieldCollection to compare to this PDFFieldProxyCollection.</param>
        /// <returns>A Boolean that indicates whether the PDFFieldCollection is part of this PDFFieldProxyCollection.</returns>
        public bool MatchToPDFFields(PDFFieldCollection otherFields)
        {
            // An empty document never matches, even when this collection is also empty.
            isMatched = otherFields.Count > 0;

            HashSet<string> otherFieldsNames = new HashSet<string>();
            foreach (string fieldName in otherFields.FieldsName)
            {
                // Names are lowered with the invariant culture so the match ignores case, the same
                // way on every machine locale.
                otherFieldsNames.Add(fieldName.ToLowerInvariant());
            }

            // A document field missing from this collection does not matter; only fields in this
            // collection must exist in the document.
            foreach (PDFFieldProxy pdfField in this)
            {
                string fieldName = pdfField.Name.ToLowerInvariant();
                if (!otherFieldsNames.Contains(fieldName))
                {
                    isMatched = false;
                    break;
                }
            }

            return isMatched;
        }

        /// <summary>
        /// Adds tokens to the Tokens collection for the PDFFieldProxyCollection.
        /// </summary>
        /// <param name="tokens">List of tokens to add the field proxy tokens to.</param>
        /// <param name="proxy">The workflow activity proxy the tokens will be associated with.</param>
        public void AddTokens(List<Token> tokens, IActivityProxyEx proxy)
        {
            // A null proxy adds no tokens at all, because every field token is keyed on the
            // proxy's SafeName.
            if (proxy == null)
            {
                return;
            }
            foreach (PDFFieldProxy pdfField in this)
            {
                pdfField.AddTokens(tokens, proxy);
            }
        }

        /// <summary>
        /// Adds field tokens to the Field Tokens collection for the PDFFieldProxyCollection.
        /// </summary>
        /// <param name="fieldTokens">The list of tokens to add the field proxy tokens to.</param>
        /// <param name="proxy">The workflow activity proxy the tokens will be associated with.</param>
        public void AddFieldTokens(List<FieldToken> fieldTokens, IActivityProxyEx proxy)
        {
            if (proxy == null)
            {
                return;
            }
            foreach (PDFFieldProxy pdfField in this)
            {
                pdfField.AddFieldTokens(fieldTokens, proxy);
            }
        }

        /// <summary>
        /// Resolves the field token to the value associated with the token.
        /// </summary>
        /// <param name="tokenService">The ITokenService to resolve the tokens.</param>
        /// <param name="activity">The workflow activity the tokens are associated with.</param>
        public void ResolveTokens(ITokenService tokenService, Activity activity)
        {
            if (tokenService == null || activity == null)
            {
                return;
            }

            foreach (PDFFieldProxy pdfField in this)
            {
                pdfField.ResolveTokens(tokenService, activity);
            }
        }

        /// <summary>
        /// Sets the field value of the token on the workflow activity.
        /// </summary>
        /// <param name="resourceManager">The ResourceManager to be used to resolve an internationalized message in case of an error.</param>
        /// <param name="tokenService">The ITokenService to access the tokens.</param>
        /// <param name="activity">The workflow activity the tokens are associated with.</param>
        public void SetTokens(ResourceManager resourceManager, ITokenService tokenService, Activity activity)
        {
            if (resourceManager == null || tokenService == null || activity == null)
            {
                return;
            }

            foreach (PDFFieldProxy pdfField in this)
            {
                pdfField.SetTokens(resourceManager, tokenService, activity);
            }
        }

        /// <summary>
        /// Sorts the elements in the entire PDFFieldProxyCollection using the specified PDFFieldProxyCompareOptions compare field proxies.
        /// </summary>
        /// <param name="option">PDFFieldProxyCompareOptions of PDFFieldProxyCompareAttributes on which to base the comparisons.</param>
        public void Sort(PDFFieldProxyCompareOptions option)
        {
            Sort(new PDFFieldProxy.Comparer(option));
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of the PDFFieldProxyCollection.
        /// </summary>
        /// <returns>A copy of the PDFFieldProxyCollection.</returns>
        public PDFFieldProxyCollection Clone()
        {
            // Errors are not copied into the clone; only IsMatched and the fields are.
            PDFFieldProxyCollection clone = new PDFFieldProxyCollection();
            clone.isMatched = this.isMatched;
            foreach(PDFFieldProxy field in this)
            {
                // Each field is cloned too, so editing the clone leaves this collection as it was.
                clone.Add(field.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Creates a copy of the PDFFieldProxyCollection as an object.
        /// </summary>
        /// <returns>A copy of the PDFFieldProxyCollection.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Inherited from ILfSerialize. Called to deserialize the object.
        /// </summary>
        /// <param name="reader">The XmlReader to read data from.</param>
        /// <param name="version">The version of the product that originally saved the XML.</param>
        /// <param name="provider">A service provider to provide serialization support.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // Clearing keeps only what is read now; errors already in the list are not cleared.
            this.Clear();

            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                this.isMatched = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsMatched, false);

                // IsEmptyElement has to be checked before Read moves the reader past the start
                // tag.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    // The loop ends on the Fields end tag, so a Fields element with no children
                    // still runs the body once. PDFUtility.ReadProxyFromXml must move the reader
                    // forward, or the loop never ends.
                    do
                    {
                        PDFFieldProxy newProxy = PDFUtility.ReadProxyFromXml(reader, version, provider);
                        if (newProxy != null)
                            this.Add(newProxy);
                    } while (!string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase));
                    reader.ReadEndElement();
                }
                #region LF_MOD_38732
                // read out error information from xml
                if (reader.Name == PDFFieldProxyCollection.XmlElementErrors)
                {
                    reader.ReadStartElement(PDFFieldProxyCollection.XmlElementErrors);
                    while (reader.Name == PDFFieldProxyCollection.XmlElementError)
                    {
                        PDFFieldError error = new PDFFieldError();
                        error.ReadXml(reader, version, provider);
                        this.errors.Add(error);
                    }
                    reader.ReadEndElement();
                }
                #endregion
            }
        }

        /// <summary>
        /// Inherited from ILfSerialize. Called to serialize the object.
        /// </summary>
        /// <param name="writer">The XmlWriter to write data to.</param>
        /// <param name="provider">A service provider to provide serialization support.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            // Errors go outside Fields, as a sibling element, and ReadXml looks for them only
            // after the Fields end tag.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsMatched, isMatched);
            foreach(PDFFieldProxy proxy in this)
            {
                proxy.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            #region LF_MOD_38732
            // save error information to xml in activity
            if(this.errors.Count > 0)
            {
                writer.WriteStartElement(PDFFieldProxyCollection.XmlElementErrors);
                foreach (PDFFieldError error in this.Errors)
                {
                    error.WriteXml(writer, provider);
                }
                writer.WriteEndElement();
            }
            #endregion
        }

        #endregion

        #region IEquatable<PDFFieldProxyCollection> Members

        /// <summary>
        /// Inherited from IEquatable. Determines if one collection equals to another.
        /// </summary>
        /// <param name="other">The other PDFFieldProxyCollection to compare.</param>
        /// <returns>A Boolean that indicates whether one collection equals to another.</returns>
        public bool Equals(PDFFieldProxyCollection other)
        {
            // The order of fields matters: the same fields in a different order are not equal.
            // Errors and IsMatched are not compared.
            if (other == null || this.Count != other.Count)
            {
                return false;
            }
            for (int i = 0; i < this.Count; ++i)
            {
                PDFFieldProxy field = this[i];
                PDFFieldProxy otherField = other[i];
                if (!field.Equals(otherField))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }

}
