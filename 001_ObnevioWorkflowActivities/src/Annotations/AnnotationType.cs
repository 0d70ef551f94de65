/*
 * Annotation kinds with fixed codes 8, 10 and 16; none of them is 0.
 */
using System;

namespace Obnevio.Workflow.Activities.Annotations
{
    #region AnnotationType Enum
    public enum AnnotationType
    {
        StickyNote = 8,
        Textbox = 10,
        Stamp = 16,
    }
    #endregion
}
