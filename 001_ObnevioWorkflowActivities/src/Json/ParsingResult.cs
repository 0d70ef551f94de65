/*
 * JSON parse outcome: Error 0, the default, JObject 1, JArray 2.
 */
namespace Obnevio.Workflow.Activities.Json
{
    #region Parsing Result for Parsing Json Files
    public enum ParsingResult
    {
        Error = 0,
        JObject = 1,
        JArray = 2
    }
    #endregion
}
