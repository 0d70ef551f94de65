/*
 * Presents a backing list of repository info objects as an LFCollection of connection-level
 * wrappers. Enumeration goes through LFCollectionEnumeratorRA, which converts each element when it
 * is read.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal sealed class LFCollectionRA<T, Y>:LFCollection<T>
    {

        #region Constructors (3)

        internal LFCollectionRA(IList<Y> backingObject, LFConnection connection)
            :base(backingObject, connection)
        {
        }

        internal LFCollectionRA(IList<Y> backingObject)
            :base(backingObject)
        {
        }

        /// <summary>
        /// The reader is read to its end right away into a List, so Count is known and the
        /// collection can be enumerated more than once.
        /// </summary>
        internal LFCollectionRA(ObnevioObjectReader<Y> backingObject, LFConnection connection)
            :this(new List<Y>(backingObject), connection)
        {
        }

        #endregion Constructors

        #region Properties (1)

        public override int? Count
        {
            get 
            {
                if (BackingObject is IList<Y>)
                    return ((IList<Y>)BackingObject).Count;
                else if (BackingObject is System.Collections.CollectionBase)
                    return ((System.Collections.CollectionBase)BackingObject).Count;                    

                // Count is null when the backing object is neither an IList<Y> nor a
                // CollectionBase.
                return null;               
            }
        }
        #endregion Properties

        #region Methods (1)

        public override IEnumerator<T> GetEnumerator()
        {
            return new LFCollectionEnumeratorRA<T, Y>((IList<Y>)BackingObject, Connection);
        }
        #endregion Methods
    }
}
