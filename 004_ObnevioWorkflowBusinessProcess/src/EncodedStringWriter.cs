namespace Obnevio.Workflow.BusinessProcess
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// EncodedStringWriter
    /// </summary>
    internal class EncodedStringWriter : StringWriter
    {
        #region Private fields

        /// <summary>
        /// encoding
        /// </summary>
        private Encoding encoding;

        #endregion

        /// <summary>
        /// Initializes a new instance of the EncodedStringWriter class.
        /// </summary>
        public EncodedStringWriter()
        {
            // StringWriter reports UTF-16 by default; overriding Encoding makes an XmlWriter over
            // this writer declare UTF-8 in the XML header, while the text itself is still held as
            // a .NET string.
            this.encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Initializes a new instance of the EncodedStringWriter class.
        /// </summary>
        /// <param name="encoding">encoding</param>
        public EncodedStringWriter(Encoding encoding)
        {
            // A null encoding is stored as given and returned from Encoding.
            this.encoding = encoding;
        }

        /// <summary>
        /// Initializes a new instance of the EncodedStringWriter class.
        /// </summary>
        /// <param name="builder">string builder</param>
        /// <param name="encoding">encoding</param>
        public EncodedStringWriter(StringBuilder builder, Encoding encoding)
            : base(builder)
        {
            this.encoding = encoding;
        }

        #region Public properties

        /// <summary>
        /// Gets the encoding scheme
        /// </summary>
        public override Encoding Encoding
        {
            get
            {
                return this.encoding;
            }
        }

        #endregion
    }
}
