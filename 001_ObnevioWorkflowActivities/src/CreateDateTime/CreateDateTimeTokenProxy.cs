/*
 * Describes one configurable date/time token: how its date is given, how its time is given, and a
 * list of adjustments to it. The Date and Time properties pick the active object from the two
 * style fields, and MetaTypes, GetReferencedTokens, GetSummary and WriteXml all work from that
 * choice. ReadXml and WriteXml share a fixed element sequence under DateTimeInformation. WriteXml
 * writes every element, even for inactive styles, so the reader can take them in order. Clone
 * copies each part through the full constructor, and the constructors supply a new id and a
 * one-day adjustment when none is given.
 */
using System;
using System.Security.Permissions;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Workflow.ComponentModel.Design;

using Obnevio.ComponentModel;

using Obnevio;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.CreateDateTime;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    #region CreateDateTimeTokenProxy

    /// <summary>
    /// Holds a token name and id, a date part, a time part and adjustments. Each date and time
    /// style has its own field, and dateStyle and timeStyle decide which one counts. Fields of
    /// inactive styles are kept but are ignored by Date, Time, GetReferencedTokens and WriteXml.
    /// </summary>
    [CreateDateTimeTokenSummaryAttribute()]
    public class CreateDateTimeTokenProxy : ICloneable, ILfSerializable, IEquatable<CreateDateTimeTokenProxy>, IProxyToken
    {
        /// <summary>
        /// Root element name: ReadXml checks for it first, and WriteXml wraps all output in it.
        /// </summary>
        public const string XmlElementName = "DateTimeInformation";
        /// <summary>
        /// Attribute on the Adjustments element that carries the ApplyAdjustments flag.
        /// </summary>
        public const string XmlAttributeApplyAdjustments = "ApplyAdjustments";
        /// <summary>
        /// Attribute on the root element holding tokenId; ReadXml treats a missing value or
        /// Guid.Empty as absent and creates a new id.
        /// </summary>
        public const string XmlAttributeId = "Id";

        /// <summary>
        /// Default constructor for the <see cref="CreateDateTimeTokenProxy"/> class.
        /// </summary>
        public CreateDateTimeTokenProxy()
        {
            // Each style gets a starting object built from the plain date or time token, even
            // though the styles below start at NoDate and NoTime.
            StringDate tokenDate = new StringDate(TokenParser.CreateToken(Resources.DateToken));
            StringTime tokenTime = new StringTime(TokenParser.CreateToken(Resources.TimeToken));

            // Both interval dates use the string date token as their base date; the day of week
            // starts at Monday and the month value at 1, the value WriteXml later writes as
            // NextInterval.
            NextDayOfWeekDate nextDOWDate = new NextDayOfWeekDate(DayOfWeek.Monday, tokenDate.Date);
            NextMonthDate nextMonthName = new NextMonthDate(1, tokenDate.Date);

            // The component forms take one token per field, each made from the date or time token
            // with a format argument such as "MM" or "HH"; the hour style is Token, with the "tt"
            // token as its text.
            ComponentDate componentsDate = new ComponentDate(TokenParser.CreateToken(Resources.DateToken, true, "MM"), TokenParser.CreateToken(Resources.DateToken, true, "dd"), TokenParser.CreateToken(Resources.DateToken, true, "yyy"));
            ComponentTime componentsTime = new ComponentTime(TokenParser.CreateToken(Resources.TimeToken, true, "HH"), TokenParser.CreateToken(Resources.TimeToken, true, "mm"), TokenParser.CreateToken(Resources.TimeToken, true, "ss"), HourStyle.Token, TokenParser.CreateToken(Resources.TimeToken, true, "tt"));

            // With these styles Date and Time return null, so a new instance has MetaTypes None
            // until ReadXml reads other styles.
            this.dateStyle = DateSpecificationStyle.NoDate;
            this.timeStyle = TimeSpecificationStyle.NoTime;
            this.tokenDate = tokenDate;
            this.nextDOWDate = nextDOWDate;
            this.nextMonthDate = nextMonthName;
            this.componentsDate = componentsDate;
            this.tokenTime = tokenTime;
            this.componentsTime = componentsTime;

            // The default adjustment adds one day; its value is the string "1", because adjustment
            // values are strings that can hold tokens, which GetReferencedTokens scans.
            List<Adjustment> defaultAdjustment = new List<Adjustment>();
            defaultAdjustment.Add(new Adjustment(AdjustmentOperator.Add, 1.ToString(), AdjustmentUnit.Days));
            this.adjustments = defaultAdjustment.AsReadOnly();

            // tokenName is left null here; only the id is generated.
            this.tokenId = Guid.NewGuid();
        }

        /// <summary>
        /// Stores the given parts directly without copying them, which is why Clone passes in
        /// freshly cloned parts. A Guid.Empty id becomes a new id, and a null adjustment list
        /// becomes the single add-one-day adjustment; an empty list is kept as it is.
        /// ApplyAdjustments isn't a parameter and starts true.
        /// </summary>
        public CreateDateTimeTokenProxy(string tokenName, DateSpecificationStyle dateStyle, TimeSpecificationStyle timeStyle,
                                        StringDate tokenDate, NextDayOfWeekDate nextDOWDate, NextMonthDate nextMonthDate,
                                        ComponentDate componentsDate, StringTime tokenTime, ComponentTime componentsTime,
                                        ReadOnlyCollection<Adjustment> adjustments, Guid tokenId)
        {
            this.tokenName = tokenName;
            this.dateStyle = dateStyle;
            this.timeStyle = timeStyle;
            this.tokenDate = tokenDate;
            this.nextDOWDate = nextDOWDate;
            this.nextMonthDate = nextMonthDate;
            this.componentsDate = componentsDate;
            this.tokenTime = tokenTime;
            this.componentsTime = componentsTime;
            if (tokenId == Guid.Empty)
            {
                tokenId = Guid.NewGuid();
            }
            this.tokenId = tokenId;
            if (adjustments == null)
            {
                List<Adjustment> defaultAdjustment = new List<Adjustment>();
                defaultAdjustment.Add(new Adjustment(AdjustmentOperator.Add, 1.ToString(), AdjustmentUnit.Days));
                adjustments = defaultAdjustment.AsReadOnly();
            }
            this.adjustments = adjustments;
        }

        private string tokenName;
        private DateSpecificationStyle dateStyle;
        private TimeSpecificationStyle timeStyle;
        /// <summary>
        /// One field per date style; only the one matching dateStyle is returned by Date.
        /// </summary>
        private StringDate tokenDate;
        private NextDayOfWeekDate nextDOWDate;
        private NextMonthDate nextMonthDate;
        private ComponentDate componentsDate;
        /// <summary>
        /// One field per time style; only the one matching timeStyle is returned by Time.
        /// </summary>
        private StringTime tokenTime;
        private ComponentTime componentsTime;
        private ReadOnlyCollection<Adjustment> adjustments;
        private Guid tokenId;
        /// <summary>
        /// True after either constructor; only the property setter, Clone and ReadXml change it.
        /// </summary>
        private bool applyAdjustments = true;

        public string TokenName
        {
            get { return tokenName; }
            set { tokenName = value; }
        }

        public bool ApplyAdjustments
        {
            get { return applyAdjustments; }
            set { applyAdjustments = value; }
        }

        /// <summary>
        /// Returns the object for the active date style; NoDate, or any other style, gives null.
        /// The chosen field is returned as it is, so it is null if a constructor was given null for
        /// it.
        /// </summary>
        public IDate Date
        {
            get
            {
                if (dateStyle == DateSpecificationStyle.StringDate)
                {
                    return tokenDate;
                }
                else if (dateStyle == DateSpecificationStyle.NextDayOfWeek)
                {
                    return nextDOWDate;
                }
                else if (dateStyle == DateSpecificationStyle.NextMonth)
                {
                    return nextMonthDate;
                }
                else if (dateStyle == DateSpecificationStyle.ComponentsDate)
                {
                    return componentsDate;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only StringTime and ComponentsTime map to an object; NoTime, or any other style, gives
        /// null.
        /// </summary>
        public ITime Time
        {
            get
            {
                if (timeStyle == TimeSpecificationStyle.StringTime)
                {
                    return tokenTime;
                }
                else if (timeStyle == TimeSpecificationStyle.ComponentsTime)
                {
                    return componentsTime;
                }
                else
                {
                    return null;
                }
            }
        }

        public DateSpecificationStyle DateStyle { get { return this.dateStyle; } }
        public TimeSpecificationStyle TimeStyle { get { return this.timeStyle; } }
        public StringDate TokenDate { get { return this.tokenDate; } }
        public NextDayOfWeekDate NextDOWDate { get { return this.nextDOWDate; } }
        public NextMonthDate NextMonthDate { get { return this.nextMonthDate; } }
        public ComponentDate ComponentsDate { get { return this.componentsDate; } }
        public StringTime TokenTime { get { return this.tokenTime; } }
        public ComponentTime ComponentsTime { get { return this.componentsTime; } }
        public ReadOnlyCollection<Adjustment> Adjustments { get { return this.adjustments; } }
        string IProxyToken.Name { get { return tokenName; } }
        /// <summary>
        /// Instances of this type always report themselves as non-global tokens.
        /// </summary>
        bool IProxyToken.GlobalToken { get { return false; } }
        /// <summary>
        /// Derived from Date and Time. Both non-null gives DateTime, only one gives Date or Time,
        /// and neither gives None. For example, a StringDate date with NoTime yields Date.
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            get
            {
                TokenMetaTypes metaType = TokenMetaTypes.None;
                if (Date != null && Time != null)
                {
                    metaType = TokenMetaTypes.DateTime;
                }
                else if (Date != null)
                {
                    metaType = TokenMetaTypes.Date;
                }
                else if (Time != null)
                {
                    metaType = TokenMetaTypes.Time;
                }

                return metaType;
            }
        }
        /// <summary>
        /// The setter accepts any value, including Guid.Empty; Clone keeps that value exactly.
        /// </summary>
        public Guid TokenId { get { return tokenId; } set { tokenId = value; } }
        /// <summary>
        /// Collects token references from the active date part, then the active time part, then
        /// every adjustment value, in that order. Inactive style fields, and a null active field,
        /// add nothing. Matches are appended without removing duplicates, so a token used in both
        /// the date and an adjustment can appear twice. Adjustment values are scanned even when
        /// ApplyAdjustments is false.
        /// </summary>
        public List<TokenParserMatch> GetReferencedTokens()
        {
            List<TokenParserMatch> referencedTokens = new List<TokenParserMatch>();

            if (dateStyle == DateSpecificationStyle.StringDate && tokenDate != null)
            {
                referencedTokens.AddRange(TokenParser.RetrieveTokens(tokenDate.Date));
            }
            else if (dateStyle == DateSpecificationStyle.NextDayOfWeek && nextDOWDate != null)
            {
                referencedTokens.AddRange(TokenParser.RetrieveTokens(nextDOWDate.Date));
            }
            else if (dateStyle == DateSpecificationStyle.NextMonth && nextMonthDate != null)
            {
                referencedTokens.AddRange(TokenParser.RetrieveTokens(nextMonthDate.Date));
            }
            else if (dateStyle == DateSpecificationStyle.ComponentsDate && componentsDate != null)
            {
                // A component date contributes its month, day and year strings separately.
                referencedTokens.AddRange(TokenParser.RetrieveTokens(componentsDate.Month));
                referencedTokens.AddRange(TokenParser.RetrieveTokens(componentsDate.Day));
                referencedTokens.AddRange(TokenParser.RetrieveTokens(componentsDate.Year));
            }

            if (timeStyle == TimeSpecificationStyle.StringTime && tokenTime != null)
            {
                referencedTokens.AddRange(TokenParser.RetrieveTokens(tokenTime.Time));
            }
            else if (timeStyle == TimeSpecificationStyle.ComponentsTime && componentsTime != null)
            {
                referencedTokens.AddRange(TokenParser.RetrieveTokens(componentsTime.Hours));
                referencedTokens.AddRange(TokenParser.RetrieveTokens(componentsTime.Minutes));
                referencedTokens.AddRange(TokenParser.RetrieveTokens(componentsTime.Seconds));
            }

            if (Adjustments != null)
            {
                foreach (Adjustment adjustment in Adjustments)
                {
                    referencedTokens.AddRange(TokenParser.RetrieveTokens(adjustment.Value));
                }
            }

            return referencedTokens;
        }

        #region ICloneable Members

        /// <summary>
        /// The explicit ICloneable member forwards to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public CreateDateTimeTokenProxy Clone()
        {
            // Deep copy: every date and time part, active or not, is cloned, and a null part stays
            // null.
            DateSpecificationStyle newDateStyle = this.dateStyle;
            TimeSpecificationStyle newTimeStyle = this.timeStyle;
            StringDate newTokenDate = this.tokenDate == null ? null : (StringDate)this.tokenDate.Clone();
            NextDayOfWeekDate newNextDOWDate = this.nextDOWDate == null ? null : (NextDayOfWeekDate)this.nextDOWDate.Clone();
            NextMonthDate newNextMonthDate = this.nextMonthDate == null ? null : (NextMonthDate)this.nextMonthDate.Clone();
            ComponentDate newComponentsDate = this.componentsDate == null ? null : (ComponentDate)this.componentsDate.Clone();
            StringTime newTokenTime = this.tokenTime == null ? null : (StringTime)this.tokenTime.Clone();
            ComponentTime newComponentsTime = this.componentsTime == null ? null : (ComponentTime)this.componentsTime.Clone();
            // The new list is never null, so the constructor's one-day default never applies here;
            // an empty source list stays empty in the clone.
            List<Adjustment> newAdjustments = new List<Adjustment>();
            if (this.adjustments != null)
            {
                foreach (Adjustment adjustment in adjustments)
                {
                    newAdjustments.Add((Adjustment)adjustment.Clone());
                }
            }
            CreateDateTimeTokenProxy newDateTimeInformation = new CreateDateTimeTokenProxy(this.tokenName, newDateStyle, newTimeStyle,
                                                                                       newTokenDate, newNextDOWDate, newNextMonthDate,
                                                                                       newComponentsDate, newTokenTime, newComponentsTime,
                                                                                       newAdjustments.AsReadOnly(), this.tokenId);
            // The constructor would replace a Guid.Empty id with a new one; reassigning here keeps
            // the clone's id equal to the source's in every case, which Equals compares.
            newDateTimeInformation.tokenId = this.tokenId;
            // ApplyAdjustments isn't a constructor parameter, so it is copied afterwards.
            newDateTimeInformation.ApplyAdjustments = this.ApplyAdjustments;
            return newDateTimeInformation;
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Reads into this existing instance rather than creating one. Elements must come in
        /// exactly the order WriteXml writes them, because each ReadElementString expects the named
        /// element at the current position. Only the part for the style that was read is replaced;
        /// other style fields keep their current values, such as the constructor defaults. version
        /// is only passed on to Adjustment.ReadXml.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(CreateDateTimeTokenProxy.XmlElementName))
            {
                // The Id attribute is read while the reader is still on the root element, before
                // ReadStartElement moves to its content.
                tokenId = XmlUtility.GetAttributeAsGuid(reader, CreateDateTimeTokenProxy.XmlAttributeId, Guid.Empty);
                if (tokenId == Guid.Empty)
                {
                    tokenId = Guid.NewGuid();
                }
                reader.ReadStartElement(CreateDateTimeTokenProxy.XmlElementName);
                // An empty TokenName element reads as an empty string, so a null name written by
                // WriteXml comes back as "".
                tokenName = reader.ReadElementString("TokenName");

                reader.ReadStartElement("Date");
                dateStyle = XmlUtility.ReadElementContentAsEnum<DateSpecificationStyle>(reader, "DateStyle");
                string tmpTokenDate = reader.ReadElementString("TokenDate");
                // NextInterval is shared by two styles. For NextDayOfWeek it holds a day name
                // parsed with Enum.Parse; for NextMonth it holds an integer parsed with int.Parse.
                // Both throw on text that doesn't parse. All six date elements are read whatever
                // the style, so the reader stays in position.
                string tmpNextDOW = reader.ReadElementString("NextInterval");
                string tmpNextDOWDate = reader.ReadElementString("NextIntervalDate");
                string tmpComponentsDateMonth = reader.ReadElementString("ComponentsDateMonth");
                string tmpComponentsDateDay = reader.ReadElementString("ComponentsDateDay");
                string tmpComponentsDateYear = reader.ReadElementString("ComponentsDateYear");

                // For example, DateStyle NextMonth with NextInterval "3" builds NextMonthDate(3,
                // text of NextIntervalDate), and the other date fields stay as they were.
                if (dateStyle == DateSpecificationStyle.NextDayOfWeek)
                {
                    DayOfWeek tmpNextDayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), tmpNextDOW);
                    nextDOWDate = new NextDayOfWeekDate(tmpNextDayOfWeek, tmpNextDOWDate);
                }
                else if (dateStyle == DateSpecificationStyle.NextMonth)
                {
                    int tmpNextMonth = int.Parse(tmpNextDOW);
                    nextMonthDate = new NextMonthDate(tmpNextMonth, tmpNextDOWDate);
                }
                else if (dateStyle == DateSpecificationStyle.ComponentsDate)
                {
                    componentsDate = new ComponentDate(tmpComponentsDateMonth, tmpComponentsDateDay, tmpComponentsDateYear);
                }
                else if (dateStyle == DateSpecificationStyle.StringDate)
                {
                    tokenDate = new StringDate(tmpTokenDate);
                }
                reader.ReadEndElement(); // Date

                reader.ReadStartElement("Time");
                // After ReadStartElement the reader sits on TimeStyle; an empty TimeStyle element
                // means no time, and Read steps over it.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    timeStyle = TimeSpecificationStyle.NoTime;
                }
                else
                {
                    timeStyle = XmlUtility.ReadElementContentAsEnum<TimeSpecificationStyle>(reader, "TimeStyle", TimeSpecificationStyle.NoTime);
                }

                string tmpTokenTime = reader.ReadElementString("TokenTime");
                string tmpComponetsTimeHours = reader.ReadElementString("ComponentsTimeHours");
                string tmpComponetsTimeMinutes = reader.ReadElementString("ComponentsTimeMinutes");
                string tmpComponetsTimeSeconds = reader.ReadElementString("ComponentsTimeSeconds");
                HourStyle componentsTimeHourStyle = HourStyle.TwentyFour;
                // WriteXml leaves the hour style element empty when the time isn't
                // component-based; that case is stepped over and the style stays TwentyFour.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    componentsTimeHourStyle = XmlUtility.ReadElementContentAsEnum<HourStyle>(reader, "ComponentsTimeHourStyle", HourStyle.TwentyFour);
                }

                // ComponentsTimeHourStyleText is optional: when the next element isn't it, the
                // text falls back to the same "tt" time token the default constructor uses.
                string componentsTimeHourStyleText = TokenParser.CreateToken(Resources.TimeToken, true, "tt");

                if (reader.IsStartElement("ComponentsTimeHourStyleText"))
                {
                    componentsTimeHourStyleText = reader.ReadElementString("ComponentsTimeHourStyleText");
                }

                // As with the date, only the field for the time style that was read is replaced.
                if (timeStyle == TimeSpecificationStyle.StringTime)
                {
                    tokenTime = new StringTime(tmpTokenTime);
                }
                else if (timeStyle == TimeSpecificationStyle.ComponentsTime)
                {
                    componentsTime = new ComponentTime(tmpComponetsTimeHours, tmpComponetsTimeMinutes, tmpComponetsTimeSeconds, componentsTimeHourStyle, componentsTimeHourStyleText);
                }
                reader.ReadEndElement();  // Time

                // The Adjustments element is required. An empty element gives an empty adjustment
                // list and still reads the ApplyAdjustments flag. A missing element raises
                // the unexpected-element error.
                if (reader.IsStartElement("Adjustments"))
                {
                    if (reader.IsEmptyElement)
                    {
                        applyAdjustments = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeApplyAdjustments, true);
                        reader.Read();
                        this.adjustments = new List<Adjustment>().AsReadOnly();
                    }
                    else
                    {
                        applyAdjustments = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeApplyAdjustments, true);
                        reader.ReadStartElement("Adjustments");
                        List<Adjustment> adjustments = new List<Adjustment>();
                        // Each Adjustment.ReadXml call must consume its own element for this loop
                        // to advance. Any other child element ends the loop, and ReadEndElement
                        // then fails on it.
                        while (reader.IsStartElement("Adjustment"))
                        {
                            Adjustment adjustment = new Adjustment();
                            adjustment.ReadXml(reader, version, provider);
                            adjustments.Add(adjustment);
                        }
                        this.adjustments = adjustments.AsReadOnly();
                        reader.ReadEndElement();  // Adjustments
                    }
                }
                else
                {
                    XmlUtility.ThrowUnexpectedElementError(reader, "Adjustments", false);
                }
                // Closes the root DateTimeInformation element.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, CreateDateTimeTokenProxy.XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes every element of the fixed layout and fills those of inactive styles with empty
        /// strings, so ReadXml can read them in order. The object for the active style is used
        /// without a null check, so it must be set for that style. Inactive parts aren't written,
        /// so after reading they keep whatever the reading instance held.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(CreateDateTimeTokenProxy.XmlElementName);
            // The id is written as an attribute before any child content, because XmlWriter allows
            // attributes only before an element's content.
            XmlUtility.WriteAttributeString(writer, CreateDateTimeTokenProxy.XmlAttributeId, tokenId);

            writer.WriteElementString("TokenName", tokenName);

            writer.WriteStartElement("Date");
            XmlUtility.WriteElementString(writer, "DateStyle", dateStyle);
            if (dateStyle == DateSpecificationStyle.StringDate)
            {
                writer.WriteElementString("TokenDate", tokenDate.Date);
            }
            else
            {
                writer.WriteElementString("TokenDate", string.Empty);
            }

            if (dateStyle == DateSpecificationStyle.NextDayOfWeek)
            {
                // NextInterval carries the day of week here and the month value below, matching
                // how ReadXml parses it for each style.
                XmlUtility.WriteElementString(writer, "NextInterval", nextDOWDate.NextDayOfWeek);
                writer.WriteElementString("NextIntervalDate", nextDOWDate.Date);
            }
            else if (dateStyle == DateSpecificationStyle.NextMonth)
            {
                XmlUtility.WriteElementString(writer, "NextInterval", nextMonthDate.NextMonth);
                writer.WriteElementString("NextIntervalDate", nextMonthDate.Date);
            }
            else
            {
                writer.WriteElementString("NextInterval", string.Empty);
                writer.WriteElementString("NextIntervalDate", string.Empty);
            }

            if (dateStyle == DateSpecificationStyle.ComponentsDate)
            {
                writer.WriteElementString("ComponentsDateMonth", componentsDate.Month);
                writer.WriteElementString("ComponentsDateDay", componentsDate.Day);
                writer.WriteElementString("ComponentsDateYear", componentsDate.Year);
            }
            else
            {
                writer.WriteElementString("ComponentsDateMonth", string.Empty);
                writer.WriteElementString("ComponentsDateDay", string.Empty);
                writer.WriteElementString("ComponentsDateYear", string.Empty);
            }

            writer.WriteEndElement(); //"Date"

            writer.WriteStartElement("Time");
            XmlUtility.WriteElementString(writer, "TimeStyle", timeStyle);
            if (timeStyle == TimeSpecificationStyle.StringTime)
            {
                writer.WriteElementString("TokenTime", tokenTime.Time);
            }
            else
            {
                writer.WriteElementString("TokenTime", string.Empty);
            }

            if (timeStyle == TimeSpecificationStyle.ComponentsTime)
            {
                writer.WriteElementString("ComponentsTimeHours", componentsTime.Hours);
                writer.WriteElementString("ComponentsTimeMinutes", componentsTime.Minutes);
                writer.WriteElementString("ComponentsTimeSeconds", componentsTime.Seconds);
                XmlUtility.WriteElementString(writer, "ComponentsTimeHourStyle", componentsTime.HourStyle);
                // The hour style and its text are written only for component times; otherwise both
                // are empty, and ReadXml steps over the style and reads the text as "" without
                // using it.
                writer.WriteElementString("ComponentsTimeHourStyleText", componentsTime.HourStyleText);
            }
            else
            {
                writer.WriteElementString("ComponentsTimeHours", string.Empty);
                writer.WriteElementString("ComponentsTimeMinutes", string.Empty);
                writer.WriteElementString("ComponentsTimeSeconds", string.Empty);
                writer.WriteElementString("ComponentsTimeHourStyle", string.Empty);
                writer.WriteElementString("ComponentsTimeHourStyleText", string.Empty);
            }
            writer.WriteEndElement(); // Time

            writer.WriteStartElement("Adjustments");
            // ApplyAdjustments is written as an attribute even when the list is empty. Reading an
            // empty Adjustments element restores it as well.
            XmlUtility.WriteAttributeString(writer, CreateDateTimeTokenProxy.XmlAttributeApplyAdjustments, this.ApplyAdjustments);
            // A null list writes an Adjustments element holding only the flag, and ReadXml reads
            // that back as an empty list, not null.
            if (adjustments != null)
            {
                foreach (Adjustment adjustment in adjustments)
                {
                    adjustment.WriteXml(writer, provider);
                }
            }
            writer.WriteEndElement(); //"Adjustments"
            writer.WriteEndElement(); //"DateTimeInformation"
        }

        #endregion

        /// <summary>
        /// Uses the appropriate date and time proxies to get summaries of the date, time and adjustments.
        /// </summary>
        /// <param name="verticalLayout">Whether the summary is laid out vertically, one adjustment per line.</param>
        /// <returns>Strings containing the summaries of the date, the time and the adjustments</returns>
        public string[] GetSummary(bool verticalLayout)
        {
            // The date and time summaries come from the active objects; a missing part shows as
            // CommonWorkflowStrings.None.
            IDate date = this.Date;
            string dateSummary = date != null ? date.GetSummary(verticalLayout) : CommonWorkflowStrings.None;

            ITime time = this.Time;
            string timeSummary = time != null ? time.GetSummary(verticalLayout) : CommonWorkflowStrings.None;

            StringBuilder adjustmentSummary = new StringBuilder();
            // Adjustments are listed only when they are applied. For example, two adjustments give
            // "A, B" in horizontal layout and two lines in vertical layout, where A and B are each
            // adjustment's ToString. An applied empty list shows None in both layouts.
            if (this.Adjustments != null && ApplyAdjustments)
            {
                if (this.Adjustments.Count > 0)
                {
                    foreach (Adjustment adjustment in this.Adjustments)
                    {
                        if (adjustmentSummary.Length > 0)
                        {
                            if (verticalLayout)
                            {
                                adjustmentSummary.AppendLine();
                            }
                            else
                            {
                                adjustmentSummary.Append(", ");
                            }
                        }

                        adjustmentSummary.Append(adjustment.ToString());
                    }
                }
                else
                {
                    adjustmentSummary.Append(CommonWorkflowStrings.None);
                }
            }
            else if (verticalLayout)
            {
                // When adjustments aren't applied, or the list is null, vertical layout shows None
                // and horizontal layout leaves the third string empty.
                adjustmentSummary.Append(CommonWorkflowStrings.None);
            }

            return new string[] { dateSummary, timeSummary, adjustmentSummary.ToString() };
        }

        #region IEquatable<CreateDateTimeTokenProxy> Members

        /// <summary>
        /// Compares the styles, the id, the flag, the name, the active date and time parts and then
        /// the adjustments pair by pair. other must not be null, since its properties are read at
        /// once. Because tokenId is compared, two separately created but identical definitions are
        /// unequal. The same adjustments in a different order are also unequal.
        /// </summary>
        public bool Equals(CreateDateTimeTokenProxy other)
        {
            bool isSame = DateStyle == other.DateStyle &&
                          TimeStyle == other.TimeStyle &&
                          this.tokenId == other.tokenId &&
                          this.ApplyAdjustments == other.ApplyAdjustments &&
                          this.TokenName == other.TokenName &&
                          (Date == null && other.Date == null || Date.Equals(other.Date)) &&
                          (Time == null && other.Time == null || Time.Equals(other.Time)) &&
                          this.adjustments.Count == other.adjustments.Count;

            if (!isSame) { return false; }

            // Operator and unit must match exactly, while Value uses OrdinalIgnoreCase. So values
            // "1" and "1" match, and values that differ only in letter case match too.
            for (int i = 0; i < this.adjustments.Count; i++)
            {
                Adjustment thisA = this.adjustments[i];
                Adjustment otherA = other.adjustments[i];

                if (thisA.Operator != otherA.Operator) { return false; }
                if (thisA.Unit != otherA.Unit) { return false; }
                if (!String.Equals(thisA.Value, otherA.Value, StringComparison.OrdinalIgnoreCase)) { return false; }
            }
            return true;
        }

        #endregion
    }
    #endregion
}
