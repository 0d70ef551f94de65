namespace Obnevio.Workflow.Activities.Web.Runtime
{
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// The exception thrown whenever a problem with Web Access activity occur.
  /// </summary>
  [Serializable]
  public class WebActivityException : ActivityException
  {
    /// <summary>
    /// Carried through serialization under the key "ec", so the exception keeps its code across
    /// remoting or app domain boundaries.
    /// </summary>
    private int errorCode;

    /// <summary>
    /// Initializes a new instance of the WebActivityException class, specifying an error code.
    /// </summary>
    /// <param name="errorCode">The error code associated with this exception.</param>
    /// <param name="message">The error message associated with this exception.</param>
    public WebActivityException(int errorCode, string message) : base(message)
    {
      this.errorCode = errorCode;
    }

    /// <summary>
    /// Initializes a new instance of the WebActivityException class with serialized data.
    /// </summary>
    /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown. </param>
    /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination. </param>
    protected WebActivityException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // The key must match the one written in GetObjectData, or deserialization fails.
      this.errorCode = info.GetInt32("ec");
    }

    /// <summary>
    /// Gets a value indicating the error code associated with this exception.
    /// </summary>
    public int ErrorCode
    {
      get { return errorCode; }
    }

    /// <summary>
    /// When overridden in a derived class, sets the System.Runtime.Serialization.SerializationInfo
    /// with information about the exception.
    /// </summary>
    /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Base data is written first so the message and other base fields survive alongside the
      // error code.
      base.GetObjectData(info, context);
      info.AddValue("ec", this.errorCode);
    }
  }
}
