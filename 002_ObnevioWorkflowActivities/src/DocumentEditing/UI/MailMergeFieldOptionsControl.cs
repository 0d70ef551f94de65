/*
 * Edits MailMergeFieldOptions. Two drop-downs list every MailMergeRenderType and
 * DocumentBarcodeType value, and a token text box holds the free-form option text. Value packs the
 * three into a new options object on each read and spreads one back over the controls on write.
 * UpdateControl shows the barcode drop-down and its label only for the Barcode render type, and it
 * runs on each render-type selection change and after each Value write.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Microsoft.Exchange.WebServices.Data;
using ExchangeData = Microsoft.Exchange.WebServices.Data;
using Aspose.Words;
using Aspose.BarCode;
using Obnevio.UI.ControlHost;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    public partial class MailMergeFieldOptionsControl : GenericControlBase, IControlHostControl<MailMergeFieldOptionsControl, MailMergeFieldOptions>
    {
        public MailMergeFieldOptionsControl()
        {
            InitializeComponent();
            foreach (MailMergeRenderType item in Enum.GetValues(typeof(MailMergeRenderType)))
            {
                uxRenderType.Items.Add(new Display<MailMergeRenderType>(item, AttributeHelper.GetEnumDisplayName(item)));
            }
            foreach (DocumentBarcodeType item in Enum.GetValues(typeof(DocumentBarcodeType)))
            {
                uxBarCodeType.Items.Add(new Display<DocumentBarcodeType>(item, AttributeHelper.GetEnumDisplayName(item)));
            }
            // Set before the render type because selecting a render type raises
            // SelectedIndexChanged. Its UpdateControl reads Value and so BarcodeType, which would
            // throw on a null selection.
            uxBarCodeType.SelectedIndex = 0;
            uxRenderType.SelectedIndex = 0;

            AcceptButton = this.uxOK;
            CancelButton = this.uxCancel;
        }


        /// <summary>
        /// Sets the proxy tokens in the control and for the text box.
        /// </summary>
        public void SetProxyTokens(IActivityProxyEx proxy)
        {
            this.uxCustomOptions.SetProxyTokens(proxy);
            // Reparses text already in the box against the newly set tokens.
            this.uxCustomOptions.TextBox.ReparseTokens();
        }



        public MailMergeRenderType RenderType
        {
            get
            {
                Display<MailMergeRenderType> display = this.uxRenderType.SelectedItem as Display<MailMergeRenderType>;
                // Throws NullReferenceException if nothing is selected; the constructor selects
                // index 0 to avoid that.
                return display.Value;
            }
            set
            {
                // Linear search over the wrapped items; a value not in the list leaves the current
                // selection unchanged.
                foreach (Display<MailMergeRenderType> item in this.uxRenderType.Items)
                {
                    if (item.Value == value)
                    {
                        this.uxRenderType.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        public DocumentBarcodeType BarcodeType
        {
            get
            {
                Display<DocumentBarcodeType> display = this.uxBarCodeType.SelectedItem as Display<DocumentBarcodeType>;
                return display.Value;
            }
            set
            {
                foreach (Display<DocumentBarcodeType> item in this.uxBarCodeType.Items)
                {
                    if (item.Value == value)
                    {
                        this.uxBarCodeType.SelectedItem = item;
                        break;
                    }
                }
            }
        }


        public MailMergeFieldOptions Value
        {
            get
            {
                return new MailMergeFieldOptions
                {
                    OptionValue = this.uxCustomOptions.Value,
                    RenderType = RenderType,
                    BarcodeType = this.BarcodeType
                };
            }
            set
            {
                // A null value is ignored and the controls keep their contents.
                if (value != null)
                {
                    RenderType = value.RenderType;
                    BarcodeType = value.BarcodeType;
                    uxCustomOptions.Value = value.OptionValue;
                    // Called explicitly because assigning the same render type again may not raise
                    // SelectedIndexChanged, which would leave barcode visibility stale.
                    UpdateControl();
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            this.uxRenderType.Focus();         
        }

        private void UpdateControl()
        {
          
            // Builds a full options object just to read its render type. For example, selecting
            // Barcode shows both barcode controls, and any other type hides them.
            this.uxBarCodeType.Visible = this.Value.RenderType == MailMergeRenderType.Barcode;
            this.uxBarcodeTypeLabel.Visible = this.Value.RenderType == MailMergeRenderType.Barcode;
        }

        private void uxRenderType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControl();
        }
    }

}
