/*
 * Designer-side proxy for the token calculator activity. It keeps the list of token proxies (each
 * a token name with an expression) in one FormulaActivityOptions instance and exposes that list as
 * the single "TokenProxies" property through the generic GetProperty/SetProperty/GetPropertyNames
 * interface. The same options are written to and read from the workflow XML. At publish time it
 * derives token types from the expressions and assigns the options to the runtime activity's
 * Options property. It also reports the tokens it defines, rewrites expressions when a token is
 * renamed, and re-validates the list when the workflow's tokens change or the activity's SafeName
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Formula;
using Obnevio.Workflow.Activities.Formula.UI;
using Obnevio.Workflow.ComponentModel;
using Newtonsoft.Json;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.Arithmetic
{
    /// <summary>
    /// The UI status proxy for a Formula activity
    /// </summary>
    [ProxyFor(typeof(FormulaActivity))]
    [SRDisplayName("ArithmeticActivity_Name")]
    [SRDescription("ArithmeticActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("arithmetic")]
    [DefaultProperty("TokenProxies")]
    [HelpTopic("Token Calculator")]
    [CombinedPropertiesSummary("TokenProxies")]
    public class ArithmeticActivityProxy : ActivityProxyEx, IManageTokens, ITokenRenamedTarget, ITokenRenamedSource
    {
        /// <summary>
        /// Key shared by GetProperty, SetProperty, GetPropertyNames, the rename lookup and every
        /// validation refresh in this class. It must equal the property's real name, which the
        /// DefaultProperty and CombinedPropertiesSummary attributes also use.
        /// </summary>
        protected const string TokenProxiesPropertyName = "TokenProxies";

        /// <summary>
        /// The proxy owns this one options instance for its whole lifetime. The setter and
        /// OnTokenRenamed swap its list but never the instance, so Publish always hands over this
        /// same object.
        /// </summary>
        private readonly FormulaActivityOptions options = new FormulaActivityOptions();

        #region Properties
        /// <summary>
        /// Gets or sets the TokenProxies.
        /// </summary>
        [Sortable(4)]
        [SRDisplayName("ArithmeticActivity_Options_Name")]
        [EditControl(typeof(FormulaTokensEditControl), false)]
        [ListSummary]
        public List<FormulaTokenProxy> TokenProxies
        {
            get
            {
                return this.options.FormulaTokenProxies;
            }
            set
            {
                // The comparison is by reference. Assigning the same list instance after editing
                // it in place raises no change notification; only a different list does.
                if (this.options.FormulaTokenProxies != value)
                {     
                    // Store old value then change value
                    List<FormulaTokenProxy> oldValue = this.options.FormulaTokenProxies;
                    // The previous list is kept so that both the old and the new list reach
                    // OnPropertyChanged. GetRenamedTokens below works from exactly such an old/new
                    // pair for this property.
                    this.options.FormulaTokenProxies = value;

                    // Notify value changed
                    OnPropertyChanged(TokenProxiesPropertyName, oldValue, value);
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Propert values</returns>
        public override object GetProperty(string propertyName)
        {
            // Any other name falls through to the base proxy, so this override adds only the one
            // property.
            if (propertyName == TokenProxiesPropertyName)
            {
                return TokenProxies;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The assignment value.</param>
        /// <returns>Whether the assignment was successful or not.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TokenProxiesPropertyName)
            {
                // The cast throws InvalidCastException for any other type. Null passes the cast
                // and becomes the list if it differs from the current one; GetManagedTokens,
                // OnTokenRenamed and ValidateProperty each check for a null list.
                TokenProxies = (List<FormulaTokenProxy>)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the property names.
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // This property's name is appended after all of the base proxy's names.
            var propertyNames = new List<string>(base.GetPropertyNames()) { TokenProxiesPropertyName};
            return propertyNames.AsReadOnly(); ;
        }

        /// <summary>
        /// Creates activity instance from its proxy.
        /// </summary>
        /// <param name="publisher">The workflow publisher.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Base publishing runs first. Then token types are generated from every proxy's
            // expression (each FormulaTokenProxy passed as IHasExpression), and those types are
            // stored in the options before the options object is assigned to the activity.
            base.Publish(publisher);

            // Generate token types
            this.options.FormulaTokenTypes = FormulaActivityProxy.GenerateTokenTypeList(this.options.FormulaTokenProxies.ConvertAll<IHasExpression>(delegate (FormulaTokenProxy it) { return it; }), this);

            // Assign options object
            publisher.AssignToProperty(this, ArithmeticActivity.OptionsPropertyName, this.options);
        }

        /// <summary>
        /// Hooks TokenServiceTokensChanged onto the root activity's token service so that
        /// validation of this list is recomputed whenever tokens change elsewhere in the workflow.
        /// Nothing is attached when there is no root activity or no token service.
        /// </summary>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);

            // Subscribe to token service's tokens changed event so we can refresh validation errors
            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    tokenService.TokensChanged += TokenServiceTokensChanged;
                }
            }
        }

        /// <summary>
        /// Detaches the handler added in Initialize. This works only if the root activity still
        /// returns the same token service it returned then.
        /// </summary>
        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);

            // Unsubscribe to token service's tokens changed event
            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    tokenService.TokensChanged -= TokenServiceTokensChanged;
                }
            }
        }

        /// <summary>
        /// Returns one token per token proxy, each generated with this activity's SafeName. The
        /// result is an empty list when the options or the list are null.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<Token> managedParameters = new List<Token>();

            if (this.options != null && this.options.FormulaTokenProxies != null)
            {
                managedParameters.AddRange(this.options.FormulaTokenProxies.Select(tokenProxy => tokenProxy.GenerateToken(this.SafeName)));
            }

            return managedParameters;
        }

        /// <summary>
        /// Reports renames only for the TokenProxies property, leaving the comparison of the old
        /// and new lists to ActivityTokenUtil. For any other property it returns null rather than
        /// an empty sequence.
        /// </summary>
        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == TokenProxiesPropertyName)
            {
                return ActivityTokenUtil.GetRenamedTokens(
                    this, 
                    (List<FormulaTokenProxy>)oldValue,
                    (List<FormulaTokenProxy>)newValue);
            }

            return null;
        }

        /// <summary>
        /// Runs when a token is renamed anywhere in the workflow. Each expression is passed through
        /// ActivityTokenUtil.UpdateNameOfTokens. Proxies whose expression changed are replaced in a
        /// new list; the others are reused as they are. The list is swapped and the UI refreshed
        /// only if at least one expression changed.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changedParameter = false;
            List<FormulaTokenProxy> updatedTokenProxies = new List<FormulaTokenProxy>();

            if (this.options.FormulaTokenProxies == null)
            {
                return;
            }

            foreach (FormulaTokenProxy tokenProxy in this.options.FormulaTokenProxies)
            {
                string updatedExpression;
                bool updated = ActivityTokenUtil.UpdateNameOfTokens(tokenProxy.Expression, oldName, newName, part, data, out updatedExpression);
                if (updated)
                {
                    // A new proxy with the same name, id and meta types is built instead of
                    // editing the expression in place, so the old list keeps its old proxies
                    // untouched.
                    updatedTokenProxies.Add(new FormulaTokenProxy(tokenProxy.TokenName, updatedExpression, tokenProxy.TokenId, tokenProxy.MetaTypes));
                    changedParameter = true;
                }
                else
                {
                    updatedTokenProxies.Add(tokenProxy);
                }
            }

            if (changedParameter)
            {
                // The list is assigned directly to the options, not through the TokenProxies
                // setter, so no OnPropertyChanged is raised. The three calls below refresh the
                // display, the summary and validation instead.
                this.options.FormulaTokenProxies = updatedTokenProxies;
                this.NotifyPropertyRefresh(TokenProxiesPropertyName, true, false, true);
                this.Description.RefreshSummary(); // Force refresh of the ListSummaryAttribute.
                this.RefreshPropertyValidationErrors(TokenProxiesPropertyName); // Refresh validation errors because the fixup of the tokens could have created a token name error.
            }
        }

        #region Workflow Serialization

        /// <summary>
        /// Read properties from activty proxy.
        /// </summary>
        /// <param name="reader">Reader to read properties from.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            // Base properties are read before the options, the same order in which WriteProperties
            // writes them. Null is passed for the version and the provider.
            base.ReadProperties(reader);
            this.options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Write properties to activty proxy.
        /// </summary>
        /// <param name="writer">Writer to write properties to.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.options.WriteXml(writer, null);
        }


        #endregion Workflow Serialization

        #region Validation
        /// <summary>
        /// An empty or missing list yields an error. Otherwise proxies are checked in list order.
        /// Every token referenced in an expression must appear among the existing names (compared
        /// ignoring case); if not, a warning names both the missing token and the proxy. Each
        /// proxy's own name must pass IsTokenUnique. After its checks, each proxy's full name is
        /// added, so later proxies see it. Example: if proxy A is listed before proxy B and B
        /// references A, B resolves A. If B comes first, its reference to A raises the warning.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // Validate tokens
            if (propertyName == TokenProxiesPropertyName)
            {
                if (this.options == null || this.options.FormulaTokenProxies == null || this.options.FormulaTokenProxies.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_DateArithmeticExpressionNotSet);
                }
                else
                {
                    List<string> existingTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);

                    foreach (FormulaTokenProxy tokenProxy in this.options.FormulaTokenProxies)
                    {
                        List<Obnevio.TokenParserMatch> expressionTokens = Obnevio.TokenParser.RetrieveTokens(tokenProxy.Expression);
                        foreach (Obnevio.TokenParserMatch nonExistentToken in expressionTokens.Where(token => !existingTokenNames.Contains(token.TokenName, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            collection.AddWarning(ActivityWarnings.Validation_TokenCantBeResolved, nonExistentToken.TokenName, tokenProxy.TokenName);
                        }

                        string uniqueTokenError;
                        if (!ActivityTokenUtil.IsTokenUnique(this.SafeName, tokenProxy.TokenName, existingTokenNames, out uniqueTokenError))
                        {
                            collection.AddWarning(uniqueTokenError);
                        }

                        // Add this token to existing tokens.
                        existingTokenNames.Add(string.Format(Resources.TokenFullNameFormat, this.SafeName, tokenProxy.TokenName));
                    }
                }
            }
        }
        #endregion Validation

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            if (property == "SafeName")
            {
                // Token full names depend on the activity name.
                this.RefreshPropertyValidationErrors(TokenProxiesPropertyName);
            }
        }
        /// <summary>
        /// Handler attached in Initialize. It recomputes validation only for the token list, not
        /// for other properties.
        /// </summary>
        private void TokenServiceTokensChanged(object sender, EventArgs e)
        {
            this.RefreshPropertyValidationErrors(TokenProxiesPropertyName);
        }
    }
}
