namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// Checks a value against a SharePoint list field before it is sent.
    /// </summary>
    public interface ISharePointFieldValidator
    {
        /// <summary>
        /// Returns false and sets error to a message naming the field when the value is rejected; error is null on success.
        /// </summary>
        bool ValidateField(SharePointFieldProxyData field, string value, out string error);
    }
}
