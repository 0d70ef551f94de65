/*
 * Turns a barcode kind, a code text and a string option map into a barcode image. CreateBarcode
 * picks the symbology and removes the "Type" entry from the caller's map. It then matches each
 * remaining key to a public BarCodeBuilder property by reflection and lets TryGetPropertySetter
 * choose a Set* method that parses the string for that property's type. Options that fail are
 * added to the caller's warnings list instead of stopping the build, and the image is rendered
 * only after every option has been tried.
 */
using Aspose.BarCode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using Obnevio.Workflow.Activities.DocumentEditing;

namespace Obnevio.Workflow.Runtime.DocumentEditing
{
    public static class BarcodeUtil
    {
        /// <summary>
        /// Creates a barcode based on the input parameters.
        /// </summary>
        /// <param name="documentBarcodeType">The documentBarcodeType.</param>
        /// <param name="codeText">The codeText.</param>
        /// <param name="warnings">The warnings.</param>
        /// <param name="optionsMap">The optionsMap.</param>
        /// <returns>A bitmap containing the barcode.</returns>
        public static Bitmap CreateBarcode(DocumentBarcodeType documentBarcodeType, string codeText, IList<object> warnings, IDictionary<string, string> optionsMap)
        {
            Symbology symbology;
            switch (documentBarcodeType)
            {
                case DocumentBarcodeType.QR:
                    symbology = Symbology.QR;
                    break;
                case DocumentBarcodeType.Code39:
                    symbology = Symbology.Code39Standard;
                    break;
                case DocumentBarcodeType.Code128:
                    symbology = Symbology.Code128;
                    break;
                case DocumentBarcodeType.Codabar:
                    symbology = Symbology.Codabar;
                    break;
                case DocumentBarcodeType.UPCA:
                    symbology = Symbology.UPCA;
                    break;
                case DocumentBarcodeType.UPCE:
                    symbology = Symbology.UPCE;
                    break;
                case DocumentBarcodeType.Code93:
                    symbology = Symbology.Code93Standard;
                    break;
                case DocumentBarcodeType.Interleaved2of5:
                    symbology = Symbology.Interleaved2of5;
                    break;
                case DocumentBarcodeType.EAN8:
                    symbology = Symbology.EAN8;
                    break;
                case DocumentBarcodeType.EAN13:
                    symbology = Symbology.EAN13;
                    break;
                case DocumentBarcodeType.PDF417:
                    symbology = Symbology.PDF417;
                    break;
                case DocumentBarcodeType.Datamatrix:
                    symbology = Symbology.DataMatrix;
                    break;
                // Custom and any unlisted kind read the symbology name from the "Type" option,
                // matched case-sensitively, and fall back to QR when the key is missing or the
                // name does not parse.
                case DocumentBarcodeType.Custom:
                    symbology = optionsMap.GetEnumFromObjectMap<Symbology>("Type", Symbology.QR);
                    break;
                default:
                    symbology = optionsMap.GetEnumFromObjectMap<Symbology>("Type", Symbology.QR);
                    break;
            }
            if (optionsMap != null)
            {
                // The map was already read for the symbology, so "Type" is removed here to keep it
                // out of the property loop below; the removal changes the caller's dictionary.
                optionsMap.Remove("Type");
            }
            BarCodeBuilder barcodeBuilder = new BarCodeBuilder(codeText, symbology);
            // default the BarCode to have the text under
            barcodeBuilder.CodeLocation = CodeLocation.Below;
            // Options are applied after the Below default, so a "CodeLocation" entry in the map
            // overrides it.
            if (optionsMap != null)
            {
                var barcodeBuilderType = typeof(BarCodeBuilder);
                foreach (KeyValuePair<string, string> kvp in optionsMap)
                {
                    try
                    {
                        // The lookup ignores case, so a key such as "codelocation" still finds the
                        // CodeLocation property.
                        PropertyInfo propertyInfo = barcodeBuilderType.GetProperty(kvp.Key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                        Action<PropertyInfo, object, string> propertySetter = null;

                        // The setter runs only when the property exists, is writable and has a
                        // supported type; otherwise the first failed check picks the warning text.
                        if (propertyInfo != null && propertyInfo.CanWrite && TryGetPropertySetter(propertyInfo.PropertyType, out propertySetter))
                        {
                            propertySetter(propertyInfo, barcodeBuilder, kvp.Value);
                        }
                        else if (propertyInfo == null)
                        {
                            warnings.Add(new Exception(string.Format("Property '{0}' not found.", kvp.Key)));
                        }
                        else if (!propertyInfo.CanWrite)
                        {
                            warnings.Add(new Exception(string.Format("Property '{0}' is read only.", kvp.Key)));
                        }
                        else if (propertySetter == null)
                        {
                            warnings.Add(new Exception(string.Format("Property '{0}' is not a supported type.", kvp.Key)));
                        }
                    }
                    catch (Exception e)
                    {
                        // Parse errors from the Set* methods and reflection errors land here, so
                        // one bad option becomes a warning and the loop goes on to the next key.
                        warnings.Add(e);
                    }
                }
            }
            return barcodeBuilder.GenerateBarCodeImage();
        }

        /// <summary>
        /// Matching is on the exact property type, except that any enum type is accepted. Types
        /// such as double or nullable ones yield false, which the caller reports as an unsupported
        /// type.
        /// </summary>
        private static bool TryGetPropertySetter(Type type, out Action<PropertyInfo, object, string> propertySetter)
        {
            propertySetter = null;
            if (type == typeof(string))
            {
                propertySetter = SetStringValue;
            }
            else if (type.IsEnum)
            {
                propertySetter = SetEnumProperty;
            }
            else if (type == typeof(int))
            {
                propertySetter = SetIntegerProperty;
            }
            else if (type == typeof(bool))
            {
                propertySetter = SetBooleanProperty;
            }
            else if (type == typeof(float))
            {
                propertySetter = SetFloatProperty;
            }
            else if (type == typeof(Color))
            {
                propertySetter = SetColorValue;
            }
            return propertySetter != null;
        }

        private static void SetColorValue(PropertyInfo property, object instance, string value)
        {
            int argb;
            Color colorValue;
            // Thousands separators are excluded from NumberStyles.Any, so "1,2,3" does not parse here
            // as an integer and falls through to the component split below.
            if (int.TryParse(value, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out argb))
            {
                // A single integer is read as packed ARGB. For example, "-16777216" is 0xFF000000,
                // which gives opaque black.
                colorValue = Color.FromArgb(argb);
            }
            else
            {
                // "255,0,0" gives opaque red through the three-part overload, and "128,255,0,0"
                // puts the alpha value first. A component that is not a number throws, and the
                // caller records that as a warning.
                string[] color = value.Split(',');
                if (color.Length == 4)
                {
                    colorValue = Color.FromArgb(Int32.Parse(color[0]), Int32.Parse(color[1]), Int32.Parse(color[2]), Int32.Parse(color[3]));
                }
                else if (color.Length == 3)
                {
                    colorValue = Color.FromArgb(Int32.Parse(color[0]), Int32.Parse(color[1]), Int32.Parse(color[2]));
                }
                else
                {
                    // Any other text is treated as a color name, and an unknown name gives a color
                    // with all channels zero rather than an exception.
                    colorValue = Color.FromName(value);
                }
            }
            property.SetValue(instance, colorValue, null);
        }

        private static void SetStringValue(PropertyInfo property, object instance, string value)
        {
            property.SetValue(instance, value, null);
        }

        private static void SetEnumProperty(PropertyInfo property, object instance, string value)
        {
            // Parsing is case-sensitive and also accepts numeric strings; an unknown name throws,
            // and the caller records it as a warning.
            object enumValue = Enum.Parse(property.PropertyType, value);
            property.SetValue(instance, enumValue, null);
        }

        private static void SetIntegerProperty(PropertyInfo property, object instance, string value)
        {
            // NumberStyles.Any with the invariant culture accepts, for example, "1,000" as 1000
            // and "1e3" as 1000.
            int intValue = Int32.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
            property.SetValue(instance, intValue, null);
        }

        private static void SetFloatProperty(PropertyInfo property, object instance, string value)
        {
            // The invariant culture makes "2.5" mean two and a half whatever the machine's culture
            // is.
            float floatValue = float.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
            property.SetValue(instance, floatValue, null);
        }

        private static void SetBooleanProperty(PropertyInfo property, object instance, string value)
        {
            // Only "true" or "false" in any letter case, with optional surrounding whitespace, are
            // accepted; "1" or "yes" throws.
            bool boolValue = Boolean.Parse(value);
            property.SetValue(instance, boolValue, null);
        }
    }
}
