namespace Obnevio.ComponentModel
{
    /// <summary>
    /// The language of a script activity's code.
    /// </summary>
    public enum ScriptLanguage
    {
        CSharp,
        VisualBasic
    }
}
