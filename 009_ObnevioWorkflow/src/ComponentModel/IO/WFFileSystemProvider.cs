/*
 * Routes the workflow file API's operations on WFFileInfo, WFDirectoryInfo and WFFileSystemInfo to
 * one shared WFFileSystemProviderBase instance, which is chosen from configuration when the class
 * is first used. Every method except the directory overload of CopyTo just forwards its arguments
 * to that provider and returns its result. If creation yields null, the Provider property repeats
 * the lookup on each later access until a provider is returned. CopyTo into a directory builds the
 * destination path itself and then reuses the file-to-file copy.
 */
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.IO
{
    internal static class WFFileSystemProvider
    {
        /// <summary>
        /// Single provider shared by all calls; null when CreateProvider found nothing it could
        /// instantiate.
        /// </summary>
        static WFFileSystemProviderBase provider = CreateProvider();

        static WFFileSystemProviderBase Provider
        {
            get
            {
                // A null left by the static initializer is retried here, so each access repeats
                // the full lookup until it returns a provider.
                if (provider == null)
                {
                    provider = CreateProvider();
                }
                return provider;
            }
        }

        internal static void Initialize(string filePath, WFFileSystemInfo fileSystemInfo)
        {
            Provider.Initialize(filePath, fileSystemInfo);
        }

        internal static void Refresh(WFFileSystemInfo fileSystemInfo)
        {
            Provider.Refresh(fileSystemInfo);
        }

        internal static bool Exists(WFFileSystemInfo fileSystemInfo)
        {
            return Provider.Exists(fileSystemInfo);
        }

        internal static long GetFileLength(WFFileInfo fileInfo)
        {
            return Provider.GetFileLength(fileInfo);
        }

        internal static StreamWriter AppendText(WFFileInfo fileInfo)
        {
            return Provider.AppendText(fileInfo);
        }

        internal static void CopyTo(WFFileInfo sourceFile, WFFileInfo destinationFile, bool overwrite)
        {
            Provider.CopyTo(sourceFile, destinationFile, overwrite);
        }

        /// <summary>
        /// Copies a file into a directory under its own name and returns the WFFileInfo of the new
        /// copy; the directory is created first when it does not exist.
        /// </summary>
        internal static WFFileInfo CopyTo(WFFileInfo sourceFile, WFDirectoryInfo destination, bool overwrite)
        {
            if (!destination.Exists)
            {
                destination.Create();
            }

            string filePath = sourceFile.Name;
            string destinationPath = destination.FullName;
            // A backslash is added only when FullName lacks a trailing one: directory 3:\abc with
            // file a.txt gives 3:\abc\a.txt, and directory 3:\abc\ gives the same path without a
            // doubled separator.
            if (!destinationPath.EndsWith("\\"))
            {
                filePath = destinationPath + "\\" + filePath;
            }
            else
            {
                filePath = destinationPath + filePath;
            }

            WFFileInfo destinationFile = new WFFileInfo(filePath);
            // overwrite is passed through unchanged, so the provider decides what happens when the
            // target file already exists.
            CopyTo(sourceFile, destinationFile, overwrite);

            return destinationFile;
        }

        internal static void Decrypt(WFFileInfo fileInfo)
        {
            Provider.Decrypt(fileInfo);
        }

        internal static void Delete(WFFileInfo fileInfo)
        {
            Provider.Delete(fileInfo);
        }

        internal static void Encrypt(WFFileInfo fileInfo)
        {
            Provider.Encrypt(fileInfo);
        }

        internal static Stream Open(WFFileInfo fileInfo, FileMode mode, FileAccess access, FileShare share)
        {
            return Provider.Open(fileInfo, mode, access, share);
        }

        internal static void Create(WFDirectoryInfo directoryInfo)
        {
            Provider.Create(directoryInfo);
        }

        internal static WFDirectoryInfo CreateSubdirectory(WFDirectoryInfo directoryInfo, string subDirectoryPath)
        {
            return Provider.CreateSubdirectory(directoryInfo, subDirectoryPath);
        }

        internal static void Delete(WFDirectoryInfo directoryInfo)
        {
            Provider.Delete(directoryInfo);
        }

        internal static void Delete(WFDirectoryInfo directoryInfo, bool recursive)
        {
            Provider.Delete(directoryInfo, recursive);
        }

        /// <summary>
        /// includeMarkedForDeletion is passed through; WFPath treats an entry as marked when it
        /// does not exist or carries the Hidden attribute.
        /// </summary>
        internal static WFDirectoryInfo[] GetDirectories(WFDirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion)
        {
            return Provider.GetDirectories(directoryInfo, searchPattern, searchOption, includeMarkedForDeletion);
        }

        internal static WFFileInfo[] GetFiles(WFDirectoryInfo directoryInfo, string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion)
        {
            return Provider.GetFiles(directoryInfo, searchPattern, searchOption, includeMarkedForDeletion);
        }

        internal static WFFileSystemInfo[] GetFileSystemInfos(WFDirectoryInfo directoryInfo, string searchPattern, bool includeMarkedForDeletion)
        {
            return Provider.GetFileSystemInfos(directoryInfo, searchPattern, includeMarkedForDeletion);
        }

        internal static WFDirectoryInfo MoveTo(WFDirectoryInfo sourceDirectory, WFDirectoryInfo destinationDirectory)
        {
            return Provider.MoveTo(sourceDirectory, destinationDirectory);
        }

        internal static void MoveTo(WFFileInfo sourceFileInfo, WFFileInfo destFileInfo)
        {
            Provider.MoveTo(sourceFileInfo, destFileInfo);
        }
        internal static FileAttributes GetAttributes(WFFileSystemInfo fileSystemInfo)
        {
            return Provider.GetAttributes(fileSystemInfo);
        }

        /// <summary>
        /// Setting or clearing FileAttributes.Hidden here is what WFPath reads as the deletion
        /// mark.
        /// </summary>
        internal static void SetAttributes(WFFileSystemInfo fileSystemInfo, FileAttributes value)
        {
            Provider.SetAttributes(fileSystemInfo, value);
        }

        internal static DateTime GetCreationDate(WFFileSystemInfo fileSystemInfo)
        {
            return Provider.GetCreationDate(fileSystemInfo);
        }

        internal static void SetCreationDate(WFFileSystemInfo fileSystemInfo, DateTime value)
        {
            Provider.SetCreationDate(fileSystemInfo, value);
        }

        internal static DateTime GetModifiedDate(WFFileSystemInfo fileSystemInfo)
        {
            return Provider.GetModifiedDate(fileSystemInfo);
        }

        internal static void SetModifiedDate(WFFileSystemInfo fileSystemInfo, DateTime value)
        {
            Provider.SetModifiedDate(fileSystemInfo, value);
        }

        internal static DateTime GetLastAccessDate(WFFileSystemInfo fileSystemInfo)
        {
            return Provider.GetLastAccessDate(fileSystemInfo);
        }

        internal static void SetLastAccessDate(WFFileSystemInfo fileSystemInfo, DateTime value)
        {
            Provider.SetLastAccessDate(fileSystemInfo, value);
        }

        /// <summary>
        /// Callers such as WFVolumeWriter.AddFile dispose the returned reference with using, and
        /// depending on how it was constructed, disposing it can delete the Windows file.
        /// </summary>
        internal static WindowsFileRef GetWindowsFileRef(WFFileSystemInfo fileSystemInfo)
        {
            return Provider.GetWindowsFileRef(fileSystemInfo);
        }

        /// <summary>
        /// Tries the type named by the workflow file runtime provider configuration first, then
        /// WFFileSystemProviderBase.DefaultProviderType; the chosen type is created through its
        /// parameterless constructor and given the configuration element.
        /// </summary>
        static WFFileSystemProviderBase CreateProvider()
        {
            WorkflowFileRuntimeProviderElement providerElement = WorkflowFileSection.GetWorkflowFileRuntimeProvider();
            // A missing configuration element and a type name that TypeGetter cannot resolve both
            // fall back to the default type.
            Type providerType = providerElement == null ? null : TypeGetter.GetType(providerElement.ProviderType);
            if (providerType == null)
            {
                providerType = WFFileSystemProviderBase.DefaultProviderType;
            }

            // The else branch runs only when DefaultProviderType is null as well.
            if (providerType != null)
            {
                WFFileSystemProviderBase fileProvider = (WFFileSystemProviderBase)Activator.CreateInstance(providerType);
                fileProvider.Initialize(providerElement);
                return fileProvider;
            }
            else
            {
                // Ok, we can not create our own instance
                // Provide ways to fall through if possible

                WFFileSystemProviderBase defaultProvider = WFFileSystemProviderBase.DefaultProvider;
                // An existing DefaultProvider instance is reused rather than building a new one.
                if (defaultProvider != null)
                {
                    return defaultProvider;
                }

                // Only outside the default AppDomain is a fixed assembly-qualified type name tried
                // as a last resort; otherwise, or when that type does not resolve, null is
                // returned and the Provider property tries again on its next access.
                if (!AppDomain.CurrentDomain.IsDefaultAppDomain())
                {
                    providerType = TypeGetter.GetType("Obnevio.Workflow.Runtime.WFFileSystemProviderIO, MiteNix, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda");
                    if (providerType != null)
                    {
                        WFFileSystemProviderBase fileProvider = (WFFileSystemProviderBase)Activator.CreateInstance(providerType);
                        fileProvider.Initialize(providerElement);
                        return fileProvider;
                    }
                }
                return null;
            }
        }
    }
}
