/*
 * Formula evaluation error that carries structured context in Exception.Data. The main constructor
 * stores an error code and timestamp, and AddDataToError can add a function name, the input
 * expression or any other pairs later. The static factories join an error code's arguments into a
 * comma-separated message. GetMesage then assembles user-facing text from the stored code,
 * function name, expression and message using resource format strings. The Get* accessors read the
 * Data entries back and return an empty string when an entry is absent.
 */
using System;
using System.Linq;
using System.Text;

namespace Obnevio.Workflow.Activities.Formula.Parser
{
    public sealed class FormulaException : ActivityException
    {
        public FormulaException(FormulaErrorCode errorCode, string message, Exception error) : base(message, error)
        {
            // Any failure while storing these entries is swallowed, so construction itself never
            // fails because of them.
            try
            {
                Data[LogKey.Error] = errorCode;
                Data[LogKey.Date] = DateTime.Now;
            }
            catch (Exception) { };
        }
        /// <summary>
        /// Stores no error code, so GetErrorCode returns an empty string for exceptions built this
        /// way.
        /// </summary>
        public FormulaException(string message, Exception error) : base(message, error) { }

        /// <summary>
        /// Each factory pairs a fixed error code with its arguments; for example,
        /// NewDivByZeroException(5m) gives code DivideByZero and message "5".
        /// </summary>
        public static FormulaException NewDivByZeroException(double numerator) { return NewException(FormulaErrorCode.DivideByZero, numerator); }
        public static FormulaException NewDivByZeroException(decimal numerator) { return NewException(FormulaErrorCode.DivideByZero, numerator); }
        public static FormulaException NewDivByZeroException() { return NewException(FormulaErrorCode.DivideByZero2); }
        public static FormulaException NewArgCountException(string functionName) { return NewException(FormulaErrorCode.InvalidArgumentCount, functionName); }
        public static FormulaException NewArgCountException() { return NewException(FormulaErrorCode.InvalidArgumentCount2); }
        public static FormulaException NewInvalidNumException(string value) { return NewException(FormulaErrorCode.InvalidNumericValue, value); }
        public static FormulaException NewInvalidIntException(string value) { return NewException(FormulaErrorCode.InvalidIntegerValue, value); }
        public static FormulaException NewInvalidDateException(string value) { return NewException(FormulaErrorCode.InvalidDateValue, value); }
        public static FormulaException NewInvalidParameterValueException() { return NewException(FormulaErrorCode.InvalidParameterValue); }
        public static FormulaException NewInvalidDatesComparison() { return NewException(FormulaErrorCode.InvalidDatesComparison); }
        public static FormulaException NewInvalidParameterValueException(string msg) { return NewException(FormulaErrorCode.InvalidParameterValue, msg); }
        public static FormulaException NewInvalidLogicalValueException(string value) { return NewException(FormulaErrorCode.InvalidLogicalValue, value); }
        public static FormulaException NewIndexOutOfRangeException(int index) { return NewException(FormulaErrorCode.IndexOutOfRange, index); }
        /// <summary>
        /// The arguments are joined with ", ", so ("SUM", 3) becomes "SUM, 3", and no arguments
        /// give an empty message.
        /// </summary>
        public static FormulaException NewException(FormulaErrorCode errorCode, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < args.Length; i ++)
            {
                var arg = args[i];
                sb.Append(arg);
                if (i < args.Length - 1)
                {
                    sb.Append(", ");
                }
            }
            return new FormulaException(errorCode, sb.ToString(), null);
        }
        /// <summary>
        /// Wraps an existing exception as the inner error, with no error code stored.
        /// </summary>
        public static FormulaException NewException(Exception ex, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ex.Message);
            sb.Append(", ");
            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                sb.Append(arg);
                if (i < args.Length - 1)
                {
                    sb.Append(", ");
                }
            }
            // Trimming removes the separator left when there are no arguments: a message "Bad"
            // becomes "Bad, ", then "Bad,", then "Bad".
            return new FormulaException(sb.ToString().Trim().TrimEnd(','), ex);
        }

        /// <summary>
        /// Each part is added only when it is non-blank, in the order code, function name,
        /// expression, message; with nothing set, the result is empty.
        /// </summary>
        public static String GetMesage(FormulaException ex)
        {
            var errorCode = ex.GetErrorCode();
            var functionName = ex.GetFunctionName();
            var expression = ex.GetInputExpression();
            var additionalInfo = String.Empty;
            if (!string.IsNullOrWhiteSpace(errorCode))
            {
                additionalInfo = string.Format(ActivityWarnings.Formula_For_ErrorCode, errorCode);
            }
            if (!string.IsNullOrWhiteSpace(functionName))
            {
                additionalInfo += string.Format(ActivityWarnings.Formula_In_Function, functionName);
            }
            if (!string.IsNullOrWhiteSpace(expression))
            {
                additionalInfo += string.Format(ActivityWarnings.Formula_In_Expression, expression);
            }
            if (!string.IsNullOrWhiteSpace(ex.Message))
            {
                additionalInfo += string.Format(ActivityWarnings.Formula_For_Message, ex.Message);
            }
            return additionalInfo;
        }

        /// <summary>
        /// Reads the arguments as key and value pairs and overwrites any existing entry; a trailing
        /// unpaired argument is ignored, and returning this allows chaining after a factory call.
        /// </summary>
        public FormulaException AddDataToError(params Object[] exceptionData)
        {
            for (int i = 0; i + 1 < exceptionData.Count(); i+=2)
            {
                var exceptionKey = exceptionData[i];
                var exceptionVal = exceptionData[i + 1];
                Data[exceptionKey] = exceptionVal;
            }
            return this;
        }

        public String GetErrorCode()
        {
            if (Data.Contains(LogKey.Error))
            {
                // The stored value must be a FormulaErrorCode; its display name, not its numeric
                // value, is returned.
                return AttributeHelper.GetEnumDisplayName((FormulaErrorCode)Data[LogKey.Error]);
            }
            return String.Empty;
        }

        public String GetFunctionName()
        {
            if (Data.Contains(LogKey.FunctionName))
            {
                // Values added under this key, and under the input-expression key, must be
                // strings, or the cast throws.
                return (string)Data[LogKey.FunctionName];
            }
            return String.Empty;
        }

        public String GetInputExpression()
        {
            if (Data.Contains(LogKey.InputExpression))
            {
                return (string)Data[LogKey.InputExpression];
            }
            return String.Empty;
        }
    }
}
