using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow
{
    /// <summary>How grave a message found while validating a workflow against its metadata is.</summary>
    public enum ErrorLevel
    {
        Error,
        Warning,
        Minor,
        Recommendation,
        Required,
        Blocking,
        Design,
    }

    /// <summary>The kind of repository or server object that a validator is checking.</summary>
    public enum MetadataType
    {
        Volume,
        Field,
        Template,
        Tag,
        Link,
        User,
        Group,
        UserOrGroup,
        TrusteeDirectory,
        Attachment,
        Certificate,
        Stamp,
        Workflow,
        WorkflowDataSource,
        ActionFieldName,
        ReadOnlyInput,
    }

    public enum ValidationErrorType
    {
        None,
        METADATA_Changed,
        PdfWriteForbidden,
    }

    /// <summary>A message about one activity, found while validating the workflow.</summary>
    public class MetadataValidationError
    {
        public MetadataValidationError(string message, IActivityProxyEx proxy)
            : this(message, proxy, ErrorLevel.Error)
        {
        }

        public MetadataValidationError(string message, IActivityProxyEx proxy, ErrorLevel level)
            : this(message, proxy, level, null)
        {
        }

        public MetadataValidationError(string message, IActivityProxyEx proxy, ErrorLevel level, string helpLink)
            : this(new Exception(message) { HelpLink = helpLink }, null, proxy, level, null, ValidationErrorType.None, false)
        {
        }

        public MetadataValidationError(Exception error, string name, IActivityProxyEx proxy, ErrorLevel level, string profileName, ValidationErrorType errorType, bool isFirst)
        {
            this.Error = error;
            this.Name = name;
            this.Proxy = proxy;
            this.Level = level;
            this.ProfileName = profileName;
            this.ErrorType = errorType;
            this.IsFirst = isFirst;
        }

        public Exception Error { get; private set; }

        public string Message
        {
            get { return this.Error.Message; }
        }

        public string HelpLink
        {
            get { return this.Error.HelpLink; }
        }

        /// <summary>The name of the object checked, if any.</summary>
        public string Name { get; private set; }

        public IActivityProxyEx Proxy { get; private set; }

        public ErrorLevel Level { get; private set; }

        public string ProfileName { get; private set; }

        public ValidationErrorType ErrorType { get; private set; }

        /// <summary>Whether the message is listed before the others.</summary>
        public bool IsFirst { get; set; }

        public override string ToString()
        {
            return this.Message;
        }
    }

    /// <summary>What one validator is given: the activity, the form that shows the results and the lookups made so far.</summary>
    public class ValidationContext
    {
        public ValidationContext(IActivityProxyEx proxy, ValidationForm form, Dictionary<string, object> cache)
        {
            this.Proxy = proxy;
            this.Form = form;
            this.Cache = cache;
        }

        public IActivityProxyEx Proxy { get; private set; }

        public ValidationForm Form { get; private set; }

        /// <summary>The connection profile the activity works through, when it has one.</summary>
        public IConnectionProfile ConnectionProfile
        {
            get { return this.Proxy as IConnectionProfile; }
        }

        /// <summary>Results of lookups, shared by all activities of one validation run.</summary>
        public Dictionary<string, object> Cache { get; private set; }
    }

    /// <summary>
    /// Checks an activity against the repository and the server. An activity names its validator with
    /// <c>[Designer(typeof(X), typeof(LFValidatorBase))]</c>.
    /// </summary>
    public class LFValidatorBase
    {
        /// <summary>Checks the activity's settings against the metadata.</summary>
        public virtual void Validate(ValidationContext context)
        {
            this.currentContext = context;
        }

        /// <summary>Checks the activity's design (its place and shape in the workflow).</summary>
        public virtual void ValidateDesign(ValidationContext context)
        {
            this.currentContext = context;
        }

        /// <summary>Whether Validate needs a connection profile to look things up.</summary>
        public virtual bool RequiresProfile()
        {
            return true;
        }

        /// <summary>Tells the form what is being checked now.</summary>
        protected void SetAction(ValidationForm form, MetadataType type, string name)
        {
            if (form != null)
                form.SetAction(type, name);
        }

        protected void AddError(MetadataValidationError error, ValidationContext context)
        {
            if (context.Form != null)
                context.Form.AddError(error);
        }

        protected void AddError(string message, IActivityProxyEx proxy, ErrorLevel level, bool isFirst)
        {
            MetadataValidationError error = new MetadataValidationError(message, proxy, level);
            error.IsFirst = isFirst;
            if (this.currentContext != null)
                this.AddError(error, this.currentContext);
        }

        /// <summary>The context of the activity being checked, for the messages added without one.</summary>
        private ValidationContext currentContext;

        /// <summary>The validator of the activity, or null when it names none.</summary>
        public static LFValidatorBase Create(IActivityProxyEx proxy)
        {
            LFActivityValidatorAttribute named = TypeDescriptor.GetAttributes(proxy).OfType<LFActivityValidatorAttribute>().FirstOrDefault();
            if (named != null)
                return (LFValidatorBase)Activator.CreateInstance(named.ValidatorType);
            foreach (DesignerAttribute attribute in TypeDescriptor.GetAttributes(proxy).OfType<DesignerAttribute>())
            {
                Type baseType = Type.GetType(attribute.DesignerBaseTypeName);
                if (baseType != typeof(LFValidatorBase))
                    continue;
                Type type = Type.GetType(attribute.DesignerTypeName);
                if (type != null)
                    return (LFValidatorBase)Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>Runs the design and (if asked) the metadata checks of one activity.</summary>
        public void Run(ValidationContext context, bool validateMetadata, bool validateDesign)
        {
            this.currentContext = context;
            if (validateDesign)
                this.ValidateDesign(context);
            if (validateMetadata)
                this.Validate(context);
        }
    }

}

namespace Obnevio.Workflow
{
    /// <summary>Names the validator of an activity proxy, as Designer(validator, typeof(LFValidatorBase)) does.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LFActivityValidatorAttribute : Attribute
    {
        public LFActivityValidatorAttribute(Type validatorType)
        {
            this.ValidatorType = validatorType;
        }

        public Type ValidatorType { get; private set; }
    }
}

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A validator that checks the tokens written into the activity's settings.</summary>
    public class TokenValidatorBase : LFValidatorBase
    {
        /// <summary>Reports each token in the text that the activity cannot use (neither offered before it nor allowed by isTokenValid).</summary>
        public void ValidateTokenString(ValidationContext context, string value, string name = null, Func<string, ValidationContext, bool> isTokenValid = null)
        {
            ValidateTokenString(this, context, value, name, isTokenValid);
        }

        public static void ValidateTokenString(TokenValidatorBase validator, ValidationContext context, string value, string itemName, Func<string, ValidationContext, bool> isTokenValid)
        {
            List<TokenParserMatch> matches = TokenParser.RetrieveTokens(value);
            if (matches.Count == 0)
                return;
            List<Token> available = AvailableTokens(context);
            foreach (TokenParserMatch match in matches)
            {
                if (Find(available, match.TokenName) != null || (isTokenValid != null && isTokenValid(match.TokenName, context)))
                    continue;
                validator.AddError(Message(itemName, string.Format(ActivityWarnings.Validation_TokenDoesntExist, match.TokenName), context), context);
            }
        }

        /// <summary>Reports the token when the activity can use it but it holds a single value.</summary>
        protected void ValidateTokenIsMultiValue(ValidationContext context, TokenParserMatch token, string name)
        {
            Token found = Find(AvailableTokens(context), token.TokenName);
            if (found != null && !found.IsMultiValue)
                this.AddError(Message(name, string.Format(ActivityWarnings.CreateTokenActivity_TokenNotMultivalued, token.TokenName), context), context);
        }

        private static MetadataValidationError Message(string itemName, string text, ValidationContext context)
        {
            if (!string.IsNullOrEmpty(itemName))
                text = itemName + ": " + text;
            return new MetadataValidationError(text, context.Proxy, ErrorLevel.Warning);
        }

        private static List<Token> AvailableTokens(ValidationContext context)
        {
            IProxyTokenService service = context.Proxy.GetTokenService();
            return service == null ? new List<Token>() : service.RetrieveTokenDataFromContextActivity(context.Proxy).GetAllTokens();
        }

        private static Token Find(List<Token> tokens, string name)
        {
            return tokens.Find(t => string.Equals(t.FullName, name, StringComparison.CurrentCultureIgnoreCase));
        }
    }

}

namespace Obnevio.Workflow
{
    /// <summary>Runs the validators of every enabled activity of a workflow, the results going to the form.</summary>
    public static class WorkflowValidator
    {
        public static void Validate(ICompositeActivityProxyEx root, ValidationForm form, bool validateMetadata, bool validateDesign)
        {
            Dictionary<string, object> cache = new Dictionary<string, object>();
            foreach (IActivityProxyEx proxy in ActivityProxyEx.GetDescendants(root, true))
            {
                if (!proxy.Enabled || proxy.IsAncestorDisabled)
                    continue;
                LFValidatorBase validator = LFValidatorBase.Create(proxy);
                if (validator != null)
                    validator.Run(new ValidationContext(proxy, form, cache), validateMetadata, validateDesign);
            }
        }
    }
}
