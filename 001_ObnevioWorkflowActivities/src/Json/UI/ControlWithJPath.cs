namespace Obnevio.Workflow.Activities.Json.UI
{
    /// <summary>
    /// The JSONPath input of the read JSON dialog: the text box with its tokens and expression buttons, as the regular
    /// expression input has them (the dialog turns the regular expression test off).
    /// </summary>
    public class ControlWithJPath : Obnevio.UI.ControlWithRegularExpressions
    {
    }
}
