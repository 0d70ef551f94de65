/*
 * Enumerates a list of repository info objects as connection-level wrappers of type T. Each
 * MoveNext reads the next element by index and converts it according to its runtime type, so a
 * fresh wrapper is built on every pass. The connection given at construction is handed to every
 * wrapper it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFCollectionEnumeratorRA<T,Y> : IEnumerator<T>
    {
        #region Fields (4)

        IList<Y> collection;
        LFConnection connection;
        T current;
        /// <summary>
        /// Index of the next element to read, not of Current; after the first MoveNext it is 1.
        /// </summary>
        int currentIndex = 0;

        #endregion Fields

        #region Constructors (1)


        public LFCollectionEnumeratorRA(IList<Y> collection, LFConnection connection)
        {
            this.collection = collection;
            this.connection = connection;
            this.current = default(T);
        } 
        #endregion Constructors

        #region Properties (2)

        public T Current
        {
            get { return current; }
        }

        Object IEnumerator.Current
        {
            get { return current; }
        }
        #endregion Properties

        #region Methods (4)


        /// <summary>
        /// Holds no resources of its own, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
            
        }

        public bool MoveNext()
        {
            // A null list behaves as an empty one: MoveNext returns false at once and Current
            // stays default(T).
            if (collection == null)
                return false;
            if (currentIndex < collection.Count)
            {
                // The converted object is cast to T, so the list's element type must convert to a
                // wrapper assignable to T, or this throws InvalidCastException.
                current = (T)ConvertObject(collection[currentIndex]);
                currentIndex++;
                return true;
            }
            return false;
        }

        private object ConvertObject(object obj)
        {
            // Tests run in order and the first match wins; an AccountInfo is first turned into its
            // TrusteeInfo and then wrapped as a trustee.
            if(obj is EntryInfo)
                return LFEntryRA.CreateLFEntry((EntryInfo)obj, connection);
            else if(obj is TrusteeInfo)
                return LFSecurableTrusteeRA.CreateTrustee((TrusteeInfo)obj, connection);
            else if (obj is AccountInfo)
                return LFSecurableTrusteeRA.CreateTrustee(((AccountInfo)obj).GetTrusteeInfo(), connection);
            else if (obj is TagInfo)
                return new LFTagRA((TagInfo)obj, connection);
            else if (obj is FieldInfo)
                return new LFTemplateFieldRA((FieldInfo)obj, connection);
            else if (obj is TemplateInfo)
                return new LFTemplateRA((TemplateInfo)obj, connection);
            else if (obj is VolumeInfo)
                return new LFVolumeRA((VolumeInfo)obj, connection);
            else if (obj is EntryLinkTypeInfo)
                return new LFLinkTypeRA((EntryLinkTypeInfo)obj, connection);
            else if (obj is EntryLinkInfo)
                return new LFEntryLinkRA((EntryLinkInfo)obj, connection);
            else if (obj is StampInfo)
                return new LFCommonStampRA((StampInfo)obj, connection);
            
            // Any element type not matched above ends enumeration with an ArgumentException.
            throw new ArgumentException(Properties.Resources.BadLFSOType);      
        }
            
        public void Reset()
        {
            currentIndex = 0;
            // After Reset, Current reads default(T) until the next MoveNext.
            current = default(T);           
        }

        #endregion Methods
    }
}
