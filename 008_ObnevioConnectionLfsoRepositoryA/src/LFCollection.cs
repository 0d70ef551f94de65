/*
 * These types turn lists of repository-access records into connection-layer wrappers, converting
 * each item only as it is enumerated. LFCollectionRA always ends up holding a list: a reader is
 * drained and a CollectionBase is copied into a List at construction. GetEnumerator hands that
 * list to LFCollectionEnumeratorRA, whose MoveNext converts the next item through ConvertObject by
 * matching its runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
  internal class LFCollectionEnumeratorRA<T, Y> : System.Collections.Generic.IEnumerator<T>
  {
    private IList<Y> collection;
    private LFConnection connection;
    /// <summary>
    /// The index starts at the default of 0 and is advanced only by MoveNext.
    /// </summary>
    private int currentIndex;
    private T current;

    public LFCollectionEnumeratorRA(IList<Y> collection, LFConnection connection)
    {
      this.collection = collection;
      this.connection = connection;
      current = default(T);
    }

    public T Current
    {
      get
      {
        return current;
      }
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        return current;
      }
    }

    public void Dispose()
    {
      //no-op
    }

    public bool MoveNext()
    {
      // A null list enumerates as empty instead of throwing.
      if (collection == null)
        return false;
      if (currentIndex < collection.Count)
      {
        // Conversion runs on every MoveNext, so enumerating the same collection twice creates new
        // wrapper objects each time.
        current = (T)this.ConvertObject(collection[currentIndex]);
        currentIndex++;
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// The checks run in order and the first match wins. An item that is already an
    /// LFX509Certificate is returned unchanged, which lets a list of existing wrappers be
    /// enumerated. Any unmatched type throws ArgumentException.
    /// </summary>
    private object ConvertObject(object obj)
    {
      if (obj is EntryInfo)
        return LFEntryRA.CreateLFEntry((EntryInfo)obj, connection);
      if (obj is TrusteeInfo)
        return LFSecurableTrusteeRA.CreateTrustee((TrusteeInfo)obj, connection);
      if (obj is AccountInfo)
        return LFSecurableTrusteeRA.CreateTrustee((AccountInfo)obj, connection);
      if (obj is TagInfo)
        return new LFTagRA((TagInfo)obj, connection);
      if (obj is FieldInfo)
        return new LFTemplateFieldRA((FieldInfo)obj, connection);
      if (obj is TemplateInfo)
        return new LFTemplateRA((TemplateInfo)obj, connection);
      if (obj is VolumeInfo)
        return new LFVolumeRA((VolumeInfo)obj, connection);
      if (obj is EntryLinkTypeInfo)
        return new LFLinkTypeRA((EntryLinkTypeInfo)obj, connection);
      if (obj is EntryLinkInfo)
        return new LFEntryLinkRA((EntryLinkInfo)obj, connection);
      if (obj is StampInfo)
        return new LFCommonStampRA((StampInfo)obj, connection);
      if (obj is RepositoryRegistration)
        return new LFApplicationRA.LimitedDatabase((RepositoryRegistration)obj, connection);
      if (obj is LFX509Certificate)
        return obj;
      if (obj is LfX509Certificate)
        return new LFX509CertificateRA((LfX509Certificate)obj, connection);
      if(obj is DocumentSignatureInfo)
        return new LFDocumentSignatureRA((DocumentSignatureInfo)obj, connection);
      if (obj is BusinessProcessInfo)
        return new LFBusinessProcessRA((BusinessProcessInfo)obj, connection);
      if(obj is BusinessProcessEntityInfo)
        return new LFBusinessProcessEntityRA((BusinessProcessEntityInfo)obj, connection);
      if(obj is ObnevioErrorObject)
        return new LFErrorObjectRA((ObnevioErrorObject)obj, connection);
      if(obj is DocumentVersion)
        return new LFDocumentVersionRA((DocumentVersion)obj, connection);
      throw new ArgumentException(Resources.BadLFSOType);
    }

    public void Reset()
    {
      currentIndex = 0;
      // Resetting the index lets the enumerator replay the list from its first item.
      current = default(T);
    }
  }

  internal sealed class LFCollectionRA<T, Y> : LFCollection<T>
  {
    internal LFCollectionRA(IList<Y> backingObject, LFConnection connection)
      : base(backingObject, connection) { }
    /// <summary>
    /// Each element is cast to Y while it is copied, so an element of another type throws
    /// InvalidCastException during construction.
    /// </summary>
    internal LFCollectionRA(System.Collections.CollectionBase backingObject, LFConnection connection)
      : base(CreateList<Y>(backingObject), connection) { }
    /// <summary>
    /// Draining the reader into a List here lets callers dispose the reader as soon as the
    /// constructor returns, as the using blocks in the business-process database do.
    /// </summary>
    internal LFCollectionRA(ObnevioObjectReader<Y> backingObject, LFConnection connection)
      : this(new List<Y>(backingObject), connection) { }

    public override int? Count
    {
      get
      {
        if (BackingObject is IList<Y>)
          return ((IList<Y>)BackingObject).Count;
        if (BackingObject is System.Collections.CollectionBase)
          return ((System.Collections.CollectionBase)BackingObject).Count;
	// null means the count is unknown, because the backing object is neither a typed list nor a
	// CollectionBase.
	return null;
      }
    }

    private static IList<T1> CreateList<T1>(CollectionBase backingObject)
    {
      var converted = new List<T1>(backingObject.Count);
      foreach (T1 rec in backingObject)
        converted.Add(rec);
      return converted;
    }

    public override IEnumerator<T> GetEnumerator()
    {
      return new LFCollectionEnumeratorRA<T, Y>((IList<Y>)base.BackingObject, Connection);
    }
  }
}
