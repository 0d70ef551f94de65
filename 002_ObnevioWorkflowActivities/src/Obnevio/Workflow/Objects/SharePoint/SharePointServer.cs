using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.SharePoint
{
    /// <summary>A SharePoint site that the workflow server knows as a web service; the server reads its lists and fields.</summary>
    public class SharePointServer
    {
        private readonly WorkflowConnection connection;
        private readonly WebServiceReference reference;

        public SharePointServer(WorkflowConnection connection, WebServiceReference reference)
        {
            this.connection = connection;
            this.reference = reference;
        }

        /// <summary>The site's lists that items can be made in (the server leaves out hidden and read-only lists).</summary>
        public IEnumerable<SharePointList> GetSharePointLists()
        {
            ItemData item = new ItemData(KnownTransfer.SharePointTransferListData);
            item.SetParameter(ParameterSet.IdParameter, this.reference.Id);
            return this.connection.TransferItems<SharePointListData>(item).Select(data => new SharePointList(this, data)).ToList();
        }

        /// <summary>The list of that title; an error when the site has none.</summary>
        public SharePointList GetList(string title)
        {
            SharePointList list = this.GetSharePointLists().FirstOrDefault(l => l.Title == title);
            if (list == null)
                throw new WfsoObjectNotFoundException(title);
            return list;
        }

        internal List<SharePointListField> GetFields(string listName)
        {
            ItemData item = new ItemData(KnownTransfer.SharePointTransferFieldData);
            item.SetParameter(ParameterSet.IdParameter, this.reference.Id);
            item.SetParameter(ParameterSet.NameParameter, listName);
            return this.connection.TransferItems<SharePointFieldData>(item).Select(data => new SharePointListField(data)).ToList();
        }
    }
}
