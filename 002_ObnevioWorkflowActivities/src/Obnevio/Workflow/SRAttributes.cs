/*
 * Two attribute subclasses treat their stored text as a resource key and replace it with the text
 * returned by SR. Each uses a bool flag so the lookup runs only until it first succeeds, and
 * afterwards the stored result is returned as is.
 */
using Obnevio.ComponentModel;

namespace Obnevio.Workflow {

    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRInstructionsAttribute : InstructionsAttribute {
        /// <summary>
        /// Without this flag, a second read would pass the already replaced text back to SR as if
        /// it were a key.
        /// </summary>
        private bool replaced;
        private bool secondaryReplaced;

        public SRInstructionsAttribute(string stringId) : base(stringId) {
        }
        public SRInstructionsAttribute(string stringId, string secondaryId) : base(stringId, secondaryId) {
        }

        public override string Instructions {
            get {
                if (!this.replaced) {
                    // At this point base.Instructions still returns the key, and the looked-up
                    // text is written over it.
                    this.InstructionsValue = SR.GetString(base.Instructions);
                    this.replaced = true;
                }
                return base.Instructions;
            }
        }

        public override string SecondaryInstructions {
            get {
                if (!this.secondaryReplaced) {
                    this.SecondaryInstructionsValue = SR.GetString(base.SecondaryInstructions);
                    this.secondaryReplaced = true;
                }
                return base.SecondaryInstructions;
            }
        }
    }

    internal sealed class SRHtmlAttribute : HtmlAttribute
    {
        private bool replaced;

        public SRHtmlAttribute() {
        }
        public override string File {
            get {
                return base.File;
            }
            set {
                // Only the first assignment takes effect, and later sets are ignored. A resource
                // that is not a string leaves File and HtmlString null because of the as cast.
                if (!this.replaced) {
                    base.File = SR.GetObject(value) as string;
                    base.HtmlString = base.File;
                    this.replaced = true;
                }
            }
        }
        public override string Html {
            get {
                // This flag is shared with the File setter, so after a set this getter returns the
                // HTML stored there without another lookup. Any exception from the lookup leaves
                // the HTML as an empty string.
                if (!this.replaced) {
                    try {
                        base.HtmlString = SR.GetString(File);
                    } catch {
                        base.HtmlString = string.Empty;
                    }
                    this.replaced = true;
                }
                return base.HtmlString;
            }
        }
        /// <summary>
        /// Overridden to do nothing, so the HTML text comes only from the SR lookups above.
        /// </summary>
        protected override void ExtractHtmlFromFile(string file) {
            // Do nothing
        }
    }
}
