using System;

namespace Obnevio.Workflow.Activities.Annotations
{
    #region PagePart Enum
    /// <summary>
    /// Positions run 1 to 9 in reading order, row by row: top row 1 to 3, middle row 4 to 6, bottom
    /// row 7 to 9.
    /// </summary>
    public enum PagePart
    {
        [SRDisplayName("AnnotationPagePartTL")]
        TopLeft = 1,

        [SRDisplayName("AnnotationPagePartTM")]
        TopMiddle = 2,

        [SRDisplayName("AnnotationPagePartTR")]
        TopRight = 3,

        [SRDisplayName("AnnotationPagePartML")]
        MiddleLeft = 4,

        [SRDisplayName("AnnotationPagePartMM")]
        MiddleMiddle = 5,

        [SRDisplayName("AnnotationPagePartMR")]
        MiddleRight = 6,

        [SRDisplayName("AnnotationPagePartBL")]
        BottomLeft = 7,

        [SRDisplayName("AnnotationPagePartBM")]
        BottomMiddle = 8,

        [SRDisplayName("AnnotationPagePartBR")]
        BottomRight = 9,

        // The Custom entry should always be the last entry
        // All others are tied to specific numeric values
        // Custom should be a high enough value to never create a collision
        [SRDisplayName("AnnotationPagePartCustom")]
        Custom = 10
    }
    #endregion
}
