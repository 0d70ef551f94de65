/*
 * Enumerates the kinds of entry condition, and uses attributes to bind each kind to the class that
 * implements it, with EntryConditionBase as the base type. It also names a designer proxy type as
 * a string, paired with the "ConditionEx" argument. Values are implicit from Name = 0, so
 * numbering depends on member order: Composite is 5, Unknown is 10 and Tag is 12. Inserting or
 * reordering a member shifts every later value.
 */
namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum EntryConditionType
    {
        /// <summary>
        /// The proxy is given as a fully qualified type name in a string, so the compiler cannot
        /// check that the type exists or that the name is spelled right.
        /// </summary>
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryNameCondition), typeof(EntryConditionBase))]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryNameConditionProxy", "ConditionEx")]
        Name = 0,

        /// <summary>
        /// Type binds to EntryTypeCondition2, not to a class named without the suffix.
        /// </summary>
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryTypeCondition2), typeof(EntryConditionBase))]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryTypeConditionProxy", "ConditionEx")]
        Type,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryTemplateCondition), typeof(EntryConditionBase))]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryTemplateConditionProxy", "ConditionEx")]
        Template,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryPathConditionProxy", "ConditionEx")]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryPathCondition), typeof(EntryConditionBase))]
        Path,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryParentConditionProxy", "ConditionEx")]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryParentCondition), typeof(EntryConditionBase))]
        Parent,
        /// <summary>
        /// Composite carries neither attribute, so no condition class and no designer proxy are
        /// bound to it.
        /// </summary>
        Composite,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryExtensionConditionProxy", "ConditionEx")]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryExtensionCondition), typeof(EntryConditionBase))]
        Extension,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryMimetypeConditionProxy", "ConditionEx")]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryMimetypeCondition), typeof(EntryConditionBase))]
        Mimetype,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPEntryPageCountConditionProxy", "ConditionEx")]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(EntryPageCountCondition), typeof(EntryConditionBase))]
        PageCount,

        /// <summary>
        /// User, Field and Tag name proxies without the BPEntry prefix that the other members'
        /// proxies use.
        /// </summary>
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(UserCondition), typeof(EntryConditionBase))]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPUserConditionProxy", "ConditionEx")]
        User,

        /// <summary>
        /// Unknown has a condition class but no ConditionDesigner attribute, so no designer proxy
        /// is named for it.
        /// </summary>
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(UnknownCondition), typeof(EntryConditionBase))]
        Unknown,

        /// <summary>
        /// Field and Tag bind to metadata condition classes rather than to entry-attribute classes.
        /// </summary>
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(MetadataFieldCondition), typeof(EntryConditionBase))]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPFieldConditionProxy", "ConditionEx")]
        Field,

        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionClassTypeDesigner(typeof(MetadataTagCondition), typeof(EntryConditionBase))]
        [Obnevio.Workflow.BusinessProcess.ComponentModel.ConditionDesigner("Obnevio.Workflow.Conditions.Proxies.BPTagConditionProxy", "ConditionEx")]
        Tag        
    }
}
