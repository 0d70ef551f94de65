using System;
using System.IO;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server runs licensed only with a verified licence: no licence file, or a file that no installed key verifies, leaves it unlicensed.
    public class LicenseSystemTests
    {
        [Fact]
        public void ServerStaysUnlicensedWithoutAndWithALicenceFile()
        {
            var licenses = new LicenseSystem();
            licenses.CheckLicense();
            Assert.False(licenses.IsWorkflowLicensed());
            Assert.Contains("no licence file", licenses.Status);

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LF.lic");
            File.WriteAllText(file, "<License Product=\"Workflow\" />");
            try
            {
                licenses.CheckLicense();
                Assert.False(licenses.IsWorkflowLicensed());
                Assert.Contains("cannot be verified", licenses.Status);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
