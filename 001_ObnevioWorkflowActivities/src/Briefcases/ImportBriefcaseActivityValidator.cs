/*
 * Adds connection-dependent checks for the import-briefcase proxy on top of TokenValidatorBase. It
 * checks the token syntax of the destination path and, when the volume is found by name, the
 * volume itself.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Resources;

namespace Obnevio.Workflow.Activities.Briefcases
{
    public class ImportBriefcaseActivityValidator : TokenValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // A proxy of any other type gets only the base validation.
            ImportBriefcaseActivityProxy proxy = context.Proxy as ImportBriefcaseActivityProxy;
            if (proxy == null)
            {
                return;
            }

            this.Validate(context, proxy.DestinationVolume, proxy.DestinationPath, proxy.ConnectionProfile, proxy.ProfileId);
        }

        protected void Validate(ValidationContext context, VolumeLookup destinationVolume, EntryPath destinationPath, ConnectionProfile connectionProfile, Guid profileId)
        {
            this.ValidateTokenString(context, destinationPath.Path, Resources.ImportBriefcase_DestinationPath_Name, null);

            // A volume found any other way, such as the parent volume, gets no further check here.
            // A literal name is looked up through ValidationCacheHelper with the connection
            // profile, and a MetadataValidationError result becomes a validation error. A name
            // that contains tokens is checked only as a token string.
            if (destinationVolume.LookupType == VolumeLookupType.FindByName)
            {
                this.SetAction(context.Form, MetadataType.Volume, destinationVolume.SearchValue);
                if (!TokenParser.HasTokens(destinationVolume.SearchValue))
                {
                    object result = ValidationCacheHelper.GetVolume(destinationVolume.SearchValue, connectionProfile, profileId, context.Proxy, context.Cache);
                    if (result is MetadataValidationError)
                    {
                        this.AddError((MetadataValidationError)result, context);
                        return;
                    }
                }
                else
                {
                    this.ValidateTokenString(context, destinationVolume.SearchValue, Resources.ImportBriefcase_Volume_Name, null);
                }
            }
        }
    }
}
