/*
 * Dialog logic for editing a formula token: a name, an expression typed in a token-aware rich text
 * editor, and the token's meta-type tags. A function browser on the left filters the shared
 * instruction catalog by category and search text, shows the selected entry's description and
 * inserts its template into the editor, selecting the character just inside the template's first
 * bracket. Each change to the name or the expression re-runs validation into nameError and
 * expressionValid, which together gate the OK button, and a valid expression whose leading
 * function has a known return type updates the tags. A test link evaluates the expression with
 * test services, first asking for values of any tokens it uses. Caret moves in the editor
 * highlight a bracket and its partner and record the original formatting in Marked so the next
 * move can restore it, while SelectionChangeTrigger makes the handler ignore the selection changes
 * the highlighting itself causes.
 */
namespace Obnevio.Workflow.Activities.Formula.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using Obnevio.Collections;
    using Obnevio.RepositoryAccess;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;

    using Parser;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents the dialog for editing a <see cref="FormulaTokenProxy"/>.
    /// </summary>
    [SuppressMessage( "Mitano.Design", "PD9001:ProvideDefaultConstructorForWinFormDialog", Justification = "This is never meant to be loadable outside of the custom editor, so it should not have a default constructor." )]
    public sealed partial class FormulaTokenForm : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// The bracket pair used for template selection, bracket matching, the token-name check and
        /// splitting the leading function name off an expression.
        /// </summary>
        private const char LeftBracket = '(';
        private const char RightBracket = ')';

        /// <summary>
        /// Meta types handed to the tags control in the constructor through ResetTokenTypes.
        /// </summary>
        public static readonly HashSet<TokenMetaTypes> MetaTypesSet = new HashSet<TokenMetaTypes>()
                                                 {
                                                     TokenMetaTypes.DateTime,
                                                     TokenMetaTypes.FloatingPointNumber,
                                                     TokenMetaTypes.WholeNumber,
                                                     TokenMetaTypes.SingleCharacter,
                                                     TokenMetaTypes.StringOfCharacters
                                                 };

        /// <summary>
        /// Resource text of the catalog entry that lists every function; it is always added first
        /// to the catalog combo box and, when it is not itself a key of InstructionsMap, makes
        /// GenerateFunctionList merge every category.
        /// </summary>
        private static readonly string AllCatalog = Resources.Formula_All_Catalog;
        /// <summary>
        /// Category name mapped to a sorted set of function triples: Item1 builds the list entry,
        /// Item2 becomes the description text and Item3 is the text inserted into the formula.
        /// </summary>
        private static readonly Dictionary<string, SortedSet<Tuple<string, string, string>>> InstructionsMap = FormulaActivityProxy.InstructionsMap;

        /// <summary>
        /// Activity being edited, taken from the type descriptor context; it supplies the safe name
        /// for self tokens and the data for the extra token group.
        /// </summary>
        private readonly IActivityProxyEx proxy;
        /// <summary>
        /// Existing user-defined tokens, used only to reject a name equal to one of theirs.
        /// </summary>
        private readonly List<FormulaTokenProxy> tokens;
        /// <summary>
        /// Form height without the tags container's own height, fixed in the constructor; the
        /// expand/collapse handler adds the container's current height to it to get the maximum
        /// height.
        /// </summary>
        private readonly int baseFormHeight;
        /// <summary>
        /// All tokens the activity can see, matched against the expression's tokens to type the
        /// fields of the test dialog.
        /// </summary>
        private readonly List<Token> activityTokens;

        /// <summary>
        /// Tokens built from the self token names, offered in the editor's token menu under the
        /// previous-items group.
        /// </summary>
        private readonly List<Token> selfTokens = new List<Token>();

        /// <summary>
        /// Maximum form width applied whenever the tags container expands or collapses.
        /// </summary>
        private const int MaximumWidth = 1200;

        /// <summary>
        /// Seconds allowed between key presses in the function list before the type-ahead string
        /// starts over.
        /// </summary>
        private const double MaxKeyPressedInterval = 1.2;

        /// <summary>
        /// Id of the token being edited, kept from the TokenProxy setter so the getter returns a
        /// proxy with the same id.
        /// </summary>
        private Guid currentTokenId;

        /// <summary>
        /// Empty when the name passes every check; otherwise the warning text, which keeps OK
        /// disabled.
        /// </summary>
        private string nameError = String.Empty;

        /// <summary>
        /// Set only by the InValidExpression and ValidExpression setters; OK needs it true.
        /// </summary>
        private bool expressionValid;

        /// <summary>
        /// Last value given to IsHot, so the cursor is only reassigned on a real change.
        /// </summary>
        private bool isHot;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormulaTokenForm"/> class.
        /// </summary>
        /// <param name="context">the context of this workflow.</param>
        /// <param name="tokens">the current list of user-defined tokens in this workflow.</param>
        /// <param name="selfTokenNames">the names of tokens that are built from a Calculate Token activity.</param>
        [SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "While safe to call in this case, this design-time code and no attempt has been made to move it to the Load event." )]
        public FormulaTokenForm( ITypeDescriptorContext context, List<FormulaTokenProxy> tokens, List<string> selfTokenNames )
        {
            // Controls must exist before anything below reads their sizes or wires their events.
            this.InitializeComponent();

            this.uxTokenTags.ResetTokenTypes( MetaTypesSet );
            // Marked holds the editor brackets currently highlighted, keyed by character index.
            this.Marked = new BracketCache<int, Tuple<char, Color, Font, int>>();

            this.HelpTopic = "Token Calculator";

            this.HelpButton = this.uxHelp;
            // The difference between outer and client height is the title bar and borders, which
            // the client-based sum below would otherwise leave out.
            var diff = this.Height - this.ClientSize.Height;

            // Sum of the fixed rows' heights and margins; the tags container contributes its
            // margins only, because its height varies with expansion.
            this.baseFormHeight = diff +
                                  this.uxNameContainer.Margin.Top +
                                  this.uxNameContainer.Height +
                                  this.uxNameContainer.Margin.Bottom +
                                  this.uxTestFormula.Margin.Top +
                                  this.uxTestFormula.Height +
                                  this.uxTestFormula.Margin.Bottom +
                                  this.uxEditorPanel.Margin.Top +
                                  this.uxEditorPanel.Height +
                                  this.uxEditorPanel.Margin.Bottom +
                                  this.uxErrorButton.Margin.Top +
                                  this.uxErrorButton.Height +
                                  this.uxErrorButton.Margin.Bottom +
                                  this.uxTokenTagsContainer.Margin.Top +
                                  this.uxTokenTagsContainer.Margin.Bottom +
                                  this.uxOK.Margin.Top +
                                  this.uxOK.Height +
                                  this.uxOK.Margin.Bottom +
                                  36;
            // The minimum size and the collapsed tags container are applied only at run time,
            // leaving the designer's layout alone.
            if ( !this.DesignMode )
            {
                this.MinimumSize = new Size( 563, 650 );
                this.uxTokenTagsContainer.Expanded = false;
            }

            this.uxErrorWithName.AutoSize = false;
            this.uxErrorWithName.Image = Resources.ValidationErrorMini;
            this.tokens = tokens;
            // The context's instance must implement IActivityProxyEx; the cast throws otherwise.
            this.proxy = (IActivityProxyEx)context.Instance;
            this.activityTokens = FormulaActivityProxy.FindAllTokens( this.proxy );
            foreach ( var name in selfTokenNames )
            {
                // Each self token name becomes a Token built with the activity's safe name and the
                // object type.
                this.selfTokens.Add( new Token( this.proxy.SafeName, name, typeof( object ), String.Empty, false ) );
            }

            // Set up events
            this.uxFormulaEditor.TextBox.KeyUp += this.TextBoxKeyUp;
            // Every edit in the editor re-validates the expression and refreshes the OK button.
            this.uxFormulaEditor.TextBox.TextChanged += this.HandleExpressionChanged;
            // Lets the editor's token menu include the self tokens.
            this.uxFormulaEditor.CustomizeTokens += this.HandleCustomizeTokens;
            // Selection changes drive bracket highlighting; changes made by MarkRange are ignored
            // there.
            this.uxFormulaEditor.TextBox.SelectionChanged += this.OnFormulaEditorCursorChanged;
            ( (ControlWithTokensMenu)this.uxFormulaEditor ).SetProxyTokens( (IActivityProxyEx)context.Instance, TokenMetaTypes.String | TokenMetaTypes.WholeNumber | TokenMetaTypes.FloatingPointNumber | TokenMetaTypes.Date | TokenMetaTypes.DateTime, TokenMetaTypes.SingleCharacter );

            // Runs last because it selects a catalog entry, which raises the handler that fills
            // the function list.
            this.InitComponent();
        }

        #region public properties
        /// <summary>
        /// Gets the last key press.
        /// </summary>
        public DateTime LastKeyPress { get; private set; }

        /// <summary>
        /// Gets the search string.
        /// </summary>
        public string SearchString { get; private set; }

        /// <summary>
        /// Gets or sets the size the form may not be resized to be larger than.
        /// </summary>
        public override Size MaximumSize
        {
            get { return base.MaximumSize; }

            set { base.MaximumSize = value; }
        }

        /// <summary>
        /// Gets or sets the size the form may not be resized to be smaller than.
        /// </summary>
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }

            set { base.MinimumSize = value; }
        }
        #endregion public properties

        /// <summary>
        /// Gets or sets the token displayed and edited by this dialog.
        /// </summary>
        public FormulaTokenProxy TokenProxy
        {
            get
            {
                // Builds a fresh proxy on each read from the trimmed name, the formatted
                // expression, the kept id and the current tags.
                return new FormulaTokenProxy( this.uxTokenName.Text.Trim(), this.UnescapeExpression, this.currentTokenId, this.uxTokenTags.MetaTypes );
            }

            set
            {
                // Setting the name raises the name checks; the tags are assigned before the
                // expression, so validation that runs for the new expression can still replace
                // them with a recognized return type.
                this.currentTokenId = value.TokenId;
                this.uxTokenName.Text = value.TokenName;
                this.uxTokenTags.MetaTypes = value.MetaTypes;
                // The old expression is read before replacement so the editor can be told both the
                // old and the new value.
                var oldExpression = this.UnescapeExpression;
                this.UnescapeExpression = value.Expression;
                this.uxFormulaEditor.TriggerTextChangeEvent( oldExpression, this.UnescapeExpression );
            }
        }

        private string UnescapeExpression
        {
            get
            {
                // Reads the editor value through FormatExpression, so '/%' comes back as '/ %'.
                return this.FormatExpression( this.uxFormulaEditor.Value );
            }

            set
            {
                this.uxFormulaEditor.Value = value;
            }
        }

        private bool IsHot
        {
            set
            {
                if ( this.isHot != value )
                {
                    this.isHot = value;
                    // The hand cursor shows only while the mouse is over the message box.
                    this.uxMessage.Cursor = value ? Cursors.Hand : Cursors.Default;
                }
            }
        }

        private string InValidExpression
        {
            set
            {
                // Shows the error button and message and marks the expression invalid; the OK
                // button only follows after UpdateOkButton runs.
                this.uxErrorButton.Visible = true;
                this.uxMessage.Text = value;
                this.expressionValid = false;
            }
        }

        private string ValidExpression
        {
            set
            {
                // Hides the error button, shows the message (a test result, or empty after
                // validation) and marks the expression valid.
                this.uxErrorButton.Visible = false;
                this.uxMessage.Text = value;
                this.expressionValid = true;
            }
        }

        /// <summary>
        /// Highlighted bracket positions mapped to the original character, color, font and text
        /// length at the time of marking.
        /// </summary>
        private BracketCache<int, Tuple<char, Color, Font, int>> Marked { get; set; }

        /// <summary>
        /// Non-null only while MarkRange moves the selection, which tells
        /// OnFormulaEditorCursorChanged to skip that change.
        /// </summary>
        private Tuple<int, int> SelectionChangeTrigger { get; set; }

        /// <summary>
        /// Gets values between the endSymbol and startSymbol.
        /// </summary>
        /// <param name="source">The original string.</param>
        /// <param name="startSymbol">The string to start at, empty or null signifies string start.</param>
        /// <param name="endSymbol">The string to end at, empty or null signifies string end.</param>
        /// <returns>The string within endSymbol and startSymbol.</returns>
        public static string GetBetweenSymbol( string source, string startSymbol, string endSymbol )
        {
            // No end symbol, or one absent from the source, yields an empty string.
            if ( string.IsNullOrWhiteSpace( endSymbol ) || !source.Contains( endSymbol ) )
            {
                return string.Empty;
            }

            if ( string.IsNullOrWhiteSpace( startSymbol ) )
            {
                // An empty start means everything before the first end symbol; an end at index 0
                // gives nothing, e.g. 'SUM( a )' with '(' gives 'SUM' and '( a )' gives an empty
                // string.
                var end = source.IndexOf( endSymbol, 0, StringComparison.OrdinalIgnoreCase );
                if ( end > 0 )
                {
                    return source.Substring( 0, end );
                }
            }
            else if ( source.Contains( startSymbol ) )
            {
                // Start is the index just past the first start symbol and the end is searched from
                // there, so 'x[ab]y' with '[' and ']' yields 'ab', while '[]' yields an empty
                // string because start equals end.
                var start = source.IndexOf( startSymbol, 0, StringComparison.OrdinalIgnoreCase ) + startSymbol.Length;
                var end = source.IndexOf( endSymbol, start, StringComparison.OrdinalIgnoreCase );
                if ( start > 0 && end > 0 && start < end )
                {
                    return source.Substring( start, end - start );
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Inserts the string to current cursor position in the text box.
        /// </summary>
        /// <param name="operation">The operation to insert.</param>
        /// <param name="textBox">The text box to insert to.</param>
        public static void InsertOperation( string operation, TokenTextBox textBox )
        {
            // A read-only box ignores insertion.
            if ( textBox.ReadOnly )
            {
                return;
            }

            // The caret position before insertion anchors the selection set below.
            var curStart = textBox.SelectionStart;
            textBox.InsertText( operation );
            textBox.Focus();

            // When the text has '(' before ')', the character right after '(' is selected so
            // typing replaces it: inserting 'AVG( , )' at 10 selects index 14, the first space.
            var leftTrigger = operation.IndexOf( LeftBracket );
            var rightTrigger = operation.IndexOf( RightBracket );
            if ( leftTrigger != -1 && rightTrigger != -1 && rightTrigger > leftTrigger )
            {
                textBox.SelectionStart = curStart + leftTrigger + 1;
                textBox.SelectionLength = 1;
            }
        }

        /// <summary>
        /// Inserts into a rich text box.
        /// </summary>
        /// <param name="operation">The operation to insert.</param>
        /// <param name="textBox">The text box to insert to.</param>
        public static void InsertOperation( string operation, TokenRicherTextBox textBox )
        {
            // Same steps as the TokenTextBox overload, for the rich text box type.
            if ( textBox.ReadOnly )
            {
                return;
            }

            var curStart = textBox.SelectionStart;
            textBox.InsertText( operation );
            textBox.Focus();

            var leftTrigger = operation.IndexOf( LeftBracket );
            var rightTrigger = operation.IndexOf( RightBracket );
            if ( leftTrigger != -1 && rightTrigger != -1 && rightTrigger > leftTrigger )
            {
                textBox.SelectionStart = curStart + leftTrigger + 1;
                textBox.SelectionLength = 1;
            }
        }

        /// <summary>
        /// Matches bracket in a math expression.
        /// </summary>
        /// <param name="expression">The math expression.</param>
        /// <param name="curIndex">The current index to check.</param>
        /// <returns>The index of the matching bracket.</returns>
        public static int MatchBracket( string expression, int curIndex )
        {
            // An out-of-range index, or a character that is not a bracket, returns -1.
            if ( curIndex < 0 || curIndex >= expression.Length )
            {
                return -1;
            }

            // An opening bracket searches forward for its closer, a closing bracket backward for
            // its opener.
            if ( expression[curIndex] == LeftBracket )
            {
                return MatchCharacter( expression, RightBracket, curIndex, true );
            }

            if ( expression[curIndex] == RightBracket )
            {
                return MatchCharacter( expression, LeftBracket, curIndex, false );
            }

            return -1;
        }

        /// <summary>
        /// Called when the read-only state changes.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            // Keeps the name, editor and tags editable only when the form is.
            base.OnReadOnlyChanged();
            this.uxTokenName.ReadOnly = this.ReadOnly;
            this.uxFormulaEditor.ReadOnly = this.ReadOnly;
            this.uxTokenTags.ReadOnly = this.ReadOnly;
        }

        private static int MatchCharacter( string expression, char target, int curIndex, bool forward )
        {
            // Counts nested brackets of the same kind as the starting one; each target bracket
            // closes one level, and only at level zero is it the match.
            char left = expression[curIndex];
            int counter = 0;
            // In '(a(b)c)' from 0, the '(' at 2 raises the count to 1, the ')' at 4 lowers it to 0
            // and the ')' at 6 is returned; an unmatched bracket gives -1.
            for ( int i = forward ? curIndex + 1 : curIndex - 1; forward ? i < expression.Length : i >= 0; i = forward ? i + 1 : i - 1 )
            {
                if ( expression[i] == left )
                {
                    counter++;
                }
                else if ( expression[i] == target )
                {
                    if ( counter == 0 )
                    {
                        return i;
                    }
                    counter--;
                }
            }

            return -1;
        }

        private static IOrderedEnumerable<object> GenerateFunctionList( string selectedKey )
        {
            List<object> items = new List<object>();
            SortedSet<Tuple<string, string, string>> functions;
            // A category key yields that category's functions.
            if ( InstructionsMap.TryGetValue( selectedKey, out functions ) )
            {
                // Each triple becomes a Display item built from Item1 that holds (Item2, Item3) as
                // its value.
                items.AddRange( functions.Select( function => new Display<Tuple<string, string>>( Tuple.Create( function.Item2, function.Item3 ), function.Item1 ) ) );
            }
            else if ( selectedKey == AllCatalog )
            {
                // The All entry merges every category, so a function listed under two categories
                // appears twice.
                foreach ( var func in InstructionsMap )
                {
                    items.AddRange( func.Value.Select( function => new Display<Tuple<string, string>>( Tuple.Create( function.Item2, function.Item3 ), function.Item1 ) ) );
                }
            }

            // Sorted by display value; a key matching nothing gives an empty sequence.
            return items.OrderBy( it => ( (Display<Tuple<string, string>>)it ).DisplayValue );
        }

        private static bool ValidateTokenName( string name )
        {
            // A name is rejected if it contains either bracket.
            return !name.Contains( LeftBracket ) && !name.Contains( RightBracket );
        }

        private void InitComponent()
        {
            // A right-to-left first open form gets the previous-arrow icon on Insert, any other
            // case the next-arrow icon.
            if ( Application.OpenForms.Count > 0 && Application.OpenForms[0].RightToLeft == RightToLeft.Yes )
            {
                // ToBitmap makes a separate bitmap, so the icon can be disposed at once.
                using ( var icon = new Icon( Resources.PreviousFindResult, 16, 16 ) )
                {
                    this.uxInsert.Image = icon.ToBitmap();
                }
            }
            else
            {
                using ( var icon = new Icon( Resources.NextFindResult, 16, 16 ) )
                {
                    this.uxInsert.Image = icon.ToBitmap();
                }
            }

            // Matches the button's background to its container's.
            this.uxInsert.BackColor = this.uxInsert.Parent.BackColor;

            // Filling the catalog selects an entry, which fills the function list, so
            // RefreshEditor below already sees the first function selected.
            this.InitFunctionList( InstructionsMap );

            this.RefreshEditor();
        }

        private void InitFunctionList( Dictionary<string, SortedSet<Tuple<string, string, string>>> instructions )
        {
            // The combo box gets the All entry first, then the category names in alphabetical
            // order.
            this.uxFunctionCatalog.Items.Clear();
            this.uxFunctionCatalog.Items.Add( AllCatalog );
            foreach ( var catalog in instructions.OrderBy( kp => kp.Key ) )
            {
                this.uxFunctionCatalog.Items.Add( catalog.Key );
            }

            // Selecting an entry raises SelectedIndexChanged, which runs FilterFunctionList.
            if ( this.uxFunctionCatalog.Items.Count > 0 )
            {
                if ( instructions.ContainsKey( AllCatalog ) )
                {
                    this.uxFunctionCatalog.SelectedItem = AllCatalog;
                }
                else
                {
                    this.uxFunctionCatalog.SelectedIndex = 0;
                }
            }
        }

        private void UxFunctionCatalogSelectedIndexChanged( object sender, EventArgs e )
        {
            // A category change re-filters with the current search text.
            this.FilterFunctionList();
        }

        private void RefreshFunctionList( IEnumerable<object> functionList )
        {
            // Replaces the list content and selects the first item, which updates the description;
            // an empty result leaves nothing selected and the description unchanged.
            this.uxFunctionList.Items.Clear();
            foreach ( var item in functionList )
            {
                this.uxFunctionList.Items.Add( item );
            }

            if ( this.uxFunctionList.Items.Count > 0 )
            {
                this.uxFunctionList.SelectedIndex = 0;
            }
        }

        private void UxFunctionListKeyPress( object sender, KeyPressEventArgs e )
        {
            // Type-ahead: keys arriving within MaxKeyPressedInterval extend SearchString and a
            // longer pause restarts it, e.g. 's' then 'u' 0.5 s apart searches 'su'.
            var now = DateTime.Now;
            var diff = now - this.LastKeyPress;
            if ( diff.TotalSeconds >= MaxKeyPressedInterval )
            {
                this.SearchString = string.Empty;
            }

            this.SearchString = this.SearchString + e.KeyChar.ToString();

            // Takes the first item whose display value starts with the string, ignoring case; no
            // match leaves the selection as it was.
            var found = this.uxFunctionList.Items.Cast<Display<Tuple<string, string>>>().FirstOrDefault( it => it.DisplayValue.StartsWith( this.SearchString, StringComparison.OrdinalIgnoreCase ) );
            if ( found != null )
            {
                this.uxFunctionList.SelectedItem = found;
            }

            this.LastKeyPress = now;
            // Marking the key handled keeps the list box from processing it as well.
            e.Handled = true;
        }

        private void FilterFunctionList()
        {
            // Starts from the selected category's sorted functions.
            var items = GenerateFunctionList( (string)this.uxFunctionCatalog.SelectedItem );
            var textKey = this.uxSearchTextBox.Text.Trim();
            // A blank search shows the whole category.
            if ( string.IsNullOrWhiteSpace( textKey ) )
            {
                this.RefreshFunctionList( items );
                return;
            }

            // Sort partially fitting results at the end.
            List<Tuple<int, object>> result = items.Select( listItem => new
            {
                listItem,
                index = ( (Display<Tuple<string, string>>)listItem ).DisplayValue.IndexOf( textKey, StringComparison.OrdinalIgnoreCase )
            } ).Where( a => a.index >= 0 ).Select( a => Tuple.Create( a.index, a.listItem ) ).ToList();

            // Only names containing the text are kept, ordered by where it occurs; OrderBy is
            // stable, so ties stay alphabetical, e.g. 'sum' puts 'SUM' (0) before 'DSUM' (1).
            this.RefreshFunctionList( result.OrderBy( it => it.Item1 ).Select( it => it.Item2 ) );
        }

        private void UxSearchTextBoxTextChanged( object sender, EventArgs e )
        {
            this.FilterFunctionList();
        }

        private void UxFunctionListSelectedIndexChanged( object sender, EventArgs e )
        {
            // Clearing the list raises this with no selection, which is ignored.
            if ( this.uxFunctionList.SelectedItem == null )
            {
                return;
            }

            var selectedItem = ( (Display<Tuple<string, string>>)this.uxFunctionList.SelectedItem ).Value;
            // The description text is the function triple's Item2.
            this.uxFunctionDescription.Text = selectedItem.Item1;
        }

        private void UxInsertClick( object sender, EventArgs e )
        {
            if ( this.uxFunctionList.SelectedItem == null )
            {
                return;
            }

            // Inserts the selected function's template at the caret, as the double-click and Enter
            // handlers also do.
            this.InsertSelectedFunction( ( (Display<Tuple<string, string>>)this.uxFunctionList.SelectedItem ).Value );
        }

        private void UxFunctionListDoubleClick( object sender, EventArgs e )
        {
            if ( this.uxFunctionList.SelectedItem == null )
            {
                return;
            }

            this.InsertSelectedFunction( ( (Display<Tuple<string, string>>)this.uxFunctionList.SelectedItem ).Value );
        }

        private void UpdateOkButton()
        {
            // OK is enabled only with no name error and a valid expression.
            this.uxOK.Enabled = string.IsNullOrEmpty( this.nameError ) && this.expressionValid;
        }

        private void HandleTokenNameChanged( object sender, EventArgs e )
        {
            // Checks run in order and only the first failing rule's warning is kept: empty, equal
            // to an existing token's name (ordinal, case-sensitive, on the untrimmed text), then
            // brackets.
            if ( string.IsNullOrEmpty( this.uxTokenName.Text ) )
            {
                this.nameError = ActivityWarnings.Token_NoName;
            }
            else if ( this.tokens.Exists( ( FormulaTokenProxy token ) => string.CompareOrdinal( token.TokenName, this.uxTokenName.Text ) == 0 ) )
            {
                this.nameError = ActivityWarnings.Token_NameConflict;
            }
            else if ( !ValidateTokenName( this.uxTokenName.Text ) )
            {
                this.nameError = ActivityWarnings.Token_InvalidName;
            }
            else
            {
                this.nameError = String.Empty;
            }

            var valid = this.nameError == String.Empty;
            this.uxErrorWithName.Visible = !valid;
            // The name box fills the row after the label, giving up room for the error icon and
            // its margins while that icon is shown.
            this.uxTokenName.Width = this.uxNameContainer.Width
                                                - this.uxNameLabel.Width
                                                - this.uxNameLabel.Margin.Right
                                                - this.uxTokenName.Margin.Left
                                                - ( valid ? 0 : this.uxTokenName.Margin.Right + this.uxErrorWithName.Margin.Left + this.uxErrorWithName.Width );
            this.UpdateOkButton();
        }

        private void HandleExpressionChanged( object sender, EventArgs e )
        {
            this.CheckExpression();
        }

        private void CheckExpression()
        {
            try
            {
                // An empty expression is invalid and shows no message text.
                if ( string.IsNullOrEmpty( this.UnescapeExpression ) )
                {
                    this.InValidExpression = string.Empty;
                }
                else if ( FormulaWorkflowVisitor.Validate( this.UnescapeExpression ) )
                {
                    // A valid expression clears the message; if its leading function's return type
                    // is known, the tags are set to it.
                    this.ValidExpression = string.Empty;
                    var returnType = this.FindFunctionReturnType( this.UnescapeExpression );
                    if ( returnType != 0)
                    {
                        this.uxTokenTags.MetaTypes = returnType;
                    }
                }
            }
            catch ( FormulaException ex )
            {
                // Formula errors show the text GetMesage produces; any other exception shows its
                // own message.
                this.InValidExpression = FormulaException.GetMesage( ex );
            }
            catch ( Exception ex )
            {
                this.InValidExpression = ex.Message;
            }

            // Runs after every outcome so OK tracks the new state.
            this.UpdateOkButton();
        }

        private void HandleCustomizeTokens( object sender, RequestEventArgs<TokenCollection> e )
        {
            // Wraps the self tokens in a token group labelled with the previous-items resource and
            // adds it to the editor's token collection.
            var tokenData = new TokenData( this.proxy, Resources.PreviousItems );
            tokenData.BoundTokens.UnionWith( this.selfTokens );
            var additionalCollection = new TokenCollection( new[] { tokenData } );
            e.Value.Add( additionalCollection );
        }

        private void HandleTokenTagsContainerExpandedChanged( object sender, EventArgs e )
        {
            // Height the container gains when expanding or loses when collapsing.
            var offset = this.uxTokenTagsContainer.ExpandedHeight - this.uxTokenTagsContainer.CollapsedHeight;
            this.uxTokenTagsContainer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Limits are widened before the height grows and narrowed after it shrinks, because a
            // form clamps its size to MinimumSize and MaximumSize and would otherwise cut off the
            // height change.
            if ( this.uxTokenTagsContainer.Expanded )
            {
                this.MaximumSize = new Size( MaximumWidth, this.baseFormHeight + this.uxTokenTagsContainer.Height );
                this.Height += offset;
                this.MinimumSize = new Size( this.MinimumSize.Width, this.MinimumSize.Height + offset );
            }
            else
            {
                this.MinimumSize = new Size( this.MinimumSize.Width, this.MinimumSize.Height - offset );
                this.Height -= offset;
                this.MaximumSize = new Size( MaximumWidth, this.baseFormHeight + this.uxTokenTagsContainer.Height );
            }

            this.uxTokenTagsContainer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        }

        private void TextBoxKeyUp( object sender, KeyEventArgs e )
        {
            // Ctrl+G and Ctrl+S insert AVG and SUM templates with the first argument slot
            // selected.
            if ( e.KeyData == ( Keys.Control | Keys.G ) )
            {
                InsertOperation( "AVG( , )", this.uxFormulaEditor.TextBox );
                e.Handled = true;
            }
            else if ( e.KeyData == ( Keys.Control | Keys.S ) )
            {
                InsertOperation( "SUM( , )", this.uxFormulaEditor.TextBox );
                e.Handled = true;
            }
        }

        private TokenMetaTypes FindFunctionReturnType( string expression )
        {
            // The function name is the text before the first '(', trimmed and upper-cased: 'sum(
            // a, b )' gives 'SUM', '( 1 )' gives an empty name and '1 + SUM( 2 )' gives '1 + SUM'.
            var functionName = GetBetweenSymbol( expression, String.Empty, LeftBracket.ToString() ).Trim().ToUpper();
            TokenMetaTypes result;
            // 0 stands for no recognized return type, and the caller then leaves the tags alone.
            return !String.IsNullOrWhiteSpace( functionName ) && FormulaActivityProxy.MeatMetaTypesMap.TryGetValue( functionName, out result )
                ? result
                : 0;
        }

        [SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "This call originated from a control, not the form, so it is not calling an overrideable method." )]
        private void UxTestLinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            // Test values the user supplies for tokens, keyed by token, handed to the test token
            // service.
            var mappedParameter = new Dictionary<string, Tuple<object, TokenMetaTypes>>();

            // If the expression holds tokens the user must supply test values; cancelling that
            // dialog ends the test with the message unchanged.
            var tokens = Obnevio.TokenParser.RetrieveTokens( this.UnescapeExpression );
            var expression = this.UnescapeExpression;
            if ( tokens.Count > 0 )
            {
                // The expression's tokens are matched with the activity's tokens to give the
                // dialog their meta types.
                using ( var replaceParametersDialog = new ReplaceParametersDialog2( FormulaActivityProxy.MatchTokenMetaTypes( tokens, this.activityTokens ) ) )
                {
                    if ( replaceParametersDialog.ShowDialogRtl( this ) == DialogResult.OK )
                    {
                        var expect = replaceParametersDialog.GetValueMapping();
                        foreach ( var mapping in expect )
                        {
                            mappedParameter[mapping.Key] = mapping.Value;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }

            try
            {
                // Evaluates with test holiday and token services and shows the result as a valid
                // message; errors show as invalid ones, as in CheckExpression.
                var visitor = new FormulaWorkflowVisitor( new Holiday.TestHolidayService(), new TokenImp.TestTokenService( mappedParameter ) );
                var result = visitor.Evaluate( expression );
                this.ValidExpression = result.ToString();
            }
            catch ( FormulaException ex )
            {
                this.InValidExpression = FormulaException.GetMesage( ex );
            }
            catch ( Exception ex )
            {
                this.InValidExpression = ex.Message;
            }
        }

        private void UxMessageMouseEnter( object sender, EventArgs e )
        {
            // Hovering the message box switches its cursor to the hand.
            this.IsHot = true;
        }

        private void UxMessageMouseLeave( object sender, EventArgs e )
        {
            this.IsHot = false;
        }

        private void RefreshEditor()
        {
            // Insert is enabled from the list selection at the time of this call, which is made
            // once from InitComponent.
            this.uxInsert.Enabled = this.uxFunctionList.SelectedItems.Count > 0;
        }

        private void UxSearchTextBoxKeyUp( object sender, KeyEventArgs e )
        {
            // Enter re-runs the filter, which typing already does on each text change.
            if ( e.KeyCode == Keys.Return )
            {
                this.FilterFunctionList();
            }
        }

        private void UxFunctionListKeyUp( object sender, KeyEventArgs e )
        {
            // Enter inserts the selected function, matching double-click and the Insert button.
            if ( e.KeyCode == Keys.Return && this.uxFunctionList.SelectedItem != null )
            {
                this.InsertSelectedFunction( ( (Display<Tuple<string, string>>)this.uxFunctionList.SelectedItem ).Value );
            }
        }

        private void InsertSelectedFunction( Tuple<string, string> selectedItem )
        {
            // Inserts the template text (the triple's Item3) with the character after its first
            // bracket selected.
            InsertOperation( selectedItem.Item2, this.uxFormulaEditor.TextBox );
        }

        private string FormatExpression( string expression )
        {
            // Copies the expression, putting a space between each '/' and a directly following
            // '%': 'a/%b' becomes 'a/ %b'.
            var builder = new StringBuilder();

            for ( var i = 0; i < expression.Length; i++ )
            {
                var c = expression[i];
                if ( i > 0 && c == '%' && expression[i - 1] == '/' )
                {
                    builder.Append( ' ' );
                }

                builder.Append( c );
            }

            return builder.ToString();
        }

        private void OnFormulaEditorCursorChanged( object sender, EventArgs e )
        {
            var textBox = this.uxFormulaEditor.TextBox;
            // Selection moves made by MarkRange set SelectionChangeTrigger and are skipped, so
            // highlighting does not re-enter itself.
            if ( this.SelectionChangeTrigger == null )
            {
                // Checks the character just after the caret; if it is a bracket with a partner,
                // old marks are cleared and both brackets highlighted, otherwise old marks are
                // only cleared.
                var matched = MatchBracket( textBox.Text, textBox.SelectionStart );
                if ( matched >= 0 )
                {
                    this.DisableMark( textBox );
                    this.EnableMark( textBox.SelectionStart, textBox );
                    this.EnableMark( matched, textBox );
                }
                else
                {
                    this.DisableMark( textBox );
                }
            }
        }

        /// <summary>
        /// True when the box's selection equals SelectionChangeTrigger, or when the text ends with
        /// ')' and the trigger has the same start and a length one greater; it reads the trigger's
        /// members, so the trigger must be set.
        /// </summary>
        private bool DetectAutoTrigger( LfRichTextBox rtb )
        {
            var selectionStart = rtb.SelectionStart;
            var selectionLength = rtb.SelectionLength;

            if ( this.SelectionChangeTrigger.Equals( Tuple.Create( selectionStart, selectionLength ) ) )
            {
                return true;
            }

            return rtb.Text.EndsWith( RightBracket.ToString() ) && this.SelectionChangeTrigger.Item1 == selectionStart && this.SelectionChangeTrigger.Item2 == selectionLength + 1;
        }

        private void EnableMark( int index, RichTextBox rtb )
        {
            // Saves the current selection's color, font and range before MarkRange moves the
            // selection.
            var color = rtb.SelectionColor;
            var font = rtb.SelectionFont;
            var selectionStart = rtb.SelectionStart;
            var selectionLength = rtb.SelectionLength;

            // The bracket is drawn bold in dark slate blue.
            this.MarkRange( index, 1, rtb, Color.DarkSlateBlue, new Font( font, FontStyle.Bold ) );
            // Records the original character, the saved color and font, and the text length, so
            // DisableMark can find and restore the bracket after edits.
            this.Marked[index] = Tuple.Create( rtb.Text[index], color, font, rtb.TextLength );
            // Reselects the caret range and reapplies the saved color and font there.
            this.MarkRange( selectionStart, selectionLength, rtb, color, font );
        }

        private void DisableMark( RichTextBox rtb )
        {
            // With nothing marked there is nothing to restore, and the selection is left
            // untouched.
            if ( this.Marked.Count > 0 )
            {
                var selectionStart = rtb.SelectionStart;
                var selectionLength = rtb.SelectionLength;
                foreach ( var pair in this.Marked )
                {
                    var index = pair.Key;
                    var original = pair.Value.Item1;
                    var color = pair.Value.Item2;
                    var font = pair.Value.Item3;

                    var length = pair.Value.Item4;

                    // Restores at the recorded index if the bracket is still there; otherwise
                    // shifts by the change in text length, first forward then back: marked at 5
                    // with length 20 and now 22, it tries 5, then 7, then 3.
                    if ( !this.CheckAndMarkChar( index, original, rtb, color, font ) )
                    {
                        var lengthChanged = rtb.TextLength - length;

                        var right = index + lengthChanged;
                        if ( !this.CheckAndMarkChar( right, original, rtb, color, font ) )
                        {
                            var left = index - lengthChanged;
                            this.CheckAndMarkChar( left, original, rtb, color, font );
                        }
                    }
                }

                // Then forgets all marks and restores the caret range without touching formatting.
                this.Marked.Clear();
                this.MarkRange( selectionStart, selectionLength, rtb );
            }
        }

        private bool CheckAndMarkChar( int index, char symbol, RichTextBox rtb, Color color, Font font )
        {
            // An out-of-range index or a different character returns false and formats nothing.
            if ( index >= 0 && index < rtb.TextLength )
            {
                if ( rtb.Text[index] == symbol )
                {
                    this.MarkRange( index, 1, rtb, color, font );
                    return true;
                }
            }

            return false;
        }

        private void MarkRange( int start, int length, RichTextBox rtb, Color color, Font font )
        {
            // The trigger is set while Select runs so the SelectionChanged handler skips this
            // programmatic move, and is cleared afterwards.
            this.SelectionChangeTrigger = Tuple.Create( start, length );
            rtb.Select( start, length );
            rtb.SelectionColor = color;
            rtb.SelectionFont = font;
            this.SelectionChangeTrigger = null;
        }

        private void MarkRange( int start, int length, RichTextBox rtb )
        {
            // Same guard as the formatting overload, but only the selection is moved.
            this.SelectionChangeTrigger = Tuple.Create( start, length );
            rtb.Select( start, length );
            this.SelectionChangeTrigger = null;
        }
    }
}
