/*
 * Loads the Session type for a chosen Repository Access version by its assembly-qualified name and
 * creates it with its parameterless constructor. Properties and calls are then forwarded by name
 * through ReflectedClass. LogIn builds a RepositoryRegistration of the same version the same way
 * before invoking the session's own LogIn with it.
 */
using System;


using System.Reflection;
using System.Data.Common;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.Reflected
{
    /// <summary>Represents a repository access session object that uses reflection.</summary>
    internal class LFReflectedSessionWrapperRA : ReflectedClass
    {
        /// <summary>
        /// Kept so that later reflected types, such as the registration built in LogIn, come from
        /// the same version as the session.
        /// </summary>
        private LfsoVersion version;
        public LFReflectedSessionWrapperRA(LfsoVersion version)
        {
            this.version = version;
            //  Repository Access 92 -> Obnevio.RepositoryAccess.Session
            //  Repository Access 83 -> Obnevio.RepositoryAccess83.Session
            //  Repository Access 82 -> Obnevio.RepositoryAccess.Session, Version 8.2.0.0         
            string className = CreateClassTypeString("Session", version);

            // Type.GetType returns null when the type is not found; the check below turns that
            // into an exception whose inner message names the type.
            Type classType = Type.GetType(className);
            if (classType == null)
            {
                throw new InvalidOperationException("The Obnevio SDK may not be installed for the version of Repository Access you are using.",new InvalidOperationException(string.Format("Type not found: {0}", className)));
            }


            // The session is created with no arguments and stored with its type for the
            // GetProperty, SetProperty and InvokeMethod calls below.
            SetInstance(classType, Activator.CreateInstance(classType));
        }

        public LfsoVersion Version
        {
            get
            {
                return this.version;
            }
        }

        public string UserName
        {
            get
            {
                return GetProperty<string>("UserName");
            }
        }

        public bool IsSecure
        {
            get
            {
                return GetProperty<bool>("IsSecure");
            }
            set
            {
                SetProperty("IsSecure", value);
            }
        }

        public int Id
        {
            get
            {
                return GetProperty<int>("Id");
            }
        }
        /// <summary>Logs out the session.</summary>
        internal void LogOut()
        {
            InvokeMethod("LogOut");
        }

        internal void LogIn(string user, string password, string server, string repository)
        {
            string registration = ReflectedClass.CreateClassTypeString("RepositoryRegistration", this.version);
            Type regType = Type.GetType(registration);
            // The registration is built from server and repository through a two-argument
            // constructor of the version-matched type.
            object repositoryRegistration = Activator.CreateInstance(regType, server, repository);
            // Any exception while reading IsSecure or setting the port is swallowed, so login goes
            // ahead with the registration as constructed.
            try
            {
                if (this.IsSecure)
                {
                    int port;
                    LFConnection.ParseHostName(server, out port);

                    // An explicit TLS port is set only when the port parsed from server is neither
                    // 443 nor -1; for example, 8443 sets SecurePort to 8443 and UseTls to true.
                    if (port != 443 && port != -1)
                    {
                        regType.GetProperty("SecurePort").SetValue(repositoryRegistration, port, null);
                        regType.GetProperty("UseTls").SetValue(repositoryRegistration, true, null);
                    }
                }
            }
            catch
            {
            }

            // InvokeMethod picks the LogIn overload from the runtime types of user, password and
            // registration, or through the default binder when any of them is null.
            InvokeMethod("LogIn", user, password, repositoryRegistration);
        }


        internal void Close()
        {
            InvokeMethod("Close");
        }

    }
}
