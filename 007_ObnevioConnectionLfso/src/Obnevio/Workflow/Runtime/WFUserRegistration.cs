/*
 * Registers a workflow service account on a repository. RegisterConnection logs in with the
 * supplied credentials, optionally checks the server serial against an allow list, enables the
 * "WFUser$" trustee and sets it a newly generated password. It then returns a profile that carries
 * that account and password. TestConnection only validates the connection info it is given.
 */
using System;
using System.Collections.Generic;

using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Runtime
{
    public class WFUserRegistration
    {
        public ConnectionProfile RegisterConnection(string server, string repository, string user, SecureString password, ICollection<string> allowedSerials)
        {
            var regProfile = new ConnectionProfile(string.Empty, server, repository, user, password, false);
            var regInfo = regProfile.ToConnectionInfo();
            // The password is generated before the connection opens, so the same value is set on
            // the account and placed in the returned profile.
            string sourcePassword = RandomPassword.Generate(8, 10);
            
            using (var regConnection = LFConnection.OpenConnection(regInfo))
            {
                // A null or empty allow list skips the serial check, so any server is accepted.
                if (allowedSerials != null && allowedSerials.Count > 0)
                {
                    var serial = regConnection.Serial;
                    if (!allowedSerials.Contains(serial))
                    {
                        throw WER.NewInvalidOperationException(468, serial);
                    }
                }

                var sourceUser = (ILFUser)regConnection.Repository.GetTrusteeByName("WFUser$");
                sourceUser.Disabled = false;
                sourceUser.SetAccountPassword(string.Empty, sourcePassword);
                sourceUser.Update();
            }
            // Server and repository are lower-cased so different casings give the same key; for
            // example "SRV" and "Main" give "srv|main".
            var cacheKey = string.Format("{0}|{1}", server.ToLowerInvariant(), repository.ToLowerInvariant());
            return new ConnectionProfile(cacheKey, server, repository, "WFUser$", sourcePassword);
        }
        
        public void TestConnection(ConnectionInfo info)
        {
            LFConnection.Validate(info, null);
        }
    }
}
