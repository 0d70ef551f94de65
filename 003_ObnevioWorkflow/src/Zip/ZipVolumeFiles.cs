using System;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Zip
{
  /// <summary>
  /// Class that handles iterating through volume files and handles adding them to zip files and volumes
  /// </summary>
  public class ZipVolumeFiles : IDisposable
  {
    WFVolumeReader reader;

    /// <summary>
    /// Constructor that initializes a volume reader for the given folder
    /// </summary>
    public ZipVolumeFiles(string volumeFilePath)
    {
      // The reader is owned by this instance and released in Dispose.
      this.reader = WFVolume.OpenReader(volumeFilePath, WFVolumePathType.Windows);
    }

    /// <summary>
    /// Iterates through all the files in the volume reader. Adds files to Zip files if they are below the maximum file
    /// size and have not been exported, and adds them to the given volume otherwise. If the volumeWriter is null,
    /// no files are added.
    /// </summary>
    public void ZipFiles(ZipFileBuilder zipFileBuilder, WFVolumeWriter volumeWriter)
    {
      string attr;
      bool isBigFile, hasBeenExported, attach;
      string fileNameWithExtension;

      // Iterate through the files in the volume to zip
      foreach (WFVolumeFile volumeFile in reader)
      {
        // With a null writer nothing is zipped either, because both the zip and volume branches
        // sit inside this check.
        if (volumeWriter != null)
        {
          // We only export files when we are run from the master
          attr = volumeFile.GetAttributeValue(WFVolumeFile.BigAttribute);
          // A missing or differently spelled attribute value counts as false; only "true" in any
          // casing sets a flag.
          isBigFile = String.Equals(attr, "true", StringComparison.OrdinalIgnoreCase);
          attr = volumeFile.GetAttributeValue(WFVolumeFile.NoContentAttribute);
          hasBeenExported = String.Equals(attr, "true", StringComparison.OrdinalIgnoreCase);
          attr = volumeFile.GetAttributeValue(WFVolumeFile.AttachAttribute);
          attach = String.Equals(attr, "true", StringComparison.OrdinalIgnoreCase);

          // If the file is too big to zip or has been exported, we add it to a volume
          if (isBigFile || hasBeenExported)
          {
            // If it needs to be attached, we add a copy of it to the zip file too
            if (attach)
            {
              fileNameWithExtension = volumeFile.Name;
              // Name may already carry the extension, for example "report.pdf" with ".pdf", so it
              // is appended only when absent to avoid "report.pdf.pdf".
              if(!volumeFile.Name.EndsWith(volumeFile.Extension))
              {
                  fileNameWithExtension = volumeFile.Name + volumeFile.Extension;
              }
              zipFileBuilder.AddFile(volumeFile.File, volumeFile.RelativePath, fileNameWithExtension);
              // The zipped copy satisfies the attach request, so the flag is cleared in the
              // attributes array before the file is written to the volume below.
              SetAttachAttrToFalse(volumeFile.Attributes);
            }

            // We can add the actual big file to a volume
            volumeWriter.AddFile(volumeFile);
          }
          else // otherwise add it to the zip file with its path
          {
              fileNameWithExtension = volumeFile.Name;
              if (!volumeFile.Name.EndsWith(volumeFile.Extension))
              {
                fileNameWithExtension = volumeFile.Name + volumeFile.Extension;
              }
            zipFileBuilder.AddFile(volumeFile.File, volumeFile.RelativePath, fileNameWithExtension);
          }
        }
      }
    }

    /// <summary>
    /// Looks through the passed in list of attributes until it finds the attach attribute and sets it to false
    /// </summary>
    private void SetAttachAttrToFalse(string[] attributes)
    {
      // Attributes are stored as flat name/value pairs, so the loop steps by two and stops one
      // short to keep i + 1 in range; an odd trailing entry is never read as a name.
      for (int i = 0; i < attributes.Length - 1; i += 2)
      {
        if (attributes[i] == WFVolumeFile.AttachAttribute)
        {
          attributes[i + 1] = "false";
          break;
        }
      }
    }

    public void Dispose()
    {
      if (this.reader != null)
      {
        this.reader.Dispose();
        // Nulling the field lets Dispose run more than once without disposing the reader twice.
        this.reader = null;
      }
    }
  }
}
