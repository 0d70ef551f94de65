/*
 * Holds the settings for one certificate-based signature: which certificate to use, and whether a
 * signature image and a comment are included, each with its text. It is plain mutable state with a
 * cloning method and value equality over all five settings, where the certificate ID and image
 * text are compared without regard to letter case.
 */
using System;

namespace Obnevio.Workflow.Activities.Signatures
{
    [Serializable]
    public class CertificateOptions : ICloneable, IEquatable<CertificateOptions>
    {
        /// <summary>
        /// Leaves both strings null and both flags false; null strings still compare equal to each
        /// other in Equals.
        /// </summary>
        public CertificateOptions()
        {
        }

        public CertificateOptions(string certificateId, bool includeImage, string signatureImage, bool includeComment, string signatureComment)
        {
            this.certificateId = certificateId;
            this.includeImage = includeImage;
            this.signatureImage = signatureImage;
            this.includeComment = includeComment;
            this.signatureComment = signatureComment;
        }

        private string certificateId;
        public string CertificateId
        {
            get { return this.certificateId; }
            set { this.certificateId = value; }
        }

        private bool includeImage;
        public bool IncludeImage
        {
            get { return this.includeImage; }
            set { this.includeImage = value; }
        }

        private string signatureImage;
        public string SignatureImage
        {
            get { return this.signatureImage; }
            set { this.signatureImage = value; }
        }

        private bool includeComment;
        public bool IncludeComment
        {
            get { return this.includeComment; }
            set { this.includeComment = value; }
        }

        private string signatureComment;
        public string SignatureComment
        {
            get { return this.signatureComment; }
            set { this.signatureComment = value; }
        }

        #region ICloneable Members

        public CertificateOptions Clone()
        {
            // A field-by-field copy is enough because every field is a string or a bool, so the
            // copy shares nothing that can be changed in place.
            return (CertificateOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<CertificateOptions> Members

        public bool Equals(CertificateOptions other)
        {
            if (other == null)
            {
                return false;
            }

            // The ID and image use ordinal case-insensitive comparison, so IDs "ABC" and "abc"
            // match, while the comment is compared case-sensitively under the current culture, so
            // "Hi" and "hi" differ.
            return string.Equals(this.CertificateId, other.CertificateId, StringComparison.OrdinalIgnoreCase)
                && this.IncludeImage == other.IncludeImage
                && string.Equals(this.SignatureImage, other.SignatureImage, StringComparison.OrdinalIgnoreCase)
                && this.IncludeComment == other.IncludeComment
                && string.Equals(this.SignatureComment, other.SignatureComment, StringComparison.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            // Any argument that is not a CertificateOptions, null included, returns false; the
            // same instance returns true without comparing fields.
            if (!(obj is CertificateOptions))
            {
                return false;
            }
            else if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            else
            {
                var other = (CertificateOptions)obj;
                return this.Equals(other);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
