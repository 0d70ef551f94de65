/*
 * Describes one step's instructions: its id and name, text, start time, optional due date and
 * optional parent step. Participants are read by index through GetParticipant, and
 * ParticipantCount gives how many there are.
 */
namespace Obnevio.Workflow.BusinessProcess.Instructions
{
    using System;
    using System.Runtime.InteropServices;
    [Guid("B40EF83C-8DFF-42A2-8B4A-3D4E4983CA34")]
    public interface IStepInstructions
    {
        long StepId { get; set; }
        string StepName { get; set; }
        int ParticipantCount { get;  }
        

        string Text { get; set; }
        bool HasDueDate { get; }
        DateTime DueDate { get; }
        DateTime StartTimeUTC { get; set; }
        IStepParticipant GetParticipant(int index);

        bool HasParentStep { get; }
        long ParentStepId { get; }
        string ParentStepName { get; }
        string ReportingId { get; }
    }
}
