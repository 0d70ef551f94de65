/*
 * Runs a business process activity that updates a step's participants. GetTaskOptions builds an
 * EntityStepTaskOptions from the bound step reference and the configured participant collection.
 * ProcessResults maps the trustees returned by the task back through SetParticipantResults, then
 * closes the activity. The two phases share RuntimeData, which GetTaskOptions replaces on each
 * run. The options class holds the participant collection and writes it to, and reads it from, a
 * single wrapping XML element.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Project;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Activity that updates the participants of a business process step.
    /// </summary>
    [Serializable]
    public class UpdateParticipantsActivity : Obnevio.Workflow.Activities.BusinessProcess.EntityStepActivityBase
    {
        /// <inheritdoc />
        public UpdateParticipantsActivity()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the settings for this UpdateParticipantsActivity
        /// </summary>
        public UpdateParticipantsActivityOptions Options
        {
            // The cast gives null when OptionsBase is null and throws if OptionsBase holds an
            // object of another type.
            get { return (UpdateParticipantsActivityOptions)OptionsBase; }
            set { OptionsBase = value; }
        }
                
        /// <inheritdoc />
        protected override EntityStepTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            BusinessProcessStepReference stepReference = StepReference;

            // Without a bound step there is nothing to update, so a warning is tracked and no task
            // options are produced.
            if(stepReference == null)
            {
                TrackWarning(WER.FormatTrackingMessage(WER.InputError_Parameter_Required));
                return null;
            }

            UpdateParticipantsActivityOptions options = Options;
            // A fresh runtime data object is stored for this run; ProcessResults only maps
            // participant results when this value is not null.
            RuntimeData = new EntityStepRuntimeData();
            Workflow.Activities.ITokenService tokenService = Workflow.Activities.ActivityUtils.GetTokenService(context);
            EntityStepTaskOptions taskOptions = new EntityStepTaskOptions();
            taskOptions.Phase = EntityStepTaskOptions.Phase_UpdatingParticipants;
            taskOptions.Profile = GetProfile(context);

            // The root workflow activity is passed both to SetEntityValues and to
            // ResolveParticipants.
            System.Workflow.ComponentModel.Activity projectWorkflow = ActivityUtils.GetRootActivity(context.Activity);

            // The step identity and start time are copied from the bound reference before entity
            // values are set.
            taskOptions.StepId = stepReference.StepId;
            taskOptions.DatabaseEntityId = stepReference.DatabaseId;
            taskOptions.EntityId = stepReference.EntityId;
            taskOptions.StartDate = stepReference.StartTime;

            SetEntityValues(taskOptions, context, projectWorkflow);

            // This check runs after SetEntityValues, so it tests the database entity id as it
            // stands after that call; a value of 0 or below stops the activity with the
            // not-enabled warning.
            if(taskOptions.DatabaseEntityId <= 0)
            {
                TrackWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                return null;
            }

            // The configured participants are resolved into the task options using the token
            // service and the root workflow.
            ResolveParticipants(context, taskOptions, options.Participants, tokenService, projectWorkflow);

            return taskOptions;
        }

        /// <inheritdoc />
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults context)
        {
            EntityStepRuntimeData data = RuntimeData;

            // Participant results are mapped only when the task succeeded with results; otherwise
            // control goes straight to cleanup.
            if (context.SuccessWithResults)
            {
                Workflow.Activities.ITokenService tokenService = Workflow.Activities.ActivityUtils.GetTokenService(executionContext);
                Workflow.Activities.BusinessProcess.Runtime.EntityStepTaskResults results = context.GetFirstResult<Workflow.Activities.BusinessProcess.Runtime.EntityStepTaskResults>();
                if(data != null)
                {
                    System.Workflow.ComponentModel.Activity projectWorkflow = ActivityUtils.GetRootActivity(executionContext.Activity);
                    BusinessProcessStepReference stepReference = StepReference;

                    SetParticipantResults(executionContext, tokenService, Options.Participants, results.Trustees, projectWorkflow, stepReference);
                }
            }

            // Cleanup runs on every path, whether or not results were mapped.
            CleanupAndCloseActivity(executionContext, context);
        }
    }

    /// <summary>
    /// <para>Description: Instructions used by the UpdateParticipantsActivity to update participants.</para>
    /// </summary>
    [PrimitiveSerializable]
    [Serializable]
    public class UpdateParticipantsActivityOptions : ICloneable, ILfSerializable
    {
        /// <summary>
        /// The Xml element name for Update Participants options.
        /// </summary>
        public const string XmlElementName = "UpdateParticipantsOptions";

        /// <summary>
        /// Starting with an empty collection lets ReadXml, WriteXml, Clone and Equals call into it
        /// straight away.
        /// </summary>
        private BusinessProcessParticipantCollection participants = new BusinessProcessParticipantCollection();

        /// <summary>
        /// Initializes a new instance of the UpdateParticipantsActivityOptions class.
        /// </summary>
        public UpdateParticipantsActivityOptions()
        {
        }

        /// <summary>
        /// Gets or sets options which control new step assignments.
        /// </summary>
        /// <value>A BusinessProcessParticipantCollection created with the desired participants.</value>
        public BusinessProcessParticipantCollection Participants
        {
            get { return this.participants; }
            set { this.participants = value; }
        }

        /// <inheritdoc />
        public UpdateParticipantsActivityOptions Clone()
        {
            // MemberwiseClone copies only the collection reference, so the next line gives the
            // copy its own cloned collection and edits to one do not affect the other.
            UpdateParticipantsActivityOptions options = (UpdateParticipantsActivityOptions)this.MemberwiseClone();

            options.participants = participants.Clone();

            return options;
        }

        /// <inheritdoc />
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <inheritdoc />
        public bool Equals(UpdateParticipantsActivityOptions other)
        {
            // Equality rests entirely on the participant collections' Equals, and other must not
            // be null.
            return participants.Equals(other.participants);
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the UpdateParticipantsOptions element; any other
            // element goes to ThrowUnexpectedElementError.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);

                // The participant collection is read in place, between the wrapper's start and end
                // tags.
                participants.ReadXml(reader, version, provider);
                
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // This writes the same wrapper element that ReadXml expects, with the participant
            // collection inside it.
            writer.WriteStartElement(XmlElementName);

            participants.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
    }
}
