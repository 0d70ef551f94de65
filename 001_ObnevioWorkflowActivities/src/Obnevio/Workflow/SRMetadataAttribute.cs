/*
 * Translates the attribute's metadata string IDs through SR the first time Metadata is read. The
 * same replaced flag also guards the File setter, so whichever of the two runs first disables the
 * other, and later reads return the stored values.
 */
using System;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow
{
	internal sealed class SRMetadataAttribute : MetadataAttribute
	{
		private bool replaced;

	    public SRMetadataAttribute() { }

        public SRMetadataAttribute(params string[] stringIds) : base(stringIds) { }

        public override string File
		{
			get
			{
				return base.File;
			}
			set
			{
				if (!replaced)
				{
					base.File = SR.GetObject(value) as string;
					replaced = true;
				}
			}
		}

		public override string[] Metadata
		{
			get
			{
                if (!replaced)
                {
                    // Replaces each entry in place. A failed lookup turns that entry into an empty
                    // string, and the other entries are still processed.
                    for (int i = 0; i < base.MetadataValues.Length; i++)
                    {
                        try
                        {
                            base.MetadataValues[i] = SR.GetString(base.MetadataValues[i]);
                        }
                        catch
                        {
                            base.MetadataValues[i] = string.Empty;
                        }
                    }
                    replaced = true;
                }
                return base.MetadataValues;
            }
		}

        protected override void ExtractMetadataFromFile(string file)
        {
            // Splits on both line-ending forms and drops empty entries. For example, "a\r\nb\n\nc"
            // becomes ["a", "b", "c"].
            base.MetadataValues = file.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
	}
}
