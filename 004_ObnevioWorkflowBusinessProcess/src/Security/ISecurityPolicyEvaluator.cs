/*
 * Contract for security policy checks. Initialize supplies policy XML and a group provider, and
 * IsAuthorized and GetSecurityPolicyToken answer for a security identifier and access type.
 * CalculateSecurityPolicyToken takes its own policy XML, and the group and security caches are
 * cleared by separate methods.
 */
using System;
using System.Runtime.InteropServices;


namespace Obnevio.Workflow.BusinessProcess.Security
{
    [Guid("42FCF25F-5C4E-4804-B78F-D9595856660A")]
    [ComVisible(true)]
    public interface ISecurityPolicyEvaluator
    {
        void ClearGroupCache();
        void ClearSecurityCache();
        bool IsAuthorized(string securityIdentifier, SecurityPolicyAccessType accessType);
        void Initialize(string securityDocumentXml, ISecurityGroupProvider securityProvider);
        ISecurityPolicyToken GetSecurityPolicyToken(string securityIdentifier, SecurityPolicyAccessType accessType);
        ISecurityPolicyToken CalculateSecurityPolicyToken(string securityPolicyXml, string securityIdentifier, SecurityPolicyAccessType accessType);
    }
}
