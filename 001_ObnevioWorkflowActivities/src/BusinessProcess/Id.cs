/*
 * Gathers the resource keys that the business process activities use for property categories,
 * names and descriptions, so each key string is written once. Changing a value changes which
 * resource entry is looked up, while renaming a constant alone does not.
 */
namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>Resource keys of the business process activities' property texts (each key is its own name).</summary>
    internal static class Id
    {
        internal const string Category_Role = "Category_Role";
        internal const string Category_Task = "Category_Task";
        internal const string Category_Options = "Category_Options";
        internal const string Property_Profile = "Property_Profile";
        internal const string Property_ProfileDescription = "Property_ProfileDescription";
        internal const string Property_OptionsName = "Property_OptionsName";
        internal const string Property_OptionsDescription = "Property_OptionsDescription";
        /// <summary>
        /// The runtime-data parameter keys end in Name and Desc, unlike the Property_ keys, which
        /// end in Name and Description.
        /// </summary>
        internal const string Activity_Param_General_RuntimeData_Name = "Activity_Param_General_RuntimeData_Name";
        internal const string Activity_Param_General_RuntimeData_Desc = "Activity_Param_General_RuntimeData_Desc";
        /// <summary>
        /// Eight trustee slots, numbered 0 to 7, each declare a name key and a description key on
        /// one line.
        /// </summary>
        internal const string Property_Trustee0Name = "Property_Trustee0Name", Property_Trustee0Description = "Property_Trustee0Description";
        internal const string Property_Trustee1Name = "Property_Trustee1Name", Property_Trustee1Description = "Property_Trustee1Description";
        internal const string Property_Trustee2Name = "Property_Trustee2Name", Property_Trustee2Description = "Property_Trustee2Description";
        internal const string Property_Trustee3Name = "Property_Trustee3Name", Property_Trustee3Description = "Property_Trustee3Description";
        internal const string Property_Trustee4Name = "Property_Trustee4Name", Property_Trustee4Description = "Property_Trustee4Description";
        internal const string Property_Trustee5Name = "Property_Trustee5Name", Property_Trustee5Description = "Property_Trustee5Description";
        internal const string Property_Trustee6Name = "Property_Trustee6Name", Property_Trustee6Description = "Property_Trustee6Description";
        internal const string Property_Trustee7Name = "Property_Trustee7Name", Property_Trustee7Description = "Property_Trustee7Description";
    }
}
