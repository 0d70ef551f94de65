using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obnevio;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Microsoft.Exchange.WebServices.Data;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// Bundles the options for <see cref="CreateAutoReplyActivityProxy"/> in a single object.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class CreateAutoReplyOptions : ICloneable, ILfSerializable, IEquatable<CreateAutoReplyOptions>
    {
        /// <summary>
        /// The name of the xml element that holds the options.
        /// </summary>
        private const string XmlElementName = "AutoReplyOptions";

        /// <summary>
        /// Xml attribute for <see cref="autoReplyState"/> property.
        /// </summary>
        private const string XmlAttributeState = "AutoReplyState";

        /// <summary>
        /// Xml attribute for <see cref="externalAudience"/> property.
        /// </summary>
        private const string XmlAttributeExternal = "ExternalAudience";

        /// <summary>
        /// Xml attribute for <see cref="smtpAddress"/> property.
        /// </summary>
        private const string XmlAttributeStmpAddress = "StmpAddress";

        /// <summary>
        /// Xml attribute for <see cref="startDateTime"/> property.
        /// </summary>
        private const string XmlAttributeStartDate = "StartDateTime";

        /// <summary>
        ///  Xml attribute for <see cref="endDateTime"/> property.
        /// </summary>
        private const string XmlAttributeEndDate = "EndDateTime";

        /// <summary>
        /// Xml attribute for <see cref="overwriteMessage"/> property.
        /// </summary>
        private const string XmlAttributeMsgPriority = "MessagePriority";

        /// <summary>
        ///  Xml attribute for <see cref="overwriteDuration"/> property.
        /// </summary>
        private const string XmlAttributeDurPriority = "DurationPriority";

        /// <summary>
        ///  Xml element for  <see cref="internalReply"/>property.
        /// </summary>
        private const string XmlElementInternal = "InternalMessage";

        /// <summary>
        /// Xml element for <see cref="externalReply"/> property.
        /// </summary>
        private const string XmlElementExternal = "ExternalMessage";

        /// <summary>
        /// Token defined for <see cref="startDateTime"/>property.
        /// </summary>
        public const string TokenNameStartDateTime = "StartDateTime";

        /// <summary>
        /// Token defined for <see cref="endDateTime"/> property.
        /// </summary>
        public const string TokenNamesEndDateTime = "EndDateTime";

        /// <summary>
        /// Token defined for <see cref="internalReply"/> property.
        /// </summary>
        public const string TokenNameInternalMsg = "InternalMessage";

        /// <summary>
        /// Token defined for <see cref="externalReply"/> property.
        /// </summary>
        public const string TokenNameExternalMsg = "ExternalMessage";

        /// <summary>
        ///  The state of the automatic replies on Exchange server.
        /// </summary>
        private OutOfOfficeState autoReplyState;

        /// <summary>
        /// Defines which senders outside of the organization receive the automatic replies.
        /// </summary>
        private OutOfOfficeExternalAudience externalAudience;

        /// <summary>
        /// <para>The date and time that the out-of-office replies initially take effect.</para>
        /// <para>To configure the automatic replies for a date range, please set <see cref="autoReplyState"/> to <see cref="OutOfOfficeState.Scheduled"/>.</para>
        /// </summary>
        private string startDateTime;

        /// <summary>
        /// <para>The date and time that the out-of-office replies should stop taking effect.</para>
        /// <para>To configure the automatic replies for a date range, please set <see cref="autoReplyState"/> to <see cref="OutOfOfficeState.Scheduled"/>.</para>
        /// </summary>
        private string endDateTime;

        /// <summary>
        /// <para>A message to be automatically sent to all senders.</para>
        /// <para>This message will be sent when the autoReplyState is enabled or scheduled for a date range.</para>
        /// </summary>
        private string internalReply;

        /// <summary>
        /// <para>A message to be automatically sent to external senders.</para>
        /// <para>This message will be sent when the autoReplyState is enabled or scheduled for a date range.</para>
        /// </summary>
        private string externalReply;

        /// <summary>
        /// The recipient SMTP address whose out-of-office replies setting(s) should be modified.
        /// </summary>
        private string smtpAddress;

        /// <summary>
        /// <para>ALERT: This paramater could override the server settings.</para>
        /// <para>Whether to overwrite the configuration of the message setting(s) on server.</para>
        /// </summary>
        private bool overwriteMessage;

        /// <summary>
        /// <para>ALERT: This paramater could override the server settings.</para>
        /// <para>Whether to overwrite the configuration of the auto-replies time range setting(s) on server.</para>
        /// </summary>
        private bool overwriteDuration;

        /// <summary>
        /// The default constructor of the class CreateAutoReplyOptions.
        /// </summary>
        public CreateAutoReplyOptions()
        {
            // The defaults are Enabled with a Known audience. ReadXml uses different fallbacks
            // (Disabled, None) when attributes are missing.
            this.autoReplyState = OutOfOfficeState.Enabled;
            this.externalAudience = OutOfOfficeExternalAudience.Known;
            this.startDateTime = string.Empty;
            this.endDateTime = string.Empty;
            // This goes through the property, while the other fields are set directly. The effect
            // is the same.
            this.InternalReply = string.Empty;
            this.externalReply = string.Empty;
        }

        /// <summary>
        /// <para>A message to be automatically sent to all senders.</para>
        /// <para>This message will be sent when the autoReplyState is enabled or scheduled for a date range.</para>
        /// </summary>
        public string InternalReply
        {
            get { return internalReply; }
            set { internalReply = value; }
        }

        /// <summary>
        /// <para>A message to be automatically sent to external senders.</para>
        /// <para>This message will be sent when the autoReplyState is enabled or scheduled for a date range.</para>
        /// </summary>
        public string ExternalReply
        {
            get { return externalReply; }
            set { externalReply = value; }
        }

        /// <summary>
        ///  The state of the automatic replies on Exchange server.
        /// </summary>
        public OutOfOfficeState AutoReplyState
        {
            get { return autoReplyState; }
            set { autoReplyState = value; }
        }

        /// <summary>
        /// Defines which senders outside of the organization receive the automatic replies.
        /// </summary>
        public OutOfOfficeExternalAudience ExternalAudience
        {
            get { return externalAudience; }
            set { externalAudience = value; }
        }

        /// <summary>
        /// <para>The date and time that the out-of-office replies initially take effect.</para>
        /// <para>To configure the automatic replies for a date range, please set <see cref="autoReplyState"/> to <see cref="OutOfOfficeState.Scheduled"/>.</para>
        /// </summary>
        public string StartDateTime
        {
            get { return startDateTime; }
            set { startDateTime = value; }
        }

        /// <summary>
        /// <para>The date and time that the out-of-office replies should stop taking effect.</para>
        /// <para>To configure the automatic replies for a date range, please set <see cref="autoReplyState"/> to <see cref="OutOfOfficeState.Scheduled"/>.</para>
        /// </summary>
        public string EndDateTime
        {
            get { return endDateTime; }
            set { endDateTime = value; }
        }

        public string SmtpAddress
        {
            get { return smtpAddress; }
            set { smtpAddress = value; }
        }

        /// <summary>
        /// <para>ALERT: This paramater could override the server settings.</para>
        /// <para>Whether to overwrite the configuration of the message setting(s) on server.</para>
        /// </summary>
        public bool OverwriteMessage
        {
            get { return overwriteMessage; }
            set { overwriteMessage = value; }
        }

        /// <summary>
        /// <para>ALERT: This paramater could override the server settings.</para>
        /// <para>Whether to overwrite the configuration of the auto-replies time range setting(s) on server.</para>
        /// </summary>
        public bool OverwriteDuration
        {
            get { return overwriteDuration; }
            set { overwriteDuration = value; }
        }        

        public static bool IsValidEmail(string email)
        {
            try
            {
                MailAddress mailAddress = new MailAddress(email);
                return mailAddress.Address == email;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsDateTimeOrToken(string strVal)
        {
            DateTime dateTime;
            // The token check runs first, so a value that contains a token is accepted without
            // being parsed as a date.
            return TokenParser.HasTokens(strVal) || DateTime.TryParse(strVal, out dateTime);
        }

        public static bool IsEmailOrToken(string strVal)
        {
            return TokenParser.HasTokens(strVal) || IsValidEmail(strVal);
        }

        /// <summary>
        /// Maps to the Exchange Web Services OofState. Any unknown value maps to Disabled.
        /// </summary>
        public static OofState TransStateEnum(OutOfOfficeState state)
        {
            switch (state)
            {
                case OutOfOfficeState.Disabled:
                    return OofState.Disabled;
                case OutOfOfficeState.Enabled:
                    return OofState.Enabled;
                case OutOfOfficeState.Scheduled:
                    return OofState.Scheduled;
                default:
                    return OofState.Disabled;
            }


        }
        /// <summary>
        /// Any unknown value maps to All, while unknown states map to Disabled.
        /// </summary>
        public static OofExternalAudience TransExternalAudienceEnum(OutOfOfficeExternalAudience external)
        {
            switch (external)
            {
                case OutOfOfficeExternalAudience.All:
                    return OofExternalAudience.All;
                case OutOfOfficeExternalAudience.Known:
                    return OofExternalAudience.Known;
                case OutOfOfficeExternalAudience.None:
                    return OofExternalAudience.None;
                default:
                    return OofExternalAudience.All;
            }

        }

        public static bool GetEnableState(OutOfOfficeState state)
        {
            return !(state == OutOfOfficeState.Disabled);
        }

        public static bool GetScheduleState(OutOfOfficeState state)
        {
            return state == OutOfOfficeState.Scheduled;
        }

        public static bool GetEnableExternalAudience(OutOfOfficeExternalAudience external)
        {
            return !(external == OutOfOfficeExternalAudience.None);
        }

        public static bool GetAllExternalAudience(OutOfOfficeExternalAudience external)
        {
            return external == OutOfOfficeExternalAudience.All;
        }

        /// <summary>
        /// Inverse of GetEnableState and GetScheduleState. The scheduled flag is ignored when
        /// enable is false, so (false, true) gives Disabled.
        /// </summary>
        public static OutOfOfficeState GetAutoReplyState(bool enable, bool scheduled)
        {
            if (enable)
            {
                if (scheduled)
                {
                    return OutOfOfficeState.Scheduled;
                }
            }
            if (!enable)
            {
                return OutOfOfficeState.Disabled;
            }
            return OutOfOfficeState.Enabled;
        }

        /// <summary>
        /// Inverse of GetEnableExternalAudience and GetAllExternalAudience. The all flag is ignored
        /// when enable is false.
        /// </summary>
        public static OutOfOfficeExternalAudience GetExternalAudience(bool enable, bool all)
        {
            if (enable)
            {
                if (all)
                {
                    return OutOfOfficeExternalAudience.All;
                }
            }
            if (!enable)
            {
                return OutOfOfficeExternalAudience.None;
            }
            return OutOfOfficeExternalAudience.Known;
        }

        /// <summary>
        /// Gets an array of tokens that the proxied activity manages.
        /// </summary>
        public List<Obnevio.Workflow.ComponentModel.Token> GetManagedTokens(System.Globalization.CultureInfo culture, string activityName)
        {
            Obnevio.Workflow.ComponentModel.Token startDateTimeToken = new Obnevio.Workflow.ComponentModel.Token(activityName, TokenNameStartDateTime, typeof(DateTime), null, false, TokenMetaTypes.Formattable);
            Obnevio.Workflow.ComponentModel.Token endDateTimeToken = new Obnevio.Workflow.ComponentModel.Token(activityName, TokenNamesEndDateTime, typeof(DateTime), null, false, TokenMetaTypes.Formattable);
            return new List<Obnevio.Workflow.ComponentModel.Token>() { startDateTimeToken, endDateTimeToken };
        }

        /// <summary>
        /// Builds a text summary of the options.
        /// </summary>
        public string GetSummary()
        {
            StringBuilder summary = new StringBuilder();
            summary.AppendLine(string.Format(Summaries.StmpAddress, this.SmtpAddress));
            string state = AttributeHelper.GetEnumDisplayName(this.AutoReplyState);
            if (this.AutoReplyState == OutOfOfficeState.Scheduled)
            {
                // For a scheduled state, the raw start and end text replaces the state name.
                state = string.Format(Summaries.Between_Start_and_End, this.StartDateTime, this.EndDateTime);
            }
            summary.Append(Summaries.AutoReplyState);
            summary.AppendLine(state);
            if (!this.OverwriteDuration && this.AutoReplyState == OutOfOfficeState.Scheduled)
            {
                summary.AppendLine(Summaries.No_Schedule_On_Server);
            }
            summary.AppendLine(Summaries.Inside_the_organization);
            if (!this.OverwriteMessage)
            {
                summary.AppendLine(Summaries.No_Message_On_Server);
            }
            // A blank reply shows the empty-message text in place of nothing.
            summary.AppendLine(!string.IsNullOrWhiteSpace(this.InternalReply) ? this.InternalReply : Summaries.Empty_Message);
            // The outside-organization section is shown only when the audience is not None.
            if (this.ExternalAudience != OutOfOfficeExternalAudience.None)
            {
                string outside;
                if (this.ExternalAudience == OutOfOfficeExternalAudience.Known)
                {
                    outside = string.Format(Summaries.Outside_the_organization_Format, AttributeHelper.GetEnumDisplayName(this.ExternalAudience));
                }
                else
                {
                    outside = Summaries.Outside_the_organization;
                }
                summary.AppendLine(outside);
                if (!this.OverwriteMessage)
                {
                    summary.AppendLine(Summaries.No_Message_On_Server);
                }
                summary.AppendLine(!string.IsNullOrWhiteSpace(this.ExternalReply) ? this.ExternalReply : Summaries.Empty_Message);
            }
            return summary.ToString();
        }

        /// <summary>
        /// Gets the summary lines of the options; the flag marks heading lines.
        /// </summary>
        public List<Tuple<string, bool>> GetMessage()
        {
            // Each Tuple flag is true for heading lines and false for content lines.
            List<Tuple<string, bool>> lines = new List<Tuple<string, bool>>();
            lines.Add(Tuple.Create(Summaries.AutoReplyState, true));
            string state = AttributeHelper.GetEnumDisplayName(this.AutoReplyState);
            if (this.AutoReplyState == OutOfOfficeState.Scheduled)
            {
                state = string.Format(Summaries.Between_Start_and_End, this.StartDateTime, this.EndDateTime);
                // Unlike GetSummary, the no-schedule note is added before the state line.
                if (!this.OverwriteDuration)
                {
                    lines.Add(Tuple.Create(Summaries.No_Schedule_On_Server, false));
                }
            }
            lines.Add(Tuple.Create(state, false));
            lines.Add(Tuple.Create(Summaries.Inside_the_organization, true));
            if (!this.OverwriteMessage)
            {
                lines.Add(Tuple.Create(Summaries.No_Message_On_Server, false));
            }
            lines.Add(!string.IsNullOrWhiteSpace(this.InternalReply) ? Tuple.Create(this.InternalReply, false) : Tuple.Create(Summaries.Empty_Message, false));
            if (this.ExternalAudience != OutOfOfficeExternalAudience.None)
            {
                string outside;
                if (this.ExternalAudience == OutOfOfficeExternalAudience.Known)
                {
                    outside = string.Format(Summaries.Outside_the_organization_Format, AttributeHelper.GetEnumDisplayName(this.ExternalAudience));
                }
                else
                {
                    outside = Summaries.Outside_the_organization;
                }
                lines.Add(Tuple.Create(outside, true));
                if (!this.OverwriteMessage)
                {
                    lines.Add(Tuple.Create(Summaries.No_Message_On_Server, false));
                }
                lines.Add(!string.IsNullOrWhiteSpace(this.ExternalReply) ? Tuple.Create(this.ExternalReply, false) : Tuple.Create(Summaries.Empty_Message, false));
            }
            return lines;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public CreateAutoReplyOptions Clone()
        {
            // A shallow copy is enough because every field is a string, a bool or an enum.
            return (CreateAutoReplyOptions)this.MemberwiseClone();
        }
        #endregion

        #region ILfSerializable  Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                this.AutoReplyState = XmlUtility.GetAttributeAsEnum<OutOfOfficeState>(reader, XmlAttributeState, OutOfOfficeState.Disabled);
                this.ExternalAudience = XmlUtility.GetAttributeAsEnum<OutOfOfficeExternalAudience>(reader, XmlAttributeExternal, OutOfOfficeExternalAudience.None);
                // A missing date attribute becomes the current local time formatted in the current
                // culture, so the stored text differs between machines.
                this.StartDateTime = XmlUtility.GetAttributeAsString(reader, XmlAttributeStartDate,DateTime.Now.ToString(CultureInfo.CurrentCulture));
                this.EndDateTime = XmlUtility.GetAttributeAsString(reader, XmlAttributeEndDate,DateTime.Now.ToString(CultureInfo.CurrentCulture));
                this.SmtpAddress = XmlUtility.GetAttributeAsString(reader, XmlAttributeStmpAddress, string.Empty);
                this.OverwriteDuration = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeDurPriority);
                this.OverwriteMessage = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeMsgPriority);
                // Moves past the start tag onto the optional child elements. Both messages are
                // expected in the order internal, then external.
                reader.Read();
                if (reader.Name == XmlElementInternal)
                {
                    this.InternalReply = reader.ReadElementString(XmlElementInternal);
                }
                if (reader.Name == XmlElementExternal)
                {
                    this.ExternalReply = reader.ReadElementString(XmlElementExternal);
                }
                // Assumes a separate end tag. An empty AutoReplyOptions element would not be read
                // correctly here.
                reader.ReadEndElement(); 
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeState, this.AutoReplyState);
            XmlUtility.WriteAttributeString(writer, XmlAttributeExternal, this.ExternalAudience);
            writer.WriteAttributeString(XmlAttributeStartDate, this.StartDateTime);
            writer.WriteAttributeString(XmlAttributeEndDate, this.EndDateTime);
            writer.WriteAttributeString(XmlAttributeStmpAddress, this.SmtpAddress);
            XmlUtility.WriteAttributeString(writer, XmlAttributeDurPriority, this.OverwriteDuration);
            XmlUtility.WriteAttributeString(writer, XmlAttributeMsgPriority, this.OverwriteMessage);
            // Both message elements are always written, even when empty, so a round trip keeps the
            // order ReadXml expects.
            writer.WriteElementString(XmlElementInternal, this.InternalReply);
            writer.WriteElementString(XmlElementExternal, this.ExternalReply);
            writer.WriteEndElement();
        }

        #endregion
        #region IEquatable<CreateAutoReplyOptions> Members
        /// <summary>
        /// A null argument throws instead of returning false.
        /// </summary>
        public bool  Equals(CreateAutoReplyOptions other)
        {
 	        return this.AutoReplyState == other.AutoReplyState &&
                 this.ExternalAudience == other.externalAudience &&
                 this.StartDateTime == other.StartDateTime &&
                 this.EndDateTime == other.EndDateTime &&
                 this.InternalReply == other.InternalReply &&
                 this.ExternalReply == other.ExternalReply &&
                 this.SmtpAddress == other.SmtpAddress && 
                 this.OverwriteMessage == other.OverwriteMessage &&
                 this.OverwriteDuration == other.OverwriteDuration;
        }
        #endregion

    }
}
