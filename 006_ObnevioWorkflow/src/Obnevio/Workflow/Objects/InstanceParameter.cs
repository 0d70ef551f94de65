namespace Obnevio.Workflow.Objects
{
    /// <summary>A value a new workflow instance starts with, under the name of the token that gives it.</summary>
    public class InstanceParameter
    {
        public InstanceParameter(string tokenName, object value)
        {
            this.TokenName = tokenName;
            this.Value = value;
        }

        public string TokenName { get; private set; }

        public object Value { get; private set; }
    }
}
