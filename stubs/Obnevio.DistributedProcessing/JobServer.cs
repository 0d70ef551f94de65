// Stands in for the distributed-processing server's job endpoint (not part of this product's source, and no registry
// serves it): it takes a job for a module it holds, numbers it in its job group and queues it; a job for a module it
// lacks is refused (ModuleNotFound), and so is any job past the number it can queue (JobRejected: the server is busy).
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Obnevio.DistributedProcessing.Common
{
    [ServiceContract]
    public interface IJobScheduler
    {
        [OperationContract]
        [FaultContract(typeof(DpsFault))]
        JobId RunJobAsyncWithCreate(JobArgs jobArgs);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public sealed class JobServer : IJobScheduler, IDisposable
    {
        private readonly ServiceHost host;
        private readonly HashSet<string> modules;
        private readonly int capacity;
        private readonly JobGroupId group = new JobGroupId(1);

        /// <summary>Serves at http://host:port/DPS (the address the workflow server's DPS system calls).</summary>
        public JobServer(string hostName, int port, int capacity, params string[] modules)
        {
            this.capacity = capacity;
            this.modules = new HashSet<string>(modules);
            this.host = new ServiceHost(this);
            this.host.AddServiceEndpoint(typeof(IJobScheduler), new BasicHttpBinding(), new UriBuilder("http", hostName, port, "DPS").Uri);
            this.host.Open();
        }

        /// <summary>The jobs queued, in order; a job's number is its place here, counted from 1.</summary>
        public List<JobArgs> Jobs { get; } = new List<JobArgs>();

        public JobId RunJobAsyncWithCreate(JobArgs jobArgs)
        {
            if (!this.modules.Contains(jobArgs.ModuleName))
                throw Fault(DpsErrorCode.ModuleNotFound, "No module named " + jobArgs.ModuleName);
            if (this.Jobs.Count >= this.capacity)
                throw Fault(DpsErrorCode.JobRejected, "The server is busy");
            this.Jobs.Add(jobArgs);
            return new JobId(this.group, this.Jobs.Count);
        }

        private static FaultException<DpsFault> Fault(DpsErrorCode code, string message)
        {
            return new FaultException<DpsFault>(new DpsFault { ErrorCode = code, Message = message }, message);
        }

        public void Dispose()
        {
            this.host.Close();
        }
    }
}
