/*
 * Adapts a repository template to the LFTemplate contract by forwarding reads to the TemplateInfo
 * held as the backing object. Unlike the field wrapper, the Description and Name setters save the
 * template immediately. Fields are exposed as new LFTemplateFieldRA wrappers built on each access,
 * either through a one-based indexer or through an enumerator.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFTemplateRA : LFTemplate
    {
        #region Fields

        #region Properties

        private TemplateInfo Info
        {
            get { return (TemplateInfo)this.BackingObject; }
        }

        internal LFTemplateRA(TemplateInfo template, LFConnection connection)
            : base(template, connection)
        {
        }

        #endregion Properties

        #endregion Fields

        #region LFRepositoryElement

        public override int Count
        {
            get { return this.Info.FieldCount; }
        }

        public override string Description
        {
            get { return Info.Description; }
            set
            {
                Info.Description = value;
                Info.Save();
            }
        }

        public override int ID
        {
            get { return Info.Id; }
        }

        public override string Name
        {
            get { return Info.Name; }
            set
            {
                Info.Name = value;
                Info.Save();
            }
        }

        /// <summary>
        /// Returns -1 when the template has no field with that name, instead of asking the template
        /// for a group id.
        /// </summary>
        public override int GetFieldGroupId(string name)
        {
            return Info.ContainsField(name) ? Info.GetFieldGroupId(name) : -1;
        }

        #endregion LFRepositoryElement

        #region LFTemplate

        public override LFTemplateField this[int index]
        {
            // One-based: index 1 returns Fields[0]. Each call builds a new wrapper, so unsaved
            // edits made on one wrapper are not seen by another.
            get { return new LFTemplateFieldRA(Info.Fields[index - 1], this.Connection); }
        }

        /// <summary>
        /// Iterator method: wrappers are created one per field, only as the caller advances.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<LFTemplateField> GetEnumerator()
        {
            foreach (FieldInfo field in Info.Fields)
            {
                yield return new LFTemplateFieldRA(field, this.Connection);
            }
        }

        #endregion LFTemplate
    }
}
