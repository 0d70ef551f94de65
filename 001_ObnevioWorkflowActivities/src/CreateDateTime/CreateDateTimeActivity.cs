/*
 * Runs when the workflow executes. For each configured entry, it has CreateDateTimeActivityModule
 * build a DateTime from the entry's date and time parts and apply any adjustments. It then formats
 * the result according to which parts were given and publishes it as a token. Each result is also
 * stored in a local dictionary that is passed back into every later token resolution, so entries
 * further down the list can refer to names set by earlier ones. The entries arrive through the
 * Options dependency property, which the design-time proxy assigns in Publish.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    public class CreateDateTimeActivity : ActivityBase
    {
        internal const string OptionsPropertyName = "Options";

        internal const string RuntimeDataPropertyName = "RuntimeData";

        private static DependencyProperty OptionsProperty;

        static CreateDateTimeActivity()
        {
            // Registered once per type in the static constructor, so the Options getter and setter
            // go through the activity's dependency property store and not through a field.
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(CreateDateTimeActivityOptions), typeof(CreateDateTimeActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        public CreateDateTimeActivity()
        {
        }

        public CreateDateTimeActivityOptions Options
        {
            get
            {
                return (CreateDateTimeActivityOptions)this.GetValue(OptionsProperty);
            }
            set
            {
                this.SetValue(OptionsProperty, (object)value);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            CreateDateTimeActivityOptions options = this.Options;
            // With null options or a null list, the activity closes without setting any token.
            if (options != null && options.DateTimes != null)
            {
                // The token service is fetched lazily on the first entry and then reused for all
                // later ones.
                ITokenService tokenService = null;
                Dictionary<string, object> customTokens = Obnevio.Workflow.CommonWorkflowSR.Tokens.CreateCustomTokenDictionary(null);
                foreach (CreateDateTimeToken token in options.DateTimes)
                {
                    try
                    {
                        // A fresh module is created per entry; its Dispose does nothing, so the
                        // using block only scopes its lifetime.
                        using (CreateDateTimeActivityModule module = new CreateDateTimeActivityModule())
                        {
                            if (tokenService == null)
                            {
                                tokenService = ActivityUtils.GetTokenService(executionContext);
                            }


                            DateTime dateTime = module.GetDateTime(token.Date, token.Time, tokenService, executionContext.Activity, customTokens);
                            if (token.Adjustments != null)
                            {
                                dateTime = module.ApplyAdjustments(dateTime, token.Adjustments, tokenService, executionContext.Activity, customTokens);
                            }

                            // Both parts give the full current-culture string, date only gives the
                            // short date, and time only gives the long time. With neither part,
                            // the token is set to an empty string even though a value was
                            // computed.
                            string dateTimeString = string.Empty;
                            if (token.Date != null && token.Time != null)
                            {
                                dateTimeString = dateTime.ToString();
                            }
                            else if (token.Date != null)
                            {
                                dateTimeString = dateTime.ToShortDateString();
                            }
                            else if (token.Time != null)
                            {
                                dateTimeString = dateTime.ToLongTimeString();
                            }

                            string tokenKey = Obnevio.Workflow.CommonWorkflowSR.Tokens.CreateActivityToken(executionContext.Activity.QualifiedName, token.TokenName, false);
                            // This records the value under its qualified activity key in the
                            // dictionary that the next entries pass to ResolveTokens.
                            customTokens[tokenKey] = dateTimeString;

                            tokenService.SetTokenValue(executionContext.Activity, token.TokenName, dateTimeString);
                        }
                    }
                    catch (Exception exc) // don't let error propag up ...
                    {
                        // A failing entry is logged as a warning and its token is set to empty.
                        // The loop then moves to the next entry, so one bad entry does not stop
                        // the others.
                        TrackWarning(exc);
                        tokenService.SetTokenValue(executionContext.Activity, token.TokenName, string.Empty);

                    }
                }
            }

            // The work is synchronous, so the activity closes in a single step.
            return ActivityExecutionStatus.Closed;
        }

        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "DateArithmeticActivity";
        }
    }
}
