/*
 * Holds a timer's settings: an initial wait, plus retry settings that say whether the timer
 * repeats, how often and how many times. The options are cloned and compared by value, and are
 * written to and read from XML through ILfSerializable. WriteXml always writes the
 * TimerEventOptions layout. ReadXml also accepts an element named Timer and maps its flags, unit
 * and retry count onto the same two objects. Reads and writes must keep the same element and
 * attribute order, because the reader moves forward through the elements step by step.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Escalation
{
  [Serializable]
  [MemberwiseSerializable]
  [PrimitiveSerializable]
  public class TimerEventOptions : ICloneable, ILfSerializable, IEquatable<TimerEventOptions>
  {
    /// <summary>
    /// Element name that ReadXml still accepts and converts; WriteXml never writes it.
    /// </summary>
    public const string OldXmlElementName = "Timer";

    public const string XmlElementName = "TimerEventOptions";

    public const string XmlAttributeFlags = "Flags";

    public const string XmlAttributeRetries = "Retries";

    public const string XmlAttributeUnit = "Unit";

    public const string XmlElementFrequency = "Frequency";

    public const string XmlElementInitial = "Initial";

    public const string XmlElementInitialWait = "InitialWait";

    public const string XmlElementRetryOptions = "RetryOptions";

    public const string XmlAttributeWeekendAware = "WeekendAware";

    public const string XmlAttributeRepeat = "Repeat";

    /// <summary>
    /// Both fields start with new instances, so a fresh object can be read into or written without
    /// null checks.
    /// </summary>
    private DurationInformation initialWait = new DurationInformation();

    private EscalationRetryOptions repeatOptions = new EscalationRetryOptions();

    public TimerEventOptions()
    {
    }

    public DurationInformation InitialWait
    {
      get
      {
        return this.initialWait;
      }
      set
      {
        this.initialWait = value;
      }
    }

    public EscalationRetryOptions RepeatOptions
    {
      get
      {
        return this.repeatOptions;
      }
      set
      {
        this.repeatOptions = value;
      }
    }

    public bool Equals(TimerEventOptions other)
    {
      if (other == null)
        return false;
      // Returns false when only one side has a null part; both parts are then compared with their
      // own Equals.
      if (this.initialWait == null ^ other.initialWait == null)
        return false;
      if (this.repeatOptions == null ^ other.repeatOptions == null)
        return false;
      if (this.initialWait.Equals(other.initialWait))
        return this.repeatOptions.Equals(other.repeatOptions);
      return false;
    }

    public TimerEventOptions Clone()
    {
      // Makes a deep copy: each part is cloned, and a null part stays null.
      return new TimerEventOptions()
      {
        initialWait = this.initialWait == null ? (DurationInformation) null : this.initialWait.Clone(),
        repeatOptions = this.repeatOptions == null ? (EscalationRetryOptions) null : this.repeatOptions.Clone()
      };
    }

    object ICloneable.Clone()
    {
      return this.Clone();
    }

    public void WriteXml(XmlWriter writer, IServiceProvider provider)
    {
      // Layout written: TimerEventOptions wrapping InitialWait, which holds the duration's own
      // XML, and RetryOptions, which holds the retry settings as attributes and the wait time as
      // text.
      writer.WriteStartElement(TimerEventOptions.XmlElementName);
      writer.WriteStartElement(TimerEventOptions.XmlElementInitialWait);
      this.InitialWait.WriteXml(writer, provider);
      writer.WriteEndElement();
      writer.WriteStartElement(TimerEventOptions.XmlElementRetryOptions);
      XmlUtility.WriteAttributeString(writer, TimerEventOptions.XmlAttributeRepeat, this.RepeatOptions.RetryMultipleTimes);
      XmlUtility.WriteAttributeString(writer, TimerEventOptions.XmlAttributeUnit, this.RepeatOptions.WaitTimeUnit);
      XmlUtility.WriteAttributeString(writer, TimerEventOptions.XmlAttributeWeekendAware, this.RepeatOptions.ExcludeWeekendsAndHolidays);
      // MaximumExecutionCount is a string, so it is written as given and may be a token expression
      // rather than a number.
      writer.WriteAttributeString(TimerEventOptions.XmlAttributeRetries, this.RepeatOptions.MaximumExecutionCount);
      writer.WriteValue(this.RepeatOptions.WaitTime);
      writer.WriteEndElement();
      writer.WriteEndElement();
    }

    public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
    {
      // A Timer element stores a retry count, a wait unit and two child values, which are mapped
      // onto InitialWait and RepeatOptions.
      if (reader.Name == TimerEventOptions.OldXmlElementName)
      {
        TimerEventOptionsFlags flags = XmlUtility.GetAttributeAsEnum<TimerEventOptionsFlags>(reader, TimerEventOptions.XmlAttributeFlags);
        this.RepeatOptions.ExcludeWeekendsAndHolidays = flags.HasFlag(TimerEventOptionsFlags.WeekendAware);
        string attribute = reader.GetAttribute(TimerEventOptions.XmlAttributeRetries);
        int retries;
        // The Timer layout counts retries after the first run, while MaximumExecutionCount counts
        // every run. Example: "2" becomes "3" and turns repeating on, and "0" becomes "1" and
        // leaves it off.
        if (int.TryParse(attribute, out retries))
        {
          ++retries;
          this.RepeatOptions.MaximumExecutionCount = retries.ToString();
          this.RepeatOptions.RetryMultipleTimes = retries > 1;
        }
        else
        {
          // A value that is not a number, such as a token, is kept unchanged, and the timer is
          // treated as repeating.
          this.RepeatOptions.MaximumExecutionCount = attribute;
          this.RepeatOptions.RetryMultipleTimes = true;
        }
        reader.ReadStartElement(TimerEventOptions.OldXmlElementName);
        // Reads the unit from the first child element before its content is consumed. That content
        // becomes the initial wait.
        UnitsOfTime unit = XmlUtility.GetAttributeAsEnum<UnitsOfTime>(reader, TimerEventOptions.XmlAttributeUnit);
        string wait = reader.ReadElementContentAsString();
        this.InitialWait.UseSpecificDateTime = false;
        this.InitialWait.ExcludeWeekendsAndHolidays = flags.HasFlag(TimerEventOptionsFlags.WeekendAware);
        // A duration has only days, hours and minutes, so weeks become days. Example: "3" gives
        // "21", and a non-numeric value x gives the expression "7 * x". A unit other than the four
        // handled here leaves the duration parts unchanged.
        if (unit == UnitsOfTime.Weeks)
        {
          int weeks;
          if (int.TryParse(wait, out weeks))
            this.InitialWait.Days = (weeks * 7).ToString();
          else
            this.InitialWait.Days = "7 * " + wait;
          this.InitialWait.Hours = 0.ToString();
          this.InitialWait.Minutes = 0.ToString();
        }
        else if (unit == UnitsOfTime.Days)
        {
          this.InitialWait.Days = wait;
          this.InitialWait.Hours = 0.ToString();
          this.InitialWait.Minutes = 0.ToString();
        }
        else if (unit == UnitsOfTime.Hours)
        {
          this.InitialWait.Days = 0.ToString();
          this.InitialWait.Hours = wait;
          this.InitialWait.Minutes = 0.ToString();
        }
        else if (unit == UnitsOfTime.Minutes)
        {
          this.InitialWait.Days = 0.ToString();
          this.InitialWait.Hours = 0.ToString();
          this.InitialWait.Minutes = wait;
        }
        // The reader is now on the second child, whose unit and text give the repeat wait.
        this.RepeatOptions.WaitTimeUnit = XmlUtility.GetAttributeAsEnum<UnitsOfTime>(reader, TimerEventOptions.XmlAttributeUnit);
        this.RepeatOptions.WaitTime = reader.ReadElementContentAsString();
        reader.ReadEndElement();
      }
      else
      {
        // An element with any other name is ignored, and the reader is not moved.
        if (!(reader.Name == TimerEventOptions.XmlElementName))
          return;
        reader.ReadStartElement(TimerEventOptions.XmlElementName);
        reader.ReadStartElement(TimerEventOptions.XmlElementInitialWait);
        this.InitialWait.ReadXml(reader, version, provider);
        reader.ReadEndElement();
        // After the InitialWait end tag, the reader is on the RetryOptions element, so its
        // attributes are read before its content is consumed.
        this.RepeatOptions.RetryMultipleTimes = XmlUtility.GetAttributeAsBoolean(reader, TimerEventOptions.XmlAttributeRepeat);
        this.RepeatOptions.WaitTimeUnit = XmlUtility.GetAttributeAsEnum<UnitsOfTime>(reader, TimerEventOptions.XmlAttributeUnit);
        this.RepeatOptions.ExcludeWeekendsAndHolidays = XmlUtility.GetAttributeAsBoolean(reader, TimerEventOptions.XmlAttributeWeekendAware);
        this.RepeatOptions.MaximumExecutionCount = reader.GetAttribute(TimerEventOptions.XmlAttributeRetries);
        this.RepeatOptions.WaitTime = reader.ReadElementContentAsString();
        reader.ReadEndElement();
      }
    }
  }
}
