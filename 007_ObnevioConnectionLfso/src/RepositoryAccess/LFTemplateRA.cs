/*
 * Wraps a repository TemplateInfo as an LFTemplate. The Name and Description setters save the
 * template at once. Field access wraps each FieldInfo from Info.Fields in a new LFTemplateFieldRA.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    /// <summary>Represents a template object.</summary>
    /// <seealso cref="Obnevio.Connection.Lfso.LFTemplate" />
    internal class LFTemplateRA : LFTemplate
    {

        internal LFTemplateRA(TemplateInfo template, LFConnection connection)
            : base(template, connection)
        {

        }

        public override int Count
        {
            get { return Info.FieldCount; }
        }



        public override string Description
        {
            get
            {
                return Info.Description;
            }
            set
            {
                Info.Description = value;
                // Saved immediately, so each assignment is a separate repository write.
                Info.Save();
            }
        }

        public override int ID
        {
            get { return Info.Id; }
        }

        public override string Name
        {
            get
            {
                return Info.Name;
            }
            set
            {
                Info.Name = value;
                Info.Save();
            }
        }

        private TemplateInfo Info
        {
            get
            {
                return (TemplateInfo)BackingObject;
            }
        }

        public override LFTemplateField this[int index]
        {
            get
            {
                // The index is 1-based: this[1] wraps Fields[0], and a new wrapper is returned on
                // each read.
                return new LFTemplateFieldRA(Info.Fields[index - 1], this.Connection);
            }
        }

        public override IEnumerator<LFTemplateField> GetEnumerator()
        {
            // The Fields array is read once up front, and each step yields a new wrapper.
            FieldInfo[] fieldInfos = Info.Fields;
            foreach (FieldInfo item in fieldInfos)
            {
                LFTemplateField returnValue = new LFTemplateFieldRA(item, this.Connection);
                yield return returnValue;
            }
        }
    }
}
