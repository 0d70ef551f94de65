/*
 * Gives a running script read access to the task's starting entry, bound entry and connection
 * profile, and opens repository connections for it. The constructor stores the two entries and the
 * profile, and any of them may be null: entry properties then return null, -1 or Guid.Empty, while
 * members that need the profile throw through VerifyProfile. Every Connect method either reuses
 * the stored profile or builds a ConnectionProfile from explicit credentials. It then stamps an
 * LfsoVersion onto a ConnectionInfo and passes it to CreateLFConnection, which opens the
 * connection now, or to CreateLFConnectionDelayed, which does not. Only connections opened now are
 * recorded in the list that Dispose walks.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using WorkflowActivity.Scripting;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.Scripting.Runtime
{
    /// <summary>
    /// Deriving from MarshalByRefObject means code in another application domain works through a
    /// proxy to this single instance, so the connection list below stays shared by every call.
    /// </summary>
    internal class ObnevioApi : MarshalByRefObject, IDisposable, IObnevioApi
    {
        /// <summary>
        /// May be null; members that read it call VerifyProfile first, which turns a missing
        /// profile into an InvalidOperationException instead of a NullReferenceException.
        /// </summary>
        private ObnevioTaskProfile profile;
        private ObnevioTaskEntry boundEntry;
        private ObnevioTaskEntry startingEntry;
        /// <summary>
        /// Every ConnectionWrapper returned by CreateLFConnection is appended here. Nothing is ever
        /// removed, so the list grows by one for each immediate connection until Dispose runs.
        /// ConnectionWrapperRA instances are never added.
        /// </summary>
        private List<IDisposable> connections = new List<IDisposable>();

        /// <summary>
        /// No argument is checked; a null entry or profile is accepted here and handled later by
        /// the Has* properties and VerifyProfile.
        /// </summary>
        internal ObnevioApi( ObnevioTaskEntry startingEntry, ObnevioTaskEntry boundEntry, ObnevioTaskProfile profile )
        {
            this.profile = profile;
            this.boundEntry = boundEntry;
            this.startingEntry = startingEntry;
        }

        public bool HasBoundEntry
        {
            get
            {
                return this.boundEntry != null;
            }
        }

        public bool HasStartingEntry
        {
            get
            {
                return this.startingEntry != null;
            }
        }

        /// <summary>
        /// Throws rather than returning null when the task has no profile, unlike the entry
        /// properties, which fall back to null.
        /// </summary>
        public string ProfileServer
        {
            get
            {
                VerifyProfile();
                return this.profile.Profile.Server;
            }
        }

        public string ProfileRepository
        {
            get
            {
                VerifyProfile();
                return this.profile.Profile.Repository;
            }
        }

        public string ProfileUser
        {
            get
            {
                VerifyProfile();
                return this.profile.Profile.User;
            }
        }

        public string StartingEntryFullPath
        {
            get
            {
                if ( HasStartingEntry )
                {
                    return this.startingEntry.FullPath;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns -1 as the sentinel for a missing starting entry, so callers should test
        /// HasStartingEntry rather than treat -1 as a real id.
        /// </summary>
        public int StartingEntryId
        {
            get
            {
                if ( HasStartingEntry )
                {
                    return this.startingEntry.Id;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// The name is not stored on the entry; EntryInformation82.GetName derives it from the full
        /// path each time it is read.
        /// </summary>
        public String StartingEntryName
        {
            get
            {
                return HasStartingEntry ? EntryInformation82.GetName( this.startingEntry.FullPath ) : null;
            }
        }

        /// <summary>
        /// Builds a new Guid from the stored EntryGuid on each read; Guid.Empty marks a missing
        /// entry.
        /// </summary>
        public Guid StartingEntryGuid
        {
            get
            {
                return HasStartingEntry ? new Guid( this.startingEntry.EntryGuid ) : Guid.Empty;
            }
        }

        public String StartingEntryServer
        {
            get
            {
                return HasStartingEntry ? this.startingEntry.Server : null;
            }
        }

        public String StartingEntryRepository
        {
            get
            {
                return HasStartingEntry ? this.startingEntry.Repository : null;
            }
        }

        /// <summary>
        /// The bound-entry members mirror the starting-entry ones and use the same sentinels: null
        /// for strings, -1 for the id, Guid.Empty for the guid.
        /// </summary>
        public String BoundEntryFullPath
        {
            get
            {
                if ( HasBoundEntry )
                {
                    return this.boundEntry.FullPath;
                }
                else
                {
                    return null;
                }
            }
        }

        public int BoundEntryId
        {
            get
            {
                if ( HasBoundEntry )
                {
                    return this.boundEntry.Id;
                }
                else
                {
                    return -1;
                }
            }
        }

        public String BoundEntryName
        {
            get
            {
                return HasBoundEntry ? EntryInformation82.GetName( this.boundEntry.FullPath ) : null;
            }
        }

        public Guid BoundEntryGuid
        {
            get
            {
                return HasBoundEntry ? new Guid( this.boundEntry.EntryGuid ) : Guid.Empty;
            }
        }

        public String BoundEntryServer
        {
            get
            {
                return HasBoundEntry ? this.boundEntry.Server : null;
            }
        }

        public String BoundEntryRepository
        {
            get
            {
                return HasBoundEntry ? this.boundEntry.Repository : null;
            }
        }

        /// <summary>
        /// Explicit implementation, so it runs only through an IDisposable reference. Each wrapper
        /// is disposed in its own try, so one failure is reported to the diagnostic handler and the
        /// rest are still disposed. The list is not cleared, so a second call disposes the same
        /// wrappers again.
        /// </summary>
        void IDisposable.Dispose()
        {
            foreach ( IDisposable c in this.connections )
            {
                try
                {
                    c.Dispose();
                }
                catch ( Exception e )
                {
                    Obnevio.ExceptionHandler.DiagnosticException( e );
                }
            }
        }

        /// <summary>
        /// The parameterless overloads use the task's profile and verify it first; the overloads
        /// with credentials skip that check and work even when no profile was supplied.
        /// </summary>
        public ConnectionWrapper Connect80()
        {
            VerifyProfile();
            return CreateLFSO80Connection( this.profile.Profile );
        }

        /// <summary>
        /// Builds a fresh ConnectionProfile from the caller's values, with String.Empty as its
        /// first argument, so the task profile is neither read nor changed.
        /// </summary>
        public ConnectionWrapper Connect80( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateLFSO80Connection( profile );
        }

        public ConnectionWrapper Connect81()
        {
            VerifyProfile();
            return CreateLFSO81Connection( this.profile.Profile );
        }

        public ConnectionWrapper Connect81( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateLFSO81Connection( profile );
        }

        public ConnectionWrapper Connect82()
        {
            VerifyProfile();
            return CreateLFSO82Connection( this.profile.Profile );
        }

        public ConnectionWrapper Connect82( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateLFSO82Connection( profile );
        }

        public ConnectionWrapper Connect83()
        {
            VerifyProfile();
            return CreateLFSO83Connection( this.profile.Profile );
        }

        public ConnectionWrapper Connect83( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateLFSO83Connection( profile );
        }

        public ConnectionWrapper Connect90()
        {
            VerifyProfile();
            return CreateLFSO90Connection( this.profile.Profile );
        }

        public ConnectionWrapper Connect90( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateLFSO90Connection( profile );
        }

        /// <summary>
        /// Lfso90 and any value not listed fall through to the 9.0 connection, so an unknown method
        /// never throws here. RepositoryAccess opens a ConnectionWrapper now, unlike the
        /// ConnectionWrapperRA returned by ConnectDotNet.
        /// </summary>
        public ConnectionWrapper Connect( ConnectionMethod method )
        {
            VerifyProfile();
            switch ( method )
            {
                case ConnectionMethod.RepositoryAccess:
                    return CreateLFSORAConnection( this.profile.Profile );
                case ConnectionMethod.Lfso80:
                    return CreateLFSO80Connection( this.profile.Profile );
                case ConnectionMethod.Lfso81:
                    return CreateLFSO81Connection( this.profile.Profile );
                case ConnectionMethod.Lfso82:
                    return CreateLFSO82Connection( this.profile.Profile );
                case ConnectionMethod.Lfso83:
                    return CreateLFSO83Connection( this.profile.Profile );
                case ConnectionMethod.Lfso90:
                default:
                    return CreateLFSO90Connection( this.profile.Profile );
            }
        }

        /// <summary>
        /// Maps each RA method to an LfsoVersion and returns a wrapper whose connection is not
        /// opened in this class. RepositoryAccess82 maps to the plain LfsoVersion.RepositoryAccess.
        /// RepositoryAccess104, the generic RepositoryAccess and any unlisted value all map to
        /// RepositoryAccess104.
        /// </summary>
        public ConnectionWrapperRA ConnectDotNet( ConnectionMethodRA method )
        {
            VerifyProfile();
            switch ( method )
            {
                case ConnectionMethodRA.RepositoryAccess82:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess );
                case ConnectionMethodRA.RepositoryAccess83:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess83 );
                case ConnectionMethodRA.RepositoryAccess90:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess90 );
                case ConnectionMethodRA.RepositoryAccess91:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess91 );
                case ConnectionMethodRA.RepositoryAccess92:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess92 );
                case ConnectionMethodRA.RepositoryAccess100:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess100 );
                case ConnectionMethodRA.RepositoryAccess102:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess102 );
                case ConnectionMethodRA.RepositoryAccess104:
                case ConnectionMethodRA.RepositoryAccess:
                default:
                    return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess104 );
            }
        }

        /// <summary>
        /// Same version mapping as the profile-based overload, with explicit credentials and no
        /// VerifyProfile call.
        /// </summary>
        public ConnectionWrapperRA ConnectDotNet( ConnectionMethodRA method, string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            switch ( method )
            {
                case ConnectionMethodRA.RepositoryAccess82:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess );
                case ConnectionMethodRA.RepositoryAccess83:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess83 );
                case ConnectionMethodRA.RepositoryAccess90:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess90 );
                case ConnectionMethodRA.RepositoryAccess91:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess91 );
                case ConnectionMethodRA.RepositoryAccess92:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess92 );
                case ConnectionMethodRA.RepositoryAccess100:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess100 );
                case ConnectionMethodRA.RepositoryAccess102:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess102 );
                case ConnectionMethodRA.RepositoryAccess104:
                case ConnectionMethodRA.RepositoryAccess:
                default:
                    return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess104 );
            }
        }

        /// <summary>
        /// Same mapping as the profile-based Connect, including the fall-through to 9.0 for Lfso90
        /// and unknown values.
        /// </summary>
        public ConnectionWrapper Connect( ConnectionMethod method, string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            switch ( method )
            {
                case ConnectionMethod.RepositoryAccess:
                    return CreateLFSORAConnection( profile );
                case ConnectionMethod.Lfso80:
                    return CreateLFSO80Connection( profile );
                case ConnectionMethod.Lfso81:
                    return CreateLFSO81Connection( profile );
                case ConnectionMethod.Lfso82:
                    return CreateLFSO82Connection( profile );
                case ConnectionMethod.Lfso83:
                    return CreateLFSO83Connection( profile );
                case ConnectionMethod.Lfso90:
                default:
                    return CreateLFSO90Connection( profile );
            }
        }

        /// <summary>
        /// Unlike ConnectRA83 and ConnectRA90, this returns a ConnectionWrapper opened immediately
        /// with LfsoVersion.RepositoryAccess, so it is tracked and disposed with this instance.
        /// </summary>
        public ConnectionWrapper ConnectRA()
        {
            VerifyProfile();
            return CreateLFSORAConnection( this.profile.Profile );
        }

        public ConnectionWrapper ConnectRA( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateLFSORAConnection( profile );
        }

        /// <summary>
        /// Returns a ConnectionWrapperRA set to RepositoryAccess83. It is not opened here and is
        /// not added to the list Dispose walks.
        /// </summary>
        public ConnectionWrapperRA ConnectRA83()
        {
            VerifyProfile();
            return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess83 );
        }

        public ConnectionWrapperRA ConnectRA83( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess83 );
        }

        public ConnectionWrapperRA ConnectRA90()
        {
            VerifyProfile();
            return CreateReflectedRAConnection( this.profile.Profile, LfsoVersion.RepositoryAccess90 );
        }

        public ConnectionWrapperRA ConnectRA90( string server, string repository, string user, string password )
        {
            ConnectionProfile profile = new ConnectionProfile( String.Empty, server, repository, user, password );
            return CreateReflectedRAConnection( profile, LfsoVersion.RepositoryAccess90 );
        }

        /// <summary>
        /// Each CreateLFSO helper differs only in the version it writes onto the ConnectionInfo
        /// before opening; the version must be set before CreateLFConnection, which reads it back.
        /// </summary>
        private ConnectionWrapper CreateLFSO80Connection( ConnectionProfile profile )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = LfsoVersion.Lfso80;
            return CreateLFConnection( info );
        }

        private ConnectionWrapper CreateLFSO81Connection( ConnectionProfile profile )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = LfsoVersion.Lfso81;
            return CreateLFConnection( info );
        }

        private ConnectionWrapper CreateLFSO82Connection( ConnectionProfile profile )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = LfsoVersion.Lfso82;
            return CreateLFConnection( info );
        }

        private ConnectionWrapper CreateLFSO83Connection( ConnectionProfile profile )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = LfsoVersion.Lfso83;
            return CreateLFConnection( info );
        }

        private ConnectionWrapper CreateLFSO90Connection( ConnectionProfile profile )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = LfsoVersion.Lfso90;
            return CreateLFConnection( info );
        }

        private ConnectionWrapper CreateLFSORAConnection( ConnectionProfile profile )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = LfsoVersion.RepositoryAccess;
            return CreateLFConnection( info );
        }

        /// <summary>
        /// Shared by every RA path; the chosen version travels inside the ConnectionInfo to the
        /// delayed wrapper.
        /// </summary>
        private ConnectionWrapperRA CreateReflectedRAConnection( ConnectionProfile profile, LfsoVersion version )
        {
            ConnectionInfo info = profile.ToConnectionInfo();
            info.Version = version;
            return CreateLFConnectionDelayed( info );
        }

        /// <summary>
        /// Opens the connection synchronously, passing the version from the info as a separate
        /// argument. If OpenConnection throws, nothing is added to the list. The wrapper receives
        /// this instance, and the wrapper is recorded only after it has been constructed.
        /// </summary>
        private ConnectionWrapper CreateLFConnection( ConnectionInfo connectionInfo )
        {
            LFConnection repositoryConnection = LFConnection.OpenConnection( connectionInfo, connectionInfo.Version );
            var val = new ConnectionWrapper( repositoryConnection, this );
            this.connections.Add(val);
            return val;
        }

        /// <summary>
        /// Opens nothing here. The wrapper keeps the ConnectionInfo and a reference to this
        /// instance, and it is not recorded in the connection list, so Dispose here does not reach
        /// it.
        /// </summary>
        private ConnectionWrapperRA CreateLFConnectionDelayed( ConnectionInfo connectionInfo )
        {
            return new ConnectionWrapperRA( connectionInfo, this );
        }

        /// <summary>
        /// Guard for every member that reads the profile; it throws the exception built by
        /// WER.NewInvalidOperationException with the NoProfileSpecified code.
        /// </summary>
        private void VerifyProfile()
        {
            if ( this.profile == null )
            {
                throw WER.NewInvalidOperationException( WFErr.NoProfileSpecified );
            }
        }
    }
}
