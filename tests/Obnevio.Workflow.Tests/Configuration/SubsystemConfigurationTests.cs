/*
 * Writes a complete configuration file to a fresh temporary folder and reads two sections from it
 * by path. The subsystem list is read with its order, enabled flags and parameter. The task
 * section is read for its single runtime, with thread count and executors. The second test puts
 * the same text beside a program file, as that program's configuration, and checks that reading it
 * leaves the program file unchanged. Each test deletes its folder in finally, even when an assert
 * fails.
 */
using System.IO;
using System.Linq;
using Obnevio.Workflow.Configuration;
using Xunit;

namespace Obnevio.Workflow.Tests.Configuration
{
    // The server starts the subsystems its configuration names and gives the task subsystem the
    // runtimes and executors of the section a subsystem's parameter names.
    public class SubsystemConfigurationTests
    {
        /// <summary>
        /// Both section types are registered under configSections. The Tasks subsystem's parameter
        /// names the taskDatabaseSubsystem section below it. Mail is the only element with
        /// enabled="false", and ScheduleOcr is the only executor without an instances attribute.
        /// </summary>
        private const string Config =
            "<?xml version=\"1.0\"?><configuration><configSections>" +
            "<section name=\"workflowSubsystemSection\" type=\"Obnevio.Workflow.Configuration.SubsystemSection, Obnevio.Workflow\" />" +
            "<section name=\"taskDatabaseSubsystem\" type=\"Obnevio.Workflow.Configuration.TaskSubsystemSection, Obnevio.Workflow\" />" +
            "</configSections>" +
            "<workflowSubsystemSection><workflowSubsystems>" +
            "<add name=\"Tasks\" type=\"Obnevio.Workflow.Runtime.TaskDatabaseSubsystem\" parameter=\"taskDatabaseSubsystem\" />" +
            "<add name=\"Mail\" type=\"Obnevio.Workflow.Runtime.MailSubsystem\" enabled=\"false\" />" +
            "</workflowSubsystems></workflowSubsystemSection>" +
            "<taskDatabaseSubsystem><runtimes>" +
            "<add name=\"ExternalTasks\" threads=\"2\"><executors>" +
            "<add name=\"Web\" type=\"Obnevio.Workflow.Activities.Web.Runtime.WebTaskExecutor\" instances=\"4\" />" +
            "<add name=\"ScheduleOcr\" type=\"Obnevio.Workflow.Activities.ScheduleOcr.Runtime.ScheduleOcrTaskExecutor\" />" +
            "</executors></add>" +
            "</runtimes></taskDatabaseSubsystem></configuration>";

        [Fact]
        public void SubsystemsAndTaskRuntimesAreReadFromTheConfigurationFile()
        {
            // A random folder name keeps runs from sharing files.
            string directory = Path.Combine(Path.GetTempPath(), "i3b-config-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            string file = Path.Combine(directory, "Subsystems.config");
            File.WriteAllText(file, Config);
            try
            {
                SubsystemSection subsystems = SubsystemSection.GetSection(file);
                SubsystemElement[] elements = subsystems.WorkflowSubsections.Cast<SubsystemElement>().ToArray();
                // The elements come back in file order.
                Assert.Equal(new[] { "Tasks", "Mail" }, elements.Select(e => e.Name));
                // Tasks has no enabled attribute, so enabled defaults to true.
                Assert.True(elements[0].Enabled);
                Assert.False(elements[1].Enabled);
                // Config returns the element's parameter attribute, the name of the section that
                // holds the task runtimes.
                Assert.Equal("taskDatabaseSubsystem", elements[0].Config);

                TaskSubsystemSection tasks = TaskSubsystemSection.GetSection(file);
                TaskRuntimeElement runtime = tasks.Runtimes.Cast<TaskRuntimeElement>().Single();
                Assert.Equal("ExternalTasks", runtime.Name);
                Assert.Equal(2, runtime.Threads);
                TaskExecutorElement[] executors = runtime.Executors.Cast<TaskExecutorElement>().ToArray();
                Assert.Equal(new[] { "Web", "ScheduleOcr" }, executors.Select(e => e.Name));
                Assert.Equal(4, executors[0].MaxInstances);
                // With no instances attribute, MaxInstances defaults to -1.
                Assert.Equal(-1, executors[1].MaxInstances);
                Assert.True(executors[1].Enabled);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ReadingAProgramsConfigurationKeepsTheProgram()
        {
            string directory = Path.Combine(Path.GetTempPath(), "i3b-config-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            // Server.exe exists only so that Server.exe.config sits beside a program of the same
            // name.
            string program = Path.Combine(directory, "Server.exe");
            File.WriteAllText(program, "program");
            File.WriteAllText(program + ".config", Config);
            try
            {
                // The count of 2 includes the disabled Mail element.
                Assert.Equal(2, SubsystemSection.GetSection(program + ".config").WorkflowSubsections.Count);
                Assert.Equal("program", File.ReadAllText(program));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
