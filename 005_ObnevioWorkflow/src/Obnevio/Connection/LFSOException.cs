using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection
{
  /// <summary>
  /// This exception indicates problems encountered while invoking external modules
  /// called by the LFSO internally.
  /// </summary>
  [Serializable]
  public class LFSOException : Exception
  {
    #region Class Members
    // Storage for error info.

    private int? errorCode;
    #endregion

    #region Constructors
    public LFSOException()
      : base()
    {
    }

    public LFSOException(string message)
      : base(message)
    {
    }

    public LFSOException(string message, COMException innerException)
      : base(message, innerException)
    {
    }

    public LFSOException(Exception exception)
      : base(String.Empty, exception)
    {
    }

    public LFSOException(COMException exception)
      : base(String.Empty, exception)
    {
    }

    protected LFSOException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
    #endregion

    #region Accessors
    /// <summary>
    /// Indicates whether an LFRO error occurred.
    /// </summary>
    public bool LFROError
    {
      get
      {
        // Without an inner exception there is no HRESULT to classify.
        if (InnerException == null)
          return false;

        return (InnerException is COMException) && (LFSOException.IsLFROError(InnerException as COMException));
      }
    }

    /// <summary>
    /// Indicates whether an LFSO error occurred.
    /// </summary>
    public bool LFSOError
    {
      get
      {
        if (InnerException == null)
          return false;

        return (InnerException is COMException) && (LFSOException.IsLFSOException(InnerException as COMException));
      }
    }

    /// <summary>
    /// Returns the error code of the error that occurred.  If no error code is available, the method returns 0.
    /// </summary>
    public int ErrorCode
    {
      get
      {
        // Caches the code taken from a single multi-status sub-error, or from a repository error,
        // so later reads skip the classification.
        if (errorCode.HasValue)
          return errorCode.Value;

        if (InnerException == null)
          return 0;

        if (InnerException is COMException)
        {
          // Repository and LFSO HRESULTs share the 0x80040000 base; anything else is read against
          // the 0xC0040000 base used by Components codes. For example, 0x80040305 becomes 0x305.
          if (LFROError || IsLFSOError((InnerException as COMException)))
            return (((COMException)InnerException).ErrorCode - unchecked((int)0x80040000));
          else
            return (((COMException)InnerException).ErrorCode - unchecked((int)0xC0040000));
        }

        int errorCodeRA;
        if (IsRepositoryAccessError(InnerException, out errorCodeRA))
        {
          // Each branch below runs only after IsRepositoryAccessError has set errorCodeRA.
          if (InnerException is MultiStatusException)
          {
            MultiStatusException multiStatus = (MultiStatusException)InnerException;
            if (multiStatus.ExtraErrorCount == 1)
            {
              // When there is exactly one sub-error, the cache keeps that sub-error's code, and
              // every read returns it. GetExtraError(0) must be a ObnevioRepositoryException or
              // the cast throws.
              errorCode = ((ObnevioRepositoryException)multiStatus.GetExtraError(0)).ErrorCode;
              return errorCode.Value;
            }
          }
          else if (InnerException is NoConnectionException)
          {
            // Connection and SSL failures both report as a server disconnect, whatever code the
            // repository gave.
            return (int)LfsoErrorEnum.LFSOEXCEPTION_SERVERDISCONNECT;
          }
          else if (InnerException is SslException)
          {
            return (int)LfsoErrorEnum.LFSOEXCEPTION_SERVERDISCONNECT;
          }
          else if (InnerException is MalformedDataException)
          {
            return (int) LfsoErrorEnum.LFSOEXCEPTIONBADHTTPCALL;
          }
          
          // The disconnect and bad-call results above are not cached, so each read classifies them
          // again.
          errorCode = errorCodeRA;
          return errorCodeRA;
        }

        return 0;
      }
    }

    /// <summary>
    /// Message generated from the exception, combined with COM error description if available.
    /// </summary>
    public override string Message
    {
      get { return InnerException == null ? base.Message : GetMessage(InnerException); }
    }
    #endregion

    /// <summary>
    /// Gets the error string corresponding to an error code.
    /// </summary>
    /// <param name="errorCode">HTTPSERVER, LFRO, LFSO error code</param>
    /// <returns>Error string</returns>
    public static string GetErrorString(int errorCode)
    {
      // The tests run in order and each later match overwrites str. A code defined in both enums
      // takes its text from LfError.
      string str = String.Empty;
      if (LFSOException.IsHttpServError(errorCode))
        str = Obnevio.CrError.GetErrorString(errorCode);
      if (LFSOException.IsLFROError(errorCode))
        str = Obnevio.LfError.GetErrorString(errorCode);
      // Only four LFSO codes have fixed English text. Other codes in the 0x300 to 0x601 range keep
      // whatever earlier lookup set, possibly empty.
      if (LFSOException.IsLFSOError(errorCode))
      {
        switch (errorCode)
        {
          case (int)LfsoErrorEnum.LFSOEXCEPTIONNOHTTPCALL:
            return "No response received from the server.";
          case (int)LfsoErrorEnum.LFSOEXCEPTIONBADHTTPCALL:
            return "Received bad response from the server.";
          case (int)LfsoErrorEnum.LFSOEXCEPTION_OPERATIONTIMEDOUT:
            return "The operation timed out.";
          case (int)LfsoErrorEnum.LFSOEXCEPTION_SERVERDISCONNECT:
            return "Could not connect to the Obnevio Server.";
        }
      }
      return str;
    }

    /// <summary>
    /// Determines whether or not an exception contains a specific Components error code.
    /// </summary>
    /// <param name="exception">Exception to check</param>
    /// <param name="errorCode">Components error code</param>
    /// <returns>True if the exception contains the error code; otherwise, false.</returns>
    public static bool IsCRException(Exception exception, CrErrorEnum errorCode)
    {
      if (exception is COMException)
      {
        COMException comException = (COMException)exception;
        // The subtraction is done as uint and then cast, so it wraps the same way as the unchecked
        // int subtraction used elsewhere.
        return (IsHttpServError(comException) && ((int)(comException.ErrorCode - 0xC0040000) == (int)errorCode));
      }

      int errorCodeRA;
      if (IsRepositoryAccessError(exception, out errorCodeRA))
      {
        // A repository error matches on its extracted code, which may be a full HRESULT taken from
        // an inner COM exception rather than an offset-free code.
        return (errorCodeRA == (int)errorCode);
      }

      return false;
    }

    /// <summary>
    /// Only COM exceptions can match; repository exceptions always return false here.
    /// </summary>
    public static bool IsLFSOException(Exception exception, LfsoErrorEnum errorCode)
    {
      if (exception is COMException)
      {
        COMException comException = (COMException)exception;
        return (IsLFSOError(comException) && ((int)(comException.ErrorCode - 0x80040000) == (int)errorCode));
      }

      return false;
    }

    /// <summary>
    /// Determines whether or not an exception contains a LFSO error code.
    /// </summary>
    /// <param name="exception">Exception to check</param>
    /// <returns>True if the exception contains an LFSO error code; otherwise, false.</returns>
    public static bool IsLFSOException(COMException exception)
    {
      if (exception == null)
        return false;

      // Any of the three known code families counts as an LFSO exception.
      return (LFSOException.IsHttpServError(exception) || LFSOException.IsLFROError(exception) || LFSOException.IsLFSOError(exception));
    }

    /// <summary>
    /// Determines whether or not an exception contains a LFSO error code.
    /// </summary>
    /// <param name="exception">Exception to check</param>
    /// <returns>True if the exception contains an LFSO error code; otherwise, false.</returns>
    public static bool IsLFSOException(Exception exception)
    {
      if (exception is COMException)
        return IsLFSOException((COMException)exception);

      int errorCode;
      // Any exception the repository classifier accepts counts, even when its code stays 0 or -1.
      if (IsRepositoryAccessError(exception, out errorCode))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// This method will convert the Error Codes from the Components project into the
    /// error codes used in the LFSO.
    /// </summary>
    /// <param name="error">The error to translate.</param>
    /// <returns>LFSO error code for defined errors.  The same error that was passed in otherwise.</returns>
    public static int TranslateErrorCode(int error)
    {
      // Only negative values can be HRESULTs with the high bit set. Components codes are tried
      // first, so a value that fits both bases returns the Components code.
      if (error < 0)
      {
        int translatedError = error - unchecked((int)0xC0040000);       
        if (System.Enum.IsDefined(typeof(CrErrorEnum), translatedError))
          return translatedError;
        translatedError = error - unchecked((int)0x80040000);
        if (System.Enum.IsDefined(typeof(LfErrorEnum), translatedError))
          return translatedError;
      }

      return error;
    }

    /// <summary>
    /// Extracts a code from repository or HTTP-layer exceptions. Returns true when the exception
    /// was recognized; for HTTP exceptions, only when a failure was identified.
    /// </summary>
    private static bool IsRepositoryAccessError(Exception exception, out int errorCodeRA)
    {
      if (exception is ObnevioRepositoryException)
      {
        ObnevioRepositoryException lfraException = (ObnevioRepositoryException)exception;
        errorCodeRA = lfraException.ErrorCode;
        if (exception.InnerException is COMException)
        {
          COMException inner = (COMException)exception.InnerException;
          if (IsHttpServError(inner) || IsLFSOError(inner) || IsLFROError(inner))
          {
            // A recognized COM inner error replaces the repository code with the full HRESULT, not
            // an offset-free one.
            errorCodeRA = inner.ErrorCode;
          }
        }

        if (errorCodeRA == 0)
        {
          // Falls back to matching the message text. Any message containing "Obnevio" is treated
          // as a server disconnect, and since that check also covers the exact-match case, only
          // the Contains test decides the result.
          if (exception.Message != null && ((string.Equals(exception.Message, "Could not connect to the Obnevio Server.", StringComparison.OrdinalIgnoreCase) || exception.Message.Contains("Obnevio"))))
          {
            errorCodeRA = (int)LfsoErrorEnum.LFSOEXCEPTION_SERVERDISCONNECT;
          }
        }

        if (errorCodeRA == 0 && exception is NoConnectionException)
        {
          errorCodeRA = (int)LfsoErrorEnum.LFSOEXCEPTION_SERVERDISCONNECT;
        }
        return true;
      }

      // HTTP exceptions, and any exception wrapping an ExternalException such as a COMException,
      // are handled here.
      if (exception is Obnevio.HttpClient.HttpException || (exception.InnerException is ExternalException))
      {
        // Starts at -1, so the zero check further down can only pass if a branch set the code to
        // 0.
        errorCodeRA = -1;
        bool failed = exception is Obnevio.HttpClient.HttpException;
        if (exception.InnerException is ExternalException)
        {
          ExternalException externalException = (ExternalException)exception.InnerException;
          // A generic E_FAIL from the transport is read as no response from the server.
          if (externalException.ErrorCode == unchecked((int)0x80004005)/*E_FAIL*/)
          {
            errorCodeRA = (int)LfsoErrorEnum.LFSOEXCEPTIONNOHTTPCALL;
            failed = true;
          }
          else if (externalException.ErrorCode == unchecked((int)0x80131500) || string.Equals(exception.Message, "Error reading HTTP response body."))
          {
            errorCodeRA = (int)LfsoErrorEnum.LFSOEXCEPTIONBADHTTPCALL;
            failed = true;
          }
          else if (IsHttpServError(externalException.ErrorCode) || IsLFSOError(externalException.ErrorCode) || IsLFROError(externalException.ErrorCode))
          {
            errorCodeRA = externalException.ErrorCode;
            failed = true;
          }
        }

        // An HTTP exception is already marked failed, so this check only matters for non-HTTP
        // exceptions carrying that message.
        if (!failed && string.Equals(exception.Message, "Error reading HTTP response body."))
        {
          failed = true;
          errorCodeRA = (int)LfsoErrorEnum.LFSOEXCEPTIONBADHTTPCALL;
        }

        if (errorCodeRA == 0)
        {
            // This compares against a message without a trailing period, unlike the LFSO text "No
            // response received from the server.".
            if (exception.Message == "No response received from the server")
            {
                errorCodeRA = (int)LfsoErrorEnum.LFSOEXCEPTIONNOHTTPCALL;
            }
        }

        // A non-HTTP exception with an unrecognized inner ExternalException returns false but
        // leaves errorCodeRA at -1.
        return failed;
      }

      errorCodeRA = -1;
      return false;
    }

    private static bool IsHttpServError(COMException exception)
    {
      int errorCode = exception.ErrorCode - unchecked((int)0xC0040000);
      return System.Enum.IsDefined(typeof(CrErrorEnum), errorCode);
    }

    private static bool IsHttpServError(int err)
    {
      return System.Enum.IsDefined(typeof(CrErrorEnum), err);
    }

    /// <summary>
    /// Determines whether or not an exception was from the LFRO module.
    /// </summary>
    /// <param name="exception">The exception</param>
    /// <returns>True if the error code is from the LFRO; otherwise, false.</returns>
    private static bool IsLFROError(COMException exception)
    {
      int errorCode = exception.ErrorCode - unchecked((int)0x80040000);
      return System.Enum.IsDefined(typeof(LfErrorEnum), errorCode);
    }

    /// <summary>
    /// Determines whether or not an error code is from the LFRO module.
    /// </summary>
    /// <param name="err">The error code</param>
    /// <returns>True if the error code is from the LFRO; otherwise, false.</returns>
    private static bool IsLFROError(int err)
    {
      return System.Enum.IsDefined(typeof(LfErrorEnum), err);
    }

    /// <summary>
    /// Determines whether or not an exception was from the LFSO.
    /// </summary>
    /// <param name="exception">Specific for LFSOException</param>
    /// <returns>True if the exception was from the LFSO; otherwise, false.</returns>
    private static bool IsLFSOError(COMException exception)
    {
      int errorCode = exception.ErrorCode - unchecked((int)0x80040000);
      // LFSO codes are identified by range, 0x300 to 0x601 inclusive, not by enum membership.
      return ((errorCode >= 0x300) && (errorCode <= 0x601));
    }

    /// <summary>
    /// Determines whether or not an error code is from the LFSO.
    /// </summary>
    /// <param name="err">The error code</param>
    /// <returns>True if the error code was from the LFSO; otherwise, false.</returns>
    private static bool IsLFSOError(int err)
    {
      return ((err >= 0x300) && (err <= 0x601));
    }
    #region Private Members

    /// <summary>
    /// Gets a String containing the details of a exception.
    /// </summary>
    /// <param name="error">The exception to evaluate.</param>
    private static string GetMessage(Exception error)
    {
      // Every branch appends the offset-free code in brackets; for example, a message "Timeout"
      // with code 0x305 gives "Timeout [773]".
      if (error is COMException)
      {
          COMException comEx = error as COMException;
          if (IsHttpServError(comEx))
          {
              int err = comEx.ErrorCode - unchecked((int)0xC0040000);
              string msg = comEx.Message;
              // Default COM messages that only quote the HRESULT are replaced with the localized
              // resource text.
              if (string.IsNullOrEmpty(msg) || msg.Contains("HRESULT") || msg.Contains("0xC004"))
                  msg = CrError.GetErrorString(err);
              return string.Format("{0} [{1}]", msg, err);
          }

          if (IsLFROError(comEx))
          {
              int err = comEx.ErrorCode - unchecked((int)0x80040000);
              string msg = comEx.Message;
              // Repository messages are replaced only when they are empty.
              if (string.IsNullOrEmpty(msg))
                  msg = LfError.GetErrorString(err);
              return string.Format("{0} [{1}]", msg, err);
          }

          if (IsLFSOError(comEx))
          {
              int err = comEx.ErrorCode - unchecked((int)0x80040000);
              string msg = comEx.Message;
              return string.Format("{0} [{1}]", msg, err);
          }
      }
      else if (error is MultiStatusException)
      {
          MultiStatusException multiEx = error as MultiStatusException;
          if(multiEx.ExtraErrorCount == 1)
          {
              return multiEx.GetExtraError(0).Message;
          }
      }

      // Any other exception keeps its own message.
      return error.Message;
    }
    #endregion

  }
}
