/*
 * Collects the workflow code's shared text resources and small helpers into nested static holders:
 * format patterns, file extensions and dialog filters, settings and temp folder paths,
 * culture-aware conversions of sizes, dates, times and spans, date-range calculators, XML value
 * serialization, assembly authorization, button captions and parameter identifiers. Most text is
 * built by combining the Formatting patterns with localized texts from CommonWorkflowStrings, so
 * editing one pattern changes every string composed from it. Nearly all members are stateless;
 * only Convert keeps two static fields that cache the derived short time pattern between calls.
 * WriteStandardValuesXml and ParseStandardValuesXml form a pair: the writer emits Value elements
 * with a Type attribute that the parser maps back to typed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Static holder whose nested classes group constants and helpers by purpose; nothing here is
    /// instantiated, and callers reach every member through the nested class names.
    /// </summary>
    public static class CommonWorkflowSR
    {
        #region System Resources
        #region Generic
        /// <summary>
        /// Passes the resource name straight to CWFSR.GetString and returns whatever that lookup
        /// gives, so lookup failures behave as CWFSR defines them.
        /// </summary>
        public static string GetString(string resourceString)
        {
            return CWFSR.GetString(resourceString);
        }

        /// <summary>
        /// Fixed English text kept as a constant rather than a localized resource.
        /// </summary>
        public const string XmlConfigurationHasBeenChanged = "The xml serialization has been changed.";
        /// <summary>
        /// Forty dashes, written as a constant so header and footer lines of an error log entry
        /// match exactly.
        /// </summary>
        public const string ErrorLogMessageHeaderAndFooter = "----------------------------------------";

        /// <summary>
        /// Cuts value to at most length characters from its start; for example "workflow" with
        /// length 4 gives "work". A null value or one already short enough is returned unchanged.
        /// </summary>
        public static string TrimStringToLength(string value, int length)
        {
            // length must not be negative: with a negative length the comparison holds for any
            // non-null value and Substring throws ArgumentOutOfRangeException.
            if (value != null && value.Length > length)
            {
                return value.Substring(0, length);
            }
            return value;
        }

        #endregion

        #region Formatting

        // Before using these, consider that immutable strings (once constructed, a string does not change) set for parsing and formatting are not good candidates for localization.
        // If you are trying to add a constant to be localized instead of to a predefined place, that is ok as long as they are not parsed. (Error messages can be predefined related to localization as well)
        // These are not a single point of truth. Feel free to create new constants if they don't fit into these categories and are needed for parsing or formatting specilized types of information.
        public class Formatting
        {
            // Common Formatting
            public const string AsideFormat = "{0} ({1})";
            /// <summary>
            /// Uses a CRLF line break, so the aside appears on its own line under the main text, as
            /// in "Name" then "(detail)".
            /// </summary>
            public const string AsideNewLineFormat = "{0}\r\n({1})";
            public const string QuotedAsideFormat = "{0} \"{1}\"";
            public const string BracketAsideFormat = "{0} [{1}]";
            public const string BracketFormat = "[{0}]";
            public const string ParenFormat = "({0})";
            public const string ParenPairFormat = "({0} {1})";

            public const string UrlPairFormat = "{0}/{1}";
            /// <summary>
            /// Joins with a literal backslash, so the result follows Windows path syntax without
            /// the checks that Path.Combine applies.
            /// </summary>
            public const string FolderPairFormat = "{0}\\{1}";
            public const string PeriodPairFormat = "{0}.{1}";

            // Workflow Specialized Formatting
            public const string BindingFormat = "({0}::{1})";
            /// <summary>
            /// Shortened binding text that drops the parentheses and double colon of BindingFormat
            /// and puts three dots between the two parts.
            /// </summary>
            public const string BindingFormatShort = "{0}...{1}";

            // String Formatting
            public const string RangeFormat = "{0}-{1}";
            /// <summary>
            /// Same range as RangeFormat with a space on each side of the dash, e.g. "1 - 5"
            /// instead of "1-5".
            /// </summary>
            public const string RangeFormat2 = "{0} - {1}";
            public const string QuotedFormat = "'{0}'";
            public const char TabCharacter = '\t';
            public const string Space = " ";
            public const string Colon = ":";
            public const string PairFormat = "{0} {1}";
            public const string DashFormat = "{0}-{1}";
            public const string DashFormatWithSpaces = "{0} - {1}";
            /// <summary>
            /// Key and value with no spaces, e.g. "Timeout=30"; EqualsFormatWithSpaces gives
            /// "Timeout = 30".
            /// </summary>
            public const string EqualsFormat = "{0}={1}";
            public const string EqualsFormatWithSpaces = "{0} = {1}";
            public const string TupleFormat = "{0} {1} {2}";
            public const string UnderscorePairFormat = "{0}_{1}";
            public const string UnderscoreTuple3Format = "{0}_{1}_{2}";
            public const string AtPairFormat = "{0}@{1}";

            // colon formating
            public const string ColonFormat = "{0}:";
            public const string AngleBracketFormat = "<{0}>";
            public const string ColonFormatWithSpace = "{0}: ";
            public const string ColonPairFormat = "{0}: {1}";
            public const string ColonPairFormat2 = "{0} : {1}";
            public const string ColonPairFormat3 = "{0}:{1}";
            public const string ColonTupleFormat = "{0}: {1} {2}";
            /// <summary>
            /// Puts the value on the next line after the label, separated by CRLF;
            /// ColonPairNewLineFormat2 instead ends the whole pair with CRLF.
            /// </summary>
            public const string ColonPairNewLineFormat = "{0}:\r\n{1}";
            public const string ColonPairNewLineFormat2 = "{0}: {1}\r\n";
            public const string CommaPairFormat = "{0}, {1}";
            public const string PipePairFormat = "{0}|{1}";

            // Bullet point formatting
            public const string BulletPointWithTrailingSpace = "• ";
            /// <summary>
            /// Bullet with key and value, e.g. "• Status: Running"; the indented variant below
            /// prefixes the same text with eight spaces so it lines up with IndentFormat.
            /// </summary>
            public const string BulletPointColonPairFormat = "• {0}: {1}";
            public const string BulletPointColonPairFormatWithIndent = "        • {0}: {1}";
            public const string BulletPointColonTupleFormat = "• {0}: {1} {2}";
            public const string BulletPoint = "•";
            public const string BulletPointSpaceFormat = "• {0}";
            public const string BulletPointSmallIndentFormat = "  • {0}";
            public const string BulletPointNewLineFormat = "{0}\r\n• {1}";

            // list formating
            public const string Comma = ",";
            public const string CommaListSeparator = ", ";
            public const string SemiColonListSeparator = "; ";
            /// <summary>
            /// Appends three dots to a value, the same suffix that Buttons.EllipsisSuffix adds to
            /// dialog-opening captions.
            /// </summary>
            public const string EllipsisFormat = "{0}...";

            // long text formatting
            public const string IndentFormat = "        {0}";// 8 spaces for multiline tips because of nesting text withing nested forms unclear as to what formating will be required. This looked good with both outter most and nested text.
            /// <summary>
            /// Eight-space indent followed by a colon pair, matching the width of Indent and
            /// IndentFormat.
            /// </summary>
            public const string IndentColonPairFormat = "        {0}: {1}";
            public const string Indent = "        ";

            // Special Formatting: below is unusual enough that these need special formatting. Generally the strings above are okay to combine and use variations of because they just concatenate.
            public const string ErrorCodeHelpTopicFormat = "Error Code {0}";
            public const string ErrorCodesHelpTopicPrefix = "Error Code";
            /// <summary>
            /// Two-slot pattern joined by a single space, e.g. the prefix and a code number, giving
            /// text such as "Error Code 42".
            /// </summary>
            public const string ErrorCodeHelpTopicOrderingFormat = "{0} {1}";

            /// <summary>
            /// Formats any object through ColonFormat, so 5 becomes "5:" and null becomes ":"
            /// because string.Format writes null arguments as empty.
            /// </summary>
            public static string AppendColon(object value)
            {
                return string.Format(ColonFormat, value);
            }

            /// <summary>
            /// Uses ColonPairFormat, so ("Name", "Alpha") becomes "Name: Alpha".
            /// </summary>
            public static string FormatColonPair(object key, object value)
            {
                return string.Format(ColonPairFormat, key, value);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Extension constants, folder name parts, dialog filter strings and path helpers for
        /// settings and temp folders; the filters use the "description|pattern" pairs that file
        /// dialogs read.
        /// </summary>
        public class Files
        {
            public const string TextFileExtension = ".txt";
            public const string PfxFileExtension = ".pfx";
            public const string RtfFileExtension = ".rtf";
            public const string WfiFileExtension = ".wfi";
            public const string XmlFileExtension = ".xml";
            public const string WfxFileExtension = ".wfx";
            public const string CSharpFileExtension = ".cs";
            public const string VBFileExtension = ".vb";
            public const string DllFileExtension = ".dll";
            public const string ExeFileExtension = ".exe";
            public const string PDFFileExtension = ".pdf";
            public const string LogFileExtension = ".log";
            public const string CsvFileExtension = ".csv";

            // supported images
            public const string JpegFileExtension = ".jpg";
            /// <summary>
            /// Second JPEG spelling so filters and the image set match both ".jpg" and ".jpeg"
            /// files.
            /// </summary>
            public const string JpegFileExtension2 = ".jpeg";
            public const string PngFileExtension = ".png";
            public const string GifFileExtension = ".gif";
            public const string TiffFileExtension = ".tif";
            public const string BmpFileExtension = ".bmp";
            /// <summary>
            /// Not part of ImageFileExtensions below, so the all-images filters do not match ".ico"
            /// files.
            /// </summary>
            public const string IcoFileExtension = ".ico";

            // folder paths
            public const string LicxFileExtension = ".licx";
            public const string DataFolderName = "ServerData";
            /// <summary>
            /// Folder part under the roaming application data folder that LoadSettingsFileOld
            /// searches.
            /// </summary>
            public const string WorkflowTempPathPart80 = @"Obnevio\Workflow";
            /// <summary>
            /// Folder part under the roaming application data folder that CreateDesignerTempFolder
            /// builds on.
            /// </summary>
            public const string WorkflowTempPathPartCurrent = @"Obnevio\WF\Temp Files";
            /// <summary>
            /// Folder part used by CreateSettingsFile for the per-user folder and by
            /// GetSettingsFile for the machine-wide fallback folder.
            /// </summary>
            public const string WorkflowFilePathPartCurrent = @"Obnevio\WF";
            public const string WorkflowFilePathPart83 = @"Obnevio\Workflow 8.3";

            // files
            public const string ServerCacheFile = "ServerCacheFile.txt";

            /// <summary>
            /// Builds a new case-insensitive set of six wildcard patterns on every read, "*.jpg",
            /// "*.jpeg", "*.png", "*.gif", "*.tif" and "*.bmp", so callers cannot alter a shared
            /// instance.
            /// </summary>
            private static HashSet<string> ImageFileExtensions
            {
                get { return new HashSet<string>(StringComparer.OrdinalIgnoreCase) { string.Format("*{0}", Files.JpegFileExtension), string.Format("*{0}", Files.JpegFileExtension2), string.Format("*{0}", Files.PngFileExtension), string.Format("*{0}", Files.GifFileExtension), string.Format("*{0}", Files.TiffFileExtension), string.Format("*{0}", Files.BmpFileExtension) }; }
            }

            /// <summary>
            /// Joins the image patterns with "; ", giving a pattern list such as "*.jpg; *.jpeg;
            /// *.png" and so on.
            /// </summary>
            public static string AllImagesExtensionFilter
            {
                get { return string.Join(CommonWorkflowSR.Formatting.SemiColonListSeparator, ImageFileExtensions); }
            }

            public static string AllImagesFileFilter
            {
                get
                {
                    // Reads the set once so the description part and the pattern part come from
                    // the same instance: the description lists patterns separated by ", " inside
                    // parentheses after the ImageFiles text, then a pipe, then the same patterns
                    // separated by "; ".
                    var extensions = ImageFileExtensions; return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.ImageFiles, string.Join(CommonWorkflowSR.Formatting.CommaListSeparator, extensions)), string.Join(CommonWorkflowSR.Formatting.SemiColonListSeparator, extensions));
                }
            }

            public static string LicenseFileFilter
            {
                // Same shape as the other single-extension filters: "<text> (*.licx)|*.licx",
                // where the text is CommonWorkflowStrings.LicenseFiles.
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.LicenseFiles, "*" + Files.LicxFileExtension), "*" + Files.LicxFileExtension); }
            }

            public static string LogFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.LogFileName, "*" + Files.LogFileExtension), "*" + Files.LogFileExtension); }
            }

            public static string PfxFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.PfxFileName, "*" + Files.PfxFileExtension), "*" + Files.PfxFileExtension); }
            }

            public static string RtfFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.RtfFileName, "*" + Files.RtfFileExtension), "*" + Files.RtfFileExtension); }
            }

            public static string TextFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.TextFileName, "*" + Files.TextFileExtension), "*" + Files.TextFileExtension); }
            }

            public static string XmlFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.XmlFileName, "*" + Files.XmlFileExtension), "*" + Files.XmlFileExtension); }
            }

            public static string WfiFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.WfiFileName, "*" + Files.WfiFileExtension), "*" + Files.WfiFileExtension); }
            }

            public static string WfxFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.WfxFileName, "*" + Files.WfxFileExtension), "*" + Files.WfxFileExtension); }
            }

            public static string CSharpFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.CSharpFileName, "*" + Files.CSharpFileExtension), "*" + Files.CSharpFileExtension); }
            }

            public static string PDFFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.PDFFileName, "*" + Files.PDFFileExtension), "*" + Files.PDFFileExtension); }
            }

            public static string DesignerFileFilter
            {
                // Joins the two filters with a pipe, yielding a filter with two entries, first the
                // .wfx entry and then the .wfi entry, that a file dialog shows as separate
                // choices.
                get { return Files.JoinFileFilters(Files.WfxFileFilter, Files.WfiFileFilter); }
            }

            public static string CsvFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.DelimitedTextFileName, "*" + Files.CsvFileExtension), "*" + Files.CsvFileExtension); }
            }

            public static string AllFilesFileFilter
            {
                //% locBegin 794: File filter for all file types
                //% locEnd
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.AllFilesName, "*.*"), "*.*"); }
            }

            /// <summary>
            /// Describes both patterns in one entry: "&lt;text&gt; (*.dll, *.exe)|*.dll; *.exe", so
            /// a single dialog choice matches both extensions.
            /// </summary>
            public static string ClassLibraryFileFilter
            {
                //% locBegin 795: File filter for dll/exe files
                //% locEnd
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.DllFileName, "*" + Files.DllFileExtension + CommonWorkflowSR.Formatting.CommaListSeparator + "*" + Files.ExeFileExtension), "*" + Files.DllFileExtension + CommonWorkflowSR.Formatting.SemiColonListSeparator + "*" + Files.ExeFileExtension); }
            }

            public static string JPGFileFilter
            {
                // Same two-pattern shape as ClassLibraryFileFilter, covering both JPEG spellings
                // in one dialog entry.
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.FileType_JPEG, "*" + Files.JpegFileExtension + CommonWorkflowSR.Formatting.CommaListSeparator + "*" + Files.JpegFileExtension2), "*" + Files.JpegFileExtension + CommonWorkflowSR.Formatting.SemiColonListSeparator + "*" + Files.JpegFileExtension2); }
            }

            public static string PNGFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.FileType_PNG, "*" + Files.PngFileExtension), "*" + Files.PngFileExtension); }
            }

            public static string GIFFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.FileType_GIF, "*" + Files.GifFileExtension), "*" + Files.GifFileExtension); }
            }

            public static string BMPFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.FileType_BMP, "*" + Files.BmpFileExtension), "*" + Files.BmpFileExtension); }
            }

            public static string TIFFileFilter
            {
                get { return string.Format(CommonWorkflowSR.Formatting.PipePairFormat, string.Format(CommonWorkflowSR.Formatting.AsideFormat, CommonWorkflowStrings.FileType_Tiff, "*" + Files.TiffFileExtension), "*" + Files.TiffFileExtension); }
            }

            /// <summary>
            /// Puts a pipe between complete "description|pattern" filters so each becomes its own
            /// dialog entry; with no arguments it returns an empty string.
            /// </summary>
            public static string JoinFileFilters(params string[] filters)
            {
                return string.Join("|", filters);
            }

            // Settings File Name and Location
            public static string CommonSettingsFile
            {
                // Creates the per-user settings folder if needed and does not throw on an
                // IOException; then an empty string comes back instead of a path.
                get { return Files.CreateSettingsFile(Files.CommonSettingsFileName, null, true, false); }
            }

            public static string CommonSettingsFileName
            {
                // Plain file name; combined with the per-user folder by CommonSettingsFile.
                get { return "CommonSettings.xml"; }
            }

            /// <summary>
            /// Builds the per-user settings path as roaming application data, then
            /// WorkflowFilePathPartCurrent, then the optional subFolder, then fileName. Only the
            /// directory may be created here; the file itself is never created or checked.
            /// </summary>
            public static string CreateSettingsFile(string fileName, string subFolder, bool createDirectory, bool throwError)
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                folderPath = Path.Combine(folderPath, WorkflowFilePathPartCurrent);
                // A null or empty subFolder places the file directly in the base settings folder.
                if (!string.IsNullOrEmpty(subFolder))
                    folderPath = Path.Combine(folderPath, subFolder);

                var directory = new DirectoryInfo(folderPath);
                // Directory creation happens only when asked; otherwise the path is returned even
                // if the folder does not exist.
                if (!directory.Exists && createDirectory)
                {
                    try
                    {
                        directory.Create();
                    }
                    catch (IOException e)
                    {
                        // Only IOException is caught; other exceptions raised by Create pass up to
                        // the caller whatever throwError is set to.
                        ExceptionHandler.ReportSilentUIError(e);
                        if (throwError)
                            throw;

                        // Empty string tells callers the folder could not be made; GetSettingsFile
                        // then sees a missing file and falls back to the shared folder.
                        return string.Empty;
                    }
                }

                // Uses the DirectoryInfo full name, so a relative or unnormalized folder path
                // comes back fully qualified.
                return Path.Combine(directory.FullName, fileName);
            }

            /// <summary>
            /// Convenience overload for callers that do not need the per-user path that was looked
            /// at first.
            /// </summary>
            public static string GetSettingsFile(string fileName, string subFolder, bool createDirectory)
            {
                string expectedPath;
                return Files.GetSettingsFile(fileName, subFolder, createDirectory, out expectedPath);
            }

            /// <summary>
            /// Finds an existing settings file, trying the per-user folder first and then the same
            /// relative path under the machine-wide common application data folder. Returns an
            /// empty string when neither file exists.
            /// </summary>
            public static string GetSettingsFile(string fileName, string subFolder, bool createDirectory, out string expectedPath)
            {
                // throwError is false, so a failed folder creation yields an empty path here
                // rather than an exception.
                var filePath = CreateSettingsFile(fileName, subFolder, createDirectory, false);
                expectedPath = filePath;
                // expectedPath keeps the per-user path even when the file is later found in the
                // shared folder, so callers know where a saved copy would go.
                if (!File.Exists(filePath))
                {
                    // Try to find the file in the shared directory.
                    var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    commonPath = Path.Combine(commonPath, WorkflowFilePathPartCurrent);
                    if (!string.IsNullOrEmpty(subFolder))
                        commonPath = Path.Combine(commonPath, subFolder);
                    filePath = Path.Combine(commonPath, fileName);
                }
                // Checked again because the shared-folder path replaced filePath above and may not
                // exist either.
                if (!File.Exists(filePath))
                    filePath = string.Empty;

                return filePath;
            }

            /// <summary>
            /// Loads an older version of the settings file. This is used upon upgrading since the path has changed.
            /// </summary>
            /// <param name="fileName"></param>
            /// <param name="subFolder"></param>
            /// <returns></returns>
            public static string LoadSettingsFileOld(string fileName, string subFolder)
            {
                // Looks under WorkflowTempPathPart80 instead of the current folder part, which is
                // how an older settings location is reached.
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                folderPath = Path.Combine(folderPath, WorkflowTempPathPart80);
                if (!string.IsNullOrEmpty(subFolder))
                    folderPath = Path.Combine(folderPath, subFolder);

                var directory = new DirectoryInfo(folderPath);
                // Only the folder is checked; the returned path can name a file that does not
                // exist, so callers still need File.Exists.
                if (!directory.Exists)
                    return string.Empty;

                // Combined from the full directory name, the same way CreateSettingsFile builds
                // its result.
                return Path.Combine(directory.FullName, fileName);
            }

            /// <summary>The designer's temporary folder (or its sub folder): created when createChildFolder, its files deleted when makeEmpty.</summary>
            public static string CreateDesignerTempFolder(string subFolder, bool createChildFolder, bool throwError = false, bool makeEmpty = false)
            {
                // Rooted in roaming application data plus WorkflowTempPathPartCurrent; unlike the
                // settings helpers, a whitespace-only subFolder is ignored here because
                // IsNullOrWhiteSpace is used.
                var designerTempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WorkflowTempPathPartCurrent);

                if (!string.IsNullOrWhiteSpace(subFolder))
                    designerTempPath = Path.Combine(designerTempPath, subFolder);

                var designerTempDirectory = new DirectoryInfo(designerTempPath);
                // Without createChildFolder a missing folder is left missing, and its path is
                // still returned.
                if (createChildFolder && !designerTempDirectory.Exists)
                {
                    try
                    {
                        designerTempDirectory.Create();
                    }
                    catch (IOException e)
                    {
                        // With throwError false the IOException is only reported, and the method
                        // continues to return the path of a folder that may not exist.
                        ExceptionHandler.ReportSilentUIError(e);
                        if (throwError)
                            throw;
                    }
                }

                // Deletes only the files directly inside the folder; subfolders and their contents
                // are left in place, and a failing Delete throws out of the method.
                if (makeEmpty && designerTempDirectory.Exists)
                    foreach (FileInfo file in designerTempDirectory.GetFiles())
                        file.Delete();
                // Always the full path, whether or not the folder exists or was emptied.
                return designerTempDirectory.FullName;
            }

            /// <summary>
            /// Appends a text file extension to reserved device file names:
            /// <example>
            /// CON, PRN, AUX, CLOCK$, NUL, COM1-COM4, LPT1-LPT3
            /// </example>
            /// These are reserved because of backward compatibility for the OS.
            /// <br/>
            /// <br/>
            /// Also, the <paramref name="fileName"/> is cleaned up for typical invalid characters */\&lt;&gt;:"?| are converted to _
            /// </summary>
            /// <param name="fileName">The file name to be cleaned up</param>
            /// <returns></returns>
            public static string CleanFileName(string fileName)
            {
                // The whole name must match an entry, ignoring case: "con" becomes "con.txt",
                // while "con.log" or "CONSOLE" are left as they are.
                HashSet<string> forbiddenFileName = new HashSet<string>(StringComparer.OrdinalIgnoreCase){ "CON", "PRN", "AUX", "CLOCK$", "NUL", "COM1", "LPT1", "LPT2", "LPT3", "COM2", "COM3", "COM4"};
                // Runs before the character replacement, so a name such as "NUL?" does not match
                // and ends up as "NUL_".
                if (forbiddenFileName.Contains(fileName))
                    fileName += Files.TextFileExtension;

                // Character class of the nine characters asterisk, question mark, slash,
                // backslash, angle brackets, pipe, colon and double quote; each match becomes one
                // underscore, so "a:b?.txt" gives "a_b_.txt".
                string filePattern = @"[*?/\\<>|:""]";
                return Regex.Replace(fileName, filePattern, m => "_");
            }
        }

        /// <summary>
        /// Text conversions for URLs, sizes, dates, times and spans, mostly using the current
        /// culture. The class name hides System.Convert, which is why the framework type is written
        /// out in full below.
        /// </summary>
        public static class Convert
        {
            /// <summary>
            /// Together with the next field, caches the last result of GetActualShortTimeFormat;
            /// the pair is keyed only on the culture's long time pattern.
            /// </summary>
            private static string cachedLongTimePattern;
            private static string cachedActualShortTimePattern;

            /// <summary>
            /// This is a lightweight test that checks if a string contains any unicode characters. If it does, it likely requires IDN mapping to be performed by a client.
            /// It is useful for <see cref="Uri"/>'s host.
            /// </summary>
            /// <param name="value">The value to search</param>
            /// <returns></returns>
            public static bool ContainsUnicodeCharacters(string value)
            {
                // Any character above 127 is outside ASCII, so "example.com" gives false and a
                // host with an accented letter gives true; null or empty gives false.
                if (!string.IsNullOrEmpty(value))
                    return value.ToCharArray().Any(c => c > 127);
                else
                    return false;
            }

            /// <summary>
            /// The Uri constructor throws for text that is not a valid absolute URI, so this
            /// overload needs a well-formed absolute URL.
            /// </summary>
            public static Uri PerformIdnMapping(string url)
            {
                return PerformIdnMapping(new Uri(url));
            }

            /// <summary>
            /// IDN (Internationalized Domain Name) mapping is used to convert unicode characters in host names, since DNS (Domain Name) does not support them.
            /// The canonical name is retruned, or what is known as the A-label.
            /// <para>http://example.com's canonical name is also http://example.com. A host with unicode characters is returned in its xn-- form.</para>
            /// </summary>
            /// <param name="uri"></param>
            /// <returns></returns>
            public static Uri PerformIdnMapping(Uri uri)
            {
                // DNS host names are always mapped even when pure ASCII; IP address hosts with
                // only ASCII characters are returned untouched.
                if (uri.HostNameType == UriHostNameType.Dns || ContainsUnicodeCharacters(uri.Host))
                {
                    try
                    {
                        // UriBuilder lets only the host be replaced, keeping scheme, port, path
                        // and query as they were.
                        var uriBuilder = new UriBuilder(uri);
                        IdnMapping mapping = new IdnMapping();
                        // GetAscii turns each non-ASCII label into its punycode form starting with
                        // "xn--" and leaves ASCII labels as they are; it throws for labels the
                        // mapping rejects.
                        uriBuilder.Host = mapping.GetAscii(uriBuilder.Host);
                        uri = uriBuilder.Uri;
                    }
                    catch (Exception e)
                    {
                        // The failing URL is attached to the exception data before the diagnostic
                        // report, and the unmapped uri is returned, so a mapping failure never
                        // reaches the caller.
                        e.Data["URL"] = uri.ToString();
                        ExceptionHandler.DiagnosticException(e);
                    }
                }
                return uri;
            }

            public static string GetDateString(DateTime dateTime)
            {
                // Culture short date pattern and culture formatting, e.g. a date in March renders
                // as "3/15/2024" under an en-US culture and "15/03/2024" under en-GB.
                return dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
            }

            /// <summary>
            /// Switches unit at 1000 of the current unit but divides by 1024, so each displayed
            /// number stays under 1000. Example: 1500 bytes is 1500/1024 = 1.46, shown as "1.5"
            /// with the kilobytes text.
            /// </summary>
            public static string GetSizeString(long fileSize)
            {
                string sizeValue = string.Empty;
                // Values under 1000, negatives included, are shown as whole bytes with the Bytes
                // text lowercased in the UI culture, e.g. "999 bytes".
                if (fileSize < 1000)
                    sizeValue = string.Format(CommonWorkflowSR.Formatting.PairFormat, fileSize.ToString(CultureInfo.CurrentCulture), CommonWorkflowStrings.Bytes.ToLower(CultureInfo.CurrentUICulture));
                else
                {
                    // Float division; from here the value is at least 1000/1024 = 0.977 of a
                    // kilobyte.
                    float size = fileSize / 1024f;
                    string suffix = CommonWorkflowStrings.Kilobytes;

                    // Each of these four checks moves one unit up, so values stop at petabytes;
                    // anything 1000 petabytes or more is shown as a large petabyte number.
                    if (size >= 1000)
                    {
                        size /= 1024;
                        suffix = CommonWorkflowStrings.Megabytes;
                    }
                    if (size >= 1000)
                    {
                        size /= 1024;
                        suffix = CommonWorkflowStrings.Gigabyte;
                    }
                    if (size >= 1000)
                    {
                        size /= 1024;
                        suffix = CommonWorkflowStrings.Terabyte;
                    }
                    if (size >= 1000)
                    {
                        size /= 1024;
                        suffix = CommonWorkflowStrings.Petabyte;
                    }

                    // Values under 1 occur only just above a threshold, e.g. 1000 bytes is 0.977
                    // KB, so two decimals are used there ("0.98") and one decimal otherwise.
                    string precision = size < 1 ? "F2" : "F1";
                    sizeValue = string.Format(CommonWorkflowSR.Formatting.PairFormat, size.ToString(precision, CultureInfo.CurrentCulture), suffix);
                }
                return sizeValue;
            }

            /// <summary>
            /// Maps false to the Disabled text and true to Enabled.
            /// </summary>
            public static string GetIsActiveString(bool isActive)
            {
                if (!isActive)
                    return CommonWorkflowStrings.Disabled;
                return CommonWorkflowStrings.Enabled;
            }

            public static string GetTimeString(DateTime dateTime)
            {
                // Uses the long time pattern with seconds stripped, not the culture's own short
                // time pattern.
                return dateTime.ToString(GetActualShortTimeFormat(), CultureInfo.CurrentCulture);
            }

            public static string GetLongTimeString(DateTime dateTime)
            {
                // Includes seconds, since the long time pattern is used as is.
                return dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern, CultureInfo.CurrentCulture);
            }

            public static string GetLongTimeString(DateTime dateTime, CultureInfo cultureInfo)
            {
                // Both the pattern and the formatting come from the given culture, so names and
                // separators match that culture rather than the current one.
                return dateTime.ToString(cultureInfo.DateTimeFormat.LongTimePattern, cultureInfo);
            }

            public static string GetDateTimeString(DateTime dateTime)
            {
                // Joins the long date pattern and the seconds-free time pattern with a space into
                // one custom format.
                string format = string.Format(CommonWorkflowSR.Formatting.PairFormat, CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern, CommonWorkflowSR.Convert.GetActualShortTimeFormat());
                // No culture argument, so the current culture formats the value, the same culture
                // that supplied the patterns.
                return dateTime.ToString(format);
            }

            public static string GetShortDateTimeString(DateTime dateTime)
            {
                string format = string.Format(CommonWorkflowSR.Formatting.PairFormat, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CommonWorkflowSR.Convert.GetActualShortTimeFormat());
                return dateTime.ToString(format);
            }

            /// <summary>
            /// Expects an English month name in any case; "MARCH" and "march" both map to the
            /// localized March text. month must not be null, because it is lowercased first.
            /// </summary>
            public static string GetMonthString(string month)
            {
                month = month.ToLowerInvariant();
                switch (month)
                {
                    case "january":
                        return CommonWorkflowStrings.Month_January;
                    case "february":
                        return CommonWorkflowStrings.Month_February;
                    case "march":
                        return CommonWorkflowStrings.Month_March;
                    case "april":
                        return CommonWorkflowStrings.Month_April;
                    case "may":
                        return CommonWorkflowStrings.Month_May;
                    case "june":
                        return CommonWorkflowStrings.Month_June;
                    case "july":
                        return CommonWorkflowStrings.Month_July;
                    case "august":
                        return CommonWorkflowStrings.Month_August;
                    case "september":
                        return CommonWorkflowStrings.Month_September;
                    case "october":
                        return CommonWorkflowStrings.Month_October;
                    case "november":
                        return CommonWorkflowStrings.Month_November;
                    case "december":
                        return CommonWorkflowStrings.Month_December;
                    // Unknown names, including abbreviations such as "jan", give the None text
                    // instead of an exception.
                    default:
                        return CommonWorkflowStrings.None;
                }
            }

            /// <summary>
            /// Converts DateTime value to short date and time string with seconds parsed correctly.
            /// </summary>
            /// <param name="dateTime">DateTime value which will be converted to string.</param>
            /// <param name="culture">Culture of the output format. If not specified, current culture is used.</param>
            /// <returns></returns>
            public static string GetShortDateTimeStringWithSeconds(DateTime dateTime, CultureInfo culture = null)
            {
                // A null culture falls back to the current culture for both the patterns and the
                // formatting.
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Short date plus the full long time pattern with seconds, e.g. "3/15/2024 2:05:09
                // PM" under en-US.
                string format = string.Format(CommonWorkflowSR.Formatting.PairFormat, culture.DateTimeFormat.ShortDatePattern, culture.DateTimeFormat.LongTimePattern);
                return dateTime.ToString(format, culture);
            }

            /// <summary>
            /// Converts the TimeSpan to a string representing the time span in the form of "2 days 1 hour 7 minutes"
            /// The milliseconds portion is produced when precision allows it, when it is forced, or when nothing else was written.
            /// </summary>
            /// <param name="span"></param>
            /// <param name="percision"></param>
            /// <param name="alwaysIncludeMilliseconds"></param>
            /// <returns></returns>
            public static string ConvertTimeSpanToLongString(TimeSpan span, int percision = 3, bool alwaysIncludeMilliseconds = false)
            {
                // precision counts unit slots starting from the first unit written; a zero unit
                // after that still uses up a slot. Example with precision 3: 2 days 0 hours 7
                // minutes 5 seconds gives "2 days 7 minutes", since hours take slot two and
                // seconds find no slot left.
                StringBuilder sb = new StringBuilder();
                // Whole days come from TotalDays rounded down; System.Convert is written in full
                // because this class is itself named Convert.
                var days = decimal.ToInt32(Math.Floor(System.Convert.ToDecimal(span.TotalDays)));
                // Stays 0 until some unit is written, so leading zero units such as 0 days on a
                // short span do not use up slots.
                int displays = 0;
                // Days are never capped at a week or month, so 40 days prints as "40 days".
                if (days >= 1 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, days, days == 1 ? CommonWorkflowStrings.Duration_Day : CommonWorkflowStrings.Duration_Days);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                if (span.Hours > 0 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, span.Hours, span.Hours == 1 ? CommonWorkflowStrings.Duration_Hour : CommonWorkflowStrings.Duration_Hours);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                if (span.Minutes > 0 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, span.Minutes, span.Minutes == 1 ? CommonWorkflowStrings.Duration_Minute : CommonWorkflowStrings.Duration_Minutes);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                if (span.Seconds > 0 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, span.Seconds, span.Seconds == 1 ? CommonWorkflowStrings.Duration_Second : CommonWorkflowStrings.Duration_Seconds);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                // Milliseconds are considered when nothing was written yet, when forced, or when a
                // slot is still free. Example: 1 hour 30 minutes 250 ms with precision 3 fills
                // hours, minutes and a zero-seconds slot, so milliseconds are left out.
                if (sb.Length == 0 | alwaysIncludeMilliseconds || displays < percision) // when the time is zero it returns 0 milliseconds
                {
                    displays++;
                    // Non-zero milliseconds use the singular text only for exactly 1.
                    if (span.Milliseconds > 0)
                    {
                        sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat, span.Milliseconds, span.Milliseconds == 1 ? CommonWorkflowStrings.Duration_Millisecond : CommonWorkflowStrings.Duration_Milliseconds);
                    }
                    else if (alwaysIncludeMilliseconds || sb.Length == 0)
                    {
                        // A zero span, or a forced one with no milliseconds, gives "0" and the
                        // plural text; a negative span writes no unit above zero and also ends
                        // here.
                        sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, 0, CommonWorkflowStrings.Duration_Milliseconds);
                    }
                }
                // Trim removes the trailing space each unit pattern adds.
                return sb.ToString().Trim();
            }

            /// <summary>
            /// Performs a multi-platform translation of newlines in text.
            /// </summary>
            /// <param name="text"></param>
            /// <param name="replaceText"></param>
            /// <returns></returns>
            public static string TranslateNewLines(string text, string replaceText = "|")
            {
                // CRLF is replaced first so a Windows line break becomes one replacement, not two;
                // e.g. "a\r\nb\nc" gives "a|b|c" with the default.
                text = text.Replace("\r\n", replaceText);
                text = text.Replace("\n", replaceText);
                text = text.Replace("\r", replaceText);
                return text;
            }

            /// <summary>
            /// Translates newlines and bad characters for an XML file.
            /// </summary>
            /// <param name="text"></param>
            /// <param name="replaceNewlines"></param>
            /// <returns></returns>
            public static string TranslateForTestXml(string text, string replaceNewlines = "|")
            {
                text = TranslateNewLines(text, replaceNewlines);
                // Escaping runs after the newline replacement, so characters such as '&' or '<' in
                // the replacement text are escaped too.
                text = SecurityElement.Escape(text);
                return text;
            }

            /// <summary>
            /// Converts the TimeSpan to a string representing the time span using the short unit names for days, hours, minutes, seconds and milliseconds.
            /// This method only produces the milliseconds portion if they are non zero. Or is forced to include it.
            /// <para><see cref="ConvertTimeSpanToLongString"/> for human intelligble forms</para>
            /// </summary>
            /// <param name="span"></param>
            /// <param name="percision"></param>
            /// <param name="alwaysIncludeMilliseconds"></param>
            /// <returns></returns>
            public static string ConvertTimeSpanToShortString(TimeSpan span, int percision = 2, bool alwaysIncludeMilliseconds = false)
            {
                // Same slot counting as ConvertTimeSpanToLongString with a default of two units
                // and the short unit texts. Example: 1 day 3 hours 20 minutes gives the day and
                // hour parts only, since the minute would need a third slot.
                StringBuilder sb = new StringBuilder();

                // Full name again needed because this class hides System.Convert.
                var days = decimal.ToInt32(Math.Floor(System.Convert.ToDecimal(span.TotalDays)));
                int displays = 0;
                if (days >= 1 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, days, CommonWorkflowStrings.Duration_DayShort);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                if (span.Hours > 0 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, span.Hours, CommonWorkflowStrings.Duration_HourShort);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                if (span.Minutes > 0 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, span.Minutes, CommonWorkflowStrings.Duration_MinuteShort);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                if (span.Seconds > 0 && displays < percision)
                {
                    sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, span.Seconds, CommonWorkflowStrings.Duration_SecondShort);
                    displays++;
                }
                else if (displays > 0)
                    displays++;

                // Same rule as the long form: an empty result or a forced request always produces
                // a milliseconds part, so a zero span gives "0" with the short milliseconds text.
                if (sb.Length == 0 | alwaysIncludeMilliseconds || displays < percision) // when the time is zero it returns 0 milliseconds
                {
                    displays++;
                    if (span.Milliseconds > 0)
                    {
                        sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat, span.Milliseconds, CommonWorkflowStrings.Duration_MillisecondShort);
                    }
                    else if (alwaysIncludeMilliseconds || sb.Length == 0)
                    {
                        sb.AppendFormat(CommonWorkflowSR.Formatting.PairFormat + CommonWorkflowSR.Formatting.Space, 0, CommonWorkflowStrings.Duration_MillisecondShort);
                    }
                }
                return sb.ToString().Trim();
            }

            /// <summary>
            /// Matches exact, case-sensitive trigger names; both monthly variants share the Monthly
            /// text, and any other value, including null, gives the None text.
            /// </summary>
            public static string GetTriggerType(string triggerType)
            {
                switch (triggerType)
                {
                    case "RunOnce":
                        return CommonWorkflowStrings.Frequency_Once;
                    case "RunDaily":
                        return CommonWorkflowStrings.Frequency_Daily;
                    case "RunWeekly":
                        return CommonWorkflowStrings.Frequency_Weekly;
                    case "RunMonthly":
                    case "RunMonthlyDOW":
                        return CommonWorkflowStrings.Frequency_Monthly;
                }
                return CommonWorkflowStrings.None;
            }

            /// <summary>
            /// Derives a time pattern without seconds from the culture's long time pattern. Example
            /// with ":" as separator: "HH:mm:ss" becomes "HH:mm:" and then "HH:mm"; "h:mm:ss tt"
            /// becomes "h:mm: tt" and then "h:mm tt".
            /// </summary>
            public static string GetActualShortTimeFormat()
            {
                string format = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                // Returns the cached result when the long time pattern is unchanged; a culture
                // with the same pattern but another separator gets the cached value too.
                if (string.Equals(format, cachedLongTimePattern) && !string.IsNullOrEmpty(cachedActualShortTimePattern))
                    return cachedActualShortTimePattern;

                string timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                // Splitting on the separator isolates the seconds part; empty parts are dropped at
                // this point, before the seconds are removed.
                string[] splitFormat = format.Split(new string[] { timeSeparator }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitFormat.Length; i++)
                    splitFormat[i] = splitFormat[i].Replace("s", string.Empty);

                string shortTimeFormat = string.Join(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, splitFormat);
                // A dropped final seconds part leaves a trailing separator after the join; it is
                // cut here.
                if (shortTimeFormat.EndsWith(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator))
                {
                    int lastIndex = shortTimeFormat.LastIndexOf(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator);
                    if (lastIndex != -1)
                        shortTimeFormat = shortTimeFormat.Substring(0, lastIndex);
                }

                // cleanup extra white space as well
                bool found = false;
                int length = timeSeparator.Length;
                // Walks backward one character at a time; found records whether the character just
                // to the right was whitespace, so a separator directly before a space is removed,
                // turning "h:mm: tt" into "h:mm tt".
                for (int i = shortTimeFormat.Length - length; i >= 0; i--)
                {
                    char currentChar = shortTimeFormat[i];
                    if (shortTimeFormat.Substring(i, length) == timeSeparator && found)
                        shortTimeFormat = shortTimeFormat.Remove(i, length);

                    // Set from the current character after any removal, so only the separator that
                    // directly precedes whitespace is affected.
                    found = char.IsWhiteSpace(currentChar);
                }
                // Both fields are written together so the next call can compare against the
                // pattern this result came from.
                cachedLongTimePattern = format;
                cachedActualShortTimePattern = shortTimeFormat;
                return shortTimeFormat;
            }

            /// <summary>
            /// Maps false to the No text and true to Yes.
            /// </summary>
            public static string GetYesNoString(bool isYes)
            {
                if (!isYes)
                    return CommonWorkflowStrings.No;
                return CommonWorkflowStrings.Yes;
            }
        }

        /// <summary>
        /// Builds activity token names and token dictionaries.
        /// </summary>
        public static class Tokens
        {
            public const string TokenDelimiterStart = "%(";
            public const string TokenDelimiterEnd = ")";
            /// <summary>
            /// Same shape as Formatting.UnderscorePairFormat: activity name, underscore, token
            /// name.
            /// </summary>
            public const string CompositeTokenFormat = "{0}_{1}";

            public static string CreateActivityToken(string activityName, string tokenName, bool addDelimiters)
            {
                // ("Activity1", "Count") gives "Activity1_Count"; null parts become empty text in
                // string.Format.
                string token = string.Format(CompositeTokenFormat, activityName, tokenName);
                if (addDelimiters)
                    token = TokenParser.CreateToken(token);
                return token;
            }

            /// <summary>
            /// Keys compare ignoring case, so "Name" and "NAME" are the same token.
            /// </summary>
            public static Dictionary<string, object> CreateCustomTokenDictionary(IDictionary<string, object> initialValue = null)
            {
                if (initialValue != null)
                    return new Dictionary<string, object>(initialValue, StringComparer.OrdinalIgnoreCase);
                else
                    return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Date-range calculators, host and address checks, day-name text and the XML value format
        /// for parameters.
        /// </summary>
        public static class Specialized
        {
            public const string WorkflowAssemblyVersionFormat = "1.0.{0}.0";
            /// <summary>
            /// The first slot is padded to ten digits with D10, so the integer 42 yields
            /// "0000000042", which needs an integer argument; the second slot takes a version such
            /// as the one from WorkflowAssemblyVersionFormat.
            /// </summary>
            public const string WorkflowAssemblyFullNameFormat = "{0:D10}, Version={1}, Culture=neutral, PublicKeyToken=null";

            public const string CustomActivityUpgradeGuide = "This method is not supported by inplace activities. Please see the custom activity upgrade guide.";
            /// <summary>
            /// Covers the whole day of time: midnight to 23:59:59.999, one millisecond before the
            /// next midnight.
            /// </summary>
            public static void CacluateToday(DateTime time, out DateTime startDate, out DateTime endDate)
            {
                startDate = time.Date;
                // Ends one millisecond before the next day so an inclusive comparison does not
                // match the next midnight.
                endDate = startDate.AddDays(1).AddMilliseconds(-1);
            }

            /// <summary>
            /// Two full days: midnight yesterday through 23:59:59.999 today.
            /// </summary>
            public static void CacluateSinceYesterday(DateTime time, out DateTime startDate, out DateTime endDate)
            {
                startDate = time.Date.AddDays(-1);
                endDate = time.Date.AddDays(1).AddMilliseconds(-1);
            }

            /// <summary>
            /// Midnight yesterday through one millisecond before today's midnight.
            /// </summary>
            public static void CacluateYesterday(DateTime time, out DateTime startDate, out DateTime endDate)
            {
                startDate = time.Date.AddDays(-1);
                endDate = time.Date.AddMilliseconds(-1);
            }

            /// <summary>
            /// Despite the name, the range covers the full week containing time. Example with
            /// Sunday as first day: a Wednesday gives the previous Sunday 00:00 through Saturday
            /// 23:59:59.999.
            /// </summary>
            public static void CalculateWeekToDate(DateTime time, DayOfWeek firstDayOfWeek, out DateTime startDate, out DateTime endDate)
            {
                startDate = time.Date;
                // Steps back at most six days, since one of any seven consecutive days is
                // firstDayOfWeek.
                while (startDate.DayOfWeek != firstDayOfWeek)
                {
                    startDate = startDate.AddDays(-1);
                }
                // Seven days from the week start minus one millisecond, so the range ends at the
                // last moment of the week.
                endDate = startDate.AddDays(7).AddMilliseconds(-1);
            }

            // https://msdn.microsoft.com/en-us/library/system.datetime.dayofweek(v=vs.110).aspx
            // By default, the Sunday is the 0th day... So the week automatically starts on Sunday ends on Saturday... The localization settings change when a week starts.
            public static void LastWeekToDate(DateTime time, DayOfWeek firstDayOfWeek, out DateTime startDate, out DateTime endDate)
            {
                // Go back seven days, then go until the first DayOfWeek is reached... Then add 7 days from the start day.
                startDate = time.Date.AddDays(-7);
                // Starting from a date seven days earlier and stepping back lands on the start of
                // the previous week, e.g. a Wednesday with Sunday first goes back to the Sunday
                // eight days before that Wednesday... only when that Wednesday is itself seven
                // days back; in general it reaches the week start before that date.
                while (startDate.DayOfWeek != firstDayOfWeek)
                {
                    startDate = startDate.AddDays(-1);
                }
                endDate = startDate.AddDays(7).AddMilliseconds(-1);
            }

            /// <summary>
            /// Covers the whole month containing time, not just up to time: the first day 00:00
            /// through the last day 23:59:59.999.
            /// </summary>
            public static void CalculateMonthToDate(DateTime time, Calendar calendar, out DateTime startDate, out DateTime endDate)
            {
                // A given calendar interprets Year and Month in that calendar, so the year and
                // month of time are read through the same calendar.
                if (calendar != null)
                    startDate = new DateTime(calendar.GetYear(time), calendar.GetMonth(time), 1, calendar);
                else
                    startDate = new DateTime(time.Year, time.Month, 1);
                // The calendar also adds the month, so month lengths follow that calendar; without
                // one the Gregorian AddMonths is used.
                endDate = (calendar != null ? calendar.AddMonths(startDate, 1) : startDate.AddMonths(1)).AddMilliseconds(-1);
            }

            /// <summary>
            /// Start of the current month, moved back one month, gives the previous full month;
            /// e.g. a March date gives February 1 00:00 through the last day of February
            /// 23:59:59.999.
            /// </summary>
            public static void CalculateLastMonthToDate(DateTime time, Calendar calendar, out DateTime startDate, out DateTime endDate)
            {
                if (calendar != null)
                    startDate = new DateTime(calendar.GetYear(time), calendar.GetMonth(time), 1, calendar);
                else
                    startDate = new DateTime(time.Year, time.Month, 1);
                // Adding -1 month to the first day always lands on the first day of the previous
                // month, so no day clamping can occur.
                startDate = calendar != null ? calendar.AddMonths(startDate, -1) : startDate.AddMonths(-1);
                endDate = (calendar != null ? calendar.AddMonths(startDate, 1) : startDate.AddMonths(1)).AddMilliseconds(-1);
            }

            /// <summary>
            /// Covers the whole year containing time, January 1 00:00 through December 31
            /// 23:59:59.999, or the equivalent first and last day in the given calendar.
            /// </summary>
            public static void CalculateThisYear(DateTime time, Calendar calendar, out DateTime startDate, out DateTime endDate)
            {
                if (calendar != null)
                    startDate = new DateTime(calendar.GetYear(time), 1, 1, calendar);
                else
                    startDate = new DateTime(time.Year, 1, 1);
                // One year after the start minus one millisecond is the last moment of that year.
                endDate = (calendar != null ? calendar.AddYears(startDate, 1) : startDate.AddYears(1)).AddMilliseconds(-1);
            }

            /// <summary>
            /// Determines if the server name is localhost, 127.0.0.1 or ::1. When it is, actualServerName will be set to the machine name.
            /// </summary>
            /// <param name="serverName"></param>
            /// <returns></returns>
            public static bool IsLocalhost(string serverName, out string actualServerName)
            {
                // Starts as the input so a non-local name is returned unchanged.
                actualServerName = serverName;
                // A null name counts as local and actualServerName stays null.
                if (serverName == null)
                    return true;

                if (serverName.StartsWith("localhost", StringComparison.OrdinalIgnoreCase)
                    || serverName.StartsWith("127.0.0.1"))
                {
                    // A port suffix is kept: "localhost:8080" becomes the machine name followed by
                    // ":8080".
                    var index = serverName.IndexOf(':');
                    if (index != -1)
                        actualServerName = Environment.MachineName + serverName.Substring(index);
                    else
                        actualServerName = Environment.MachineName;
                    return true;
                }

                //just in case it is spelled in another form. For better compatibility
                try
                {
                    IPAddress parsedIp;
                    if (IPAddress.TryParse(serverName, out parsedIp) && IPAddress.IsLoopback(parsedIp))
                    {
                        // The address's own text form is removed from the input, leaving any extra
                        // text such as a port.
                        var dashedName = parsedIp.ToString().ToLowerInvariant();
                        var removedAddress = serverName.Replace(dashedName.ToLowerInvariant(), string.Empty);
                        // Removing an IPv6 address from bracketed input leaves "[]" at the front;
                        // that pair is stripped before the rest is appended.
                        if (parsedIp.AddressFamily == AddressFamily.InterNetworkV6 && removedAddress.StartsWith("[]"))
                            removedAddress = removedAddress.Substring(2);

                        if (!string.IsNullOrEmpty(removedAddress))
                            actualServerName = Environment.MachineName + removedAddress;
                        else
                            actualServerName = Environment.MachineName;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // Parsing problems are only reported; the name is then treated as not local.
                    ExceptionHandler.DiagnosticException(e);
                }
                return false;
            }

            /// <summary>
            /// Returns the localized day text; a value outside the seven defined days gives an
            /// empty string.
            /// </summary>
            public static string GetDayOfWeek(DayOfWeek day)
            {
                switch (day)
                {
                    case DayOfWeek.Friday:
                        return CommonWorkflowStrings.Day_Friday;
                    case DayOfWeek.Monday:
                        return CommonWorkflowStrings.Day_Monday;
                    case DayOfWeek.Saturday:
                        return CommonWorkflowStrings.Day_Saturday;
                    case DayOfWeek.Sunday:
                        return CommonWorkflowStrings.Day_Sunday;
                    case DayOfWeek.Thursday:
                        return CommonWorkflowStrings.Day_Thursday;
                    case DayOfWeek.Tuesday:
                        return CommonWorkflowStrings.Day_Tuesday;
                    case DayOfWeek.Wednesday:
                        return CommonWorkflowStrings.Day_Wednesday;
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Valid means the MailAddress constructor accepts the text; any exception, including
            /// for null or empty input, gives false.
            /// </summary>
            public static bool IsValidEmail(string value)
            {
                try
                {
                    // MailAddress also accepts display-name forms such as a name followed by an
                    // address in angle brackets.
                    new MailAddress(value);
                    return true;
                }
                catch { return false; }
            }

            /// <summary>
            /// Relative text is accepted by default, so plain words count as a valid URL unless
            /// mustBeAbsolute is set.
            /// </summary>
            public static bool IsValidUrl(string value, bool mustBeAbsolute = false)
            {
                try
                {
                    Uri uriResult;
                    // TryCreate returns false instead of throwing for bad input; the catch covers
                    // anything else.
                    var validity = Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uriResult);
                    return validity && (!mustBeAbsolute || uriResult.IsAbsoluteUri);
                }
                catch { return false; }
            }

            /// <summary>
            /// Converts an Enumeration of DayOfWeek objects into a string representing all of the days. This will be localized and contain the method GetDayOfWeek
            /// </summary>
            /// <param name="days"></param>
            /// <returns></returns>
            public static string ConvertToString(IEnumerable<DayOfWeek> days)
            {
                // Null gives an empty string; an empty sequence also gives an empty string through
                // the join below.
                if (days == null)
                    return string.Empty;

                var listOfDayNames = new List<string>();
                foreach (var day in days)
                    listOfDayNames.Add(CommonWorkflowSR.Specialized.GetDayOfWeek(day));
                // Keeps the input order and duplicates, e.g. Monday, Friday gives the two
                // localized names separated by ", ".
                return string.Join(Formatting.CommaListSeparator, listOfDayNames);
            }

            /// <summary>
            /// Reads a Parameters root holding Parameter elements with a Name, an optional
            /// Multivalued flag and a Values child, and returns a name-to-value map. With
            /// throwErrors false any failure returns the entries gathered so far.
            /// </summary>
            public static Dictionary<string, object> ParseParameterValues(string xml, bool throwErrors)
            {
                // Default comparer, so parameter names are case-sensitive here, unlike the
                // dictionaries from CreateCustomTokenDictionary.
                var result = new Dictionary<string, object>();
                try
                {
                    if (!string.IsNullOrEmpty(xml))
                    {
                        var xmldoc = new XmlDocument();
                        xmldoc.LoadXml(xml);
                        // The indexer finds a direct child of the document by name, so only a root
                        // element named Parameters is accepted.
                        System.Xml.XmlElement parametersElement = xmldoc["Parameters"];
                        if (parametersElement != null)
                        {
                            // Searches all descendants, so Parameter elements nested at any depth
                            // are read.
                            var parameterElements = parametersElement.GetElementsByTagName("Parameter");
                            foreach (System.Xml.XmlElement parameterElement in parameterElements)
                            {
                                // A missing Name attribute gives an empty string as the key.
                                var name = parameterElement.GetAttribute("Name");
                                // A missing Multivalued attribute means single-valued, returning
                                // one value rather than an array.
                                var isMultivalued = XmlUtility.GetAttributeAsBoolean(parameterElement, "Multivalued", false);
                                var valuesElement = parameterElement["Values"];
                                // A later Parameter with the same name replaces the earlier value;
                                // one with no Values child makes the call fail, which returns the
                                // partial result when throwErrors is false.
                                result[name] = CommonWorkflowSR.Specialized.ParseStandardValuesXml(valuesElement, isMultivalued, throwErrors);
                            }
                        }
                        else if (throwErrors)
                        {
                            // Get some informative text to make the exception clear. We only expect hitting the error condition when handled xml.
                            string firstElementName = xmldoc.FirstChild != null ? xmldoc.FirstChild.Name : xmldoc.Name;
                            throw new XmlException(string.Format("Unexpected xml element. Expected Parameters Actual {0}.", firstElementName));
                        }
                    }
                }
                catch (Exception)
                {
                    // Without throwErrors, malformed XML or a bad value ends the loop silently and
                    // returns what was collected.
                    if (throwErrors)
                        throw;
                }
                // Never null; an empty or null xml argument gives an empty dictionary.
                return result;
            }

            /// <summary>
            /// Writes a xml chunk to the standard values xml
            /// </summary>
            /// <param name="valuesElement"></param>
            /// <param name="value"></param>
            public static void WriteStandardValuesXml(XmlElement valuesElement, object value)
            {
                // Arrays and lists are collections, so each item gets its own Value element; a
                // string is not an ICollection and is written as one value.
                if (value is ICollection)
                {
                    var valueEnumerable = (ICollection)value;
                    if (valueEnumerable != null)
                    {
                        // Items are written in enumeration order, which ParseStandardValuesXml
                        // keeps when reading back a multivalued parameter.
                        foreach (var eachValue in valueEnumerable)
                        {
                            WriteStandardValueXml(XmlUtility.AppendElement(valuesElement, "Value"), eachValue);
                        }
                    }
                }
                else
                {
                    // Any non-collection, including null, is written as a single Value element.
                    WriteStandardValueXml(XmlUtility.AppendElement(valuesElement, "Value"), value);
                }
            }

            /// <summary>
            /// Writes a xml chunk for a standard value.
            /// </summary>
            /// <param name="valueElement"></param>
            /// <param name="value"></param>
            public static void WriteStandardValueXml(XmlElement valueElement, object value)
            {
                // The CLR short name is written, such as Int32, Boolean or DateTime. Boolean
                // lowercases to "boolean" and "Int32" lowercases to "int32", and both are listed
                // in the parser switch.
                string typeName = "unknown";
                // Null keeps the "unknown" type name, which the parser does not list, so a null
                // written here reads back as the empty string, not null.
                if (value != null)
                    typeName = value.GetType().Name;

                //260416 Same type reduction
                if (!string.Equals(typeName, "string", StringComparison.OrdinalIgnoreCase))
                    valueElement.SetAttribute("Type", typeName);

                //260415 Time zone should always be universal
                if (string.Equals(typeName, "datetime", StringComparison.OrdinalIgnoreCase) && value is DateTime)
                {
                    // Converted to UTC before writing; the parser assumes UTC and converts back to
                    // local time, so the instant survives the round trip.
                    value = ((DateTime)value).ToUniversalTime();
                }
                // Invariant formatting keeps numbers and dates independent of culture; a DateTime
                // written this way carries whole seconds only, and null gives an empty string.
                valueElement.InnerText = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// String entry point: the root element must be Values. Empty input returns null, and
            /// malformed XML throws from LoadXml whatever throwErrors is.
            /// </summary>
            public static object ParseStandardValuesXml(string xml, bool isMultivalued, bool throwErrors)
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    var xmldoc = new XmlDocument();
                    xmldoc.LoadXml(xml);
                    // Only a root element named Values is taken; otherwise null is returned unless
                    // throwErrors asks for an exception.
                    System.Xml.XmlElement valuesElement = xmldoc["Values"];
                    if (valuesElement != null)
                    {
                        return ParseStandardValuesXml(valuesElement, isMultivalued, throwErrors);
                    }
                    else if (throwErrors)
                    {
                        // Get some informative text to make the exception clear. We only expect hitting the error condition when handled xml.
                        string firstElementName = xmldoc.FirstChild != null ? xmldoc.FirstChild.Name : xmldoc.Name;
                        throw new XmlException(string.Format("Unexpected xml element. Expected Values Actual {0}.", firstElementName));
                    }
                }
                // Null both for empty input and for a mismatched root when errors are not thrown.
                return null;
            }

            /// <summary>
            /// Multivalued returns an object array, empty if there are no Value elements;
            /// single-valued returns the first value, or null when there is none.
            /// </summary>
            public static object ParseStandardValuesXml(XmlElement valuesElement, bool isMultivalued, bool throwErrors)
            {
                var values = new List<Object>();
                // Searches all descendants, so Value elements nested below other elements are read
                // too.
                var valueElements = valuesElement.GetElementsByTagName("Value");
                foreach (XmlElement eachValueElement in valueElements)
                {
                    values.Add(CommonWorkflowSR.Specialized.ParseStandardValueElement(eachValueElement, throwErrors));

                    // Single-valued parameters stop after the first Value, so later ones are never
                    // parsed and cannot raise errors.
                    if (!isMultivalued)
                        break;
                }

                if (isMultivalued)
                    return values.ToArray();
                else if (values.Count == 0)
                    return null;
                else
                    return values[0];
            }

            /// <summary>
            /// Returns the element text typed by its Type attribute; text without a Type, or with a
            /// type not listed, comes back as a string.
            /// </summary>
            public static object ParseStandardValueElement(XmlElement valueElement, bool throwErrors)
            {
                //Defaults
                var valueOfElement = valueElement.InnerText;
                var type = valueElement.GetAttribute("Type");
                // Elements written for strings carry no Type attribute, so their text is returned
                // as it is.
                if (string.IsNullOrEmpty(type))
                    return valueOfElement;

                // Lowercased so both C# keyword names ("int") and CLR names ("Int32") match the
                // cases below.
                type = type.ToLowerInvariant();
                try
                {
                    switch (type)
                    {
                        case "bool":
                        case "boolean":
                            // The value is lowercased first, so "True" and "TRUE" both parse.
                            return Boolean.Parse(valueOfElement.ToLowerInvariant());
                        case "char":
                            return Char.Parse(valueOfElement);
                        case "byte":
                            // Parsed without NumberStyles.Any, so a byte must be plain digits with
                            // optional sign and surrounding spaces.
                            return Byte.Parse(valueOfElement, CultureInfo.InvariantCulture);
                        case "short":
                        case "int16":
                            // NumberStyles.Any with invariant culture accepts thousands
                            // separators, so "1,000" parses as 1000, and an out-of-range value
                            // throws OverflowException.
                            return Int16.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "ushort":
                        case "uint16":
                            return UInt16.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "int":
                        case "int32":
                            return Int32.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "uint":
                        case "uint32":
                            return UInt32.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "long":
                        case "int64":
                            return Int64.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "ulong":
                        case "uint64":
                            return UInt64.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "float":
                            return Single.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "double":
                            return Double.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "decimal":
                            return decimal.Parse(valueOfElement, NumberStyles.Any, CultureInfo.InvariantCulture);
                        case "timespan":
                            return TimeSpan.Parse(valueOfElement, CultureInfo.InvariantCulture);
                        case "datetime":
                            //260415 Time zone should always be universal
                            return DateTime.Parse(valueOfElement, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).ToLocalTime();
                        case "guid":
                            return Guid.Parse(valueOfElement);
                        case "string":
                            return valueOfElement;
                        // Unknown types, such as the "unknown" name written for null, fall through
                        // to the raw text.
                        default:
                            //contains a type we do not know about. Just return the string
                            return valueOfElement;
                    }
                }
                catch (Exception)
                {
                    // On a parse failure without throwErrors, the raw text is returned instead of
                    // a typed value.
                    if (throwErrors)
                        throw;
                }
                // Reached only after a swallowed exception; every successful branch returns from
                // inside the switch.
                return valueOfElement;
            }
        }

        /// <summary>
        /// Product names, service names, registry keys and the assembly authorization checks.
        /// </summary>
        public static class Applications
        {
            public const string WebHelpURL = "https://www.obnevio.example/support/webhelp/Obnevio/10/";
            public const string WebHelpBase = "administration/#../Subsystems/FenteNor/Content/";
            public const string LocalHelpBase = "FenteNor_CSH.htm#";
            /// <summary>
            /// Help page path built from WebHelpBase, so both change together.
            /// </summary>
            public const string DefaultHelpPage = WebHelpBase + "Resources/Overview";
            public const string CHMFileName = "Workflow.chm";

            public const string WorkflowServiceName = "LFWFServer";
            public const string SubscriberServiceName = "LFWFSubscriber";

            public const string ProductName = @"Obnevio Workflow";
            public const string DesignerProductName = @"Obnevio Workflow Designer";
            public const string AdminFullApplicationName = @"Obnevio Workflow Administration Console 10.4";
            public const string DesignerApplicationName = @"Obnevio Workflow Designer 10.4";
            public const string ServerApplicationName = @"Obnevio Workflow Server 10.4";
            public const string MigratorApplicationName = "Workflow Migration Utility";
            public const string AdminApplicationName = "Workflow Administration Console 10.4";
            public const string AdminApplicationNameUnversioned = "Workflow Administration Console";
            public const string Workflow80Short = "Workflow 8.0";
            public const string Workflow83Short = "Workflow 8.3";
            public const string Workflow90Short = "Workflow 9.0";
            public const string Workflow91Short = "Workflow 9.0";
            public const string Workflow92Short = "Workflow 9.2";
            public const string Workflow100Short = "Workflow 10.0";
            public const string Workflow102Short = "Workflow 10.2";
            public const string Workflow104Short = "Workflow 10.4";
            public const string WorkflowCurrentVersionShort = Workflow104Short;
            public const string BusinessProcessSchemaVersion = "Workflow 9.0";
            public const string WorkflowRegistryKey = @"Software\Obnevio\Workflow";
            public const string UtilitiesDirectory = "Utilities";
            public const string ActivationToolExe = "ActivationToolNet4.exe";
            public const string ScheduleMonitor = "WFScheduleMonitor.exe";
            public const string WorkflowServerRegistryKey = @"Software\Obnevio\Workflow\Server";

            /// <summary>
            /// Checks the assembly's own name through the AssemblyName overload.
            /// </summary>
            public static bool AssemblyHasPublicKeyToken(Assembly assembly, params string[] publicKeyTokens)
            {
                return Applications.AssemblyHasPublicKeyToken(assembly.GetName(), publicKeyTokens);
            }

            /// <summary>
            /// True when the public key token of name matches any of the given tokens, compared
            /// ignoring case.
            /// </summary>
            public static bool AssemblyHasPublicKeyToken(AssemblyName name, params string[] publicKeyTokens)
            {
                // BitConverter writes bytes as hyphen-separated uppercase hex pairs; the hyphens
                // are removed next so the text matches tokens written without them.
                string tokenString = BitConverter.ToString(name.GetPublicKeyToken());
                if (tokenString != null)
                    tokenString = tokenString.Replace("-", string.Empty);
                foreach (string eachToken in publicKeyTokens)
                {
                    // Comparison ignores case, so lowercase tokens from AssemblyIsAuthorized match
                    // as well.
                    if (string.Equals(eachToken, tokenString, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Same matching for a token already in text form; hyphens are stripped so both "AB-CD"
            /// and "abcd" styles compare equal.
            /// </summary>
            public static bool AssemblyHasPublicKeyToken(string tokenString, params string[] publicKeyTokens)
            {
                if (tokenString != null)
                    tokenString = tokenString.Replace("-", string.Empty);
                foreach (string eachToken in publicKeyTokens)
                {
                    if (string.Equals(eachToken, tokenString, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Decides whether an assembly name may be used, checking in a fixed order: strong
            /// names when allowGAC, a rejected list unless allowLfso, built-in tokens,
            /// frameworkKeys, exact customAssemblies names, then six default framework names gated
            /// by allowDefaultAssemblies. The first matching rule decides.
            /// </summary>
            public static bool AssemblyIsAuthorized(string assemblyName, bool allowGAC, bool allowLfso, string[] frameworkKeys, IEnumerable<string> customAssemblies, bool allowDefaultAssemblies = true)
            {
                // Null or blank names are refused before AssemblyName parsing, which would
                // otherwise throw.
                if (string.IsNullOrWhiteSpace(assemblyName))
                    return false;

                // Parsing normalizes the name, so the FullName comparisons below use the canonical
                // form.
                AssemblyName curAssemblyName = new AssemblyName(assemblyName);
                StringBuilder tokenString = new StringBuilder();
                byte[] bytes = curAssemblyName.GetPublicKeyToken();
                // Each token byte is written as two lowercase hex digits; a name without a token
                // gives an empty string.
                for (int i = 0; bytes != null && i < bytes.Length; i++)
                {
                    tokenString.AppendFormat("{0:x2}", bytes[i]);
                }
                String token = tokenString.ToString();

                // With allowGAC any strong-named assembly is accepted here, before the rejection
                // list below is reached.
                if (allowGAC && !string.IsNullOrWhiteSpace(token))
                    return true;

                // The token-based rules apply only to strong-named assemblies.
                if (!string.IsNullOrWhiteSpace(token))
                {
                    // The rejected full names carry tokens that appear in the built-in list below,
                    // so this check must stay before it or they would be accepted.
                    if (!allowLfso && //Workflow doesn't want to enable COM interop, this would be the LFSO Interop and RepositoryAccess assemblies which happen to allow COM interop, or /clr part of the RepositoryAccess.
                        (string.Equals(curAssemblyName.FullName, @"Interop.LFSO80Lib, Version=8.0.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00")
                        || string.Equals(curAssemblyName.FullName, @"Interop.LFSO81Lib, Version=8.1.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00")
                        || string.Equals(curAssemblyName.FullName, @"Interop.LFSO82Lib, Version=8.2.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00")
                        || string.Equals(curAssemblyName.FullName, @"Interop.LFSO83Lib, Version=8.3.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00")
                        || string.Equals(curAssemblyName.FullName, @"Interop.LFSO90Lib, Version=9.0.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess, Version=8.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess, Version=9.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess, Version=10.0.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess, Version=10.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess, Version=10.4.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess, Version=9.1.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                        || string.Equals(curAssemblyName.FullName, @"Obnevio.RepositoryAccess83, Version=8.3.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")))
                    {
                        return false;
                    }

                    // Any assembly signed with one of these three built-in tokens is accepted.
                    if (Applications.AssemblyHasPublicKeyToken(token, "d8428ff9263e6cda", "607dd73ee2bd1c00", "3f98b3eaee6c16a6"))
                        return true;
                }

                // Caller-supplied tokens are checked even for an empty token, so a frameworkKeys
                // entry that is empty text would match unsigned assemblies.
                if (frameworkKeys != null && Applications.AssemblyHasPublicKeyToken(token, frameworkKeys))
                    return true;

                // Custom assemblies must match the full name exactly, case included.
                if (customAssemblies != null)
                {
                    foreach (string assembly in customAssemblies)
                    {
                        // Ordinal comparison against the normalized FullName, so version, culture
                        // and token in the listed name must all agree.
                        if (string.Equals(assembly, curAssemblyName.FullName))
                            return true;
                    }
                }

                // These six framework full names are compared ignoring case and are allowed only
                // when allowDefaultAssemblies is true.
                if (string.Equals(curAssemblyName.FullName, @"mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(curAssemblyName.FullName, @"Microsoft.VisualBasic, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(curAssemblyName.FullName, @"System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(curAssemblyName.FullName, @"System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(curAssemblyName.FullName, @"System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(curAssemblyName.FullName, @"System.Xml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", StringComparison.OrdinalIgnoreCase))
                    return allowDefaultAssemblies;
                // Names matching no rule are refused.
                return false;
            }

            /// <summary>
            /// Holds six config file names that differ only in the number before ".config".
            /// </summary>
            public static string[] LegacyConfigFiles = new string[] { "MiteNix.exe.83.config", "MiteNix.exe.90.config", "MiteNix.exe.91.config", "MiteNix.exe.92.config", "MiteNix.exe.100.config", "MiteNix.exe.110.config" };
        }

        /// <summary>
        /// This is a class for standard buttons.
        /// </summary>
        public static class Buttons
        {
            /// <summary>
            /// Placed before a caption so the next character becomes the button's keyboard
            /// accelerator.
            /// </summary>
            public static string KeyboardAcceleratorChar
            {
                get { return "&"; }
            }

            /// <summary>
            /// Added to captions of buttons that open a dialog, following the usual UI convention.
            /// </summary>
            public static string EllipsisSuffix
            {
                get { return "..."; }
            }

            /// <summary>
            /// Each caption property prefixes a localized text with the accelerator character, e.g.
            /// "&amp;" followed by the Close text; the Dialog variants also append the ellipsis.
            /// </summary>
            public static string CloseButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Close; }
            }

            public static string CancelButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Cancel; }
            }

            public static string NewTokenButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.NewTokenCommand; }
            }

            public static string NewTokenButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.NewTokenCommand + EllipsisSuffix; }
            }

            public static string NewAnnotationButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.NewAnnotationCommand + EllipsisSuffix; }
            }

            public static string AddButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Add; }
            }

            public static string AddButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Add + EllipsisSuffix; }
            }

            public static string ManageButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Manage; }
            }

            public static string ManageButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Manage + EllipsisSuffix; }
            }

            public static string EditButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Edit; }
            }

            public static string EditButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.Edit + EllipsisSuffix; }
            }

            /// <summary>
            /// Appends the context after a space, e.g. the Edit caption followed by " Step1"; a
            /// null context leaves a trailing space.
            /// </summary>
            public static string EditButtonWithContext(object context)
            {
                return string.Format("{0} {1}", EditButton, context);
            }

            public static string ViewButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.View; }
            }

            public static string ViewButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.View + EllipsisSuffix; }
            }

            public static string ChooseButton
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.ChooseButton; }
            }

            public static string ChooseButtonDialog
            {
                get { return KeyboardAcceleratorChar + CommonWorkflowStrings.ChooseButton + EllipsisSuffix; }
            }
        }

        /// <summary>
        /// Parameter and filter names shared between workflow parts, grouped into nested classes by
        /// use.
        /// </summary>
        public static class Identifiers
        {
            public const string FilterByFieldName = "FieldField";
            public const string FilterByTemplate = "TemplateFilter";
            public const string FilterByConnectionProfile = "ConnectionProfiles";
            public const string FilterByTokenName = "TokenFilter";
            public const string FilterByTagName = "TagFilter";
            
            /// <summary>
            /// Shared prefix; CommonFormsTokenParameter below starts with this same text.
            /// </summary>
            public const string CommonWorkflowTokenParameter = "$CWT_";
            public const string CommonFormsTokenParameter = "$CWT_Forms";
            public const string NotificationType_InvokeWorkflow = "InvokeWorkflowCallback";

            public const string InvokeWFID = "InvokeWorkflowID";
            public const string InvokeWFName = "InvokeWorkflowName";

            public const string WorkflowDebuggingEnabledParameter = "$DebuggingEnabled";
            public const string WorkflowRegressionChecksActive = "$RegressionChecks";
            public const string ShowSystemParameters = "$ShowSysParameters";

            // Synchronization parameters
            public const string SyncWorkflow_ActivityName = "$SyncActivityName";
            public const string SyncWorkflow_ActivityDisplayName = "$SyncActivityDisplayName";
            public const string SyncWorkflow_WorkflowId = "$SyncWfId";
            public const string SyncWorkflow_WorkflowQueue = "$SyncWfQueue";
            public const string SyncWorkflow_NotifyQueue = "$SyncNotifyQueue";
            public const string SyncWorkflow_SyncMethod = "$SyncMethod";
            public const string SyncWorkflow_SyncData = "$SyncData";
            public const string InvokeWorkflow_InvokerManagementAddress = "$InvokerManagementAddress";
            public const string InvokeDepth = "$InvokeDepth";

            // Sub Sync Parameters
            public const string SyncWorkflow_SyncWebAddress = "$SyncWebAddress";
            public const string SyncWorkflow_SyncWebUser = "$SyncWebUser";
            public const string SyncWorkflow_SyncWebPassword = "$SyncWebPass";
            public const string SyncWorkflow_SyncDefaultAuth = "$DefaultAuth";
            public const string SyncWorkflow_SyncAuthHeader = "$AuthHeader";
            public const string SyncWorkflow_CustomHeader = "$CustomHeader";
            public const string SyncWorkflow_Success = "$SyncWorkflowSuccess";

            // Sub Sync Method enums
            public const string SyncMethod_Workflow = "Workflow";
            public const string SyncMethod_Web = "Web";
            public const string SyncMethod_WebService = "WebService";

            // Business Process option for workflows being created via the services CreateWorkflow Methods.
            public const string CreateWorkflow_IsBusinessProcess = "$BP";
            public const string CreateWorkflow_EnforceStartingRules = "$ESR";

            public const string BinaryWorkflowCookieContainer = "$CookieBin";
            public const string XmlWorkflowCookieContainer = "$CookieJar";

            public static class AuditParameters
            {
                /// <summary>
                /// All AuditParameters
                /// </summary>
                public const string Prefix = "$Audit_";
                public const string AuditSubRepoServer = "$Audit_SubRepoServer";
                public const string AuditSubASN = "$Audit_SubASN";
                public const string AuditInvokeServer = "$Audit_InvokeServer";
                public const string AuditInvokeActivity = "$Audit_InvokeActivity";
                public const string AuditSubThread = "$Audit_SubThread";
                public const string AuditWebIP = "$Audit_WebIP";
                public const string AuditWebAgent = "$Audit_WebAgent";
            }

            public static class Debugging
            {
                /// <summary>
                /// Bit flags for the debugging value for workflows
                /// </summary>
                public const string DefaultCompletionHandlerDebugging = "$DefaultCompletionHandlerDebugging";
                /// <summary>
                /// Each flag is a distinct bit, 1, 2, 4 and so on up to 64 for the last one, so
                /// values combine with bitwise OR: BusinessProcessCompletion plus TrackTokens is 1
                /// | 16 = 17.
                /// </summary>
                public const int DefaultCompletionHandlerFlag_BusinessProcessCompletion = 1 << 0;
                public const int DefaultCompletionHandlerFlag_BusinessProcessCompletionDB = 1 << 1;
                public const int DefaultCompletionHandlerFlag_BusinessProcessCompletionLF = 1 << 2;
                public const int DefaultCompletionHandlerFlag_TrackOutputParameters = 1 << 3;
                public const int DefaultCompletionHandlerFlag_TrackTokens = 1 << 4;
                public const int DefaultCompletionHandlerFlag_PerformInstanceCallback = 1 << 5;
                public const int DefaultCompletionHandlerFlag_PerformInstanceQueueCleanup = 1 << 6;
            }

            public static class PerfParameters
            {
                /// <summary>
                /// All PerfParameters
                /// </summary>
                public const string Prefix = "$Perf_";
                public const string PerfSubEntryModTime = "$Perf_EntryModTime";
                public const string PerfSubNotifyTime = "$Perf_NotifyTime";
                public const string PerfSubEvalTime = "$Perf_EvalTime";
                public const string PerfSubQueueTime = "$Perf_QueueTime";
                public const string PerfAppInvokeTime = "$Perf_AppInvokeTime";
                public const string PerfWebApiInvokeTime = "$Perf_WebApiInvokeTime";
                public const string PerfDirectStartTime = "$Perf_DirectStartTime";
                public const string PerfActInvokeTime = "$Perf_ActInvokeTime";
                public const string PerfWFCreationSvcRecvdTime = "$Perf_CreationSvcRecvdTime";
                public const string PerfWFRuntimeHostStartTime = "$Perf_RuntimeHostStartTime";
                public const string PerfWFRootExecuteTime = "$Perf_RootExecuteStartTime";
                public const string PerfWFEndTime = "$Perf_WFEndTime";
            }

            public static class Timers
            {
                /// <summary>
                /// Starts with "$" like the other parameter names in this class.
                /// </summary>
                public const string TerminatedWorkflowNotificationTimer = "$CR_TerminatedWorkflowNotificationTimer";
            }
        }
    }

    /// <summary>The time-span texts of <see cref="CommonWorkflowSR.Convert"/> in the extension form some callers use.</summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Extension form that forwards to CommonWorkflowSR.Convert.ConvertTimeSpanToShortString
        /// with the same defaults, so span.ConvertTimeSpanToShortString() and the static call give
        /// identical text.
        /// </summary>
        public static string ConvertTimeSpanToShortString(this TimeSpan span, int percision = 2, bool alwaysIncludeMilliseconds = false)
        {
            return CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(span, percision, alwaysIncludeMilliseconds);
        }
    }
}
