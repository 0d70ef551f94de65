/*
 * Pairs a repository folder path, kept as text that may hold tokens, with the choice of what to do
 * when that folder does not exist. Both values are stored as attributes of an EntryPath element.
 * Instances clone, compare and hash by these two values, and the constructor's defaults match
 * those ReadXml uses for absent attributes.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A folder path in the repository (text that may hold tokens) and what to do when it does not exist.
    /// </summary>
    [Serializable]
    public class EntryPath : ILfSerializable, ICloneable, IEquatable<EntryPath>
    {
        public const string XmlElementName = "EntryPath";

        public EntryPath()
            : this(string.Empty, EntryPathValidation.CreateIt)
        {
        }

        public EntryPath(string path, EntryPathValidation validateFolderStructure)
        {
            Path = path;
            ValidateFolderStructure = validateFolderStructure;
        }

        public string Path { get; set; }

        /// <summary>Summarized as the routing step summarizes its destination's: nothing for CreateIt.</summary>
        [SREnumSummary(typeof(EntryPathValidation), new object[] { EntryPathValidation.CreateAndReport, EntryPathValidation.Abort }, new[] { "RouteToPath_Warn", "RouteToPath_Terminate" })]
        public EntryPathValidation ValidateFolderStructure { get; set; }

        public EntryPath Clone()
        {
            // A shallow copy is enough because the only state is a string and an enum.
            return (EntryPath)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(EntryPath other)
        {
            return other != null && Path == other.Path && ValidateFolderStructure == other.ValidateFolderStructure;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntryPath);
        }

        public override int GetHashCode()
        {
            // A null path hashes like an empty one so that hashing never throws, and the enum's
            // numeric value is XORed in.
            return (Path ?? string.Empty).GetHashCode() ^ (int)ValidateFolderStructure;
        }

        /// <summary>Reads the EntryPath element whole, leaving the reader after it.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            Path = reader.GetAttribute("Path") ?? string.Empty;
            string validation = reader.GetAttribute("ValidateFolderStructure");
            // A missing or empty attribute means CreateIt; otherwise the text must be a member
            // name in exact case, or a number, or Enum.Parse throws.
            ValidateFolderStructure = string.IsNullOrEmpty(validation) ? EntryPathValidation.CreateIt : (EntryPathValidation)Enum.Parse(typeof(EntryPathValidation), validation);
            // Skip leaves the reader after the element, whether or not the element is empty.
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // A null path is written as empty and reads back as an empty string, not null.
            writer.WriteAttributeString("Path", Path ?? string.Empty);
            // The enum is written by name, which Enum.Parse in ReadXml reads back.
            writer.WriteAttributeString("ValidateFolderStructure", ValidateFolderStructure.ToString());
            writer.WriteEndElement();
        }
    }
}
