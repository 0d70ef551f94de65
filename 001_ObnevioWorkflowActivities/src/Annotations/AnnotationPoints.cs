/*
 * List of annotation points that reads and writes itself as a Points XML element and can copy
 * itself point by point. ReadXml replaces the current contents with the child points, and WriteXml
 * emits one child per point in list order. Both clone methods build a new list of copied points
 * and never share point instances.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.ComponentModel;
using System.Globalization;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.Annotations
{
    [Serializable()]
    [PrimitiveSerializableAttribute()]
    public class AnnotationPoints : List<AnnotationPoint>, ILfSerializable, ICloneable
    {
        public const string XmlElementName = "Points";

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be on the Points element; any other element is passed to
            // XmlUtility.ThrowUnexpectedElementError.
            if (reader.Name == XmlElementName)
            {
                this.Clear();
                // IsEmptyElement is captured before Read moves off the start tag. An empty
                // <Points/> has no end tag, so ReadEndElement is skipped for it.
                bool isEmptyElement = reader.IsEmptyElement;
                reader.Read();
                if (!isEmptyElement)
                {
                    // Each AnnotationPoint.ReadXml must leave the reader past its own element. The
                    // loop ends at the closing Points tag, and because it is a do-while, a
                    // non-empty element is read as holding at least one point.
                    do
                    {
                        AnnotationPoint point = new AnnotationPoint();
                        point.ReadXml(reader, version, provider);
                        this.Add(point);
                    } while (reader.Name != XmlElementName);
                    reader.ReadEndElement();
                }
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            foreach (AnnotationPoint point in this)
            {
                point.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        public AnnotationPoints Clone()
        {
            AnnotationPoints clonedPoints = new AnnotationPoints();
            foreach (AnnotationPoint point in this)
            {
                clonedPoints.Add(point.Clone());
            }
            return clonedPoints;
        }

        /// <summary>
        /// Unlike Clone, each point converts its own values to the given culture.
        /// </summary>
        public AnnotationPoints CloneToCulture(CultureInfo culture)
        {
            AnnotationPoints clonedPoints = new AnnotationPoints();
            foreach (AnnotationPoint point in this)
            {
                clonedPoints.Add(point.CloneToCulture(culture));
            }
            return clonedPoints;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        // Creates a point from x and y expressions, adds it and returns it.
        public AnnotationPoint Add(string x, string y)
        {
            AnnotationPoint point = new AnnotationPoint(x, y);
            this.Add(point);
            return point;
        }
    }
}
