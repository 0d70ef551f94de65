using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Forms
{
    /// <summary>A business process of a forms server that the workflow server knows as a web service.</summary>
    public class ObnevioFormBusinessProcess
    {
        private readonly WorkflowConnection connection;
        private readonly WebServiceReference reference;

        public ObnevioFormBusinessProcess(WorkflowConnection connection, string id, string name, WebServiceReference reference)
        {
            this.connection = connection;
            this.Id = id;
            this.Name = name;
            this.reference = reference;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The process's fields as the workflow server reads them from the forms server, each linked to
        /// the field it belongs to (on the same form when the parent is on several).
        /// </summary>
        public IEnumerable<ObnevioFormProcessAttribute> GetAllAttributes()
        {
            ItemData item = new ItemData(KnownTransfer.FormProcessFields);
            item.SetParameter(ParameterSet.IdParameter, this.reference.Id);
            item.SetParameter("FormId", this.Id);
            List<ObnevioFormProcessAttribute> attributes = this.connection.TransferItems<ObnevioFormAttributeData>(item).Select(data => new ObnevioFormProcessAttribute(data)).ToList();
            foreach (ObnevioFormProcessAttribute attribute in attributes.Where(a => !string.IsNullOrEmpty(a.ParentAttributeId)))
            {
                List<ObnevioFormProcessAttribute> parents = attributes.FindAll(a => a.AttributeId == attribute.ParentAttributeId);
                attribute.ParentField = parents.Find(a => a.AssociatedFormName == attribute.AssociatedFormName) ?? parents.FirstOrDefault();
            }
            return attributes;
        }
    }
}
