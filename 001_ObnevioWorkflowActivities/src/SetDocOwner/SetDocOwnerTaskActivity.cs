/*
 * Runtime side of the set-owner action. GetTaskOptions packs the entry, the profile and a clone of
 * the published options into SetDocOwnerTaskOptions. It fills in the trustee according to the
 * selected mode: the Owner dependency property's Id when bound to another activity, the
 * token-resolved name when set by name, or the root activity's initiator name. After the task
 * runs, ProcessResults stores the old and new user names in the OldUserName and NewUserName
 * tokens, or empty strings when there are no successful results.
 */
using System;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Xml.Serialization;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.UI;
using Obnevio.Serialization;
using System.Diagnostics;
using Obnevio.Workflow.Activities.SetDocOwner.UI;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
    #region SetDocOwnerTaskActivity

    public sealed class SetDocOwnerTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        #region Properties
        ///<summary>
        ///The constant that names the Owner dependency property.
        ///</summary>
        internal const string OwnerPropertyName = "Owner";
        /// <summary>
        /// Identifies the <see cref="Owner"/> dependency property.
        /// </summary>
        public static DependencyProperty OwnerProperty;
        public LookupTrustee Owner
        {
            get
            {
                return ((LookupTrustee)(base.GetValue(SetDocOwnerTaskActivity.OwnerProperty)));
            }
            set
            {
                base.SetValue(SetDocOwnerTaskActivity.OwnerProperty, value);
            }
        }

        public SetDocOwnerOptions Options
        {
            get { return (SetDocOwnerOptions)this.OptionsBase; }
            set { this.OptionsBase = value; }
        }

        static SetDocOwnerTaskActivity()
        {
            // Registers Owner as a LookupTrustee dependency property with ValidationOption.None.
            // The proxy publishes the bound user result onto this property.
            OwnerProperty = System.Workflow.ComponentModel.DependencyProperty.Register(OwnerPropertyName, typeof(LookupTrustee), typeof(SetDocOwnerTaskActivity), new System.Workflow.ComponentModel.PropertyMetadata(new Attribute[] { new System.Workflow.ComponentModel.Compiler.ValidationOptionAttribute(System.Workflow.ComponentModel.Compiler.ValidationOption.None) }));
        }
        #endregion // Properties

        #region Protected Methods
        /// <summary>
        /// The entry is read and converted before the options check. Returning null after the
        /// warning means no task options are produced for this run.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            SetDocOwnerTaskOptions options = new SetDocOwnerTaskOptions();

            // Initialize entry information, from which to obtain a repository
            EntryInformation82 eInfo = this.GetEntryInformation(context);
            options.Entry = ConvertEntryInformationToTaskEntry(eInfo);

            // Initialize options
            if (this.Options == null)
            {
                this.TrackWarning("Please republish your workflow for this action to run.");
                return null;
            }
            // The trustee fields below are set on the returned clone, not on this.Options. Each
            // branch reads its mode from this.Options.
            options.Options = this.Options.Clone();

            // Initialize profile
            options.Profile = this.GetProfile(context);
            // Set the trustee name
            if (!this.Options.ByName && !this.Options.ToInitiator)
            {
                // If provided a trustee name, set the trustee name
                if (Owner != null && !String.IsNullOrEmpty(Owner.Id))
                {
                    options.Options.TrusteeId = Owner.Id;
                }
                else
                {
                    options.Options.TrusteeId = null;
                }
            }
            else if (!this.Options.ToInitiator)
            {
                ITokenService tokenService = ActivityUtils.GetTokenService(context);
                // The published TrusteeName text is expanded against the executing activity, or
                // against this activity when there is no context.
                Activity act = context != null ? context.Activity : this;
                options.Options.TrusteeName = tokenService.ResolveTokens(act, this.Options.TrusteeName);
            }
            else
            {
                // Initiator mode reads the Initiator stored on the root activity. If none is
                // found, TrusteeName becomes null.
                Initiator initiator = ActivityUtils.GetRootActivity(context.Activity).GetValue(Initiator.InitiatorProperty) as Initiator;
                options.Options.TrusteeName = initiator == null ? null : initiator.Name;
            }

            // The entry is checked against the repository of the profile resolved above, once the
            // options are fully built.
            ActivityUtils.VerifyEntry(eInfo, options.Profile.Profile.Repository, context);

            return options;
        }

        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            if (results.SuccessWithResults)
            {
                // Only the first SetDocOwnerTaskResult is used for the tokens.
                SetDocOwnerTaskResult result = results.GetFirstResult<SetDocOwnerTaskResult>();

                ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);

                if (tokenService != null)
                {
                    tokenService.SetTokenValue(Resources.ResourceManager,
                     executionContext.Activity,
                     "OldUserName",
                     result.OldUserName);
                    tokenService.SetTokenValue(Resources.ResourceManager,
                     executionContext.Activity,
                     "NewUserName",
                     result.NewUserName);
                }
            }
            else
            {
                // When there are no successful results, both tokens are still set, to empty
                // strings, so they exist either way. If there is no token service, neither branch
                // sets anything.
                ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
                if (tokenService != null)
                {
                    tokenService.SetTokenValue(Resources.ResourceManager,
                        executionContext.Activity,
                        "OldUserName",
                        String.Empty);
                    tokenService.SetTokenValue(Resources.ResourceManager,
                        executionContext.Activity,
                        "NewUserName",
                        String.Empty);
                }
            }
        }
        #endregion
    }

    #endregion
}
