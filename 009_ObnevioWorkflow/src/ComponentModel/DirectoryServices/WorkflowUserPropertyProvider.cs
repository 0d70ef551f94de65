using System;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// Base class for providers that supply, and optionally change, the values of additional user
    /// properties. An implementation is named by <see cref="WorkflowUserProperty.AppProvider"/> and
    /// is created on demand by the <see cref="WorkflowUserProvider"/> that owns the property.
    /// The value of <see cref="WorkflowUserProperty.SearchValue"/> is passed as the property name.
    /// </summary>
    public abstract class WorkflowUserPropertyProvider
    {
        /// <summary>
        /// The method is overridden by the RT implementing provider to retrieve the the <paramref name="propertyName"/>
        /// for the <see cref="WorkflowUser"/> instance that is can be created by the implementing <paramref name="provider"/> instance.
        /// </summary>
        /// <param name="provider">
        /// The provider that may be used to get the provider settings or other property setting and value pairs for the user, or to create
        /// a URM for other properties as needed.
        /// </param>
        /// <param name="user">The user for whom the specified property is requested.</param>
        /// <param name="propertyName">
        /// The value of <see cref="WorkflowUserProperty.Name"/> for the <paramref name="provider"/>.
        /// </param>
        /// <param name="expectedType">The object type value returned.</param>
        public abstract object RequestProperty(WorkflowUserProvider provider, WorkflowUser user, string propertyName, Type expectedType);

        /// <summary>
        /// The method is overridden by the RT implementing provider to retrieve the the <paramref name="propertyName"/>
        /// for the qualifiedName that is can be created by the implementing <paramref name="provider"/> instance.
        /// </summary>
        /// <param name="provider">The provider that may be used to get the provider settings or other property setting and value pairs for the user, or to create
        /// a URM for other properties as needed.</param>
        /// <param name="qualifiedName">The identifier of the WorkflowUserProxy for some WorkflowUser instance.</param>
        /// <param name="propertyName">
        /// The value of <see cref="WorkflowUserProperty.Name"/> for the <paramref name="provider"/>.
        /// </param>
        /// <param name="expectedType">The object type for the returned value. </param>
        public abstract object RequestProperty(WorkflowUserProvider provider, string qualifiedName, string propertyName, Type expectedType);

        /// <summary>
        /// The method is overridden by the RT implementing provider to determine whether
        /// the <see cref="WorkflowUser"/> or property can support changes to the property identified by <paramref name="property"/>.
        /// For example, if a company is using a third party database for email address, the property can only
        /// be modified through the third party database application, which links to the Active Directory and maintains
        /// a database or authoritative list of properties.
        /// </summary>
        /// <param name="provider">The provider that may be used to get the provider settings or other property setting and value pairs for the user, or to create
        /// a URM for other properties as needed.</param>
        /// <param name="property">
        /// The value of <see cref="WorkflowUserProperty.Name"/> for the <paramref name="provider"/>.
        /// </param>
        public abstract bool SupportsChange(WorkflowUserProvider provider, string property);

        /// <summary>
        /// Change the value of the property for the user with the specified <paramref name="qualifiedName"/>.
        /// </summary>
        /// <param name="provider">The provider that may be used to get the provider settings or other property setting and value pairs for the user, or to create
        /// a URM for other properties as needed.</param>
        /// <param name="qualifiedName">The identifier of the WorkflowUserProxy for some WorkflowUser instance.</param>
        /// <param name="property">
        /// The value of <see cref="WorkflowUserProperty.Name"/> for the <paramref name="provider"/>.
        /// </param>
        /// <param name="newValue">The new value. If <see cref="Obnevio.Workflow.ComponentModel.DataContracts.TrusteePropertyData.IsReadOnly"/> is true, this value is ignored.</param>
        public abstract void ChangeProperty(WorkflowUserProvider provider, string qualifiedName, string property, object newValue);

        /// <summary>
        /// Change the value of the property for the <paramref name="user"/>
        /// </summary>
        /// <param name="provider">The provider that may be used to get the provider settings or other property setting and value pairs for the user, or to create
        /// a URM for other properties as needed.</param>
        /// <param name="user">The user for whom the specified property is requested.</param>
        /// <param name="property">
        /// The value of <see cref="WorkflowUserProperty.Name"/> for the <paramref name="provider"/>.
        /// </param>
        /// <param name="newValue">The new value. If <see cref="Obnevio.Workflow.ComponentModel.DataContracts.TrusteePropertyData.IsReadOnly"/> is true, this value is ignored.</param>
        public abstract void ChangeProperty(WorkflowUserProvider provider, WorkflowUser user, string property, object newValue);
    }
}
