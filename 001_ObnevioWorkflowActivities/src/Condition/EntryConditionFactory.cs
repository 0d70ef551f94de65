/*
 * Builds condition objects for entry-based workflow conditions, and lists which condition types
 * are offered. The root and composite factories both return a new empty composite. The blank
 * condition is an entry-name condition. Both blank and typed creation go through the
 * three-argument CreateCondition. That overload resolves one binding target from the proxy when it
 * can. It then hands off to the five-argument overload, which instantiates the type and configures
 * it if it is an EntryConditionProxy. CommonConditionTypes returns a shared set of types plus
 * extras that depend on whether a wait condition is being built.
 */
namespace Obnevio.Workflow.Activities.Condition
{
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.Conditions;
    using Obnevio.Workflow.Conditions.Proxies;
    using System;
    using System.Collections.Generic;

    public static class EntryConditionFactory
    {
        /// <summary>
        /// Returns a new, empty composite condition, the same shape CreateCompositeCondition gives.
        /// </summary>
        public static CompositeConditionEx CreateRootCondition(IActivityProxyEx proxy)
        {
            return new CompositeConditionEx();
        }
        
        /// <summary>
        /// Built through the three-argument CreateCondition, so the blank entry-name condition gets
        /// the same entry binding and operator settings as any other condition.
        /// </summary>
        public static ConditionEx CreateBlankCondition(IActivityProxyEx proxy)
        {
            return CreateCondition(typeof(EntryNameConditionProxy), null, proxy);
        }
        
        public static CompositeConditionEx CreateCompositeCondition(IActivityProxyEx proxy)
        {
            return new CompositeConditionEx();
        }
        
        public static ConditionEx CreateCondition(Type conditionType, ConditionEx blankCondition, IActivityProxyEx proxy)
        {
            // Stays null unless the proxy names exactly one property to validate; with zero or
            // several candidates no single entry is chosen, and null is passed on.
            ActivityBindingProxy entryInformation = null;
            if (proxy is ISupportBindingValidation)
            {
                string[] toValidate = ((ISupportBindingValidation)proxy).GetPropertiesWithBindingsToValidate();
                if (toValidate.Length == 1)
                {
                    entryInformation = ActivityBindingUtil.GetMostInScopeBindingTarget(proxy, toValidate[0]);
                }
            }

            // setEntryInfo is true here, so the resolved target, or null, is always written onto
            // an entry condition.
            return CreateCondition(conditionType, blankCondition, proxy, true, entryInformation);
        }

        public static ConditionEx CreateCondition(Type conditionType, ConditionEx blankCondition, IActivityProxyEx proxy, bool setEntryInfo, ActivityBindingProxy entryInfo)
        {
            // Activator.CreateInstance needs a public parameterless constructor on conditionType,
            // and the cast throws InvalidCastException if the type does not derive from
            // ConditionEx.
            ConditionEx condition = (ConditionEx)Activator.CreateInstance(conditionType);
            EntryConditionProxy entryConditionProxy = condition as EntryConditionProxy;
            // When setEntryInfo is false EntryInformation is not touched, so a null entryInfo
            // overwrites it only when the caller asks.
            if ((entryConditionProxy != null) && setEntryInfo)
            {
                entryConditionProxy.EntryInformation = entryInfo;
            }

            if (entryConditionProxy != null)
            {
                // Operator changes are switched on only when the owning proxy is an
                // IExtendedConditionExFactory that accepts this condition type; otherwise
                // AllowChangeOperator keeps the value the new instance has.
                IExtendedConditionExFactory factory = proxy as IExtendedConditionExFactory;
                if ((factory != null) && factory.SupportsChangeOperator(conditionType))
                {
                    entryConditionProxy.AllowChangeOperator = true;
                }
            }
            return condition;
        }

        /// <summary>
        /// Builds a fresh list on each call: 26 shared entry, folder, document, signature and
        /// annotation types, then 2 user types for wait conditions (28 in all) or 5 identity and
        /// token types otherwise (31 in all).
        /// </summary>
        public static IEnumerable<Type> CommonConditionTypes(bool isWaitCondition)
        {
            List<Type> list = new List<Type>();
            list.Add(typeof(EntryFieldConditionProxy));
            list.Add(typeof(EntryNameConditionProxy));
            list.Add(typeof(EntryParentConditionProxy));
            list.Add(typeof(EntryPathConditionProxy));
            list.Add(typeof(EntryTagConditionProxy));
            list.Add(typeof(EntryTemplateConditionProxy));
            list.Add(typeof(EntryVolumeConditionProxy));
            list.Add(typeof(IsRecordConditionProxy));
            list.Add(typeof(IsVersionedConditionProxy));
            list.Add(typeof(EntryParentIdConditionProxy));
            list.Add(typeof(FolderDocCountConditionProxy));
            list.Add(typeof(FolderFolderCountConditionProxy));
            list.Add(typeof(FolderEntryCountConditionProxy));
            list.Add(typeof(DocPageCountConditionProxy));
            list.Add(typeof(DocumentSignatureCountConditionProxy));
            list.Add(typeof(DocumentSignatureReasonProxy));
            list.Add(typeof(DocumentSignatureStatusConditionProxy));
            list.Add(typeof(DocumentSignatureSignedByGroupConditionProxy));
            list.Add(typeof(DocumentSignatureSignedByUserConditionProxy));
            list.Add(typeof(WithinFolderConditionProxy));
            list.Add(typeof(WithinParentFolderConditionProxy));
            list.Add(typeof(WithinFolderConditionRecursiveProxy));
            list.Add(typeof(WithinParentFolderConditionRecursiveProxy));
            list.Add(typeof(DocExtensionConditionProxy));
            list.Add(typeof(DocStampConditionProxy));
            list.Add(typeof(AnnotationTextConditionProxy));
            // Wait conditions get user-name and group-membership checks instead of id, type,
            // server, repository and token.
            if (isWaitCondition)
            {
                list.Add(typeof(UserNameConditionProxy));
                list.Add(typeof(UserIsInGroupConditionProxy));
            }
            else
            {
                list.Add(typeof(EntryIdConditionProxy));
                list.Add(typeof(EntryTypeConditionProxy));
                list.Add(typeof(EntryServerConditionProxy));
                list.Add(typeof(EntryRepositoryConditionProxy));
                list.Add(typeof(TokenConditionProxy));
            }
            return list;
        }
    }
}
