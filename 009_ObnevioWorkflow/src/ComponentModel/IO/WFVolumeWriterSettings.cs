/*
 * Options for WFVolumeWriter. The defaults keep extensions, use UTF-8, start the seed at 0 so the
 * first id is 1, and group stored files by 256 per directory level.
 */
using System.Text;
namespace Obnevio.Workflow.ComponentModel.IO
{
    public class WFVolumeWriterSettings
    {
       
        public WFVolumeWriterSettings()
        {
            this.KeepExtensions = true;
            this.MaxVolumeSize = -1;
            this.VolumeFileEncoding = Encoding.UTF8;
            this.InitialSeed = 0;
            this.DirectorySize = 256;
        }

        public bool KeepExtensions { get; set; }

        public int MaxVolumeSize { get; set; }

        public Encoding VolumeFileEncoding { get; set; }

        public int InitialSeed { get; set; }

        public int DirectorySize { get; set; }
    }
}
