using Obnevio.Collections;
using Obnevio.Project.Data;
using Obnevio.Project.Data.UI;
using Obnevio.Serialization;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Data;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Obnevio.Workflow.ComponentModel
    {

    /// <summary>
    /// Provides design-time helpers for working with the data source of a data activity.
    /// </summary>
    public class DataSourceDesigner
        {

        /// <summary>
        /// Error code passed to WER when the proxy names a data source that could not be resolved;
        /// the name is passed along with it.
        /// </summary>
        private const int BadProxyErrorCode = 452;

        /// <summary>
        /// Error code passed to WER when no data source name is available at all.
        /// </summary>
        private const int MissingDataSourceErrorCode = 652;

        DataActivityProxy proxy;

        DataSource dataSource;

        /// <summary>
        /// Null until RefreshTables has run and found a data source; DataSourceTables returns this
        /// same list.
        /// </summary>
        List<DataSourceTable> tables;

        /// <summary>
        /// Initializes a new instance for the given data activity proxy.
        /// </summary>
        /// <param name="proxy">The data activity proxy.</param>
        public DataSourceDesigner( DataActivityProxy proxy )
            {
            this.proxy = proxy;
            }

        /// <summary>
        /// Gets the first datasource to be encountered in the process hierarchy given a type.
        /// </summary>
        /// <returns>The first datasource to be encountered in the process hierarchy given a type.</returns>
        public DataSource DataSource
            {
            get
                {
                // The lookup runs only while the cached value is null, so a failed lookup is
                // retried on each read, and a non-null result stays cached until the setter
                // replaces it.
                if ( dataSource == null )
                    {
                    // Make sure we have valid datasource
                    WorkflowDataSource workflowDataSource = proxy.DataSourceInfo;

                    // Synchronize the collection if this is a parent activity, then
                    // see if this activity is configured to use a different datasource
                    // than it is already using.
                    IAttachedPropertyContainer container = proxy.RootActivity as IAttachedPropertyContainer;
                    if ( container != null )
                        {
                        // The data source collection on the root activity, when it has one,
                        // overrides the proxy's own DataSourceInfo for the same id.
                        WorkflowDataSourceCollection syncDataSource = AttachedPropertyUtils.SynchronizeDataSources( container, new PropertyDesignerOptions( null ), false );

                        if ( syncDataSource != null )
                            {
                            WorkflowDataSource ds = syncDataSource.GetProperty( proxy.DataSourceId );

                            if ( ds != null )
                                {
                                workflowDataSource = ds;
                                }
                            }
                        }

				    if ( workflowDataSource != null )
					    {
					    // The true argument is passed on to ActivityActions.GetDataSource
					    // unchanged; its effect is not visible here.
					    dataSource = ActivityActions.GetDataSource( workflowDataSource.Name, true );
					    }
                    }

                return dataSource;
                }
            set
                {
                dataSource = value;
                }
            }

        /// <summary>
        /// Gets an enumeration of the tables that this object knows about. RefreshTables must
        /// be called at least once before the table list will return valid results.
        /// </summary>
        public IEnumerable<DataSourceTable> DataSourceTables
            {
            get
                {
                return tables;
                }
            }

        /// <summary>
        /// Loads the tables and tables columns for the datasource.
        /// </summary>
        public void RefreshTables()
            {
            // A null data source leaves tables untouched, so it stays null, or keeps the list from
            // an earlier refresh.
            if ( DataSource != null )
                {
                // The list is copied before sorting so the data source's own enumeration is never
                // reordered.
                tables = new List<DataSourceTable>( DataSource.GetTables() );
                tables.Sort( Sort );
                }
            }

        /// <summary>
        /// Orders by name using culture-sensitive, case-sensitive string comparison.
        /// </summary>
        private int Sort( DataSourceTable table1, DataSourceTable table2 )
            {
            return string.Compare( table1.Name, table2.Name );
            }

        #region Public Methods

        /// <summary>
        /// Displays a dialog that allows the user to create a new criterion from this datasource.
        /// </summary>
        /// <param name="parent">The parent window for displaying dialogs.</param>
        /// <param name="criteria">The criteria collection to add the new criterion to.</param>
        /// <param name="criterion">The newly created criterion.</param>
        /// <param name="dialogText">The text which will be shown on the dialog. Null will display "Add Criterion".</param>
        /// <param name="instructionText">The instruction text which will be shown on the dialog.</param>
        /// <param name="helpTopic">The help topic which will be shown on the dialog.</param>
        /// <returns>True, if the criterion was generated.</returns>
        public bool AddNewCriterion( IWin32Window parent, Criteria criteria, [SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Design supported by Common team" )] out Criterion criterion, string dialogText = null, string instructionText = null, string helpTopic = null )
            {
            if ( dialogText == null )
                {
                dialogText = Resources.AddCriterionDlgCaption;
                }

            if ( helpTopic == null )
                {
                helpTopic = string.Empty;
                }

            // We need to show both types of tokens for the value field.
            // We add the NULL token manually since another option would be to set the value of the control to NULL, and
            // that would make it active for all control with tokens.
            List<TokenListMenuItem> tokenMenu = TokenMenuBuilder.BuildTokenListMenu( proxy );
            // The NULL token is added to this menu only, so other token controls do not gain a
            // NULL choice.
            tokenMenu.Add( new TokenListMenuItem( DataType.NULL.ToString(), DesignUtils.FormatContextActivityToken( DataType.NULL.ToString() ) ) );

            // criteria.Table must be non-null here, because its Columns seed the column list of
            // the dialog.
            using ( AddCriteriaDialog dlg = new AddCriteriaDialog( null, null, criteria.Table.Columns, tokenMenu, tokenMenu ) )
                {
                if ( !string.IsNullOrEmpty( instructionText ) )
                    {
                    dlg.InstructionText = instructionText;
                    }

                // An empty help topic is used instead of null, so the dialog is always given a
                // string.
                dlg.HelpTopic = helpTopic;
                dlg.ShowTokenDialog += dlg_ShowTokenDialog;

                dlg.Text = dialogText;
                // Any result other than OK is treated as a cancel, and the out parameter is set to
                // null.
                if ( dlg.ShowDialogRtl( parent ) == DialogResult.OK )
                    {
                    criterion = dlg.EditedCriterion;
                    return true;
                    }
                else
                    {
                    criterion = null;
                    return false;
                    }
                }
            }

        /// <summary>
        /// Removes the given criterion from the criteria collection.
        /// </summary>
        /// <param name="criteria">The criteria to remove the criterion from.</param>
        /// <param name="criterion">The criterion to remove.</param>
        /// <returns>True, if the criterion was removed.</returns>
        public bool RemoveCriterion( Criteria criteria, Criterion criterion )
            {
            // Always returns true and leaves criteria unchanged.
            return true;
            }

        /// <summary>
        /// Displays a dialog that allows the user to edit a criterion.
        /// </summary>
        /// <param name="parent">The parent window for displaying dialogs.</param>
        /// <param name="criteria">The criteria containing the criterion.</param>
        /// <param name="criterion">The criterion.</param>
        /// <param name="dialogText">The text which will be shown on the dialog. Null will display "Edit Criterion."</param>
        /// <param name="instructionText">The instruction text which will be shown on the dialog.</param>
        /// <param name="helpTopic">The help topic which will be shown on the dialog.</param>
        /// <returns>True, if the criterion was edited.</returns>
        public bool EditCriterion( IWin32Window parent, Criteria criteria, Criterion criterion, string dialogText = null, string instructionText = null, string helpTopic = null )
            {
            if ( dialogText == null )
                {
                dialogText = Resources.EditCriterionDlgCaption;
                }

            if ( helpTopic == null )
                {
                helpTopic = string.Empty;
                }

            // We need to show both types of tokens for the value field.
            // We add the NULL token manually since another option would be to set the value of the control to NULL, and
            // that would make it active for all control with tokens.
            List<TokenListMenuItem> tokenMenu = TokenMenuBuilder.BuildTokenListMenu( proxy );
            tokenMenu.Add( new TokenListMenuItem( DataType.NULL.ToString(), DesignUtils.FormatContextActivityToken( DataType.NULL.ToString() ) ) );

            // The criterion is passed straight to the dialog, so whether Cancel leaves it
            // untouched depends on the dialog.
            using ( AddCriteriaDialog dlg = new AddCriteriaDialog( null, null, criterion, tokenMenu, tokenMenu ) )
                {
                dlg.ShowTokenDialog += dlg_ShowTokenDialog;
                dlg.HelpTopic = helpTopic;
                dlg.Text = dialogText;
                if ( !string.IsNullOrEmpty( instructionText ) )
                    {
                    dlg.InstructionText = instructionText;
                    }

                if ( dlg.ShowDialogRtl( parent ) == DialogResult.OK )
                    {
                    return true;
                    }

                return false;
                }
            }

        /// <summary>
        /// Displays a dialog that allows the user to test the specified query and show the results.
        /// </summary>
        /// <param name="parent">The parent window for displaying dialogs.</param>
        /// <param name="criteria">The criteria for the search</param>
        /// <returns>True, if the query was successful; otherwise, false.</returns>
        public bool TestQuery( IWin32Window parent, Criteria criteria )
            {
            try
                {
                // The query runs on a copy, so values typed into the parameter dialog never reach
                // the caller's criteria; only the Table may be replaced below.
                Criteria myCriteria = new Criteria( criteria );

                // if not a custom query, display the replace parameter dialog if there is any parameter
                InputParameterCollection parameters = myCriteria.CustomCriteriaParameters;
                // When there are no custom parameters, one parameter is built per criterion, keyed
                // by column name, to prompt for test values.
                if ( parameters == null || parameters.Count == 0 )
                    {
                    parameters = new InputParameterCollection();
                    foreach ( Criterion criterionItr in myCriteria )
                        {
                        var param = new InputParameter();
                        param.Name = criterionItr.Column.Name;
                        param.Value = criterionItr.Value;
                        param.DataType = criterionItr.DataType;
                        parameters.Add( param );
                        }
                    }

                // The prompt is skipped when there are no parameters; cancelling it aborts the
                // test with no message shown.
                if ( parameters.Count > 0 )
                    {
                    using ( var dlg = new ReplaceParametersDialog( parameters ) )
                        {
                        if ( dlg.ShowDialogRtl( parent ) != DialogResult.OK )
                            {
                            return false;
                            }
                        }
                    }

                // update the criteria with the parameters' value, (except when query is a custom query)
                if ( !myCriteria.HasCustomQuery )
                    {
                    foreach ( InputParameter parameter in parameters )
                        {
                        // The break means only the first criterion on a given column gets the
                        // value; later criteria on the same column keep their own values.
                        foreach ( Criterion criterionItr in myCriteria )
                            {
                            if ( criterionItr.Column.Name == parameter.Name )
                                {
                                criterionItr.Value = parameter.Value;
                                criterionItr.DataType = parameter.DataType;
                                break;
                                }
                            }
                        }
                    }

                DataSource ds = DataSource;
                if ( ds == null )
                    {
                    string dsName = null;
                    if ( proxy != null )
                        {
                        WorkflowDataSource dataSourceInfo = proxy.DataSourceInfo;
                        if ( dataSourceInfo != null )
                            {
                            dsName = dataSourceInfo.Name;
                            }
                        }

                    if ( !string.IsNullOrEmpty( dsName ) )
                        {
                        // The two codes tell apart "a name was configured but did not resolve" and
                        // "no name was configured at all".
                        throw WER.NewInvalidOperationException( BadProxyErrorCode, dsName );
                        }
                    else
                        {
                        throw WER.NewInvalidOperationException( MissingDataSourceErrorCode );
                        }
                    }

                DataSourceQueryResult result = DataSource.QueryDataSource( myCriteria.SaveXml() );

                if ( myCriteria.HasCustomQuery )
                    {
                    List<string> columnNames = result.ColumnNames;
                    List<string> columnTypeNames = result.ColumnTypeNames;

                    // if we have a custom query, we might have a different set of table columns, we should update that
                    if ( columnNames.Count > 0 && columnNames.Count == columnTypeNames.Count )
                        {
                        // Unlike the rest of this method, this writes to the caller's criteria,
                        // not the copy.
                        criteria.Table = new Table();
                        criteria.Table.Columns = new ColumnCollection();
                        for ( int index = 0; index < columnNames.Count; ++index )
                            {
                            // Type.GetType returns null for a name it cannot resolve, so object is
                            // used as the column type in that case.
                            Type columnType = Type.GetType( columnTypeNames[index] );
                            if ( columnType == null )
                                {
                                // Should never happen, but provide a fall back just in case
                                columnType = typeof( object );
                                }
                            criteria.Table.Columns.Add( new Column( columnNames[index], columnType ) );
                            }
                        }
                    }

                RtlMessageBox.Show( parent,
                    string.Format( Resources.TestQuerySuccess, result.AffectedRows ), Resources.TestQueryCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Information );
                return true;
                }
            catch ( Exception ex )
                {
                // Every failure, including the throws above, ends up here as an error box and a
                // false return; nothing reaches the caller.
                RtlMessageBox.ShowError( parent, ex.Message, WorkflowErrors.Error );
                return false;
                }
            }
        #endregion

        private void dlg_ShowTokenDialog( object sender, HandledEventArgs e )
            {
            ControlWithTokens controlWithTokens = (ControlWithTokens)sender;

            IProxyTokenService tokenService = proxy.GetTokenService();

            // Tokens are fetched again each time the dialog opens, so they reflect the context
            // activity as it is now.
            TokenCollection tokens = tokenService.RetrieveTokenDataFromContextActivity( proxy );

            ControlWithTokensMenu.ShowTokenDialog( controlWithTokens, proxy, tokens );
            // Setting Handled tells the dialog that the token dialog has already been shown.
            e.Handled = true;
            }
        }
    }
