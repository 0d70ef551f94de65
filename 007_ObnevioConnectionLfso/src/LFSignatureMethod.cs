namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the method in which the document's electronic signature is generated.
    /// </summary>
    public enum LFSignatureMethod
    {
        /// <summary>
        /// Signature uses the RSA algorithm and the SHA-1 hash algorithm.
        /// </summary>
        RsaSha1 = 0,
        /// <summary>
        /// Signature uses the RSA algorithm and the variant of SHA-2 that operates on 32-bit 
        /// words.
        /// </summary>
        /// <remarks>
        /// This return value is not supported by Obnevio Avante.
        /// </remarks>
        RsaSha256 = 1,
        /// <summary>
        /// Signature uses the RSA algorithm and the variant of SHA-2 that operates on 64-bit 
        /// words rather than 32-bit words.
        /// </summary>
        /// <remarks>
        /// This return value is not supported by Obnevio Avante.
        /// </remarks>
        RsaSha512 = 2,
        /// <summary>
        /// Signature uses the DSA algorithm and the SHA-1 hash algorithm.
        /// </summary>
        DsaSha1 = 3,
        /// <summary>
        /// Signature made by the GdPicture signing component.
        /// </summary>
        lfsmGdPicture = 4
    }
}
