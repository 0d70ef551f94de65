/*
 * Sends the designer's tracked command usage to a feedback web service, sending more or less
 * detail depending on the level the service reports. InitializeSubmitThread is the gate: it asks
 * the service for its current level and returns false at Suspended or None. Once it sees Suspended
 * it sets IsSuspended, so later calls return false without contacting the service. OnSubmit asks
 * for the level again and builds a CompressedUsageFeedback. It carries the program label, the
 * caller's properties plus a Language entry, and either the item strings or a size summary, and
 * then submits them asynchronously.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Obnevio.Project.Feedback;
using Obnevio.Project;
using Obnevio.Workflow.Designer.Feedback;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Designer.Feedback
{
    public class SubmitThread : FeedbackThread
    {
        public SubmitThread() : base("Obnevio Workflow Designer 10.4", TimeSpan.FromMinutes(15)) { }

        protected override bool InitializeSubmitThread()
        {
            // IsSuspended stays set once the service reports Suspended, so from then on this
            // returns before any client is created.
            if (IsSuspended)
                return false;

            using (WFFeedbackServiceSoapClient feedbackSvc = new WFFeedbackServiceSoapClient())
            {
                FeedbackLevel feedbackLevel = feedbackSvc.RequestStatus().CurrentFeedbackLevel;

                if (feedbackLevel == FeedbackLevel.Suspended)
                {
                    IsSuspended = true;
                    return false;
                }
                // None only skips this round and is asked again next time, unlike Suspended.
                return (feedbackLevel != FeedbackLevel.None);
            }
        }

        protected override void OnSubmit(List<CommandTrackerItem> trackedItems, Dictionary<string, string> properties)
        {
            using (WFFeedbackServiceSoapClient feedbackSvc = new WFFeedbackServiceSoapClient())
            {
                // The level is read again here rather than reused from the gate. At any level
                // other than Normal or Minimal, no command clicks are attached, but the program
                // and properties are still submitted.
                FeedbackLevel feedbackLevel = feedbackSvc.RequestStatus().CurrentFeedbackLevel;

                CompressedUsageFeedback feedback = new CompressedUsageFeedback();
                string version = "10.4.2.246";
                string lang = BaseProject.ActiveCultureName;
                feedback.Program = String.Format("{0} {1} {2}", "Workflow Designer", version, lang).Trim();
                bool useFullCompression = true;

                List<string> properValuePairs = new List<string>();

                feedback.PropertyKeys = new ArrayOfString();
                feedback.PropertyValues = new ArrayOfString();
                foreach (KeyValuePair<string, string> pair in properties)
                {
                    feedback.PropertyKeys.Add(pair.Key);
                    feedback.PropertyValues.Add(pair.Value);
                }
                // Language is appended after the caller's pairs, so keys and values stay parallel
                // by index; a caller key already named Language would appear twice.
                feedback.PropertyKeys.Add("Language");
                feedback.PropertyValues.Add(lang);

                // The uncompressed size is the summed UTF-8 byte count of each item's string; for
                // example, three items of 100 bytes each give 300.
                double uncompressedSize = 0.0;
                foreach (CommandTrackerItem item in trackedItems)
                {
                    uncompressedSize += Encoding.UTF8.GetByteCount(item.ToString());
                    properValuePairs.Add(item.ToString());
                }
                double compressedSize = 0.0;
                using (MemoryStream compressed = BinarySerialize.SerializeToCompressedMemoryStream(properValuePairs.ToArray()))
                {
                    compressedSize = compressed.Length;
                }

                if (feedbackLevel == FeedbackLevel.Normal)
                {
                    // Compressed bytes are sent only when they are smaller: 300 against 120 fills
                    // CommandClicks and keeps the flag true. A short list, where compression adds
                    // more than it saves, goes as plain strings with the flag false.
                    if (uncompressedSize > compressedSize)
                    {
                        using (MemoryStream compressed = BinarySerialize.SerializeToCompressedMemoryStream(properValuePairs.ToArray()))
                        {
                            feedback.CommandClicks = compressed.ToArray();
                        }
                    }
                    else
                    {
                        feedback.UncompressedCommandClicks = new ArrayOfString();
                        foreach (string item in properValuePairs)
                        {
                            feedback.UncompressedCommandClicks.Add(item);
                        }
                        useFullCompression = false;
                    }                    
                }
                else if (feedbackLevel == FeedbackLevel.Minimal)
                {
                    feedback.UncompressedCommandClicks = new ArrayOfString();
                    feedback.UncompressedCommandClicks.Add(String.Concat("Number of Items: ", trackedItems.Count));
                    // Sizes are divided by 1024.0 and written as doubles, so 2048 bytes reads as 2
                    // and 300 bytes as 0.29296875.
                    feedback.UncompressedCommandClicks.Add(String.Concat("Uncompressed Size (in KB): ", uncompressedSize / (1024.0)));
                    feedback.UncompressedCommandClicks.Add(String.Concat("Compressed Size (in KB): ", compressedSize / (1024.0)));
                    useFullCompression = false;                    
                }

                // The flag is false whenever the plain-string list was filled, and true otherwise,
                // including at levels where no clicks were attached.
                feedbackSvc.SubmitCompressedCommandFeedbackAsync(feedback, useFullCompression);
            }
        }
    }
}
