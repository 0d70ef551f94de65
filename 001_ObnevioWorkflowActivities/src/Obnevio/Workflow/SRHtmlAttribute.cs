/*
 * Swaps the attribute's file key for resource content taken from SR, and does it only once. The
 * replaced flag is shared by the File setter and the Html getter, so whichever runs first decides
 * the stored HTML and blocks the other. After File has been set, Html returns the same string as
 * File.
 */
using Obnevio.ComponentModel;

namespace Obnevio.Workflow
{
    internal sealed class SRHtmlAttribute : HtmlAttribute
    {
        private bool replaced;

        public SRHtmlAttribute()
        {
        }

        public override string File
        {
            get
            {
                return base.File;
            }

            set
            {
                // Any later assignment is ignored. The resolved value is copied into HtmlString as
                // well, so Html does no further lookup.
                if (!replaced)
                {
                    base.File = SR.GetObject(value) as string;
                    base.HtmlString = base.File;
                    replaced = true;
                }
            }
        }

        public override string Html
        {
            get
            {
                if (!replaced)
                {
                    // Treats File as a string resource key. An exception during the lookup leaves
                    // the HTML empty, and it is never retried.
                    try
                    {
                        base.HtmlString = SR.GetString(File);
                    }
                    catch
                    {
                        base.HtmlString = string.Empty;
                    }
                    replaced = true;
                }
                return base.HtmlString;
            }
        }

        /// <summary>
        /// Left empty so that no HTML is read from a file. HTML comes only from SR.
        /// </summary>
        protected override void ExtractHtmlFromFile(string file)
        {
        }
    }
}
