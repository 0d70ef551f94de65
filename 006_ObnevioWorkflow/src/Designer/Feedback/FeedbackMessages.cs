// The message and data contracts of the maker's feedback web service, as the client (WFFeedbackServiceSoapClient,
// SubmitThread) calls them. The service is not part of this build; the client has no endpoint configured, so nothing is sent.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Obnevio.Workflow.Designer.Feedback
{
    /// <summary>
    /// With IsWrapped false there is no extra wrapper, so the member named after the operation,
    /// SubmitFeedback, is the one element of the SOAP body; every request and response below
    /// follows this pattern.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    internal class SubmitFeedbackRequest { [MessageBodyMember(Name = "SubmitFeedback", Namespace = "http://tempuri.org/", Order = 0)] public SubmitFeedbackRequestBody Body; }

    /// <summary>
    /// EmitDefaultValue false leaves a null input out of the message instead of sending it as a nil
    /// element.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    internal class SubmitFeedbackRequestBody { [DataMember(EmitDefaultValue = false, Order = 0)] public FeedbackInput input; }

    /// <summary>
    /// An empty response, so the call returns nothing that the client reads.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    internal class SubmitFeedbackResponse { }

    [MessageContract(IsWrapped = false)]
    internal class TestFeedbackRequest { [MessageBodyMember(Name = "TestFeedback", Namespace = "http://tempuri.org/", Order = 0)] public TestFeedbackRequestBody Body; }

    [DataContract(Namespace = "http://tempuri.org/")]
    internal class TestFeedbackRequestBody
    {
        /// <summary>
        /// Order fixes the element order as comments, name, company, email, and any of them left
        /// null is omitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string comments;
        [DataMember(EmitDefaultValue = false, Order = 1)] public string name;
        [DataMember(EmitDefaultValue = false, Order = 2)] public string company;
        [DataMember(EmitDefaultValue = false, Order = 3)] public string email;
    }

    [MessageContract(IsWrapped = false)]
    internal class TestFeedbackResponse { }

    [MessageContract(IsWrapped = false)]
    internal class SubmitCommandFeedbackRequest { [MessageBodyMember(Name = "SubmitCommandFeedback", Namespace = "http://tempuri.org/", Order = 0)] public SubmitCommandFeedbackRequestBody Body; }

    [DataContract(Namespace = "http://tempuri.org/")]
    internal class SubmitCommandFeedbackRequestBody { [DataMember(EmitDefaultValue = false, Order = 0)] public UsageFeedback feedback; }

    [MessageContract(IsWrapped = false)]
    internal class SubmitCommandFeedbackResponse { }

    [MessageContract(IsWrapped = false)]
    internal class SubmitCompressedCommandFeedbackRequest { [MessageBodyMember(Name = "SubmitCompressedCommandFeedback", Namespace = "http://tempuri.org/", Order = 0)] public SubmitCompressedCommandFeedbackRequestBody Body; }

    [DataContract(Namespace = "http://tempuri.org/")]
    internal class SubmitCompressedCommandFeedbackRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)] public CompressedUsageFeedback feedback;
        /// <summary>
        /// Without EmitDefaultValue false, dataCompressed is always sent, false included, unlike
        /// the members that drop their defaults.
        /// </summary>
        [DataMember(Order = 1)] public bool dataCompressed;
    }

    [MessageContract(IsWrapped = false)]
    internal class SubmitCompressedCommandFeedbackResponse { }

    [MessageContract(IsWrapped = false)]
    internal class TestCommandFeedbackRequest { [MessageBodyMember(Name = "TestCommandFeedback", Namespace = "http://tempuri.org/", Order = 0)] public TestCommandFeedbackRequestBody Body; }

    [DataContract(Namespace = "http://tempuri.org/")]
    internal class TestCommandFeedbackRequestBody
    {
        /// <summary>
        /// Two optional strings, sent in this order and omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string click1;
        [DataMember(EmitDefaultValue = false, Order = 1)] public string click2;
    }

    [MessageContract(IsWrapped = false)]
    internal class TestCommandFeedbackResponse { }

    [MessageContract(IsWrapped = false)]
    internal class RequestStatusRequest { [MessageBodyMember(Name = "RequestStatus", Namespace = "http://tempuri.org/", Order = 0)] public RequestStatusRequestBody Body; }

    /// <summary>
    /// Has no members, so the request is only the RequestStatus element.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    internal class RequestStatusRequestBody { }

    [MessageContract(IsWrapped = false)]
    internal class RequestStatusResponse { [MessageBodyMember(Name = "RequestStatusResponse", Namespace = "http://tempuri.org/", Order = 0)] public RequestStatusResponseBody Body; }

    /// <summary>
    /// The service's answer; it is absent from the message when null and then reads back as null.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    internal class RequestStatusResponseBody { [DataMember(EmitDefaultValue = false, Order = 0)] public FeedbackStatus RequestStatusResult; }

    /// <summary>How much the service asks the designer to send.</summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    internal class FeedbackStatus { [DataMember] public FeedbackLevel CurrentFeedbackLevel { get; set; } }

    /// <summary>The commands a user ran, as text.</summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    internal class UsageFeedback
    {
        /// <summary>
        /// These members have no Order, so the serializer writes them alphabetically: Program,
        /// PropertyKeys, PropertyValues, UncompressedCommandClicks.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public string Program { get; set; }
        [DataMember(EmitDefaultValue = false)] public ArrayOfString PropertyKeys { get; set; }
        [DataMember(EmitDefaultValue = false)] public ArrayOfString PropertyValues { get; set; }
        [DataMember(EmitDefaultValue = false)] public ArrayOfString UncompressedCommandClicks { get; set; }
    }

    /// <summary>The commands a user ran, compressed (CommandClicks) or as text.</summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    internal class CompressedUsageFeedback : UsageFeedback
    {
        /// <summary>
        /// Base members are written before derived ones, so CommandClicks follows the four members
        /// of UsageFeedback; a null array is omitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public byte[] CommandClicks { get; set; }
    }

    internal class RequestStatusCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Passes only the error, the cancellation flag and the user state to the base; the results
        /// array is not kept, and the class offers no result property.
        /// </summary>
        public RequestStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
