/*
 * Lets a user edit a RoutingActivityOptions object through a tabbed form whose pages cover
 * destination, trustee, action, fields, tags, email and wait conditions. The constructor binds the
 * pages to the activity context, wires their token events and restores a saved size. OnLoad checks
 * the connection profile, clones the options for later comparison, removes the tabs that don't fit
 * the routing kind (folder, user or group) and calls LoadOptions to fill the pages. OnFormClosing
 * writes the page values back into the same options object through SaveOptions and, when the form
 * closes as Cancel with changes, asks whether to keep them. Token menus are filtered by
 * FilterActivityTokens and extended with custom tokens, including template field tokens that are
 * fetched from the repository on demand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using WDResources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Routing.UI
{
	/// <summary>
	/// Dialog for editing the options of a routing activity.
	/// </summary>
	public class RoutingActivityOptionsDialog : Form, IConnectionProfile, ILfSerializable
    {
        /// <summary>
        /// Serves as the layout manager key in the constructor and Dispose, and as the XML element
        /// name in ReadXml and WriteXml.
        /// </summary>
        public const string XmlElementSize = "RoutingActivityOptionsDialogSize";
		/// <summary>
		/// Attribute names for the saved form size, read and written as integers by the
		/// ILfSerializable members.
		/// </summary>
		public const string XmlAttributeWidth = "Width";
		public const string XmlAttributeHeight = "Height";

        /// <summary>
        /// When true, UpdateMoveConditions removes the wait-conditions tab. When false, it makes
        /// sure that tab is present.
        /// </summary>
        bool showDelayOptions; // delay or move
        /// <summary>
        /// The instance must be a RoutingActivityProxy, because Activity casts to it. Assign it
        /// through the Context property so the pages get the same value.
        /// </summary>
        ITypeDescriptorContext context; // specifies the context that the items of the dialog can bind to
        IServiceProvider provider;
        /// <summary>
        /// The object being edited. SaveOptions writes into it during closing, so the caller sees
        /// the edits through the same reference it passed in.
        /// </summary>
        RoutingActivityOptions options;
        /// <summary>
        /// Set in OnLoad to a clone of options, or to a new instance when options is null.
        /// LoadOptions also reads fields, tags, emails and conditions from it.
        /// </summary>
        RoutingActivityOptions originalOptions; // we store these for user to know if something has changed when cancel dialog is clicked
        /// <summary>
        /// Set only by HandleCancelClick. When true, OnFormClosing skips both the no-condition
        /// warning and the cancel confirmation.
        /// </summary>
        bool cancelClicked;
        /// <summary>
        /// Once a template-field fetch fails, DelayLoadTokens returns no field tokens for the rest
        /// of the dialog's life. This keeps the error message from repeating on every menu
        /// expansion.
        /// </summary>
        bool serverError;

        /// <summary>
        /// Returns the ConnectionProfile that is associated with this dialog
        /// </summary>
        public Obnevio.Connection.ConnectionProfile ConnectionProfile { get { return connectionProfile; } }
        /// <summary>
        /// Taken from the activity once in the constructor. OnLoad aborts the dialog if it is null
        /// or lacks a server or repository, and DelayLoadTokens opens its connection from it.
        /// </summary>
        Obnevio.Connection.ConnectionProfile connectionProfile;

        /// <summary>
        /// Chains to the two-argument constructor with showDelayOptions false.
        /// </summary>
        public RoutingActivityOptionsDialog(RoutingActivityOptions options)
            : this(false, options)
        {
        }

        /// <summary>
        /// Chains to the full constructor with a null context and provider.
        /// </summary>
        public RoutingActivityOptionsDialog(bool showDelayOptions, RoutingActivityOptions options)
            : this(showDelayOptions, null, null, options)
        {
        }

        public RoutingActivityOptionsDialog(bool showDelayOptions, 
            System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, RoutingActivityOptions options)
        {
            // Must run first, because the Context and Provider setters below forward their values
            // to page controls that InitializeComponent creates.
            InitializeComponent();
            Icon = Workflow.Resources.routing;
            // Context is set before Activity is read, because Activity casts context.Instance.
            this.showDelayOptions = showDelayOptions;
            this.Context = context;
            this.Provider = provider;
            // force an exception if we are not connecting to a Routing Activity
            if (!(this.context.Instance is RoutingActivityProxy))
                Workflow.WER.NewNotSupportedException();

            // The activity's ConnectionProfile reference is read once here. DelayLoadTokens and
            // OnLoad use this captured value.
            var activity = this.Activity;
            connectionProfile = activity.ConnectionProfile;

            //set the options
            this.Options = options;

            // load the tokens
            LoadTokens();

            // Both trustee pages route their folder browse requests to the same repository folder
            // browser.
            uxRouteToGroupPage.FolderBrowserCallback = ShowFolderBrowser;
            uxRouteToUserPage.FolderBrowserCallback = ShowFolderBrowser;

            // A saved layout takes priority. Only when none exists for this key does the form fall
            // back to the fixed default size.
            string key = RoutingActivityOptionsDialog.XmlElementSize;
            if (Project.BaseProject.LayoutManager.HasLayout(key))
            {
                Project.BaseProject.LayoutManager.LoadLayout(key, this, default(Project.LayoutCultureRequirement));
            }
            else
            {
                Size = new System.Drawing.Size(478, 486);
            }

            // All three destination pages ask the dialog to show the folder browser. The user and
            // group pages also ask the dialog to open the trustee search for default folders.
            uxFolderDestinationPage.ShowFolderBrowser += HandleShowFolderBrowser;
            uxUserDestinationPage.ShowFolderBrowser += HandleShowFolderBrowser;
            uxUserDestinationPage.ConfigureDefaultFolders += HandleConfigureUserDefaultFolders;

            uxGroupDestinationPage.ShowFolderBrowser += HandleShowFolderBrowser;
            uxGroupDestinationPage.ConfigureDefaultFolders += HandleConfigureGroupDefaultFolders;
            // A change of group member style updates the forced-shortcut action and refreshes the
            // field tokens in HandleGroupRoutingOptionChanged.
            uxGroupDestinationPage.RouteToMembersStyleChanged += HandleGroupRoutingOptionChanged;
        }

        /// <summary>
        /// Casts the context instance. This throws an InvalidCastException if the instance is
        /// another type, and a NullReferenceException if context is null.
        /// </summary>
        public RoutingActivityProxy Activity
        {
            get { return (RoutingActivityProxy)context.Instance; }
        }

        #region Tokens
        /// <summary>
        /// Wires every page that shows tokens to the dialog's shared filter, validator,
        /// customization and token-dialog handlers. It runs in the constructor after Options is
        /// assigned, because FilterActivityTokens reads options.RouteToGroup whenever a page
        /// evaluates its tokens.
        /// </summary>
        private void LoadTokens()
        {
            uxFolderDestinationPage.LoadTokens(BeforeShowToken, FilterActivityTokens);
            uxUserDestinationPage.CustomizeTokens += HandleMetadataControlRequestForTokenCustomization;
            uxUserDestinationPage.LoadTokens(BeforeShowToken, FilterActivityTokens);
            uxGroupDestinationPage.CustomizeTokens += HandleMetadataControlRequestForTokenCustomization;
            uxGroupDestinationPage.LoadTokens(BeforeShowToken, FilterActivityTokens);

            uxFolderDestinationPage.ValidateToken += OnValidateToken;
            uxUserDestinationPage.ValidateToken += OnValidateToken;
            uxGroupDestinationPage.ValidateToken += OnValidateToken;

            // BeforeShowToken is detached here and attached again at the end, so the handler stays
            // attached once even if this method runs again. Removing a handler that isn't attached
            // does nothing.
            uxRouteToUserPage.BeforeShowTokenDialog -= BeforeShowToken;
            uxRouteToGroupPage.BeforeShowTokenDialog -= BeforeShowToken;
            IActivityProxyEx activity = Activity;
            uxRouteToUserPage.LoadTokens(activity, FilterActivityTokens, TokenMetaTypes.None);
            uxRouteToGroupPage.LoadTokens(activity, FilterActivityTokens, TokenMetaTypes.None);

            // The fields page hides its own field-token item and routes its token dialog to this
            // form. The RoutingResult user state tells FilterActivityTokens to hide this
            // activity's routing-result tokens here.
            uxFieldsPage.TemplateTokensControl.ShowFieldsTokenItem = false;
            uxFieldsPage.TemplateTokensControl.ShowTokenDialogEvent += BeforeShowToken2;
            uxFieldsPage.TemplateTokensControl.CustomizeTokens += HandleMetadataControlRequestForTokenCustomization;
            uxFieldsPage.TemplateTokensControl.TokenFilter = FilterActivityTokens;
            uxFieldsPage.TemplateTokensControl.TokenFilterUserState = TokenMetaTypes.RoutingResult;
            uxFieldsPage.RefreshTokens();

            // The field values control gets the same treatment as the template tokens control: no
            // built-in field token, this form's dialog, and RoutingResult excluded for this
            // activity.
            uxFieldsPage.FieldValuesControl.ShowFieldsToken = false;
            uxFieldsPage.FieldValuesControl.ShowTokenDialog += BeforeShowToken2;
            uxFieldsPage.FieldValuesControl.CustomizeTokens += HandleMetadataControlRequestForTokenCustomization;
            uxFieldsPage.FieldValuesControl.ValidateToken += OnValidateToken;
            uxFieldsPage.FieldValuesControl.TokenFilter = FilterActivityTokens;
            uxFieldsPage.FieldValuesControl.TokenFilterUserState = TokenMetaTypes.RoutingResult;
            uxFieldsPage.FieldValuesControl.RefreshTokens();

            // The tags control excludes RoutingResult tokens of this activity just like the fields
            // page, and validates custom tokens through OnValidateToken.
            uxTagsPage.TagsControl.CustomizeTokens += HandleMetadataControlRequestForTokenCustomization;
            uxTagsPage.TagsControl.ValidateToken += OnValidateToken;
            uxTagsPage.TagsControl.ShowTokenDialog += BeforeShowToken2;
            uxTagsPage.TagsControl.TokenFilter = FilterActivityTokens;
            uxTagsPage.TagsControl.TokenFilterUserState = TokenMetaTypes.RoutingResult;

            // The email page asks for custom tokens through OnGetCustomTokensForEmail, so its
            // token dialog also offers the reminder-count token. It loads without a user state, so
            // only the group rule in FilterActivityTokens applies.
            uxEmailPage.ValidateToken += OnValidateToken;
            uxEmailPage.ShowTokenDialog += OnShowTokenDialogForEmail;
            uxEmailPage.GetCustomTokens += OnGetCustomTokensForEmail;
            uxEmailPage.ShowTokenDialogForSchedule += BeforeShowToken2;
            uxEmailPage.LoadTokens(FilterActivityTokens);

            uxRouteToUserPage.BeforeShowTokenDialog += BeforeShowToken;
            uxRouteToGroupPage.BeforeShowTokenDialog += BeforeShowToken;
            // After the trustee pages' token dialog closes, both pages reload their token lists
            // through AfterShowTokenDialog.
            uxRouteToUserPage.AfterShowTokenDialog += AfterShowTokenDialog;
            uxRouteToGroupPage.AfterShowTokenDialog += AfterShowTokenDialog;
        }

        /// <summary>
        /// Reapplies FilterActivityTokens on every token-bearing page. LoadOptions calls this last,
        /// because the filter's result depends on the group destination page's route target and
        /// member style, which LoadOptions has just set.
        /// </summary>
        private void RefreshTokens()
        {
            uxFolderDestinationPage.RefreshTokens(FilterActivityTokens);
            uxUserDestinationPage.RefreshTokens(FilterActivityTokens);
            uxGroupDestinationPage.RefreshTokens(FilterActivityTokens);

            IActivityProxyEx activity = Activity;
            uxRouteToUserPage.LoadTokens(activity, FilterActivityTokens, TokenMetaTypes.None);
            uxRouteToGroupPage.LoadTokens(activity, FilterActivityTokens, TokenMetaTypes.None);

            uxFieldsPage.RefreshTokens();
            uxFieldsPage.FieldValuesControl.RefreshTokens();
            uxEmailPage.LoadTokens(FilterActivityTokens);
        }

        /// <summary>
        /// Reloads both trustee pages' tokens with the same filter and no excluded meta type, as
        /// LoadTokens and RefreshTokens do.
        /// </summary>
        private void AfterShowTokenDialog(object sender, EventArgs empty)
        {
            uxRouteToUserPage.LoadTokens(Activity, FilterActivityTokens, TokenMetaTypes.None);
            uxRouteToGroupPage.LoadTokens(Activity, FilterActivityTokens, TokenMetaTypes.None);
        }

        /// <summary>
        /// Builds tokens scoped to this activity's SafeName. The field token is a CustomToken whose
        /// children are produced lazily by DelayLoadTokens. The optional reminder-count token is
        /// int-typed and carries both the Number and Email meta types.
        /// </summary>
        private ReadOnlyCollection<Token> GetCustomTokens(bool showFieldTokens = true, bool showEmailToken = false)
        {
            List<Token> tokens = new List<Token>();
            IActivityProxyEx activity = Activity;
            string activityName = activity.SafeName;

            if (showFieldTokens)
            {
                tokens.Add(new CustomToken(activityName, WDResources.FieldsTokenName, typeof(string), DelayLoadTokens));
            }

            if (showEmailToken)
            {
                // The name joins two resource strings with a dot. With resources "X" and "Y", the
                // token name is "X.Y".
                string tokenName = string.Format("{0}.{1}", WDResources.CustomEmailToken, WDResources.CustomEmailToken_ReminderCount);
                Token reminderCountToken = new Token(activityName, tokenName, typeof(int), null, true,
                    TokenMetaTypes.Number | TokenMetaTypes.Email, TokenMetaFlags.Custom);
                reminderCountToken.AddCustomMetaType("EmailRemainderCount");
                tokens.Add(reminderCountToken);
            }

            return tokens.AsReadOnly();
        }

        /// <summary>
        /// Decides whether a token is shown. Tokens from other activities always pass. This
        /// activity's tokens pass unless they carry an excluded meta type. The excluded set is the
        /// caller's user state, when that state is a TokenMetaTypes, plus RoutingUser when routing
        /// to a group without round-robin. For example, routing to a group with style All and state
        /// RoutingResult excludes RoutingResult|RoutingUser, so a token of this activity tagged
        /// RoutingUser is hidden. With RoundRobin on member folders, the same token is shown.
        /// </summary>
        private bool FilterActivityTokens(Token token, object tokenUserState)
        {
            TokenMetaTypes excludedTypes = TokenMetaTypes.None;
            if (tokenUserState is TokenMetaTypes)
            {
                excludedTypes = (TokenMetaTypes)tokenUserState;
            }

            // Round-robin counts only when the group page targets member folders or a folder
            // collection. A RoundRobin style with GroupFolder or SpecificFolder does not count.
            bool memberFoldersRoundRobin = uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.MemberFolders &&
                uxGroupDestinationPage.RouteToMembersStyle == RouteToGroupMembersStyle.RoundRobin;
            bool folderCollectionRoundRobin = uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.FolderCollection &&
                uxGroupDestinationPage.RouteToMembersStyle == RouteToGroupMembersStyle.RoundRobin;
            bool roundRobin = memberFoldersRoundRobin | folderCollectionRoundRobin;

            // For user or folder routing, RoutingUser is never added. Only the user state can
            // exclude anything in those cases.
            if (options.RouteToGroup && !roundRobin)
            {
                excludedTypes |= TokenMetaTypes.RoutingUser;
            }

            // The activity name comparison is ordinal and case-sensitive. A token from a
            // differently cased activity name is treated as foreign and passes.
            if (string.Equals(token.ActivityName, Activity.SafeName))
            {
                if (excludedTypes == TokenMetaTypes.None)
                {
                    return true;
                }

                if (token.HasAnyMetaType(excludedTypes))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Answers a page's request for extra tokens by adding one TokenCollection. That collection
        /// holds a single TokenData for this activity, bound only to the field token, without the
        /// email reminder token.
        /// </summary>
        private void HandleMetadataControlRequestForTokenCustomization(object sender, RequestEventArgs<TokenCollection> e)
        {
            RoutingActivityProxy activity = Activity;
            TokenData tokenData = new TokenData(activity);
            tokenData.BoundTokens.UnionWith(GetCustomTokens(true, false));
            TokenCollection customTokens = new TokenCollection(new TokenData[] { tokenData });
            e.Value.Add(customTokens);
        }

        /// <summary>
        /// Accepts custom tokens named User or Group, or any version of the activity's field-token
        /// name, comparing case-insensitively. Anything else is left unhandled, so e.IsValid keeps
        /// whatever value it had. The check is skipped when context is null or another handler
        /// already decided.
        /// </summary>
        private void OnValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (context != null && e.Token.IsCustomToken && !e.Handled)
            {
                if (string.Equals(e.Token.CustomTokenName, "User", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(e.Token.CustomTokenName, "Group", StringComparison.OrdinalIgnoreCase))
                {
                    e.IsValid = true;
                    e.Handled = true;
                    return;
                }

                RoutingActivityProxy activity = context.Instance as RoutingActivityProxy;
                if (activity != null)
                {
                    // An exception thrown for one name is reported as a diagnostic and the loop
                    // goes on to the next name, so one bad entry doesn't stop validation.
                    foreach (string fieldsTokenName in activity.GetAllCustomTokenStringVersions("FieldsTokenName"))
                    {
                        try
                        {
                            if (string.Equals(fieldsTokenName, e.Token.CustomTokenName, StringComparison.OrdinalIgnoreCase))
                            {
                                e.IsValid = true;
                                e.Handled = true;
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.DiagnosticException(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Suppresses the control's own token dialog by marking the event handled, and shows this
        /// form's dialog instead, with field tokens and without the email token.
        /// </summary>
        private void BeforeShowToken2(object sender, HandledEventArgs args)
        {
            args.Handled = true;
            ShowTokenDialog(sender as ControlWithTokensMenu, true, true, false);
        }

        /// <summary>
        /// Same as BeforeShowToken2, for controls that signal through a CancelEventArgs: cancelling
        /// stops their default dialog.
        /// </summary>
        private void BeforeShowToken(object sender, CancelEventArgs args)
        {
            args.Cancel = true;
            ShowTokenDialog(sender as ControlWithTokensMenu, true, true, false);
        }

        /// <summary>
        /// The email page's dialog is the only one that also offers the reminder-count token.
        /// </summary>
        private void OnShowTokenDialogForEmail(object sender, EventArgs args)
        {
            ShowTokenDialog(sender as ControlWithTokensMenu, true, true, true);
        }

        private void OnGetCustomTokensForEmail(object sender, RequestEventArgs<IEnumerable<Token>> e)
        {
            e.Value = GetCustomTokens(true, true);
        }

        /// <summary>
        /// Supplies the child tokens of the field token when its menu is expanded. Only the
        /// field-token prefix gets children, one per template field in the repository. Each call
        /// opens and disposes its own connection. A failure sets serverError, so later calls return
        /// an empty list without contacting the server.
        /// </summary>
        private List<Token> DelayLoadTokens(string prefix)
        {
            List<Token> tokens = new List<Token>();
            string activityName = ((IActivityProxyEx)context.Instance).SafeName;

            if (prefix == WDResources.FieldsTokenName && !serverError)
            {
                try
                {
                    var connectionInfo = connectionProfile.ToConnectionInfo();
                    // On a thread-pool or background thread, the connection info is given a fixed
                    // instance id before the connection is opened.
                    if (Thread.CurrentThread.IsThreadPoolThread || Thread.CurrentThread.IsBackground)
                    {
                        connectionInfo.SetInstanceId("{CD440D0A-C966-4B7B-9743-EAFF788CC900}");
                    }

                    using (Obnevio.Connection.Lfso.LFConnection conn = Obnevio.Connection.Lfso.LFConnection.OpenConnection(connectionInfo, connectionInfo.Version))
                    {
                        var repository = conn.Repository;
                        foreach (Obnevio.Connection.Lfso.LFTemplateField field in repository.GetAllTemplateFields())
                        {
                            var fieldType = FieldTypeConverter.ToWorkflowType(field.Type);
                            Type systemType = FieldTypeConverter.ToSystemType(fieldType);
                            // A multi-valued field turns its system type into an array type and
                            // gets the MultiValue flag. For example, a multi-valued field whose
                            // workflow type maps to string yields a token of type string[].
                            if (field.MultiValued)
                            {
                                systemType = systemType.MakeArrayType();
                            }

                            // The display text comes from FieldsTokenNameFormat, filled with the
                            // field-token prefix and the field's name.
                            CustomToken fieldToken = new CustomToken(activityName, field.Name, WDResources.FieldsTokenName, systemType,
                                string.Format(WDResources.FieldsTokenNameFormat, WDResources.FieldsTokenName, field.Name));
                            if (field.MultiValued)
                            {
                                fieldToken.MetaFlags |= TokenMetaFlags.MultiValue;
                            }

                            tokens.Add(fieldToken);
                        }
                    }
                }
                catch (Exception ex)
                {
                    serverError = true;
                    Project.BaseProject.ShowErrorMessage(ex, false);
                }
            }

            return tokens;
        }

        /// <summary>
        /// Temporarily replaces the control's Tokens with a menu built from the context activity's
        /// tokens, then shows the token dialog with the custom tokens and
        /// CustomTokenCallbackHandler. The finally block restores the previous Tokens even if the
        /// dialog throws. AllTokens keeps the new list. When the activity has no token service,
        /// nothing is shown. Every caller in this file passes showDialog true.
        /// </summary>
        private void ShowTokenDialog(ControlWithTokensMenu controlWithTokenMenu, bool showDialog, bool showFieldTokens = true, bool showEmailTokens = false)
        {
            IActivityProxyEx activity = (IActivityProxyEx)Context.Instance;
            IProxyTokenService tokenService = activity.GetTokenService();
            if (tokenService != null)
            {
                TokenCollection contextTokens = tokenService.RetrieveTokenDataFromContextActivity(activity);
                List<Token> customTokens = new List<Token>(GetCustomTokens(showFieldTokens, showEmailTokens));

                List<ControlWithTokens.TokenListMenuItem> menuItems = new List<ControlWithTokens.TokenListMenuItem>();
                TokenMenuBuilder builder = new TokenMenuBuilder(menuItems);
                builder.BuildList(contextTokens);

                ReadOnlyCollection<ControlWithTokens.TokenListMenuItem> previousTokens = controlWithTokenMenu.Tokens;
                try
                {
                    controlWithTokenMenu.Tokens = menuItems.AsReadOnly();
                    controlWithTokenMenu.AllTokens = new ReadOnlyCollection<ControlWithTokens.TokenListMenuItem>(builder.AllTokens);
                    if (showDialog)
                    {
                        controlWithTokenMenu.HandleShowTokenDialog(customTokens, CustomTokenCallbackHandler);
                    }
                }
                finally
                {
                    controlWithTokenMenu.Tokens = previousTokens;
                }
            }
        }

        /// <summary>
        /// Turns a parsed custom token whose name matches a version of the field-token name into a
        /// string-typed field CustomToken. The comparison here is exact and case-sensitive, unlike
        /// the case-insensitive one in OnValidateToken. For example, a match with CustomTokenValue
        /// "Invoice" gives a token whose display text formats the field prefix with "Invoice". With
        /// no match, args.Value is left unset.
        /// </summary>
        private void CustomTokenCallbackHandler(object sender, RequestEventArgs<Token, TokenParserMatch> args)
        {
            if (args.UserData.IsCustomToken)
            {
                RoutingActivityProxy activity = context.Instance as RoutingActivityProxy;
                string activityName = activity.SafeName;
                foreach (string fieldsTokenName in activity.GetAllCustomTokenStringVersions("FieldsTokenName"))
                {
                    if (args.UserData.CustomTokenName == fieldsTokenName)
                    {
                        args.Value = new CustomToken(activityName, args.UserData.CustomTokenValue, WDResources.FieldsTokenName, typeof(string),
                            string.Format(WDResources.FieldsTokenNameFormat, WDResources.FieldsTokenName, args.UserData.CustomTokenValue));
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Raises the <see cref="Form.Shown"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Puts keyboard focus on the current tab page once the form is visible.
            tbc.SelectedTab.Focus();
        }

        /// <summary>
        /// Raises the <see cref="Form.FormClosing"/> event.
        /// </summary>
        /// <param name="e">An <see cref="FormClosingEventArgs"/> that contains the event data.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The steps run in a fixed order: the no-condition warning, the Abort exit, then base
            // processing, then saving into options, then the cancel confirmation. The warning
            // comes first, so answering No cancels the close before anything is saved.
            MoveEntry.MoveEntryAction action = uxActionsPage.Action;
            bool cleanupShortcut = uxActionsPage.CleanupShortcut;

            // Warns when the action creates a shortcut with cleanup but no wait condition is set.
            // The warning is skipped when the Cancel button was clicked.
            if (!cancelClicked &&
                action == MoveEntry.MoveEntryAction.CreateShortcut &&
                cleanupShortcut &&
                uxWaitConditionPage.Condition == null)
            {
                DialogResult result = MessageBox.Show(ActivityWarnings.RoutingActivity_NoConditionsWarning, Text, MessageBoxButtons.YesNo);
                if (result == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Abort is set by OnLoad for a missing connection profile. Returning here leaves
            // options untouched and skips the confirmation.
            if (DialogResult == DialogResult.Abort)
            {
                return;
            }

            base.OnFormClosing(e);

            // newOptions refers to the same object that SaveOptions fills. The Equals check below
            // therefore compares the edited values with the clone taken in OnLoad.
            RoutingActivityOptions newOptions = options;

            // Runs on every close that reaches this point, including Cancel, so the passed-in
            // object holds the page values in either case.
            SaveOptions(options);

            //if the user clicks the cancel button
            //then confirm the cancel
            if (originalOptions != null && !newOptions.Equals(originalOptions) &&
                DialogResult == DialogResult.Cancel && !cancelClicked &&
                Workflow.UI.WFSettings.Current.ConfirmDialogCancel &&
                !readOnly
                )
            {
                // Yes keeps the changes and closes as OK. No closes as Cancel. The default third
                // button keeps the dialog open. Yes and No both store the prompt's ShowAgain
                // choice in the setting.
                using (MessagePromptDialog dialog = new MessagePromptDialog(
                    Resources.RoutingOptionsDialogClosingConfirmation,
                        MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button3,
                        MessageBoxIcon.Warning, new MessageBoxDefaultButton[] { MessageBoxDefaultButton.Button1 }))
                {
                    dialog.Text = Text;
                    dialog.AllowKeyboardCancel = true;
                    DialogResult result = dialog.ShowDialogRtl(this);

                    if (result == DialogResult.Yes)
                    {
                        Workflow.UI.WFSettings.Current.ConfirmDialogCancel = dialog.ShowAgain;
                        HandleOKClick(uxOK, EventArgs.Empty);
                        DialogResult = DialogResult.OK;
                        e.Cancel = false;
                    }
                    else if (result == DialogResult.No)
                    {
                        Workflow.UI.WFSettings.Current.ConfirmDialogCancel = dialog.ShowAgain;
                        DialogResult = DialogResult.Cancel;
                        e.Cancel = false;
                    }
                    else
                    {
                        // Closing is cancelled and both buttons are enabled so the user can go on
                        // editing.
                        uxOK.Enabled = true;
                        uxCancel.Enabled = true;
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.HelpRequested"/> event.
        /// </summary>
        /// <param name="hevent">A <see cref="HelpEventArgs"/> that contains the event data.</param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the request handled before the base call keeps it from being passed on to
            // the parent control. The base call still raises HelpRequested for subscribers.
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void HandleHelpClick(object sender, EventArgs e)
        {
            ShowHelp(true);
        }
        /// <summary>
        /// Maps the selected tab to a help topic keyword. A tab with no mapping gets an empty
        /// keyword. The source is reported as Button for the Help button and as Menu for a help
        /// request such as F1.
        /// </summary>
        private void ShowHelp(bool fromButton)
        {
            if (tbc.SelectedTab != null)
            {
                string helpKeyword = string.Empty;
                if (tbc.SelectedTab == tabDestination)
                {
                    helpKeyword = "Destination Tab Folder";
                }
                else if (tbc.SelectedTab == uxGroupDestination)
                {
                    helpKeyword = "Destination Tab Group";
                }
                else if (tbc.SelectedTab == uxUserDestination)
                {
                    helpKeyword = "Destination Tab User";
                }
                else if (tbc.SelectedTab == uxGroupPage)
                {
                    helpKeyword = "Group Tab";
                }
                else if (tbc.SelectedTab == tabUser)
                {
                    helpKeyword = "User Tab";
                }
                else if (tbc.SelectedTab == uxTagsTab)
                {
                    helpKeyword = "Tags Tab";
                }
                else if (tbc.SelectedTab == tabEmail)
                {
                    helpKeyword = "E-mail Tab";
                }
                else if (tbc.SelectedTab == tabConditions)
                {
                    helpKeyword = "Wait Conditions Tab";
                }
                else if (tbc.SelectedTab == tabMetadata)
                {
                    helpKeyword = "Fields Tab";
                }
                else if (tbc.SelectedTab == uxActionsTab)
                {
                    helpKeyword = "Action (for Routing Activities)";
                }

                Project.LfHelpProvider.ShowHelp(tbc.SelectedTab, HelpNavigator.Topic, helpKeyword, true, fromButton ? Project.HelpEventSource.Button : Project.HelpEventSource.Menu, null);
            }
        }

        private void HandleCancelClick(object sender, EventArgs e)
        {
            // Read by OnFormClosing to skip the warning and the cancel confirmation.
            cancelClicked = true;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the <see cref="RoutingActivityOptions"/> displayed in the dialog
        /// </summary>
        public RoutingActivityOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// An index into the current TabPages. After OnLoad removes tabs, the same number can point
        /// to a different page.
        /// </summary>
        public int SelectedTab
        {
            get { return tbc.SelectedIndex; }
            set { tbc.SelectedIndex = value; }
        }

        /// <summary>
        /// Pushes the value to every page only when it changes. Read-only also suppresses the
        /// cancel confirmation in OnFormClosing.
        /// </summary>
        bool readOnly; public bool ReadOnly { [System.Diagnostics.DebuggerStepThrough] get { return readOnly; }
            set 
            {
                if (readOnly != value)
                {
                    readOnly = value;

                    uxFolderDestinationPage.ReadOnly = readOnly;
                    uxActionsPage.ReadOnly = readOnly;
                    uxRouteToUserPage.IsReadOnly = readOnly;
                    uxUserDestinationPage.ReadOnly = readOnly;
                    uxRouteToGroupPage.IsReadOnly = readOnly;
                    uxGroupDestinationPage.ReadOnly = readOnly;
                    uxTagsPage.ReadOnly = readOnly;
                    uxFieldsPage.ReadOnly = readOnly;
                    uxEmailPage.ReadOnly = readOnly;
                    uxTagsPage.ReadOnly = readOnly;
                    uxWaitConditionPage.ReadOnly = readOnly;
               }
            }
        }
        #endregion

        /// <summary>
        /// Forwarded only to the email and wait-condition pages.
        /// </summary>
        protected IServiceProvider Provider
        {
            get { return provider; }
            set
            {
                this.provider = value;
                uxEmailPage.Provider = value;
                uxWaitConditionPage.Provider = value;
            }
        }

        /// <summary>
        /// Forwarded to the three destination pages and the fields, tags, email and wait-condition
        /// pages only when the value changes. The trustee pages get the activity directly through
        /// LoadTokens and LoadOptions instead.
        /// </summary>
        protected ITypeDescriptorContext Context
        {
            get { return context; }
            set
            {
                if (context != value)
                {
                    this.context = value;

                    uxFolderDestinationPage.Context = context;
                    uxUserDestinationPage.Context = context;
                    uxGroupDestinationPage.Context = context;

                    uxFieldsPage.Context = context;
                    uxTagsPage.Context = context;
                    uxEmailPage.Context = context;
                    uxWaitConditionPage.Context = context;
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="Form.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {

            // validate the connection profile
            if (this.connectionProfile == null ||
                string.IsNullOrEmpty(connectionProfile.Server) ||
                string.IsNullOrEmpty(connectionProfile.Repository))
            {
                // The dialog closes as Abort. OnFormClosing sees that result and returns before
                // saving anything.
                RtlMessageBox.ShowError(this, ActivityWarnings.ConnectionProfileNeeded, Text);
                this.DialogResult = DialogResult.Abort;
                this.Close();
                return;
            }

            // make a copy of the options to compare if something
            // has changed when the dialog is canceled
            if (options == null)
            {
                originalOptions = new RoutingActivityOptions();
            }
            else
            {
                originalOptions = options.Clone();
            }

            // The selected index is remembered across the tab removals and then restored as a
            // number, not as a page.
            int selectedTabIndex = this.SelectedTab;
            // Group routing keeps the group and group-destination tabs, user routing keeps the
            // user and user-destination tabs, and folder routing keeps only the folder destination
            // tab. Group is tested first, so it wins if both flags are set.
            if (options.RouteToGroup)
            {
                tbc.TabPages.Remove(tabDestination);
                tbc.TabPages.Remove(tabUser);
                tbc.TabPages.Remove(uxUserDestination);
            }
            else if (options.RouteToUser)
            {
                tbc.TabPages.Remove(tabDestination);
                tbc.TabPages.Remove(uxGroupPage);
                tbc.TabPages.Remove(uxGroupDestination);
            }
            else
            {
                tbc.TabPages.Remove(tabUser);
                tbc.TabPages.Remove(uxUserDestination);
                tbc.TabPages.Remove(uxGroupPage);
                tbc.TabPages.Remove(uxGroupDestination);
            }
            this.SelectedTab = selectedTabIndex;


            // LoadOptions runs after the tabs are pruned, and UpdateMoveConditions runs after
            // that, removing or re-adding the conditions tab.
            LoadOptions();
            UpdateMoveConditions();

            // The conditions tab is not reached by the Tab key.
            this.tabConditions.TabStop = false;

            base.OnLoad(e);
        }

        /// <summary>
        /// Fills the pages from options, mapping option flags to each destination page's route
        /// target. For a group the priority is UseCustomFolders, then member folders, then group
        /// folder, then specific folder. For example, UseCustomFolders false,
        /// RouteToGroupMemberFolders false and RouteToGroupFolder true select GroupFolder and show
        /// UserOrGroupDefaultFolder.
        /// </summary>
        private void LoadOptions()
        {
            if (options.RouteToGroup)
            {
                uxGroupDestinationPage.RouteToMembersStyle = options.GroupRoutingOption;

                if (options.UseCustomFolders)
                {
                    uxGroupDestinationPage.RouteTo = GroupDestinationTabPage.RoutingTarget.FolderCollection;
                    uxGroupDestinationPage.FolderCollection = options.FolderMapOptions;
                    uxGroupDestinationPage.UseGroupFolderAsFallbackForFolderCollection = options.RouteToGroupFolder;
                    uxGroupDestinationPage.GroupDefaultFolder = options.UserOrGroupDefaultFolder;
                }
                else
                {
                    if (options.RouteToGroupMemberFolders)
                    {
                        uxGroupDestinationPage.RouteTo = GroupDestinationTabPage.RoutingTarget.MemberFolders;
                    }
                    else if (options.RouteToGroupFolder)
                    {
                        uxGroupDestinationPage.GroupDefaultFolder = options.UserOrGroupDefaultFolder;
                        uxGroupDestinationPage.RouteTo = GroupDestinationTabPage.RoutingTarget.GroupFolder;
                    }
                    else
                    {
                        uxGroupDestinationPage.RouteTo = GroupDestinationTabPage.RoutingTarget.SpecificFolder;
                    }
                }

                //always assign the value
                uxGroupDestinationPage.SpecifiedFolder = options.SpecifiedFolder;
                // The group trustee page gets the options, the activity and the captured
                // connection profile so it can show the selected trustee.
                uxRouteToGroupPage.LoadOptions(options, Activity, ConnectionProfile);
            }
            else if (options.RouteToUser)
            {
                if (options.UseCustomFolders)
                {
                    uxUserDestinationPage.RouteTo = UserDestinationTabPage.RoutingTarget.FolderCollection;
                    uxUserDestinationPage.FolderCollection = options.FolderMapOptions;
                }
                else
                {
                    if (options.RouteToSpecifiedFolder)
                    {
                        uxUserDestinationPage.RouteTo = UserDestinationTabPage.RoutingTarget.SpecificFolder;
                    }
                    else
                    {
                        uxUserDestinationPage.RouteTo = UserDestinationTabPage.RoutingTarget.UserFolder;
                    }
                }

                //always assign the value
                uxUserDestinationPage.SpecifiedFolder = options.SpecifiedFolder;
                // The user branch mirrors the group branch with UserFolder in place of the group
                // targets.
                uxRouteToUserPage.LoadOptions(options, Activity, ConnectionProfile);
            }
            else
            {
                // In folder mode the folder is read from originalOptions. It holds the same value,
                // because the clone was made in OnLoad just before this call.
                uxFolderDestinationPage.SpecifiedFolder = originalOptions.SpecifiedFolder;
            }

            //then load the action, indirection and validate folder structure
            uxActionsPage.Action = options.MoveEntryOptions.Action;
            uxActionsPage.Subject = options.MoveEntryOptions.Subject;
            uxActionsPage.IndirectionLevel = options.MoveEntryOptions.IndirectionLevel;
            uxActionsPage.ValidateFolderStructure = options.MoveEntryOptions.Destination.ValidateFolderStructure;
            uxActionsPage.CleanupShortcut = options.HasFlag(RoutingActivityOptionFlags.CleanupShortcut);

            //load tags
            uxFieldsPage.Template = originalOptions.Template;
            uxFieldsPage.FieldValues = originalOptions.FieldDataInformation;

            uxTagsPage.InitializeTags(originalOptions.TagsToAddInformation, originalOptions.TagsToRemoveInformation);
            uxEmailPage.Emails = originalOptions.RoutingEmails;
            uxWaitConditionPage.Condition = originalOptions.ConditionEx;

            // The selection option sets the default-folder label text. Only FromToken uses
            // RoutingUserData, formatting it into the label when it is non-empty and falling back
            // to the generic runtime text otherwise.
            switch (options.RoutingSelectionOption)
            {
                case RoutingActivityUserSelectionOption.Initiator:
                    //set the text of the group(user) folder to the option destination folder
                    uxGroupDestinationPage.GroupDefaultFolder = WDResources.InitiatorDefaultFolder;
                    break;
                case RoutingActivityUserSelectionOption.FromToken:
                    //set the text of the group(user) folder to the option destination folder
                    if (string.IsNullOrEmpty(options.RoutingUserData) == false)
                    {
                        uxUserDestinationPage.UserDefaultFolder = string.Format(WDResources.RuntimeDecidedUserFolderWithValue, options.RoutingUserData);
                        uxGroupDestinationPage.GroupDefaultFolder = string.Format(WDResources.RuntimeDecidedGroupFolderWithValue, options.RoutingUserData);
                    }
                    else
                    {
                        uxUserDestinationPage.UserDefaultFolder = WDResources.RuntimeDecidedUserFolder;
                        uxGroupDestinationPage.GroupDefaultFolder = WDResources.RuntimeDecidedGroupFolder;
                    }
                    break;
                case RoutingActivityUserSelectionOption.None:
                case RoutingActivityUserSelectionOption.SingleUser:
                    // should already be taken care of.
                    break;
            }

            uxWaitConditionPage.ConditionTarget = originalOptions.ConditionTarget;

            // With group routing and member style All, the action page is forced to create a
            // shortcut. HandleGroupRoutingOptionChanged keeps this in step later.
            if (this.options.RoutingType == RoutingActivityType.Group)
            {
                uxActionsPage.ForceActionToCreateAShortcut = this.uxGroupDestinationPage.RouteToMembersStyle == RouteToGroupMembersStyle.All;
            }

            // Asks the active trustee page to resolve the real folder for the label text just
            // shown. UpdateTrusteeFolderCallback writes the answer back. Folder mode uses the user
            // controls here, and the callback ignores the result.
            Control control = options.RouteToGroup ? (Control)uxGroupDestinationPage.GroupDefaultFolderControl : (Control)uxUserDestinationPage.UserDefaultFolderControl;
            TrusteeTabPage page = options.RouteToGroup ? uxRouteToGroupPage : uxRouteToUserPage;

            page.RequestFolderLookup(control.Text, control, UpdateTrusteeFolderCallback);
            // Runs last, because the token filter reads the group page state set above.
            RefreshTokens();
        }

        private void HandleOKClick(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The inverse of LoadOptions. Each branch sets every destination flag explicitly, so
        /// exactly one target is recorded. Writes go into the object passed in, which OnFormClosing
        /// passes as the dialog's own options.
        /// </summary>
        private void SaveOptions(RoutingActivityOptions options)
        {
            if (options.RouteToUser)
            {
                if (uxUserDestinationPage.RouteTo == UserDestinationTabPage.RoutingTarget.UserFolder)
                {
                    options.UserOrGroupDefaultFolder = uxUserDestinationPage.UserDefaultFolder;
                    options.RouteToSpecifiedFolder = false;
                    options.UseCustomFolders = false;
                }
                else if (uxUserDestinationPage.RouteTo == UserDestinationTabPage.RoutingTarget.FolderCollection)
                {
                    options.FolderMapOptions = uxUserDestinationPage.FolderCollection;
                    options.UserOrGroupDefaultFolder = uxUserDestinationPage.UserDefaultFolder;
                    options.RouteToSpecifiedFolder = false;
                    options.UseCustomFolders = true;

                }
                else
                {
                    options.SpecifiedFolder = uxUserDestinationPage.SpecifiedFolder;
                    options.RouteToSpecifiedFolder = true;
                    options.UseCustomFolders = false;
                }

                uxRouteToUserPage.SaveOptions(options);
            }
            else if (options.RouteToGroup)
            {
                if (uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.GroupFolder)
                {
                    options.UserOrGroupDefaultFolder = uxGroupDestinationPage.GroupDefaultFolder;
                    options.GroupRoutingOption = RouteToGroupMembersStyle.None;
                    options.RouteToGroupMemberFolders = false;
                    options.RouteToGroupFolder = true;
                    options.RouteToSpecifiedFolder = false;
                    options.UseCustomFolders = false;
                }
                else if (uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.MemberFolders)
                {
                    options.GroupRoutingOption = this.uxGroupDestinationPage.RouteToMembersStyle;
                    options.RouteToGroupMemberFolders = true;
                    options.RouteToGroupFolder = false;
                    options.RouteToSpecifiedFolder = false;
                    options.UseCustomFolders = false;
                }
                else if (uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.FolderCollection)
                {
                    // A folder collection also records its fallback. With the group-folder
                    // fallback it sets RouteToGroupFolder and the default folder. Without it, it
                    // sets member folders with the chosen member style.
                    options.FolderMapOptions = uxGroupDestinationPage.FolderCollection;
                    options.UseCustomFolders = true;
                    if (uxGroupDestinationPage.UseGroupFolderAsFallbackForFolderCollection)
                    {
                        options.UserOrGroupDefaultFolder = uxGroupDestinationPage.GroupDefaultFolder;
                        options.RouteToGroupMemberFolders = false;
                        options.RouteToGroupFolder = true;
                    }
                    else
                    {
                        options.GroupRoutingOption = this.uxGroupDestinationPage.RouteToMembersStyle;
                        options.RouteToGroupMemberFolders = true;
                        options.RouteToGroupFolder = false;
                    }
                    options.RouteToSpecifiedFolder = false;
                }
                else
                {
                    options.SpecifiedFolder = uxGroupDestinationPage.SpecifiedFolder;
                    options.GroupRoutingOption = RouteToGroupMembersStyle.None;
                    options.RouteToGroupMemberFolders = false;
                    options.RouteToGroupFolder = false;
                    options.RouteToSpecifiedFolder = true;
                    options.UseCustomFolders = false;
                }

                uxRouteToGroupPage.SaveOptions(options);

            }
            else
            {
                //go to a specific folder
                options.RouteToFolder = true;
                options.SpecifiedFolder = uxFolderDestinationPage.SpecifiedFolder;
                // this is important to reset in the settings file
                options.RoutingSelectionOption = RoutingActivityUserSelectionOption.None;
            }

            //save the options for the move
            options.MoveEntryOptions.Action = uxActionsPage.Action;
            options.MoveEntryOptions.Subject = uxActionsPage.Subject;
            options.MoveEntryOptions.IndirectionLevel = uxActionsPage.IndirectionLevel;
            options.MoveEntryOptions.Destination.ValidateFolderStructure = uxActionsPage.ValidateFolderStructure;
            options.SetFlag(RoutingActivityOptionFlags.CleanupShortcut, uxActionsPage.CleanupShortcut);


            options.RoutingEmails = uxEmailPage.Emails;
            options.Template = uxFieldsPage.Template;
            options.FieldDataInformation = uxFieldsPage.FieldValues;
            // The tag lists are copied into new lists, so options does not share the collections
            // held by the tags page.
            options.TagsToAddInformation = new List<Activities.AssignTag.TagValue>(uxTagsPage.TagsToAdd);
            options.TagsToRemoveInformation = new List<Activities.AssignTag.TagValue>(uxTagsPage.TagsToRemove);
            options.ConditionEx = uxWaitConditionPage.Condition;
            options.ConditionTarget = uxWaitConditionPage.ConditionTarget;
        }

        /// <summary>
        /// Called from OnLoad after the routing tabs are pruned. When the conditions tab is
        /// re-added, it goes at the end, and focus moves to the next control after it.
        /// </summary>
        private void UpdateMoveConditions()
        {
            if (showDelayOptions)
            {
                // hide condition tab if we show only delay options
                tbc.TabPages.Remove(tabConditions);
            }
            else
            {
                if (!tbc.TabPages.Contains(tabConditions))
                {
                    tbc.TabPages.Add(tabConditions);
                    tbc.SelectNextControl(tabConditions, true, true, true, true);
                }
            }
        }

        /// <summary>
        /// Marks the user default folder as updating and asks the trustee page to look the folder
        /// up again. The callback clears the flag.
        /// </summary>
        private void HandleRouteToUserPageValueChanged(object sender, EventArgs e)
        {
            uxUserDestinationPage.UpdatingDefaultFolder = true;
            uxRouteToUserPage.RequestFolderLookup(null, uxUserDestinationPage, UpdateTrusteeFolderCallback);
        }
    
        /// <summary>
        /// Opens the trustee search with default mode and groups allowed, but only after a
        /// directory is chosen. Otherwise an error is shown.
        /// </summary>
        private void HandleConfigureUserDefaultFolders(object sender, EventArgs e)
        {
            if (uxRouteToUserPage.SelectedDirectory != null)
            {
                uxRouteToUserPage.BrowseForTrustee(
                      default(WorkflowUserSearchDialog.SearchMode), true, WorkflowUserSearchDialog.AdditionalPropertyTypes.None);
            }
            else
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.RoutingUserDialog_TrusteeDirectoryMustBeSelected, CommonWorkflowStrings.Error);
            }
        }
        
        /// <summary>
        /// Keeps the forced-shortcut rule in step with the member style, tells a group proxy about
        /// the new style, and refreshes the fields page tokens.
        /// </summary>
        private void HandleGroupRoutingOptionChanged(object sender, EventArgs e)
        {
            this.uxActionsPage.ForceActionToCreateAShortcut = this.uxGroupDestinationPage.RouteToMembersStyle == RouteToGroupMembersStyle.All;

            if (this.Context != null && this.Context.Instance is RoutingGroupProxy)
            {
                var routingActivityProxy = this.Context.Instance as RoutingGroupProxy;
                routingActivityProxy.SetDialogGroupRoutingOption(this.uxGroupDestinationPage.RouteToMembersStyle);

                this.uxFieldsPage.RefreshTokens();
            }
        }
    

        /// <summary>
        /// Same as the user variant, for the group destination page.
        /// </summary>
        private void HandleRouteToGroupPageValueChanged(object sender, EventArgs e)
        {
            uxGroupDestinationPage.UpdatingDefaultFolder = true;
            uxRouteToGroupPage.RequestFolderLookup(null, uxGroupDestinationPage, UpdateTrusteeFolderCallback);
        }
        
        
        /// <summary>
        /// Chooses the trustee search setup from the group route target. MemberFolders, or
        /// FolderCollection without the group-folder fallback, allows users only, in tree mode,
        /// with UsersInGroup. GroupFolder, or FolderCollection with the fallback, allows groups in
        /// tree mode. SpecificFolder passes a null mode with groups allowed.
        /// </summary>
        private void HandleConfigureGroupDefaultFolders(object sender, EventArgs e)
        {
            if (uxRouteToGroupPage.SelectedDirectory != null)
            {
                bool allowgroups = true;
                WorkflowUserSearchDialog.SearchMode? searchMode = null;
                WorkflowUserSearchDialog.AdditionalPropertyTypes property = WorkflowUserSearchDialog.AdditionalPropertyTypes.None;

                if (uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.MemberFolders)
                {
                    allowgroups = false;
                    searchMode = WorkflowUserSearchDialog.SearchMode.Tree;
                    property = WorkflowUserSearchDialog.AdditionalPropertyTypes.UsersInGroup;
                }
                else if (uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.GroupFolder)
                {
                    searchMode = WorkflowUserSearchDialog.SearchMode.Tree;
                }
                else if (uxGroupDestinationPage.RouteTo == GroupDestinationTabPage.RoutingTarget.FolderCollection)
                {
                    if (uxGroupDestinationPage.UseGroupFolderAsFallbackForFolderCollection)
                    {
                        searchMode = WorkflowUserSearchDialog.SearchMode.Tree;
                    }
                    else
                    {
                        allowgroups = false;
                        searchMode = WorkflowUserSearchDialog.SearchMode.Tree;
                        property = WorkflowUserSearchDialog.AdditionalPropertyTypes.UsersInGroup;
                    }
                }

                uxRouteToGroupPage.BrowseForTrustee(searchMode, allowgroups, property);
            }
            else
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.RoutingGroupDialog_TrusteeDirectoryMustBeSelected, CommonWorkflowStrings.Error);
            }
        }

        #region TrusteeGUI-AccessListControl
        #region GetTrustee / GetTrusteeFolder / GetTrusteesFolders
        /// <summary>
        /// Receives the result of a folder lookup. It clears the updating flag of the active
        /// destination page and, when folder is not null, shows it as the default folder. A null
        /// folder keeps the current text. In folder mode nothing changes.
        /// </summary>
        private void UpdateTrusteeFolderCallback(string folder, Exception error)
        {
            if (options.RouteToGroup)
            {
                uxGroupDestinationPage.UpdatingDefaultFolder = false;
                if (folder != null)
                {
                    uxGroupDestinationPage.GroupDefaultFolder = folder;
                }
            }
            else if (options.RouteToUser)
            {
                uxUserDestinationPage.UpdatingDefaultFolder = false;
                if (folder != null)
                {
                    uxUserDestinationPage.UserDefaultFolder = folder;
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Sets e.Value only when the user picked a different path, so an unchanged or cancelled
        /// browse leaves e.Value unset.
        /// </summary>
        private void HandleShowFolderBrowser(object sender, RequestEventArgs<string, string> e)
        {
            var selectedPath = ShowFolderBrowser(e.UserData);
            if (selectedPath != e.UserData)
            { e.Value = selectedPath; }
        }

        /// <summary>
        /// Returns the path chosen in the repository folder browser on OK. Otherwise it returns
        /// currentFolder unchanged, showing any error in a short error dialog. It uses the profile
        /// of the context instance, through IWorkflowProfile, rather than the connectionProfile
        /// field.
        /// </summary>
        private string ShowFolderBrowser(string currentFolder)
        {
     
                // The local connectionProfile and options names hide the fields of the same names
                // within this method.
                var iWorkflowProfile = this.Context.Instance as IWorkflowProfile;
                Obnevio.Connection.ConnectionProfile connectionProfile = null;
                if (iWorkflowProfile != null)
                    connectionProfile = iWorkflowProfile.ConnectionProfile;

                if (connectionProfile != null)
                {
                    try
                    {
                        using (Obnevio.Connection.Lfso.LFConnection conn = Obnevio.Connection.Lfso.LFConnection.OpenConnection(
                            connectionProfile.ToConnectionInfo()))
                        {
                            Obnevio.Connection.Lfso.FolderBrowserOptions options = new Obnevio.Connection.Lfso.FolderBrowserOptions();
                            options.RightToLeft = RightToLeft;
                            options.InitialPath = currentFolder;
                            options.ParentWindow = this;

                            // clear the 'wait' cursor so we don't see the cursor change 
                            // behind the folder browser
                            Cursor.Current = Cursors.Default;
                            Obnevio.Connection.Lfso.FolderBrowserResults results = conn.Repository.ShowFolderBrowser(options);
                            if (results.Result == DialogResult.OK)
                            {
                                return results.SelectedPath;
                            } 
                            else if (results.Error != null)
                            {
                                Workflow.ShortErrorDialog.ShowDialog(results.Error, this);
                            }
                        }
                        }
                    catch (Exception ex)
                    {
                        Workflow.ShortErrorDialog.ShowDialog(ex, this);
                    }
                }

            return currentFolder;
        }


        #region ILfSerializable Members

        /// <summary>
        /// Moves to the size element if the reader isn't already on it. Width and height fall back
        /// to the current size when an attribute is missing. If the element is never found, the
        /// size is left unchanged.
        /// </summary>
        void ILfSerializable.ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
		{
            if (reader.Name != XmlElementSize)
            {
                if (!reader.ReadToFollowing(XmlElementSize))
                {
                    // this is a required element.  it is required for us to return the correct data
                    return;
                }
            }

            int width = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeWidth, this.Width);
            int height = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeHeight, this.Height);

			// Consumes the empty element so the reader ends up past it.
			Obnevio.Serialization.XmlUtility.ReadEmptyElement(reader, null);
			this.Size = new System.Drawing.Size(width, height);
		}

		/// <summary>
		/// Writes the current width and height as attributes of the size element. ReadXml reads
		/// them back.
		/// </summary>
		void ILfSerializable.WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
		{
            writer.WriteStartElement(XmlElementSize);
			XmlUtility.WriteAttributeString(writer, XmlAttributeWidth, this.Width);
			XmlUtility.WriteAttributeString(writer, XmlAttributeHeight, this.Height);
			writer.WriteEndElement();
		}
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			
			// Saves the layout under the size key on every Dispose call, whether or not disposing
			// is true. The constructor loads it again on the next open.
			Project.BaseProject.LayoutManager.SaveLayout(RoutingActivityOptionsDialog.XmlElementSize, this);
			base.Dispose( disposing );
		}

		#endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Container for designer components. Dispose disposes it when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Returns Cancel and is the form's CancelButton, so Escape clicks it too. Its click sets
        /// cancelClicked.
        /// </summary>
        private System.Windows.Forms.Button uxCancel;
        /// <summary>
        /// Returns OK and is the form's AcceptButton. OnFormClosing then saves the page values into
        /// options.
        /// </summary>
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private Obnevio.UI.LfTextBox DefaultFolderMapping;
        private Obnevio.UI.RtlTabPage tabConditions;
        private Obnevio.UI.RtlTabPage tabEmail;
        private Obnevio.UI.RtlTabPage uxUserDestination;
        private Obnevio.UI.RtlTabPage tabUser;
        private Obnevio.UI.RtlTabPage tabDestination;
        /// <summary>
        /// Holds all ten tab pages as added in InitializeComponent. OnLoad removes the routing tabs
        /// that don't apply, and UpdateMoveConditions may remove or re-add the conditions tab.
        /// </summary>
        private System.Windows.Forms.TabControl tbc;
        private Obnevio.UI.RtlTabPage uxGroupPage;
        private Obnevio.UI.RtlTabPage uxGroupDestination;
        private Obnevio.UI.RtlTabPage tabMetadata;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.RtlTabPage uxTagsTab;
        private Obnevio.Workflow.Activities.AssignTag.TagsControl tagsControl1;
        private Obnevio.UI.RtlTabPage uxActionsTab;
        /// <summary>
        /// The user and group trustee pages share one type. They differ in the options they load
        /// and save and in the trustee search settings passed to BrowseForTrustee.
        /// </summary>
        private TrusteeTabPage uxRouteToUserPage;
        private TrusteeTabPage uxRouteToGroupPage;
        private FieldsTabPage uxFieldsPage;
        private TagsTabPage uxTagsPage;
        private ActionsTabPage uxActionsPage;
        private FolderDestinationTabPage uxFolderDestinationPage;
        private UserDestinationTabPage uxUserDestinationPage;
        /// <summary>
        /// Its route target and member style drive FilterActivityTokens, the forced-shortcut rule
        /// and the trustee search setup.
        /// </summary>
        private GroupDestinationTabPage uxGroupDestinationPage;
        private EmailTabPage uxEmailPage;
        /// <summary>
        /// Its Condition is checked in OnFormClosing for the shortcut-cleanup warning, and it is
        /// saved together with ConditionTarget.
        /// </summary>
        private WaitConditionTabPage uxWaitConditionPage;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoutingActivityOptionsDialog));
            Obnevio.Workflow.Activities.LookupUser.CustomFolderMapOptions customFolderMapOptions1 = new Obnevio.Workflow.Activities.LookupUser.CustomFolderMapOptions();
            Obnevio.Workflow.Activities.LookupUser.CustomFolderMapOptions customFolderMapOptions2 = new Obnevio.Workflow.Activities.LookupUser.CustomFolderMapOptions();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.DefaultFolderMapping = new Obnevio.UI.LfTextBox();
            this.uxHelp = new System.Windows.Forms.Button();
            this.tbc = new System.Windows.Forms.TabControl();
            this.tabDestination = new Obnevio.UI.RtlTabPage();
            this.uxFolderDestinationPage = new FolderDestinationTabPage();
            this.tabUser = new Obnevio.UI.RtlTabPage();
            this.uxRouteToUserPage = new TrusteeTabPage();
            this.uxUserDestination = new Obnevio.UI.RtlTabPage();
            this.uxUserDestinationPage = new UserDestinationTabPage();
            this.uxGroupPage = new Obnevio.UI.RtlTabPage();
            this.uxRouteToGroupPage = new TrusteeTabPage();
            this.uxGroupDestination = new Obnevio.UI.RtlTabPage();
            this.uxGroupDestinationPage = new GroupDestinationTabPage();
            this.uxActionsTab = new Obnevio.UI.RtlTabPage();
            this.uxActionsPage = new ActionsTabPage();
            this.tabMetadata = new Obnevio.UI.RtlTabPage();
            this.uxFieldsPage = new FieldsTabPage();
            this.uxTagsTab = new Obnevio.UI.RtlTabPage();
            this.uxTagsPage = new TagsTabPage();
            this.tabEmail = new Obnevio.UI.RtlTabPage();
            this.uxEmailPage = new EmailTabPage();
            this.tabConditions = new Obnevio.UI.RtlTabPage();
            this.uxWaitConditionPage = new WaitConditionTabPage();
            this.tagsControl1 = new Obnevio.Workflow.Activities.AssignTag.TagsControl();
            this.tbc.SuspendLayout();
            this.tabDestination.SuspendLayout();
            this.tabUser.SuspendLayout();
            this.uxUserDestination.SuspendLayout();
            this.uxGroupPage.SuspendLayout();
            this.uxGroupDestination.SuspendLayout();
            this.uxActionsTab.SuspendLayout();
            this.tabMetadata.SuspendLayout();
            this.uxTagsTab.SuspendLayout();
            this.tabEmail.SuspendLayout();
            this.tabConditions.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.HandleCancelClick);
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            this.uxOK.Click += new System.EventHandler(this.HandleOKClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // DefaultFolderMapping
            // 
            resources.ApplyResources(this.DefaultFolderMapping, "DefaultFolderMapping");
            this.DefaultFolderMapping.Name = "DefaultFolderMapping";
            this.DefaultFolderMapping.UseInternalContextMenu = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.HandleHelpClick);
            // 
            // tbc
            // 
            resources.ApplyResources(this.tbc, "tbc");
            this.tbc.Controls.Add(this.tabDestination);
            this.tbc.Controls.Add(this.tabUser);
            this.tbc.Controls.Add(this.uxUserDestination);
            this.tbc.Controls.Add(this.uxGroupPage);
            this.tbc.Controls.Add(this.uxGroupDestination);
            this.tbc.Controls.Add(this.uxActionsTab);
            this.tbc.Controls.Add(this.tabMetadata);
            this.tbc.Controls.Add(this.uxTagsTab);
            this.tbc.Controls.Add(this.tabEmail);
            this.tbc.Controls.Add(this.tabConditions);
            this.tbc.Multiline = true;
            this.tbc.Name = "tbc";
            this.tbc.SelectedIndex = 0;
            // 
            // tabDestination
            // 
            this.tabDestination.Controls.Add(this.uxFolderDestinationPage);
            resources.ApplyResources(this.tabDestination, "tabDestination");
            this.tabDestination.Name = "tabDestination";
            this.tabDestination.RightToLeftLayout = false;
            this.tabDestination.UseVisualStyleBackColor = true;
            // 
            // uxFolderDestinationPage
            // 
            resources.ApplyResources(this.uxFolderDestinationPage, "uxFolderDestinationPage");
            this.uxFolderDestinationPage.Name = "uxFolderDestinationPage";
            this.uxFolderDestinationPage.RightToLeftLayout = false;
            this.uxFolderDestinationPage.SpecifiedFolder = "";
            // 
            // tabUser
            // 
            this.tabUser.Controls.Add(this.uxRouteToUserPage);
            resources.ApplyResources(this.tabUser, "tabUser");
            this.tabUser.Name = "tabUser";
            this.tabUser.RightToLeftLayout = false;
            this.tabUser.UseVisualStyleBackColor = true;
            // 
            // uxRouteToUserPage
            // 
            resources.ApplyResources(this.uxRouteToUserPage, "uxRouteToUserPage");
            this.uxRouteToUserPage.FolderBrowserCallback = null;
            this.uxRouteToUserPage.Name = "uxRouteToUserPage";
            this.uxRouteToUserPage.RightToLeftLayout = false;
            this.uxRouteToUserPage.ValueChanged += new System.EventHandler(this.HandleRouteToUserPageValueChanged);
            this.uxRouteToUserPage.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.OnValidateToken);
            // 
            // uxUserDestination
            // 
            this.uxUserDestination.Controls.Add(this.uxUserDestinationPage);
            resources.ApplyResources(this.uxUserDestination, "uxUserDestination");
            this.uxUserDestination.Name = "uxUserDestination";
            this.uxUserDestination.RightToLeftLayout = false;
            this.uxUserDestination.UseVisualStyleBackColor = true;
            // 
            // uxUserDestinationPage
            // 
            resources.ApplyResources(this.uxUserDestinationPage, "uxUserDestinationPage");
            customFolderMapOptions1.CustomMappingId = null;
            customFolderMapOptions1.CustomMappingName = null;
            this.uxUserDestinationPage.FolderCollection = customFolderMapOptions1;
            this.uxUserDestinationPage.Name = "uxUserDestinationPage";
            this.uxUserDestinationPage.RightToLeftLayout = false;
            this.uxUserDestinationPage.RouteTo = UserDestinationTabPage.RoutingTarget.UserFolder;
            this.uxUserDestinationPage.SpecifiedFolder = "";
            this.uxUserDestinationPage.UpdatingDefaultFolder = false;
            this.uxUserDestinationPage.UserDefaultFolder = "(No Folder Available)";
            // 
            // uxGroupPage
            // 
            this.uxGroupPage.Controls.Add(this.uxRouteToGroupPage);
            resources.ApplyResources(this.uxGroupPage, "uxGroupPage");
            this.uxGroupPage.Name = "uxGroupPage";
            this.uxGroupPage.RightToLeftLayout = false;
            this.uxGroupPage.UseVisualStyleBackColor = true;
            // 
            // uxRouteToGroupPage
            // 
            resources.ApplyResources(this.uxRouteToGroupPage, "uxRouteToGroupPage");
            this.uxRouteToGroupPage.FolderBrowserCallback = null;
            this.uxRouteToGroupPage.Name = "uxRouteToGroupPage";
            this.uxRouteToGroupPage.RightToLeftLayout = false;
            this.uxRouteToGroupPage.ValueChanged += new System.EventHandler(this.HandleRouteToGroupPageValueChanged);
            this.uxRouteToGroupPage.ValidateToken += new System.EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs>(this.OnValidateToken);
            // 
            // uxGroupDestination
            // 
            this.uxGroupDestination.Controls.Add(this.uxGroupDestinationPage);
            resources.ApplyResources(this.uxGroupDestination, "uxGroupDestination");
            this.uxGroupDestination.Name = "uxGroupDestination";
            this.uxGroupDestination.RightToLeftLayout = false;
            this.uxGroupDestination.UseVisualStyleBackColor = true;
            // 
            // uxGroupDestinationPage
            // 
            resources.ApplyResources(this.uxGroupDestinationPage, "uxGroupDestinationPage");
            customFolderMapOptions2.CustomMappingId = null;
            customFolderMapOptions2.CustomMappingName = null;
            this.uxGroupDestinationPage.FolderCollection = customFolderMapOptions2;
            this.uxGroupDestinationPage.GroupDefaultFolder = "(No Folder Available)";
            this.uxGroupDestinationPage.Name = "uxGroupDestinationPage";
            this.uxGroupDestinationPage.RightToLeftLayout = false;
            this.uxGroupDestinationPage.RouteTo = GroupDestinationTabPage.RoutingTarget.MemberFolders;
            this.uxGroupDestinationPage.RouteToMembersStyle = RouteToGroupMembersStyle.All;
            this.uxGroupDestinationPage.SpecifiedFolder = "";
            this.uxGroupDestinationPage.UpdatingDefaultFolder = false;
            this.uxGroupDestinationPage.UseGroupFolderAsFallbackForFolderCollection = false;
            // 
            // uxActionsTab
            // 
            this.uxActionsTab.Controls.Add(this.uxActionsPage);
            resources.ApplyResources(this.uxActionsTab, "uxActionsTab");
            this.uxActionsTab.Name = "uxActionsTab";
            this.uxActionsTab.RightToLeftLayout = false;
            this.uxActionsTab.UseVisualStyleBackColor = true;
            // 
            // uxActionsPage
            // 
            resources.ApplyResources(this.uxActionsPage, "uxActionsPage");
            this.uxActionsPage.Name = "uxActionsPage";
            this.uxActionsPage.RightToLeftLayout = false;
            // 
            // tabMetadata
            // 
            this.tabMetadata.Controls.Add(this.uxFieldsPage);
            resources.ApplyResources(this.tabMetadata, "tabMetadata");
            this.tabMetadata.Name = "tabMetadata";
            this.tabMetadata.RightToLeftLayout = false;
            this.tabMetadata.UseVisualStyleBackColor = true;
            // 
            // uxFieldsPage
            // 
            resources.ApplyResources(this.uxFieldsPage, "uxFieldsPage");
            this.uxFieldsPage.Name = "uxFieldsPage";
            this.uxFieldsPage.RightToLeftLayout = false;
            // 
            // uxTagsTab
            // 
            this.uxTagsTab.Controls.Add(this.uxTagsPage);
            resources.ApplyResources(this.uxTagsTab, "uxTagsTab");
            this.uxTagsTab.Name = "uxTagsTab";
            this.uxTagsTab.RightToLeftLayout = false;
            this.uxTagsTab.UseVisualStyleBackColor = true;
            // 
            // uxTagsPage
            // 
            resources.ApplyResources(this.uxTagsPage, "uxTagsPage");
            this.uxTagsPage.Name = "uxTagsPage";
            this.uxTagsPage.RightToLeftLayout = false;
            // 
            // tabEmail
            // 
            this.tabEmail.Controls.Add(this.uxEmailPage);
            resources.ApplyResources(this.tabEmail, "tabEmail");
            this.tabEmail.Name = "tabEmail";
            this.tabEmail.RightToLeftLayout = false;
            this.tabEmail.UseVisualStyleBackColor = true;
            // 
            // uxEmailPage
            // 
            resources.ApplyResources(this.uxEmailPage, "uxEmailPage");
            this.uxEmailPage.Name = "uxEmailPage";
            this.uxEmailPage.RightToLeftLayout = false;
            // 
            // tabConditions
            // 
            this.tabConditions.Controls.Add(this.uxWaitConditionPage);
            resources.ApplyResources(this.tabConditions, "tabConditions");
            this.tabConditions.Name = "tabConditions";
            this.tabConditions.RightToLeftLayout = false;
            this.tabConditions.UseVisualStyleBackColor = true;
            // 
            // uxWaitConditionPage
            // 
            this.uxWaitConditionPage.ConditionTarget = RoutingActivityConditionTarget.None;
            resources.ApplyResources(this.uxWaitConditionPage, "uxWaitConditionPage");
            this.uxWaitConditionPage.Name = "uxWaitConditionPage";
            this.uxWaitConditionPage.RightToLeftLayout = false;
            // 
            // tagsControl1
            // 
            this.tagsControl1.EnableHotTracking = false;
            this.tagsControl1.HideTagsThatAreNotSetOrRemoved = false;
            resources.ApplyResources(this.tagsControl1, "tagsControl1");
            this.tagsControl1.Name = "tagsControl1";
            this.tagsControl1.NoTagsMessage = null;
            this.tagsControl1.ReadOnly = false;
            this.tagsControl1.RightToLeftLayout = false;
            // 
            // RoutingActivityOptionsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.tbc);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoutingActivityOptionsDialog";
            this.ShowInTaskbar = false;
            this.tbc.ResumeLayout(false);
            this.tabDestination.ResumeLayout(false);
            this.tabUser.ResumeLayout(false);
            this.uxUserDestination.ResumeLayout(false);
            this.uxGroupPage.ResumeLayout(false);
            this.uxGroupDestination.ResumeLayout(false);
            this.uxActionsTab.ResumeLayout(false);
            this.tabMetadata.ResumeLayout(false);
            this.uxTagsTab.ResumeLayout(false);
            this.tabEmail.ResumeLayout(false);
            this.tabConditions.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
