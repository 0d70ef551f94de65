using System;

namespace Obnevio
{
    /// <summary>Carries one value with an event.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>Tells the handlers that a value changed from OldValue to NewValue.</summary>
    public class ChangedEventArgs<T> : EventArgs
    {
        public ChangedEventArgs(T oldValue, T newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }

    /// <summary>
    /// Asks the handlers for a value; a handler that gives one sets Value and Handled. UserData
    /// carries what the handlers need to know (for example the current value).
    /// </summary>
    public class RequestEventArgs<T> : EventArgs
    {
        public RequestEventArgs()
        {
        }

        public RequestEventArgs(T value, object userData)
        {
            this.Value = value;
            this.UserData = userData;
        }

        public T Value { get; set; }

        public bool Handled { get; set; }

        public object UserData { get; private set; }
    }

    /// <summary>A request whose user data has a known type.</summary>
    public class RequestEventArgs<T, TUserData> : RequestEventArgs<T>
    {
        public RequestEventArgs(T value, TUserData userData)
            : base(value, userData)
        {
        }

        public new TUserData UserData
        {
            get { return (TUserData)base.UserData; }
        }
    }

    /// <summary>A cancelable event about one value.</summary>
    public class CancelEventArgs<T> : System.ComponentModel.CancelEventArgs
    {
        public CancelEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>An event whose handlers may cancel what is about to happen to the value.</summary>
    public delegate void CancelEventHandler<T>(object sender, CancelEventArgs<T> e);

    /// <summary>Carries one string with an event.</summary>
    public class StringArgs : EventArgs
    {
        public StringArgs(string stringData)
        {
            this.StringData = stringData;
        }

        public string StringData { get; private set; }
    }

    /// <summary>Handles an error being reported.</summary>
    public delegate void ErrorHandler(object source, ErrorEventArgs args);

    /// <summary>An error being reported: its message, its id and whether the UI has shown it already.</summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string message, int errorId, bool reportedInUI)
        {
            this.Message = message;
            this.ErrorId = errorId;
            this.ReportedInUI = reportedInUI;
        }

        public string Message { get; private set; }

        public int ErrorId { get; private set; }

        public bool ReportedInUI { get; private set; }
    }
}
