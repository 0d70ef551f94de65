using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.AppDomains
{
    /// <summary>
    /// Carries an exception of a script's own type out of the script domain: the original's type
    /// name, message and stack trace, as a type that every domain can load.
    /// </summary>
    [Serializable]
    public class WrappedException : Exception
    {
        private readonly string stackTrace;

        public WrappedException(Exception original, Exception inner)
            : base(original.GetType().FullName + ": " + original.Message, inner)
        {
            stackTrace = original.StackTrace;
        }

        protected WrappedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            stackTrace = info.GetString("OriginalStackTrace");
        }

        public override string StackTrace
        {
            get { return stackTrace; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("OriginalStackTrace", stackTrace);
        }
    }
}
