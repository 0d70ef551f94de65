using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.DocumentServices;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// Proxy for PDF Signature Verify Activity.
    /// </summary>
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRDisplayName("PDFSignatureVerifyActivity_Name")]
    [SRDescription("PDFSignatureVerifyActivity_Desc")]
    [SRBitmap("pdfSignatureVerify")]
    [HelpTopic("Verify PDF Signatures")]
    [SRCommonManagedToken("SignatureIsTrusted", typeof(bool), true, MetaTypes = TokenMetaTypes.PDFSignature, MultiValued = true)]
    [SRCommonManagedToken("SignatureIsModified", typeof(bool), true, MetaTypes = TokenMetaTypes.PDFSignature, MultiValued = true)]
    [SRCommonManagedToken("IsModified", typeof(bool), true, MetaTypes = TokenMetaTypes.PDFSignature)]
    [SRCommonManagedToken("IsTrusted", typeof(bool), true, MetaTypes = TokenMetaTypes.PDFSignature)]
    [SRCommonManagedToken("Signer", typeof(string), true, MetaTypes = TokenMetaTypes.Local | TokenMetaTypes.Business | TokenMetaTypes.PDFSignature, MultiValued = true)]
    [SRCommonManagedToken("SignReason", typeof(string), true, MetaTypes = TokenMetaTypes.Business, MultiValued = true)]
    [SRCommonManagedToken("SignDate", typeof(DateTime), true, MetaTypes = TokenMetaTypes.Specific, MultiValued = true)]
    [SRCommonManagedToken("SignatureCount", typeof(int), true, MetaTypes = TokenMetaTypes.PDFSignature)]
    [CombinedPropertiesSummary("ProfileId", "EntryInformation")]
    public sealed class PDFSignatureVerifyActivityProxy : PDFFieldActivityProxyBase, ISupportDataTokens
    {
        /// <summary>        
        /// Hides the Options from designer.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2215:DisposableMembersShouldSupportDispose")]
        [Browsable(false)]
        public override PDFFormFieldOptions Options
        {
            // Overridden only to add Browsable(false) and so hide the form-field options in the
            // designer; get and set still pass through to the base.
            get
            {
                return base.Options;
            }

            set
            {
                base.Options = value;
            }
        }

        /// <summary>
        /// Gets all the signature as a data table.
        /// Hide from designer.
        /// </summary>
        [BindingSource(true)]
        [Browsable(false)]
        [SRDisplayName("PDFSignatureVerifyActivity_Signatures")]
        public PDFSignatureListing Signatures
        {
            get
            {
                // Always null; this property exists only to be offered as a binding source. The
                // bound columns come from GetTokens below.
                return null;
            }
        }

        /// <summary>
        /// Gets the type of task executed by this activity proxy.
        /// </summary>
        protected override PDFFormFieldTaskType TaskType
        {
            get
            {
                // Tells the base class that this proxy runs signature verification rather than a
                // form-field task.
                return PDFFormFieldTaskType.SignatureVerification;
            }
        }

        /// <summary>
        /// Validates the activity proxy's PDF specific properties
        /// </summary>
        /// <param name="collection">Validation error collection</param>
        protected override void ValidatePDFProperty(IValidationErrorCollection collection)
        {          
        }

        /// <summary>
        /// Publishes the activity bindings.
        /// </summary>
        /// <param name="publisher">The publisher.</param>
        /// <param name="property">Property for binding.</param>
        /// <param name="binding">The binding.</param>
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {           
            // Adds no behaviour of its own; all publishing is left to the base class.
            base.OnPublishBinding(publisher, property, binding);
        }
      
        /// <summary>
        /// Deserializes the PDF Form Field specific properties of the <see cref="PDFSignatureVerifyActivityProxy"/>.
        /// </summary>
        /// <param name="reader">Xml reader to read from</param>
        protected override void ReadPDFProperties(XmlReader reader)
        {
            // do nothing
        }

        /// <summary>
        /// Serializes the PDF Form Field specific properties of the <see cref="PDFSignatureVerifyActivityProxy"/>.
        /// </summary>
        /// <param name="writer">Xml writer to write to</param>
        protected override void WritePDFProperties(XmlWriter writer)
        {
            //do nothing
        }

        /// <inheritdoc/>
        List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo cultureInfo)
        {
            List<DataToken> tokens = new List<DataToken>();
            // One token is produced per signature listing column, in the culture given, so binding
            // display names follow that culture.
            foreach (WorkflowDataColumn column in PDFSignatureListing.CreateColumns(cultureInfo))
            {
                tokens.Add(new DataToken(column.Name, column.ColumnType, column.DisplayName, column.MetaType));
            }

            return tokens;
        }
    }
}
