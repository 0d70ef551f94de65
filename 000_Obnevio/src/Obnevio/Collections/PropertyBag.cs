using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Collections
{
    /// <summary>Named values kept for one evaluation (state that conditions fill and read).</summary>
    [Serializable]
    public class PropertyBag : Dictionary<string, object>
    {
        public PropertyBag()
        {
        }

        protected PropertyBag(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
