using System;
using System.Collections.Generic;
using System.Globalization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// Provides tokens for the additional properties of a trustee directory.
    /// </summary>
    public class DynamicTrusteeTokenProvider : IDynamicTokenProvider
    {
        /// <summary>
        /// Returns the tokens that match the information found for the supporting trustee activity proxy.
        /// </summary>
        /// <param name="activity">The trustee activity proxy.</param>
        /// <param name="cultureInfo">the culture information (not used in this sample).</param>
        public List<Token> GetTokens(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            // Always returns a list, empty when the activity is not a trustee lookup or no
            // directory matches.
            List<Token> tokens = new List<Token>();

            LookupTrusteeActivityProxyBase foundTrusteeActivity = activity as LookupTrusteeActivityProxyBase;
            if (foundTrusteeActivity != null)
            {
                LookupTrusteeProxyOptions options = foundTrusteeActivity.ProxyOptions;

                // catch any errors and report them silently.
                try
                {
                    // get the trustee directory attached properties.
                    IAttachedPropertyContainer container = (IAttachedPropertyContainer)(foundTrusteeActivity.RootActivity);
                    // The cast throws when the root cannot hold attached properties. The catch
                    // below reports the error silently and returns whatever tokens were gathered
                    // so far.
                    WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container);

                    if (directories != null && options != null && !String.IsNullOrEmpty(options.ProviderInternalId))
                    {
                        // only add tokens for the specified trustee directory.
                        WorkflowTrusteeDirectory directory = directories.GetProperty(options.ProviderInternalId);
                        if (directory != null)
                        {
                            foreach (WorkflowTrusteePropertyReference property in directory.Properties)
                            {
                                // Standard properties are declared through attributes, so only
                                // additional directory properties become dynamic tokens here.
                                if (property.IsAdditionalProperty)
                                {
                                    // For example, an activity named FindGroup1 with property dept
                                    // gives "FindGroup1.FoundTrustee.GetProperty(dept)".
                                    String tokenPath = String.Format("{0}.FoundTrustee.GetProperty({1})", foundTrusteeActivity.SafeName, property.PropertyName);
                                    Token token = new Token(activity.SafeName, property.PropertyDisplayName, typeof(String), tokenPath, false);
                                    token.TypeFlags = TokenMetaTypes.String | TokenMetaTypes.LookupTrustee;
                                    token.AddCustomMetaType(property.PropertyName);
                                    tokens.Add(token);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportSilentUIError(ex);
                }
            }

            return tokens;
        }

    }
}
