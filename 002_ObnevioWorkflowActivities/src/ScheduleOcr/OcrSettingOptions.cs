using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.ScheduleOcr
{
    /// <summary>What the OCR engine optimizes a run for.</summary>
    public enum OmniPageOcrOptimization
    {
        [Obnevio.Workflow.SRDisplayName("OptimizationSpeedDisplayName")]
        Speed,
        [Obnevio.Workflow.SRDisplayName("OptimizationBalancedDisplayName")]
        Balanced,
        [Obnevio.Workflow.SRDisplayName("OptimizationAccuracyDisplayName")]
        Accuracy
    }

    /// <summary>
    /// The OCR settings of the Schedule OCR activity: the language of the text, whether columns are merged
    /// (decolumnize) and pages turned upright, and what the engine optimizes for. Written as one element.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class OcrSettingOptions : ICloneable, ILfSerializable, IEquatable<OcrSettingOptions>
    {
        public const string XmlElementName = "OcrSettingOptions";

        public string Language { get; set; }

        public bool Decolumnize { get; set; }

        public bool RotateImage { get; set; } = true;

        public OmniPageOcrOptimization Optimization { get; set; } = OmniPageOcrOptimization.Balanced;

        /// <summary>
        /// The OCR engine's languages, key to display name. The engine and its own list are not here: the list holds
        /// the languages that the settings control names (English and its common languages), each shown by its key.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> ReadSupportedLanguages()
        {
            var languages = new System.Collections.Generic.Dictionary<string, string>();
            foreach (string key in new[] { "English", "Chinese Simplified", "Chinese Traditional", "French", "Italian", "Portuguese(Brazil)", "Spanish" })
                languages.Add(key, key);
            return languages;
        }

        public OcrSettingOptions Clone()
        {
            return (OcrSettingOptions)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(OcrSettingOptions other)
        {
            return other != null && other.Language == Language && other.Decolumnize == Decolumnize
                && other.RotateImage == RotateImage && other.Optimization == Optimization;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                reader.ThrowUnexpectedElementError(XmlElementName);
            Language = reader.GetAttribute("Language");
            Decolumnize = reader.GetAttributeAsBoolean("Decolumnize", false);
            RotateImage = reader.GetAttributeAsBoolean("RotateImage", true);
            Optimization = XmlUtility.GetAttributeAsEnum<OmniPageOcrOptimization>(reader, "Optimization");
            reader.Read();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            if (Language != null)
                writer.WriteAttributeString("Language", Language);
            writer.WriteAttributeString("Decolumnize", Decolumnize);
            writer.WriteAttributeString("RotateImage", RotateImage);
            XmlUtility.WriteAttributeString(writer, "Optimization", Optimization);
            writer.WriteEndElement();
        }
    }
}
