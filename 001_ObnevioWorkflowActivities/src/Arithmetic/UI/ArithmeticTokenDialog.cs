/*
 * A dialog for editing one calculated token, which is a name plus an arithmetic expression. The
 * caller loads it through TokenProxy and reads the edited name, expression and id back through the
 * same property. Every edit to the name or the expression is checked again. The name check writes
 * nameError and the expression check writes expressionValid, and UpdateOKButton combines the two
 * so OK is enabled only when both pass. The link labels and the Ctrl+G and Ctrl+S shortcuts insert
 * operator text at the caret through InsertOperation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Arithmetic.UI
{
    public class ArithmeticTokenDialog : Form
    {
        /// <summary>
        /// Existing tokens that the name is checked against, compared without regard to case.
        /// </summary>
        private List<ArithmeticTokenProxy> tokens;
        /// <summary>
        /// Tokens built from the self token names; HandleCustomizeTokens offers them in the
        /// expression box's token list.
        /// </summary>
        private List<Token> selfTokens = new List<Token>();
        /// <summary>
        /// Starts false, so OK stays disabled until a non-empty expression passes validation.
        /// </summary>
        private bool expressionValid;
        /// <summary>
        /// Holds the current name error, and an empty string means the name is acceptable. It
        /// starts with the no-name warning so OK is disabled before any name is typed.
        /// </summary>
        private string nameError = ActivityWarnings.Token_NoName;
        private bool readOnly;
        private Obnevio.UI.ToolTip uxToolTip;
        /// <summary>
        /// The edited activity, taken from context.Instance; it supplies SafeName for the self
        /// tokens and the token data in HandleCustomizeTokens.
        /// </summary>
        private IActivityProxyEx proxy;
        /// <summary>
        /// Carried unchanged from the TokenProxy setter to the getter, so the edited token keeps
        /// its id.
        /// </summary>
        private Guid currentTokenId;

        private IContainer components;
        private Label label3;
        private Label uxNameLabel;
        private Obnevio.UI.LfTextBox uxTokenName;
        private Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        private TokenTextboxWithMenu uxExpression;
        private PictureBox uxError;
        private Label uxErrorMessage;
        private Obnevio.UI.LfLinkLabel uxInsertAdd;
        private Obnevio.UI.LfLinkLabel uxInsertSubtract;
        private Obnevio.UI.LfLinkLabel uxInsertMultiply;
        private Obnevio.UI.LfLinkLabel uxInsertDivide;
        private Obnevio.UI.LfLinkLabel uxInsertSum;
        private Obnevio.UI.LfLinkLabel uxInsertAverage;
        private Label label2;
        private Label uxDateTimeWarning;
        private Obnevio.UI.FlatButton uxErrorWithName;
        private ContextMenuStrip uxErrorValidationStrip;
        private ToolStripMenuItem uxErrorLabel;
        private Obnevio.UI.FlowPanel uxNameContainer;
        private Panel uxFirstColumnFlowPanel;
        private Panel uxSecondColumnFlowPanel;
        private Panel uxThirdColumnFlowPanel;
        private Obnevio.UI.FlowPanel uxHorizontalFlowPanel;

        /// <summary>
        /// Support context help
        /// </summary>
        private string helpTopic = "Calculated Tokens";

        #region Public Methods

        /// <summary>
        /// InitializeComponent must run first, because every control used below is created there.
        /// If context.Instance is not an IActivityProxyEx, the cast throws InvalidCastException.
        /// </summary>
        public ArithmeticTokenDialog( ITypeDescriptorContext context, List<ArithmeticTokenProxy> tokens, List<string> selfTokenNames )
        {
            InitializeComponent();
            uxErrorWithName.AutoSize = false;
            uxErrorWithName.Image = Obnevio.Workflow.Resources.ValidationErrorMini;
            uxError.Image = Obnevio.Workflow.Resources.ValidationErrorMini;
            this.tokens = tokens;

            proxy = (IActivityProxyEx) context.Instance;

            foreach ( string name in selfTokenNames )
            {
                // Each self token takes the activity's SafeName and the type object.
                selfTokens.Add( new Token( proxy.SafeName, name, typeof( object ), string.Empty, false ) );
            }

            uxExpression.MultilineCount = 3;

            // The expression box's events are wired here rather than in the designer code.
            uxExpression.TextBox.KeyUp += new KeyEventHandler( TextBox_KeyUp );
            uxExpression.TextBox.TextChanged += new EventHandler( HandleExpressionChanged );
            uxExpression.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>( HandleCustomizeTokens );
            uxExpression.SetProxyTokens( ( IActivityProxyEx )context.Instance, TokenMetaTypes.NotApplicable | TokenMetaTypes.EncryptedText | TokenMetaTypes.System | TokenMetaTypes.Vector | TokenMetaTypes.Array | TokenMetaTypes.Wildcard, TokenMetaTypes.String );

            // Setting TabStop lets keyboard users tab to the operator links; SpaceClicksLink then
            // lets the space key activate them.
            uxInsertAdd.TabStop = true;
            uxInsertAverage.TabStop = true;
            uxInsertDivide.TabStop = true;
            uxInsertMultiply.TabStop = true;
            uxInsertSubtract.TabStop = true;
            uxInsertSum.TabStop = true;
        }

        /// <summary>
        /// The getter builds a new proxy from the current control values on every read. The setter
        /// assigns the controls, which can raise their change handlers, and then calls
        /// UpdateOKButton itself.
        /// </summary>
        public ArithmeticTokenProxy TokenProxy
        {
            get
            {
                return new ArithmeticTokenProxy( uxTokenName.Text, uxExpression.Value, currentTokenId );
            }
            set
            {
                uxTokenName.Text = value.TokenName;
                uxExpression.Value = value.Expression;
                currentTokenId = value.TokenId;
                UpdateOKButton();
            }
        }

        /// <summary>
        /// Makes the name and expression boxes read-only and disables the six operator links.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                readOnly = value;
                uxTokenName.ReadOnly = value;
                uxExpression.ReadOnly = value;
                uxInsertAdd.Enabled = !value;
                uxInsertSubtract.Enabled = !value;
                uxInsertMultiply.Enabled = !value;
                uxInsertDivide.Enabled = !value;
                uxInsertSum.Enabled = !value;
                uxInsertAverage.Enabled = !value;
            }
        }

        #endregion

        #region Protected members

        protected override void OnShown( EventArgs e )
        {
            base.OnShown( e );
            // The tooltip is created when the form is shown, using the form's right-to-left
            // setting, and its width is capped at the form's width. Dispose releases it.
            uxToolTip = new Obnevio.UI.ToolTip( RightToLeft == RightToLeft.Yes );
            uxToolTip.MaxWidth = this.Width;
            uxToolTip.SetToolTip( uxInsertAdd, Resources.Arithmetic_Add_ToolTip );
            uxToolTip.SetToolTip( uxInsertSubtract, Resources.Arithmetic_Subtract_ToolTip );
            uxToolTip.SetToolTip( uxInsertMultiply, Resources.Arithmetic_Multiply_ToolTip );
            uxToolTip.SetToolTip( uxInsertDivide, Resources.Arithmetic_Divide_ToolTip );
            uxToolTip.SetToolTip( uxInsertSum, Resources.Arithmetic_Sum_ToolTip );
            uxToolTip.SetToolTip( uxInsertAverage, Resources.Arithmetic_Average_ToolTip );
        }

        private void UpdateOKButton()
        {
            // Both checks must pass, because either one alone can leave the token incomplete.
            uxOK.Enabled = nameError == string.Empty && expressionValid;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A name is rejected when it is empty or when it matches an existing token's name,
        /// ignoring case. Otherwise the error is cleared.
        /// </summary>
        private void HandleTokenNameChanged( object sender, EventArgs e )
        {
            if ( string.IsNullOrEmpty( uxTokenName.Text ) )
            {
                nameError = ActivityWarnings.Token_NoName;
            }
            else if ( tokens.Exists( delegate( ArithmeticTokenProxy token )
            {
                return string.Compare( token.TokenName, uxTokenName.Text, true ) == 0;
            } ) )
            {
                nameError = ActivityWarnings.Token_NameConflict;
            }
            else
            {
                nameError = string.Empty;
            }

            bool noError = nameError == string.Empty;

            uxErrorWithName.Visible = !noError;
            // The text box is resized to fill the row and shrinks to make room when the error
            // button is visible. For example, with a container width of 300, a label width of 60
            // and margins of 3, the width is 300-60-3-3=234 with no error. With an error and a
            // 20-wide button it becomes 234-(3+3+20)=208.
            uxTokenName.Width = uxNameContainer.Width - uxNameLabel.Width - uxNameLabel.Margin.Right - uxTokenName.Margin.Left - ( noError ? 0 : uxTokenName.Margin.Right + uxErrorWithName.Margin.Left + uxErrorWithName.Width );

            UpdateOKButton();
        }


        private void HandleExpressionChanged( object sender, EventArgs e )
        {
            try
            {
                // An empty expression shows no error message but still counts as invalid, so OK
                // stays disabled.
                if ( string.IsNullOrEmpty( uxExpression.Value ) )
                {
                    uxError.Visible = false;
                    uxErrorMessage.Visible = false;
                    uxErrorMessage.Text = string.Empty;
                    expressionValid = false;
                }
                else
                {
                    // Validate reports a bad expression by throwing, and the exception's message
                    // is shown to the user. Any exception type is caught, and each one marks the
                    // expression invalid.
                    ArithmeticExpressionParser.Validate( uxExpression.Value );
                    uxError.Visible = false;
                    uxErrorMessage.Visible = false;
                    uxErrorMessage.Text = string.Empty;
                    expressionValid = true;
                }
            }
            catch ( Exception ex )
            {
                uxError.Visible = true;
                uxErrorMessage.Visible = true;
                uxErrorMessage.Text = ex.Message;
                expressionValid = false;
            }

            UpdateOKButton();
        }


        private void HandleCustomizeTokens( object sender, RequestEventArgs<TokenCollection> e )
        {
            // Adds a group, labelled with the PreviousItems resource, that holds the activity's
            // tokens together with the self tokens.
            TokenData tokenData = new TokenData( proxy, Resources.PreviousItems );
            tokenData.BoundTokens.UnionWith( selfTokens );

            TokenCollection collection = new TokenCollection( new TokenData[] { tokenData } );
            e.Value.Add( collection );
        }


        private void HandleMenuItemClick( object sender, ToolStripItemClickedEventArgs e )
        {
            // The clicked item's Tag must be a string; any other type makes this cast throw
            // InvalidCastException.
            string toInsert = ( ( string )e.ClickedItem.Tag );
            InsertOperation( toInsert );
        }

        /// <summary>
        /// Inserts at the caret. When the text holds a "(" followed later by a ")", the character
        /// just after "(" is selected so the user can type the first argument. For example, with
        /// the caret at 5, inserting "SUM( , )" gives an open-paren index of 3, so the selection
        /// starts at 9 and covers the space. Operators such as " + " have no parentheses, so the
        /// caret is left where InsertText puts it.
        /// </summary>
        private void InsertOperation( string operation )
        {
            // The position is captured before inserting because the selection offset is calculated
            // from where the text began.
            int cursorPosition = uxExpression.TextBox.SelectionStart;
            uxExpression.TextBox.InsertText( operation );
            uxExpression.TextBox.Focus();

            int openParenIndex = operation.IndexOf( '(' );
            int closeParenIndex = operation.IndexOf( ')' );
            if ( openParenIndex != -1 && closeParenIndex != -1 && closeParenIndex > openParenIndex )
            {
                uxExpression.TextBox.SelectionStart = cursorPosition + openParenIndex + 1;
                uxExpression.TextBox.SelectionLength = 1;
            }
        }

        private void uxInsertAdd_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            InsertOperation( " + " );
        }

        private void uxInsertSubtract_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            InsertOperation( " - " );
        }

        private void uxInsertMultiply_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            InsertOperation( " * " );
        }

        private void uxInsertDivide_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            InsertOperation( " / " );
        }

        private void uxInsertSum_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            InsertOperation( "SUM( , )" );
        }

        private void uxInsertAverage_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            InsertOperation( "AVERAGE( , )" );
        }

        /// <summary>
        /// Ctrl+G inserts AVERAGE and Ctrl+S inserts SUM. These are handled on KeyUp, so they fire
        /// when the key is released.
        /// </summary>
        private void TextBox_KeyUp( object sender, KeyEventArgs e )
        {
            if (e.KeyData == (Keys.G | Keys.Control))
            {
                InsertOperation( "AVERAGE( , )" );
                e.Handled = true;
            }
            else if ( e.KeyData == ( Keys.S | Keys.Control ) )
            {
                InsertOperation( "SUM( , )" );
                e.Handled = true;
            }
        }

        /// <summary>
        /// Show the context help based on the HelpNavigator.Topic.
        /// </summary>
        /// <param name="hevent"></param>
        protected override void OnHelpRequested( HelpEventArgs hevent )
        {
            // The event is marked handled before the help is shown, so the F1 request counts as
            // served here.
            hevent.Handled = true;
            // Display the help topic
            ShowHelp( false );
            base.OnHelpRequested( hevent );
        }

        /// <summary>
        /// Display the help topic in the help window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxHelp_Click( object sender, EventArgs e )
        {
            ShowHelp( true );
        }

        /// <summary>
        /// Based on the context help topic, display appropriate help.
        /// </summary>
        private void ShowHelp( bool fromButton )
        {
            // The help source is recorded as Button or F1, depending on how help was requested.
            LfHelpProvider.ShowHelp( this, HelpNavigator.Topic, helpTopic, true, fromButton ? HelpEventSource.Button : HelpEventSource.F1, null );
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Show detail the name error information
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxErrorWithName_Click( object sender, EventArgs e )
        {
            // Shows the current name error in a one-item menu just below the error button. The
            // menu aligns with the button's left edge, or with its right edge when the layout is
            // right-to-left.
            if ( !string.IsNullOrEmpty( this.nameError ) )
            {
                this.uxErrorLabel.Text = this.nameError;
                this.uxErrorValidationStrip.Show( this.uxErrorWithName, this.RightToLeft == RightToLeft.No ? 0 : this.uxErrorWithName.Width, this.uxErrorWithName.Height );
            }
        }
        protected override void Dispose( bool disposing )
        {
            // The form is removed from the help provider on every call, not only when disposing is
            // true.
            LfHelpProvider.UnregisterControl( this );

            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }

                if ( uxToolTip != null )
                {
                    uxToolTip.Dispose();
                    // The field is cleared after disposal so a second Dispose call skips the
                    // tooltip.
                    uxToolTip = null;
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout code. Most sizes and texts come from the form's resources through
        /// ApplyResources. The name box's TextChanged handler and the link click handlers are
        /// attached here, while the expression handlers are attached in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( ArithmeticTokenDialog ) );
            this.label3 = new Label();
            this.uxHelp = new Button();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxError = new PictureBox();
            this.uxErrorMessage = new Label();
            this.label2 = new Label();
            this.uxDateTimeWarning = new Label();
            this.uxErrorValidationStrip = new Obnevio.UI.ThemedContextMenuStrip( this.components );
            this.uxErrorLabel = new ToolStripMenuItem();
            this.uxExpression = new TokenTextboxWithMenu();
            this.uxNameContainer = new Obnevio.UI.FlowPanel();
            this.uxNameLabel = new Label();
            this.uxErrorWithName = new Obnevio.UI.FlatButton();
            this.uxTokenName = new Obnevio.UI.LfTextBox();
            this.uxHorizontalFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxThirdColumnFlowPanel = new Panel();
            this.uxInsertSum = new Obnevio.UI.LfLinkLabel();
            this.uxInsertAverage = new Obnevio.UI.LfLinkLabel();
            this.uxSecondColumnFlowPanel = new Panel();
            this.uxInsertDivide = new Obnevio.UI.LfLinkLabel();
            this.uxInsertMultiply = new Obnevio.UI.LfLinkLabel();
            this.uxFirstColumnFlowPanel = new Panel();
            this.uxInsertAdd = new Obnevio.UI.LfLinkLabel();
            this.uxInsertSubtract = new Obnevio.UI.LfLinkLabel();
            ( ( ISupportInitialize )( this.uxError ) ).BeginInit();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxNameContainer.SuspendLayout();
            this.uxHorizontalFlowPanel.SuspendLayout();
            this.uxThirdColumnFlowPanel.SuspendLayout();
            this.uxSecondColumnFlowPanel.SuspendLayout();
            this.uxFirstColumnFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.Name = "label3";
            // 
            // uxHelp
            // 
            resources.ApplyResources( this.uxHelp, "uxHelp" );
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler( this.uxHelp_Click );
            // 
            // uxOK
            // 
            resources.ApplyResources( this.uxOK, "uxOK" );
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources( this.uxCancel, "uxCancel" );
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxError
            // 
            resources.ApplyResources( this.uxError, "uxError" );
            this.uxError.Name = "uxError";
            this.uxError.TabStop = false;
            // 
            // uxErrorMessage
            // 
            resources.ApplyResources( this.uxErrorMessage, "uxErrorMessage" );
            this.uxErrorMessage.AutoEllipsis = true;
            this.uxErrorMessage.Name = "uxErrorMessage";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // uxDateTimeWarning
            // 
            resources.ApplyResources( this.uxDateTimeWarning, "uxDateTimeWarning" );
            this.uxDateTimeWarning.AutoEllipsis = true;
            this.uxDateTimeWarning.Name = "uxDateTimeWarning";
            // 
            // uxErrorValidationStrip
            // 
            this.uxErrorValidationStrip.Items.AddRange( new ToolStripItem[] { this.uxErrorLabel } );
            this.uxErrorValidationStrip.Name = "errorValidationStrip";
            this.uxErrorValidationStrip.ShowImageMargin = false;
            resources.ApplyResources( this.uxErrorValidationStrip, "uxErrorValidationStrip" );
            // 
            // uxErrorLabel
            // 
            resources.ApplyResources( this.uxErrorLabel, "uxErrorLabel" );
            this.uxErrorLabel.Name = "uxErrorLabel";
            // 
            // uxExpression
            // 
            resources.ApplyResources( this.uxExpression, "uxExpression" );
            this.uxExpression.BackColor = Color.Transparent;
            this.uxExpression.CacheTokensForTextBox = false;
            this.uxExpression.Name = "uxExpression";
            this.uxExpression.RightToLeftLayout = false;
            this.uxExpression.ShowTokenDialogItem = true;
            this.uxExpression.SupportsGoToDefinition = false;
            this.uxExpression.SupportsTokenEditor = true;
            // 
            // uxNameContainer
            // 
            resources.ApplyResources( this.uxNameContainer, "uxNameContainer" );
            this.uxNameContainer.ArrangeByTabOrder = true;
            this.uxNameContainer.Controls.Add( this.uxNameLabel );
            this.uxNameContainer.Controls.Add( this.uxErrorWithName );
            this.uxNameContainer.Controls.Add( this.uxTokenName );
            this.uxNameContainer.Name = "uxNameContainer";
            this.uxNameContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Enabled | Obnevio.UI.FlowPanel.AutoResize.LastControl;
            // 
            // uxNameLabel
            // 
            resources.ApplyResources( this.uxNameLabel, "uxNameLabel" );
            this.uxNameLabel.Name = "uxNameLabel";
            // 
            // uxErrorWithName
            // 
            resources.ApplyResources( this.uxErrorWithName, "uxErrorWithName" );
            this.uxErrorWithName.BorderColor = Color.Black;
            this.uxErrorWithName.DisabledAlpha = ( ( byte )( 200 ) );
            this.uxErrorWithName.DisabledImage = null;
            this.uxErrorWithName.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.Alpha;
            this.uxErrorWithName.DrawBorder = true;
            this.uxErrorWithName.HotColor = SystemColors.ControlDark;
            this.uxErrorWithName.Image = null;
            this.uxErrorWithName.Name = "uxErrorWithName";
            this.uxErrorWithName.PressedColor = SystemColors.ControlDarkDark;
            this.uxErrorWithName.RightToLeftLayout = false;
            this.uxErrorWithName.StretchImage = false;
            this.uxErrorWithName.Click += new EventHandler( this.uxErrorWithName_Click );
            // 
            // uxTokenName
            // 
            resources.ApplyResources( this.uxTokenName, "uxTokenName" );
            this.uxTokenName.Name = "uxTokenName";
            this.uxTokenName.UseInternalContextMenu = true;
            this.uxTokenName.TextChanged += new EventHandler( this.HandleTokenNameChanged );
            // 
            // uxHorizontalFlowPanel
            // 
            resources.ApplyResources( this.uxHorizontalFlowPanel, "uxHorizontalFlowPanel" );
            this.uxHorizontalFlowPanel.ArrangeByTabOrder = true;
            this.uxHorizontalFlowPanel.Controls.Add( this.uxThirdColumnFlowPanel );
            this.uxHorizontalFlowPanel.Controls.Add( this.uxSecondColumnFlowPanel );
            this.uxHorizontalFlowPanel.Controls.Add( this.uxFirstColumnFlowPanel );
            this.uxHorizontalFlowPanel.Name = "uxHorizontalFlowPanel";
            // 
            // uxThirdColumnFlowPanel
            // 
            resources.ApplyResources( this.uxThirdColumnFlowPanel, "uxThirdColumnFlowPanel" );
            this.uxThirdColumnFlowPanel.Controls.Add( this.uxInsertSum );
            this.uxThirdColumnFlowPanel.Controls.Add( this.uxInsertAverage );
            this.uxThirdColumnFlowPanel.Name = "uxThirdColumnFlowPanel";
            // 
            // uxInsertSum
            // 
            resources.ApplyResources( this.uxInsertSum, "uxInsertSum" );
            this.uxInsertSum.Cursor = Cursors.Hand;
            this.uxInsertSum.LinkBehavior = LinkBehavior.HoverUnderline;
            this.uxInsertSum.LookStupidLikeStandardLinkLabel = true;
            this.uxInsertSum.Name = "uxInsertSum";
            this.uxInsertSum.SpaceClicksLink = true;
            this.uxInsertSum.UseSystemPainting = true;
            this.uxInsertSum.LinkClicked += new LinkLabelLinkClickedEventHandler( this.uxInsertSum_LinkClicked );
            // 
            // uxInsertAverage
            // 
            resources.ApplyResources( this.uxInsertAverage, "uxInsertAverage" );
            this.uxInsertAverage.Cursor = Cursors.Hand;
            this.uxInsertAverage.LinkBehavior = LinkBehavior.HoverUnderline;
            this.uxInsertAverage.LookStupidLikeStandardLinkLabel = true;
            this.uxInsertAverage.Name = "uxInsertAverage";
            this.uxInsertAverage.SpaceClicksLink = true;
            this.uxInsertAverage.UseSystemPainting = true;
            this.uxInsertAverage.LinkClicked += new LinkLabelLinkClickedEventHandler( this.uxInsertAverage_LinkClicked );
            // 
            // uxSecondColumnFlowPanel
            // 
            resources.ApplyResources( this.uxSecondColumnFlowPanel, "uxSecondColumnFlowPanel" );
            this.uxSecondColumnFlowPanel.Controls.Add( this.uxInsertDivide );
            this.uxSecondColumnFlowPanel.Controls.Add( this.uxInsertMultiply );
            this.uxSecondColumnFlowPanel.Name = "uxSecondColumnFlowPanel";
            // 
            // uxInsertDivide
            // 
            resources.ApplyResources( this.uxInsertDivide, "uxInsertDivide" );
            this.uxInsertDivide.Cursor = Cursors.Hand;
            this.uxInsertDivide.LinkBehavior = LinkBehavior.HoverUnderline;
            this.uxInsertDivide.LookStupidLikeStandardLinkLabel = true;
            this.uxInsertDivide.Name = "uxInsertDivide";
            this.uxInsertDivide.SpaceClicksLink = true;
            this.uxInsertDivide.UseSystemPainting = true;
            this.uxInsertDivide.LinkClicked += new LinkLabelLinkClickedEventHandler( this.uxInsertDivide_LinkClicked );
            // 
            // uxInsertMultiply
            // 
            resources.ApplyResources( this.uxInsertMultiply, "uxInsertMultiply" );
            this.uxInsertMultiply.Cursor = Cursors.Hand;
            this.uxInsertMultiply.LinkBehavior = LinkBehavior.HoverUnderline;
            this.uxInsertMultiply.LookStupidLikeStandardLinkLabel = true;
            this.uxInsertMultiply.Name = "uxInsertMultiply";
            this.uxInsertMultiply.SpaceClicksLink = true;
            this.uxInsertMultiply.UseSystemPainting = true;
            this.uxInsertMultiply.LinkClicked += new LinkLabelLinkClickedEventHandler( this.uxInsertMultiply_LinkClicked );
            // 
            // uxFirstColumnFlowPanel
            // 
            resources.ApplyResources( this.uxFirstColumnFlowPanel, "uxFirstColumnFlowPanel" );
            this.uxFirstColumnFlowPanel.Controls.Add( this.uxInsertAdd );
            this.uxFirstColumnFlowPanel.Controls.Add( this.uxInsertSubtract );
            this.uxFirstColumnFlowPanel.Name = "uxFirstColumnFlowPanel";
            // 
            // uxInsertAdd
            // 
            resources.ApplyResources( this.uxInsertAdd, "uxInsertAdd" );
            this.uxInsertAdd.Cursor = Cursors.Hand;
            this.uxInsertAdd.LinkBehavior = LinkBehavior.HoverUnderline;
            this.uxInsertAdd.LookStupidLikeStandardLinkLabel = true;
            this.uxInsertAdd.Name = "uxInsertAdd";
            this.uxInsertAdd.SpaceClicksLink = true;
            this.uxInsertAdd.UseSystemPainting = true;
            this.uxInsertAdd.LinkClicked += new LinkLabelLinkClickedEventHandler( this.uxInsertAdd_LinkClicked );
            // 
            // uxInsertSubtract
            // 
            resources.ApplyResources( this.uxInsertSubtract, "uxInsertSubtract" );
            this.uxInsertSubtract.Cursor = Cursors.Hand;
            this.uxInsertSubtract.LinkBehavior = LinkBehavior.HoverUnderline;
            this.uxInsertSubtract.LookStupidLikeStandardLinkLabel = true;
            this.uxInsertSubtract.Name = "uxInsertSubtract";
            this.uxInsertSubtract.SpaceClicksLink = true;
            this.uxInsertSubtract.UseSystemPainting = true;
            this.uxInsertSubtract.LinkClicked += new LinkLabelLinkClickedEventHandler( this.uxInsertSubtract_LinkClicked );
            // 
            // ArithmeticTokenDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add( this.uxDateTimeWarning );
            this.Controls.Add( this.uxError );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.uxErrorMessage );
            this.Controls.Add( this.uxExpression );
            this.Controls.Add( this.uxHelp );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.uxOK );
            this.Controls.Add( this.uxCancel );
            this.Controls.Add( this.uxNameContainer );
            this.Controls.Add( this.uxHorizontalFlowPanel );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArithmeticTokenDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ( ( ISupportInitialize )( this.uxError ) ).EndInit();
            this.uxErrorValidationStrip.ResumeLayout( false );
            this.uxNameContainer.ResumeLayout( false );
            this.uxNameContainer.PerformLayout();
            this.uxHorizontalFlowPanel.ResumeLayout( false );
            this.uxHorizontalFlowPanel.PerformLayout();
            this.uxThirdColumnFlowPanel.ResumeLayout( false );
            this.uxThirdColumnFlowPanel.PerformLayout();
            this.uxSecondColumnFlowPanel.ResumeLayout( false );
            this.uxSecondColumnFlowPanel.PerformLayout();
            this.uxFirstColumnFlowPanel.ResumeLayout( false );
            this.uxFirstColumnFlowPanel.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion
    }
}
