/*
 * Provides the design-time proxy for an HTTP web request activity and the options object that
 * stores all of its settings. The proxy keeps every setting in one HttpWebRequestProxyOptions
 * instance: its property setters write into it, WriteProperties and ReadProperties serialize it
 * after the base data, and Publish hands it to the publisher under a single property name. Tokens
 * embedded in the request strings are gathered by FindAllTokens and rewritten by OnTokenRenamed,
 * while GetManagedTokens lists the tokens the activity produces. A newlyCreated flag makes
 * Initialize bind the input cookies to the root's WorkflowCookies only for fresh instances, not
 * for cloned or deserialized ones.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Web.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.Activities.Web
{
    [HttpWebRequestSummary]
    [DefaultProperty("WebServiceId")]
    [SRDisplayName("HttpWebRequestActivityProxy_Name")]
    [SRDescription("HttpWebRequestActivityProxy_Desc")]
    [HelpTopic("HTTP Web Request")]
    [CommonWorkflowCategory("CategoryDatabase")]
    [SRBitmap("HttpWebRequestActivity")]
    [ProxyFor(typeof(HttpWebRequestTaskActivity))]
    [Designer(typeof(HttpWebRequestValidator), typeof(LFValidatorBase))]
    [DesignerVisible(true)]
    public class HttpWebRequestActivityProxy : ActivityProxyEx, ITokenRenamedTarget, IManageTokens, ISupportBindingValidation, IAttachedPropertyActivity<WorkflowWebService>
    {
        /// <summary>
        /// These names are the keys that GetProperty, SetProperty, GetPropertyNames,
        /// OnPropertyChanged and the binding calls use, so each must stay equal to the text of its
        /// property's name.
        /// </summary>
        public const string InputCookiesPropertyName = "InputCookies";
        public const string OutputCookiesPropertyName = "OutputCookies";
        public const string InputCookiesTargetPropertyName = "InputCookiesTarget";
        public const string AdvancedOptionsPropertyName = "AdvancedOptions";
        public const string ResultOptionsPropertyName = "ResultOptions";
        public const string WebRequestHeadersPropertyName = "WebRequestHeaders";
        public const string WebRequestOptionsPropertyName = "WebRequestOptions";
        public const string WebResponseHeadersPropertyName = "WebResponseHeaders";
        public const string WebServiceIdPropertyName = "WebServiceId";
        /// <summary>
        /// Used only in Publish, as the name under which the whole options object is assigned.
        /// </summary>
        private const string OptionsPropertyName = "Options";

        /// <summary>
        /// Single store for every user setting. It is written and read as one XML element and
        /// published whole, so a new setting must be added here and in its XML methods to persist.
        /// </summary>
        private HttpWebRequestProxyOptions options = new HttpWebRequestProxyOptions();
        /// <summary>
        /// Stays true only for a proxy built by the constructor. ReadProperties and Clone set it to
        /// false, so Initialize adds the default cookie binding just once, when the activity is
        /// first created.
        /// </summary>
        private bool newlyCreated = true;

        /// <summary>
        /// Instantiates a new instance of the <c>HttpWebRequestActivityProxy</c> class.
        /// </summary>
        public HttpWebRequestActivityProxy()
        {
            // Turns on OnAnyActivityDisplayNameChanged, which keeps the cookie source's displayed
            // name current.
            SubscribeToAnyActivityDisplayNameChanged = true;
        }

        [SRDisplayName("HttpWebRequestActivityProxy_Cookies")]
        [BindingTarget(true)]
        [EditControl(typeof(BindingEditControl), new Object[] { typeof(CookieJar) }, true)]
        [SortableAttribute(25)]
        [SRCategory("Advanced")]
        [SRBindingProperties("HttpWebRequestActivityProxy_Cookies", "HttpWebRequest_CookiesNotSelected", "HttpWebRequest_CookiesDialogTitle", "HttpWebRequest_CookiesNoBindings", HelpTopic = "Resources/Activities/Cookies", Clearable = true, TextFormat = "({0})")]
        public CookieJar InputCookies
        {
            // Always returns null: the cookie jar arrives through the binding stored under this
            // name via SetBinding and GetBinding, and the property mainly carries the binding and
            // editor attributes.
            get { return null; }
        }


        [Browsable(false)]
        public string InputCookiesTarget
        {
            // Gives the name to show for the cookie source: the bound proxy's display name when a
            // proxy is bound, otherwise the BoundActivity value, and an empty string when no
            // binding exists.
            get
            {
                ActivityBindingProxy cookieJarBinding = GetBinding(InputCookiesPropertyName);
                if (cookieJarBinding != null)
                {
                    return (cookieJarBinding.BoundActivityProxy == null) ? cookieJarBinding.BoundActivity : cookieJarBinding.BoundActivityProxy.DisplayName;
                }
                return String.Empty;
            }
        }

        [Browsable(false)]
        public HttpWebRequestProxyOptions Options
        {
            get { return options; }
        }

        /// <summary>
        /// Always returns null; it marks the activity as a source of cookies for other activities'
        /// bindings, and OnPublishBinding handles its publication.
        /// </summary>
        [SRDisplayName("HttpWebRequestActivityProxy_Cookies")]
        [BindingSource(true)]
        [Browsable(false)]
        public virtual CookieJar OutputCookies
        {
            get { return null; }
        }

        [SRDisplayName("HttpWebRequestActivityProxy_AdvancedOptions")]
        [SRCategory("Advanced")]
        [EditControl(typeof(AdvancedOptionsEditControl))]
        [SortableAttribute(40)]
        public HttpWebRequestAdvancedOptions AdvancedOptions
        {
            get { return options.AdvancedOptions; }

            // Like the other option setters, it reports a change only when the new value is a
            // different reference, so assigning the same object again raises no OnPropertyChanged.
            set
            {
                if (options.AdvancedOptions != value)
                {
                    HttpWebRequestAdvancedOptions oldValue = options.AdvancedOptions;
                    options.AdvancedOptions = value;
                    OnPropertyChanged(AdvancedOptionsPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("HttpWebRequestActivityProxy_ResultFile")]
        [SRPropertyToken("HttpWebRequestActivityProxy_ResultFile", IsParentToken = false, MetaTypes = TokenMetaTypes.File)]
        [BindingSource(true)]
        [Browsable(false)]
        public virtual FileBookmark ResultFile
        {
            // Always returns null; as a binding source with a file token, it exists to be bound
            // and tokenized, not read here.
            get { return null; }
        }

        [SRDisplayName("HttpWebRequestActivityProxy_ResultOptions")]
        [EditControl(typeof(HttpResultEditControl))]
        [SortableAttribute(20)]
        public HttpResultOptions ResultOptions
        {
            get { return options.ResultOptions; }

            set
            {
                if (options.ResultOptions != value)
                {
                    HttpResultOptions oldValue = options.ResultOptions;
                    options.ResultOptions = value;
                    OnPropertyChanged(ResultOptionsPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("HttpWebRequestActivityProxy_WebRequestHeaders")]
        [SRCategory("Advanced")]
        [EditControl(typeof(HttpRequestHeadersEditControl))]
        [SortableAttribute(30)]
        public HttpWebRequestHeadersOptions WebRequestHeaders
        {
            get { return options.WebRequestHeaders; }

            set
            {
                if (options.WebRequestHeaders != value)
                {
                    HttpWebRequestHeadersOptions oldValue = options.WebRequestHeaders;
                    options.WebRequestHeaders = value;
                    OnPropertyChanged(WebRequestHeadersPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("HttpWebRequestActivityProxy_RequestOptions")]
        [EditControl(typeof(HttpWebRequestEditControl))]
        [SortableAttribute(15)]
        public virtual HttpWebRequestOptions WebRequestOptions
        {
            get { return options.WebRequestOptions; }

            set
            {
                if (options.WebRequestOptions != value)
                {
                    HttpWebRequestOptions oldValue = options.WebRequestOptions;
                    options.WebRequestOptions = value;
                    OnPropertyChanged(WebRequestOptionsPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("HttpWebRequestActivityProxy_WebResponseHeaders")]
        [SRCategory("Advanced")]
        [EditControl(typeof(HttpResponseHeadersEditControl))]
        [SortableAttribute(35)]
        public HttpWebResponseHeadersOptions WebResponseHeaders
        {
            get { return options.WebResponseHeaders; }

            set
            {
                if (options.WebResponseHeaders != value)
                {
                    HttpWebResponseHeadersOptions oldValue = options.WebResponseHeaders;
                    options.WebResponseHeaders = value;
                    OnPropertyChanged(WebResponseHeadersPropertyName, oldValue, value);
                }
            }
        }

        [EditControl(typeof(WebServerEditControl), false)]
        [SortableAttribute(11)]
        [SRDisplayName("Web_WebService_Name")]
        public virtual string WebServiceId
        {
            get { return options.WebServiceId; }
            // Unlike the other setters, it also refreshes the root's summary after a real change,
            // since the chosen web service appears there.
            set
            {
                if (options.WebServiceId != value)
                {
                    String oldValue = options.WebServiceId;
                    options.WebServiceId = value;
                    OnPropertyChanged(WebServiceIdPropertyName, oldValue, value);
                    RefreshRootSummary();
                }
            }
        }

        [Browsable(false)]
        public WorkflowWebService WorkflowWebServiceReference
        {
            // Resolves WebServiceId against the web service collection attached to the root
            // activity. It returns null when the root is not an attached-property container, has
            // no collection, or, depending on the collection's GetProperty, the id is not found.
            get
            {
                IAttachedPropertyContainer rootContainer = RootActivity as IAttachedPropertyContainer;
                if (rootContainer != null)
                {
                    WorkflowWebServiceCollection webServices = AttachedPropertyUtils.GetWebServices(rootContainer, true);
                    if (webServices != null)
                    {
                        return webServices.GetProperty(WebServiceId);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Collects the names of tokens used in the settings that take part in the request. Body
        /// and body type are scanned only when the request has a body, and the custom format only
        /// when Accept is Custom, so tokens in inactive fields are not reported. The HashSet
        /// removes duplicates across fields.
        /// </summary>
        public virtual HashSet<string> FindAllTokens()
        {
            var set = new HashSet<string>();
            set.UnionWith(GetTokens(WebRequestOptions.UrlFragment));
            set.UnionWith(GetTokens(WebRequestOptions.Timeout));

            if (WebRequestOptions.HasRequestBody())
            {
                set.UnionWith(GetTokens(WebRequestOptions.RequestBody));
                set.UnionWith(GetTokens(WebRequestOptions.RequestBodyType));
            }

            if (ResultOptions.Accept == WebRequestAcceptType.Custom)
            {
                set.UnionWith(GetTokens(ResultOptions.CustomFormat));
            }

            foreach (HttpHeader header in WebRequestHeaders.RequestHeaders)
            {
                set.UnionWith(GetTokens(header.Value));
            }

            return set;
        }

        /// <summary>
        /// Answers only for InputCookies, returning one element that is null when no binding is
        /// set. Any other name gives null.
        /// </summary>
        public ActivityBindingProxy[] GetBindings(string property)
        {
            if (property == InputCookiesPropertyName)
            {
                var proxy = GetBinding(property);
                return new ActivityBindingProxy[] { proxy };
            }
            return null;
        }

        /// <summary>
        /// Declares that the only bindable input, InputCookies, must receive a CookieJar; other
        /// names give null.
        /// </summary>
        public Type[] GetBindingTypes(string property)
        {
            if (property == InputCookiesPropertyName)
            {
                return new Type[] { typeof(CookieJar) };
            }
            return null;
        }

        /// <summary>
        /// Lists the tokens this activity outputs, all owned by SafeName: five fixed ones (content,
        /// content length, status, status description, success flag) followed by one string token
        /// per response header the user asked for. For example, two selected headers give seven
        /// tokens.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            var tokens = new List<Token>();
            tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("WebRequestContentToken", culture), typeof(string), null, false, TokenMetaTypes.Web));
            tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("WebRequestContentLengthToken", culture), typeof(long), null, false, TokenMetaTypes.Integer));
            tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("WebRequestResponseStatusToken", culture), typeof(int), null, false, TokenMetaTypes.Number));
            tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("WebRequestResponseDescriptionToken", culture), typeof(string), null, false, TokenMetaTypes.Web));
            tokens.Add(new Token(SafeName, Resources.ResourceManager.GetString("WebRequestSucceededToken", culture), typeof(bool), null, false, TokenMetaTypes.Boolean));

            // Add a token for each header requested from the response.
            if (WebResponseHeaders != null)
            {
                foreach (string tokenName in WebResponseHeaders.ResponseHeaders)
                {
                    // Each header's display name is built from the HttpWebRequest_ResponseToken
                    // resource format, with the header name filled in.
                    string tokenDisplayName = String.Format(Resources.HttpWebRequest_ResponseToken, tokenName);
                    Token token = new Token(SafeName, tokenDisplayName, typeof(string), null, false, TokenMetaTypes.Web);
                    tokens.Add(token);
                }
            }

            return tokens;
        }

        /// <summary>
        /// Only the cookie binding is validated; ValidateProperty checks it when asked about
        /// InputCookies.
        /// </summary>
        public string[] GetPropertiesWithBindingsToValidate()
        {
            return new string[] { InputCookiesPropertyName };
        }

        /// <summary>
        /// Maps property names to their values for name-based access, falling back to the base
        /// class for any name not listed here.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == WebRequestOptionsPropertyName)
            {
                return WebRequestOptions;
            }
            else if (propertyName == ResultOptionsPropertyName)
            {
                return ResultOptions;
            }
            else if (propertyName == AdvancedOptionsPropertyName)
            {
                return AdvancedOptions;
            }
            else if (propertyName == WebRequestHeadersPropertyName)
            {
                return WebRequestHeaders;
            }
            else if (propertyName == WebResponseHeadersPropertyName)
            {
                return WebResponseHeaders;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                return WebServiceId;
            }
            else if (propertyName == InputCookiesTargetPropertyName)
            {
                return InputCookies;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Extends the base list with the option properties and InputCookies so that name-based
        /// tools can enumerate them.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            var propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(WebRequestOptionsPropertyName);
            propertyNames.Add(ResultOptionsPropertyName);
            propertyNames.Add(AdvancedOptionsPropertyName);
            propertyNames.Add(WebServiceIdPropertyName);
            propertyNames.Add(WebRequestHeadersPropertyName);
            propertyNames.Add(WebResponseHeadersPropertyName);
            propertyNames.Add(InputCookiesPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// Rewrites token references in every string setting when a token is renamed, whether or
        /// not the field is active. For example, the body is updated even when there is no request
        /// body. Each updated field refreshes its property display at once, and the summary is
        /// refreshed only once at the end, if anything changed.
        /// </summary>
        public virtual void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool changed = false;
            string newLabel;
            // Edits the existing options objects in place instead of going through the setters, so
            // OnPropertyChanged is not raised and NotifyPropertyRefresh tells the UI what changed.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.WebRequestOptions.UrlFragment, oldName, newName, part, data, out newLabel))
            {
                options.WebRequestOptions.UrlFragment = newLabel;
                NotifyPropertyRefresh(WebRequestOptionsPropertyName, true, true, true);
                changed = true;
            }

            string newBody;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.WebRequestOptions.RequestBody, oldName, newName, part, data, out newBody))
            {
                options.WebRequestOptions.RequestBody = newBody;
                NotifyPropertyRefresh(WebRequestOptionsPropertyName, true, true, true);
                changed = true;
            }

            string newBodyType;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.WebRequestOptions.RequestBodyType, oldName, newName, part, data, out newBodyType))
            {
                options.WebRequestOptions.RequestBodyType = newBodyType;
                NotifyPropertyRefresh(WebRequestOptionsPropertyName, true, true, true);
                changed = true;
            }

            string newTimeout;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.WebRequestOptions.Timeout, oldName, newName, part, data, out newTimeout))
            {
                options.WebRequestOptions.Timeout = newTimeout;
                NotifyPropertyRefresh(WebRequestOptionsPropertyName, true, true, true);
                changed = true;
            }

            string newCustomFormat;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.ResultOptions.CustomFormat, oldName, newName, part, data, out newCustomFormat))
            {
                options.ResultOptions.CustomFormat = newCustomFormat;
                NotifyPropertyRefresh(ResultOptionsPropertyName, true, true, true);
                changed = true;
            }

            // The header values are changed on the existing header objects, so the collection
            // itself is not replaced while it is being iterated.
            foreach (var header in options.WebRequestHeaders.RequestHeaders)
            {
                string newHeader;
                if (ActivityTokenUtil.UpdateNameOfTokens(header.Value, oldName, newName, part, data, out newHeader))
                {
                    header.Value = newHeader;
                    NotifyPropertyRefresh(WebRequestHeadersPropertyName, true, true, true);
                    changed = true;
                }
            }

            if (changed)
            {
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Publishes the whole options object as one value under the Options name after the base
        /// publication.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        /// <summary>
        /// Assigns through the public setters, so change notification and the root summary refresh
        /// still happen. A value of the wrong type throws InvalidCastException from the cast, and
        /// unknown names go to the base class.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == WebRequestOptionsPropertyName)
            {
                WebRequestOptions = (HttpWebRequestOptions)value;
                return true;
            }
            else if (propertyName == ResultOptionsPropertyName)
            {
                ResultOptions = (HttpResultOptions)value;
                return true;
            }
            else if (propertyName == AdvancedOptionsPropertyName)
            {
                AdvancedOptions = (HttpWebRequestAdvancedOptions)value;
                return true;
            }
            else if (propertyName == WebRequestHeadersPropertyName)
            {
                WebRequestHeaders = (HttpWebRequestHeadersOptions)value;
                return true;
            }
            else if (propertyName == WebResponseHeadersPropertyName)
            {
                WebResponseHeaders = (HttpWebResponseHeadersOptions)value;
                return true;
            }
            else if (propertyName == WebServiceIdPropertyName)
            {
                WebServiceId = (string)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Adds the default input cookie binding, to the root activity's WorkflowCookies property,
        /// only for a newly created proxy with a root. A workflow loaded from XML or a cloned proxy
        /// keeps whatever binding it already has.
        /// </summary>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);

            if (RootActivity != null && newlyCreated)
            {
                ActivityBindingProxy cookieJarBinding = new ActivityBindingProxy();
                cookieJarBinding.BoundActivityProxy = RootActivity;
                cookieJarBinding.BoundProperty = "WorkflowCookies";
                SetBinding(InputCookiesPropertyName, cookieJarBinding, true);
            }
        }

        /// <summary>
        /// Clears newlyCreated on the copy so that a later Initialize does not replace the cookie
        /// binding the copy inherited.
        /// </summary>
        public override IActivityProxyEx Clone()
        {
            HttpWebRequestActivityProxy clone = (HttpWebRequestActivityProxy)base.Clone();
            clone.newlyCreated = false;
            return clone;
        }

        #region Protected Methods

        /// <summary>
        /// Returns the distinct token names found in a string, or an empty set when TokenParser
        /// finds none, so callers can pass the result to UnionWith without a null check.
        /// </summary>
        protected IEnumerable<string> GetTokens(string property)
        {
            if (TokenParser.HasTokens(property))
            {
                var tokenMatches = TokenParser.RetrieveTokens(property);
                return tokenMatches.Distinct().Select(x => x.TokenName);
            }

            return new HashSet<string>();
        }

        /// <summary>
        /// When the activity that supplies the input cookies is renamed, refreshes the cookie
        /// property's display and the summary, since InputCookiesTarget shows that activity's
        /// display name.
        /// </summary>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            ActivityBindingProxy binding = GetBinding(InputCookiesPropertyName);
            if (binding != null && binding.BoundActivityProxy == activity)
            {
                NotifyPropertyRefresh(InputCookiesPropertyName, true, false, false);
                Description.RefreshSummary();
            }
            base.OnAnyActivityDisplayNameChanged(activity, e);
        }

        /// <summary>
        /// Clears newlyCreated before loading so that Initialize does not override a stored cookie
        /// binding. The options element must come right after the base properties, in the same
        /// order that WriteProperties uses.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            newlyCreated = false;
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Adds errors for the property being validated after the base checks. The web service id
        /// must parse as a non-empty Guid; the default id, Guid.Empty, fails here, so a new
        /// activity shows an error until a service is chosen.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == WebServiceIdPropertyName)
            {
                System.Guid serverId;
                if (String.IsNullOrEmpty(WebServiceId) || !System.Guid.TryParse(WebServiceId, out serverId) || serverId == System.Guid.Empty)
                {
                    collection.AddError(Resources.Validation_Web_NoServer);
                }
                else if (RootActivity != null)
                {
                    WorkflowWebService webService = WorkflowWebServiceReference;
                    if (webService == null || (webService != null && String.IsNullOrEmpty(webService.Name)))
                    {
                        collection.AddError(Resources.Validation_Web_NoServer);
                    }
                    else if (webService.Id < 0)
                    {
                        collection.AddError(WER.FormatErrorMessage(WFErr.WebServiceNotSynchronized, webService.Name), WFErr.WebServiceNotSynchronized);
                    }
                }
            }

            // A timeout is rejected only when it is non-empty, not an integer and contains no
            // token. For example, "30" and an empty value pass, a value with a token is left for
            // run time, and "abc" fails.
            int result;
            if (propertyName == WebRequestOptionsPropertyName &&
                !Int32.TryParse(WebRequestOptions.Timeout, out result) &&
                !TokenParser.HasTokens(WebRequestOptions.Timeout) &&
                !String.IsNullOrEmpty(WebRequestOptions.Timeout))
            {
                collection.AddError(ActivityWarnings.Validation_HttpWebRequest_InvalidTimeout);
            }
            // Binding validation runs only when a cookie binding exists, so an unbound cookie
            // property produces no error.
            if (propertyName == InputCookiesPropertyName && GetBinding(InputCookiesPropertyName) != null)
            {
                IEnumerable<string> bindingMessages = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.CookieJar);
                collection.AddErrors(bindingMessages);
            }
        }

        /// <summary>
        /// Writes the base properties and then the options element; ReadProperties expects this
        /// order.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Cookie bindings are published by the bound proxy, with CookieJar as the type and this
        /// activity's SafeName as the target. For both cookie properties the method returns without
        /// calling the base class, even when there is no bound proxy.
        /// </summary>
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == InputCookiesPropertyName || property == OutputCookiesPropertyName)
            {
                if (binding != null && binding.BoundActivityProxy != null)
                {
                    binding.BoundActivityProxy.PublishBinding(publisher, binding, typeof(CookieJar), SafeName, property);
                }
                return;
            }

            base.OnPublishBinding(publisher, property, binding);
        }

        #endregion Protected Methods

        #region IAttachedPropertyActivity<WorkflowWebService> Members

        /// <summary>
        /// Routes through WebServiceId, so changes made through the attached-property interface
        /// also raise OnPropertyChanged and refresh the root summary.
        /// </summary>
        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowWebService>.AttachedPropertyId
        {
            get { return WebServiceId; }
            set { WebServiceId = value; }
        }

        #endregion IAttachedPropertyActivity<WorkflowWebService> Members
    }


    /// <summary>
    /// Holds all settings of the web request proxy. It is one value for cloning, equality and XML
    /// persistence, and the constructor gives each part a fresh default object.
    /// </summary>
    [Serializable]
    [PrimitiveSerializableAttribute]
    [MemberwiseSerializableAttribute]
    public class HttpWebRequestProxyOptions : ICloneable, Serialization.ILfSerializable, IEquatable<HttpWebRequestProxyOptions>
    {
        public const string XmlElementName = "HttpWebRequestProxyOptions";
        public const string XmlAttributeWebServiceId = "Id";

        private HttpWebRequestAdvancedOptions advancedOptions;
        private HttpResultOptions resultOptions;
        private HttpWebRequestHeadersOptions webRequestHeaders;
        private HttpWebRequestOptions webRequestOptions;
        private HttpWebResponseHeadersOptions webResponseHeaders;
        private String webServiceId;

        /// <summary>
        /// Instantiates a new instance of the <c>HttpWebRequestProxyOptions</c> class.
        /// </summary>
        public HttpWebRequestProxyOptions()
        {
            advancedOptions = new HttpWebRequestAdvancedOptions();
            resultOptions = new HttpResultOptions();
            webRequestHeaders = new HttpWebRequestHeadersOptions();
            webRequestOptions = new HttpWebRequestOptions();
            webResponseHeaders = new HttpWebResponseHeadersOptions();
            // Starts as the empty Guid text, which ValidateProperty reports as no server selected.
            webServiceId = System.Guid.Empty.ToString();
        }

        public HttpWebRequestAdvancedOptions AdvancedOptions
        {
            get { return advancedOptions; }
            set { advancedOptions = value; }
        }

        public HttpResultOptions ResultOptions
        {
            get { return resultOptions; }
            set { resultOptions = value; }
        }

        public HttpWebRequestHeadersOptions WebRequestHeaders
        {
            get { return webRequestHeaders; }
            set { webRequestHeaders = value; }
        }

        public HttpWebRequestOptions WebRequestOptions
        {
            get { return webRequestOptions; }
            set { webRequestOptions = value; }
        }

        public HttpWebResponseHeadersOptions WebResponseHeaders
        {
            get { return webResponseHeaders; }
            set { webResponseHeaders = value; }
        }

        public String WebServiceId
        {
            get { return webServiceId; }
            set { webServiceId = value; }
        }

        /// <summary>
        /// Makes a deep copy: after the memberwise copy, each of the five option objects is
        /// replaced by its own Clone, so editing the copy does not change the original. The web
        /// service id string is shared, which is harmless because strings are immutable.
        /// </summary>
        public HttpWebRequestProxyOptions Clone()
        {
            HttpWebRequestProxyOptions clone = (HttpWebRequestProxyOptions)MemberwiseClone();
            clone.webRequestOptions = webRequestOptions.Clone();
            clone.resultOptions = resultOptions.Clone();
            clone.webRequestHeaders = webRequestHeaders.Clone();
            clone.webResponseHeaders = webResponseHeaders.Clone();
            clone.advancedOptions = advancedOptions.Clone();
            return clone;
        }

        /// <summary>
        /// Two options objects are equal when the service id matches by ordinal string comparison
        /// and all five option objects report equality.
        /// </summary>
        public bool Equals(HttpWebRequestProxyOptions other)
        {
            return String.Equals(webServiceId, other.webServiceId) &&
                   webRequestOptions.Equals(other.webRequestOptions) &&
                   webRequestHeaders.Equals(other.webRequestHeaders) &&
                   webResponseHeaders.Equals(other.webResponseHeaders) &&
                   advancedOptions.Equals(other.advancedOptions) &&
                   resultOptions.Equals(other.resultOptions);
        }

        #region ICloneable Members

        /// <summary>
        /// Explicit ICloneable implementation that returns the same deep copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable Members

        #region ILfSerializable Members

        /// <summary>
        /// Reads the object data from the XML stream.
        /// </summary>
        /// <param name="reader">The reader to read the data from.</param>
        /// <param name="version">The version that the data came from.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be on this element. The Id attribute is read before ReadStartElement
            // moves past the start tag; when the attribute is absent, GetAttribute yields null,
            // which ValidateProperty treats as no server.
            if (reader.Name == XmlElementName)
            {
                this.webServiceId = reader.GetAttribute(XmlAttributeWebServiceId);
                reader.ReadStartElement(XmlElementName);
                // The child parts are read in the same fixed order WriteXml writes them, and each
                // reader consumes its own part. Changing the order in only one of the two methods
                // would break loading of saved workflows.
                this.webRequestOptions.ReadXml(reader, version, provider);
                this.resultOptions.ReadXml(reader, version, provider);
                this.webRequestHeaders.ReadXml(reader, version, provider);
                this.webResponseHeaders.ReadXml(reader, version, provider);
                this.advancedOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                // Any other element is reported as unexpected through XmlUtility, and nothing is
                // read.
                Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the object data to the provided writer.
        /// </summary>
        /// <param name="writer">The writer to write the data to.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes one element with the service id as its Id attribute and the five option parts
            // as children, in the order ReadXml expects.
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeWebServiceId, WebServiceId);
            this.webRequestOptions.WriteXml(writer, provider);
            this.resultOptions.WriteXml(writer, provider);
            this.webRequestHeaders.WriteXml(writer, provider);
            this.webResponseHeaders.WriteXml(writer, provider);
            this.advancedOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
