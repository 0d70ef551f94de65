using System;
using System.IO;
using System.Collections.Generic;
using iTextSharp.text.pdf;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    /// <summary>
    /// Builds typed field objects from an AcroForm and decides when a multi-state checkbox becomes
    /// an option group. The settings below are static. They are loaded once per process and shared
    /// by every call.
    /// </summary>
    public static class PDFFieldFactory
    {
        #region Static methods

        /// <summary>
        /// Each set is one list of appearance states that marks a checkbox as a plain on/off value.
        /// The sets added here compare ignoring case, so "YES" and "off" match the first one.
        /// </summary>
        private static List<HashSet<string>> standardCheckboxAppearances = new List<HashSet<string>>();
        /// <summary>
        /// Stays false unless the settings file has a Checkboxes element with Enabled true. While
        /// it is false, no checkbox is reclassified.
        /// </summary>
        private static bool treatCheckboxesAsRadioButtons = false;

        static PDFFieldFactory()
        {
            // Regardless of whether the config file gets loaded, these are the default "standard" checkbox appearances that will
            // be used to filter out cases where a checkbox is actually just a boolean and should be treated as such
            standardCheckboxAppearances.Add(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Yes", "Off" });
            standardCheckboxAppearances.Add(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Yes", "No" });
            standardCheckboxAppearances.Add(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "True", "False" });
            standardCheckboxAppearances.Add(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Checked", "Unchecked" });
            standardCheckboxAppearances.Add(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "0", "1" });
            standardCheckboxAppearances.Add(new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "0", "1", "2" });

            try
            {
                // Load up the file that determines which checkbox appearances are considered standard, and what settings to use
                string fname = FindFile("PDFCheckboxAppearances.xml");
                // FindFile returns the bare name when nothing is found. A missing file therefore
                // skips this block, and only the built-in sets apply.
                if (File.Exists(fname))
                {
                    // FileShare.ReadWrite | FileShare.Delete lets other processes edit or replace
                    // the file while it is open here.
                    using (Stream stream = new FileStream(fname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.IgnoreWhitespace = true;

                        using (XmlReader reader = XmlReader.Create(stream, settings))
                        {
                            if (reader.ReadToFollowing("Checkboxes"))
                            {
                                treatCheckboxesAsRadioButtons = XmlUtility.GetAttributeAsBoolean(reader, "Enabled", false);
                                bool clearStandardValues = XmlUtility.GetAttributeAsBoolean(reader, "ClearStandardValues", false);
                                if (clearStandardValues)
                                {
                                    // The list is cleared before the file's own sets are read, so
                                    // with ClearStandardValues only the file's sets count. If a
                                    // later step throws, the list keeps whatever was read up to
                                    // that point.
                                    standardCheckboxAppearances.Clear();
                                }

                                // This must be captured before Read, because once the reader moves
                                // on, IsEmptyElement describes the next node. An empty Checkboxes
                                // element adds no sets.
                                bool empty = reader.IsEmptyElement;
                                reader.Read();
                                if (!empty && reader.Name == "Checkbox")
                                {
                                    // Each call consumes one Checkbox element and leaves the
                                    // reader on the following node. The loop stops at the first
                                    // node that is not a Checkbox start tag.
                                    do
                                    {
                                        ReadCheckbox(standardCheckboxAppearances, reader);
                                    } while (reader.Name == "Checkbox" && reader.NodeType != XmlNodeType.EndElement);
                                }
                            }
                        } // end using reader
                    } // end using stream
                }
            }
            catch (Exception e)
            {
                // Any failure while reading the settings is reported and swallowed, so the static
                // constructor still completes. The settings keep whatever state they had when the
                // error occurred.
                ExceptionHandler.DiagnosticException(e);
            }
        } // end static constructor

        /// <summary>
        /// Finds the file with the given relative name. It first checks the name as given, then relative to the
        /// executing assembly and then relative to the entry assembly.
        /// </summary>
        private static string FindFile(string file)
        {
            // A relative name is first resolved against the current working directory.
            if (File.Exists(file))
            {
                return file;
            }

            // Just to be safe, we will check both the path of the Executing Assembly and the Entry Assembly (Workflow executable). 
            // They will generally be the same path, but that isn't always the case.
            Assembly caller = Assembly.GetExecutingAssembly();
            if (caller != null)
            {
                string path = Path.Combine(System.IO.Path.GetDirectoryName(caller.Location), file);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            // GetEntryAssembly returns null when no managed entry point started the process, hence
            // the check.
            caller = Assembly.GetEntryAssembly();
            if (caller != null)
            {
                string path = Path.Combine(System.IO.Path.GetDirectoryName(caller.Location), file);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            // Return the raw file name by default
            return file;
        }

        /// <summary>
        /// Reads one Checkbox element whose child elements each hold one appearance state, and adds
        /// those states as one set. The reader must be on the Checkbox start tag. An empty Checkbox
        /// element adds nothing.
        /// </summary>
        private static void ReadCheckbox(List<HashSet<string>> standardCheckboxApperances, XmlReader reader)
        {
            // This set uses the default comparer, so states from the file must match in case.
            HashSet<string> appearance = new HashSet<string>();

            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (!empty)
            {
                do
                {
                    // ReadElementContentAsString moves past the child's end tag, so the loop ends
                    // when the reader reaches the closing Checkbox tag.
                    string val = reader.ReadElementContentAsString();
                    appearance.Add(val);
                } while (reader.Name != "Checkbox" && reader.NodeType != XmlNodeType.EndElement);
                // Consumes the closing Checkbox tag so the caller's loop sees the next sibling.
                reader.ReadEndElement();
                standardCheckboxApperances.Add(appearance);
            }
        } // End method ReadCheckbox

        /// <summary>
        /// Returns null when the type is Unknown or the field data could not be filled. Example:
        /// with the option enabled, a checkbox with states On and Off matches no built-in set and
        /// comes back as a PDFRadioButtonsField.
        /// </summary>
        public static PDFField CreatePDFField(string fieldName, AcroFields acroFields, AcroFields.Item item)
        {
            PDFFieldType fieldType = PDFFieldTypeConverter.ToWorkflowType(acroFields.GetFieldType(fieldName));
            float[] fieldPositions = acroFields.GetFieldPositions(fieldName);

            // Radio buttons may show up as checkboxes with several appearance states, so they may need to be reclassified
            PDFFieldType originalFieldType = fieldType;
            if (fieldType == PDFFieldType.CheckBox)
            {
                List<string> appearAs = new List<string>(acroFields.GetAppearanceStates(fieldName));
                // A checkbox with a single appearance state is never reclassified, whatever the
                // settings say.
                if (appearAs.Count > 1 && treatCheckboxesAsRadioButtons)
                {
                    // If the standard appearances match, "boolean" checkboxes should still appear as checkboxes; 
                    // otherwise we enforce that all checkboxes are radio buttons
                    if (!StandardCheckbox(appearAs))
                    {
                        fieldType = PDFFieldType.RadioButton;
                    }
                }
            }

            PDFField field = null;
            switch (fieldType)
            {
                case PDFFieldType.TextBox:
                    field = new PDFTextBoxField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.PushButton:
                    field = new PDFPushButtonField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.CheckBox:
                    field = new PDFCheckBoxField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.RadioButton:
                    field = new PDFRadioButtonsField(fieldName, fieldPositions, item);
                    ((PDFRadioButtonsField)field).WasACheckbox = originalFieldType == PDFFieldType.CheckBox;
                    break;
                case PDFFieldType.DropDownList:
                    field = new PDFDropDownListField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.ListBox:
                    field = new PDFListBoxField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.Signature:
                    field = new PDFSignatureField(fieldName, fieldPositions, item);
                    break;
                case PDFFieldType.Unknown:
                // Do nothing
                    break;
            }

            // WasACheckbox is already set at this point. The radio button's FillFieldValueCore
            // reads it to decide whether to attach checkbox data.
            if (field != null && !field.FillFieldData(acroFields))
            {
                field = null;
            }

            return field;
        }

        /// <summary>
        /// True when some standard set has the same number of states as the field and contains
        /// every one of them. Example: Yes/Off matches. 0/1 matches the two-element set but not
        /// 0/1/2. On/Off matches no built-in set.
        /// </summary>
        private static bool StandardCheckbox(List<string> appearAs)
        {
            foreach (HashSet<string> standard in standardCheckboxAppearances)
            {
                bool standardForm = false;
                if (standard.Count == appearAs.Count)
                {
                    standardForm = true;
                    foreach (string mode in appearAs)
                    {
                        if (!standard.Contains(mode))
                        {
                            standardForm = false;
                            break;
                        }
                    } // end foreach mode in this checkbox style
                }

                if (standardForm)
                {
                    return true;
                }
            } // end foreach standard appearances

            return false;
        } // End method StandardCheckbox

        #endregion
    } // End class PDFFieldFactory
} // End namespace Obnevio.Workflow.ComponentModel.PDF.Field
