/*
 * Dictionary of annotation settings keyed by AnnotationProperty, with typed properties on top that
 * each read one entry and return a fixed default when it is missing. Most setters remove the entry
 * when given a sentinel (null, Color.Transparent, -1 or Public), so the default applies again;
 * colors are stored as OLE integers. Equality, XML reading and writing, and cloning all walk the
 * stored entries. The stored value types must therefore match what the getters cast to: ints for
 * colors and numbers, enum values for border style and security type, strings for text and name.
 * ReadXml rebuilds those types from the text that WriteXml writes.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow;
using System.Xml;
using System.Globalization;
using System.Runtime.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System.Drawing;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.Annotations
{
    [Serializable()]
    [PrimitiveSerializableAttribute()]
    public class AnnotationProperties : Dictionary<AnnotationProperty, object>, ILfSerializable, ICloneable, IEquatable<AnnotationProperties>
    {
        /// <summary>
        /// XML shape: a Properties element holding one Property element per entry, with the key in
        /// the Id attribute and the value as element text.
        /// </summary>
        public const string XmlElementName = "Properties";
        public const string XmlElementProperty = "Property";
        public const string XmlAttributeId = "Id";

        public AnnotationProperties()
        {
        }

        /// <summary>
        /// Dictionary implements ISerializable, so a serializable subclass needs this constructor
        /// for the base class to restore its entries during deserialization.
        /// </summary>
        protected AnnotationProperties(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Returns null when the entry is missing and also when the stored value is not a string.
        /// Assigning null removes the entry, so an empty string is kept as a real entry.
        /// </summary>
        public string Text
        {
            get
            {
                object value;
                if (!this.TryGetValue(AnnotationProperty.Text, out value))
                {
                    return null;
                }
                return value as string;
            }
            set
            {
                if (value == null)
                {
                    this.Remove(AnnotationProperty.Text);
                }
                else
                {
                    this[AnnotationProperty.Text] = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as Text. The stamp proxy rewrites this value on token renames and reports
        /// it when empty.
        /// </summary>
        public string Name
        {
            get
            {
                object value;
                if (!this.TryGetValue(AnnotationProperty.Name, out value))
                {
                    return null;
                }
                return value as string;
            }
            set
            {
                if (value == null)
                {
                    this.Remove(AnnotationProperty.Name);
                }
                else
                {
                    this[AnnotationProperty.Name] = value;
                }
            }
        }

        /// <summary>
        /// Stored as an OLE color integer through ColorTranslator. A missing entry reads as
        /// Color.Transparent, and assigning Transparent removes the entry, so Transparent never
        /// occupies an entry.
        /// </summary>
        public Color Color
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.Color, out value))
                {
                    return Color.Transparent;
                }
                // The cast expects a boxed int, which is what the setter and ReadXml store.
                int colorValue = (int)value;

                // FromOle reverses the ToOle conversion done by the setter.
                return ColorTranslator.FromOle(colorValue);
            }
            set
            {
                if (value == Color.Transparent)
                {
                    this.Remove(AnnotationProperty.Color);
                    return;
                }
                int colorValue = ColorTranslator.ToOle(value);
                this[AnnotationProperty.Color] = colorValue;
            }
        }

        /// <summary>
        /// Same storage rules as Color, under the BorderColor key.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.BorderColor, out value))
                {
                    return Color.Transparent;
                }
                int borderColorValue = (int)value;

                return ColorTranslator.FromOle(borderColorValue);
            }
            set
            {
                if (value == Color.Transparent)
                {
                    this.Remove(AnnotationProperty.BorderColor);
                    return;
                }
                int borderColorValue = ColorTranslator.ToOle(value);
                this[AnnotationProperty.BorderColor] = borderColorValue;
            }
        }

        /// <summary>
        /// Returns the stored OLE integer without building a Color. When the entry is missing it
        /// returns the OLE value of Transparent, matching what BorderColor reports.
        /// </summary>
        public int BorderColorRaw
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.BorderColor, out value))
                {
                    return ColorTranslator.ToOle(Color.Transparent);
                }
                int borderColorValue = (int)value;

                return borderColorValue;
            }
        }

        /// <summary>
        /// Same as BorderColorRaw, for the fill color entry.
        /// </summary>
        public int ColorRaw
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.Color, out value))
                {
                    return ColorTranslator.ToOle(Color.Transparent);
                }
                int colorValue = (int)value;

                return colorValue;
            }
        }

        /// <summary>
        /// The numeric settings share one pattern: assigning -1 removes the entry and the getter
        /// falls back to its default, here 12. Any other value, 12 included, is stored explicitly,
        /// which matters for Equals.
        /// </summary>
        public int TextSize
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.TextSize, out value))
                {
                    return 12;
                }
                return (int)value;
            }
            set
            {
                if (value == -1)
                {
                    this.Remove(AnnotationProperty.TextSize);
                }
                else
                {
                    this[AnnotationProperty.TextSize] = value;
                }
            }
        }

        /// <summary>
        /// Public is both the default and the removal sentinel, so only non-public types take an
        /// entry.
        /// </summary>
        public AnnotationSecurityType SecurityType
        {
            get
            {
                object value;
                if (!this.TryGetValue(AnnotationProperty.AnnotationSecurityType, out value))
                {
                    return AnnotationSecurityType.Public;
                }
                return (AnnotationSecurityType)value;
            }
            set
            {
                if (value == AnnotationSecurityType.Public)
                {
                    this.Remove(AnnotationProperty.AnnotationSecurityType);
                    return;
                }
                this[AnnotationProperty.AnnotationSecurityType] = value;
            }
        }

        /// <summary>
        /// Default 1 when missing; -1 removes the entry.
        /// </summary>
        public int BorderThickness
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.BorderThickness, out value))
                {
                    return 1;
                }

                return (int)value;
            }
            set
            {
                if (value == -1)
                {
                    this.Remove(AnnotationProperty.BorderThickness);
                }
                else
                {
                    this[AnnotationProperty.BorderThickness] = value;
                }
            }
        }

        /// <summary>
        /// Default 0 when missing; -1 removes the entry, and any other int is stored as given.
        /// </summary>
        public int Rotation
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.Rotation, out value))
                {
                    return 0;
                }

                return (int)value;
            }
            set
            {
                if (value == -1)
                {
                    this.Remove(AnnotationProperty.Rotation);
                }
                else
                {
                    this[AnnotationProperty.Rotation] = value;
                }
            }
        }

        /// <summary>
        /// Default 80 when missing; the stamp proxy's constructor stores 100 explicitly.
        /// </summary>
        public int Opacity
        {
            get
            {
                object value;
                if (!TryGetValue(AnnotationProperty.Opacity, out value))
                {
                    return 80;
                }
                return (int)value;
            }
            set
            {
                if (value == -1)
                {
                    this.Remove(AnnotationProperty.Opacity);
                }
                else
                {
                    this[AnnotationProperty.Opacity] = value;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one stores every value, the default included; a missing
        /// entry reads as default(BorderStyle).
        /// </summary>
        public BorderStyle BorderStyle
        {
            get
            {
                object value;
                if (!this.TryGetValue(AnnotationProperty.BorderStyle, out value))
                {
                    return default(BorderStyle);
                }
                return (BorderStyle)value;
            }
            set
            {
                this[AnnotationProperty.BorderStyle] = value;
            }
        }

        /// <summary>
        /// Hides Object.Equals(object, object) for this type: two nulls are equal, a single null is
        /// not, and otherwise the instance Equals decides.
        /// </summary>
        public static new bool Equals(AnnotationProperties value1, AnnotationProperties value2)
        {
            if (value1 == null && value2 == null)
            {
                return true;
            }
            if (value1 == null || value2 == null)
            {
                return false;
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// Compares stored entries, not what the getters report. Equal counts plus every key of
        /// this being present in other means the key sets match, so other never needs its own walk.
        /// A dictionary holding Opacity 80 explicitly therefore differs from one with no Opacity
        /// entry, although both read 80.
        /// </summary>
        public bool Equals(AnnotationProperties other)
        {
            if (other == null || other.Count != this.Count)
            {
                return false;
            }
            foreach (KeyValuePair<AnnotationProperty, object> keyvalue in this)
            {
                AnnotationProperty key = keyvalue.Key;
                object comparedValue;
                if (other.TryGetValue(key, out comparedValue))
                {
                    // Known keys compare through their typed getters, so colors compare as Color
                    // values rebuilt from the stored integers. Any other key compares the raw
                    // stored objects with Object.Equals.
                    switch (key)
                    {
                        case AnnotationProperty.Color:
                            if (Color != other.Color)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.Text:
                            if (!String.Equals(this.Text, other.Text))
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.Name:
                            if (!String.Equals(this.Name, other.Name))
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.BorderColor:
                            if (BorderColor != other.BorderColor)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.BorderStyle:
                            if (this.BorderStyle != other.BorderStyle)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.BorderThickness:
                            if (this.BorderThickness != other.BorderThickness)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.Opacity:
                            if (this.Opacity != other.Opacity)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.Rotation:
                            if (this.Rotation != other.Rotation)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.TextSize:
                            if (this.TextSize != other.TextSize)
                            {
                                return false;
                            }
                            break;

                        case AnnotationProperty.AnnotationSecurityType:
                            if (this.SecurityType != other.SecurityType)
                            {
                                return false;
                            }
                            break;

                        default:
                            if (!Object.Equals(keyvalue.Value, comparedValue))
                            {
                                return false;
                            }
                            break;
                    }
                }
                else
                {
                   // A key of this that is missing from other ends the comparison at once.
                   return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expects the reader on the Properties element, and anything else goes to
        /// XmlUtility.ThrowUnexpectedElementError. Entries read here are added to whatever the
        /// dictionary already holds.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Captured before Read, because an empty <Properties/> has no end tag to consume.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();
                if (!isEmptyElement)
                {
                    do
                    {
                        // The Id attribute has to be read before the content call below, which
                        // moves the reader past the whole Property element.
                        AnnotationProperty name = XmlUtility.GetAttributeAsEnum<AnnotationProperty>(reader, XmlAttributeId);
                        object value;
                        switch (name)
                        {                            
                            // Each case parses the text into the type the matching getter casts
                            // to. An int kept as a string would make that getter's (int) cast
                            // throw.
                            case AnnotationProperty.Color:
                                value = reader.ReadElementContentAsInt();
                                break;

                            case AnnotationProperty.Text:
                                value = reader.ReadElementContentAsString();
                                break;

                            case AnnotationProperty.Name:
                                value = reader.ReadElementContentAsString();
                                break;

                            case AnnotationProperty.BorderColor:
                                value = reader.ReadElementContentAsInt();
                                break;

                            case AnnotationProperty.BorderStyle:
                                value = XmlUtility.ReadElementContentAsEnum<BorderStyle>(reader);
                                break;

                            case AnnotationProperty.BorderThickness:
                                value = reader.ReadElementContentAsInt();
                                break;

                            case AnnotationProperty.Opacity:
                                value = reader.ReadElementContentAsInt();
                                break;

                            case AnnotationProperty.Rotation:
                                value = reader.ReadElementContentAsInt();
                                break;

                            case AnnotationProperty.TextSize:
                                value = reader.ReadElementContentAsInt();
                                break;                               
 
                            // Parsed as an enum, with Public passed in as the fallback value.
                            case AnnotationProperty.AnnotationSecurityType:
                                value = XmlUtility.ReadElementContentAsEnum<AnnotationSecurityType>(reader, reader.Name, AnnotationSecurityType.Public);
                                break;

                            // Keys without their own case are kept as strings, and Equals then
                            // compares them as raw objects.
                            default:
                                value = reader.ReadElementContentAsString();
                                break;
                        }
                        // Assigning through the indexer rather than calling Add means a repeated
                        // Id replaces the earlier value instead of throwing, so the last one wins.
                        this[name] = value;
                    } while (reader.Name != XmlElementName);
                    // Reached once the loop stops on the closing Properties tag.
                    reader.ReadEndElement();
                }
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes one Property element per entry in dictionary enumeration order, with the key as
        /// the Id attribute and the value as text from Convert.ToString. Enum values come out as
        /// their names, which ReadXml's enum parsing reads back; ints come out as decimal text for
        /// ReadElementContentAsInt.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            foreach (KeyValuePair<AnnotationProperty, object> keyvalue in this)
            {
                writer.WriteStartElement(XmlElementProperty);
                XmlUtility.WriteAttributeString(writer, XmlAttributeId, keyvalue.Key);

                switch (keyvalue.Key)
                {
                    case AnnotationProperty.Color:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.Text:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.Name:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.BorderColor:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.BorderStyle:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.BorderThickness:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.Opacity:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.Rotation:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.TextSize:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;

                    case AnnotationProperty.AnnotationSecurityType:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;                    

                    default:
                        writer.WriteValue(Convert.ToString(keyvalue.Value));
                        break;
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies each entry into a new dictionary, and every key takes the same path. Values are
        /// copied by reference, which gives an independent copy for the ints, strings and enums
        /// that the setters and ReadXml store.
        /// </summary>
        public AnnotationProperties Clone()
        {
            AnnotationProperties clonedProperties = new AnnotationProperties();
            foreach (KeyValuePair<AnnotationProperty, object> keyvalue in this)
            {
                switch (keyvalue.Key)
                {
                    case AnnotationProperty.Color:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.Text:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.Name:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.BorderColor:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.BorderStyle:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.BorderThickness:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.Opacity:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.Rotation:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.TextSize:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;

                    case AnnotationProperty.AnnotationSecurityType:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;                   

                    default:
                        clonedProperties.Add(keyvalue.Key, keyvalue.Value);
                        break;
                }
            }
            return clonedProperties;
        }

        public AnnotationProperties CloneToCulture(CultureInfo culture)
        {
            return this.Clone();
        }

        #region ICloneable Members

        /// <summary>
        /// The interface version returns the typed Clone, so both paths produce the same copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
