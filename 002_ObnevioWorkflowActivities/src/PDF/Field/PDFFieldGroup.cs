/*
 * Holds one named group of PDF fields: a Value expression, a Regex, a page number, a list of
 * resolved Values and a list of result field proxies. Two XML forms are kept. ReadXml/WriteXml
 * carry the configuration (Name, Value, Regex, Page, Values) in a fixed element order.
 * WriteResultXml/ReadResultXml carry only Name and Results. Clone gives the copy its own Values
 * and Results lists, and Equals and GetHashCode compare configuration only, ignoring Values and
 * Results.
 */
using System;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.PDF.Field
{
  [Serializable, MemberwiseSerializable, PrimitiveSerializable]
  public class PDFFieldGroup : ICloneable, ILfSerializable, IEquatable<PDFFieldGroup>
  {
    public const string XmlElementGroup = "PDFFieldGroup";

    
    public PDFFieldGroup()
    {
    }

    /// <summary>
    /// Page defaults to -1, which IsGlobal reports as global. The parameterless constructor instead
    /// leaves Page at 0, so a group built that way is not global.
    /// </summary>
    public PDFFieldGroup(string name, string value, string regex, int page = -1)
    {
      Name = name;
      Value = value;
      Regex = regex;
      Page = page;
    }

    public string Name { get; set; }

    public string Value { get; set; }

    public string Regex { get; set; }

    public List<string> Values { get; set; }

    public int Page { get; set; }

    public bool IsGlobal
    {
      get { return this.Page == -1; }
    }

    public List<PDFFieldProxy> Results { get; set; }

    #region ILfSerializable

    /// <summary>
    /// Elements are read by position in the order WriteXml writes them, and their names other than
    /// Values are not checked, so reordering either method breaks round-tripping.
    /// </summary>
    public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
    {
      reader.ReadStartElement(XmlElementGroup);
      this.Name = reader.ReadElementString();
      this.Value = reader.ReadElementString();
      this.Regex = reader.ReadElementString();
      this.Page = reader.ReadElementContentAsInt();
      // Values is always replaced with a fresh list here, so a group read from XML never has null
      // Values. A group written with null Values comes back with an empty list.
      this.Values = new List<string>();
      // An empty Values element has no end tag, so a single Read consumes it instead of
      // ReadStartElement/ReadEndElement.
      if (reader.IsEmptyElement)
      {
        reader.Read();
      }
      else
      {
        reader.ReadStartElement("Values");
        while (reader.Name != "Values")
        {
          this.Values.Add(reader.ReadElementString());
        }
        reader.ReadEndElement();
      }
      reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
      writer.WriteStartElement(XmlElementGroup);
      writer.WriteElementString("Name", this.Name);
      writer.WriteElementString("Value", this.Value);
      writer.WriteElementString("Regex", this.Regex);
      Obnevio.Serialization.XmlUtility.WriteElementString(writer, "Page", this.Page);
      // The Values element is written even when Values is null, which keeps the element sequence
      // that ReadXml expects.
      writer.WriteStartElement("Values");
      if (this.Values != null)
      {
        foreach (string e in Values)
        {
          writer.WriteElementString("Value", e);
        }
      }
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    #endregion

    #region ICloneable

    public PDFFieldGroup Clone()
    {
      // MemberwiseClone shares the strings and copies Page. The two lists are then replaced, so
      // later changes to the clone's lists leave the source group unchanged.
      var clonedGroup = (PDFFieldGroup)this.MemberwiseClone();
      if (this.Results != null)
      {
        clonedGroup.Results = new List<PDFFieldProxy>(this.Results.Count);
        foreach (var result in this.Results)
        {
          clonedGroup.Results.Add(result.Clone());
        }
      }
      if (this.Values != null)
      {
        clonedGroup.Values = new List<string>(this.Values.Count);
        clonedGroup.Values.AddRange(this.Values);
      }
      return clonedGroup;
    }

    object ICloneable.Clone()
    {
      return this.Clone();
    }

    #endregion

    #region IEquatable<PDFFieldGroup>

    public bool Equals(PDFFieldGroup other)
    {
      return other != null
        && this.Name == other.Name
        && this.Value == other.Value
        && this.Regex == other.Regex
        && this.Page == other.Page;
    }

    #endregion

    /// <summary>
    /// The hash uses a subset of the fields Equals compares, so groups that are equal always get
    /// equal hashes. For example, two groups differing only in Value share a hash but are not
    /// equal.
    /// </summary>
    public override int GetHashCode()
    {
      var hashName = this.Name == null ? 0 : this.Name.GetHashCode();
      var hashRegex = this.Regex == null ? 0 : this.Regex.GetHashCode();
      return hashName ^ hashRegex ^ this.Page;
    }

    /// <summary>
    /// Result form holds only Name and each result proxy's own XML, with no Value, Regex or Page.
    /// ReadResultXml reads this form back.
    /// </summary>
    internal void WriteResultXml(XmlWriter writer)
    {
      writer.WriteStartElement(XmlElementGroup);
      writer.WriteElementString("Name", this.Name);
      if (this.Results != null)
      {
        foreach (var item in this.Results)
        {
          item.WriteXml(writer, null);
        }
      }
      writer.WriteEndElement();
    }

    internal void ReadResultXml(XmlReader reader)
    {
      this.Results = new List<PDFFieldProxy>();
      reader.ReadStartElement(XmlElementGroup);
      this.Name = reader.ReadElementString("Name");
      // Reads proxies until the reader reaches the group's end element. Proxies that come back
      // null are not added.
      while (reader.Name != XmlElementGroup)
      {
        PDFFieldProxy proxy = PDFUtility.ReadProxyFromXml(reader, null, null);
        if (proxy != null)
        {
          this.Results.Add(proxy);
        }
      }
      reader.ReadEndElement();
    }
  }
}
