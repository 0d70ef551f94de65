/*
 * Validates a RetrieveFormFieldValueProxy. The base checks run first. Then the instance and
 * submission id strings are checked as token strings, but only when they are not taken from the
 * starting values, and the form fields are validated and synchronized. Finally, the tokens of
 * every field are generated, and when two attributes produce token names that differ only by case,
 * the later attribute is listed in a single warning.
 */
using Obnevio.Project;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.Workflow.Activities.Forms
{
    public class RetrieveFormFieldValueValidator : FormsValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);
            RetrieveFormFieldValueProxy proxy = context.Proxy as RetrieveFormFieldValueProxy;
            IContainFieldValidationErrors targetProxy = proxy;

            // Returns when the proxy is of a different type, after the base validation has already
            // run.
            if (proxy == null)
            {
                return;
            }

            if (proxy.Submission != null && !proxy.Submission.UseStartingInstanceId)
            {
                ValidateTokenString(context, proxy.Submission.InstanceId, Resources.RetrieveFormFieldValueProxy_Submission);
            }

            if (proxy.Submission != null && !proxy.Submission.UseStartingSubmissionId)
            {
                ValidateTokenString(context, proxy.Submission.SubmissionId, Resources.RetrieveFormFieldValueProxy_Submission);
            }

            ValidateAndSynchronizeFormFields(context, proxy, targetProxy);

            /* Report tokens that collide with each other. */

            HashSet<string> conflictingAttributes = new HashSet<string>();
            // Case-insensitive, so "Total" and "total" count as the same token name.
            HashSet<string> tokenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Ordinal, so each exact full name can add an attribute at most once.
            HashSet<string> conflictingTokenNames = new HashSet<string>(StringComparer.Ordinal);
            Dictionary<string, string> tokenNameToattributeIdDictionary
                = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (FormAttributeInfo field in proxy.Fields)
            {
                var tokens = new List<Token>();
                field.AddProxyToken(proxy, CultureInfo.CurrentUICulture, tokens);

                foreach (Token token in tokens)
                {
                    // The first occurrence of a name, in any casing, records its field's
                    // AttributeId and is never reported.
                    bool addedNewTokenName = tokenNames.Add(token.FullName);

                    if (addedNewTokenName)
                    {
                        // Store the first attributeId that corresponds with "token.FullName"
                        // We do this because the logic below checks to see if the current token.FullName
                        // corresponds with an attributeId that is different from what the current token.FullName's attributeId is
                        tokenNameToattributeIdDictionary[token.FullName] = field.AttributeId;
                        continue;
                    }

                    string attributeId;
                    // Flags a repeat whose attribute id differs from the recorded one. If field X
                    // yields "Total" and field Y then yields "total", Y's formatted name is added.
                    // A second token with the same name from the same attribute id is not flagged.
                    if (conflictingTokenNames.Add(token.FullName)
                        && (!tokenNameToattributeIdDictionary.TryGetValue(token.FullName, out attributeId) || attributeId != field.AttributeId))
                    {
                        conflictingAttributes.Add(field.FormattedAttributeName);
                    }
                }
            }

            if (conflictingAttributes.Count > 0)
            {
                string message
                    = string.Format(
                        Resources.AttributesWithSimilarTokens,
                        string.Join(", ", conflictingAttributes)
                    );

                // All conflicting attributes are joined into one message and reported once, as a
                // warning.
                AddError(message, proxy, ErrorLevel.Warning, false);
            }

        }
    }
}
