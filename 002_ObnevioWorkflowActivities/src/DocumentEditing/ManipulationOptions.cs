/*
 * Holds the ordered edits to apply to a Word document as two typed lists, find/replace items and
 * mail merges, and keeps their shared execution order in each item's Order value.
 * SetManipulationItems splits one sequence into the two lists and sets Order from each item's
 * position. GetManipulationItems merges the lists back and sorts them, with this class acting as
 * the comparer. The class also deep-clones, compares, and reads and writes XML with the
 * find/replace list before the mail merge list, and a nested attribute turns the sorted items into
 * summary text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
  /// <summary>
  /// Specifies options for manipulating word documents
  /// </summary>
  [Serializable]
  [ManipulationOptions.ManipulationOptionsSummary]
  [Obnevio.ComponentModel.PrimitiveSerializableAttribute]
  public class ManipulationOptions : ILfSerializable, ICloneable, IEquatable<ManipulationOptions>, IComparer<ManipulationItem>
  {
    /// <summary>
    /// Root element name that ReadXml requires the reader to be positioned on and that WriteXml
    /// wraps around both lists.
    /// </summary>
    public const string XmlElementName = "ManipulationOptions";

    /// <summary>
    /// Find/replace items. Together with mailMergeOptions they form one ordered sequence, and each
    /// item's position in that sequence is held in its Order value, not its index in this list.
    /// </summary>
    private List<FindReplaceItemOption> findReplaceOptions = new List<FindReplaceItemOption>();

    private List<MailMergeOptions> mailMergeOptions = new List<MailMergeOptions>();

    /// <summary>
    /// Child element names for the two lists; ReadXml and WriteXml use the same names and handle
    /// the lists in the same order.
    /// </summary>
    public const string XmlElementFindReplaceOptions = "FindReplaceOptions";

    public const string XmlElementMailMergeOptions = "MailMerges";

    /// <summary>
    /// Gets or sets the find replace options
    /// </summary>
    public List<FindReplaceItemOption> FindReplaceOptions
    {
      get { return findReplaceOptions; }
      // The setter stores the given list itself. Callers must not pass null, because
      // GetManipulationItems, Equals and Clone all read from this list.
      set { findReplaceOptions = value; }
    }

    /// <summary>
    /// Gets or sets the mail merge options
    /// </summary>
    public List<MailMergeOptions> MailMergeOptions
    {
      get { return mailMergeOptions; }
      set { mailMergeOptions = value; }
    }

    /// <summary>
    /// Gets all manipulation items sorted by execution order.
    /// </summary>
    public List<ManipulationItem> GetManipulationItems()
    {
      // Merges both lists and sorts them by Order through Compare below. For example, find/replace
      // items with Order 0 and 2 and a merge with Order 1 come out as find/replace, merge,
      // find/replace. List.Sort is not stable, so items that share an Order have no fixed relative
      // order.
      List<ManipulationItem> items = new List<ManipulationItem>();
      items.AddRange(findReplaceOptions);
      items.AddRange(mailMergeOptions);
      items.Sort(this);
      return items;
    }

    /// <summary>
    /// Sets the manipulation items.
    /// </summary>
    /// <param name="manipulationItems">The manipulation items.</param>
    public void SetManipulationItems(IList<ManipulationItem> manipulationItems)
    {
      // Replaces all current items, and each kept item's Order becomes its index in the input. For
      // example, [find/replace, merge, find/replace] gets Orders 0, 1 and 2 split across the two
      // lists. An item of neither type is dropped but still uses up its index, which leaves a gap
      // in the Order values.
      findReplaceOptions.Clear();
      mailMergeOptions.Clear();
      for (int i = 0; i < manipulationItems.Count; i++)
      {
        ManipulationItem item = manipulationItems[i];
        if (item is FindReplaceItemOption)
        {
          findReplaceOptions.Add((FindReplaceItemOption)item);
          item.Order = i;
        }
        else if (item is MailMergeOptions)
        {
          mailMergeOptions.Add((MailMergeOptions)item);
          item.Order = i;
        }
      }
    }

    #region ICloneable Members

    /// <summary>
    /// Returns a deep clone of the instance.
    /// </summary>
    public ManipulationOptions Clone()
    {
      // MemberwiseClone copies the field references, so both lists are then replaced with new
      // lists of cloned items to keep the copy separate from this instance.
      ManipulationOptions options = (ManipulationOptions)this.MemberwiseClone();

      options.findReplaceOptions = new List<FindReplaceItemOption>();
      foreach (FindReplaceItemOption option in findReplaceOptions)
      {
        options.findReplaceOptions.Add(option.Clone());
      }

      options.mailMergeOptions = new List<MailMergeOptions>();
      foreach (MailMergeOptions option in mailMergeOptions)
      {
        options.mailMergeOptions.Add(option.Clone());
      }

      return options;
    }

    object ICloneable.Clone()
    {
      return this.Clone();
    }

    #endregion // ICloneable Members

    #region IEquatable<ManipulationOptions> Members

    /// <summary>
    /// Returns whether the other options are the same as this.
    /// </summary>
    public bool Equals(ManipulationOptions other)
    {
      if (other == null)
      {
        return false;
      }

      // The counts are checked first so the index loops below stay in range. Items are then
      // compared pairwise by list position, so the same items in a different list order are not
      // equal.
      if (other.findReplaceOptions.Count != this.findReplaceOptions.Count)
      {
        return false;
      }

      if (other.mailMergeOptions.Count != this.mailMergeOptions.Count)
      {
        return false;
      }

      for (int i = 0; i < this.findReplaceOptions.Count; i++)
      {
        if (!this.findReplaceOptions[i].Equals(other.findReplaceOptions[i]))
        {
          return false;
        }
      }

      for (int i = 0; i < this.mailMergeOptions.Count; i++)
      {
        if (!this.mailMergeOptions[i].Equals(other.mailMergeOptions[i]))
        {
          return false;
        }
      }

      return true;
    }

    #endregion // IEquatable<ManipulationOptions> Members

    #region ILfSerializable Members

    public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
    {
      // The reader must be on the ManipulationOptions element. The lists are read in the order
      // WriteXml writes them, and each one replaces the current list.
      if (reader.Name == XmlElementName)
      {
        reader.ReadStartElement(XmlElementName);

        findReplaceOptions = reader.ReadList<FindReplaceItemOption>(XmlElementFindReplaceOptions, version, provider);
        mailMergeOptions = reader.ReadList<MailMergeOptions>(XmlElementMailMergeOptions, version, provider, false);

        reader.ReadEndElement(); // ManipulationOptions
      }
      else
      {
        reader.ThrowExpectedElementError(XmlElementName);
      }
    }

    public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
    {
      writer.WriteStartElement(XmlElementName);

      writer.WriteList(findReplaceOptions, XmlElementFindReplaceOptions, provider);
      writer.WriteList(MailMergeOptions, XmlElementMailMergeOptions, provider);

      writer.WriteEndElement(); // ManipulationOptions
    }

    #endregion // ILfSerializable Members

    #region IComparer<ManipulationItem> Members

    /// <summary>
    /// Orders items by ascending Order only; the item type plays no part.
    /// </summary>
    public int Compare(ManipulationItem x, ManipulationItem y)
    {
      return x.Order.CompareTo(y.Order);
    }

    #endregion // IComparer<ManipulationItem> Members

    /// <summary>
    /// Builds the activity summary text with one block per item, in execution order from
    /// GetManipulationItems, each block ended by a line break.
    /// </summary>
    public class ManipulationOptionsSummaryAttribute : SummaryGenerationAttribute
    {
      public override string GetSummary(ActivitySummaryContext context)
      {
        ManipulationOptions options = (ManipulationOptions)context.Value;
        StringBuilder sb = new StringBuilder();
        foreach (ManipulationItem item in options.GetManipulationItems())
        {
          StringBuilder itemBuilder = new StringBuilder();
          if (item is FindReplaceItemOption)
          {
            FindReplaceItemOption findReplace = (FindReplaceItemOption)item;
            itemBuilder.AppendSummaryLine(string.Format("{0} '{1}'", Obnevio.Workflow.Resources.MailMerge_FindReplace, findReplace.OldValue), false);
            itemBuilder.AppendBulletLine(string.Format("{0}: {1}", CommonWorkflowStrings.Value, findReplace.NewValue));
            itemBuilder.AppendBulletLine(string.Format("{0}: {1}", CommonWorkflowStrings.Options, findReplace.GetOptionsSummary()));
          }
          else
          {
            MailMergeOptions mergeOption = (MailMergeOptions)item;
            // A merge is summarised as simple when it is marked so or has no table name, and the
            // title then shows the count of simple merge items; otherwise the title names the
            // table.
            if (mergeOption.ItemType == ManipulationItemType.SimpleMerge || string.IsNullOrEmpty(mergeOption.TableName))
            {
              itemBuilder.AppendSummaryLine(string.Format(Obnevio.Workflow.Resources.MailMerge_SimpleItemTitle, mergeOption.SimpleMergeItems.Count), false);
            }
            else
            {
              itemBuilder.AppendSummaryLine(Obnevio.Workflow.Resources.MailMerge_TableItemTitle, new object[] { mergeOption.TableName });
            }
            itemBuilder.AppendPropertySummary(CommonWorkflowStrings.Type, mergeOption.GetTypeSummary(), ActivitySummaryFormatFlags.Italize | ActivitySummaryFormatFlags.AddCommaIfRequired);
            itemBuilder.AppendPropertySummary(CommonWorkflowStrings.Value, mergeOption.GetValueSummary(), ActivitySummaryFormatFlags.Italize | ActivitySummaryFormatFlags.AddCommaIfRequired);
            itemBuilder.AppendPropertySummary(CommonWorkflowStrings.Options, mergeOption.GetOptionsSummary(), ActivitySummaryFormatFlags.Italize | ActivitySummaryFormatFlags.AddCommaIfRequired);
          }
          sb.AppendLine(itemBuilder.ToString());
        }
        return sb.ToString();
      }
    }
  }
}
