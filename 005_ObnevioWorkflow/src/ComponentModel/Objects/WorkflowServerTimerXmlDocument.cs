using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Project.TaskScheduler;
using Obnevio.Serialization;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.ComponentModel.Objects {
  /// <summary>
  /// Class that serializes XML for the timer settings.
  /// </summary>
  public class WorkflowServerTimerXmlDocument : XmlDocumentBase {
    /// <summary>
    /// The XML element name for the timer options element.
    /// </summary>
    public const string XmlElementName = "TimerOptions";

    /// <summary>
    /// The XML element name for storing custom elements.
    /// </summary>
    public const string XmlElementCustom = "Custom";

    private TimerSegmentCollection segments = new TimerSegmentCollection();
    private Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, string> otherElements = new Dictionary<string, string>();

    /// <summary>
    /// Gets the timer segments list.
    /// </summary>
    public TimerSegmentCollection Segments {
      get { return segments; }
    }

    /// <summary>
    /// Gets the dictionary of attributes.
    /// </summary>
    public IDictionary<string, string> Attributes {
      get { return attributes; }
    }

    /// <summary>
    /// Constructs the XML element for the timer options element.
    /// </summary>
    protected override void ConstructXmlDocument(XmlDocument document) {
      // The options element is the document root, and ParseDocument looks for it there.
      XmlElement optionsElement = document.CreateElement(XmlElementName);
      document.AppendChild(optionsElement);

      // build the timer segments
      if (segments.Count > 0) {
        // Segments are written only when there are any, so an empty collection leaves no segments
        // child.
        segments.WriteXml(optionsElement);
      }

      // build the attributes
      foreach (var pair in attributes) {
        // Each option is stored as an attribute of the root, so option names must be valid XML
        // attribute names.
        optionsElement.SetAttribute(pair.Key, pair.Value);
      }

      // build the custom XML element list
      if (otherElements.Count > 0) {
        XmlElement customElement = XmlUtility.AppendElement(optionsElement, XmlElementCustom);
        foreach (var pair in otherElements) {
          XmlElement valueElement = XmlUtility.AppendElement(customElement, pair.Key);
          // Stored values are raw XML fragments; setting InnerXml throws if a value is not well
          // formed.
          valueElement.InnerXml = pair.Value;
        }
      }
    }

    /// <summary>
    /// Parses the timer options element.
    /// </summary>
    protected override void ParseDocument(XmlDocument document) {
      // Custom elements are cleared here too, so only entries from the parsed document remain.
      segments.Clear();
      attributes.Clear();
      otherElements.Clear();

      XmlElement optionsElement = document[XmlElementName];
      if (optionsElement != null) {
        // parse timer segments
        var segmentsElement = optionsElement["TimerSegments"];
        if (segmentsElement != null) {
          segments.ReadXml(segmentsElement);
        }

        // parse attributes
        foreach (XmlAttribute attribute in optionsElement.Attributes) {
          // Every root attribute becomes an option, including any namespace declarations.
          attributes[attribute.Name] = attribute.Value;
        }

        // parse custom XML elements
        XmlElement customElement = optionsElement[XmlElementCustom];
        if (customElement != null) {
          foreach (XmlElement element in customElement) {
            // Keyed by element name with case-sensitive matching, unlike attributes, which ignore
            // case.
            otherElements[element.Name] = element.InnerXml;
          }
        }
      }
    }

    /// <summary>
    /// Gets a timer option.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="defaultValue">The value that is returned if the attribute is not found.</param>
    /// <returns>The value of the attribute if found otherwise the defaultValue is returned.</returns>
    public string GetAttribute(string name, string defaultValue) {
      string value;
      if (!attributes.TryGetValue(name, out value)) {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>
    /// Gets the inner XML of a custom element.
    /// </summary>
    /// <param name="name">The name of the element.</param>
    /// <returns>The value of the element.</returns>
    public string GetElementXml(string name) {
      string value;
      if (otherElements.TryGetValue(name, out value)) {
        return value;
      }

      return null;
    }

    /// <summary>
    /// Sets an element with the specified name and xml.
    /// </summary>
    /// <param name="name">The name of the element.</param>
    /// <param name="xml">The value for the element. This can include XML.</param>
    public void SetElementXml(string name, string xml) {
      if (!String.IsNullOrEmpty(xml)) {
        // An empty or null value removes the element instead of storing an empty one.
        otherElements[name] = XmlUtility.StripXmlDeclaration(xml);
      } else {
        otherElements.Remove(name);
      }
    }

    /// <summary>
    /// Sets an attribute with the specified name and value;
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="value">The value of the attribute.</param>
    public void SetAttribute(string name, string value) {
      // Empty values are removed rather than stored, so GetAttribute then returns the caller's
      // default.
      if (String.IsNullOrEmpty(value)) {
        attributes.Remove(name);
      } else {
        attributes[name] = value;
      }
    }

    /// <summary>
    /// Sets an attribute with the specified name and value;
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="value">The value of the attribute.</param>
    public void SetAttribute(string name, bool value) {
      // Writes "true" or "false" in lower case; Boolean.TryParse ignores case, so reading back
      // works.
      attributes[name] = value.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// Gets a boolean attribute.
    /// </summary>
    /// <param name="name">The name of the attribute.</param>
    /// <param name="value">The default value.</param>
    /// <returns>The value of the attribute if found otherwise the specified default value.</returns>
    public Boolean GetAttributeAsBoolean(string name, bool value) {
      bool result;
      // A missing or unparsable value falls back to the given default.
      if (!Boolean.TryParse(GetAttribute(name, value.ToString()), out result)) {
        result = value;
      }

      return result;
    }

    /// <summary>
    /// Reads an element that stores a list of strings.
    /// </summary>
    /// <remarks>
    /// If the element represented by the <paramref name="name"/> cannot be read,
    /// it is considered empty, and the passed in list is not altered.
    /// </remarks>
    /// <param name="name">The name of the element to read.</param>
    /// <param name="ignoreList">The list into which the stored strings are read.</param>
    public void ReadCustomElementList(string name, ICollection<string> ignoreList) {
      string xml = null;
      // Malformed stored XML is reported through the exception handler and not thrown; items added
      // before the failure stay in the list.
      try {
        xml = GetElementXml(name);
        if (!string.IsNullOrWhiteSpace(xml)) {
          XmlDocument doc = new XmlDocument();
          doc.LoadXml(xml);
          var itemsElement = doc["Items"];
          if (itemsElement != null) {
            foreach (XmlElement element in itemsElement.GetElementsByTagName("Item")) {
              ignoreList.Add(element.InnerText);
            }
          }
        }
      }
      catch (Exception ex) {
        ex.Data["Xml"] = xml;
        ex.Data["Name"] = name;
        ExceptionHandler.DiagnosticException(ex);
      }
    }

    /// <summary>
    /// Sets an element whose value is an enumerated list of strings.
    /// </summary>
    /// <remarks>
    /// Only strings are supported because the only outside code that uses these lists makes string comparisons.
    /// No parsing of the list is ever done. Therefore, it is easier to encapsulate the XML logic here.
    /// </remarks>
    /// <param name="name">The name of the element to use.</param>
    /// <param name="list">The list of strings to save as an element in this timer document.</param>
    public void SetCustomElementList(string name, ICollection<string> list) {
      // A null or empty list removes the element, and ReadCustomElementList then adds nothing.
      if (list == null || list.Count == 0) {
        SetElementXml(name, null);
        return;
      }
      XmlDocument doc = new XmlDocument();
      var rootElem = doc.CreateElement("Items");
      doc.AppendChild(rootElem);
      foreach (var name2 in list) {
        var nameElem = XmlUtility.AppendElement(rootElem, "Item");
        nameElem.InnerText = name2;
      }
      // Stored as <Items><Item>text</Item>...</Items>, which is the shape ReadCustomElementList
      // expects.
      SetElementXml(name, doc.OuterXml);
    }
  }
}
