namespace Obnevio.Workflow.BusinessProcess.Security
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Returns the group identifiers in the hierarchy of the given identifier. isGroup tells
    /// whether securityIdentifier names a group or a user.
    /// </summary>
    [Guid("599F6755-708F-424E-9E58-D580A8C2AD7F")]
    [ComVisible(true)]
    public interface ISecurityGroupProvider
    {
        /// <summary>
        /// Returns the full hierarchy of a given security group
        /// </summary>
        /// <param name="securityIdentifier">The security identifier.</param>
        /// <param name="isGroup">if set to <c>true</c> [is group].</param>
        /// <returns></returns>
        string[] GetAllGroupIdentifiers(string securityIdentifier, bool isGroup);
    }
}
