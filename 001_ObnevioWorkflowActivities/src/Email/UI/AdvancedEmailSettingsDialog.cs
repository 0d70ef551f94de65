/*
 * A modal dialog for editing an e-mail activity's advanced options: the sender address and mail
 * server, the body length limit, the reply-to address, delivery receipts, plain-text sending and
 * attachment options. The caller sets the public properties before showing the dialog and reads
 * them back afterwards. Each getter reports the choice the controls imply rather than the raw
 * control contents. The server combo box is filled lazily through its DelayLoadData event, or
 * refilled after the manage link is used. Both paths need ContextActivity whose RootActivity is an
 * IAttachedPropertyContainer. ReadOnly disables or locks every editing control through
 * OnReadOnlyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Email.UI
{
    public class AdvancedEmailSettingsDialog : AbstractDialogForm
    {
        /// <summary>
        /// True once the body-limit option has been set explicitly or toggled; until then
        /// UseBodyLengthLimit reports null, meaning no choice was made.
        /// </summary>
        private bool hasLimitOptionChanged;

        /// <summary>
        /// Supplies the attached-property container the server list is read from; while it is null
        /// the manage link stays disabled and no servers are loaded.
        /// </summary>
        private IActivityProxyEx contextActivity;

        private IContainer components;

        private Label uxAddressLabel;

        private LfTextBox uxAddress;

        private Label uxServerLabel;

        private Button uxHelp;

        private Button uxCancel;

        private Button uxOK;

        private RadioButton uxUserServerDefaultsChoice;

        private RadioButton uxUserSpecify;

        private RtlGroupBox uxServerSettings;

        private RtlGroupBox uxAttachmentOptionsContainer;

        private AttachmentPropertiesControl uxAttachmentOptions;

        private CheckBox uxLimitEmailBody;

        private ComboBoxEx uxEmailServers;

        private LfLinkLabel uxManageEmailServers;

        private CheckBox uxReplyTo;

        private LfTextBox uxReplyToAddress;

        private FlowPanelWithLabels uxMailServerFlowPanel;

        private FlowPanelWithLabels uxReplyToFlowPanel;

        private FlowPanelWithLabels uxReceiptsFlowPanel;

        private LfWhiteComboBox uxDeliveryReceiptsChoices;

        private Label uxDeliveryReceipts;

        private CheckBox uxSendPlainText;

        private string helpTopic = "Advanced E-mail Settings";

        public AdvancedEmailSettingsDialog()
        {
            InitializeComponent();

            // One entry per enum value, in declaration order, each shown by its display-name
            // attribute.
            foreach (EmailDeliveryNotificationOption val in Enum.GetValues(typeof(EmailDeliveryNotificationOption)))
            {
                Display<EmailDeliveryNotificationOption> item = new(val, AttributeHelper.GetDisplayName<EmailDeliveryNotificationOption>(val));
                uxDeliveryReceiptsChoices.Items.Add(item);
            }
            // Preselecting the first entry gives DeliveryNotificationOptions a selected item to
            // cast even if the caller never sets it.
            uxDeliveryReceiptsChoices.SelectedIndex = 0;
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string EmailAddress
        {
            get
            {
                // Text typed in the address box is discarded when the server-defaults option is
                // chosen; the getter then returns an empty string.
                if (uxUserSpecify.Checked)
                {
                    return uxAddress.Text;
                }
                return string.Empty;
            }
            set
            {
                uxAddress.Text = value;
                // A non-empty address switches to the user-specified option, but an empty one
                // leaves the radio choice as it was.
                if (!string.IsNullOrEmpty(value))
                {
                    uxUserSpecify.Checked = true;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EmailServerReference? EmailServer
        {
            get
            {
                // Choosing server defaults yields null whatever the combo box still shows.
                if (uxUserServerDefaultsChoice.Checked)
                {
                    return null;
                }
                Display<EmailServerReference>? display = uxEmailServers.SelectedItem as Display<EmailServerReference>;
                if (display is not null)
                {
                    return display.Value;
                }
                return null;
            }
            set
            {
                if (value is not null)
                {
                    // A fresh display wrapper is built. If assigning it leaves the combo box with
                    // no selection, it is appended and selected, so a server missing from the list
                    // still appears.
                    Display<EmailServerReference> display = new(value, value.Name);
                    uxEmailServers.SelectedItem = display;
                    if (uxEmailServers.SelectedItem is null)
                    {
                        uxEmailServers.Items.Add(display);
                        uxEmailServers.SelectedItem = display;
                    }
                    // Only a non-null server selects the user-specified option; assigning null
                    // changes nothing.
                    uxUserSpecify.Checked = true;
                }
            }
        }

        public IActivityProxyEx? ContextActivity
        {
            get
            {
                return contextActivity;
            }
            set
            {
                contextActivity = value;
            }
        }

        /// <summary>
        /// Tri-state result: null when the option was never set or touched, otherwise the checkbox
        /// state.
        /// </summary>
        public bool? UseBodyLengthLimit
        {
            get
            {
                if (hasLimitOptionChanged)
                {
                    return uxLimitEmailBody.Checked;
                }
                return null;
            }
            set
            {
                if (value is null)
                {
                    // Setting Checked can raise CheckedChanged, which sets hasLimitOptionChanged;
                    // the flag is therefore cleared afterwards, or a null assignment would read
                    // back as false.
                    uxLimitEmailBody.Checked = false;
                    hasLimitOptionChanged = false;
                }
                else
                {
                    uxLimitEmailBody.Checked = value.Value;
                    hasLimitOptionChanged = true;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string? ReplyToAddress
        {
            get
            {
                // An unchecked reply-to box yields an empty string even when its text box still
                // holds an address.
                if (uxReplyTo.Checked)
                {
                    return uxReplyToAddress.Text;
                }
                return string.Empty;
            }
            set
            {
                uxReplyToAddress.Text = value;
                // Changing the checkbox fires HandleReplyToCheckChanged, which enables the address
                // box to match.
                uxReplyTo.Checked = !string.IsNullOrEmpty(value);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SendPlainTextEmail
        {
            get
            {
                return uxSendPlainText.Checked;
            }
            set
            {
                uxSendPlainText.Checked = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExportedEntryCollectionOptions AttachmentOptions
        {
            get
            {
                return uxAttachmentOptions.AttachmentOptions;
            }
            set
            {
                uxAttachmentOptions.AttachmentOptions = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EmailDeliveryNotificationOption DeliveryNotificationOptions
        {
            get
            {
                // Assumes the selected item is a Display wrapper, which the constructor's fill and
                // preselection provide.
                return ((Display<EmailDeliveryNotificationOption>)uxDeliveryReceiptsChoices.SelectedItem!).Value;
            }
            set
            {
                // A value with no matching entry leaves the previous selection in place.
                foreach (Display<EmailDeliveryNotificationOption> item in uxDeliveryReceiptsChoices.Items)
                {
                    if (item.Value == value)
                    {
                        uxDeliveryReceiptsChoices.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxAddress.ReadOnly = base.ReadOnly;
            uxEmailServers.Enabled = !base.ReadOnly;
            // The manage link also needs a context activity, because its handler reads servers
            // from the activity's root.
            uxManageEmailServers.Enabled = contextActivity is not null && !base.ReadOnly;
            uxLimitEmailBody.Enabled = !base.ReadOnly;
            uxUserServerDefaultsChoice.Enabled = !base.ReadOnly;
            uxUserSpecify.Enabled = !base.ReadOnly;
            uxAttachmentOptions.Enabled = !base.ReadOnly;
            uxReplyTo.Enabled = !base.ReadOnly;
            uxReplyToAddress.ReadOnly = base.ReadOnly;
            uxDeliveryReceiptsChoices.Enabled = !base.ReadOnly;
            uxSendPlainText.Enabled = !base.ReadOnly;
        }

        protected override void OnLoad(EventArgs e)
        {
            // The ContextActivity setter does not refresh this link, so its state is recomputed
            // here before the form shows.
            uxManageEmailServers.Enabled = contextActivity is not null && !base.ReadOnly;
            base.OnLoad(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The help registration is removed before the components are disposed.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && components is not null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the event handled and showing help here replaces the default F1 behaviour;
            // the source is reported as F1.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void Help_Click(object? sender, EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            // fromButton only chooses the event source passed along: Button for the help button,
            // F1 otherwise.
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, (!fromButton) ? HelpEventSource.F1 : HelpEventSource.Button, null);
        }

        private void HandleOptionChoice(object? sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Only the address box and server combo follow the radio choice; the manage link is
        /// governed by ReadOnly and the context activity.
        /// </summary>
        private void UpdateControls()
        {
            uxEmailServers.Enabled = uxUserSpecify.Checked;
            uxAddress.Enabled = uxUserSpecify.Checked;
        }

        private void HandleLimitBodyCheckChanged(object? sender, EventArgs e)
        {
            // Fires for programmatic and user changes alike, so any change counts as an explicit
            // choice.
            hasLimitOptionChanged = true;
        }

        /// <summary>
        /// Synchronizes the root's servers and opens the manager over them. When editable, it
        /// refills the combo box from the container and reselects a server. Any exception is shown
        /// in a short error dialog titled with this form's text.
        /// </summary>
        private void HandleManageEmailServers(object? sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (contextActivity is not null && contextActivity.RootActivity is IAttachedPropertyContainer attachedPropertyContainer)
                {
                    PropertyDesignerOptions options = new(this)
                    {
                        ContextActivity = ContextActivity
                    };
                    EmailServerReferenceCollection emailServers = AttachedPropertyUtils.SynchronizeEmailServers(attachedPropertyContainer, options, addReferenceIfObtained: true);
                    if (emailServers is not null)
                    {
                        GenericManagerOptions genericOptions = new(Obnevio.Workflow.Resources.ChooseAnEmailServerMessage);
                        // The manager opens read-only when the dialog is read-only.
                        options.ReadOnly = base.ReadOnly;
                        IAttachedProperty attachedProperty = AttachedPropertyUtils.ShowManager(attachedPropertyContainer, ContextActivity, options, genericOptions, emailServers);
                        if (!base.ReadOnly)
                        {
                            emailServers = AttachedPropertyUtils.GetEmailServers(attachedPropertyContainer)!;
                            uxEmailServers.Items.Clear();
                            // The combo box is marked loaded because its items were just filled
                            // here; the read-only branch clears the flag instead.
                            uxEmailServers.IsDataLoaded = true;
                            {
                                foreach (EmailServerReference item in (System.Collections.Generic.List<EmailServerReference>)emailServers)
                                {
                                    Display<EmailServerReference> item2 = new(item, item.Name);
                                    uxEmailServers.Items.Add(item2);
                                }

                                // The selection is restored only when the activity carries an
                                // attached e-mail server and the manager was editable.
                                if (contextActivity is IAttachedPropertyActivity<EmailServerReference> attachedPropertyActivity && !options.ReadOnly)
                                {
                                    EmailServerReference? emailServerReference = options.SelectedProperty as EmailServerReference;
                                    EmailServerReference? property = emailServers.GetProperty(attachedPropertyActivity.AttachedPropertyId);
                                    // With nothing picked in the manager and no server attached to
                                    // the activity, the combo box is left with no selection.
                                    if (emailServerReference is null && property is null)
                                    {
                                        uxEmailServers.SelectedItem = null;
                                    }
                                    else
                                    {
                                        // The manager's pick wins over the attached server. For
                                        // example, with server A attached and B picked, B is
                                        // selected; with nothing picked, A stays.
                                        if (!ReferenceEquals(emailServerReference, property) && emailServerReference is not null)
                                        {
                                            property = emailServerReference;
                                        }
                                        Display<EmailServerReference> item3 = new(property!, property!.Name);
                                        uxEmailServers.SelectItem(item3, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            uxEmailServers.IsDataLoaded = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, Text, this);
            }
        }

        /// <summary>
        /// Raised by the combo box when it needs its items. It uses the same synchronization as the
        /// manage link but adds items through the event arguments and selects nothing.
        /// </summary>
        private void HandleDelayLoadEmailServers(object? sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            if (contextActivity is not null && contextActivity.RootActivity is IAttachedPropertyContainer attachedPropertyContainer)
            {
                PropertyDesignerOptions options = new(this)
                {
                    ContextActivity = contextActivity
                };
                EmailServerReferenceCollection emailServers = AttachedPropertyUtils.SynchronizeEmailServers(attachedPropertyContainer, options, addReferenceIfObtained: true);
                if (emailServers is not null)
                {
                    foreach (EmailServerReference item in (System.Collections.Generic.List<EmailServerReference>)emailServers)
                    {
                        e.Add(new Display<EmailServerReference>(item));
                    }
                }
            }
        }

        private void HandleReplyToCheckChanged(object sender, EventArgs e)
        {
            // The address box is editable only while the reply-to box is checked.
            uxReplyToAddress.Enabled = uxReplyTo.Checked;
        }

        /// <summary>
        /// Builds the layout: texts and positions come from the form's resources, events are wired
        /// to the handlers above, and OK and Cancel close the dialog with their dialog results.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new(typeof(AdvancedEmailSettingsDialog));
            uxAddressLabel = new Label();
            uxAddress = new LfTextBox();
            uxServerLabel = new Label();
            uxHelp = new Button();
            uxCancel = new Button();
            uxOK = new Button();
            uxUserServerDefaultsChoice = new RadioButton();
            uxUserSpecify = new RadioButton();
            uxServerSettings = new RtlGroupBox();
            uxSendPlainText = new CheckBox();
            uxReceiptsFlowPanel = new FlowPanelWithLabels();
            uxDeliveryReceiptsChoices = new LfWhiteComboBox();
            uxDeliveryReceipts = new Label();
            uxReplyToFlowPanel = new FlowPanelWithLabels();
            uxReplyToAddress = new LfTextBox();
            uxReplyTo = new CheckBox();
            uxLimitEmailBody = new CheckBox();
            uxMailServerFlowPanel = new FlowPanelWithLabels();
            uxEmailServers = new ComboBoxEx();
            uxManageEmailServers = new LfLinkLabel();
            uxAttachmentOptionsContainer = new RtlGroupBox();
            uxAttachmentOptions = new AttachmentPropertiesControl();
            uxServerSettings.SuspendLayout();
            uxReceiptsFlowPanel.SuspendLayout();
            uxReplyToFlowPanel.SuspendLayout();
            uxMailServerFlowPanel.SuspendLayout();
            uxAttachmentOptionsContainer.SuspendLayout();
            SuspendLayout();
            //
            // uxAddressLabel
            //
            resources.ApplyResources(uxAddressLabel, "uxAddressLabel");
            uxAddressLabel.Name = "uxAddressLabel";
            //
            // uxAddress
            //
            resources.ApplyResources(uxAddress, "uxAddress");
            uxAddress.Name = "uxAddress";
            uxAddress.UseInternalContextMenu = true;
            //
            // uxServerLabel
            //
            resources.ApplyResources(uxServerLabel, "uxServerLabel");
            uxServerLabel.Name = "uxServerLabel";
            //
            // uxHelp
            //
            resources.ApplyResources(uxHelp, "uxHelp");
            uxHelp.Name = "uxHelp";
            uxHelp.UseVisualStyleBackColor = true;
            uxHelp.Click += Help_Click;
            //
            // uxCancel
            //
            resources.ApplyResources(uxCancel, "uxCancel");
            uxCancel.DialogResult = DialogResult.Cancel;
            uxCancel.Name = "uxCancel";
            uxCancel.UseVisualStyleBackColor = true;
            //
            // uxOK
            //
            resources.ApplyResources(uxOK, "uxOK");
            uxOK.DialogResult = DialogResult.OK;
            uxOK.Name = "uxOK";
            uxOK.UseVisualStyleBackColor = true;
            //
            // uxUserServerDefaultsChoice
            //
            resources.ApplyResources(uxUserServerDefaultsChoice, "uxUserServerDefaultsChoice");
            uxUserServerDefaultsChoice.Name = "uxUserServerDefaultsChoice";
            uxUserServerDefaultsChoice.TabStop = true;
            uxUserServerDefaultsChoice.UseVisualStyleBackColor = true;
            uxUserServerDefaultsChoice.CheckedChanged += HandleOptionChoice;
            //
            // uxUserSpecify
            //
            resources.ApplyResources(uxUserSpecify, "uxUserSpecify");
            uxUserSpecify.AutoEllipsis = true;
            uxUserSpecify.Name = "uxUserSpecify";
            uxUserSpecify.TabStop = true;
            uxUserSpecify.UseVisualStyleBackColor = true;
            uxUserSpecify.CheckedChanged += HandleOptionChoice;
            //
            // uxServerSettings
            //
            resources.ApplyResources(uxServerSettings, "uxServerSettings");
            uxServerSettings.Controls.Add(uxSendPlainText);
            uxServerSettings.Controls.Add(uxReceiptsFlowPanel);
            uxServerSettings.Controls.Add(uxReplyToFlowPanel);
            uxServerSettings.Controls.Add(uxLimitEmailBody);
            uxServerSettings.Controls.Add(uxUserSpecify);
            uxServerSettings.Controls.Add(uxUserServerDefaultsChoice);
            uxServerSettings.Controls.Add(uxMailServerFlowPanel);
            uxServerSettings.Name = "uxServerSettings";
            uxServerSettings.RightToLeftLayout = false;
            uxServerSettings.TabStop = false;
            //
            // uxSendPlainText
            //
            resources.ApplyResources(uxSendPlainText, "uxSendPlainText");
            uxSendPlainText.Name = "uxSendPlainText";
            uxSendPlainText.UseVisualStyleBackColor = true;
            //
            // uxReceiptsFlowPanel
            //
            resources.ApplyResources(uxReceiptsFlowPanel, "uxReceiptsFlowPanel");
            uxReceiptsFlowPanel.Control1 = uxDeliveryReceiptsChoices;
            uxReceiptsFlowPanel.Controls.Add(uxDeliveryReceiptsChoices);
            uxReceiptsFlowPanel.Controls.Add(uxDeliveryReceipts);
            uxReceiptsFlowPanel.Label1 = uxDeliveryReceipts;
            uxReceiptsFlowPanel.MinimumControlWidth = 0;
            uxReceiptsFlowPanel.Name = "uxReceiptsFlowPanel";
            //
            // uxDeliveryReceiptsChoices
            //
            resources.ApplyResources(uxDeliveryReceiptsChoices, "uxDeliveryReceiptsChoices");
            uxDeliveryReceiptsChoices.DrawMode = DrawMode.OwnerDrawFixed;
            uxDeliveryReceiptsChoices.DropDownStyle = ComboBoxStyle.DropDownList;
            uxDeliveryReceiptsChoices.FormattingEnabled = true;
            uxDeliveryReceiptsChoices.Name = "uxDeliveryReceiptsChoices";
            //
            // uxDeliveryReceipts
            //
            resources.ApplyResources(uxDeliveryReceipts, "uxDeliveryReceipts");
            uxDeliveryReceipts.Name = "uxDeliveryReceipts";
            //
            // uxReplyToFlowPanel
            //
            resources.ApplyResources(uxReplyToFlowPanel, "uxReplyToFlowPanel");
            uxReplyToFlowPanel.Control1 = uxReplyToAddress;
            uxReplyToFlowPanel.Controls.Add(uxReplyToAddress);
            uxReplyToFlowPanel.Controls.Add(uxReplyTo);
            uxReplyToFlowPanel.Label1 = uxReplyTo;
            uxReplyToFlowPanel.MinimumControlWidth = 0;
            uxReplyToFlowPanel.Name = "uxReplyToFlowPanel";
            //
            // uxReplyToAddress
            //
            resources.ApplyResources(uxReplyToAddress, "uxReplyToAddress");
            uxReplyToAddress.Name = "uxReplyToAddress";
            uxReplyToAddress.UseInternalContextMenu = true;
            //
            // uxReplyTo
            //
            resources.ApplyResources(uxReplyTo, "uxReplyTo");
            uxReplyTo.Name = "uxReplyTo";
            uxReplyTo.UseVisualStyleBackColor = true;
            uxReplyTo.CheckedChanged += HandleReplyToCheckChanged;
            //
            // uxLimitEmailBody
            //
            resources.ApplyResources(uxLimitEmailBody, "uxLimitEmailBody");
            uxLimitEmailBody.Name = "uxLimitEmailBody";
            uxLimitEmailBody.UseVisualStyleBackColor = true;
            uxLimitEmailBody.CheckedChanged += HandleLimitBodyCheckChanged;
            //
            // uxMailServerFlowPanel
            //
            resources.ApplyResources(uxMailServerFlowPanel, "uxMailServerFlowPanel");
            uxMailServerFlowPanel.Control1 = uxAddress;
            uxMailServerFlowPanel.Control2 = uxEmailServers;
            uxMailServerFlowPanel.Control3 = uxManageEmailServers;
            uxMailServerFlowPanel.Controls.Add(uxAddress);
            uxMailServerFlowPanel.Controls.Add(uxEmailServers);
            uxMailServerFlowPanel.Controls.Add(uxManageEmailServers);
            uxMailServerFlowPanel.Controls.Add(uxAddressLabel);
            uxMailServerFlowPanel.Controls.Add(uxServerLabel);
            uxMailServerFlowPanel.Label1 = uxAddressLabel;
            uxMailServerFlowPanel.Label2 = uxServerLabel;
            uxMailServerFlowPanel.MinimumControlWidth = 0;
            uxMailServerFlowPanel.Name = "uxMailServerFlowPanel";
            //
            // uxEmailServers
            //
            resources.ApplyResources(uxEmailServers, "uxEmailServers");
            uxEmailServers.DropDownStyle = ComboBoxStyle.DropDownList;
            uxEmailServers.DropDownWidth = 225;
            uxEmailServers.FormattingEnabled = true;
            uxEmailServers.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            uxEmailServers.IsDataLoaded = false;
            uxEmailServers.Name = "uxEmailServers";
            uxEmailServers.UseDisplayNameAttributeToDisplay = false;
            uxEmailServers.UserDelayLoadData = null;
            uxEmailServers.UseSCR149144Fix = false;
            uxEmailServers.ValueChangedTimerTick = 1000;
            uxEmailServers.DelayLoadData += HandleDelayLoadEmailServers;
            //
            // uxManageEmailServers
            //
            resources.ApplyResources(uxManageEmailServers, "uxManageEmailServers");
            uxManageEmailServers.Cursor = Cursors.Hand;
            uxManageEmailServers.LookStupidLikeStandardLinkLabel = true;
            uxManageEmailServers.Name = "uxManageEmailServers";
            uxManageEmailServers.SpaceClicksLink = false;
            uxManageEmailServers.TabStop = true;
            uxManageEmailServers.UseSystemPainting = true;
            uxManageEmailServers.LinkClicked += HandleManageEmailServers;
            //
            // uxAttachmentOptionsContainer
            //
            resources.ApplyResources(uxAttachmentOptionsContainer, "uxAttachmentOptionsContainer");
            uxAttachmentOptionsContainer.Controls.Add(uxAttachmentOptions);
            uxAttachmentOptionsContainer.Name = "uxAttachmentOptionsContainer";
            uxAttachmentOptionsContainer.RightToLeftLayout = false;
            uxAttachmentOptionsContainer.TabStop = false;
            //
            // uxAttachmentOptions
            //
            resources.ApplyResources(uxAttachmentOptions, "uxAttachmentOptions");
            uxAttachmentOptions.Name = "uxAttachmentOptions";
            uxAttachmentOptions.RightToLeftLayout = false;
            //
            // AdvancedEmailSettingsDialog
            //
            AcceptButton = uxOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = uxCancel;
            Controls.Add(uxAttachmentOptionsContainer);
            Controls.Add(uxOK);
            Controls.Add(uxCancel);
            Controls.Add(uxHelp);
            Controls.Add(uxServerSettings);
            Name = "AdvancedEmailSettingsDialog";
            uxServerSettings.ResumeLayout(false);
            uxServerSettings.PerformLayout();
            uxReceiptsFlowPanel.ResumeLayout(false);
            uxReceiptsFlowPanel.PerformLayout();
            uxReplyToFlowPanel.ResumeLayout(false);
            uxReplyToFlowPanel.PerformLayout();
            uxMailServerFlowPanel.ResumeLayout(false);
            uxMailServerFlowPanel.PerformLayout();
            uxAttachmentOptionsContainer.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
