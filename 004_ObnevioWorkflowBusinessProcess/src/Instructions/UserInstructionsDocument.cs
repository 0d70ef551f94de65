using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Instructions
{
    /// <summary>
    /// This is the XML instructions document that gets serialized to the
    /// user tasks in the content repository.
    /// </summary>
    [Guid("3098732F-848C-427E-AF12-F9197F37E934")]
    public class UserInstructionsDocument : XmlDocumentBase, IUserInstructionsDocument
    {
        /// <summary>
        /// Ordered list of per-step instructions. Duplicate step ids are allowed.
        /// </summary>
        private List<StepInstructions> instructions = new List<StepInstructions>();

        /// <summary>
        /// The entire list of instructions that are contained in the document.
        /// </summary>
        public IEnumerable<StepInstructions> Instructions
        {
            get
            {
                return instructions;
            }
        }

        /// <summary>
        /// Part of IUserInstructionsDocument which is used for Rhino Interop.
        /// </summary>
        int IUserInstructionsDocument.InstructionCount
        {
            get { return instructions.Count; }
        }

        IStepInstructions IUserInstructionsDocument.GetStepInstructions(int index)
        {
            return instructions[index];
        }

        /// <summary>
        /// Adds a set of instructions for an individual step to the document
        /// </summary>
        /// <param name="stepName"></param>
        /// <param name="stepId"></param>
        /// <param name="participants"></param>
        /// <param name="message"></param>
        public void AddStepInstructions(string stepName, long stepId, string message, IEnumerable<StepParticipant> participants)
        {
            StepInstructions item = new StepInstructions();
            item.StepId = stepId;
            item.StepName = stepName;
            item.Text = message;
            List<StepParticipant> participantList = new List<StepParticipant>();

            if (participants != null)
            {
                participantList.AddRange(participants);
            }
            item.Participants = participantList;
            instructions.Add(item);
        }
        /// <summary>
        /// Removes the step instructions with the corresponding step id
        /// </summary>
        /// <param name="stepId">the step instructions step id to remove</param>
        /// <returns>The removed step instructions with the corresponding step id</returns>
        /// <remarks>If the step id is not in the step instructions then this will return null.</remarks>
        public StepInstructions RemoveStepInstructions(long stepId)
        {
            // Scans from the end, so the last instruction with a matching id is removed, and only
            // that one.
            for (int i = instructions.Count - 1; i >= 0; i--)
            {
                if (instructions[i].StepId == stepId)
                {
                    StepInstructions instructionItem = instructions[i];
                    instructions.RemoveAt(i);
                    return instructionItem;
                }
            }
            return null;
        }

        protected override bool IsEmptyDocument()
        {
            return ((instructions == null) || (instructions.Count == 0));
        }

        protected override void ConstructXmlDocument(XmlDocument document)
        {
            XmlElement instructionListElement = document.CreateElement("Instructions");
            document.AppendChild(instructionListElement);
            if (instructions != null)
            {
                foreach (StepInstructions instruction in instructions)
                {
                    // Instructions without a step name or with a non-positive id are silently
                    // dropped on save, so they are lost after a round trip.
                    if (!string.IsNullOrEmpty(instruction.StepName) && instruction.StepId > 0)
                    {
                        instruction.WriteXml(instructionListElement);
                    }
                }
            }
        }

        protected override void ParseDocument(XmlDocument document)
        {
            // Parsing replaces the list completely; earlier instructions are discarded even when
            // the root element is missing.
            instructions = new List<StepInstructions>();
            XmlElement instructionListElement = document["Instructions"];
            if (instructionListElement != null)
            {
                // Searches every descendant with the Instruction tag, not only direct children.
                foreach (XmlElement instructionElement in instructionListElement.GetElementsByTagName(StepInstructions.XmlElementName))
                {
                    StepInstructions instructionItem = new StepInstructions();
                    instructionItem.ReadXml(instructionElement);
                    instructions.Add(instructionItem);
                }
            }
        }

        public void AddStepInstructions(StepInstructions instructions)
        {
            this.instructions.Add(instructions);
        }
    }
}
