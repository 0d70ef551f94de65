/*
 * Input modes; Custom is 0, the default, though Point is listed first.
 */
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Geolocation
{
    public enum InputMode
    {
        [SRDisplayName("GeolocationInputModePoint")]
        Point = 1,
        [SRDisplayName("GeolocationInputModeCustom")]
        Custom = 0
    }
}
