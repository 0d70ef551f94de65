/*
 * Adapts an LFSO82 create-entry activity record to the LFCreateEntryActivity base type. Each value
 * is read from the wrapped COM object on demand, and library-specific values such as the entry
 * object and its entry type are converted into the connection's own types. Type is fixed to
 * CreateEntry and IsLocked is always null, so neither of them touches the COM object.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Defines a Obnevio Create Entry Activity Record.
    /// </summary>
    sealed internal class LFCreateEntryActivity82 : LFCreateEntryActivity
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="create">The masked COM object</param>
        /// <param name="conn">Pointer to parent LFConnection.</param>
        public LFCreateEntryActivity82(LFSO82Lib.ILFCreateEntryActivity create, LFConnection conn) : base(create, conn) { }

        #endregion Constructor

        #region Properties

        private LFSO82Lib.ILFCreateEntryActivity LFSO
        {
            get { return (LFSO82Lib.ILFCreateEntryActivity)BackingObject; }
        }

        public override ILFEntry Entry
        {
            // Calls LFEntry82.CreateLFEntry on every read and passes this object's Connection, so
            // the returned entry wrapper belongs to the same connection.
            get { return LFEntry82.CreateLFEntry((LFSO82Lib.ILFEntry)(LFSO.Entry), Connection); }
        }
        public override bool? IsLocked
        {
            // Returns null rather than false without consulting the COM object, so callers can
            // tell "not reported" apart from "unlocked".
            get { return null; }
        }
        public override string EntryGUID
        {
            get { return LFSO.EntryGUID; }
        }
        public override int EntryId
        {
            get { return LFSO.EntryID; }
        }
        public override string EntryPath
        {
            get { return LFSO.EntryPath; }
        }
        public override LFEntryType EntryType
        {
            get { return Enum82.ParseEntryType(LFSO.EntryType); }
        }
        public override long SequenceNumber
        {
            get { return LFSO.SequenceNumber; }
        }
        public override string SID
        {
            get { return LFSO.SID; }
        }
        public override LFActivityType Type
        {
            get { return LFActivityType.CreateEntry; }
        }
        public override string UserName
        {
            get { return LFSO.UserName; }
        }
        #endregion Properties
    }
}
