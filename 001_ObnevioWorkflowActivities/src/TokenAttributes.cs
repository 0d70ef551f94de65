using System;
using System.Globalization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Declares on an activity's design-time class a token that the activity offers. The name is a
    /// resource key when a derived attribute localizes it (LocalizeString).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public abstract class TokenAttributeBase : Attribute
    {
        protected TokenAttributeBase(string tokenName)
        {
            this.TokenName = tokenName;
            this.VisibleToSelf = true;
            this.VisibleToOthers = true;
            this.VisibleToChildren = true;
            this.UseParentTokenName = true;
        }

        public string TokenName { get; private set; }

        public TokenMetaTypes MetaTypes { get; set; }

        public bool MultiValued { get; set; }

        public bool VisibleToSelf { get; set; }

        public bool VisibleToOthers { get; set; }

        public bool VisibleToChildren { get; set; }

        /// <summary>The tokens under this parent token are named after it ("Parent_Child"); the attributes that turn it off say so.</summary>
        public bool UseParentTokenName { get; set; }

        public override object TypeId
        {
            get { return this; }
        }

        /// <summary>The localized name of the token.</summary>
        public string GetTokenName(CultureInfo cultureInfo)
        {
            return this.LocalizeString(this.TokenName, cultureInfo) ?? this.TokenName;
        }

        protected virtual string LocalizeString(string value, CultureInfo cultureInfo)
        {
            return value;
        }

        /// <summary>The token that the attribute declares for the activity.</summary>
        public abstract Token CreateToken(IActivityProxyEx activity, CultureInfo cultureInfo);

        protected TokenMetaFlags Flags
        {
            get { return this.MultiValued ? TokenMetaFlags.IsMultivalued : TokenMetaFlags.None; }
        }
    }

    /// <summary>A token whose value the activity sets while it runs.</summary>
    public class ManagedTokenAttribute : TokenAttributeBase
    {
        public ManagedTokenAttribute(string tokenName, string typeName, bool appendActivityName)
            : base(tokenName)
        {
            this.TypeName = typeName;
            this.AppendActivityName = appendActivityName;
        }

        public string TypeName { get; private set; }

        /// <summary>Whether the token is named after the activity (Activity_Name) rather than on its own.</summary>
        public bool AppendActivityName { get; private set; }

        public override Token CreateToken(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            Type type = Type.GetType(this.TypeName, false) ?? typeof(object);
            return new Token(this.AppendActivityName ? activity.SafeName : null, this.GetTokenName(cultureInfo), type, null, this.MultiValued, this.MetaTypes, this.Flags);
        }
    }

    /// <summary>A token that reads a property of the activity (BindingPath) while it runs.</summary>
    public class PropertyTokenAttribute : TokenAttributeBase
    {
        public PropertyTokenAttribute(string tokenName)
            : base(tokenName)
        {
        }

        public Type Type { get; set; }

        public string BindingPath { get; set; }

        /// <summary>The token describes the entry the activity works on, and the tokens of that entry hang under it.</summary>
        public bool IsParentToken { get; set; }

        /// <summary>The design-time property that the token stands for, when it differs from BindingPath.</summary>
        public string ProxyPropertyName { get; set; }

        /// <summary>The token reads "Activity.BindingPath", as the publisher binds it.</summary>
        public override Token CreateToken(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            return new Token(activity.SafeName, this.GetTokenName(cultureInfo), this.Type ?? typeof(object), string.IsNullOrEmpty(this.BindingPath) ? null : activity.SafeName + "." + this.BindingPath, this.MultiValued, this.MetaTypes, this.Flags);
        }
    }
}
