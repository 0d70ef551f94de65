using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Workflow.ComponentModel;

using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.UI;
using System.Globalization;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Provides the UI representation of <see cref="GeneralForEachActivity"/>
    /// and associates it with <see cref="ForEachResultController"/>.
    /// </summary>
    [SRDisplayName("ForEachResultActivity_Name")]
    [SRDescription("ForEachResultActivity_Desc")]
    [CommonWorkflowCategory("CategoryRepeating")]
    [SRBitmap("forEachResult")]
    [HelpTopic(@"For Each Row")]
    [CombinedPropertiesSummary("Collection")]

    public class ForEachResultActivityProxy : ForEachActivityProxyBase, IDynamicTokenProvider, ISupportBindingValidation
    {
        /// <summary>
        /// Property associated with the current result row of the loop iteration.
        /// </summary>
        public const string CurrentResultPropertyName = "CurrentItem";

        /// <summary>
        /// Initializes a new instance of the <see cref="ForEachResultActivityProxy"/> class. 
        /// </summary>
        public ForEachResultActivityProxy()
        {
        }

        /// <summary>
        /// Gets the row of data corresponding to the current iteration.
        /// </summary>
        [SRDisplayName("ForEachResultActivity_CurrentResult_Name")]
        [Sortable(2)]
        [Browsable(false)]
        [BindingSourceAttribute(true, VisibleToChildrenOnly=true)]
        public WorkflowDataRow CurrentResult
        {
            // At design time this always returns null. The property exists so that bindings and
            // tokens can refer to the current row by name.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the type of controller associated with this Proxy.
        /// </summary>
        [Browsable(false)]
        public override Type ControllerType
        {
            get
            {
                // This type is published to the engine as the ControllerType property in
                // ForEachActivityProxyBase.Publish.
                return typeof(Activities.ForEach.Controllers.ForEachResultController);
            }
        }

        /// <summary>
        /// The rows that are iterated over when executing the activity.
        /// </summary>
        [SRDisplayName("ForEachResultActivity_Results_Name")]
        [Sortable(2)]
        [BindingTarget(true)]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(WorkflowFileData) }, false)]
        [SRBindingProperties("Rows", @"NoDataSetSelected", @"ChooseADataSet", true, TextFormat = @"({0})", HelpTopic = @"Selecting Rows for Activities")]
        [SREntryInformationSummary("ForEachResultActivity_Summary", false, true)]
        public override object Collection
        {
            get
            {
                // The getter always returns null and the setter discards its value. The rows are
                // supplied through the Collection binding rather than through a stored value.
                return null;
            }
            set
            {
            }
        }

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Collection is the only property whose binding is checked.
            return new string[] { CollectionPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == ForEachResultActivityProxy.CollectionPropertyName)
            {
                // The returned array can hold a single null element when no binding has been set.
                ActivityBindingProxy bindingProxy = base.GetBinding(property);
                return new ActivityBindingProxy[] { bindingProxy };
            }
            // For any property other than Collection, no bindings are reported.
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == ForEachResultActivityProxy.CollectionPropertyName)
            {
                // A Collection binding must resolve to WorkflowFileData. This matches the type
                // given to the binding edit control.
                return new Type[] { typeof(WorkflowFileData) };
            }
            return null;
        }
        #endregion

        #region ForEachActivityProxyBase overrides
        /// <summary>
        /// Gets the user-friendly display text that identifies the Collection property on dialogs.
        /// </summary>
        protected override string CollectionDisplayName
        {
            get
            {
                return Obnevio.Workflow.Resources.ForEachResultActivity_Results_Name;
            }
        }

        /// <summary>
        /// Gets the <see cref="ForEachResultActivityProxy.CurrentResult"/> property name.
        /// </summary>
        protected override string CurrentItemPropertyName
        {
            get
            {
                return ForEachResultActivityProxy.CurrentResultPropertyName;
            }
        }

        /// <summary>
        /// Gets the list of tokens that this activity provides.
        /// </summary>
        /// <param name="activity">The activity that is requesting the tokens. This could be null if 
        /// the tokens are requested when the <param name="activity"> has not been added to the designer.</param>></param>
        /// <param name="cultureInfo">The <see cref="System.Globalization.CultureInfo"/> to use for localizing values.</param>

        /// <returns></returns>
        public List<Obnevio.Workflow.ComponentModel.Token> GetTokens(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            // Returns an empty list, never null, when there is no binding or the bound activity
            // does not supply data tokens.
            List<Obnevio.Workflow.ComponentModel.Token> tokenList = new List<Obnevio.Workflow.ComponentModel.Token>();

            ActivityBindingProxy binding = this.GetBinding(ForEachResultActivityProxy.CollectionPropertyName);
            if (binding != null)
            {
                ISupportDataTokens iSupportDataTokens = binding.BoundActivityProxy as ISupportDataTokens;

                if (iSupportDataTokens != null)
                {
                    Obnevio.Workflow.ComponentModel.DataToken[] dataTokenList = iSupportDataTokens.GetTokens(this, binding, cultureInfo).ToArray();
  
                    for (int i = 0; i < dataTokenList.Length; i++)
                    {
                        // Builds one token per column of the bound data set. For example, a proxy
                        // named Loop with column Name gives "Loop.CurrentItem[Name]". Invariant
                        // culture keeps this path independent of the user's locale.
                        string tokenPropertyName = string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}.{1}[{2}]",
                            this.SafeName,
                            ForEachResultActivityProxy.CurrentResultPropertyName,
                            dataTokenList[i].ColumnName);

                        Obnevio.Workflow.ComponentModel.Token token = new Obnevio.Workflow.ComponentModel.Token(
                            this.SafeName,
                            dataTokenList[i].DisplayName,
                            dataTokenList[i].Type,
                            tokenPropertyName);

                        // When the column reports no meta types, the flags are derived from the
                        // column's value type. Otherwise the column's own meta types win.
                        if (dataTokenList[i].MetaTypes == TokenMetaTypes.None)
                        {
                            token.TypeFlags = Obnevio.Workflow.ComponentModel.Token.ConvertToStandardMetaType(dataTokenList[i].Type);
                        }
                        else
                        {
                            token.TypeFlags = dataTokenList[i].MetaTypes;
                        }

                        tokenList.Add(token);
                    }
                }
            }

            return tokenList;
        }

        /// <summary>
        /// Validation of the Collection property.
        /// </summary>
        /// <param name="collection"></param>
        protected override void ValidateCollectionProperty(IValidationErrorCollection collection)
        {
            // has binding
            if (this.GetBinding(ForEachActivityProxyBase.CollectionPropertyName) == null)
            {
                // Without a binding there is nothing further to validate, so the method stops
                // after this single error.
                collection.AddError(ActivityWarnings.Validation_NoRowsHaveBeenSpecified);
                return;
            }

            // validate binding
            IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, ForEachActivityProxyBase.CollectionPropertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Rows);
            collection.AddErrors(errors);
        }

        /// <summary>
        /// Display name has changed on a proxy at design time.
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="e"></param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, Obnevio.ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            ActivityBindingProxy binding = this.GetBinding(ForEachActivityProxyBase.CollectionPropertyName);
            // Refreshes only when the renamed activity is the source of the Collection binding,
            // because the displayed binding text and summary include that activity's name.
            if (activity != null && binding != null && activity == binding.BoundActivityProxy)
            {
                base.NotifyPropertyRefresh(ForEachResultActivityProxy.CollectionPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }
        #endregion

    }
}
