using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.Project.CommandManager
{
    /// <summary>The keys assigned to commands, by command ID; applied to the registered commands.</summary>
    public class CommandKeyMap
    {
        private readonly Dictionary<string, Keys> keys = new Dictionary<string, Keys>(StringComparer.Ordinal);
        private readonly Dictionary<string, Keys> alternateKeys = new Dictionary<string, Keys>(StringComparer.Ordinal);

        public void AssignKey(string commandId, Keys key)
        {
            this.AssignKey(commandId, key, true);
        }

        /// <summary>Assigns the key to the command, taking it from any other; a key that is not primary runs the command without being shown.</summary>
        public void AssignKey(string commandId, Keys key, bool primary)
        {
            foreach (Dictionary<string, Keys> map in new[] { this.keys, this.alternateKeys })
                foreach (KeyValuePair<string, Keys> pair in new List<KeyValuePair<string, Keys>>(map))
                    if (pair.Value == key)
                        map.Remove(pair.Key);
            (primary ? this.keys : this.alternateKeys)[commandId] = key;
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
            {
                command.ShortcutKeys = this.GetKey(command.ID);
                Keys alternate;
                command.AlternateShortcutKeys = this.alternateKeys.TryGetValue(command.ID, out alternate) ? alternate : Keys.None;
            }
        }
    }
}
