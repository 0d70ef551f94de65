/*
 * Configures a distributed OCR task and reports on it. ScheduleOcrTaskActivity builds the options
 * sent with the task: it resolves tokens in the rotation and speckle values and turns off either
 * cleanup step whose value is not an integer. After the task it publishes the job number and a
 * success flag as workflow tokens. ScheduleOcrSummaryAttribute writes a text summary of a
 * ScheduleOcrActivityProxy's OCR settings and additional options. AdditionalOcrOptions holds the
 * image cleanup settings, with summary strings, memberwise cloning, value equality, and XML
 * reading and writing as one element carrying one attribute per setting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Drawing;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Serialization;
using System.Xml;
using System.Linq;

using Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface;
using Obnevio.Project;
using Obnevio.Project.Data;
using Obnevio.Workflow.Activities.ScheduleOcr;
using Obnevio.Workflow.Activities.ScheduleOcr.Runtime;
using Obnevio.Workflow.Activities.PDF;
using Obnevio.Workflow.Activities.PDF.UI;
using System.ServiceModel;
using System.Net.Mail;
using O2S.Components.PDFRender4NET.Exceptions;
using Obnevio.Workflow.Activities.DistributedProcessing;
using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;

namespace Obnevio.Workflow.Activities.ScheduleOcr
{
    /// <summary>
    /// A module that OCRs documents. Use it to OCR scanned images of text to make them fully searchable.
    /// </summary>
    public class ScheduleOcrTaskActivity : DpsMultiEntryActivityBase
    {
        /// <summary>
        /// Gets or sets the ScheduleOcr options <see cref="ScheduleOcrProxyOptions"/>.
        /// </summary>
        public new ScheduleOcrProxyOptions Options
        {
            // Casts the base options, so the getter throws InvalidCastException unless the base
            // holds a ScheduleOcrProxyOptions.
            get
            {
                return (ScheduleOcrProxyOptions)base.OptionsBase;
            }
            set
            {
                base.OptionsBase = value;
            }
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // A failed result is not raised as a critical error; the tokens below are set in every
            // case.
            results.ThrowCriticalError = false;

            ITokenService tokenService = executionContext.GetTokenService();
            bool success = false;
            int jobNumber = 0;
            // Without results, the tokens get job number 0 and success false. Only the first
            // result object is read.
            if (results.SuccessWithResults)
            {
                List<object> taskResults = results.ResultObjects;
                ScheduleOcrTaskResults ocrResults = (ScheduleOcrTaskResults)(taskResults[0]);
                success = ocrResults.IsSuccess;
                jobNumber = ocrResults.JobNumber;
            }

            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity,
                "ScheduleOcrJobNumberToken", jobNumber);
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity,
                "ScheduleOcrSucceededToken", success);
        }

        protected override IDpsTaskOptions CreateTaskOptions(ActivityExecutionContext context)
        {
            ScheduleOcrTaskOptions taskOptions = new ScheduleOcrTaskOptions();

            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            taskOptions.OcrSettingOptions = Options.OcrSettingOptions;
            // Cloned so that token resolution below rewrites only this copy and not the activity's
            // configured options.
            taskOptions.AdditionalOptions = Options.AdditionalOptions.Clone();
            // Tokens are resolved before validation, so a token that resolves to text such as
            // "abc" is caught by the checks below.
            taskOptions.AdditionalOptions.RotationAmountInDegrees = tokenService.ResolveTokens(this,
                taskOptions.AdditionalOptions.RotationAmountInDegrees);
            taskOptions.AdditionalOptions.SpeckleSizeInPixels = tokenService.ResolveTokens(this,
                taskOptions.AdditionalOptions.SpeckleSizeInPixels);

            int result;
            // When Rotate is on and the rotation does not parse as an integer, a warning is
            // tracked and rotation is turned off instead of failing the task; "90" passes,
            // "ninety" turns Rotate off.
            if (taskOptions.AdditionalOptions.Rotate && !int.TryParse(taskOptions.AdditionalOptions.RotationAmountInDegrees, out result))
            {
                string warning = string.Format(Obnevio.Workflow.ActivityWarnings.Ocr_InvalidValueForRotation, taskOptions.AdditionalOptions.RotationAmountInDegrees);
                this.TrackWarning(warning);
                taskOptions.AdditionalOptions.Rotate = false;
            }

            // The same rule for the speckle size, checked only when Despeckle is on.
            if (taskOptions.AdditionalOptions.Despeckle && !int.TryParse(taskOptions.AdditionalOptions.SpeckleSizeInPixels, out result))
            {
                string warning = string.Format(Obnevio.Workflow.ActivityWarnings.Ocr_InvalidValueForSpeckleSize, taskOptions.AdditionalOptions.SpeckleSizeInPixels);
                this.TrackWarning(warning);
                taskOptions.AdditionalOptions.Despeckle = false;
            }

            // The source workflow name is optional; if the lookup fails, the exception is logged
            // and the property keeps its default.
            try
            {
                taskOptions.SourceWorkflowName = ServerApplication.Instance.GetWorkflowDisplayName(context.Activity.GetWorkflowId());
            }
            catch (Exception ex)
            {
                Obnevio.ExceptionHandler.DiagnosticException(ex);

            }

            return taskOptions;
        }
    }

    /// <summary>
    /// Builds the summary of the Schedule Ocr activity.
    /// </summary>
    public class ScheduleOcrSummaryAttribute : DpsMultiEntrySummaryAttributeBase
    {
        /// <summary>
        /// Returns the base summary, a line break, and then the OCR settings block, but only for a
        /// ScheduleOcrActivityProxy: language (NotSpecified when blank), selected options, the
        /// optimization display name, a blank line and the AdditionalOcrOptions summary. For any
        /// other activity the text after the line break is empty.
        /// </summary>
        public override string GetSummary(ActivitySummaryContext context)
        {
            StringBuilder builder = new StringBuilder();
            ScheduleOcrActivityProxy proxy = context.Activity as ScheduleOcrActivityProxy;
            if (proxy != null)
            {
                builder.Append(Summaries.ScheduleOcr_OcrSettings);
                string language = proxy.OcrSettingOptions.Language;
                builder.AppendBulletLine(Summaries.ScheduleOcr_Language,
                    new object[] { string.IsNullOrEmpty(language) ? Summaries.NotSpecified : language });
                GetOptionsSummary(builder, proxy.OcrSettingOptions);
                builder.AppendBulletLine(Summaries.ScheduleOcr_Optimization,
                    new object[] { AttributeHelper.GetDisplayName(proxy.OcrSettingOptions.Optimization) });
                builder.AppendLine();
                string additionalSummary = SummaryGenerationUtil.GetSummary(context.Activity, "AdditionalOcrOptions");
                builder.Append(additionalSummary);
            }
            return string.Format("{0}\r\n{1}", base.GetSummary(context), builder.ToString());
        }

        /// <summary>
        /// Lists only Decolumnize and auto-rotate, joined by commas in that order on one bullet;
        /// when neither is set, no bullet is written.
        /// </summary>
        private void GetOptionsSummary(StringBuilder builder, OcrSettingOptions options)
        {
            List<string> selectedOptions = new List<string>();
            if (options.Decolumnize)
            {
                selectedOptions.Add(Summaries.ScheduleOcr_Decolumnize);
            }
            if (options.RotateImage)
            {
                selectedOptions.Add(Summaries.ScheduleOcr_AutoRotate);
            }
            if (selectedOptions.Count > 0)
            {
                builder.AppendBulletLine(string.Format(Summaries.ScheduleOcr_Options, string.Join(", ", selectedOptions.ToArray())), false);
            }
        }
    }

    #region AdditionalOcrOptions Class
    /// <summary>
    /// A CLR representation of the Schedule Ocr Activity Additional Ocr Options object.
    /// </summary>
    [CombinedPropertiesSummary("Deskew", "DespeckleSummary", "RotationSummary", "HorizontalLineRemoval", "VerticalLineRemoval")]
    [Serializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    public class AdditionalOcrOptions : ICloneable, ILfSerializable, IEquatable<AdditionalOcrOptions>
    {
        #region Private Vars
        /// <summary>
        /// Every flag starts off. The two string values start null until they are set or read from
        /// XML, where a missing attribute gives "0".
        /// </summary>
        private bool deskew = false;

        private bool despeckle = false;

        private bool horizontalLineRemoval = false;

        private bool rotate = false;

        private String rotationAmountInDegrees;

        private String speckleSizeInPixels;

        private bool verticalLineRemoval = false;
        #endregion


        #region Public Const Vars
        public const string XmlElementName = "AdditionalOcrOptions";
        public const string XmlDeskewAttributeName = "Deskew";
        /// <summary>
        /// ReadXml and WriteXml both use this constant, so the despeckle flag round-trips under
        /// this attribute name.
        /// </summary>
        public const string XmlDespecleAttributeName = "Despecle";
        public const string XmlHorizontalLineRemovalAttributeName = "HorizontalLineRemoval";
        public const string XmlRotateAttributeName = "Rotate";
        public const string XmlRotationAmountInDegreesAttributeName = "RotationAmountInDegrees";
        public const string XmlSpeckleSizeInPixelsAttributeName = "SpeckleSizeInPixels";
        public const string XmlVerticalLineRemovalAttributeName = "VerticalLineRemoval";
        #endregion

        #region Public Vars

        /// <summary>
        /// Straighten tilted or skewed scanned images using the Deskew Image Cleanup option. 
        /// When enabled, this option is applied before OCR'ing documents.
        /// </summary>
        [SRBooleanSummaryAttribute("Ocr_ImageCleanupOptionsDeskew", ReplaceWithYesOrNo = true)]
        public bool Deskew
        {
            get { return deskew; }
            set { deskew = value; }
        }

        /// <summary>
        /// Remove speckles from scanned images before OCR'ing.
        /// </summary>
        [SRBooleanSummaryAttribute("Ocr_ImageCleanupOptionsDespeckle", ReplaceWithYesOrNo = true)]
        public bool Despeckle
        {
            get { return despeckle; }
            set { despeckle = value; }
        }

        /// <summary>
        /// Remove horizontal lines from scanned images before OCR'ing.
        /// </summary>
        [SRBooleanSummaryAttribute("Ocr_ImageCleanupOptionsHorizontalLineRemoval", ReplaceWithYesOrNo = true)]
        public bool HorizontalLineRemoval
        {
            get { return horizontalLineRemoval; }
            set { horizontalLineRemoval = value; }
        }

        /// <summary>
        /// Rotate the document before OCR'ing.
        /// </summary>
        public bool Rotate
        {
            get { return rotate; }
            set { rotate = value; }
        }

        /// <summary>
        /// The angle (in degrees) to rotate the document. A value of 0 is summarized as automatic rotation.
        /// </summary>
        public string RotationAmountInDegrees
        {
            get { return rotationAmountInDegrees; }
            set { rotationAmountInDegrees = value; }
        }

        /// <summary>
        /// Speckles smaller than the size you specify (in pixels) are removed from scanned images.
        /// </summary>
        [SRFormatSummaryAttribute("Ocr_ImageCleanupOptionsSpeckleSizeInPixels")]
        public string SpeckleSizeInPixels
        {
            get { return speckleSizeInPixels; }
            set { speckleSizeInPixels = value; }
        }

        /// <summary>
        /// Remove vertical lines from scanned images before OCR'ing. 
        /// </summary>
        [SRBooleanSummaryAttribute("Ocr_ImageCleanupOptionsVerticalLineRemoval", ReplaceWithYesOrNo = true)]
        public bool VerticalLineRemoval
        {
            get { return verticalLineRemoval; }
            set { verticalLineRemoval = value; }
        }

        /// <summary>
        /// Gets the Rotation summary
        /// </summary>
        public string RotationSummary
        {
            get
            {
                // A rotation of "0" is shown as automatic and any other string is shown as
                // written. When Rotate is off, the summary says No whatever the amount.
                if (Rotate)
                {
                    return string.Format(Summaries.Ocr_ImageCleanupOptionsRotationAmountInDegrees,
                        (RotationAmountInDegrees == "0") ? CommonWorkflowStrings.Automatically : RotationAmountInDegrees);
                }
                else
                {
                    return string.Format(Summaries.Ocr_ImageCleanupOptionsRotate, CommonWorkflowStrings.No);
                }
            }
        }

        /// <summary>
        /// Gets the despeckle summary
        /// </summary>
        public string DespeckleSummary
        {
            get
            {
                // The speckle size appears only when Despeckle is on, and it is shown as stored,
                // without validation.
                if (Despeckle)
                {
                    return string.Format(Summaries.Ocr_ImageCleanupOptionsSpeckleSizeInPixels, SpeckleSizeInPixels);
                }
                else
                {
                    return string.Format(Summaries.Ocr_ImageCleanupOptionsDespeckle, CommonWorkflowStrings.No);
                }
            }
        }
        #endregion

        /// <summary>
        /// Currently, you must use this to Clone objects
        /// </summary>
        /// <returns></returns>
        public AdditionalOcrOptions Clone()
        {
            // A memberwise copy is independent of the original because every field is a bool or an
            // immutable string.
            return (AdditionalOcrOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns true if an AdditionalOcrOptions is Equal to another AdditionalOcrOptions
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(AdditionalOcrOptions other)
        {
            // Compares all seven settings. The strings compare by content, so "90" equals "90" but
            // not "090".
            return other != null &&
                this.Deskew == other.Deskew &&
                this.Despeckle == other.Despeckle &&
                this.HorizontalLineRemoval == other.HorizontalLineRemoval &&
                this.Rotate == other.Rotate &&
                this.SpeckleSizeInPixels == other.SpeckleSizeInPixels &&
                this.VerticalLineRemoval == other.VerticalLineRemoval &&
                this.RotationAmountInDegrees == other.RotationAmountInDegrees;
        }

        #region ICloneable Members

        /// <summary>
        /// The explicit interface member forwards to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Reads the options from the attributes of the AdditionalOcrOptions element.
        /// </summary>
        /// <param name="reader">An XmlReader instance.</param>
        /// <param name="version">The version context about schema.</param>
        /// <param name="provider">An IServiceProvider instance.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads only when the reader sits on an AdditionalOcrOptions element; otherwise the
            // object is unchanged and the reader does not move. Missing attributes give false for
            // the flags and "0" for the two numeric strings, and Read then moves past the element.
            if (reader.Name == XmlElementName)
            {
                this.Deskew = reader.GetAttributeAsBoolean(XmlDeskewAttributeName, false);
                this.Despeckle = reader.GetAttributeAsBoolean(XmlDespecleAttributeName, false);
                this.SpeckleSizeInPixels = reader.GetAttributeAsString(XmlSpeckleSizeInPixelsAttributeName, "0");
                this.Rotate = reader.GetAttributeAsBoolean(XmlRotateAttributeName, false);
                this.RotationAmountInDegrees = reader.GetAttributeAsString(XmlRotationAmountInDegreesAttributeName, "0");
                this.HorizontalLineRemoval = reader.GetAttributeAsBoolean(XmlHorizontalLineRemovalAttributeName, false);
                this.VerticalLineRemoval = reader.GetAttributeAsBoolean(XmlVerticalLineRemovalAttributeName, false);
                reader.Read();
            }
        }

        /// <summary>
        /// Writes the options as attributes of an AdditionalOcrOptions element.
        /// </summary>
        /// <param name="writer">An XmlWriter instance.</param>
        /// <param name="provider">An IServiceProvider instance.</param>

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes one element with one attribute per setting, under the same names ReadXml
            // looks for.
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlDeskewAttributeName, this.Deskew);
            writer.WriteAttributeString(XmlDespecleAttributeName, this.Despeckle);
            writer.WriteAttributeString(XmlSpeckleSizeInPixelsAttributeName, this.SpeckleSizeInPixels);
            writer.WriteAttributeString(XmlRotateAttributeName, this.Rotate);
            writer.WriteAttributeString(XmlRotationAmountInDegreesAttributeName, this.RotationAmountInDegrees);
            writer.WriteAttributeString(XmlHorizontalLineRemovalAttributeName, this.HorizontalLineRemoval);
            writer.WriteAttributeString(XmlVerticalLineRemovalAttributeName, this.VerticalLineRemoval);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets a Boolean value indicating if the ImageCleanupOptions differs from the default.
        /// </summary>
        public bool ImageCleanupOptionsSet
        {
            get
            {
                // True when any cleanup step is enabled; the rotation and speckle values alone do
                // not count.
                return (Deskew || Despeckle || HorizontalLineRemoval || VerticalLineRemoval || Rotate);
            }
        }
        #endregion

      
    }
    #endregion
}
