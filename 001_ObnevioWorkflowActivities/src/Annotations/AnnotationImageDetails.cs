/*
 * Declares the merge modes for annotation placement, each tagged with a display-name key, and an
 * annotation property list; PagePlacement.Calculate stops after placement on None and runs
 * conflict detection otherwise.
 */
namespace Obnevio.Workflow.Activities.Annotations
{
    public enum AnnotationMergingOption
    {
        [SRDisplayNameAttribute("AnnotationMergingOption_None")]
        None = 0,
        [SRDisplayNameAttribute("AnnotationMergingOption_Replace")]
        Replace,
        [SRDisplayNameAttribute("AnnotationMergingOption_AppendText")]
        AppendText,
        [SRDisplayNameAttribute("AnnotationMergingOption_Cascade")]
        Cascade
    }
    public enum AnnotationProperty
    {
        Color = 0,
        Text,
        Name,
        BorderColor,
        BorderStyle,
        BorderThickness,
        Rotation,
        TextSize,
        Opacity,
        AnnotationSecurityType
    }
}
