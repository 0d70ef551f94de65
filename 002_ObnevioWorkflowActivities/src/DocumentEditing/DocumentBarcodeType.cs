namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>The bar codes a merge field can be drawn as; Custom takes its symbology from the field options.</summary>
    public enum DocumentBarcodeType
    {
        QR,
        Code39,
        Code128,
        Codabar,
        UPCA,
        UPCE,
        Code93,
        Interleaved2of5,
        EAN8,
        EAN13,
        PDF417,
        Datamatrix,
        Custom
    }
}
