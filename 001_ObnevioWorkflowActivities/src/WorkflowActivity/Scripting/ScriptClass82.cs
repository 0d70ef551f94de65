using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;

namespace WorkflowActivity.Scripting
{
	/// <summary>
	/// The ScriptClass82 provides the necessary base class for a user script if you have scripting turned on for the same workflow to which your script belongs.
	/// </summary>
    public abstract class ScriptClass82 : LegacyScript
    {
    }
}
