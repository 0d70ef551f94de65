namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Where a published token is read: the activity, its property, and the rest of the token's path ("Property.Part").</summary>
    public class TokenBindingPath
    {
        private readonly string rest;

        public TokenBindingPath(Token token)
        {
            string expression = token.Expression ?? string.Empty;
            int separator = expression.IndexOf('.');
            this.ActivityName = token.ActivityName;
            this.PropertyName = separator < 0 ? expression : expression.Substring(0, separator);
            this.rest = separator < 0 ? string.Empty : expression.Substring(separator);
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
