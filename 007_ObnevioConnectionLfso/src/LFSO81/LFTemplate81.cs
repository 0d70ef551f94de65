using System.Collections.Generic;
using LFSO81Lib;
using System.Collections;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Wraps an 8.1 template definition; its fields are wrapped on access.
    /// </summary>
    internal sealed class LFTemplate81 : LFTemplate
    {
        public LFTemplate81(LFSO81Lib.ILFTemplate template, LFConnection conn)
            : base(template, conn)
        { }

        ///Get native interface
        private LFSO81Lib.ILFTemplate LFSO
        {
            get { return (LFSO81Lib.ILFTemplate)BackingObject; }
        }
        /// <summary>
        /// Represents the number of fields in the template definition.
        /// </summary>
        public override int Count
        {
            get { return LFSO.Count; }
        }
        /// <summary>
        /// Represents a detailed description of the template definition.
        /// </summary>
        public override string Description
        {
            get { return LFSO.Description; }
            set { LFSO.Description = value; }
        }
        /// <summary>
        /// Represents the unique identifier for the template definition.
        /// </summary>
        public override int ID
        {
            get { return LFSO.ID; }
        }
        /// <summary>
        /// Represents the name that identifies the template definition.
        /// </summary>
        public override string Name
        {
            get { return LFSO.Name; }
            set { LFSO.Name = value; }
        }
        /// <summary>
        /// Returns the template field at the specified index.
        /// </summary>
        public override LFTemplateField this[int index]
        {
            get
            {
                // Each call builds a new field wrapper, so indexed reads do not return cached
                // instances.
                return new LFTemplateField81((LFSO81Lib.ILFTemplateField)LFSO[index],this.Connection);
            }
        }
        /// <summary>
        /// Enumerates all the fields in the specified template definition.
        /// </summary>
        public override IEnumerator<LFTemplateField> GetEnumerator()
        {
            // The native collection yields plain objects, so each one is cast to a template field
            // before it is wrapped.
            foreach (object tfield in LFSO)
            {
                yield return new LFTemplateField81((LFSO81Lib.ILFTemplateField)tfield, Connection);
            }
        }
    }
}
