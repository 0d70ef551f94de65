using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>The notification e-mail templates of the server (its NotificationTemplates external objects).</summary>
    public class NotificationTemplateSystem : Subsystem
    {
        /// <summary>The templates for steps of the state, in the order the server keeps them.</summary>
        public IEnumerable<NotificationTemplateXmlDocument> GetTemplate(NotificationTemplateXmlDocument.TemplateType type)
        {
            List<ExternalObjectData> objects;
            using (var helper = new ServerOptionHelper())
                objects = helper.GetAllUserOptionsInfo(WorkflowExternalObjectType.NotificationTemplates, true);
            foreach (ExternalObjectData data in objects)
            {
                if (string.IsNullOrEmpty(data.Value))
                    continue;
                NotificationTemplateXmlDocument template = NotificationTemplateXmlDocument.Parse(data.Value);
                template.TemplateId = data.Id;
                template.TemplateName = data.Name;
                if (template.Type == type)
                    yield return template;
            }
        }
    }
}
