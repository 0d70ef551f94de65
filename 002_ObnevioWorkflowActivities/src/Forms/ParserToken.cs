/*
 * Three parser token kinds. Empty is 0 and therefore the default.
 */
namespace Obnevio.Workflow.Activities.Forms
{
    using System;

    public enum ParserToken
    {
        Empty,
        Error,
        Attribute
    }
}
