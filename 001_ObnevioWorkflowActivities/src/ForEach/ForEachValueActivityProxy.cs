using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Collections;
using System.Workflow.ComponentModel;
using System.Globalization;

using Obnevio.Serialization;
using Obnevio.ComponentModel;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.ForEach.UI;
using Obnevio.Workflow.Activities.ForEach.Design;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Controls;

namespace Obnevio.Workflow.Activities.ForEach
{
    using SR = Obnevio.Workflow.Resources;

    /// <summary>
    /// A proxy class to represent a ForEachValueActivity on the client side
    /// </summary>
    [Browsable(true)]
    [SRDisplayName("ForEachValueActivity_Name")]
    [SRDescription("ForEachValueActivity_Desc")]
    [CommonWorkflowCategory("CategoryRepeating")]
    [SRBitmap("ForEachValueIcon")]
    [Obnevio.ComponentModel.HelpTopic("For Each Value")]
    [CombinedPropertiesSummary(new[] { "Collection" })]
    [Designer(typeof(ForEachValueValidator), typeof(LFValidatorBase))]
    public class ForEachValueActivityProxy : ForEachActivityProxyBase, ITokenRenamedTarget, IManageTokens, ITokenRenamedSource
    {
        /// <summary>
        /// The name of the CurrentValue property, as it exists globally.
        /// </summary>
        public const string CurrentValuePropertyName = "CurrentValue";
        /// <summary>
        /// The name of the TokenType property, as it exists globally.
        /// </summary>
        public const string TokenTypePropertyName = "TokenType";
        /// <summary>
        /// The token values element in the XML definition
        /// </summary>
        public const string XmlElementTokens = "Tokens";
        /// <summary>
        /// The token element in the XML definition.
        /// </summary>
        public const string XmlElementToken = "Token";
        /// <summary>
        /// The primary token type element in the XML definition.
        /// </summary>
        public const string XmlElementType = "Type";

        /// <summary>
        /// The current set of tokens that will be iterated over.
        /// </summary>
        List<string> tokens = new List<string>();
        /// <summary>
        /// The type that all tokens will resolve to.
        /// </summary>
        PrimaryTokenTypeOption primaryTokenType = new PrimaryTokenTypeOption();

        /// <summary>
        /// Creates a ForEachValueActivityProxy object.
        /// </summary>
        public ForEachValueActivityProxy()
        { }

        /// <summary>
        /// Gets the type of controller to run this for each value activity.
        /// </summary>
        [Browsable(false)]
        public override Type ControllerType { get { return typeof(Controllers.ForEachValueController); } }

