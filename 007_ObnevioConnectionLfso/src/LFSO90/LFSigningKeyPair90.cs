namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Signing key pair adapter; it only carries the backing COM object for the base class.
	/// </summary>
	internal sealed class LFSigningKeyPair90 : LFSigningKeyPair
	{
		internal LFSigningKeyPair90( global::LFSO90Lib.ILFSigningKeyPair keyPair, LFConnection connection ) : base( keyPair, connection )
		{
		}

		private global::LFSO90Lib.ILFSigningKeyPair KeyPair
		{
			get
			{
				return (global::LFSO90Lib.ILFSigningKeyPair)this.BackingObject;
			}
		}
	}
}
