using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Obnevio.Workflow.ActivityActivation;
using System.Resources;

[assembly: Activity(typeof(Obnevio.Workflow.Activities.ScheduleOcr.ScheduleOcr))]
[assembly: ProxyEx(typeof(Obnevio.Workflow.Activities.ScheduleOcr.ScheduleOcrProxyEx))]

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("Obnevio.Workflow.Activities.ScheduleOcr")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Obnevio")]
[assembly: AssemblyProduct("Obnevio.Workflow.Activities.ScheduleOcr")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: NeutralResourcesLanguage("en-US")]

//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("8.3.0.0")]
[assembly: AssemblyFileVersion("8.3.0.0")]

[assembly: Guid("D230143C-04B3-4C4C-ACB4-A08A942AAD10")]

[assembly: ActivityResource(@"Activities.ScheduleOcr.Images.ScheduleOcr.gif", "", "Images.ScheduleOcr.gif"),
	ActivityResource(@"Obnevio.Workflow.Activities.ScheduleOcr.Strings.resources", "Obnevio.Workflow.Activities.ScheduleOcr.Strings.resources", "Strings.resources")]
