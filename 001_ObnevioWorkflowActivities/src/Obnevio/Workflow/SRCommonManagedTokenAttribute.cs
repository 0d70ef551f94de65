/*
 * Declares a managed-token attribute that looks up its token strings in the common workflow token
 * resources for the requested culture.
 */
using System;
using System.Globalization;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow
{
    /// <summary>A managed token whose name is a key of the common workflow token strings.</summary>
    internal sealed class SRCommonManagedTokenAttribute : ManagedTokenAttribute
    {
        public SRCommonManagedTokenAttribute(string tokenName, Type type, bool appendActivityName)
            : base(tokenName, type.FullName, appendActivityName)
        {
        }

        public SRCommonManagedTokenAttribute(string tokenName, string typeName, bool appendActivityName)
            : base(tokenName, typeName, appendActivityName)
        {
        }

        protected override string LocalizeString(string value, CultureInfo cultureInfo)
        {
            // A non-empty value is used as a resource key, and when the key has no entry the value
            // itself is returned, so an unlocalised name still shows. A null or empty value goes
            // to the base behaviour.
            if (!string.IsNullOrEmpty(value))
                return CommonWorkflowTokens.ResourceManager.GetString(value, cultureInfo) ?? value;
            return base.LocalizeString(value, cultureInfo);
        }
    }
}
