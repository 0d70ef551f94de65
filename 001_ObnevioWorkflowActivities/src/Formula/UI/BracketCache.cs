/*
 * A Dictionary subclass whose Query method only reports key presence.
 */
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Formula.UI {
  public class BracketCache<TKey, TVal> : Dictionary<TKey, TVal> {
    /// <summary>
    /// Returns ContainsKey's result without fetching the value; a null key throws
    /// ArgumentNullException.
    /// </summary>
    public bool Query(TKey key) {
      return ContainsKey(key);
    }
  }
}
