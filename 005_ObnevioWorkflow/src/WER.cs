/*
 * Turns numeric workflow error codes into formatted messages and exceptions, and turns exceptions
 * back into WorkflowError and WorkflowFault records. A code is resolved by reflecting over WFErr
 * for the public int constant with that value, using the constant's name as a resource key in
 * WorkflowErrors, then filling in the caller's arguments. The private FormatErrorMessage wraps
 * that text with the ErrorType value, the "WF" assembly code and the code padded to four digits,
 * and the New... builders wrap that string in an exception. Entries written into Exception.Data
 * ("FaultCode", "ErrorCode", "Postfix") carry extra state to GenerateGenericWorkflowFault and
 * CreateWorkflowError.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Summary description for Workflow error reporter
    /// </summary>
    public sealed class WER
    {
        #region internal enums

        /// <summary>
        /// The numeric value of each member fills the type slot of the formatted message, counting
        /// from Generic = 0 up to Validation = 11, so InvalidOperation gives 1 and Argument gives
        /// 6.
        /// </summary>
        internal enum ErrorType
        {
            Generic = 0,
            InvalidOperation,
            Windows,
            ObjectDisposed,
            IndexOutOfRange,
            KeyNotFound,
            Argument,
            NotImplemented,
            NotSupported,
            MiteNixException,
            ActivityExecutionException,
            Validation
        };

        #endregion internal enums

        #region codes under the names their callers give them

        /// <summary>
        /// WFErr codes as 010's WorkflowManager names them.
        /// </summary>
        public const int Unknown_WorkflowNameNotInDatabase = WFErr.WorkflowDoesNotExist;
        /// <summary>
        /// Each alias is a const, so its value is compiled into every caller that uses it, and
        /// changing a WFErr code means rebuilding those callers too.
        /// </summary>
        public const int Runtime_InvalidMethodBeforeReady = WFErr.AttemptedToStartWorkflowRuntimePrematurely;

        /// <summary>
        /// Codes of the field value validation (FieldValidation).
        /// </summary>
        public const int StringListingItemInvalid = WFErr.NotInList;
        public const int InvalidMaskFieldValue = WFErr.ErrorValidatingMaskCustom;
        public const int InvalidMaskWithCustomErrorMessageFieldValue = WFErr.ErrorValidatingMask;
        public const int StringTooLongValue = WFErr.FieldTooLong;
        public const int LongIntegerOutOfRange = WFErr.LongOutOfRange;
        public const int ShortIntegerOutOfRange = WFErr.ShortOutOfRange;
        public const int DecimalFormatTooComplex = WFErr.InvalidNumber;
        public const int DecimalFormatOutOfRange = WFErr.NumberPercisionExceeded;
        public const int InvalidDateAssignment = WFErr.InvalidDate;
        public const int DateOutOfRangeGregorian = WFErr.DateOutOfRange;
        public const int DateOutOfRangeHijri = WFErr.DateOutOfRangeHijri;
        public const int DateOutOfRangeUmmAlQura = WFErr.DateOutOfRangeUmAlQura;

        /// <summary>
        /// Codes of the activities' bindings, documents and publishing.
        /// </summary>
        public const int InputError_Parameter_Required = WFErr.StepReferenceWasEmptyAndCouldNotBeClosed;
        public const int EntryPropertyIsNotSet = WFErr.ActivityBoundEntryNotFound;
        public const int SpecifiedEntryBindingReturnedUnsupportedType = WFErr.BoundPropertyTypeNotSupported;
        public const int NotRecognizableAsPdf = WFErr.PDF_NotPDF;
        public const int InvalidFileTypeForThisPropertyEditor = WFErr.AttachmentDoesNotHaveAPDFExtension;
        public const int DocumentToDownloadForTemplateFileNotFound = WFErr.ErrorDownloadingPDFFile;
        public const int ParentFolderHasNoDefaultVolume = WFErr.ParentFolderHasNoDefaultVolume;
        public const int lf_TaskSkippedEntryWithInvalidDefinition = WFErr.TaskSkippedEntryWithInvalidDefinition;
        public const int CannotPublishActivity = WFErr.CannotPublishActivity;
        public const int PdfIsStaticXfaForm_WithoutCleanError = WFErr.PdfIsStaticXfaForm;

        /// <summary>
        /// Codes of the task modules' messages.
        /// </summary>
        public static class TaskMsg
        {
            public const int ObjectIdRepresentsAFolder = WFErr.SourceEntryIsNotDocument;
        }

        /// <summary>
        /// Codes of the activities' errors.
        /// </summary>
        public static class Error
        {
            public const int ExchangeItemNotSpecified = WFErr.ExchangeItemNotSpecified;
            /// <summary>
            /// Both names resolve to the same WFErr value, so GetErrorMessage returns the same text
            /// for either.
            /// </summary>
            public const int ExchangeItemReferenceNotSpecified = WFErr.ExchangeItemNotSpecified;
            /// <summary>
            /// ServiceMissing is also used by Messages.NotAvailableOnServer and
            /// Workflow.GenericError_CrtFormat_ServiceNotFound, so all three names produce one
            /// message.
            /// </summary>
            public const int ServiceNotRegistered = WFErr.ServiceMissing;
            public const int WebServiceNotFound = WFErr.ServerNotFound;
        }

        /// <summary>
        /// Codes of the proxies' validation warnings.
        /// </summary>
        public static class Warning
        {
            public const int WhileLoopActivityIterationLimit = WFErr.InvalidMaxIterations;
        }

        /// <summary>
        /// Codes of the SharePoint activities' errors.
        /// </summary>
        public enum ErrorCode
        {
            /// <summary>
            /// The members take their values from WFErr constants, so a caller must cast a member
            /// to int before passing it to the int-based builders below.
            /// </summary>
            UnableToRetrieveWebServiceForExternalObject = WFErr.ServerNotFound,
            SharePointActivity_ServerNotFound = WFErr.SharePointServerNotFound,
            SharePointListItemCouldNotBeCreated = WFErr.SharePointListItemCouldNotBeCreated,
            SharePointUnknownError = WFErr.InvalidResponseReceivedFromSharePointServer,
            SharePointListItemCouldNotBeDeleted = WFErr.SharePointListItemCouldNotBeDeleted,
            DatabaseCommandTextCouldNotBeTranslatedToSP = WFErr.SharePointListItemWasNotCreated,
        }

        /// <summary>
        /// Codes of the distributed-processing server lookups.
        /// </summary>
        public static class ServerResourcesID
        {
            public const int ExternalObject_DPSServerNotFound = WFErr.Dps_ServerNotFound;
            public const int ExternalObject_DPSDefaultServerNotFound = WFErr.Dps_DefaultNotFound;
        }

        /// <summary>
        /// Codes of the server's publishing and template errors.
        /// </summary>
        public static class Keys
        {
            public const int CompilerDidNotFindResultAssembly = WFErr.CompilerDidNotFindResultAssembly;
            public const int WorkflowSourceNotValid = WFErr.XmlReadError;
            public const int WorkflowRequiresName = WFErr.ErrorSavingCanvas_NameBad;
            public const int WorkflowTemplateUnique = WFErr.DuplicateName;
        }

        /// <summary>
        /// Codes of the designer's publishing errors.
        /// </summary>
        public static class WerResources
        {
            public const int ID411_PUBLISH_FAILED_WITH_EX = WFErr.PublishingError;
            public const int ID696_INVALIDOPERATION_INVALID_BP_CONNECTIONPROFILE = WFErr.NoBPProfileSpecified;
        }

        /// <summary>
        /// Codes of the activities' messages about services, entries, certificates and steps.
        /// </summary>
        public static class Messages
        {
            public const int NotAvailableOnServer = WFErr.ServiceMissing;
        }

        public static class Workflow
        {
            public const int GenericError_CrtFormat_ServiceNotFound = WFErr.ServiceMissing;
        }

        public static class Id
        {
            /// <summary>
            /// Shares SourceEntryIsNotDocument with TaskMsg.ObjectIdRepresentsAFolder.
            /// </summary>
            public const int UnexpectedEntryTypeWarning = WFErr.SourceEntryIsNotDocument;
            public const int CannotExportCertificateNotSetting = WFErr.CertificateDoesNotHavePrivateKey;
            public const int CannotFindCertificateInStore = WFErr.CertificateWasNotFoundInStore;
        }

        public static class StringId
        {
            /// <summary>
            /// Shares its code with InputError_Parameter_Required.
            /// </summary>
            public const int NoSteps = WFErr.StepReferenceWasEmptyAndCouldNotBeClosed;
        }

        #endregion codes under the names their callers give them

        #region private constro

        /// <summary>
        /// Private, so the only instance is the one Instance creates.
        /// </summary>
        WER()
        {
        }

        /// <summary>
        /// This code is used both in the formatted message and as the assembly code given to
        /// ObnevioException.
        /// </summary>
        private const string assemblyCode = "WF";

        static WER instance;
        /// <summary>
        /// Created lazily on first read; its only use in this class is as the target object for
        /// FieldInfo.GetValue, which ignores the target when reading static fields.
        /// </summary>
        private static WER Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WER();
                }
                return instance;
            }
        }

        /// <summary>
        /// AppendErrorCode supplies this resource format with four arguments in order: the message,
        /// the type number, the assembly code and the four-digit error code.
        /// </summary>
        private static string ErrorFormatString
        {
            get { return WorkflowErrors.ErrorFormatString; }
        }

        /// <summary>
        /// Text shown in place of a null value in messages and postfixes.
        /// </summary>
        private static string NullToString
        {
            get { return WorkflowErrors.Null; }
        }

        #endregion private const

        #region utility methods

        /// <summary>
        /// Within this class, calls passing two ints bind to this overload and not to the public
        /// one, because int to int is a better conversion than int to object. A call with no extra
        /// arguments passes an empty args array, not null.
        /// </summary>
        private static string FormatErrorMessage(int type, int errorCode, params object[] args)
        {
            return AppendErrorCode(GetErrorMessage(errorCode, args), type, errorCode);
        }

        ///<summary>
        /// Formats the error message from an error code and replaceable text
        ///</summary>
        ///<param name="errorCode">The error code to use</param>
        ///<param name="args">The replaceable text</param>
        ///<returns>the formatted error message</returns>
        ///<exclude/>
        public static string GetErrorMessage(int errorCode, params object[] args)
        {

            // Kept as the result when no WFErr constant has the requested value.
            string message = WorkflowErrors.DefaultError;
            // Includes non-public fields, but the check below accepts only public int constants.
            FieldInfo[] fields = typeof(WFErr).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (FieldInfo field in fields)
            {
                // IsLiteral limits the match to const fields. The loop stops at the first field
                // whose value equals errorCode.
                if (field.FieldType == typeof(int) && field.IsLiteral && field.IsPublic && (int)field.GetValue(Instance) == errorCode)
                {
                    try
                    {
                        // The constant's name is the resource key: a code equal to
                        // WFErr.FileNotFound is looked up under "FileNotFound".
                        message = WorkflowErrors.ResourceManager.GetString(field.Name);
                    }
                    catch
                    {
                        // Any failure in the resource lookup falls back to the default text, never
                        // to the key name.
                        message = WorkflowErrors.DefaultError;
                    }
                    break;
                }
            }

            // Callers with no arguments still reach this branch with an empty array, so
            // string.Format runs anyway. A message containing placeholders then throws, and the
            // catch keeps it unformatted.
            if (args != null)
            {
                try
                {
                    // If formatting fails because of too few arguments or bad braces, message
                    // keeps the resolved but unformatted text.
                    message = string.Format(message, args);
                }

                // Catch all exceptions. 
                catch
                {
                }
            }
            return message;
        }

        private static string AppendErrorCode(string message, int type, int errorCode)
        {
            // "D4" pads to at least four digits without truncating: code 7 becomes "0007", and
            // 12345 stays "12345".
            return string.Format(ErrorFormatString, message, type, assemblyCode, errorCode.ToString("D4"));
        }

        #endregion utility methods

        #region helper methods for generating error messages

        /// <summary>
        /// Pairs the arguments as key=value entries separated by commas inside brackets. For ("Id",
        /// 5, "Name", "x") it produces "[Id=5,Name=x]". An odd count leaves a final key without a
        /// value, so ("a", "b", "c") gives "[a=b,c]". A null or empty array gives an empty string.
        /// </summary>
        public static string GeneratePostFix(params object[] args)
        {
            StringBuilder postfix = new StringBuilder();
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // The opening bracket is written only when there is at least one argument,
                    // which is what makes the length check below add the closing bracket.
                    if (i == 0)
                    {
                        postfix.Append("[");
                    }

                    postfix.Append(ToString(args[i]));

                    if (i != args.Length - 1)
                    {
                        // Even positions (0, 2, …) are keys and are followed by "="; odd positions
                        // are values and are followed by ",". Nothing follows the last item.
                        if ((i % 2) == 0)
                        {
                            postfix.Append("=");
                        }
                        else
                        {
                            postfix.Append(",");
                        }
                    }
                }

                // The builder is non-empty exactly when "[" was appended, so an empty array never
                // gets a lone "]".
                if (postfix.Length > 0)
                {
                    postfix.Append("]");
                }
            }

            return postfix.ToString();
        }

        /// <summary>
        /// Converts an argument to message text: null becomes the Null resource text, strings and
        /// enum names are used directly, and any other object uses its display name when
        /// AttributeHelper yields one, or ToString otherwise.
        /// </summary>
        public static string ToString(object item)
        {
            if (item == null)
            {
                return WorkflowErrors.Null;
            }
            else if (item is string)
            {
                return ((string)item);
            }
            else if (item is Enum)
            {
                return item.ToString();
            }
            else
            {
                string displayName = string.Empty;

                try
                {
                    displayName = AttributeHelper.GetDisplayName(item);
                }
                catch (Exception exception)
                {
                    // A failed display-name lookup is only reported for diagnostics; the value
                    // still falls back to ToString.
                    ExceptionHandler.DiagnosticException(exception);
                }

                if(string.IsNullOrEmpty(displayName))
                {
                    return item.ToString();
                }
                else
                {
                    return displayName;
                }
            }
        }

        #endregion helper methods for generating error messages

        #region helper methods for processing exceptions

        static string GenerateTrace(Exception exception)
        {
            // The limit counts characters, not bytes: 0x4000 is 16384.
            const int TRACE_SIZE = 0x4000; // 16 KB
            StringBuilder traceBuilder = new StringBuilder();
            // A trace stored under "ActualTrace" in Data is written ahead of the exception chain.
            if (exception.Data.Contains("ActualTrace"))
            {
                traceBuilder.AppendLine((string)exception.Data["ActualTrace"]);
            }
            // Walks the InnerException chain outermost first, with a blank line between entries.
            // It stops starting new entries once 16384 characters are reached, but the last entry
            // appended can push the builder past the limit.
            while (exception != null && traceBuilder.Length < TRACE_SIZE)
            {
                traceBuilder.AppendLine(exception.ToString());
                exception = exception.InnerException;
                if (exception != null)
                {
                    traceBuilder.AppendLine();
                }
            }
            // Cuts the text to at most 16384 characters, so a long final entry is truncated
            // mid-text.
            int MaxLength = Math.Min(traceBuilder.Length, TRACE_SIZE);
            return traceBuilder.ToString(0,MaxLength);
        }

        /// <summary>
        /// Returns the "Description" entry from Data, cut to 4096 characters. It returns an empty
        /// string when there is no entry and null when the entry is null.
        /// </summary>
        static string GenerateDescription(Exception exception)
        {
            const int DescLength = 4096;
            string description = string.Empty;
            if (exception.Data.Contains("Description"))
            {
                description = (string)exception.Data["Description"];
            }
            if (description != null && description.Length > DescLength)
            {
                description = description.Substring(0, DescLength);
            }
            return description;
        }

        /// <summary>
        /// Returns -1 when Data has no "ErrorCode" entry or the entry is not a boxed int. Of the
        /// builders in this class, only NewArgumentNullException writes this entry.
        /// </summary>
        static int GetErrorNumber(Exception exception)
        {
            if (exception.Data.Contains("ErrorCode") && exception.Data["ErrorCode"] is int)
            {
                return (int)exception.Data["ErrorCode"];
            }

            return -1;
        }

        ///<summary>
        ///Create a workflow error based on the exception provided
        ///</summary>
        ///<param name="exception">The exception</param>
        ///<returns>a workflow error object</returns>
        ///<exclude/>
        public static WorkflowError CreateWorkflowError(Exception exception)
        {
            // Copies the exception's type name, message and HelpLink. Trace, error number and
            // description come from the helpers above, which read Data entries the builders may
            // have set.
            WorkflowError error = new WorkflowError
            {
                ExceptionType = exception.GetType().FullName,
                Message = exception.Message,
                Trace = GenerateTrace(exception),
                HelpLink = exception.HelpLink,
                ErrorNumber = GetErrorNumber(exception),
                Description = GenerateDescription(exception)
            };

            return error;
        }

        ///<summary>
        ///Generate a workflow fault based on the exception provided
        ///</summary>
        ///<param name="exception">The exception</param>
        ///<param name="faultCode">The fault code to use</param>
        ///<returns>a workflow fault object</returns>
        ///<exclude/>
        public static WorkflowFault GenerateWorkflowFault(Exception exception, FaultCode faultCode)
        {
            // The fault wraps the same WorkflowError that CreateWorkflowError builds, together
            // with the fault code the caller chose.
            WorkflowError error = CreateWorkflowError(exception);
            return new WorkflowFault(error, faultCode);
        }

        public static string FormatTrackingMessage(int errorCode)
        {
            // Tracking messages carry the ActivityExecutionException type number, 10, so they can
            // be told apart from generic errors (type 0).
            return FormatErrorMessage((int)ErrorType.ActivityExecutionException, errorCode);
        }

        public static string FormatTrackingMessage(int errorCode, params object[] args)
        {
            
            return FormatErrorMessage((int)ErrorType.ActivityExecutionException, errorCode, args);
        }

        /// <summary>
        /// Public entry point that always uses the Generic type (0). Callers outside the class that
        /// pass two ints reach this overload, with the second int used as a format argument.
        /// </summary>
        public static string FormatErrorMessage(int errorCode, params object[] args)
        {
            return FormatErrorMessage((int)ErrorType.Generic, errorCode, args);
        }

        #endregion helper methods for processing exceptions

        #region Exception builders

        ///<exclude/>
        public static Exception NewInvalidOperationException()
        {
            try
            {
                // Passing true asks for file and line information. Frame 0 is this method, so
                // frame 1 is the method that called it.
                StackTrace stackTrace = new StackTrace(true);
                if(stackTrace.FrameCount > 1)
                {
                    StackFrame frame = stackTrace.GetFrame(1);
                    MethodBase method = frame.GetMethod();
                    // Returns 0 when no line information is available.
                    int linenumber = frame.GetFileLineNumber();
                    // The message names the caller's type, method and line. Any exception here,
                    // for example from a null ReflectedType, falls through to the catch.
                    return new ObnevioException(FormatErrorMessage((int)ErrorType.InvalidOperation, WFErr.GenericInvalidOperationWithInfo, method.ReflectedType.Name, method.Name, linenumber));
                }
            }

            // Ignore all formatting errors.
            catch 
            {
            }

            // Any failure while reading the stack falls back to message 108. This path returns an
            // InvalidOperationException, while the path above returns a ObnevioException.
            return new InvalidOperationException(FormatErrorMessage((int)ErrorType.InvalidOperation, WFErr.GenericInvalidOperation));
        }

        ///<exclude/>
        public static Exception NewInvalidOperationException(int errorCode)
        {
            // Two null arguments bind to the overload taking an inner exception, since Exception
            // and object[] are more specific than object. That gives no inner exception and a null
            // args array.
            return NewInvalidOperationException(errorCode, null, null);
        }

        ///<exclude/>
        public static Exception NewInvalidOperationException(int errorCode, Exception inner, params object[] args)
        {
            Exception exception;
            // A null args array means no format arguments, so the message is formatted from the
            // code alone.
            if (args == null)
            {
                // The code and assembly code are also passed to ObnevioException separately from
                // the formatted text.
                exception = new ObnevioException(FormatErrorMessage((int)ErrorType.InvalidOperation, errorCode), errorCode, assemblyCode, inner);
            }
            else
            {
                exception = new ObnevioException(FormatErrorMessage((int)ErrorType.InvalidOperation, errorCode, args), errorCode, assemblyCode, inner);
            }

            // The HelpLink property provides a link to the help file associated with this exception.
            exception.HelpLink = String.Format("Error Code {0}", errorCode.ToString());

            return exception;
        }

        ///<exclude/>
        public static Exception NewInvalidOperationException(int errorCode, params object[] args)
        {
            // Same as the overload above but with no inner exception. A single array argument is
            // taken as the whole argument list.
            Exception exception;
            if (args == null)
            {
                exception = new ObnevioException(FormatErrorMessage((int)ErrorType.InvalidOperation, errorCode), errorCode, assemblyCode);
            }
            else
            {
                exception = new ObnevioException(FormatErrorMessage((int)ErrorType.InvalidOperation, errorCode, args), errorCode, assemblyCode);
            }

            // The HelpLink property provides a link to the help file associated with this exception.
            exception.HelpLink = String.Format("Error Code {0}", errorCode.ToString());

            return exception;
        }
        
        ///<exclude/>
        public static Exception NewInvalidOperationException(string message, params object[] args)
        {
            // Formats only when at least one argument is given, so a message containing literal
            // braces passes through unchanged when there are no arguments. Errors from
            // string.Format are not caught here.
            return new InvalidOperationException(args != null && args.Length > 0 ? string.Format(message, args) : message);
        }

        public static Exception NewException(int errorCode)
        {
            // These NewException overloads produce a plain System.Exception; the code appears only
            // inside the formatted message text, not in Data or HelpLink.
            return  new Exception(FormatErrorMessage((int)ErrorType.Generic, errorCode));
        }

        ///<exclude/>
        public static Exception NewException(int errorCode, Exception innerException)
        {
            return new Exception(FormatErrorMessage((int)ErrorType.Generic, errorCode), innerException);
        }

        ///<exclude/>
        public static Exception NewException(int errorCode, params object[] args)
        {
            return new Exception(FormatErrorMessage((int)ErrorType.Generic, errorCode, args));
        }

        ///<exclude/>
        public static Exception NewException(int errorCode, Exception innerException, params object[] args)
        {
            return new Exception(FormatErrorMessage((int)ErrorType.Generic, errorCode, args), innerException);
        }

        ///<exclude/>
        public static Exception NewObjectDisposedException(string objectName)
        {
            // The object name is inserted into the message text instead of being passed as
            // ObjectDisposedException's objectName.
            return new ObjectDisposedException(FormatErrorMessage((int)ErrorType.ObjectDisposed, WFErr.ObjectDisposed, objectName));
        }

        ///<exclude/>
        public static Exception NewIndexOutOfRangeException(object index)
        {
            if (index == null)
            {
                // Replaces null so the message shows the Null resource text instead of an empty
                // placeholder.
                index = NullToString;
            }
            return new IndexOutOfRangeException(FormatErrorMessage((int)ErrorType.IndexOutOfRange, WFErr.IndexOutOfRange, index));
        }

        ///<exclude/>
        public static Exception NewKeyNotFoundException(object key)
        {
            if (key == null)
            {
                // Same null substitution as for the index, so a null key shows the Null text.
                key = NullToString;
            }
            return new System.Collections.Generic.KeyNotFoundException(FormatErrorMessage((int)ErrorType.KeyNotFound, WFErr.KeyNotFound, key));
        }

        ///<exclude/>
        public static Exception NewArgumentException(int errorCode, string param)
        {
            // The parameter name goes to ArgumentException's paramName, not into the formatted
            // text.
            return new ArgumentException(FormatErrorMessage((int)ErrorType.Argument, errorCode), param);
        }

        ///<exclude/>
        public static Exception NewArgumentException(int errorCode, string param, params object[] args)
        {
            return new ArgumentException(FormatErrorMessage((int)ErrorType.Argument, errorCode, args), param);
        }

        ///<exclude/>
        public static Exception NewArgumentExceptionWithValue(int errorCode, string param, object value)
        {
            string message = FormatErrorMessage((int)ErrorType.Argument, errorCode);
            // Appends the offending value in brackets, for example "<message> [42]". A null value
            // gives "[]" because string.Format writes null as empty.
            message = string.Format("{0} [{1}]", message, value);
            return new ArgumentException(message, param);
        }

        ///<exclude/>
        public static Exception NewArgumentExceptionWithValue(int errorCode, string param, object value, params object[] args)
        {
            string message = FormatErrorMessage((int)ErrorType.Argument, errorCode, args);
            message = string.Format("{0} [{1}]", message, value);
            return new ArgumentException(message, param);
        }

        ///<exclude/>
        public static Exception NewArgumentOutOfRangeException(string arg)
        {
            // A null literal binds to the (string, string) overload, as string is more specific
            // than object, so the default range message is used.
            return NewArgumentOutOfRangeException(arg, null);
        }

        ///<exclude/>
        public static Exception NewArgumentOutOfRangeException(string arg, string rangeMessage)
        {
            // A null or empty rangeMessage selects the ArgumentOutOfRangeDefault text with the
            // argument name filled in; any other text is used as given, without a code.
            if (String.IsNullOrEmpty(rangeMessage))
            {
                return new ArgumentOutOfRangeException(arg, FormatErrorMessage((int)ErrorType.Argument, WFErr.ArgumentOutOfRangeDefault, arg));
            }
            else
            {
                return new ArgumentOutOfRangeException(arg, rangeMessage);
            }
        }

        ///<exclude/>
        public static Exception NewArgumentOutOfRangeException(string arg, object value)
        {
            return NewArgumentOutOfRangeException(arg, value, null);
        }

        ///<exclude/>
        public static Exception NewArgumentOutOfRangeException(string arg, object value, string rangeMessage)
        {
            if (String.IsNullOrEmpty(rangeMessage))
            {
                // Same choice as above, but the actual value is also stored on the exception.
                return new ArgumentOutOfRangeException(arg, value, FormatErrorMessage((int)ErrorType.Argument, WFErr.ArgumentOutOfRangeDefault, arg));
            }
            else
            {
                return new ArgumentOutOfRangeException(arg, value, rangeMessage);
            }
        }

        ///<exclude/>
        public static Exception NewArgumentOutOfRangeException(string arg, object value, object minValue, object maxValue)
        {
            // Builds "min - max", for example "1 - 10", as the message, with no error code
            // attached.
            string messageRange = string.Format("{0} - {1}", minValue, maxValue);
            return new ArgumentOutOfRangeException(arg, value, messageRange);
        }

        ///<exclude/>
        public static Exception NewArgumentNullException(string param)
        {
            ArgumentNullException exception = new ArgumentNullException(param, FormatErrorMessage((int)ErrorType.Argument, WFErr.ArgumentNull, param));
            // Stores the code so GetErrorNumber can report it in a WorkflowError; the other
            // builders leave ErrorNumber at -1.
            exception.Data["ErrorCode"] = WFErr.ArgumentNull;
            return exception;
        }

        ///<exclude/>
        public static Exception NewNotSupportedException()
        {
            return new NotSupportedException(FormatErrorMessage((int)ErrorType.NotSupported, WFErr.NotSupported));
        }

        ///<exclude/>
        public static Exception NewNotImplementedException()
        {
            return new NotSupportedException(FormatErrorMessage((int)ErrorType.NotImplemented, WFErr.NotImplemented));
        }

        ///<exclude/>
        public static Exception NewMiteNixException(int errorCode)
        {
            // The NewMiteNixException overloads mirror NewException but tag the message with type
            // number 9.
            return new Exception(FormatErrorMessage((int)ErrorType.MiteNixException, errorCode));
        }

        ///<exclude/>
        public static Exception NewMiteNixException(int errorCode, Exception innerException)
        {
            return new Exception(FormatErrorMessage((int)ErrorType.MiteNixException, errorCode), innerException);
        }

        ///<exclude/>
        public static Exception NewMiteNixException(int errorCode, params object[] args)
        {
            return new Exception(FormatErrorMessage((int)ErrorType.MiteNixException, errorCode, args));
        }

        ///<exclude/>
        public static Exception NewMiteNixException(int errorCode, Exception innerException, params object[] args)
        {
            return new Exception(FormatErrorMessage((int)ErrorType.MiteNixException, errorCode, args), innerException);
        }

        ///<exclude/>
        public static Exception NewObjectNotFound(params object[] args)
        {
            // The postfix becomes the single format argument of the ObjectNotFound message, for
            // example "[Id=5]".
            string postfix = GeneratePostFix(args);
            Exception exception = NewInvalidOperationException(WFErr.ObjectNotFound, postfix);
            // The raw postfix is also kept in Data, and the fault code lets
            // GenerateGenericWorkflowFault pick ObjectNotFound without inspecting the message.
            exception.Data["Postfix"] = postfix;          
            exception.Data["FaultCode"] = FaultCode.ObjectNotFound;
            return exception;
        }

        ///<exclude/>
        public static void SetFaultCode(Exception exception, FaultCode faultCode)
        {
            // Overwrites any earlier fault code; GenerateGenericWorkflowFault reads it back.
            exception.Data["FaultCode"] = faultCode;
        }

        ///<exclude/>
        public static WorkflowFault GenerateGenericWorkflowFault(Exception exception)
        {
            // Uses the stored fault code only when it is a FaultCode value. A missing entry or a
            // value of any other type yields FaultCode.Unknown.
            if (exception.Data.Contains("FaultCode"))
            {
                object tempCode = exception.Data["FaultCode"];
                if (tempCode is FaultCode)
                {
                    return GenerateWorkflowFault(exception, (FaultCode)tempCode);
                }
            }

            return GenerateWorkflowFault(exception, FaultCode.Unknown);
        }

        ///<exclude/>
        public static WorkflowFault GenerateGenericWorkflowFault(Exception exception, FaultCode defaultCode)
        {
            // Same lookup as above, but the caller's default replaces Unknown.
            if (exception.Data.Contains("FaultCode"))
            {
                object tempCode = exception.Data["FaultCode"];
                if (tempCode is FaultCode)
                {
                    return GenerateWorkflowFault(exception, (FaultCode)tempCode);
                }
            }

            return GenerateWorkflowFault(exception, defaultCode);
        }        

        ///<exclude/>
        public static Exception NewAccessDeniedException(string principal, int errorCode)
        {
            Exception exception = null;

            if (string.IsNullOrEmpty(principal))
            {
                // Without a principal, the message is formatted from the code alone, with no
                // arguments.
                exception = NewInvalidOperationException(errorCode);
            }
            else
            {
                // A string argument binds to the params overload without an inner exception, so
                // the principal becomes the only format argument.
                exception = NewInvalidOperationException(errorCode, principal);
            }

            // Marks the exception so GenerateGenericWorkflowFault reports AccessDenied.
            exception.Data["FaultCode"] = FaultCode.AccessDenied;
            return exception;
        }

        ///<exclude/>
        public static Exception NewAccessDeniedException(string principal, int errorCode, Exception innerException)
        {
            Exception exception = null;

            if (string.IsNullOrEmpty(principal))
            {
                // Binds to the overload taking an inner exception, with an empty args array. This
                // still attempts formatting, which fails harmlessly if the text has placeholders.
                exception = NewInvalidOperationException(errorCode, innerException);
            }
            else
            {
                exception = NewInvalidOperationException(errorCode, innerException, principal);
            }

            exception.Data["FaultCode"] = FaultCode.AccessDenied;
            return exception;
        }

        ///<exclude/>
        public static Exception NewNotSupportedException(int errorCode, params object[] args)
        {
            // Unlike the parameterless overload, this one uses the caller's code and arguments.
            return new NotSupportedException(FormatErrorMessage((int)ErrorType.NotSupported, errorCode, args));
        }

        ///<exclude/>
        public static Exception NewNotSupportedException(string message, params object[] args)
        {
            try
            {
                // Formats only with at least one argument; a format failure leaves the raw
                // message.
                if (args != null && args.Length > 0)
                {
                    message = string.Format(message, args);
                }

            }
            catch 
            {
            }

            return new NotSupportedException(message);
        }

        ///<exclude/>
        public static string GetValidationError(int errorCode)
        {
            // Returns the message string instead of an exception, tagged with the Validation type
            // number, 11.
            return FormatErrorMessage((int)ErrorType.Validation, errorCode);
        }

        ///<exclude/>
        public static string GetValidationError(int errorCode, params object[] args)
        {
            return FormatErrorMessage((int)ErrorType.Validation, errorCode, args);
        }

        ///<exclude/>
        public static Exception NewFileNotFoundException(string fileName)
        {
            // The file, path and directory builders use the Windows type number, 2, and put the
            // name only in the message text.
            return new FileNotFoundException(FormatErrorMessage((int)ErrorType.Windows, WFErr.FileNotFound, fileName));
        }

        ///<exclude/>
        public static Exception NewPathTooLongException(string path)
        {
            return new PathTooLongException(FormatErrorMessage((int)ErrorType.Windows, WFErr.PathTooLong, path));
        }

        ///<exclude/>
        public static Exception NewDirectoryNotFoundException(string dirName)
        {
            return new DirectoryNotFoundException(FormatErrorMessage((int)ErrorType.Windows, WFErr.DirectoryNotFound, dirName));
        }

        #endregion Exception builders
    }
}
