/*
 * Declares enums used by export settings: folder styles, image formats, vertical and horizontal
 * positions, shortcut views and a flag set for exported entries. Several enums add alias names
 * that share a value with an earlier member, so either name compares equal and the stored numbers
 * stay the same.
 */
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Activities;
using Obnevio.RepositoryAccess;
using Obnevio.Project;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    #region Enums

    #region FolderExportStyle Enum
    public enum FolderExportStyle
    {
        FolderShortcut,
        CopyDocuments,
        /// <summary>
        /// Aliases: Shortcut equals FolderShortcut, 0, and Maintain equals CopyDocuments, 1.
        /// </summary>
        Shortcut = FolderShortcut,
        Maintain = CopyDocuments
    }
    #endregion

    #region ImageExportFormat Enum
    public enum ImageExportFormat
    {
        PDF,
        JPEG,
        TIFF_IV,
        TIFF_LZW,
        PNG,
        /// <summary>
        /// Aliases for the five formats above; MultiPageTiff is TIFF_IV, 2, and SinglePageTiff is
        /// TIFF_LZW, 3.
        /// </summary>
        Pdf = PDF,
        Jpeg = JPEG,
        MultiPageTiff = TIFF_IV,
        SinglePageTiff = TIFF_LZW,
        Png = PNG
    }
    #endregion

    #region Vertical Position Enum
    public enum VerticalPosition
    {
        [SRDisplayName("Vertical_Position_Middle")]
        Middle,
        [SRDisplayName("Vertical_Position_Top")]
        Top,
        [SRDisplayName("Vertical_Position_Bottom")]
        Bottom,
        /// <summary>
        /// Center aliases Middle, 0, so Middle rather than Top is what an unset field holds;
        /// HorizontalPosition's Center is likewise 0.
        /// </summary>
        Center = Middle
    }
    #endregion

    #region Horizontal Position Enum
    public enum HorizontalPosition
    {
        [SRDisplayName("Horizontal_Position_Center")]
        Center,
        [SRDisplayName("Horizontal_Position_Left")]
        Left,
        [SRDisplayName("Horizontal_Position_Right")]
        Right
    }
    #endregion

    #region Shortcut View Styles
    [DefaultValue(PagesView)]
    public enum ShortcutViewStyle
    {
        /// <summary>
        /// MetadataView is 0, PagesView is set to 1, EdocView follows as 2, and Default aliases
        /// PagesView, matching the declared default.
        /// </summary>
        MetadataView,
        PagesView = 1,
        EdocView,
        Default = PagesView
    }
    #endregion

    #region ExportedEntryFlags Enum
    [Flags]
    public enum ExportedEntryFlags
    {
        None = 0x0,
        LimitEntrySize = 0x1,
        ReplaceWithShortcut = 0x2,
        ZipDocument = 0x4,
        ZipFolder = 0x8,
        IncludeImages = 0x10,
        IncludeText = 0x20,
        ApplyAnnotations = 0x40,
        EncrytPDF = 0x80,
        FilterType = 0x100,
        UseIncludeFilter = 0x200,
        UseExcludeFilter = 0x400,
        IncludeSubfolders = 0x800,
        UseDocSizeFilter = 0x1000,
        UsePageRangeFilter = 0x2000,
        NoContentWithShortcut = 0x4000,
        IncludeEdocFile = 0x8000,
        RenderAnnotationsAsImage = 0x10000,
        DefaultWaterMark = 0x20000,
        PdfSuperCompression = 0x40000,
        UseXmlVolumeStructure = 0x10000000,
    }
    #endregion

    #endregion
}
