namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Where a published token is read: the activity, its property, and the rest of the token's path ("Activity.Property.Part").</summary>
    public class TokenBindingPath
    {
        private readonly string rest;

        public TokenBindingPath(Token token)
        {
            string[] parts = (token.Expression ?? string.Empty).Split(new[] { '.' }, 3);
            this.ActivityName = parts[0];
            this.PropertyName = parts.Length > 1 ? parts[1] : string.Empty;
            this.rest = parts.Length > 2 ? "." + parts[2] : string.Empty;
        }

        public string ActivityName { get; set; }

        public string PropertyName { get; set; }

        /// <summary>"Activity.Property.Part", as the publisher binds the token.</summary>
        public string BindingPath
        {
            get { return this.ActivityName + "." + this.PropertyName + this.rest; }
        }
    }
}
