/*
 * Design-time validator that checks the tokens declared on a scripting activity against the tokens
 * found in its script code. It scans each document in the activity's current script folder and
 * collects the detected tokens by name, ignoring case. It warns when a declared token and its
 * detected use disagree on being global. Detected tokens that were never declared are reported at
 * Minor level. Base validation runs last.
 */
using System;
using System.Collections.Generic;

using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.Runtime.Scripting;
using Obnevio.Project.Script;

namespace Obnevio.Workflow.Activities.Scripting
{
    /// <summary>
    /// Validator for designer-time warnings & errors on the scripting activity
    /// </summary>
    class ScriptActivityValidator : LFValidatorBase
    {
        public override void ValidateDesign(ValidationContext context)
        {
            ScriptingActivityProxy proxy = (ScriptingActivityProxy)context.Proxy;

            Dictionary<string, ScriptToken> detectedTokenMap
                = new Dictionary<string, ScriptToken>(StringComparer.OrdinalIgnoreCase);
            if (proxy != null)
            {
                IScriptFolder scriptRootFolder = proxy.CurrentScriptFolder;
                foreach (IScriptDocument document in scriptRootFolder.Documents)
                {
                    // A new detector is created for each document's code.
                    TokenDetector tokenDetector = new TokenDetector();
                    ScriptToken[] detectedTokens = tokenDetector.GetAllScriptTokens(document.Code);

                    foreach (ScriptToken token in detectedTokens)
                    {
                        detectedTokenMap[token.Name] = token;
                    }
                }
            }

            foreach (ScriptToken token in proxy.ScriptTokens)
            {
                ScriptToken detectedToken;

                if (detectedTokenMap.TryGetValue(token.Name, out detectedToken))
                {
                    // The XOR is true only when exactly one side is global. For example, a token
                    // declared global but used through the activity-level method in code gives
                    // ScriptTokenShouldNotBeGlobal.
                    if (token.GlobalToken ^ detectedToken.GlobalToken)
                    {
                        string warning;
                        // globalMethod is the setter that matches the declared scope and
                        // otherMethod is the other one; both are passed to the message format.
                        string globalMethod = token.GlobalToken ? "SetTokenValue" : "SetActivityTokenValue";
                        string otherMethod = token.GlobalToken ? "SetActivityTokenValue" : "SetTokenValue";

                        if (token.GlobalToken)
                            warning = string.Format(ActivityWarnings.ScriptTokenShouldNotBeGlobal, token.Name, globalMethod, otherMethod);
                        else
                            warning = string.Format(ActivityWarnings.ScriptTokenShouldBeGlobal, token.Name, globalMethod, otherMethod);

                        AddError(new MetadataValidationError(warning, context.Proxy, ErrorLevel.Warning), context);
                    }

                    // Every matched name is removed, whether or not its scope agreed, so the map
                    // ends up holding only tokens that were detected but not declared.
                    detectedTokenMap.Remove(token.Name);
                }
            }


            foreach (ScriptToken token in detectedTokenMap.Values)
            {
                string warning = string.Format(ActivityWarnings.ScriptTokenUndeclared, token.Name);
                // Undeclared tokens are reported as Minor, which is a different level from the
                // Warning used for scope mismatches.
                AddError(new MetadataValidationError(warning, context.Proxy, ErrorLevel.Minor), context);
            }

            base.ValidateDesign(context);
        }

        private void AutoDetectTokens(string documentCode, Dictionary<string, bool> tokenMap)
        {
        }
    }
}
