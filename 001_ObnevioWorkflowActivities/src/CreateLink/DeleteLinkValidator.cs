/*
 * Validates a delete-links activity in two steps after the base checks. It records the link
 * relationship as the form's metadata action. When a reverse relationship is set, it looks up the
 * relationship pair through the validation cache and reports a metadata error if the lookup
 * returns one. Proxies of any other type get only the base checks.
 */
namespace Obnevio.Workflow.Activities.CreateLink
{
    using Obnevio.Collections;

    public class DeleteLinkValidator : Obnevio.Workflow.LFValidatorBase
    {
        public override void Validate(Obnevio.Workflow.ValidationContext context)
        {
            base.Validate(context);

            var proxy = context.Proxy as DeleteLinkActivityProxy;
            if (proxy == null)
            {
                return;
            }

            this.SetAction(context.Form, Obnevio.Workflow.MetadataType.Link, proxy.Link.RelationshipDisplayName);

            if (!string.IsNullOrEmpty(proxy.Link.ReverseRelationship))
            {
                var reverseLink = Obnevio.Workflow.ValidationCacheHelper.GetLink(proxy.Link.RelationshipDisplayName, new Pair<string, string>(proxy.Link.Relationship, proxy.Link.ReverseRelationship), context.ConnectionProfile, context.Proxy, context.Cache, true);
                if (reverseLink is Obnevio.Workflow.MetadataValidationError)
                {
                    this.AddError((Obnevio.Workflow.MetadataValidationError)reverseLink, context);
                }
            }
        }
    }
}
