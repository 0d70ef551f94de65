/*
 * Wraps a backing object, optionally tied to an LFConnection. When disposed, it first calls
 * Dispose on the backing object if that object implements IDisposable. Unless a subclass opts out,
 * it then releases the object fully as a COM object, and finally drops the reference. Repository
 * is read through whichever connection is stored.
 */
using System;
using System.Runtime.InteropServices;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFObject : IDisposable, IBackingObject
    {
        private LFConnection connection;
        private object backingLfsoObject;

        /// <summary>
        /// Leaves the connection null, so Repository returns null until a subclass assigns
        /// Connection through its protected setter.
        /// </summary>
        protected LFObject(object backingObject)
        {
            backingLfsoObject = backingObject;
        }

        protected LFObject(object backingObject, LFConnection connection)
        {
            this.backingLfsoObject = backingObject;
            this.connection = connection;
        }

        /// <summary>
        /// Subclasses return false to skip the COM release step; disposal still clears the
        /// reference either way.
        /// </summary>
        protected virtual bool ReleaseCOMObjectOnDispose
        {
            get
            {
                return true;
            }
        }

        #region IBackingObject Members

        public virtual object BackingObject
        {
            get 
            {
                return backingLfsoObject;
            }
            set 
            {
                backingLfsoObject = value;
                // The hook runs after the field is assigned, so an override sees the new backing
                // object.
                OnBackingObjectChanged();
            }
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // The field is set to null at the end, so any later Dispose call does nothing.
            if (backingLfsoObject != null)
            {
                //If BackingObject is IDisposable, call Dispose on it
                if (this.BackingObject is IDisposable)
                {
                    try
                    {
                        ((IDisposable)this.BackingObject).Dispose();
                    }
                    catch (System.Exception ex)
                    {
                        // The failure is tagged with the concrete wrapper type and reported, and
                        // disposal then goes on to the COM release.
                        ex.Data["Type"] = this.GetType();
                        Obnevio.ExceptionHandler.DiagnosticException(ex);
                    }
                }

                if (ReleaseCOMObjectOnDispose)
                    ReleaseCOMObject(backingLfsoObject);
                backingLfsoObject = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members
        /// <summary>
        /// Connection associated with this object.
        /// </summary>
        public virtual LFConnection Connection
        {
            get
            {
                return connection;
            }
            protected set { connection = value; }
        }

        public virtual LFDatabase Repository
        {
            get
            {
                LFConnection c = connection;
                if (c != null)
                    return c.Repository;
                return null;
            }
        }

        protected void ReleaseCOMObject(object objectToRelease)
        {
            // Objects that are not COM objects are ignored. ReleaseComObject returns the remaining
            // count, so looping until zero drops every reference the runtime wrapper holds, not
            // just one.
            if (objectToRelease != null)
                if (Marshal.IsComObject(objectToRelease))
                    while (Marshal.ReleaseComObject(objectToRelease) > 0)
                    {
                    }
        }
        protected virtual void OnBackingObjectChanged() { }
    }
}
