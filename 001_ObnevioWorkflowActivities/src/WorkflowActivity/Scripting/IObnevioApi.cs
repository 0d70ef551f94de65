/*
 * Scripting surface exposing bound-entry, starting-entry and profile details alongside a family of
 * connection factories. Read-only properties describe each entry by full path, Guid, id, name,
 * repository and server, with HasBoundEntry and HasStartingEntry flags next to them. Connection
 * methods come in pairs: a parameterless form and one taking server, repository, user and
 * password. Connect, Connect80 to Connect90 and the obsolete ConnectRA return ConnectionWrapper,
 * while ConnectDotNet, ConnectRA83 and ConnectRA90 return ConnectionWrapperRA.
 */
using System;

namespace WorkflowActivity.Scripting
{
    public interface IObnevioApi
    {
        string BoundEntryFullPath { get; }
        Guid BoundEntryGuid { get; }
        int BoundEntryId { get; }
        string BoundEntryName { get; }
        string BoundEntryRepository { get; }
        string BoundEntryServer { get; }
        string ProfileRepository { get; }
        string ProfileServer { get; }
        string ProfileUser { get; }
        bool HasBoundEntry { get; }
        bool HasStartingEntry { get; }
        string StartingEntryFullPath { get; }
        Guid StartingEntryGuid { get; }
        int StartingEntryId { get; }
        string StartingEntryName { get; }
        string StartingEntryRepository { get; }
        string StartingEntryServer { get; }

        /// <summary>
        /// Connect and ConnectDotNet select a connection through an enum value, whereas the
        /// numbered methods below fix the choice in their names.
        /// </summary>
        ConnectionWrapper Connect(ConnectionMethod method);
        ConnectionWrapperRA ConnectDotNet(ConnectionMethodRA method);
        ConnectionWrapper Connect(ConnectionMethod method, string server, string repository, string user, string password);
        ConnectionWrapperRA ConnectDotNet(ConnectionMethodRA method, string server, string repository, string user, string password);
        ConnectionWrapper Connect80();
        ConnectionWrapper Connect80(string server, string repository, string user, string password);
        ConnectionWrapper Connect81();
        ConnectionWrapper Connect81(string server, string repository, string user, string password);
        ConnectionWrapper Connect82();
        ConnectionWrapper Connect82(string server, string repository, string user, string password);
        ConnectionWrapper Connect83();
        ConnectionWrapper Connect83(string server, string repository, string user, string password);
        ConnectionWrapper Connect90();
        ConnectionWrapper Connect90(string server, string repository, string user, string password);
        /// <summary>
        /// Both ConnectRA overloads are marked Obsolete and point callers to ConnectDotNet,
        /// ConnectRA83 or ConnectRA90.
        /// </summary>
        [Obsolete("Use ConnectDotNet, ConnectRA83, or ConnectRA90 to connect to Obnevio using Repository Access.")]
        ConnectionWrapper ConnectRA();
        [Obsolete("Use ConnectDotNet, ConnectRA83, or ConnectRA90 to connect to Obnevio using Repository Access.")]
        ConnectionWrapper ConnectRA(string server, string repository, string user, string password);
        ConnectionWrapperRA ConnectRA83();
        ConnectionWrapperRA ConnectRA83(string server, string repository, string user, string password);
        ConnectionWrapperRA ConnectRA90();
        ConnectionWrapperRA ConnectRA90(string server, string repository, string user, string password);
    }
}
