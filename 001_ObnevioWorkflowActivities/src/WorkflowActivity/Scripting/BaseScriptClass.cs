using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// The BaseScriptClass is the parent of the SDKScriptClass, RAScriptClass and ToolkitScriptClass objects. 
    /// </summary>
    public abstract class BaseScriptClass : LegacyScript
    {
    }
}
