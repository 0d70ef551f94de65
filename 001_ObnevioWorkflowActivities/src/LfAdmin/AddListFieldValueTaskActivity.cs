/*
 * At run time, builds the task options for the append-choices task from the activity's stored
 * options and the workflow's connection profile. Each configured value is passed through token
 * resolution before the task runs. Values with no tokens, and every value when no token service is
 * available, are kept unchanged, and all results are stored back as strings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    public class AddListFieldValueTaskActivity : ProfileTaskObnevioActivityBase
    {
        public AddListFieldValueTaskActivity()
        {
        }

        /// <summary>
        /// Gets the append list field choices options.
        /// </summary>
        public AddListFieldValueOptions Options
        {
            get { return (AddListFieldValueOptions)this.GetValue(ProfileTaskObnevioActivityBase.OptionsProperty); }
            set { this.SetValue(ProfileTaskObnevioActivityBase.OptionsProperty, value); }
        }

        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            AddListFieldValueTaskOptions taskOptions = new AddListFieldValueTaskOptions();

            // The clone gets its own list, so replacing NewValues below changes only the task's
            // copy and not the options kept on the activity.
            AddListFieldValueOptions options = this.Options.Clone();
            taskOptions.Profile = GetProfile(context);
            taskOptions.Options = options;

            List<object> resolvedItems = CreateResolvedItems(taskOptions.Options.NewValues, context);

            // The task options hold only strings, so each resolved object is converted with
            // ToString in the order it was resolved.
            List<string> strings = new List<string>(); 
            foreach (var item in resolvedItems)
            {
                strings.Add(item.ToString());
            }

            taskOptions.Options.NewValues = strings;

            return taskOptions;
        }

        /// <summary>
        /// If the argument is not IEnumerable, an empty list is returned.
        /// </summary>
        private List<object> CreateResolvedItems(object collection, System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            List<object> resolvedItems = new List<object>();

            // May only contain one token item so can't use ResolveTokenList
            if (collection is IEnumerable)
            {
                ITokenService tokenService = ActivityUtils.GetTokenService(context);
                ResolveTokenOptions resolveOptions = new ResolveTokenOptions();
                resolveOptions.ReplaceWithBlanks = false;
                resolveOptions.ContextActivity = context.Activity;
                resolveOptions.CustomTokens = null;
                // One options object is built once and reused for every item; only Text changes
                // from one iteration to the next.
                resolveOptions.ResolveMethod = ResolveTokenMethod.UseType;

                foreach (object collectionItem in (IEnumerable)collection)
                {
                    string strCollectionItem = Convert.ToString(collectionItem);
                    List<Obnevio.TokenParserMatch> tokens = TokenParser.RetrieveTokens(strCollectionItem);
                    // Resolution runs only when a token service exists and the item's text holds
                    // at least one token, so plain text is never sent to the service.
                    if (tokenService != null && tokens.Count > 0)
                    {
                        resolveOptions.Text = strCollectionItem;
                        ResolveTokenResults results = tokenService.ResolveTokens(resolveOptions);
                        // The resolution results are appended to the shared list, so values keep
                        // the order of the configured items.
                        results.AddResultValuesToList(resolvedItems, false);
                    }
                    else
                    {
                        resolvedItems.Add(collectionItem);
                    }
                }
            }
            return resolvedItems;
        }
    }
}
