using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.Project.CommandManager
{
    /// <summary>The keys assigned to commands, by command ID; applied to the registered commands.</summary>
    public class CommandKeyMap
    {
        private readonly Dictionary<string, Keys> keys = new Dictionary<string, Keys>(StringComparer.Ordinal);

        public void AssignKey(string commandId, Keys key)
        {
            foreach (KeyValuePair<string, Keys> pair in new List<KeyValuePair<string, Keys>>(this.keys))
                if (pair.Value == key)
                    this.keys.Remove(pair.Key);
            this.keys[commandId] = key;
        }

        public Keys GetKey(string commandId)
        {
            Keys key;
            return this.keys.TryGetValue(commandId, out key) ? key : Keys.None;
        }

        /// <summary>Gives each registered command the key assigned to its ID.</summary>
        public void Apply(CommandCollection commands)
        {
            foreach (Command command in commands)
                command.ShortcutKeys = this.GetKey(command.ID);
        }
    }
}
