/*
 * Wraps an entry's security descriptor from the repository layer so that LFEntrySecurity callers
 * can read and change its access rules. Each rule argument is unwrapped to its backing
 * EntryAccessRule before it is passed down, and rule collections are wrapped again in
 * LFAccessRuleCollectionRA with the same connection.
 */
using Lf = Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
	internal class LFEntrySecurityRA : LFEntrySecurity 
    {
		internal LFEntrySecurityRA(Obnevio.RepositoryAccess.EntrySecurity security,  LFConnection connection)
            :base(security, connection){
		}

		/// <summary>
		/// The cast throws if the backing object is not an EntrySecurity.
		/// </summary>
		protected Lf.EntrySecurity Info
		{
			get { return (Lf.EntrySecurity)this.BackingObject; }
		}

		#region LFEntrySecurity


        public override LFAccessRuleCollection GetAccessRules()
        {
            return new LFAccessRuleCollectionRA(Info.GetAccessRules(), this.Connection);
        }

        public override LFAccessRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited)
        {
            return new LFAccessRuleCollectionRA(Info.GetAccessRules(includeExplicit, includeInherited), this.Connection);
		}

		public override void RemoveAccessRule(LFEntryAccessRule rule)
		{
			// The "as" cast gives null for a rule whose backing object is not an EntryAccessRule,
			// and that null is passed on to the repository call.
			Info.RemoveAccessRule(((LFObject)rule).BackingObject as Lf.EntryAccessRule);
		}

		public override void RemoveAccessRuleAll(LFEntryAccessRule rule)
		{
			Info.RemoveAccessRuleAll(((LFObject)rule).BackingObject as Lf.EntryAccessRule);
        }

		public override void ResetAccessRule(LFEntryAccessRule rule)
		{
			Info.ResetAccessRule(((LFObject)rule).BackingObject as Lf.EntryAccessRule);
		}

        public override void RemoveAccessRuleSpecific(LFEntryAccessRule rule)
        {
            Info.RemoveAccessRuleSpecific(((LFObject)rule).BackingObject as Lf.EntryAccessRule);
        }

        /// <summary>
        /// Passes the descriptor's current protection state back in, so only the
        /// inheritance-preservation choice is supplied by the caller.
        /// </summary>
        public override void SetAccessRuleProtection(bool preserveInheritance)
        {
            SetAccessRuleProtection(this.Info.AreAccessRulesProtected, preserveInheritance);
        }

        public override void SetAccessRuleProtection(bool isProtected, bool preserveInheritance)
        {
            Info.SetAccessRuleProtection(isProtected, preserveInheritance);
        }

        public override void SetAccessRule(LFEntryAccessRule rule)
        {
            Info.SetAccessRule(((LFObject)rule).BackingObject as Lf.EntryAccessRule);
        }

        public override void AddAccessRule(LFEntryAccessRule rule)
        {
            Info.AddAccessRule(((LFObject)rule).BackingObject as Lf.EntryAccessRule);
        }

        #endregion
    }
}
