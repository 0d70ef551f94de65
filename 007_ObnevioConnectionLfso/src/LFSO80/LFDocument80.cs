/*
 * Adapts an LFSO80Lib document object, kept as the backing object, to the ILFDocument contract.
 * The private LFSO property recasts that object on every access. Each related property wraps the
 * matching library object in a new LFSO80 wrapper that shares this connection, so repeated reads
 * return distinct wrappers. Create and Migrate unwrap the caller's folder and volume wrappers back
 * to library objects before passing them on.
 */
using System;
using System.Collections.Generic;
using LFSO80Lib;

namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFDocument80 : LFEntry80, ILFDocument
    {
        /// <summary>
        /// Wraps a newly constructed library document instead of one obtained elsewhere, which the
        /// other constructor takes.
        /// </summary>
        public LFDocument80(LFConnection connection) : base(new LFSO80Lib.LFDocumentClass(), connection)
        {}
        
        public LFDocument80(object doc, LFConnection connection) : base(doc, connection)
        {}

        private LFSO80Lib.ILFDocument LFSO
        {
            // The cast throws InvalidCastException if the backing object does not implement the
            // library's ILFDocument.
            get { return (LFSO80Lib.ILFDocument)this.BackingObject; }
        }
        
        public LFVersionControlInfo VersionControlInfo
        {
            get { return new LFVersionControlInfo.Default(this.LFSO, this.Connection); }
        }

        public LFDocumentPages Pages
        {
            get { return new LFDocumentPages80((LFSO80Lib.ILFDocumentPages)this.LFSO.Pages, this.Connection); }
        }

        public LFDocumentPageStats PageStats
        {
            get { return new LFDocumentPageStats80((LFSO80Lib.ILFDocumentPageStats)this.LFSO.PageStats, this.Connection); }
        }

        public LFElectFile ElectFile
        {
            get { return new LFElectFile80((LFSO80Lib.ILFElectFile)this.LFSO.ElectFile, this.Connection); }
        }

        public LFVolume Volume
        {
            get { return new LFVolume80((LFSO80Lib.ILFVolume)this.LFSO.Volume, this.Connection); }
            // Only the wrapper's backing object is stored, and a null value throws
            // NullReferenceException here, whereas Create and Migrate accept a null volume.
            set { this.LFSO.Volume = value.BackingObject; }
        }

        public string VolumeName
        {
            // Builds a new volume wrapper on every read just to return its name.
            get { return this.Volume.Name; }
        }

        public void Create(string name, ILFFolder parentFolder, LFVolume volume, bool autoRename)
        {
            // The parent must be an LFFolder80, and any other ILFFolder implementation fails this
            // cast with InvalidCastException.
            LFSO80Lib.LFFolder folder = (LFSO80Lib.LFFolder)((LFFolder80)parentFolder).BackingObject;

            LFSO80Lib.LFVolume v = null;
            // A null volume is passed on as null rather than rejected.
            if (volume != null)
            {
                v = (LFSO80Lib.LFVolume)volume.BackingObject;
            }

            this.LFSO.Create(name, folder, v, autoRename);
        }

        public LFProgress Migrate(LFVolume volume)
        {
            Exception e = null;
            try
            {
                LFSO80Lib.ILFVolume newVolume = null;
                if (volume != null)
                {
                    newVolume = (LFSO80Lib.ILFVolume)volume.BackingObject;
                }
                // The volume is assigned while the object is locked, and the finally block unlocks
                // it even when the assignment throws.
                this.LFSO.LockObject((LFSO80Lib.Lock_Type)1);
                try
                {
                    this.LFSO.Volume = newVolume;
                }
                finally
                {
                    this.LFSO.UnlockObject();
                }
            }
            catch (Exception ex)
            {
                // Failures from the lock, the assignment or the unlock are captured rather than
                // rethrown. The caller learns of them only through the returned LFProgress80,
                // which receives null on success.
                e = ex;
            }

            return new LFProgress80(e, this.Connection);
        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            // Because this uses as, a result that is not an ILFCollection becomes null instead of
            // throwing, and the collection wrapper receives that null.
            LFSO80Lib.ILFCollection coll = this.LFSO.FindLinks() as LFSO80Lib.ILFCollection;
            return new LFCollection80<LFEntryLink>(coll, this.Connection);
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData80((LFSO80Lib.ILFFieldData)this.LFSO.FieldData, this.Connection); }
        }

        public LFTemplate Template
        {
            get
            {
                LFSO80Lib.ILFTemplate t = (LFSO80Lib.ILFTemplate)this.LFSO.Template;
                // A document without a template yields null rather than a wrapper around nothing.
                if (t != null)
                {
                    return new LFTemplate80(t, this.Connection);
                }
                else
                {
                    return null;
                }
            }
        }

        public LFVersionData VersionData
        {
            get { return new LFVersionData80(this.LFSO.VersionData, this.Connection); }
        }

        public int Flags
        {
            get { return this.LFSO.Flags; }
        }

        public LFCollection<LFDocumentSignature> GetDocumentSignatures()
        {
            return new LFCollection80<LFDocumentSignature>(null, this.Connection);
        }

        public LFSigningKeyPair ConstructKeyPair(LFX509Certificate certificate)
        {
            throw new NotImplementedException();
        }

        public LFSigningKeyPair ConstructKeyPair(byte[] rawCertificateData)
        {
            throw new NotImplementedException();
        }

        public LFDocumentSignature AddSignature(LFSignatureMethod signatureMethod, byte[] documentManifest, LFSigningKeyPair keyPair, IEnumerable<LFDocumentSignature> signaturesToTarget, byte[] imageRawData, string imageMimeType, string comment)
        {
            throw new NotImplementedException();
        }

        public LFFieldData PreloadFields()
        {
            return new LFFieldData80((LFSO80Lib.ILFFieldData)this.LFSO.get_FieldDataEx(true), this.Connection);
        }

        public void PutUnderVersionControl(string comments, string[] labels)
        {
            throw new NotImplementedException();
        }

        public LFVersionHistory GetVersionHistory()
        {
            throw new NotImplementedException();
        }
    }
}
