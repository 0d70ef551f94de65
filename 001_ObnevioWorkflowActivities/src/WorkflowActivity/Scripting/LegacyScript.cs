using System;
using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// Older-style helpers for message boxes and tokens, kept next to the newer methods on
    /// ScriptBase.
    /// </summary>
    public abstract class LegacyScript : ScriptBase
    {
        /// <summary>
        /// Shows a simple message box through the design tools.
        /// </summary>
        /// <param name="message">The message string.</param>
        /// <example>
        /// MsgBox(“Hello World”)
        /// </example>
        protected void MsgBox(string message)
        {
            Context.DesignTools.MessageBox(message);
        }

        /// <summary>
        /// Resolves tokens within a string passed to the script and 
        /// returns the resutls.
        /// </summary>
        /// <param name="token">The token string.</param>
        /// <example>
        /// s = TokenReplace("%p")
        /// </example>
        /// <returns>A string value, if it can be resolved.</returns>
        protected string TokenReplace(string token)
        {
            // Unresolved tokens become empty strings by default.
            return TokenReplace(token, true);
        }

        /// <summary>
        /// Resolves tokens within a string passed to the script and 
        /// returns the resutls.
        /// </summary>
        /// <param name="token">The token string.</param>
        /// <param name="blank">Returns an empty string if the token can not be resolved.</param>
        /// <example>
        /// s = TokenReplace("%p")
        /// </example>
        /// <returns>A string value, if it can be resolved.</returns>
        protected string TokenReplace(string token, bool blank)
        {
            return OnResolveToken(token, blank);
        }

        /// <summary>
        /// This method creates or updates an activity token.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="value">The token value.</param>
        /// <example>
        /// SetToken(“foo”, 1)
        /// </example>
        protected void SetToken(string tokenName, object value)
        {
            // Values whose type comes from the script's own assembly become strings, so the host
            // receives only types it can load.
            if (value != null && this.Context.WorkflowApi.IsScriptAssembly(value.GetType().Assembly.FullName))
            {
                value = Convert.ToString(value);
            }
            // Only activity tokens are written here; ScriptBase.SetTokenValue writes workflow
            // tokens.
            Context.WorkflowApi.SetActivityTokenValue(tokenName, value);
        }

        private string OnResolveToken(string token, bool blank)
        {
            return Context.WorkflowApi.ResolveToken(token, blank);
        }
    }
}
