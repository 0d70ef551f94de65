using System;

namespace Obnevio.Workflow.Integration
{
    /// <summary>
    /// Defines an implemenation of a Workflow Integration web service authorization handler.
    /// </summary>
    public interface IWebServiceAuthorizationHandler
    {
        /// <summary>
        /// Determines whether the calling user in the web service pipeline has access to the action to be performed.
        /// </summary>
        /// <param name="serviceProvider">
        /// The service provider associated with the currently instantiated object of the web service, metadata,
        /// or activity.
        /// </param>
        /// <remarks>
        /// This web service handler should run the authorization logic and return a bool value indicating
        /// if the user is authorized to make the web service call.
        /// </remarks>
        /// <returns>
        /// <see langword="true"/> if the requester of the web service in the current context has permission, otherwise
        /// <see langword="false"/>.
        /// </returns>
        bool IsAuthorized(IServiceProvider serviceProvider);
    }
}
