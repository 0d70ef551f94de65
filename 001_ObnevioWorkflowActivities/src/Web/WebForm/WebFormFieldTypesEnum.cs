/*
 * Two web form field kinds, Text as the zero default and File.
 */
namespace Obnevio.Workflow.Activities.Web.WebForm
{
    public enum WebFormFieldTypesEnum
    {
        [SRDisplayName("WebFormFieldTypesEnum_Text")]
        Text = 0,
        [SRDisplayName("WebFormFieldTypesEnum_File")]
        File
    }
}
