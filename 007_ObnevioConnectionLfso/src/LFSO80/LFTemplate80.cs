using System.Collections.Generic;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    /// <summary>
    /// Adapts an LFSO80Lib template to LFTemplate, exposing its fields by index and by enumeration,
    /// each wrapped in a new LFTemplateField80 on access.
    /// </summary>
    internal sealed class LFTemplate80 : LFTemplate
    {
        public LFTemplate80(ILFTemplate template, LFConnection conn)
            :base(template, conn)
        {
        }

        private ILFTemplate LFSO
        {
            get { return (ILFTemplate)BackingObject; }
        }

        public override int Count
        {
            get { return LFSO.Count; }
        }

        public override string Description
        {
            get { return LFSO.Description; }
            set { LFSO.Description = value; }
        }

        public override int ID
        {
            get { return LFSO.ID; }
        }

        public override string Name
        {
            get { return LFSO.Name; }
            set { LFSO.Name = value; }
        }

        public override LFTemplateField this[int index]
        {
            // Index range and base are whatever the COM collection accepts; an item that is not a
            // template field fails the cast.
            get { return new LFTemplateField80((ILFTemplateField)LFSO[index], Connection); }
        }

        public override IEnumerator<LFTemplateField> GetEnumerator()
        {
            // Items come from the COM enumerator as object and are cast one at a time, so a bad
            // item throws only when it is reached.
            foreach (object field in LFSO)
            {
                yield return new LFTemplateField80((ILFTemplateField)field, Connection);
            }
        }
    }

}
