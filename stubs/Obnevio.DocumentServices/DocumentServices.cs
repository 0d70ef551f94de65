[assembly: System.Reflection.AssemblyVersion("10.4.0.0")]
namespace Obnevio.DocumentServices { internal class Placeholder { } }
