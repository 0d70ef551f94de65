namespace Obnevio.Workflow.UI.Parameters
{
    /// <summary>Checks the names given to the arguments of an invoked workflow.</summary>
    public static class ParameterValidator
    {
        /// <summary>
        /// A token that receives an output argument needs a name, and one without the token marks
        /// "%(" and ")" (as the create-token dialog asks of a new token).
        /// </summary>
        public static void ValidateOutputParameterName(ParametersControl.ValidateNameEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Name))
                e.ErrorMessage = ActivityWarnings.Token_NoName;
            else if (e.Name.Contains("%(") || e.Name.Contains(")"))
                e.ErrorMessage = ActivityWarnings.Token_InvalidName;
        }
    }
}
