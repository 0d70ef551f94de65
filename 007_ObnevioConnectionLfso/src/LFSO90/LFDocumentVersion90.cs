using System;
using System.Collections.Generic;
using System.Security.Principal;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFDocumentVersion90 : LFDocumentVersion
    {
        internal LFDocumentVersion90(LFSO90Lib.LFDocumentVersion version, LFConnection connection)
            : base(version, connection)
        {
        }

        public override string Comment
        {
            get { return this.DocVersion.Comment; }
        }

        public override DateTime CreateDate
        {
            get
            {
                DateTime d = this.DocVersion.CreateDate;
                // The underlying date is treated as UTC, as CreateDateUtc below shows. This
                // converts it to local time.
                return d.ToLocalTime();
            }
        }

        public override DateTime CreateDateUtc
        {
            get { return this.DocVersion.CreateDate; }
        }

        public override string Creator
        {
            get { return this.DocVersion.CreatorName; }
        }

        public override int Version
        {
            get { return this.DocVersion.VersionNumber; }
        }

        public override SecurityIdentifier CreatorSid
        {
            // Builds a SecurityIdentifier from the SID value that the COM version object returns.
            get { return new SecurityIdentifier(this.DocVersion.CreatorSID); }
        }

        public override ICollection<string> Labels
        {
            get
            {
                List<string> labels = new List<string>();
                ILFCollection labelCollection = this.DocVersion.Labels;

                // The COM collection is 1-based, so the loop runs from 1 to Count inclusive.
                for (int i = 1; i <= labelCollection.Count; i++)
                {
                    string label = Convert.ToString(labelCollection[i]);
                    labels.Add(label);
                }

                return labels;
            }
        }

        public override LFDocumentDifferenceReport ChangeReport
        {
            get
            {
                // This implementation never provides a difference report.
                return null;
            }
        }

        private ILFDocumentVersion DocVersion
        {
            get { return (ILFDocumentVersion)this.BackingObject; }
        }
    }
}
