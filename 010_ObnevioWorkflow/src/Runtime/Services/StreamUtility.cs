/*
 * Deserializes a request body stream into T. The JSON data-contract serializer is used when the
 * content type is empty, whitespace or contains "json" in any case (e.g. "application/json;
 * charset=utf-8"); otherwise the XML one is used (e.g. "text/xml").
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Obnevio.Workflow.Runtime.Services
{
    internal static class StreamUtility
    {
        public static T ReadObject<T>(this Stream stream, string contentType)
        {
            XmlObjectSerializer serializer = null;
            if (string.IsNullOrWhiteSpace(contentType) || contentType.ToLowerInvariant().Contains("json"))
            {
                serializer = new DataContractJsonSerializer(typeof(T));
            }
            else
            {
                serializer = new DataContractSerializer(typeof(T));
            }


            return (T)serializer.ReadObject(stream);
        }
    }
}
