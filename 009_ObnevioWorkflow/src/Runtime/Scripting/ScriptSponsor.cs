using System;
using System.Runtime.Remoting.Lifetime;

namespace Obnevio.Workflow.Runtime.Scripting
{
  /// <summary>
  /// Used by <see cref="ScriptInvoker"/> to control when the object should unregister with the 
  /// Remoted Lease Manager.
  /// </summary>
  class ScriptSponsor : MarshalByRefObject, ISponsor
  {
    public bool ContinueSponsoring { get; set; }
    public DateTime EndOfLife { get; set; }
    public TimeSpan Renewal(ILease lease)
    {
      if (ContinueSponsoring)
      {
        // While sponsoring, each renewal extends the lease by its initial length; zero lets it
        // expire.
        return lease.InitialLeaseTime;
      }

      return TimeSpan.Zero;
    }

    public void SetEOL()
    {
      ContinueSponsoring = false;
      // Marks a point 30 seconds from now; renewal itself depends only on ContinueSponsoring.
      this.EndOfLife = DateTime.UtcNow.AddSeconds(30);
    }
  }
}
