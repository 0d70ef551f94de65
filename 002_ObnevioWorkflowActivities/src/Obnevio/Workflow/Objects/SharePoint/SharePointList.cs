using System.Collections.Generic;
using Obnevio.Workflow.Activities.SharePoint;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.SharePoint
{
    /// <summary>A list of a SharePoint site, as the workflow server reports it (<see cref="SharePointListData"/>).</summary>
    public class SharePointList
    {
        private const int FolderCreationFlag = 1;

        private readonly SharePointServer server;
        private readonly SharePointListData data;

        public SharePointList(SharePointServer server, SharePointListData data)
        {
            this.server = server;
            this.data = data;
        }

        public string Title
        {
            get { return this.data.Title; }
        }

        public string DefaultViewUrl
        {
            get { return this.data.DefaultViewUrl; }
        }

        public bool SupportsFolderCreation
        {
            get { return (this.data.Flags & FolderCreationFlag) != 0; }
        }

        /// <summary>The server's data of the list.</summary>
        public object BackingObject
        {
            get { return this.data; }
        }

        /// <summary>
        /// The fields a new item can be given: the server leaves out hidden and read-only fields and
        /// types it can't fill, except workflow status and attachments, which are not set on creation either.
        /// </summary>
        public IList<SharePointListField> GetAllFieldsForCreation()
        {
            return this.server.GetFields(this.Title).FindAll(field => field.Type != SharePointColumnType.WorkflowStatus && field.Type != SharePointColumnType.Attachments);
        }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
