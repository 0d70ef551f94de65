/*
 * Plain settings for loading a document: a password, a text encoding and a base URI. All three are
 * null until set.
 */
using System.Text;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    public class LoadDocumentOptions
    {
        #region Properties

        public string DocumentPassword
        {
            get;
            set;
        }

        public Encoding Encoding
        {
            get;
            set;
        }

        public string BaseUri
        {
            get;
            set;
        }

        #endregion
    }

}
