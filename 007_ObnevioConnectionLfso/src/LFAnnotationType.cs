namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents the type of Obnevio annotations used in Obnevio repositories.
    /// </summary>
    public enum LFAnnotationType
    {/// <summary>                             
    /// Represents a highlight annotation.    
    /// </summary>                            
        Highlight = 0,
        /// <summary>                             
        /// Represents a blackout annotation.     
        /// </summary>                            
        Blackout = 1,
        /// <summary>                             
        /// Represents a strike out annotation.   
        /// </summary>                            
        Strikeout = 2,
        /// <summary>                             
        /// Represents an undeline annotation.    
        /// </summary>                            
        Underline = 3,
        /// <summary>                             
        /// Represents a sticky note annotation.  
        /// </summary>                            
        StickyNote = 4,
        /// <summary>                             
        /// Represents a file attachment.         
        /// </summary>                            
        Attachment = 5,
        /// <summary>                             
        /// Represents a textbox annotation.      
        /// </summary>                            
        Textbox = 6,
        /// <summary>                             
        /// Represents a bitmap.                  
        /// </summary>                            
        Bitmap = 7,
        /// <summary>                             
        /// Represents a line annotation.         
        /// </summary>                            
        Line = 8,
        /// <summary>                             
        /// Represents a rectangle annotation.    
        /// </summary>                            
        Rectangle = 9,
        /// <summary>                             
        /// Represents a vector.                  
        /// </summary>                            
        Vector = 10,
        /// <summary>                             
        /// Represents a line with an endpoint which is an arrow.
        /// </summary>                            
        Callout = 11,
        /// <summary>                             
        /// Represents a stamp annotation.        
        /// </summary>                            
        Stamp = 12,
        /// <summary>
        /// Represents an unknown annotation type.
        /// </summary>
        Unknown = 13,
        /// <summary>
        /// Represents a free hand annotation.
        /// </summary>
        Freehand = 14,
        /// <summary>
        /// Represents a polygon annotation.
        /// </summary>
        Polygon = 15,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Arrow = 16,
        ChildDocumentHotspot = 17,
        EllipseHighlight = 18,
        Nail = 19,
        Pencil = 20,
        PreviousVersionHotspot = 21,
        RectangleHighlight = 22,
        RectangleHotspot = 23,
        Redaction = 24,
        RedactionLayer = 25,
        Rubber = 26,
        SelectionHotspot = 27,
        Text = 28
    }
}
