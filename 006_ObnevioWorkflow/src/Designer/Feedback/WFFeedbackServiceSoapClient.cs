namespace Obnevio.Workflow.Designer.Feedback {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class WFFeedbackServiceSoapClient : System.ServiceModel.ClientBase<WFFeedbackServiceSoap>, WFFeedbackServiceSoap {
        
        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.BeginOperationDelegate onBeginSubmitFeedbackDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.EndOperationDelegate onEndSubmitFeedbackDelegate;

        private System.Threading.SendOrPostCallback onSubmitFeedbackCompletedDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.BeginOperationDelegate onBeginTestFeedbackDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.EndOperationDelegate onEndTestFeedbackDelegate;

        private System.Threading.SendOrPostCallback onTestFeedbackCompletedDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.BeginOperationDelegate onBeginSubmitCommandFeedbackDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.EndOperationDelegate onEndSubmitCommandFeedbackDelegate;

        private System.Threading.SendOrPostCallback onSubmitCommandFeedbackCompletedDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.BeginOperationDelegate onBeginSubmitCompressedCommandFeedbackDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.EndOperationDelegate onEndSubmitCompressedCommandFeedbackDelegate;

        private System.Threading.SendOrPostCallback onSubmitCompressedCommandFeedbackCompletedDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.BeginOperationDelegate onBeginTestCommandFeedbackDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.EndOperationDelegate onEndTestCommandFeedbackDelegate;

        private System.Threading.SendOrPostCallback onTestCommandFeedbackCompletedDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.BeginOperationDelegate onBeginRequestStatusDelegate;

        private System.ServiceModel.ClientBase<WFFeedbackServiceSoap>.EndOperationDelegate onEndRequestStatusDelegate;

        private System.Threading.SendOrPostCallback onRequestStatusCompletedDelegate;

        public WFFeedbackServiceSoapClient() {
        }

        public WFFeedbackServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public WFFeedbackServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public WFFeedbackServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public WFFeedbackServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SubmitFeedbackCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> TestFeedbackCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SubmitCommandFeedbackCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> SubmitCompressedCommandFeedbackCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> TestCommandFeedbackCompleted;

        public event System.EventHandler<RequestStatusCompletedEventArgs> RequestStatusCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitFeedbackResponse WFFeedbackServiceSoap.SubmitFeedback(SubmitFeedbackRequest request) {
            return base.Channel.SubmitFeedback(request);
        }

        public void SubmitFeedback(FeedbackInput input) {
            SubmitFeedbackRequest inValue = new SubmitFeedbackRequest();
            inValue.Body = new SubmitFeedbackRequestBody();
            inValue.Body.input = input;
            SubmitFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).SubmitFeedback(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult WFFeedbackServiceSoap.BeginSubmitFeedback(SubmitFeedbackRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubmitFeedback(request, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubmitFeedback(FeedbackInput input, System.AsyncCallback callback, object asyncState) {
            SubmitFeedbackRequest inValue = new SubmitFeedbackRequest();
            inValue.Body = new SubmitFeedbackRequestBody();
            inValue.Body.input = input;
            return ((WFFeedbackServiceSoap)(this)).BeginSubmitFeedback(inValue, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitFeedbackResponse WFFeedbackServiceSoap.EndSubmitFeedback(System.IAsyncResult result) {
            return base.Channel.EndSubmitFeedback(result);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSubmitFeedback(System.IAsyncResult result) {
            SubmitFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).EndSubmitFeedback(result);
        }

        private System.IAsyncResult OnBeginSubmitFeedback(object[] inValues, System.AsyncCallback callback, object asyncState) {
            FeedbackInput input = ((FeedbackInput)(inValues[0]));
            return this.BeginSubmitFeedback(input, callback, asyncState);
        }

        private object[] OnEndSubmitFeedback(System.IAsyncResult result) {
            this.EndSubmitFeedback(result);
            return null;
        }

        private void OnSubmitFeedbackCompleted(object state) {
            if ((this.SubmitFeedbackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SubmitFeedbackCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SubmitFeedbackAsync(FeedbackInput input) {
            this.SubmitFeedbackAsync(input, null);
        }

        public void SubmitFeedbackAsync(FeedbackInput input, object userState) {
            if ((this.onBeginSubmitFeedbackDelegate == null)) {
                this.onBeginSubmitFeedbackDelegate = new BeginOperationDelegate(this.OnBeginSubmitFeedback);
            }
            if ((this.onEndSubmitFeedbackDelegate == null)) {
                this.onEndSubmitFeedbackDelegate = new EndOperationDelegate(this.OnEndSubmitFeedback);
            }
            if ((this.onSubmitFeedbackCompletedDelegate == null)) {
                this.onSubmitFeedbackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubmitFeedbackCompleted);
            }
            base.InvokeAsync(this.onBeginSubmitFeedbackDelegate, new object[] {
                        input}, this.onEndSubmitFeedbackDelegate, this.onSubmitFeedbackCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TestFeedbackResponse WFFeedbackServiceSoap.TestFeedback(TestFeedbackRequest request) {
            return base.Channel.TestFeedback(request);
        }

        public void TestFeedback(string comments, string name, string company, string email) {
            TestFeedbackRequest inValue = new TestFeedbackRequest();
            inValue.Body = new TestFeedbackRequestBody();
            inValue.Body.comments = comments;
            inValue.Body.name = name;
            inValue.Body.company = company;
            inValue.Body.email = email;
            TestFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).TestFeedback(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult WFFeedbackServiceSoap.BeginTestFeedback(TestFeedbackRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginTestFeedback(request, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginTestFeedback(string comments, string name, string company, string email, System.AsyncCallback callback, object asyncState) {
            TestFeedbackRequest inValue = new TestFeedbackRequest();
            inValue.Body = new TestFeedbackRequestBody();
            inValue.Body.comments = comments;
            inValue.Body.name = name;
            inValue.Body.company = company;
            inValue.Body.email = email;
            return ((WFFeedbackServiceSoap)(this)).BeginTestFeedback(inValue, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TestFeedbackResponse WFFeedbackServiceSoap.EndTestFeedback(System.IAsyncResult result) {
            return base.Channel.EndTestFeedback(result);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndTestFeedback(System.IAsyncResult result) {
            TestFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).EndTestFeedback(result);
        }

        private System.IAsyncResult OnBeginTestFeedback(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string comments = ((string)(inValues[0]));
            string name = ((string)(inValues[1]));
            string company = ((string)(inValues[2]));
            string email = ((string)(inValues[3]));
            return this.BeginTestFeedback(comments, name, company, email, callback, asyncState);
        }

        private object[] OnEndTestFeedback(System.IAsyncResult result) {
            this.EndTestFeedback(result);
            return null;
        }

        private void OnTestFeedbackCompleted(object state) {
            if ((this.TestFeedbackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.TestFeedbackCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void TestFeedbackAsync(string comments, string name, string company, string email) {
            this.TestFeedbackAsync(comments, name, company, email, null);
        }

        public void TestFeedbackAsync(string comments, string name, string company, string email, object userState) {
            if ((this.onBeginTestFeedbackDelegate == null)) {
                this.onBeginTestFeedbackDelegate = new BeginOperationDelegate(this.OnBeginTestFeedback);
            }
            if ((this.onEndTestFeedbackDelegate == null)) {
                this.onEndTestFeedbackDelegate = new EndOperationDelegate(this.OnEndTestFeedback);
            }
            if ((this.onTestFeedbackCompletedDelegate == null)) {
                this.onTestFeedbackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTestFeedbackCompleted);
            }
            base.InvokeAsync(this.onBeginTestFeedbackDelegate, new object[] {
                        comments,
                        name,
                        company,
                        email}, this.onEndTestFeedbackDelegate, this.onTestFeedbackCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitCommandFeedbackResponse WFFeedbackServiceSoap.SubmitCommandFeedback(SubmitCommandFeedbackRequest request) {
            return base.Channel.SubmitCommandFeedback(request);
        }

        public void SubmitCommandFeedback(UsageFeedback feedback) {
            SubmitCommandFeedbackRequest inValue = new SubmitCommandFeedbackRequest();
            inValue.Body = new SubmitCommandFeedbackRequestBody();
            inValue.Body.feedback = feedback;
            SubmitCommandFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).SubmitCommandFeedback(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult WFFeedbackServiceSoap.BeginSubmitCommandFeedback(SubmitCommandFeedbackRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubmitCommandFeedback(request, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubmitCommandFeedback(UsageFeedback feedback, System.AsyncCallback callback, object asyncState) {
            SubmitCommandFeedbackRequest inValue = new SubmitCommandFeedbackRequest();
            inValue.Body = new SubmitCommandFeedbackRequestBody();
            inValue.Body.feedback = feedback;
            return ((WFFeedbackServiceSoap)(this)).BeginSubmitCommandFeedback(inValue, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitCommandFeedbackResponse WFFeedbackServiceSoap.EndSubmitCommandFeedback(System.IAsyncResult result) {
            return base.Channel.EndSubmitCommandFeedback(result);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSubmitCommandFeedback(System.IAsyncResult result) {
            SubmitCommandFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).EndSubmitCommandFeedback(result);
        }

        private System.IAsyncResult OnBeginSubmitCommandFeedback(object[] inValues, System.AsyncCallback callback, object asyncState) {
            UsageFeedback feedback = ((UsageFeedback)(inValues[0]));
            return this.BeginSubmitCommandFeedback(feedback, callback, asyncState);
        }

        private object[] OnEndSubmitCommandFeedback(System.IAsyncResult result) {
            this.EndSubmitCommandFeedback(result);
            return null;
        }

        private void OnSubmitCommandFeedbackCompleted(object state) {
            if ((this.SubmitCommandFeedbackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SubmitCommandFeedbackCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SubmitCommandFeedbackAsync(UsageFeedback feedback) {
            this.SubmitCommandFeedbackAsync(feedback, null);
        }

        public void SubmitCommandFeedbackAsync(UsageFeedback feedback, object userState) {
            if ((this.onBeginSubmitCommandFeedbackDelegate == null)) {
                this.onBeginSubmitCommandFeedbackDelegate = new BeginOperationDelegate(this.OnBeginSubmitCommandFeedback);
            }
            if ((this.onEndSubmitCommandFeedbackDelegate == null)) {
                this.onEndSubmitCommandFeedbackDelegate = new EndOperationDelegate(this.OnEndSubmitCommandFeedback);
            }
            if ((this.onSubmitCommandFeedbackCompletedDelegate == null)) {
                this.onSubmitCommandFeedbackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubmitCommandFeedbackCompleted);
            }
            base.InvokeAsync(this.onBeginSubmitCommandFeedbackDelegate, new object[] {
                        feedback}, this.onEndSubmitCommandFeedbackDelegate, this.onSubmitCommandFeedbackCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitCompressedCommandFeedbackResponse WFFeedbackServiceSoap.SubmitCompressedCommandFeedback(SubmitCompressedCommandFeedbackRequest request) {
            return base.Channel.SubmitCompressedCommandFeedback(request);
        }

        public void SubmitCompressedCommandFeedback(CompressedUsageFeedback feedback, bool dataCompressed) {
            SubmitCompressedCommandFeedbackRequest inValue = new SubmitCompressedCommandFeedbackRequest();
            inValue.Body = new SubmitCompressedCommandFeedbackRequestBody();
            inValue.Body.feedback = feedback;
            inValue.Body.dataCompressed = dataCompressed;
            SubmitCompressedCommandFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).SubmitCompressedCommandFeedback(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult WFFeedbackServiceSoap.BeginSubmitCompressedCommandFeedback(SubmitCompressedCommandFeedbackRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubmitCompressedCommandFeedback(request, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSubmitCompressedCommandFeedback(CompressedUsageFeedback feedback, bool dataCompressed, System.AsyncCallback callback, object asyncState) {
            SubmitCompressedCommandFeedbackRequest inValue = new SubmitCompressedCommandFeedbackRequest();
            inValue.Body = new SubmitCompressedCommandFeedbackRequestBody();
            inValue.Body.feedback = feedback;
            inValue.Body.dataCompressed = dataCompressed;
            return ((WFFeedbackServiceSoap)(this)).BeginSubmitCompressedCommandFeedback(inValue, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitCompressedCommandFeedbackResponse WFFeedbackServiceSoap.EndSubmitCompressedCommandFeedback(System.IAsyncResult result) {
            return base.Channel.EndSubmitCompressedCommandFeedback(result);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndSubmitCompressedCommandFeedback(System.IAsyncResult result) {
            SubmitCompressedCommandFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).EndSubmitCompressedCommandFeedback(result);
        }

        private System.IAsyncResult OnBeginSubmitCompressedCommandFeedback(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CompressedUsageFeedback feedback = ((CompressedUsageFeedback)(inValues[0]));
            bool dataCompressed = ((bool)(inValues[1]));
            return this.BeginSubmitCompressedCommandFeedback(feedback, dataCompressed, callback, asyncState);
        }

        private object[] OnEndSubmitCompressedCommandFeedback(System.IAsyncResult result) {
            this.EndSubmitCompressedCommandFeedback(result);
            return null;
        }

        private void OnSubmitCompressedCommandFeedbackCompleted(object state) {
            if ((this.SubmitCompressedCommandFeedbackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SubmitCompressedCommandFeedbackCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SubmitCompressedCommandFeedbackAsync(CompressedUsageFeedback feedback, bool dataCompressed) {
            this.SubmitCompressedCommandFeedbackAsync(feedback, dataCompressed, null);
        }

        public void SubmitCompressedCommandFeedbackAsync(CompressedUsageFeedback feedback, bool dataCompressed, object userState) {
            if ((this.onBeginSubmitCompressedCommandFeedbackDelegate == null)) {
                this.onBeginSubmitCompressedCommandFeedbackDelegate = new BeginOperationDelegate(this.OnBeginSubmitCompressedCommandFeedback);
            }
            if ((this.onEndSubmitCompressedCommandFeedbackDelegate == null)) {
                this.onEndSubmitCompressedCommandFeedbackDelegate = new EndOperationDelegate(this.OnEndSubmitCompressedCommandFeedback);
            }
            if ((this.onSubmitCompressedCommandFeedbackCompletedDelegate == null)) {
                this.onSubmitCompressedCommandFeedbackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubmitCompressedCommandFeedbackCompleted);
            }
            base.InvokeAsync(this.onBeginSubmitCompressedCommandFeedbackDelegate, new object[] {
                        feedback,
                        dataCompressed}, this.onEndSubmitCompressedCommandFeedbackDelegate, this.onSubmitCompressedCommandFeedbackCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TestCommandFeedbackResponse WFFeedbackServiceSoap.TestCommandFeedback(TestCommandFeedbackRequest request) {
            return base.Channel.TestCommandFeedback(request);
        }

        public void TestCommandFeedback(string click1, string click2) {
            TestCommandFeedbackRequest inValue = new TestCommandFeedbackRequest();
            inValue.Body = new TestCommandFeedbackRequestBody();
            inValue.Body.click1 = click1;
            inValue.Body.click2 = click2;
            TestCommandFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).TestCommandFeedback(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult WFFeedbackServiceSoap.BeginTestCommandFeedback(TestCommandFeedbackRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginTestCommandFeedback(request, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginTestCommandFeedback(string click1, string click2, System.AsyncCallback callback, object asyncState) {
            TestCommandFeedbackRequest inValue = new TestCommandFeedbackRequest();
            inValue.Body = new TestCommandFeedbackRequestBody();
            inValue.Body.click1 = click1;
            inValue.Body.click2 = click2;
            return ((WFFeedbackServiceSoap)(this)).BeginTestCommandFeedback(inValue, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TestCommandFeedbackResponse WFFeedbackServiceSoap.EndTestCommandFeedback(System.IAsyncResult result) {
            return base.Channel.EndTestCommandFeedback(result);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public void EndTestCommandFeedback(System.IAsyncResult result) {
            TestCommandFeedbackResponse retVal = ((WFFeedbackServiceSoap)(this)).EndTestCommandFeedback(result);
        }

        private System.IAsyncResult OnBeginTestCommandFeedback(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string click1 = ((string)(inValues[0]));
            string click2 = ((string)(inValues[1]));
            return this.BeginTestCommandFeedback(click1, click2, callback, asyncState);
        }

        private object[] OnEndTestCommandFeedback(System.IAsyncResult result) {
            this.EndTestCommandFeedback(result);
            return null;
        }

        private void OnTestCommandFeedbackCompleted(object state) {
            if ((this.TestCommandFeedbackCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.TestCommandFeedbackCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void TestCommandFeedbackAsync(string click1, string click2) {
            this.TestCommandFeedbackAsync(click1, click2, null);
        }

        public void TestCommandFeedbackAsync(string click1, string click2, object userState) {
            if ((this.onBeginTestCommandFeedbackDelegate == null)) {
                this.onBeginTestCommandFeedbackDelegate = new BeginOperationDelegate(this.OnBeginTestCommandFeedback);
            }
            if ((this.onEndTestCommandFeedbackDelegate == null)) {
                this.onEndTestCommandFeedbackDelegate = new EndOperationDelegate(this.OnEndTestCommandFeedback);
            }
            if ((this.onTestCommandFeedbackCompletedDelegate == null)) {
                this.onTestCommandFeedbackCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTestCommandFeedbackCompleted);
            }
            base.InvokeAsync(this.onBeginTestCommandFeedbackDelegate, new object[] {
                        click1,
                        click2}, this.onEndTestCommandFeedbackDelegate, this.onTestCommandFeedbackCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestStatusResponse WFFeedbackServiceSoap.RequestStatus(RequestStatusRequest request) {
            return base.Channel.RequestStatus(request);
        }

        public FeedbackStatus RequestStatus() {
            RequestStatusRequest inValue = new RequestStatusRequest();
            inValue.Body = new RequestStatusRequestBody();
            RequestStatusResponse retVal = ((WFFeedbackServiceSoap)(this)).RequestStatus(inValue);
            return retVal.Body.RequestStatusResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult WFFeedbackServiceSoap.BeginRequestStatus(RequestStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRequestStatus(request, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRequestStatus(System.AsyncCallback callback, object asyncState) {
            RequestStatusRequest inValue = new RequestStatusRequest();
            inValue.Body = new RequestStatusRequestBody();
            return ((WFFeedbackServiceSoap)(this)).BeginRequestStatus(inValue, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestStatusResponse WFFeedbackServiceSoap.EndRequestStatus(System.IAsyncResult result) {
            return base.Channel.EndRequestStatus(result);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public FeedbackStatus EndRequestStatus(System.IAsyncResult result) {
            RequestStatusResponse retVal = ((WFFeedbackServiceSoap)(this)).EndRequestStatus(result);
            return retVal.Body.RequestStatusResult;
        }

        private System.IAsyncResult OnBeginRequestStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginRequestStatus(callback, asyncState);
        }

        private object[] OnEndRequestStatus(System.IAsyncResult result) {
            FeedbackStatus retVal = this.EndRequestStatus(result);
            return new object[] {
                    retVal};
        }

        private void OnRequestStatusCompleted(object state) {
            if ((this.RequestStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RequestStatusCompleted(this, new RequestStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void RequestStatusAsync() {
            this.RequestStatusAsync(null);
        }

        public void RequestStatusAsync(object userState) {
            if ((this.onBeginRequestStatusDelegate == null)) {
                this.onBeginRequestStatusDelegate = new BeginOperationDelegate(this.OnBeginRequestStatus);
            }
            if ((this.onEndRequestStatusDelegate == null)) {
                this.onEndRequestStatusDelegate = new EndOperationDelegate(this.OnEndRequestStatus);
            }
            if ((this.onRequestStatusCompletedDelegate == null)) {
                this.onRequestStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRequestStatusCompleted);
            }
            base.InvokeAsync(this.onBeginRequestStatusDelegate, null, this.onEndRequestStatusDelegate, this.onRequestStatusCompletedDelegate, userState);
        }
    }
}
