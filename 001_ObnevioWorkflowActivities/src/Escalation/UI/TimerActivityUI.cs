using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Escalation.UI
{
  /// <summary>
  /// Designer shape for a timer activity, drawn with a loopback line only while its retry options
  /// say it repeats.
  /// </summary>
  public class TimerActivityUI : LoopingActivityUI
  {
    public TimerActivityUI(ICompositeActivityProxyEx activity)
      : base(activity)
    {
    }

    protected override bool DrawLoopbackLine
    {
      get
      {
        // Any other proxy type, or a timer that does not repeat, gets no loopback line.
        TimerEventActivityProxy activity = this.Activity as TimerEventActivityProxy;
        if (activity != null && activity.RetryOptions.RetryMultipleTimes)
          return true;
        return false;
      }
    }
  }
}
