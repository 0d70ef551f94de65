namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Gives the safe (identifier) form of a name, as an activity's SafeName is made from its display name.</summary>
    public interface INameValidationService
    {
        string GetSafeName(string name);
    }
}
