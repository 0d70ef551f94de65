/*
 * Maps subscriber-related client requests to handler objects and answers subscriber data
 * downloads. CanCreateOperation and CreateOperation route six operation kinds to their operation
 * classes and pass every other kind to the base factory. CanCreateDownload and CreateDownload do
 * the same for transfer types, except that CreateDownload throws for any type it does not list.
 * Most downloads are in-memory lists read from the management or subscriber system, chosen by the
 * Id and Name parameters. Subscriber log downloads locate a 1000-event XML block file under
 * SubscriberLogs, step back past near-empty blocks, and otherwise extract a zipped block with an
 * external processor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// Implements the factory for creating subscriber operations.
    /// </summary>
    sealed class Factory : CommunicationServiceFactory
    {
        /// <summary>
        /// Checks whether the factory can create an operation for the specified operation.
        /// </summary>
        /// <param name="operation">The operation to invoke.</param>
        /// <returns>true if the factory can create an object for the specified operation, else false. </returns>
        public override bool CanCreateOperation(KnownOperation operation)
        {
            // Keep these cases in step with CreateOperation, which builds an object for exactly
            // the same six operations; anything else gets the base factory's answer.
            switch (operation)
            {
                case KnownOperation.RegisterSubscriber:
                case KnownOperation.UnregisterSubscriber:
                case KnownOperation.LinkSubscriber:
                case KnownOperation.LinkSubscriberDelete:
                case KnownOperation.UpdateStats:
                case KnownOperation.RegisterProfile:
                    return true;

                default:
                    return base.CanCreateOperation(operation);
            }
        }

        /// <summary>
        /// Creates an object for performing an operation that was requested by a client.
        /// </summary>
        /// <param name="data">The data containing details about the operation to invoke, including parameters.</param>
        /// <returns>An object for performing an operation.</returns>
        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            // Each call returns a new operation object for the requested kind; operations not
            // listed go to the base factory.
            switch (data.Operation)
            {
                case KnownOperation.RegisterSubscriber:
                    return new RegisterOperation();

                case KnownOperation.UnregisterSubscriber:
                    return new UnregisterOperation();

                case KnownOperation.LinkSubscriber:
                    return new LinkOperation();

                case KnownOperation.LinkSubscriberDelete:
                    return new DeleteLinkOperation();

                case KnownOperation.UpdateStats:
                    return new UpdateStatsOperation();

                case KnownOperation.RegisterProfile:
                    return new RegisterProfileOperation();

                default:
                    return base.CreateOperation(data);
            }
        }

        /// <summary>
        /// Checks whether the factory can create an object that can see available transfers for the specified transfer type.
        /// </summary>
        /// <param name="transferType">The transfer type requested by the client.</param>
        /// <returns>true if the factory can create an object for the specified transfer type that identifies available 
        /// transfers for that type, else false.</returns>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            // These seven types are the ones CreateDownload handles itself, so a type added there
            // should be added here too.
            switch (transferType)
            {
                case KnownTransfer.ObnevioSubscriber:
                case KnownTransfer.ObnevioSubscriberLog:
                case KnownTransfer.ObnevioSubscriberLink:
                case KnownTransfer.MonitoredRepository:
                case KnownTransfer.MonitoredRepositoryName:
                case KnownTransfer.ObnevioSubscriberProfile:
                case KnownTransfer.SubscriberUsageStats:
                    return true;

                default:
                    return base.CanCreateDownload(transferType);
            }
        }

        /// <summary>
        /// Creates an object that can see available transfers for the specified transfer type.
        /// </summary>
        /// <param name="data">The data containing details about the transfer request.</param>
        /// <returns>An object that can see available transfers.</returns>
        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            // Id and Name are read once up front, and each case below treats a missing id or empty
            // name in its own way.
            ObnevioManagementSystem managementSystem = ServerApplication.GetSystem<ObnevioManagementSystem>();
            int? id = data.GetIdParameter<int>();
            string name = data.GetNameParameter();

            switch (data.ItemType)
            {
                case KnownTransfer.ObnevioSubscriberLink:
                    // Without an Id every subscriber link is returned; with one, only the links
                    // for that connection id.
                    if (!id.HasValue)
                    {
                        return new MemoryDownload<ObnevioSubscriberLinkData>(managementSystem.GetAllSubscriberLinks());
                    }

                    return new MemoryDownload<ObnevioSubscriberLinkData>(managementSystem.GetSubscriberLinks(id.Value));

                case KnownTransfer.ObnevioSubscriberProfile:
                    if (!id.HasValue)
                    {
                        // A profile cannot be built without the connection id, so a missing Id
                        // fails the request.
                        throw WER.NewArgumentNullException("Id");
                    }

                    // The RsaKey and Password parameters are passed on, with a link built from the
                    // Id and Name, to produce the profile XML, which is sent back as a single
                    // string.
                    string rsaKey = data.GetParameter<string>("RsaKey");
                    string password = data.GetParameter<string>("Password");
                    ObnevioSubscriberLinkData subscriberLink = new ObnevioSubscriberLinkData();
                    subscriberLink.ConnectionId = id.Value;
                    subscriberLink.Name = name;
                    return new MemoryDownload<string>(managementSystem.RetrieveSubscriberProfileXml(rsaKey, password, subscriberLink));

                case KnownTransfer.MonitoredRepository:
                    if (!id.HasValue)
                    {
                        throw WER.NewArgumentNullException("Id");
                    }
                    // An empty name selects the lookup by id alone; otherwise name and id are both
                    // passed.
                    return new MemoryDownload<MonitoredRepositoryData>(string.IsNullOrEmpty(name) ? managementSystem.GetMonitoredRepository(id.Value) :
                        managementSystem.GetMonitoredRepository(name, id.Value));

                case KnownTransfer.MonitoredRepositoryName:
                    bool? flag = data.GetNullableParameter<bool>("Flag");
                    // Only an explicit Flag of true returns server names; a missing or false Flag
                    // returns the full repository list. The set ignores case, so servers SRV1 and
                    // srv1 give one entry, spelled as first seen.
                    if (flag.HasValue && flag.GetValueOrDefault())
                    {
                        HashSet<string> serverNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (MonitoredRepositoryData md in managementSystem.GetAllMonitoredRepositories())
                        {
                            serverNames.Add(md.Server);
                        }

                        return new MemoryDownload<string>(serverNames);
                    }

                    return new MemoryDownload<MonitoredRepositoryData>(managementSystem.GetAllMonitoredRepositories());

                case KnownTransfer.SubscriberUsageStats:
                    // Usage stats come from SubscriberSystem, the same store UpdateStatsOperation
                    // writes to; an empty name returns the stats of every subscriber.
                    SubscriberSystem subscriberSystem = ServerApplication.GetSystem<SubscriberSystem>();
                    if (string.IsNullOrEmpty(name))
                    {
                        return new MemoryDownload<SubscriberStatData>(subscriberSystem.GetUsageData());
                    }

                    return new MemoryDownload<SubscriberStatData>(subscriberSystem.GetUsageData(name));

                case KnownTransfer.ObnevioSubscriber:
                    // With neither Name nor Id all subscribers are returned; when both are given,
                    // Id wins and Name is ignored.
                    if (string.IsNullOrEmpty(name) && !id.HasValue)
                    {
                        return new MemoryDownload<ObnevioSubscriberData>(managementSystem.GetAllRegisteredSubscribers());
                    }

                    if (id.HasValue)
                    {
                        return new MemoryDownload<ObnevioSubscriberData>(managementSystem.GetRegisteredSubscriber(id.Value));
                    }

                    return new MemoryDownload<ObnevioSubscriberData>(managementSystem.GetRegisteredSubscriber(name));

                case KnownTransfer.ObnevioSubscriberLog:
                    return CreateTraceFileDownload(data);

                default:
                    // Unlike the operation methods, unlisted transfer types are not passed to the
                    // base factory here.
                    throw WER.NewNotSupportedException();
            }
        }

        /// <summary>
        /// Returns the log block holding the requested event, identified by the Subscriber,
        /// Repository and optional Id parameters; a missing or refused name, or a block found
        /// neither as XML nor as zip, yields an empty in-memory download instead of an error.
        /// </summary>
        private ItemDownloadBase CreateTraceFileDownload(ItemData data)
        {
            string subscriber = data.GetParameter<string>("Subscriber");
            // Subscriber and Repository each become one folder name in the log path, so values
            // with invalid file-name characters (path separators among them), '.' or '..' are
            // turned away here.
            if (string.IsNullOrEmpty(subscriber) || !IsSingleNameSegment(subscriber))
            {
                return new MemoryDownload<string>();
            }

            string repository = data.GetParameter<string>("Repository");
            if (string.IsNullOrEmpty(repository) || !IsSingleNameSegment(repository))
            {
                return new MemoryDownload<string>();
            }

            long? id = data.GetNullableParameter<long>("Id");

            // If a client is requesting to receive subscriber logging data and if no log id parameter
            // was passed, then try to figure out the last log id now
            if (!id.HasValue)
            {
                SubscriberSystem subscriberSystem = ServerApplication.GetSystem<SubscriberSystem>();
                id = subscriberSystem.GetLastEventNumber(subscriber, repository);
            }

            // Logs are kept in one folder per subscriber and repository, for example
            // SubscriberLogs\Sub1\RepoA.
            string relativePath = string.Format("SubscriberLogs\\{0}\\{1}", subscriber, repository);

            // Blocks hold 1000 events numbered from 1: id 2345 gives 2000 + 1 = 2001 and an end of
            // 3000, so the file is 00002001_00003000.xml. An id of 1000 lands in 1001 to 2000, and
            // 0 in 1 to 1000.
            long logBeginId = (id.Value / 1000L * 1000L) + 1;
            long logEndId = logBeginId + 999L;

            FileInfo block;
            // The relative name is resolved to a Windows path through WFFileInfo, and only that
            // path is kept once the reference is disposed.
            using (WindowsFileRef info = new WFFileInfo(string.Format("{0}\\{1}_{2}.xml", relativePath,
                logBeginId.ToString().PadLeft(8, '0'), logEndId.ToString().PadLeft(8, '0'))).GetWindowsFileReference())
            {
                block = new FileInfo(info.WindowsPath);
            }

            // A block that exists but is under 100 bytes is taken as holding no events, so the
            // search steps back one block at a time, for example from 2001_3000 to 1001_2000. It
            // stops at the first missing file or once the begin id is no longer positive.
            while (block.Exists && (block.Length < 100 && logBeginId > 0))
            {
                logBeginId -= 1000;
                logEndId -= 1000;
                using (WindowsFileRef info = new WFFileInfo(string.Format("{0}\\{1}_{2}.xml", relativePath,
                    logBeginId.ToString().PadLeft(8, '0'), logEndId.ToString().PadLeft(8, '0'))).GetWindowsFileReference())
                {
                    block = new FileInfo(info.WindowsPath);
                }
            }

            // An existing XML block is sent as it is.
            if (block.Exists)
            {
                return new BinaryFileDownload(block);
            }

            // The subscriber may have archived its logs as zip files, so extract them with the processor.
            string tempFolder = Path.GetTempPath() + block.Name;
            // tempFolder was computed above from the XML block name, so it matches the path the
            // extracted file is read from below. Every "xml" in the full path becomes "zip" to
            // find the archived block.
            block = new FileInfo(block.FullName.Replace("xml", "zip"));
            if (block.Exists)
            {
                // The processor gets three quoted arguments: an ErrorLogExtract command with the
                // zip path, the XML file name, and the temporary folder.
                string processorArguments = string.Format(@"""ErrorLogExtract:{0}"" ""{1}"" ""{2}""",
                                                block.FullName,
                                                Path.ChangeExtension(block.Name, "xml"),
                                                Path.GetTempPath());
                Process process = Process.Start(
                    "Obnevio.Workflow.Activities.83.Processor.exe",
                    processorArguments);

                // Blocks the request until the processor exits, so the extraction has finished
                // before the file is opened below.
                process.WaitForExit();
                BinaryFileDownload zipDownload =
                    new BinaryFileDownload(new FileInfo(Path.GetTempPath() + block.Name.Replace("zip", "xml")));
                // A failure to delete the temporary file is ignored and the download is still
                // returned.
                try
                {
                    File.Delete(tempFolder);
                }
                catch (Exception)
                { }
                return zipDownload;
            }

            // Neither an XML nor a zip block exists for this id.
            return new MemoryDownload<string>();
        }

        /// <summary>
        /// True when the value can stand as one file or folder name: none of the platform's invalid
        /// file-name characters, and not "." or "..".
        /// </summary>
        private static bool IsSingleNameSegment(string value)
        {
            return value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && value != "."
                && value != "..";
        }
    }
}
