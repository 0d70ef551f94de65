using System;
using Microsoft.Win32;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Offers an activity in the designer unless the designer's options key (current user, then machine)
    /// holds "0" under the activity type's name; Publishable = false keeps its proxy from being published.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegistryDesignerVisibleAttribute : DesignerVisibleAttribute
    {
        private readonly Type activityType;

        public RegistryDesignerVisibleAttribute(Type activityType) : base(true)
        {
            this.activityType = activityType;
        }

        public bool Publishable { get; set; } = true;

        public override bool Visible
        {
            get
            {
                foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
                {
                    using (RegistryKey key = root.OpenSubKey(@"Software\Obnevio\Workflow\Options", false))
                    {
                        if (key != null && Convert.ToString(key.GetValue(this.activityType.Name)) == "0")
                            return false;
                    }
                }
                return true;
            }
        }
    }
}
