using System;
using System.Reflection;
using System.Windows.Forms;

namespace Obnevio.UI
{
    internal static class ControlUtil
    {
        private static readonly PropertyInfo monoVisible = typeof(Control).GetProperty("VisibleInternal", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo netState = typeof(Control).GetMethod("GetState", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(int) }, null);

        /// <summary>
        /// Whether the control itself is set visible, whatever its parents are: Visible reads false
        /// for every child of a form that is not shown yet, which layouts must not take for hidden.
        /// </summary>
        public static bool IsVisibleSet(Control c)
        {
            if (c.Visible) return true;
            if (monoVisible != null) return (bool)monoVisible.GetValue(c, null);
            if (netState != null) return (bool)netState.Invoke(c, new object[] { 2 });
            return false;
        }
    }
}
