namespace Obnevio.Workflow.ComponentModel.IO
{
 
    /// <summary>
    /// Factory class that creates read/write streams for volumes
    /// </summary>
    public static class WFVolume
    {
        /// <summary>
        /// Creates a write stream for volumes
        /// </summary>
        /// <param name="volumeName">The name of the volume to be created</param>
        /// <param name="path">The path to the volume to be created</param>
        /// <param name="pathType">The path type. See remarks for WFVolumePathType</param>
        /// <returns>Returns an instance of WFVolumeWriter that is ready to use.</returns>
        public static WFVolumeWriter CreateWriter(string volumeName, string path, WFVolumePathType pathType)
        {
            return new WFVolumeWriter(volumeName, path, pathType, null);
        }

        /// <summary>
        /// Creates a write stream for volumes
        /// </summary>
        /// <param name="volumeName">The name of the volume to be created</param>
        /// <param name="path">The path to the volume to be created</param>
        /// <param name="pathType">The path type. See remarks for WFVolumePathType</param>
        /// <param name="settings">The settings for the volume to be created</param>
        /// <returns>Returns an instance of WFVolumeWriter that is ready to use.</returns>
        public static WFVolumeWriter CreateWriter(string volumeName, string path, WFVolumePathType pathType, WFVolumeWriterSettings settings)
        {
            return new WFVolumeWriter(volumeName, path, pathType, settings);
        }

        /// <summary>
        /// Opens a workflow volume for reading
        /// </summary>
        /// <param name="file">The volume file to open</param>
        /// <returns>Returns an instance of WFVolumeReader that is ready to use.</returns>
        public static WFVolumeReader OpenReader(WFFileInfo file)
        {
            // The file's full name is treated as a workflow path, so it is resolved through the
            // file-system provider.
            return new WFVolumeReader(file.FullName, WFVolumePathType.Workflow);
        }

        /// <summary>
        /// Opens a workflow volume for reading
        /// </summary>
        /// <param name="filePath">The volume file to open</param>
        /// <param name="pathType">The path type for the file being passed. See remarks for WFVolumePathType</param>
        /// <returns>Returns an instance of WFVolumeReader that is ready to use.</returns>
        public static WFVolumeReader OpenReader(string filePath, WFVolumePathType pathType)
        {
            return new WFVolumeReader(filePath, pathType);
        }
    }
}
