/*
 * Declares an abstract electronic file over a backing object and connection. Its extension and
 * MIME type can be read and set, its content is reached through separate read and write stream
 * objects, and it declares Update and IsEmpty.
 */
namespace Obnevio.Connection.Lfso
{
    public abstract class LFElectFile : LFObject
    {
        protected LFElectFile(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {}

        public abstract string Extension
        {
            get;
            set;
        }

        public abstract string Mimetype
        {
            get;
            set;
        }

        public abstract LFElectFileWriteStream WriteStream
        {
            get;
        }

        public abstract LFElectFileReadStream ReadStream
        {
            get;
        }

        public abstract void Update();

        public abstract bool IsEmpty
        {
            get;
        }
    }
}
