using System;
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
    public class ActiveDirectoryFolderProvider: WorkflowUserPropertyProvider
	{
        #region Public Methods
        //Abstract Override methods

        /// <summary>
        /// Gets the expected folder property from the directory service.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="user"></param>
        /// <param name="propertyName"></param>
        /// <param name="expectedType"></param>
        /// <returns></returns>
        public override object RequestProperty(WorkflowUserProvider provider, WorkflowUser user, string propertyName, Type expectedType)
        {
            // User.Id must be a GUID string; any other format throws FormatException here rather
            // than returning an empty folder.
            Guid userId = new Guid(user.Id);
            return UserParametersHelper.Instance.GetActiveDirectoryUserFolder(userId, true);
        }

        /// <summary>
        /// Gets the expected folder property from the directory service given a qualified name.
        /// </summary>
        /// <param name="provider">The provider</param>
        /// <param name="qualifiedName">The qualified name of the entity</param>
        /// <param name="propertyName">The property name you want to query</param>
        /// <param name="expectedType">The expected return type</param>
        /// <returns></returns>
        public override object RequestProperty(WorkflowUserProvider provider, string qualifiedName, string propertyName, Type expectedType)
        {
            //parse the qualified name to get the id of the entity
            string strProvider, strPath, strID, strDisplayName;
            // If the qualified name cannot be parsed, an empty string is returned instead of
            // throwing, so callers see a missing folder, not an error.
            if (WorkflowUserProvider.TryParseQualifiedname(qualifiedName, out strProvider, out strPath, out strID, out strDisplayName))
            {
                // The parsed id must still be a GUID string, otherwise this throws even though
                // parsing succeeded.
                Guid activeDirectoryId = new Guid(strID);
                return UserParametersHelper.Instance.GetActiveDirectoryUserFolder(activeDirectoryId, true);
            }
            return string.Empty;
        }

        /// <summary>
        /// Every property this provider handles is reported as changeable, regardless of the
        /// property name.
        /// </summary>
        public override bool SupportsChange(WorkflowUserProvider provider, string property)
        {
            return true;
        }

        /// <summary>
        /// Sets the given folder property in the database.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="qualifiedName"></param>
        /// <param name="property"></param>
        /// <param name="newValue"></param>
        public override void ChangeProperty(WorkflowUserProvider provider, string qualifiedName, string property, object newValue)
        {
            //parse the qualified name to get the id of the entity

            string strProvider, strPath, strID, strDisplayName;
            // An unparseable qualified name makes the change a silent no-op.
            if (WorkflowUserProvider.TryParseQualifiedname(qualifiedName, out strProvider, out strPath, out strID, out strDisplayName))
            {
                Guid activeDirectoryId = new Guid(strID);
                // newValue is cast directly, so a non-string value throws InvalidCastException;
                // null passes through as a null folder.
                UserParametersHelper.Instance.SetActiveDirectoryUserFolder(activeDirectoryId, (string)newValue);
            }
        }

        /// <summary>
        /// Same storage as the qualified-name overload, keyed by the user's GUID id.
        /// </summary>
        public override void ChangeProperty(WorkflowUserProvider provider, WorkflowUser user, string property, object newValue)
        {
            Guid userId = new Guid(user.Id);
            UserParametersHelper.Instance.SetActiveDirectoryUserFolder(userId, (string)newValue);
        }
        #endregion
    }
}
