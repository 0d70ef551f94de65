/*
 * Tells WCF to treat every incoming message as raw bytes, whatever its content type.
 */
using System.ServiceModel.Channels;

namespace Obnevio.Workflow.Runtime.Services
{
    internal class MyWebContentMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return WebContentFormat.Raw;
        }
    }
}
