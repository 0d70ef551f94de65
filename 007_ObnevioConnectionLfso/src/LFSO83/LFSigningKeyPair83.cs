/*
 * Wraps an LFSO83Lib signing key pair in the shared LFSigningKeyPair base; KeyPair only casts the
 * stored backing object back to its COM interface.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal sealed class LFSigningKeyPair83 : LFSigningKeyPair
	{
		internal LFSigningKeyPair83( global::LFSO83Lib.ILFSigningKeyPair keyPair, LFConnection connection ) : base( keyPair, connection )
		{
		}

		private global::LFSO83Lib.ILFSigningKeyPair KeyPair
		{
			get
			{
				return (global::LFSO83Lib.ILFSigningKeyPair)this.BackingObject;
			}
		}
	}
}
