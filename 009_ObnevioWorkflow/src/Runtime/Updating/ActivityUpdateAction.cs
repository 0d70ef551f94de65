/*
 * Pairs an activity from an old workflow definition with its counterpart in a new one, along with
 * their positions, so an update can decide whether to keep the old activity or use the new one.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.IO;

namespace Obnevio.Workflow.Runtime.Updating
{
    public class ActivityUpdateAction
    {
        public int? OldIndex
        {
            get;
            set;
        }
        public int? NewIndex
        {
            get;
            set;
        }
        public Activity OldActivity
        {
            get;
            set;
        }
        public Activity NewActivity
        {
            get;
            set;
        }

        public bool IsSameType(Activity newActivity)
        {
            // Compares full assembly-qualified type names, so the same type name from a different
            // assembly or version does not match; returns false when there is no old activity.
            return OldActivity != null && OldActivity.GetType().AssemblyQualifiedName == newActivity.GetType().AssemblyQualifiedName;
        }

        internal Activity Update()
        {
            // The old activity is kept whenever one exists, otherwise the new one is used.
            return this.OldActivity ?? this.NewActivity;
        }

        private byte[] SaveActivity(Activity activity)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                activity.Save(stream);
                return stream.ToArray();
            }
        }

        public class ActionComparer : IComparer<ActivityUpdateAction>
        {
            public int Compare(ActivityUpdateAction x, ActivityUpdateAction y)
            {
                // Orders actions by their new position; an action whose NewIndex is null makes
                // .Value throw InvalidOperationException.
                return x.NewIndex.Value.CompareTo(y.NewIndex.Value);
            }
        }
    }
}
