/*
 * Three options for comparing PDF field proxies: caption, token name and tab order.
 */
namespace Obnevio.Workflow.Activities.PDF
{
    using System;

    [Flags]
    public enum PDFFieldProxyCompareOptions
    {
        FieldCaption,
        FieldTokenName,
        FieldTabOrder
    }
}
