using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.ComponentModel
{
    public static class StringExtensions
    {
        /// <summary>
        /// A name that none of <paramref name="existingNames"/> equals: <paramref name="name"/> itself if it is free
        /// (and <paramref name="keepIfUnique"/>), else the name followed (after a space, if <paramref name="withSpace"/>)
        /// by the smallest free number from 2 (or 1): "Token", "Token 2", "Token 3".
        /// </summary>
        public static string Uniquify(this string name, IEnumerable<string> existingNames, bool keepIfUnique, bool withSpace, bool startAtTwo, StringComparison comparison)
        {
            List<string> names = existingNames.ToList();
            Func<string, bool> taken = candidate => names.Any(existing => string.Equals(existing, candidate, comparison));
            if (keepIfUnique && !taken(name))
                return name;
            for (int number = startAtTwo ? 2 : 1; ; number++)
            {
                string candidate = name + (withSpace ? " " : string.Empty) + number;
                if (!taken(candidate))
                    return candidate;
            }
        }
    }
}
