namespace Obnevio.Workflow
{
    using System;
    #region TokenInfoAttribute

    using System.Diagnostics;
    using System.Globalization;

    using Obnevio.Workflow.Activities;

    /// <summary>
    /// Identifies a verb token using attribute metadata, without requiring any runtime
    /// interaction with the verb. The token name is not localized.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class UnlocalizedTokenInfoAttribute : Attribute
    {
        private string name;
        private TokenMetaTypes metaTypes;

        public UnlocalizedTokenInfoAttribute(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// With the one-argument constructor, MetaTypes keeps the enum's default value.
        /// </summary>
        public UnlocalizedTokenInfoAttribute(string name, TokenMetaTypes metaTypes)
            : this(name)
        {
            this.metaTypes = metaTypes;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public TokenMetaTypes MetaTypes
        {
            get { return this.metaTypes; }
            set { this.metaTypes = value; }
        }
    }

    #endregion


    /// <summary>
    /// This attribute may be applied to both a get property, and the actual token type. It allows a token to be localized.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class TokenDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        private bool replaced;

        public TokenDisplayNameAttribute(string stringId)
            : base(stringId)
        { }

        /// <summary>
        /// The constructor argument is a TokenNames resource ID. On the first read it is replaced
        /// through DisplayNameValue, and the flag stops the localized text from being looked up
        /// again. An ID not in the resources yields null.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Checked only in debug builds and has no effect in release.
                Debug.Assert(TokenNameSR.Resources != null, "Obnevio.Workflow.TokenNames resource type was not identified");
                if (!this.replaced)
                {
                    this.DisplayNameValue = TokenNameSR.GetString(base.DisplayName);
                    this.replaced = true;
                }
                return base.DisplayName;
            }
        }
    }

    /// <summary>
    /// Use this attribute in place of the standard ManagedTokenAttribute to declare a Token_+TokenName string for localization.
    /// </summary>
    internal sealed class TNManagedTokenAttribute : ManagedTokenAttribute
    {
        public TNManagedTokenAttribute(string tokenName, string typeName, bool appendActivityName)
            : base(tokenName, typeName, appendActivityName)
        { }

        /// <summary>
        /// Stores the type's full name, so a null type throws here.
        /// </summary>
        public TNManagedTokenAttribute(string tokenName, Type type, bool appendActivityName)
            : base(tokenName, type.FullName, appendActivityName)
        { }

        /// <summary>
        /// Only non-empty names go to TokenNameSR. Null or empty ones fall back to the base class's
        /// handling.
        /// </summary>
        protected override string LocalizeString(string value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return TokenNameSR.GetString(value, cultureInfo);
            }

            return base.LocalizeString(value, cultureInfo);
        }
    }

    /// <summary>
    /// Use this attribute in place of the standard PropertyTokenAttribute to declare a Token_+TokenName string for localization.
    /// </summary>
    internal sealed class TNPropertyTokenAttribute : PropertyTokenAttribute
    {
        public TNPropertyTokenAttribute(string tokenName)
            : base(tokenName)
        {
        }

        public TNPropertyTokenAttribute(string tokenName, System.Type tokenType, string bindingPath)
            : base(tokenName)
        {
            this.Type = tokenType;
            this.BindingPath = bindingPath;
        }

        /// <summary>
        /// Same rule as TNManagedTokenAttribute: only non-empty names are looked up in TokenNames.
        /// </summary>
        protected override string LocalizeString(string value, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return TokenNameSR.GetString(value, cultureInfo);
            }

            return base.LocalizeString(value, cultureInfo);
        }
    }
}