        /// <summary>
        /// Gets or sets the collection of token values that this activity will iterate.
        /// </summary>
        [SRDisplayName("ForEachValueActivity_Tokens_Name")]
        [Sortable(11)]
        [EditControl(typeof(ForEachValueEditControl), false)]
        [SRListSummary("ForEachValueActivity_Summary", UseBullets = true)]
        public override object Collection
        {
            // Hands out the live list, so callers that change it skip the property-changed event.
            get { return tokens; }
            set
            {
                // Compares references: a different list with the same values still raises the
                // event. A value that is not a List<string> throws on the cast.
                if (tokens != value)
                {
                    List<string> oldValue = tokens;
                    tokens = (List<string>)value;
                    OnPropertyChanged(CollectionPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the primary type that all token values will be converted to.
        /// </summary>
        [SRDisplayName("ForEachValueActivity_Tokens_Type")]
        [Sortable(12)]
        [EditControl(typeof(PrimaryTokenTypeEditControl), false)]
        public virtual PrimaryTokenTypeOption TokenType
        {
            get { return primaryTokenType; }
            set
            {
                if (primaryTokenType != value)
                {
                    PrimaryTokenTypeOption oldValue = primaryTokenType;
                    primaryTokenType = value;
                    OnPropertyChanged(TokenTypePropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the name of the current collection property (tokens).
        /// </summary>
        protected override string CollectionDisplayName
        {
            get { return SR.ForEachValueActivity_Tokens_Name; }
        }

        /// <summary>
        /// Gets the name of the global property that represents the current item.
        /// </summary>
        protected override string CurrentItemPropertyName
        {
            get { return CurrentValuePropertyName; }
        }

        /// <summary>
        /// Publishes the token values to the runtime activity.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Only the token strings are published to the runtime as the fixed collection;
            // TokenType is not included here.
            ForEachValueProxyOptions options = new ForEachValueProxyOptions(tokens);
            publisher.SetDependencyProperty(this, ForEachActivityBase.FixedCollectionProperty, options);
        }
        
        #region ITokenRenamedTarget Members
        /// <summary>
        /// respond to a token being renamed. update the tokens in this activity.
        /// </summary>
        /// <param name="oldName">original name of the token</param>
        /// <param name="newName">new name of the token</param>
        /// <param name="source">the activity that raising the rename event</param>
        /// <param name="part">the part of the token that got renamed</param>
        void ITokenRenamedTarget.OnTokenRenamed(
            string oldName,
            string newName,
            IActivityProxyEx source,
            TokenRenamedPart part,
            object data)
        {
            // Builds a new list and swaps it in only when some token changed, so an unchanged list
            // keeps its identity and no refresh fires.
            List<string> tokenCopy = new List<string>();
            bool hasChange = false;
            foreach (string originalToken in tokens)
            {
                string updatedToken;
                if (ActivityTokenUtil.UpdateNameOfTokens(
                    originalToken, oldName, newName, part, data, out updatedToken, null))
                {
                    tokenCopy.Add(updatedToken);
                    hasChange = true;
                }
                else
                {
                    tokenCopy.Add(originalToken);
                }
            }
            if (hasChange)
            {
                tokens = tokenCopy;
                NotifyPropertyRefresh(CollectionPropertyName, false, false, true);
                Description.RefreshSummary();
            }
        }
        #endregion

        #region ITokenRenamedSource Members
        // Only a TokenType change produces a rename: the CurrentValue token keeps its name and
        // only its meta types move from the old type to the new one. Null for every other
        // property.
        public IEnumerable<RenamedToken> GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == TokenTypePropertyName)
            {
                List<RenamedToken> renamedTokens = new List<RenamedToken>();
                // The TokenType was changed, so also rename all the CurrentValue tokens by their new type
                // This is being done because we don't currently have a way to provide an accurate CurrentValue_{TokenName} token
                Token currentValueToken = new Token(
                    SafeName, 
                    SR.ResourceManager.GetString("ForEachValue_CurrentValue", CultureInfo.CurrentUICulture),
                    typeof(string),
                    null, 
                    false, 
                    WorkflowTokenManager.GetMetaTypes(primaryTokenType.TokenType));
                RenamedToken renamedToken = new RenamedToken(currentValueToken.FullName, currentValueToken.FullName,
                    WorkflowTokenManager.GetMetaTypes(((PrimaryTokenTypeOption)oldValue).TokenType),
                    WorkflowTokenManager.GetMetaTypes(((PrimaryTokenTypeOption)newValue).TokenType)
                    );
                renamedTokens.Add(renamedToken);
                return renamedTokens;
            }
            return null;
        }
        #endregion

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
            {
                var standardProperties = base.GetPropertyNames();
                List<string> properties = new List<string>(standardProperties);
                properties.Add(TokenTypePropertyName);
                return properties.AsReadOnly();
            }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == TokenTypePropertyName)
            {
                return primaryTokenType;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TokenTypePropertyName)
            {
                // Sets the field directly, so no property-changed event fires here; a value of
                // another type throws on the cast.
                primaryTokenType = (PrimaryTokenTypeOption)value;
            }
            return base.SetProperty(propertyName, value);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Type is optional and read before Tokens; when it is absent primaryTokenType keeps
            // its current value. An unreadable value falls back to CaselessStringToken.
            if (reader.Name == XmlElementType)
            {
                PrimaryTokenType token = XmlUtility.ReadElementContentAsEnum<PrimaryTokenType>(reader, XmlElementType, PrimaryTokenType.CaselessStringToken);
                this.primaryTokenType = new PrimaryTokenTypeOption(token);
            }
            if (reader.Name == XmlElementTokens)
            {
                // Tokens are cleared only when a Tokens element is present, so with no element the
                // existing list stays.
                tokens.Clear();
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement(XmlElementTokens);
                    // Accepts two layouts: TokenValue elements whose Value is kept, or plain Token
                    // string elements. Both loops read until the reader is back at the Tokens end
                    // element.
                    if (reader.IsStartElement(TokenValueInformation.XmlElementName))
                    {
                        do
                        {
                            TokenValueInformation valueInformation = new TokenValueInformation();
                            valueInformation.ReadXml(reader, null, null);
                            tokens.Add(valueInformation.Value);
                        }
                        while (reader.Name != XmlElementTokens); // Keep reading until the token's end element
                    }
                    else
                    {
                        do // or possibly just have a legacy XmlElementToken
                        {
                            tokens.Add(reader.ReadElementString(XmlElementToken));
                        }
                        while (reader.Name != XmlElementTokens); // Keep reading until the token's end element
                    }
                    reader.ReadEndElement();
                }
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Always writes the plain Token layout, so Key and Description of any TokenValue input
            // are not written back.
            XmlUtility.WriteElementString(writer, XmlElementType, this.primaryTokenType.TokenType);
            writer.WriteStartElement(XmlElementTokens);
            foreach (string token in tokens)
            {
                writer.WriteElementString(XmlElementToken, token);
            }
            writer.WriteEndElement();
        }

        protected override void ValidateCollectionProperty(IValidationErrorCollection collection)
        {
            // A null or empty list gives a single error; the values themselves are not checked.
            var tokens = (List<string>)Collection;
            if (tokens == null || tokens.Count == 0)
            {
                collection.AddError(ActivityWarnings.Validation_ForEachValue_MustBeNonZero);
            }
        }
        
        // Offers one CurrentValue token typed by the chosen TokenType; NoAlias is set on it.
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            List<Token> managedTokens = new List<Token>();
            managedTokens.Add(new Token(
                    SafeName, 
                    SR.ResourceManager.GetString("ForEachValue_CurrentValue", culture),
                    typeof(string),
                    null, 
                    false, 
                    WorkflowTokenManager.GetMetaTypes(primaryTokenType.TokenType), TokenMetaFlags.NoAlias));
            return managedTokens;
        }
    }
}
