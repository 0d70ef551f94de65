using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.UI
{
    /// <summary>Values of the designer's options kept by name (see <see cref="WFSettings.DebugOptions"/>).</summary>
    public class WFSettingsCollection
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);

        /// <summary>The value of the name; setting one adds or replaces it.</summary>
        public object this[string name]
        {
            get { return this.values[name]; }
            set { this.values[name] = value; }
        }

        public bool ContainsSetting(string name)
        {
            return this.values.ContainsKey(name);
        }

        public void Remove(string name)
        {
            this.values.Remove(name);
        }
    }
}
