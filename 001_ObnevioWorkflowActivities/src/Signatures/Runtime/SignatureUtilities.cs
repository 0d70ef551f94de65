/*
 * Shared helpers for the signature tasks. They choose which existing signatures of a document a
 * task acts on, read a set of signature IDs from XML, and fit a signature image to 192 by 96
 * pixels and 128 KB. The two retrieval methods walk the document's signatures once, add the chosen
 * ones to the caller's list and dispose those failing the level and ID tests, so the caller must
 * dispose what it receives. The image methods share three limits: NeedsResize reports whether an
 * image breaks them, GetResizedImage returns original or redrawn bytes, and GetResizedWidthHeight
 * computes new dimensions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.ServiceModel;

using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    internal static class SignatureUtilities
    {
        #region Const Variables

        /// <summary>
        /// Byte limit for an image file: 128 × 1024 = 131072 bytes. The pixel box of 192 by 96 has
        /// a width-to-height ratio of 2, which is the aspect limit used in GetResizedWidthHeight.
        /// </summary>
        private const int MaxImageSize = 128 * 1024;
        private const int MaxImageWidth = 192;
        private const int MaxImageHeight = 96;

        #endregion

        #region Common Helper Methods
        /// <summary>
        /// Thin wrapper over the signature's IsCounterSignature property, used by the level test in
        /// RetrieveTargetSignatures.
        /// </summary>
        internal static bool IsCounterSignature(LFDocumentSignature signature)
        {
            return signature.IsCounterSignature;
        }

        /// <summary>
        /// Retrieves the Signatures which match any of the selected options. All options are checked and combined. This method will
        /// not remove duplicates, only the options which are checked.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="targetSignatureIds"></param>
        /// <param name="signaturesToTarget"></param>
        /// <param name="document"></param>
        internal static void RetrieveTargetSignatures(
            SignatureTargetProperties options,
            HashSet<int> targetSignatureIds,
            System.Collections.Generic.List<LFDocumentSignature> signaturesToTarget,
            ILFDocument document)
        {
            Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel signingLevel = options.SigningLevel;
            bool limitToLatestVersion = options.LatestVersionOnly;

            // Stays -1 unless LatestVersionOnly is set and the document is under version control,
            // and -1 turns the version filter off. For a document without version control, every
            // version is therefore considered.
            int latestVersion = -1;
            if (limitToLatestVersion)
            {
                using (LFVersionControlInfo info = document.VersionControlInfo)
                {
                    if (info.IsUnderVersionControl)
                    {
                        latestVersion = info.LatestVersionNumber;
                    }
                }
            }

            // With DocumentOnly and no explicit IDs, nothing is targeted. The signatures are not
            // even enumerated, so the list stays empty.
            if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentOnly && targetSignatureIds.Count == 0)
            {
                // No selections, default to nothing
            }
            else
            {
                using (LFCollection<LFDocumentSignature> signatures = document.GetDocumentSignatures())
                {
                    foreach (LFDocumentSignature signature in signatures)
                    {
                        // Signatures on other versions are skipped before any level test, so
                        // AllSignatures and explicit IDs are also limited to the latest version.
                        if (latestVersion != -1 && signature.DocumentVersion != latestVersion)
                        {
                            continue;
                        }

                        if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.AllSignatures)
                        {
                            // Prioritize All Signatures, add every signature as a target
                            signaturesToTarget.Add(signature);
                        }
                        else if (targetSignatureIds.Contains(signature.SignatureId))
                        {
                            // An explicitly chosen ID is targeted at any level, so listed IDs add
                            // to the DocumentSignatures or DocumentCountersignatures selections.
                            signaturesToTarget.Add(signature);
                        }
                        else if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentCountersignatures
                             || signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentSignatures)
                        {
                            bool isCounterSig = IsCounterSignature(signature);
                            bool targetingCounters = signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentCountersignatures;

                            // Equal flags select the signature: a countersignature when
                            // countersignatures are targeted, or a plain signature when document
                            // signatures are. For example, a countersignature under
                            // DocumentSignatures gives true XOR false, which is true, so the test
                            // fails and the signature is disposed.
                            if (!(isCounterSig ^ targetingCounters))
                            {
                                signaturesToTarget.Add(signature);
                            }
                            else
                            {
                                signature.Dispose();
                            }
                        }
                        else
                        {
                            // Signatures rejected by every test are disposed here because they
                            // never reach the caller's list.
                            signature.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the Signatures which match any of the selected options. All options are checked and combined. This method will
        /// not remove duplicates, only the options which are checked.
        /// 
        /// Logic is different than RetrieveTargetSignatures, since when deleting a document signature, any countersignatures need to
        /// be deleted as well. However, any emails are recursively sent for countersignatures that won't get deleted, and an email
        /// shouldn't be sent for the doc sig before it is deleted.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="targetSignatureIds"></param>
        /// <param name="signaturesToTarget"></param>
        /// <param name="document"></param>
        internal static void RetrieveTargetSignaturesForDeletion(
            SignatureTargetProperties options,
            HashSet<int> targetSignatureIds,
            System.Collections.Generic.List<LFDocumentSignature> signaturesToTarget,
            ILFDocument document)
        {
            Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel signingLevel = options.SigningLevel;
            bool limitToLatestVersion = options.LatestVersionOnly;

            int latestVersion = -1;
            if (limitToLatestVersion)
            {
                using (LFVersionControlInfo info = document.VersionControlInfo)
                {
                    if (info.IsUnderVersionControl)
                    {
                        latestVersion = info.LatestVersionNumber;
                    }
                }
            }

            if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentOnly && targetSignatureIds.Count == 0)
            {
                // No selections, default to nothing
            }
            else
            {
                using (LFCollection<LFDocumentSignature> signatures = document.GetDocumentSignatures())
                {
                    foreach (LFDocumentSignature signature in signatures)
                    {
                        if (latestVersion != -1 && signature.DocumentVersion != latestVersion)
                        {
                            continue;
                        }

                        if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.AllSignatures)
                        {
                            // Prioritize All Signatures, add every signature as a target
                            signaturesToTarget.Add(signature);
                        }
                        else if (targetSignatureIds.Contains(signature.SignatureId))
                        {
                            signaturesToTarget.Add(signature);
                        }
                        else if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentSignatures)
                        {
                            // Under DocumentSignatures, only a plain signature with no
                            // countersignatures is chosen. A signature that still has
                            // countersignatures is left out, and so are countersignatures
                            // themselves.
                            int? countSigCount = signature.GetCounterSignatures().Count;

                            if (countSigCount == 0 && !signature.IsCounterSignature)
                            {
                                signaturesToTarget.Add(signature);
                            }
                            else
                            {
                                signature.Dispose();
                            }
                        }
                        else if (signingLevel == Obnevio.Workflow.Activities.Signatures.DocumentSigningLevel.DocumentCountersignatures && signature.IsCounterSignature)
                        {
                            // Under DocumentCountersignatures, every countersignature on the
                            // allowed versions is chosen, and no plain signature is chosen unless
                            // its ID was listed.
                            signaturesToTarget.Add(signature);
                        }
                        else
                        {
                            signature.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a wrapper element of integer children, such as the TargetSignatureIds written by
        /// the task options. If the reader is not on that element, it returns an empty set without
        /// moving the reader.
        /// </summary>
        internal static HashSet<int> ReadSignatureIds(
            string elementName,
            XmlReader reader,
            Version version,
            IServiceProvider provider)
        {
            HashSet<int> signatureIds = new HashSet<int>();

            if (reader.Name == elementName)
            {
                // IsEmptyElement must be read before Read moves past the start tag. A self-closing
                // wrapper has no end tag, so a single Read is all it gets.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();

                if (!isEmpty)
                {
                    do
                    {
                        // Each child's integer content is read, and the reader moves on; duplicate
                        // IDs collapse in the set. The loop stops at the first node that is not an
                        // element, namely the wrapper's end tag, which ReadEndElement then
                        // consumes.
                        signatureIds.Add(reader.ReadElementContentAsInt());
                    }
                    while (reader.Name != elementName && reader.NodeType == XmlNodeType.Element);
                    reader.ReadEndElement();
                }
            }

            return signatureIds;
        }

        /// <summary>
        /// Returns true when the image is taller than 96 pixels, wider than 192 pixels or larger
        /// than 131072 bytes. Returns false when it fits, and null when the path is empty or
        /// missing. Loading errors are rethrown unless suppressErrorMessage is set, in which case
        /// null is returned.
        /// </summary>
        internal static bool? NeedsResize(string fileName, bool suppressErrorMessage)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    return null;
                }

                using (Image image = new Bitmap(fileName))
                {
                    if (image.Height > MaxImageHeight || image.Width > MaxImageWidth)
                    {
                        return true;
                    }
                }

                FileInfo fileInfo = new FileInfo(fileName);
                return fileInfo.Length > (MaxImageSize);
            }
            catch
            {
                if (!suppressErrorMessage)
                {
                    throw;
                }

                return null;
            }
        }

        internal static MemoryStream GetResizedImage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("File path cannot be empty.");
            }
            if (!File.Exists(fileName))
            {
                throw new ArgumentException("File path does not point to a valid file.");
            }

            using (Image image = new Bitmap(fileName))
            {
                // An image within both pixel limits and the byte limit is returned as its original
                // file bytes, in its original format.
                if (image.Height <= MaxImageHeight && image.Width <= MaxImageWidth)
                {
                    FileInfo info = new FileInfo(fileName);
                    if (info.Length <= MaxImageSize)
                    {
                        return new MemoryStream(File.ReadAllBytes(fileName));
                    }
                }

                // Reached for images over a pixel limit or over 131072 bytes. An image already
                // inside the box keeps its size and is only redrawn as PNG: a 100 by 50 image of
                // 200 KB comes back as a 100 by 50 PNG.
                KeyValuePair<int, int> wxh = SignatureUtilities.GetResizedWidthHeight(image.Width, image.Height);

                // Resize the image
                using (Image img = new Bitmap(wxh.Key, wxh.Value))
                {
                    using (Graphics gp = Graphics.FromImage(img))
                    {
                        gp.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        gp.SmoothingMode = SmoothingMode.HighQuality;
                        gp.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        gp.CompositingQuality = CompositingQuality.HighQuality;
                        gp.DrawImage(image, 0, 0, wxh.Key, wxh.Value);

                        MemoryStream stream = new MemoryStream();

                        // Strip DPI information from the image to display in the UI
                        img.Save(stream, ImageFormat.Png);
                        stream.Seek(0, System.IO.SeekOrigin.Begin);
                        // The stream is rewound so the caller reads it from the start. The caller
                        // owns the stream and disposes it.
                        return stream;
                    }
                }
            }
        }

        internal static System.Collections.Generic.KeyValuePair<int, int> GetResizedWidthHeight(int width, int height)
        {
            // Dimensions strictly below both limits are returned unchanged.
            if (height < MaxImageHeight && width < MaxImageWidth)
            {
                return new System.Collections.Generic.KeyValuePair<int, int>(width, height);
            }

            float aspect = (float)(width + 0.0) / height;
            const float aspectLimit = 2.0f;
            // Images at least twice as wide as tall are fitted to the 192-pixel width, and the
            // rest to the 96-pixel height, which keeps the aspect ratio. For example, 384 by 100
            // has aspect 3.84, so the multiplier is 192 / 384 = 0.5 and the result is 192 by 50.
            if (aspect >= aspectLimit)
            {
                const float maxWidth = MaxImageWidth + 0.0f;
                float widthMultiplier = maxWidth / width;

                int calculatedHeight = (int)(widthMultiplier * height);
                return new System.Collections.Generic.KeyValuePair<int, int>(MaxImageWidth, calculatedHeight);
            }

            const float maxHeight = MaxImageHeight + 0.0f;
            float heightMultiplier = maxHeight / height;

            // For example, 150 by 192 has aspect about 0.78, so the multiplier is 96 / 192 = 0.5
            // and the result is 75 by 96. The int cast drops any fraction.
            int calculatedWidth = (int)(heightMultiplier * width);
            return new System.Collections.Generic.KeyValuePair<int, int>(calculatedWidth, MaxImageHeight);
        }
        #endregion
    }
}
