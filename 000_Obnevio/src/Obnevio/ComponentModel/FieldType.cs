namespace Obnevio.ComponentModel
{
    /// <summary>
    /// The kind of value a field holds: the repository's template field types, the document field
    /// types, and the edit-control types that a field value is entered with.
    /// </summary>
    public enum FieldType
    {
        Unknown,
        None,
        String,
        Alpha,
        Text,
        StringListing,
        List,
        LtList = List,
        Number,
        Decimal,
        Integer,
        Short,
        ShortInteger,
        Long,
        LongInteger,
        Date,
        DateTime,
        ShortDateTime,
        Time,
        DayMonthYear,
        DatePicker,
        DatePickerWithTime,
        TimePicker,
        Blob,
        Binary,
        Picture,
        Signature
    }
}
