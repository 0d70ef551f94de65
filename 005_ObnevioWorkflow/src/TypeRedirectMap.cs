namespace Obnevio.Workflow
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This class is an invalidation for a mapping of loading legacy parameters.
    /// </summary>
    public sealed class TypeRedirectMap
    {
        /// <summary>
        /// A local copy of the map to use it.
        /// </summary>
        private Dictionary<string, string> map = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the TypeRedirectMap class. Or throws an error.
        /// </summary>
        /// <param name="file">A string type.</param>
        public TypeRedirectMap(string file)
        {
            string legacy = string.Empty;
            string replacement = string.Empty;

            // Lines split only on Environment.NewLine, so text using other line breaks stays one
            // line. A null file throws.
            foreach (string line in file.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
            {
                // A blank line, or any line after a complete pair, closes the pending pair. A
                // non-blank closing line becomes the next legacy name. For example "A, B, C, D"
                // gives A→B and C→D.
                if (string.IsNullOrEmpty(line) || !string.IsNullOrEmpty(replacement))
                {
                    // The indexer overwrites, so a repeated legacy name keeps its last
                    // replacement.
                    this.map[legacy] = replacement;
                    legacy = string.Empty;
                    replacement = string.Empty;
                    if (!string.IsNullOrEmpty(line))
                    {
                        legacy = line;
                    }

                    continue;
                }
                else if (string.IsNullOrEmpty(legacy))
                {
                    legacy = line;
                    continue;
                }
                else
                {
                    replacement = line;
                }
            }

            // Flushes the last pair. A legacy line with no replacement line maps to an empty
            // string.
            if (!string.IsNullOrEmpty(legacy))
            {
                this.map[legacy] = replacement;
                legacy = string.Empty;
                replacement = string.Empty;
            }
        }

        /// <summary>
        /// This method will add or update a type in the dictionary.
        /// </summary>
        /// <param name="legacyType">Type: A string. The type to replace.</param>
        /// <param name="newType">Type: A string. The type to replace it with.</param>
        public void SetType(string legacyType, string newType)
        {
            // Adds a new entry or overwrites an existing one. A null legacyType throws.
            this.map[legacyType] = newType;
        }

        /// <summary>
        /// This method attempt to map your type to the any that are defined in the dictionary.
        /// This method is different from the GetInverseMapping method because it does not read the dictionary as a
        /// Side list but as a matched list. So This method does not query for Multiple type = oldType
        /// </summary>
        /// <param name="type">Type: A string. The string match.</param>
        /// <returns>A string matching the type.</returns>
        public string ResolveType(string type)
        {
            string result;
            // Unmapped types come back unchanged. A null type throws.
            if (!this.map.TryGetValue(type, out result))
            {
                result = type;
            }

            return result;
        }

        /// <summary>Gets the items as a side list matching and multiple types.</summary>
        /// <returns>
        /// A Dictionary of strings and a string array.
        /// This method gives a list of new types as the dictionary key and a string array as all the types associated
        /// with that key.
        /// </returns>
        public Dictionary<string, string[]> GetInverseMapping()
        {
            Dictionary<string, string[]> inverse = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, string> kvp in this.map)
            {
                // Groups legacy names by their replacement, so {A→X, B→X} yields X→[A, B]. Order
                // follows dictionary enumeration.
                if (!inverse.ContainsKey(kvp.Value))
                {
                    inverse.Add(kvp.Value, new string[] { kvp.Key });
                }
                else
                {
                    // Arrays are fixed-size, so each extra legacy name rebuilds the array one
                    // longer.
                    List<string> existing = new List<string>(inverse[kvp.Value]);
                    existing.Add(kvp.Key);
                    inverse[kvp.Value] = existing.ToArray();
                }
            }

            return inverse;
        }
    }
}
