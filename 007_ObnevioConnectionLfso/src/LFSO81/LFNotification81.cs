/*
 * Adapts an LFSO81 notification, as returned by LFNotificationManager81.WaitGetNotification,
 * exposing its sequence number and the activity it carries.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFNotification81 : LFNotification
    {
        #region Constructors

        public LFNotification81(LFSO81Lib.ILFNotification notification, LFConnection conn)
            : base(notification, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFNotification LFSO
        {
            get { return (LFSO81Lib.ILFNotification)this.BackingObject; }
        }

        public override LFActivity Activity
        {
            // The backing activity is cast to the LFSO81 activity interface and passed to
            // LFActivity81.CreateActivity, which builds a new wrapper on every read.
            get { return LFActivity81.CreateActivity((LFSO81Lib.ILFActivity)this.LFSO.Activity, this.Connection); }
        }

        public override long SequenceNumber
        {
            get { return this.LFSO.SequenceNumber; }
        }

        #endregion Properties
    }
}
