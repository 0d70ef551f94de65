namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// An activity that records errors, warnings and data in its instance's tracking, for the
    /// controllers that run inside it.
    /// </summary>
    public interface IActivityTracking
    {
        void TrackError(object value);

        void TrackWarning(object value);

        void TrackData(string trackingKey, object value);
    }
}
