namespace Obnevio.Workflow.ComponentModel.IO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Describes a cache used to batch file volumes before being written to the workflow
    /// volume stream.
    /// </summary>
    /// <remarks>This class is not threadsafe!</remarks>
    public class WFVolumeCache
    {
        long cacheSize;
        long maxVolumeSize;
        /// <summary>
        /// Weak reference, so a cache does not keep its writer alive. Once the writer has been
        /// collected, Volume returns null.
        /// </summary>
        WeakReference volume;
        object tag;

        /// <summary>
        /// Constructs a cache with max volume size set by WFVolumeWriter. This classname is not
        /// created directly, but a user will use them to keep track of multiple activities' call
        /// to the data store instance
        /// </summary>
        /// <param name="volume">The volume writer of the cache</param>
        internal WFVolumeCache(WFVolumeWriter volume) : this(volume, long.MaxValue) { }
        /// <summary>
        /// Sub-caches are committed after this cache's own files, and their sizes count toward
        /// cacheSize.
        /// </summary>
        List<WFVolumeFile> files = new List<WFVolumeFile>();
        List<WFVolumeCache> subCaches = new List<WFVolumeCache>();

        internal WFVolumeCache(WFVolumeWriter volume, long maximumVolumeSize)
        {
            this.volume = new WeakReference(volume);
            this.maxVolumeSize = maximumVolumeSize;
        }

        public long MaximumVolumeSize
        {
            get { return maxVolumeSize; }
        }

        /// <summary>
        /// Gets the current size of the cache target files
        /// </summary>
        public long CacheSize
        {
            get { return cacheSize; }
        }

        /// <summary>
        /// Determines if the cache target files have exceeded the size limit set for the
        /// instance of WFVolumeCache
        /// </summary>
        public bool IsSizeExceeded
        {
            get { return maxVolumeSize < cacheSize; }
        }

        /// <summary>
        /// Gets the count of the target files in the cache
        /// </summary>
        public int CacheFileCount
        {
            get { return files.Count; }
        }

        /// <summary>
        /// Gets the list of the target files in the cache
        /// </summary>
        public IEnumerable<WFVolumeFile> VolumeFiles
        {
            get { return new ReadOnlyCollection<WFVolumeFile>(files); }
        }

        public IEnumerable<WFVolumeCache> SubCaches
        {
            get { return subCaches.AsReadOnly(); }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        WFVolumeWriter Volume
        {
            get
            {
                if (volume != null && volume.IsAlive)
                {
                    return ((WFVolumeWriter)volume.Target);
                }

                return null;
            }
        }

        /// <summary>
        /// Clears the files from the cache.
        /// </summary>
        public void Clear()
        {
            Clear(null);
        }

        /// <summary>
        /// Clears the files from the cache.
        /// </summary>
        public void Clear(List<WFVolumeFile> filesToKeep)
        {
            List<WFVolumeFile> keptFiles = new List<WFVolumeFile>();
            foreach (WFVolumeFile file in files)
            {
                if (filesToKeep == null || !filesToKeep.Remove(file))
                {
                    file.Rollback();
                }
                else
                {
                    keptFiles.Add(file);
                }
            }
            List<WFVolumeCache> keptCaches = new List<WFVolumeCache>(subCaches);
            files.Clear();
            subCaches.Clear();
            // Size is reset and then rebuilt from the files and sub-caches that were kept, so it
            // stays equal to their sum.
            cacheSize = 0;

            foreach (WFVolumeFile file in keptFiles)
            {
                AddFile(file);
            }
            foreach (WFVolumeCache cache in keptCaches)
            {
                cache.Clear(filesToKeep);
                if (cache.CacheFileCount > 0 || cache.subCaches.Count > 0)
                {
                    AddSubCache(cache);
                }
            }
        }

        /// <summary>
        /// Commits the cached target files to the workflow volume
        /// </summary>
        public void Commit()
        {
            // Writes this cache's own entries first and then recurses. This requires the writer to
            // still be alive and its index still open.
            Volume.Commit(this);

            foreach (WFVolumeCache cache in subCaches)
            {
                cache.Commit();
            }
        }

        internal void AddFile(WFVolumeFile file)
        {
            files.Add(file);
            cacheSize += file.Size;
        }

        /// <summary>
        /// Determines if a file of a given size can be added to the cache. This method checks to
        /// see if the cache will exceed if the size is added to the cache
        /// </summary>
        /// <param name="size">The size to be checked</param>
        public bool CanIncludeFile(long size)
        {
            // The comparison is strict: with a maximum of 100 and 60 already cached, 40 does not
            // fit but 39 does.
            return (cacheSize + size) < maxVolumeSize;
        }

        public void AddSubCache(WFVolumeCache subCache)
        {
            subCaches.Add(subCache);
            cacheSize += subCache.CacheSize;
        }
    }
}
