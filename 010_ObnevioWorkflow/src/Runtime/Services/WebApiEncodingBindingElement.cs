/*
 * Wraps another message encoding binding element and passes everything through to it, except the
 * encoder's content type check. The binding element hands out a Factory, which wraps the inner
 * factory's encoder in an Encoder built once per factory. Reading and writing messages, as well as
 * content type, media type and message version, all go to the inner objects. Only
 * IsContentTypeSupported decides on its own: it accepts a missing content type, rejects one whose
 * syntax or charset can't be parsed, and otherwise asks the inner encoder.
 */
using System;
using System.IO;
using System.Net.Mime;
using System.ServiceModel.Channels;
using System.Text;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// The web API's message encoding: the web binding's own encoder, except that a request whose
    /// content type is missing is read as raw bytes, and one whose content type can't be read is
    /// answered "unsupported media type". Mono's web encoder throws for either on its listener
    /// thread, which ends the process.
    /// </summary>
    internal class WebApiEncodingBindingElement : MessageEncodingBindingElement
    {
        /// <summary>
        /// The wrapped element; this element's message version, properties and encoder factory all
        /// come from it.
        /// </summary>
        private readonly MessageEncodingBindingElement inner;

        public WebApiEncodingBindingElement(MessageEncodingBindingElement inner)
        {
            this.inner = inner;
        }

        public override MessageVersion MessageVersion
        {
            get { return inner.MessageVersion; }
            set { inner.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new Factory(inner.CreateMessageEncoderFactory());
        }

        public override BindingElement Clone()
        {
            // The inner element is cloned as well, so a change to the copy's message version
            // doesn't reach this element.
            return new WebApiEncodingBindingElement((MessageEncodingBindingElement)inner.Clone());
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return inner.GetProperty<T>(context);
        }

        private class Factory : MessageEncoderFactory
        {
            private readonly MessageEncoderFactory inner;
            private readonly Encoder encoder;

            public Factory(MessageEncoderFactory inner)
            {
                this.inner = inner;
                // The wrapping encoder is built once here, and every read of Encoder returns that
                // same instance for this factory.
                encoder = new Encoder(inner.Encoder);
            }

            public override MessageEncoder Encoder
            {
                get { return encoder; }
            }

            public override MessageVersion MessageVersion
            {
                get { return inner.MessageVersion; }
            }
        }

        private class Encoder : MessageEncoder
        {
            private readonly MessageEncoder inner;

            public Encoder(MessageEncoder inner)
            {
                this.inner = inner;
            }

            public override string ContentType
            {
                get { return inner.ContentType; }
            }

            public override string MediaType
            {
                get { return inner.MediaType; }
            }

            public override MessageVersion MessageVersion
            {
                get { return inner.MessageVersion; }
            }

            public override bool IsContentTypeSupported(string contentType)
            {
                // A request with no content type is accepted, and ReadMessage then hands the null
                // content type on to the inner encoder unchanged.
                if (contentType == null)
                    return true;
                try
                {
                    // Parsing first means a header that isn't a valid media type throws
                    // FormatException here and is caught below, before the inner encoder ever sees
                    // it.
                    ContentType type = new ContentType(contentType);
                    if (type.CharSet != null)
                        Encoding.GetEncoding(type.CharSet);
                    return inner.IsContentTypeSupported(contentType);
                }
                catch (FormatException)
                {
                    // Either parse failure becomes a plain "not supported" answer instead of an
                    // exception leaving the encoder.
                    return false;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                return inner.ReadMessage(stream, maxSizeOfHeaders, contentType);
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                return inner.ReadMessage(buffer, bufferManager, contentType);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                inner.WriteMessage(message, stream);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }
        }
    }
}
