/*
 * Tests of subscriber registration through ObnevioManagementSystem. The first test adds a
 * subscriber, links it to repository connection ids, and checks that deleting a link or the
 * subscriber removes the matching rows. The second test registers a repository profile the way the
 * subscriber's console does, by running RegisterProfileOperation under a principal named after the
 * current Windows account inside a Runtime.Server with a LicenseSystem, and then reads the
 * monitored repository. Both tests delete the rows they make.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations.Subscriber;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Database
{
    // The server keeps the subscribers registered with it and the repository connections they watch.
    public class SubscriberRegistrationTests
    {
        [Fact]
        public void SubscriberIsRegisteredOnceLinkedAndRemovedWithItsLinks()
        {
            var system = new ObnevioManagementSystem();
            string name = "Subscriber-" + Guid.NewGuid().ToString("N");
            // Next excludes its upper bound, so connection is at most int.MaxValue - 1 and
            // connection + 1 cannot overflow.
            int connection = new Random().Next(100000, int.MaxValue);

            Assert.True(system.AddRegisteredSubscriber(name));
            // A second add of the same name returns false instead of adding a duplicate.
            Assert.False(system.AddRegisteredSubscriber(name));
            // The subscriber is found under its upper-cased name, so names match regardless of
            // case.
            Assert.Equal(name, system.GetRegisteredSubscriber(name.ToUpperInvariant()).Single().Name);

            system.LinkSubscriberToRepository(name, connection);
            system.LinkSubscriberToRepository(name, connection + 1);
            // Deleting one link leaves the subscriber's other link in place.
            system.DeleteSubscriberLink(new ObnevioSubscriberLinkData { Name = name, ConnectionId = connection + 1 });
            Assert.Equal(new[] { name }, system.GetSubscriberLinks(connection).Select(l => l.Name));
            Assert.Empty(system.GetSubscriberLinks(connection + 1));
            Assert.Empty(system.GetMonitoredRepository(connection + 1));
            Assert.Contains(system.GetAllSubscriberLinks(), l => l.Name == name && l.ConnectionId == connection);

            // Deleting the subscriber also removes its remaining link, as the next assertion
            // checks.
            system.DeleteRegisteredSubscriber(name);
            Assert.Empty(system.GetSubscriberLinks(connection));
            Assert.Empty(system.GetRegisteredSubscriber(name));
            // After deletion the name can be added again; the second delete then removes it.
            Assert.True(system.AddRegisteredSubscriber(name));
            system.DeleteRegisteredSubscriber(name);
        }

        // The subscriber's console registers a system profile with the server (KnownOperation.RegisterProfile) and links
        // itself to it: registered again, the profile is replaced under its id; the server reaches its repository with
        // the credentials it keeps and answers it monitored, and unlicensed (the server has no licence).
        [Fact]
        public void RegisteredProfileIsMonitoredAsTheServerLicenceAllows()
        {
            string repository = "Monitored" + Guid.NewGuid().ToString("N"), name = "Subscriber-" + repository;
            // A fresh repository whose admin password is "secret" is created on the local
            // repository server, and its GUID is what the monitored data must report.
            Guid guid = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(repository, "admin", "secret").Guid;
            IPrincipal caller = Thread.CurrentPrincipal;
            // The principal is saved and then replaced, so the operation runs as the server's own
            // account; the finally block restores the saved one.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(WindowsIdentity.GetCurrent().Name), new string[0]); // the server's own account
            var system = new ObnevioManagementSystem();
            int id = 0;
            try
            {
                using (new Obnevio.Workflow.Tests.Runtime.Server(new LicenseSystem()))
                {
                    // The first registration uses a wrong password; registering again with the
                    // right one must return the same id, which shows the profile is replaced
                    // rather than added.
                    id = RegisterProfile(repository, "wrong");
                    Assert.Equal(id, RegisterProfile(repository, "secret"));
                    system.AddRegisteredSubscriber(name);
                    system.LinkSubscriberToRepository(name, id);

                    MonitoredRepositoryData monitored = system.GetMonitoredRepository(name, id).Single();
                    Assert.Equal(guid, Guid.Parse(monitored.UniqueRepositoryId));
                    // The server runs with a LicenseSystem that holds no licence, so the
                    // repository is reported unlicensed with status 0.
                    Assert.False(monitored.IsLicensed);
                    Assert.Equal(0, monitored.LicenseStatus);
                }
            }
            finally
            {
                Thread.CurrentPrincipal = caller;
                system.DeleteRegisteredSubscriber(name);
                // The id is still 0 if registration failed before it was assigned.
                new OptionsSystem().DeleteExternalObject(id);
            }
        }

        /// <summary>
        /// The parameters set here are those of a profile registration command; Initialize has to
        /// run before Execute, and the result's Value is the profile id.
        /// </summary>
        private static int RegisterProfile(string repository, string password)
        {
            var command = new OperationCommand(KnownOperation.RegisterProfile);
            command.SetParameter("Server", "localhost");
            command.SetParameter("Repository", repository);
            command.SetParameter("User", "admin");
            command.SetParameter("Password", password);
            var context = new WcfOperationContext(command, Thread.CurrentPrincipal);
            var operation = new RegisterProfileOperation();
            operation.Initialize(context);
            return (int)operation.Execute(context).Value;
        }
    }
}
