/*
 * Holds the options that decide who becomes the initiator of a forms process: either the
 * workflow's own account, or a user taken from another activity's property through a binding. The
 * class compares, deep-copies and writes these options to XML and reads them back, as a
 * SetProcessInitiatorOptions element with a UseWorkflowAccount attribute and a Trustee child. A
 * companion attribute builds the designer summary from the same two values, and it reads the
 * binding's bound activity and property only when the workflow account is not used.
 */
using System;
using System.Drawing.Design;
using System.Text;
using System.Xml;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Forms
{
    [Serializable]
    [PrimitiveSerializable]
    [SetProcessInitiatorOptionsSummary]
    public class SetProcessInitiatorOptions : IEquatable<SetProcessInitiatorOptions>, ICloneable, ILfSerializable
    {
        public const string XmlElementName = "SetProcessInitiatorOptions";
        public const string XmlElementTrustee = "Trustee";
        public const string XmlAttributeUseWorkflowAccount = "UseWorkflowAccount";
        private ActivityBindingProxy trusteeBinding;
        /// <summary>
        /// Defaults to true, so a newly constructed instance uses the workflow account and ignores
        /// any binding.
        /// </summary>
        private bool useWorkflowAccount = true;
        public SetProcessInitiatorOptions()
        {
        }

        public bool UseWorkflowAccount
        {
            get
            {
                return useWorkflowAccount;
            }
            set
            {
                useWorkflowAccount = value;
            }
        }

        public ActivityBindingProxy TrusteeBinding
        {
            get
            {
                return trusteeBinding;
            }
            set
            {
                trusteeBinding = value;
            }
        }

        /// <summary>
        /// Two instances are equal only when their flags match and their bindings are both null or
        /// equal by ActivityBindingProxy.Equals; a null binding on one side alone gives false.
        /// </summary>
        public bool Equals(SetProcessInitiatorOptions other)
        {
            if (other == null)
                return false;

            if (UseWorkflowAccount == other.UseWorkflowAccount)
            {
                if (TrusteeBinding == null && other.TrusteeBinding == null)
                    return true;

                if (TrusteeBinding != null && other.TrusteeBinding != null)
                {
                    if (TrusteeBinding.Equals(other.TrusteeBinding))
                        return true;
                }
            }

            return false;
        }

        public SetProcessInitiatorOptions Clone()
        {
            // MemberwiseClone copies the flag, and the binding is then replaced with its own
            // clone, so editing the copy's binding leaves this instance unchanged.
            SetProcessInitiatorOptions options = (SetProcessInitiatorOptions)this.MemberwiseClone();
            if (this.trusteeBinding != null)
                options.trusteeBinding = trusteeBinding.Clone();
            return options;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region ILfSerializable
        /// <summary>
        /// Expects the reader to be on the SetProcessInitiatorOptions start element; any other
        /// element name goes to the unexpected-element error.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                useWorkflowAccount = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseWorkflowAccount);
                reader.Read();

                // Trustee is optional on read, so XML without it leaves TrusteeBinding as it was.
                if (reader.Name == XmlElementTrustee)
                {
                    reader.Read();
                    // Reads the nullable binding inside Trustee under the same "BindingPath" name
                    // that WriteXml uses, so the two must change together.
                    TrusteeBinding = XmlUtility.ReadNullableObject<ActivityBindingProxy>(reader, version, provider, "BindingPath");
                    reader.ReadEndElement();
                }

                // Consumes the closing tag of the outer element, leaving the reader after this
                // object.
                reader.ReadEndElement();

                return;
            }

            XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeUseWorkflowAccount, UseWorkflowAccount);

            // Trustee is written even when the binding is null, and the nullable read in ReadXml
            // handles that case.
            writer.WriteStartElement(XmlElementTrustee);
            XmlUtility.WriteNullableObject(writer, provider, this.TrusteeBinding, "BindingPath");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        #endregion
    }

    public class SetProcessInitiatorOptionsSummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        /// <summary>
        /// Starts with the process initiator label, then appends the workflow account text, the
        /// bound activity and user property, or a not-specified line.
        /// </summary>
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            SetProcessInitiatorOptions options = context.Value as SetProcessInitiatorOptions;
            StringBuilder sb = new StringBuilder();

            sb.Append(Summaries.FormsProcessInitiator);

            if (options != null)
            {
                if (options.UseWorkflowAccount)
                {
                    sb.Append(Summaries.Forms_UseWorkflowAccount);
                }
                else
                {
                    sb.Append(Workflow.CommonWorkflowStrings.ByActivity + ":");
                    // An empty BoundActivity counts as no binding, so the summary reports the
                    // initiator as not specified.
                    if (options.TrusteeBinding != null
                        && !string.IsNullOrEmpty(options.TrusteeBinding.BoundActivity))
                    {
                        sb.AppendPropertySummary(Workflow.CommonWorkflowStrings.Activity, options.TrusteeBinding.BoundActivity, ActivitySummaryFormatFlags.Short);
                        sb.AppendPropertySummary(Workflow.CommonWorkflowStrings.User, options.TrusteeBinding.BoundProperty, ActivitySummaryFormatFlags.Short);
                    }
                    else
                    {
                        sb.AppendSummaryLine(Summaries.Forms_InitiatorNotSpecified, true);
                    }
                }

                return sb.ToString();
            }
            else
            {
                // A null context value, or one that is not a SetProcessInitiatorOptions, also
                // gives the not-specified line, but passes false where the unbound case passes
                // true.
                sb.AppendSummaryLine(Summaries.Forms_InitiatorNotSpecified, false);
            }

            return sb.ToString();
        }
    }
}
