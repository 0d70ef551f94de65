/*
 * Searches the activities of the current workflow or of all open workflows by name, property text
 * or errors, and lists the matches grouped by workflow on the Results tab. The controls are turned
 * into a FindContext by GenerateContext, and UpdateUI does the reverse, which is also how settings
 * are loaded. DoFind asks GetSearchableItems for one searcher per activity in scope, keeps the
 * ones that FindItems matches, and adds them to uxResults as SearchResult items. The
 * searchHasChanged flag is set by the search-input handlers and cleared only after a successful
 * DoFind, so FindNext searches again whenever the inputs are stale. Activating a result hands its
 * workflow document to the searcher, which selects the matched property.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel.Find;
using Obnevio.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.UI;
using Obnevio.Project;
using Obnevio.Project.Feedback;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// This class provides a UI to search a workflow for activities by text within their (error) properties.
    /// </summary>
    public partial class DUIFindReplace : BackendUserControl, IFindActivities
    {
        private System.Collections.Generic.HashSet<string> selectedActivities = new System.Collections.Generic.HashSet<string>();
        /// <summary>
        /// Constructs an instance of <see cref="DUIFindReplace"/>
        /// </summary>
        public DUIFindReplace() : base()
        {
            InitializeComponent();
            Key = @"Find Activity";
            // The order of these items matters: index 0 is CurrentWorkflow and index 1 is
            // OpenWorkflows. GetSearchableItems, UpdateButtons, GenerateContext and UpdateUI all
            // test the selected index, not the item's value.
            uxScope.Items.Add( new global::Obnevio.Collections.Display<global::Obnevio.Workflow.ComponentModel.Find.FindScope>( global::Obnevio.Workflow.ComponentModel.Find.FindScope.CurrentWorkflow, global::Obnevio.AttributeHelper.GetEnumDisplayName( global::Obnevio.Workflow.ComponentModel.Find.FindScope.CurrentWorkflow ) ) );
            uxScope.Items.Add( new global::Obnevio.Collections.Display<global::Obnevio.Workflow.ComponentModel.Find.FindScope>( global::Obnevio.Workflow.ComponentModel.Find.FindScope.OpenWorkflows, global::Obnevio.AttributeHelper.GetEnumDisplayName( global::Obnevio.Workflow.ComponentModel.Find.FindScope.OpenWorkflows ) ) );
            // The handler is already attached by InitializeComponent, so this selection runs
            // HandleSelectedScopeChanged and sets the initial button state.
            uxScope.SelectedIndex = 0;
            // When the active document changes, the buttons are re-evaluated, so the
            // current-workflow scope disables Find All and Go To Next while no document is open.
            DUIManager.Instance.Form.SelectedDocumentChanged += new SelectedDocumentChangedEventHandler( Form_SelectedDocumentChanged );
        }

        #region Private Properties

        /// <summary>
        /// The results list has MultiSelect off, so the first selected item is the only one. The
        /// getter returns null when nothing is selected.
        /// </summary>
        private SearchResult CurrentFindResult
        {
            get
            {
                if( uxResults.SelectedItems.Count > 0 )
                {
                    return (SearchResult)uxResults.SelectedItems[0];
                }
                return null;
            }
            set
            {
                // Nothing is done when the same item is assigned again. Assigning a result selects
                // it, scrolls it into view and switches to the Results tab. Assigning null only
                // clears the selection.
                if( CurrentFindResult != value )
                {
                    if( value != null )
                    {
                        value.Selected = true;
                        value.EnsureVisible();
                        uxTabContainer.SelectedTab = uxTabResults;
                    }
                    else
                    {
                        uxResults.SelectedItems.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// This starts as true, so the first Go To Next runs a search before it tries to step
        /// through results.
        /// </summary>
        private bool searchHasChanged = true;
        private bool SearchHasChanged
        {
            get { return searchHasChanged; }
            set { searchHasChanged = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Load settings from xml
        /// </summary>
        /// <param name="reader"></param>
        public void LoadSettings( System.Xml.XmlReader reader )
        {
            FindContext context = new FindContext();
            // Legacy settings are read in a fixed sequence, because each ReadElementString moves
            // the reader forward. Missing or reordered elements throw, and bool.Parse throws on
            // anything other than true or false. An unknown FindType leaves all three find flags
            // false, and an unknown scope leaves the FindContext default.
            if( reader.Name == "FindType" ) //legacy settings
            {
                string s = reader.ReadElementString( "FindType" );
                if( s == "FindByName" )
                {
                    context.FindByName = true;
                }
                else if( s == "FindByDesc" )
                {
                    context.FindByProperty = true;
                }
                else if( s == "FindByErrors" )
                {
                    context.FindByError = true;
                }
                context.NameSearchText = reader.ReadElementString( "FindByNameText" );
                context.PropertySearchText = reader.ReadElementString( "FindByDescText" );
                string scope = reader.ReadElementString( "Scope" );
                if( scope == "Current Workflow" )
                {
                    context.Scope = FindScope.CurrentWorkflow;
                }
                else if( scope == "Open Workflows" )
                {
                    context.Scope = FindScope.OpenWorkflows;
                }
                context.MatchCase = bool.Parse( reader.ReadElementString( "MatchCase" ) );
                context.UseRegEx = bool.Parse( reader.ReadElementString( "UseRegex" ) );
                context.SearchUp = bool.Parse( reader.ReadElementString( "SearchUp" ) );
                //we switch the default value for the search filter
                context.AllActivities = true;
            }
            else if( reader.Name == "FindContext" )
            {
                // When the reader is on neither element name, nothing is read and a default
                // FindContext is pushed into the controls.
                context.ReadXml( reader, null, null );
            }
            // The control setters in UpdateUI fire the check and text handlers, which also enable
            // the matching input boxes.
            UpdateUI( context );
            SearchHasChanged = true;
        }

        /// <summary>
        /// Save settings to xml
        /// </summary>
        /// <param name="writer"></param>
        public void SaveSettings( System.Xml.XmlWriter writer )
        {
            // Settings are always written in the FindContext format, so legacy settings are stored
            // in the new form after the next save.
            FindContext context = GenerateContext();
            context.WriteXml( writer, null );
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Create searcher for given proxy. Sub-classes may override this method
        /// to build their specific searcher.
        /// </summary>
        /// <param name="proxy"></param>
        /// <returns></returns>
        protected virtual ActivityProxySearcher CreateProxySearcher( IActivityProxyEx proxy )
        {
            // The searcher is bound to one activity proxy. Matching and property selection are
            // later called on it.
            return new ActivityProxySearcher
            {
                Activity = proxy
            };
        }

        private void InitializeActivityFilter()
        {
        }

        /// <summary>
        /// Get the searchers for the activities of all documents in scope
        /// </summary>
        /// <param name="findContext"></param>
        /// <returns></returns>
        private IDictionary<IWorkflowUIDocument, List<ActivityProxySearcher>> GetSearchableItems( FindContext findContext )
        {
            List<IWorkflowUIDocument> workflows = new List<IWorkflowUIDocument>();
            // Scope index 0 with no current document leaves the list empty, so the search returns
            // an empty dictionary and finds nothing.
            if( uxScope.SelectedIndex == 0 && DUIManager.Instance.CurrentDocument != null )
            {
                workflows.Add( DUIManager.Instance.CurrentDocument );
            }
            else if( uxScope.SelectedIndex == 1 )
            {
                workflows.AddRange( DUIManager.Instance.WorkflowDocuments );
            }

            HashSet<string> allowedTypes = new HashSet<string>();
            // Filtering applies only when the filter checkbox is on and the filter text is not
            // empty. For example, if the box is checked but the text is empty, selectedAll is true
            // and every activity is searched.
            bool selectedAll = findContext.AllActivities || string.IsNullOrEmpty( findContext.ActivityFilterText );
            if( !selectedAll )
            {
                // The allowed set holds the full type names of the activities the toolbox shows
                // for the filter text. Proxies are matched by their runtime type's full name.
                var filteredActivities = DUIManager.Instance.Toolbox.GetFilteredActivityList( findContext.ActivityFilterText );
                foreach( var activity in filteredActivities )
                {
                    allowedTypes.Add( activity.Type.FullName );
                }
            }

            Dictionary<IWorkflowUIDocument, List<ActivityProxySearcher>> searchableItems = new Dictionary<IWorkflowUIDocument, List<ActivityProxySearcher>>();
            foreach( var workflow in workflows )
            {
                List<ActivityProxySearcher> searchers = new List<ActivityProxySearcher>();
                // Every document in scope gets an entry, even one with no searchers.
                // Dictionary.Add throws on a duplicate document key.
                searchableItems.Add( workflow, searchers );
                IList<IActivityProxyEx> proxies = workflow.Workflow.GetAllActivities();
                foreach( var proxy in proxies )
                {
                    if( selectedAll || allowedTypes.Contains( proxy.GetType().FullName ) )
                    {
                        ActivityProxySearcher searcher = CreateProxySearcher( proxy );
                        searchers.Add( searcher );
                    }
                }
            }
            return searchableItems;
        }

        /// <summary>
        /// Find items
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchableItems"></param>
        /// <returns></returns>
        private List<ActivityProxySearcher> FindItems( List<ActivityProxySearcher> searchableItems, FindContext context )
        {
            // Matches keep the order of the input list, which fixes the order of items within each
            // result group.
            List<ActivityProxySearcher> foundItems = new List<ActivityProxySearcher>();
            foreach( var item in searchableItems )
            {
                if( item.IsMatch( context ) )
                {
                    foundItems.Add( item );
                }
            }
            return foundItems;
        }

        /// <summary>
        /// Updates the enabled property on buttons on the Find All and Go To Next tabs
        /// </summary>
        private void UpdateButtons()
        {
            // Any index other than 0 or 1 leaves both buttons as they are.
            if( uxScope.SelectedIndex == 0 )
            {
                bool enableButton = DUIManager.Instance.CurrentDocument != null;
                uxFindAll.Enabled = enableButton;
                uxGoToNext.Enabled = enableButton;
            }
            else if( uxScope.SelectedIndex == 1 )
            {
                bool enableButton = DUIManager.Instance.WorkflowDocuments.Count > 0;
                uxFindAll.Enabled = enableButton;
                uxGoToNext.Enabled = enableButton;
            }
        }

        #endregion

        #region Event Handlers
        private void Form_SelectedDocumentChanged( object sender, SelectedDocumentChangedEventArgs e )
        {
            UpdateButtons();
        }

        private void HandleResultItemActivated( object sender, EventArgs e )
        {
            // The results list activates on one click, so a single click navigates to the selected
            // result.
            Activate( CurrentFindResult );
        }

        /// <summary>
        /// Show the referenced item
        /// </summary>
        /// <param name="result">The search result item to activate</param>
        private void Activate( SearchResult result )
        {
            if( result == null )
            {
                return;
            }
            // The group's Tag is the workflow document set in DoFind, so the searcher selects the
            // property in the workflow that owns the result.
            result.Searcher.SelectMatchedProperty( result.Group.Tag as IWorkflowUIDocument );
        }

        private void HandleFindByErrorsCheckChanged( object sender, EventArgs e )
        {
            SearchHasChanged = true;
        }

        private void HandleFindByNameCheckChanged( object sender, EventArgs e )
        {
            // The name box is enabled only while name search is on. Its regex button is refreshed
            // only when it becomes enabled, because HandleUseRegExCheckChanged may have changed it
            // while name search was off.
            uxNameContainer.Enabled = uxFindByName.Checked;

            if( uxFindByName.Checked )
            {
                uxNameContainer.EnableRegexButton = uxUseRegex.Checked;
            }
            SearchHasChanged = true;
        }

        private void HandleFindByPropertyCheckChanged( object sender, EventArgs e )
        {
            // Same pattern as name search: the property box follows its checkbox, and the regex
            // button is resynced with Use Regex on enable.
            uxPropertyToFindContainer.Enabled = uxFindByProperty.Checked;
            if( uxFindByProperty.Checked )
            {
                uxPropertyToFindContainer.EnableRegexButton = uxUseRegex.Checked;
            }
            SearchHasChanged = true;
        }

        private void HandleUseRegExCheckChanged( object sender, EventArgs e )
        {
            SearchHasChanged = true;
            // Both regex buttons are updated whether or not their boxes are enabled.
            uxNameContainer.EnableRegexButton = uxUseRegex.Checked;
            uxPropertyToFindContainer.EnableRegexButton = uxUseRegex.Checked;
        }

        private void HandleSelectedScopeChanged( object sender, EventArgs e )
        {
            SearchHasChanged = true;
            UpdateButtons();
        }

        private void HandleMatchCaseCheckChanged( object sender, EventArgs e )
        {
            SearchHasChanged = true;
            // The regex test in both input containers follows the Match Case option, so testing a
            // pattern behaves like the search.
            uxNameContainer.RegexTestIsCaseSensitive = uxMatchCase.Checked;
            uxPropertyToFindContainer.RegexTestIsCaseSensitive = uxMatchCase.Checked;
        }

        /// <summary>
        /// The only column is sized to the client width minus a vertical scrollbar's width, so it
        /// fills the list without a horizontal scrollbar. For example, a client width of 300 with a
        /// scrollbar width of 17 gives a column of 283.
        /// </summary>
        private void HandleResultsResized( object sender, EventArgs e )
        {
            //Reset the column to fit the listview
            uxColumnActivity.Width = uxResults.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
        }

        private void HandleGotoNextClicked( object sender, EventArgs e )
        {
            // The command is recorded before the step, whatever its outcome.
            CommandTracker.RecordCommand( "FindReplace.GotoNext", "UIElement", null );
            FindNext();
        }

        private void HandleFindAllClicked( object sender, EventArgs e )
        {
            CommandTracker.RecordCommand( "FindReplace.FindAll", "UIElement", null );
            // Results are selected only after a successful search. On failure, DoFind has already
            // cleared the list and shown an error, and the tab stays as it is.
            if( DoFind() )
            {
                if( uxResults.Items.Count > 0 )
                {
                    // Assigning the first result also selects the Results tab through the property
                    // setter. The line below also covers the empty case, where the setter does not
                    // switch tabs.
                    CurrentFindResult = (SearchResult)uxResults.Items[0];
                }
                else
                {
                    CurrentFindResult = null;
                }
                uxTabContainer.SelectedTab = uxTabResults;
            }
        }

        /// <summary>
        /// Go to next find result or restart search if at the end of the current results.
        /// </summary>
        private bool FindNext()
        {
            bool returnToTop = false;
            // A stale search is rerun and the selection dropped, so stepping starts again at the
            // first result. If DoFind fails, the list is empty, the flag stays set, and the next
            // check returns false.
            if( SearchHasChanged )
            {
                DoFind();
                CurrentFindResult = null;
            }

            // No results means no selection, the "no results" status message, and a false return.
            if( uxResults.Items.Count == 0 )
            {
                CurrentFindResult = null;
                BaseProject.SetStatusMessage( this, Resources.Find_NoResults );
                return false;
            }

            // With exactly one result, each Go To Next selects it again and never reports a wrap.
            if( uxResults.Items.Count == 1 )
            {
                CurrentFindResult = (SearchResult)uxResults.Items[0];
                BaseProject.SetStatusMessage();
            }
            else
            {
                //We have more than one result
                if( CurrentFindResult == null )
                {
                    //No item selected. Select the first item
                    CurrentFindResult = (SearchResult)uxResults.Items[0];
                }
                else if( CurrentFindResult == uxResults.Items[uxResults.Items.Count - 1] )
                {
                    //Last item selected. restart search at the begining
                    CurrentFindResult = (SearchResult)uxResults.Items[0];
                    // This flag only changes the status message shown after activation.
                    returnToTop = true;
                }
                else
                {
                    //Select the next item
                    int curIndex = uxResults.Items.IndexOf( CurrentFindResult );
                    // IndexOf finds the selected item by reference. For example, with three
                    // results and index 0 selected, curIndex is 0 and index 1 is selected; with
                    // index 2 selected, the branch above wraps to index 0.
                    CurrentFindResult = (SearchResult)uxResults.Items[curIndex + 1];
                }
            }

            // The chosen result is navigated to before the status is set, so a wrap message
            // replaces any message set during navigation.
            Activate( CurrentFindResult );
            if( returnToTop )
            {
                BaseProject.SetStatusMessage( this, Resources.Find_WrappedToTop );
            }
            else
            {
                BaseProject.SetStatusMessage();
            }
            return true;
        }

        /// <summary>
        /// Does a search
        /// </summary>
        /// <returns></returns>
        private bool DoFind()
        {
            // Old items and groups are cleared first, so stale results never stay visible, even
            // when the search below throws.
            uxResults.Items.Clear();
            uxResults.Groups.Clear();
            FindContext context = GenerateContext();
            try
            {
                var searchableItems = GetSearchableItems( context );
                foreach( var item in searchableItems )
                {
                    var wf = item.Key;
                    List<ActivityProxySearcher> searchers = FindItems( item.Value, context );
                    if( searchers.Count > 0 )
                    {
                        // Only workflows with at least one match get a group. The group's key is
                        // the root activity's key and its header is the root activity's display
                        // name.
                        ListViewGroup group = uxResults.Groups.Add( wf.Workflow.RootActivity.Key, wf.Workflow.RootActivity.DisplayName );
                        // Activate reads this Tag to find the document that owns the result.
                        group.Tag = wf;
                        foreach( var searcher in searchers )
                        {
                            IActivityProxyEx proxy = searcher.Activity;
                            // Searchers without an activity are skipped, so the item count can be
                            // lower than the number of matches FindItems returned.
                            if( proxy != null )
                            {
                                SearchResult result = new SearchResult( searcher, proxy, group, uxResultsImages );
                                uxResults.Items.Add( result );
                            }
                        }
                    }
                }
                uxGoToNext.Enabled = uxResults.Items.Count > 0;
                // The label shows the item count in the formatted results text, or the "no
                // results" text when the count is zero.
                uxResultsLabel.Text = uxResults.Items.Count == 0 ? Resources.Find_NoResults : string.Format( Resources.Find_Results, uxResults.Items.Count );
            }
            catch( Exception e )
            {
                // Any exception from gathering or matching leaves an empty list, a disabled Go To
                // Next and the "no results" label. The flag is not cleared, so the next Go To Next
                // searches again.
                uxGoToNext.Enabled = false;
                uxResultsLabel.Text = Resources.Find_NoResults;
                uxResults.Items.Clear();
                uxResults.Groups.Clear();
                // could not find any activity proxy because there are executable errors in the workflow.
                ShortErrorDialog.ShowDialog( e, this );
                return false;
            }

            // The search counts as current only once the list has been fully rebuilt.
            SearchHasChanged = false;
            return true;
        }

        private void HandleFilterActivitiesCheckChanged( object sender, EventArgs e )
        {
            // The filter box is usable only while filtering is on. GenerateContext turns the
            // unchecked state into AllActivities.
            uxActivityFilter.Enabled = uxFilterActivities.Checked;
            SearchHasChanged = true;
        }

        private void HandleSearchValueTextChanged( object sender, EventArgs e )
        {
            SearchHasChanged = true;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Creates a FindContext from the UI
        /// </summary>
        /// <returns>a FindContext from the UI</returns>
        private FindContext GenerateContext()
        {
            // Scope index 0 maps to CurrentWorkflow and any other index to OpenWorkflows.
            // AllActivities is the inverse of the filter checkbox.
            FindContext context = new FindContext
            {
                Scope = ( uxScope.SelectedIndex == 0 ? FindScope.CurrentWorkflow : FindScope.OpenWorkflows ),
                FindByError = uxFindByErrors.Checked,
                FindByName = uxFindByName.Checked,
                NameSearchText = uxNameToFind.Text,
                FindByProperty = uxFindByProperty.Checked,
                PropertySearchText = uxPropertyToFind.Text,
                MatchCase = uxMatchCase.Checked,
                UseRegEx = uxUseRegex.Checked,
                AllActivities = !uxFilterActivities.Checked,
                ActivityFilterText = uxActivityFilter.Text
            };
            // SkipGroups is set on every generated context, so it is included both in searches and
            // in saved settings.
            context.SetOption( FindOptions.SkipGroups, true );
            return context;
        }

        /// <summary>
        /// Sets the UI according to the FindContext
        /// </summary>
        /// <param name="context"></param>
        private void UpdateUI( FindContext context )
        {
            // This reverses GenerateContext. Setting each control fires its handler, which sets
            // the changed flag and enables or disables the matching inputs.
            uxScope.SelectedIndex = ( context.Scope == FindScope.CurrentWorkflow ? 0 : 1 );
            uxFindByErrors.Checked = context.FindByError;
            uxFindByName.Checked = context.FindByName;
            uxNameToFind.Text = context.NameSearchText;
            uxFindByProperty.Checked = context.FindByProperty;
            uxPropertyToFind.Text = context.PropertySearchText;
            uxMatchCase.Checked = context.MatchCase;
            uxUseRegex.Checked = context.UseRegEx;
            uxFilterActivities.Checked = !context.AllActivities;
            uxActivityFilter.Text = context.ActivityFilterText;
        }

        #endregion

        /// <summary>
        /// A result row shows the activity's display name inside its workflow group and keeps the
        /// searcher used for navigation.
        /// </summary>
        private class SearchResult : ListViewItem
        {
            public SearchResult( ActivityProxySearcher searcher, IActivityProxyEx activity, ListViewGroup group, ImageList imageList )
                : base( activity.DisplayName, null, group )
            {
                Searcher = searcher;
                Type t = activity.GetType();
                string key = t.AssemblyQualifiedName;
                // Images are cached in the shared ImageList under the activity type's
                // assembly-qualified name, so each type's image is loaded once per list. When no
                // image exists, the key is still assigned, the row shows no icon, and the lookup
                // is tried again for the next activity of that type.
                if( !imageList.Images.ContainsKey( key ) )
                {
                    var image = ActivityUIFactory.GetActivityImage( t, 1.0M, false );
                    if( image != null )
                    {
                        imageList.Images.Add( key, image );
                    }
                }
                ImageKey = key;
            }

            public ActivityProxySearcher Searcher { get; set; }
        }

        #region Help methods

        private void uxHelp_Click( object sender, EventArgs e )
        {
            ShowHelp( true );
        }

        /// <summary>
        /// Marking the event handled before calling the base keeps the request from being passed on
        /// to the parent control, so only this control's topic opens.
        /// </summary>
        protected override void OnHelpRequested( HelpEventArgs hevent )
        {
            ShowHelp( false );
            hevent.Handled = true;
            base.OnHelpRequested( hevent );
        }

        private void ShowHelp( bool fromButton )
        {
            // The help topic depends on which tab is showing, Find or Results.
            string helpKeyWord = uxTabContainer.SelectedTab == uxTabFind ? "Find Activity Find" : "Find Activity Results";
            LfHelpProvider.ShowHelp( this, HelpNavigator.Topic, helpKeyWord, true, fromButton ? HelpEventSource.Button : HelpEventSource.F1, null );
        }

        #endregion

        protected override bool ProcessDialogKey( Keys keyData )
        {
            // Escape closes this tool window. The key still goes to base processing afterwards, as
            // in every other branch.
            if( keyData == Keys.Escape )
            {
                DUIManager.Instance.Form.CloseWindow( this );
            }
            else if( keyData == ( Keys.Control | Keys.E ) && uxActivityFilter.Focused )
            {
                // Ctrl+E in the activity filter copies the filter text to the toolbox filter and
                // brings the toolbox forward. Any failure is reported as a diagnostic and does not
                // propagate.
                try
                {
                    DUIManager.Instance.ToolboxContainer.FilterText = uxActivityFilter.Text;
                    DUIManager.Instance.Form.Activate( DUIManager.Instance.Toolbox );
                }
                catch( Exception e )
                {
                    ExceptionHandler.DiagnosticException( e );
                }
            }
            return base.ProcessDialogKey( keyData );
        }
    }
}
