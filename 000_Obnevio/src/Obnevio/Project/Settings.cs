using System;
using System.Collections.Generic;

namespace Obnevio.Project
{
    /// <summary>Named values of a part of the application, kept while it runs; sections by name below them.</summary>
    public class Settings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly Dictionary<string, Settings> sections = new Dictionary<string, Settings>(StringComparer.Ordinal);

        /// <summary>The section of the name, made empty on first use.</summary>
        public Settings this[string section]
        {
            get
            {
                Settings settings;
                if (!this.sections.TryGetValue(section, out settings))
                    this.sections.Add(section, settings = new Settings());
                return settings;
            }
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            object value;
            return this.values.TryGetValue(name, out value) && value is T ? (T)value : defaultValue;
        }

        public void SetValue(string name, object value)
        {
            this.values[name] = value;
        }
    }
}
