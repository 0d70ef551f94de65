using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Workflow.ComponentModel;

[assembly: AssemblyTitle("Obnevio Workflow 8.3 Runtime")]

#if (LasDebug)
[assembly: AssemblyConfiguration("Debug")]
#endif
#if (!LasDebug)
[assembly: AssemblyConfiguration("Release")]
#endif

[assembly: AssemblyVersion("8.3.0.0")]
[assembly: CLSCompliant(true)]
[assembly: ComVisible(false)]
[assembly: NeutralResourcesLanguageAttribute("en-US")]

[assembly: AssemblyFileVersion("8.3.0.0")]
[assembly: AssemblyProduct("Obnevio(R) Workflow")]
[assembly: AssemblyCopyright("Copyright (c) Obnevio 2000-2014.  All rights reserved.")]
[assembly: AssemblyTrademark("Obnevio(R)")]
[assembly: BaseVersion("8.3.0.0")]

#if (LasDebug)
[assembly: CodeLanguage(CodeLanguage.CSharp, false)]
#endif
#if (!LasDebug)
[assembly: CodeLanguage(CodeLanguage.CSharp, true)]
#endif
