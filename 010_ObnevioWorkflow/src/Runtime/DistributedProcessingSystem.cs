using System.ComponentModel;
using System.ServiceModel;
using Obnevio.DistributedProcessing.Common;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The link to the distributed-processing cluster that the schedule-OCR task hands its jobs
    /// to; started and told of workflow runtimes like the other workflow subsystems.
    /// </summary>
    [DisplayName("Distributed Computing Cluster")]
    public sealed class DistributedProcessingSystem : WorkflowSubsystem
    {
        /// <summary>Hands the job to the server at http://Host:Port/DPS; its faults reach the caller.</summary>
        public void RunJobAsyncWithCreate(DistributedProcessingServerProperties server, JobArgs jobArgs, out JobId jobId)
        {
            var factory = new ChannelFactory<IJobScheduler>(new BasicHttpBinding(), new EndpointAddress(new System.UriBuilder("http", server.Host, server.Port, "DPS").Uri));
            try
            {
                jobId = factory.CreateChannel().RunJobAsyncWithCreate(jobArgs);
                factory.Close();
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }
    }
}
