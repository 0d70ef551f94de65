/*
 * Exposes a repository error object through LFErrorObject. Each property falls back to -1 or an
 * empty string when the backing object is missing or of another type.
 */
using RaLf=Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFErrorObjectRA : LFErrorObject
    {
		public LFErrorObjectRA(RaLf.ObnevioErrorObject value,  LFConnection connection) 
            :base(value, connection){
		}

		#region LFErrorObject

		public override int ErrorCode
		{
			get 
            {
                if (this.Info != null)
                {
                    // The repository error code is cast to int with no change to its value.
                    return (int)this.Info.ErrorCode;
                }
                return -1;
            }
		}

		public override string ErrorString
		{
			get 
            {
                if (this.Info != null)
                {
                    return this.Info.Message;
                }
                return string.Empty;
            }
		}

		public override string ObjectName
		{
			get 
            {
                if (this.Info != null)
                {
                    return this.Info.ObjectName;
                }
                return string.Empty;
            }
		}

		#endregion

		private  RaLf.ObnevioErrorObject Info
		{
			// The "as" cast yields null instead of throwing, which is what the null checks above
			// depend on.
			get { return this.BackingObject as RaLf.ObnevioErrorObject; }
		}
    }
}
