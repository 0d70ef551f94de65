/*
 * Adapts an LFSO 8.1 connection object to the shared LFConnection API, passing most properties
 * straight through to that object. Login builds a temporary application and database, applies the
 * stored credentials and application name, then creates the session against that database. Later
 * calls such as ServerInformation, GetServerSerial and CreateDatabase read the session's database,
 * so they need a connection that has already logged in.
 */
using System;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.LFSO81
{
  sealed class LFConnection81 : LFConnection
  {
    internal LFConnection81()
      : this((LFSO81Lib.ILFConnection)new LFSO81Lib.LFConnectionClass())
    {
    }

    internal LFConnection81(LFSO81Lib.ILFConnection connection)
      : base(connection)
    {

    }

    #region properties

    public override bool IsTerminated
    {
      get
      {
        // Reports false instead of throwing when there is no backing object.
        return (LFSO != null && LFSO.IsTerminated);
      }
    }

    public override string UserName
    {
      get
      {
        return LFSO.UserName;
      }
      set
      {
        LFSO.UserName = value;
      }
    }

    public override string UserSID
    {
      get
      {
        return LFSO.SID;
      }
    }

    public override bool Shared
    {
      get
      {
        return LFSO.Shared;
      }
      set
      {
        LFSO.Shared = value;
      }
    }

    public override bool Secure
    {
      get
      {
        return LFSO.Secure;
      }
      set
      {
        LFSO.Secure = value;
      }
    }

    public override LfsoVersion Version
    {
      get
      {
        return LfsoVersion.Lfso81;
      }
    }

    public override int Id
    {
      get
      {
        return LFSO.ID;
      }
    }

    public override string ApplicationName
    {
      get
      {
        // A name set on the connection object takes priority. An empty one falls back to
        // DefaultApplicationName, and if that is empty too, to a fixed literal.
        string name = this.LFSO.ApplicationName;
        if (String.IsNullOrEmpty(name))
        {
          if (String.IsNullOrEmpty(LFConnection.DefaultApplicationName))
          {
            return "Obnevio Workflow";
          }
          return LFConnection.DefaultApplicationName;
        }
        return name;
      }
      set
      {
        this.LFSO.ApplicationName = value;
      }
    }

    private LFSO81Lib.ILFConnection LFSO
    {
      get
      {
        return (LFSO81Lib.ILFConnection)this.BackingObject;
      }
    }

    #endregion

    #region methods

    public override void Login()
    {
      // Both the application and database wrappers are disposed when Create returns. Only the
      // database's backing object is passed on to the session.
      using (LFApplication81 application = new LFApplication81(new LFSO81Lib.LFApplicationClass()))
      using (LFDatabase81 database = (LFDatabase81)application.GetDatabaseByName(ConnectionInformation.Server, ConnectionInformation.Repository))
      {
        // With Windows authentication no user name or password is set, so the session is created
        // without explicit credentials.
        if (!ConnectionInformation.WindowsAuthentication)
        {
          this.UserName = ConnectionInformation.User;
          this.SetPassword(ConnectionInformation.password.Decrypt());
        }
        // Reading ApplicationName applies its fallback, so the fallback value is written to the
        // connection object before Create.
        LFSO.ApplicationName = ApplicationName;
        LFSO.Create(((LFSO81Lib.LFDatabase)database.BackingObject));
      }
    }

    public override LFCollection<LFTag> GetAuthorizedTags()
    {
      return new LFCollection81<LFTag>(this.LFSO.GetAuthorizedTags(),
                                       this.Connection);
    }

    public override void SetPassword(string password)
    {
      this.LFSO.Password = password;
    }

    public override bool HasPrivilege(LFPrivilege privilege)
    {
      // ToLFSO81 returns null for a privilege that has no 8.1 equivalent. The method then returns
      // false without querying the server.
      Nullable<LFSO81Lib.Privilege> p = privilege.ToLFSO81();
      return p != null && this.LFSO.get_HasPrivilege(p.Value);
    }

    #endregion

    public override LFDatabase CreateDatabase()
    {
      return new LFDatabase81(this.LFSO.Database, this);
    }

    public override string FindServerName(string repositoryName)
    {
      // Uses a new application object each call and hands the lookup to the shared static
      // FindServerName.
      LFApplication81 LFApplication = new LFApplication81(new LFSO81Lib.LFApplicationClass());
      return LFConnection.FindServerName(LFApplication, repositoryName);
    }

    protected internal override void Terminate()
    {
      LFSO.Terminate();
    }

    protected override LFVersionSupports CreateVersionSupports()
    {
      LFVersionSupports version = new LFVersionSupports();
      // Reports that this version has no LDAP support. Every other flag keeps its
      // LFVersionSupports default.
      version.SupportsLDAP = false;
      return version;
    }

    protected override void OnBackingObjectChanged()
    {
      base.OnBackingObjectChanged();
    }

    protected override string GetServerSerial()
    {
      return ((LFSO81Lib.ILFDatabase)this.LFSO.Database).Server.Serial;
    }

    public override LFServerInformation ServerInformation
    {
      get
      {
        LFSO81Lib.ILFDatabase db = this.LFSO.Database;
        LFSO81Lib.ILFServer server = db.Server;

        LFLicenseRegime regime = LFLicenseRegime.Unknown;
        // Any license regime other than Avante, Classic or Rio leaves the value as Unknown.
        switch (server.LicenseRegime)
        {
          case LFSO81Lib.License_Regime.License_Regime_Avante:
            regime = LFLicenseRegime.Avante;
            break;
          case LFSO81Lib.License_Regime.License_Regime_Classic:
            regime = LFLicenseRegime.Classic;
            break;
          case LFSO81Lib.License_Regime.License_Regime_Rio:
            regime = LFLicenseRegime.Rio;
            break;
        }

        // Ports are set after construction because the constructor takes only version, serial and
        // regime.
        LFServerInformation info = new LFServerInformation(server.Version, server.Serial, regime);
        info.Port = server.ListeningPort;
        info.SecurePort = server.SSLPort;
        return info;
      }
    }

    public override LFDelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, int privMask, bool readOnly)
    {
      // Delegated access tokens are not available on this version, and every call throws.
      throw new NotSupportedException();
    }
  }
}
