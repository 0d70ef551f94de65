/*
 * Adapts a repository stamp to LFCommonStamp, forwarding name, ID and image data to the wrapped
 * StampInfo. Update writes the image data through UpdateImageData.
 */
using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
	internal class LFCommonStampRA : LFCommonStamp
	{
        #region Constructors (1)

		internal LFCommonStampRA(StampInfo stamp, LFConnection connection)
			:base(stamp, connection)
		{
		}
        #endregion Constructors

        #region Properties (5)

        public override String Name
        {
            get
            {
                return Info.Name;
            }
            set
            {
                Info.Name = value;
            }
        }

        public override int ID
        {
            get { return Info.Id;}
        }

        public override object Data
        {
            get
            {
                return Info.ImageData;
            }
            set
            {
                // Only a byte array is accepted; any other object throws InvalidCastException, and
                // null passes through the cast.
                Info.ImageData = (Byte[])value;
            }
        }

        private StampInfo Info
        {
            get { return (StampInfo)BackingObject; }
        }



        public override bool IsCustom
        {
            // Stamps wrapped here are always reported as not custom.
            get { return false; }
        }

        #endregion Properties

        #region Methods (1)

        public override void Update()
        {
            // Only UpdateImageData is called here.
            Info.UpdateImageData();
        }
        #endregion Methods
	}
}
