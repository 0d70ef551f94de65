/*
 * Base property editor for item-creation options, showing a rich-text summary and opening a
 * selection dialog to edit them. WriteValueText writes the item type as a header followed by each
 * field in use as name and joined display value, or asks for the blank message when there is
 * nothing to show. ShowEditor replaces Value only when the dialog returns different options.
 * WebServices, ContextActivity, SetDefaultWebService and GetServerReference reach the web services
 * attached to the root activity through the proxy held in Context.Instance.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public partial class CreateExchangeItemEditControl : Obnevio.Workflow.UI.RichTextBoxEditControl
    {
        #region Constants

        /// <summary>
        /// Style keys registered by InitializeWriter: a bold font for the item type and field
        /// names, and blue for the item-type header.
        /// </summary>
        private const string FieldNameFontKey = "FieldNameFontKey";
        private const string ListNameColorKey = "ListName";

        #endregion Constants

        #region Public Methods

        public CreateExchangeItemEditControl()
        {
            InitializeComponent();
            this.BlankValueMessage = Obnevio.Workflow.Resources.ExchangeActivity_NoFieldValuesMessage;
        }

        #endregion Public Methods

        #region Protected and Private Methods

        /// <summary>
        /// Gets the type of the expected value.
        /// </summary>
        /// <value>The type of the expected value.</value>
        public override Type ExpectedValueType
        {
            get { return typeof(CreateExchangeItemOptions); }
        }

        /// <summary>
        /// Gets the WorkflowWebServices attached to the Root Activity.
        /// </summary>
        /// <value>The web services.</value>
        public WorkflowWebServiceCollection WebServices
        {
            get
            {
                // Each step of the chain Context, Context.Instance as IActivityProxyEx,
                // RootActivity as IAttachedPropertyContainer may be missing; any gap returns null
                // rather than throwing.
                IActivityProxyEx activity = this.Context != null && this.Context.Instance is IActivityProxyEx ? this.Context.Instance as IActivityProxyEx : null;
                IAttachedPropertyContainer attached = activity != null ? activity.RootActivity as IAttachedPropertyContainer : null;
                if (attached != null) return AttachedPropertyUtils.GetWebServices(attached, true);
                return null;
            }
        }

        /// <summary>
        /// Activity that invokes this Edit Control.
        /// </summary>
        IActivityProxyEx ContextActivity
        {
            get
            {
                if (Context != null && Context.Instance is IActivityProxyEx)
                {
                    return Context.Instance as IActivityProxyEx;
                }
                return null;
            }
        }

        #endregion Protected and Private Methods

        #region Property Editor Methods

        /// <summary>
        /// Called when the value of the Context property has been changed.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // A context change triggers a refresh, which here only defers to the base.
            RefreshContext();
        }

        /// <summary>
        /// Refres the Edit Control.
        /// </summary>
        public override void RefreshContext()
        {
            base.RefreshContext();
        }

        /// <summary>
        /// Initializes the RTF writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void InitializeWriter(Obnevio.RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetColor(ListNameColorKey, Color.Blue);
            writer.SetFont(FieldNameFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
        }

        /// <summary>
        /// Writess the value to the RTF constructor.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
        {
            // The base runs first, but every path below assigns showBlankValueMessage again, so
            // the base's value for the flag is always replaced.
            base.WriteValueText(writer, out showBlankValueMessage);

            CreateExchangeItemOptions options = (CreateExchangeItemOptions)Value;
            if (options.ExchangeItem == null)
            {
                showBlankValueMessage = true;
                return;
            }
            string itemType = options.ExchangeItem.GetItemTypeDisplayName();
            if (string.IsNullOrEmpty(itemType))
            {
                showBlankValueMessage = true;
                return;
            }
            writer.Add(itemType, ListNameColorKey, FieldNameFontKey);
            writer.AddLineBreak();
            writer.AddLineBreak();

            List<ExchangeItemFieldData> fieldsInUse = options.ExchangeItem.GetFieldsInUse();
            // The header is already written at this point, so an item type with no fields in use
            // shows the header and still requests the blank-value message.
            showBlankValueMessage = fieldsInUse.Count == 0;
            for (int i = 0; i < fieldsInUse.Count; i++)
            {
                ExchangeItemFieldData f = fieldsInUse[i];

                // Make space between each field item
                if (i > 0)
                {
                    writer.AddLineBreak();
                    writer.Add(" ", RtfWriter.DefaultColorKey, "MiniLineBreakFontKey");
                    writer.AddLineBreak();
                }

                // Each field reads as bold "Name: " followed by its joined display value in the
                // default style; e.g. two fields give Name1: v1, break, mini-font space, break,
                // Name2: v2.
                writer.Add($"{f.GetDisplayName()}: ", RtfWriter.DefaultColorKey, FieldNameFontKey);
                string fieldValue = f.GetDisplayValueAsJoinedString();
                writer.Add(fieldValue);
            }
        }

        /// <summary>
        /// Shows the editor and updates the value if the OK button is pressed.
        /// </summary>
        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();

            try
            {
                // The dialog is opened for CreateItemType.Exchange with the current options; Value
                // is replaced only when the returned options differ, and any error is shown rather
                // than propagated.
                using (CreateExchangeItemSelectionDialog dialog = new CreateExchangeItemSelectionDialog(Context, CreateItemType.Exchange))
                {
                    CreateExchangeItemOptions initialOptions = (CreateExchangeItemOptions)Value;
                    dialog.Options = initialOptions;
                    dialog.ReadOnly = ReadOnly;
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        CreateExchangeItemOptions updatedOptions = dialog.Options;
                        if (!updatedOptions.Equals(initialOptions))
                        {
                            this.Value = updatedOptions;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Sets the default web service if there is one Exchange web service in the designer.
        /// </summary>
        /// <returns></returns>
        private WorkflowWebService SetDefaultWebService(WorkflowConnection connection)
        {
            // Picks a default web service for the activity: after synchronizing the root's web
            // services with the given connection, it counts those whose Type is "Exchange" or
            // "Exchange®" (case-insensitive), stopping once a second match is seen. Only exactly
            // one match sets the activity's AttachedPropertyId and returns the resolved service;
            // zero or several leave the id untouched and return null.
            IActivityProxyEx activity = ContextActivity;
            string id = null;
            int count = 0;
            if (activity != null && activity is IAttachedPropertyActivity<WorkflowWebService>)
            {
                IAttachedPropertyContainer container = activity.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    PropertyDesignerOptions options = new PropertyDesignerOptions(this);
                    options.WorkflowConnection = connection;
                    WorkflowWebServiceCollection services = AttachedPropertyUtils.SynchronizeWebServices(container, options, false);
                    foreach (WorkflowWebService s in services)
                    {
                        if (string.Equals(s.Type, "Exchange", StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(s.Type, "Exchange®", StringComparison.OrdinalIgnoreCase))
                        {
                            id = s.InternalId;
                            count++;
                            // Two matches already rule out a default, so the rest of the list is
                            // not examined.
                            if (count > 1) break;
                        }
                    }
                }
            }
            if (count == 1)
            {
                ((IAttachedPropertyActivity<WorkflowWebService>)activity).AttachedPropertyId = id;
                return GetServerReference();
            }
            return null;
        }

        /// <summary>
        /// Gets the server reference.
        /// </summary>
        /// <returns></returns>
        private WorkflowWebService GetServerReference()
        {
            // Resolves the activity's AttachedPropertyId against WebServices; returns null when
            // the activity is not an IAttachedPropertyActivity<WorkflowWebService> or no
            // collection is reachable.
            var activity = ContextActivity as IAttachedPropertyActivity<WorkflowWebService>;
            if (activity == null) return null;
            string id = activity.AttachedPropertyId;
            var services = WebServices;
            WorkflowWebService service = null;
            if (services != null)
            {
                service = services.GetProperty(id);
            }
            return service;
        }

        #endregion Property Editor Methods
    }
}
