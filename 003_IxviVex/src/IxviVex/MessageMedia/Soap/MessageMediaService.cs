#pragma warning disable 1591

namespace IxviVex.MessageMedia.Soap {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3190.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MessageMediaServiceBinding", Namespace="http://xml.m4u.com.au/2009")]
    public class MessageMediaService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback sendMessagesOperationCompleted;
        
        private System.Threading.SendOrPostCallback checkUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback checkRepliesOperationCompleted;
        
        private System.Threading.SendOrPostCallback checkReportsOperationCompleted;
        
        private System.Threading.SendOrPostCallback confirmRepliesOperationCompleted;
        
        private System.Threading.SendOrPostCallback confirmReportsOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteScheduledMessagesOperationCompleted;
        
        private System.Threading.SendOrPostCallback blockNumbersOperationCompleted;
        
        private System.Threading.SendOrPostCallback unblockNumbersOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBlockedNumbersOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public MessageMediaService() {
            this.Url = global::IxviVex.Properties.Settings.Default.IxviVex_PRINOLIO__MessageMedia_Soap_MessageMediaService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event sendMessagesCompletedEventHandler sendMessagesCompleted;
        
        public event checkUserCompletedEventHandler checkUserCompleted;
        
        public event checkRepliesCompletedEventHandler checkRepliesCompleted;
        
        public event checkReportsCompletedEventHandler checkReportsCompleted;
        
        public event confirmRepliesCompletedEventHandler confirmRepliesCompleted;
        
        public event confirmReportsCompletedEventHandler confirmReportsCompleted;
        
        public event deleteScheduledMessagesCompletedEventHandler deleteScheduledMessagesCompleted;
        
        public event blockNumbersCompletedEventHandler blockNumbersCompleted;
        
        public event unblockNumbersCompletedEventHandler unblockNumbersCompleted;
        
        public event getBlockedNumbersCompletedEventHandler getBlockedNumbersCompleted;
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/sendMessages", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public SendMessagesResultType sendMessages(AuthenticationType authentication, SendMessagesBodyType requestBody) {
            object[] results = this.Invoke("sendMessages", new object[] {
                        authentication,
                        requestBody});
            return ((SendMessagesResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void sendMessagesAsync(AuthenticationType authentication, SendMessagesBodyType requestBody) {
            this.sendMessagesAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void sendMessagesAsync(AuthenticationType authentication, SendMessagesBodyType requestBody, object userState) {
            if ((this.sendMessagesOperationCompleted == null)) {
                this.sendMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendMessagesOperationCompleted);
            }
            this.InvokeAsync("sendMessages", new object[] {
                        authentication,
                        requestBody}, this.sendMessagesOperationCompleted, userState);
        }
        
        private void OnsendMessagesOperationCompleted(object arg) {
            if ((this.sendMessagesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendMessagesCompleted(this, new sendMessagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/checkUser", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public CheckUserResultType checkUser(AuthenticationType authentication) {
            object[] results = this.Invoke("checkUser", new object[] {
                        authentication});
            return ((CheckUserResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void checkUserAsync(AuthenticationType authentication) {
            this.checkUserAsync(authentication, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void checkUserAsync(AuthenticationType authentication, object userState) {
            if ((this.checkUserOperationCompleted == null)) {
                this.checkUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OncheckUserOperationCompleted);
            }
            this.InvokeAsync("checkUser", new object[] {
                        authentication}, this.checkUserOperationCompleted, userState);
        }
        
        private void OncheckUserOperationCompleted(object arg) {
            if ((this.checkUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.checkUserCompleted(this, new checkUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/checkReplies", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public CheckRepliesResultType checkReplies(AuthenticationType authentication, CheckRepliesBodyType requestBody) {
            object[] results = this.Invoke("checkReplies", new object[] {
                        authentication,
                        requestBody});
            return ((CheckRepliesResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void checkRepliesAsync(AuthenticationType authentication, CheckRepliesBodyType requestBody) {
            this.checkRepliesAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void checkRepliesAsync(AuthenticationType authentication, CheckRepliesBodyType requestBody, object userState) {
            if ((this.checkRepliesOperationCompleted == null)) {
                this.checkRepliesOperationCompleted = new System.Threading.SendOrPostCallback(this.OncheckRepliesOperationCompleted);
            }
            this.InvokeAsync("checkReplies", new object[] {
                        authentication,
                        requestBody}, this.checkRepliesOperationCompleted, userState);
        }
        
        private void OncheckRepliesOperationCompleted(object arg) {
            if ((this.checkRepliesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.checkRepliesCompleted(this, new checkRepliesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/checkReports", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public CheckReportsResultType checkReports(AuthenticationType authentication, CheckReportsBodyType requestBody) {
            object[] results = this.Invoke("checkReports", new object[] {
                        authentication,
                        requestBody});
            return ((CheckReportsResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void checkReportsAsync(AuthenticationType authentication, CheckReportsBodyType requestBody) {
            this.checkReportsAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void checkReportsAsync(AuthenticationType authentication, CheckReportsBodyType requestBody, object userState) {
            if ((this.checkReportsOperationCompleted == null)) {
                this.checkReportsOperationCompleted = new System.Threading.SendOrPostCallback(this.OncheckReportsOperationCompleted);
            }
            this.InvokeAsync("checkReports", new object[] {
                        authentication,
                        requestBody}, this.checkReportsOperationCompleted, userState);
        }
        
        private void OncheckReportsOperationCompleted(object arg) {
            if ((this.checkReportsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.checkReportsCompleted(this, new checkReportsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/confirmReplies", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public ConfirmRepliesResultType confirmReplies(AuthenticationType authentication, ConfirmRepliesBodyType requestBody) {
            object[] results = this.Invoke("confirmReplies", new object[] {
                        authentication,
                        requestBody});
            return ((ConfirmRepliesResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void confirmRepliesAsync(AuthenticationType authentication, ConfirmRepliesBodyType requestBody) {
            this.confirmRepliesAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void confirmRepliesAsync(AuthenticationType authentication, ConfirmRepliesBodyType requestBody, object userState) {
            if ((this.confirmRepliesOperationCompleted == null)) {
                this.confirmRepliesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnconfirmRepliesOperationCompleted);
            }
            this.InvokeAsync("confirmReplies", new object[] {
                        authentication,
                        requestBody}, this.confirmRepliesOperationCompleted, userState);
        }
        
        private void OnconfirmRepliesOperationCompleted(object arg) {
            if ((this.confirmRepliesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmRepliesCompleted(this, new confirmRepliesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/confirmReports", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public ConfirmReportsResultType confirmReports(AuthenticationType authentication, ConfirmReportsBodyType requestBody) {
            object[] results = this.Invoke("confirmReports", new object[] {
                        authentication,
                        requestBody});
            return ((ConfirmReportsResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void confirmReportsAsync(AuthenticationType authentication, ConfirmReportsBodyType requestBody) {
            this.confirmReportsAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void confirmReportsAsync(AuthenticationType authentication, ConfirmReportsBodyType requestBody, object userState) {
            if ((this.confirmReportsOperationCompleted == null)) {
                this.confirmReportsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnconfirmReportsOperationCompleted);
            }
            this.InvokeAsync("confirmReports", new object[] {
                        authentication,
                        requestBody}, this.confirmReportsOperationCompleted, userState);
        }
        
        private void OnconfirmReportsOperationCompleted(object arg) {
            if ((this.confirmReportsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.confirmReportsCompleted(this, new confirmReportsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/soap/deleteScheduledMessages", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public DeleteScheduledMessagesResultType deleteScheduledMessages(AuthenticationType authentication, DeleteScheduledMessagesBodyType requestBody) {
            object[] results = this.Invoke("deleteScheduledMessages", new object[] {
                        authentication,
                        requestBody});
            return ((DeleteScheduledMessagesResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void deleteScheduledMessagesAsync(AuthenticationType authentication, DeleteScheduledMessagesBodyType requestBody) {
            this.deleteScheduledMessagesAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void deleteScheduledMessagesAsync(AuthenticationType authentication, DeleteScheduledMessagesBodyType requestBody, object userState) {
            if ((this.deleteScheduledMessagesOperationCompleted == null)) {
                this.deleteScheduledMessagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteScheduledMessagesOperationCompleted);
            }
            this.InvokeAsync("deleteScheduledMessages", new object[] {
                        authentication,
                        requestBody}, this.deleteScheduledMessagesOperationCompleted, userState);
        }
        
        private void OndeleteScheduledMessagesOperationCompleted(object arg) {
            if ((this.deleteScheduledMessagesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteScheduledMessagesCompleted(this, new deleteScheduledMessagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/blockNumbers", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public BlockNumbersResultType blockNumbers(AuthenticationType authentication, BlockNumbersBodyType requestBody) {
            object[] results = this.Invoke("blockNumbers", new object[] {
                        authentication,
                        requestBody});
            return ((BlockNumbersResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void blockNumbersAsync(AuthenticationType authentication, BlockNumbersBodyType requestBody) {
            this.blockNumbersAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void blockNumbersAsync(AuthenticationType authentication, BlockNumbersBodyType requestBody, object userState) {
            if ((this.blockNumbersOperationCompleted == null)) {
                this.blockNumbersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnblockNumbersOperationCompleted);
            }
            this.InvokeAsync("blockNumbers", new object[] {
                        authentication,
                        requestBody}, this.blockNumbersOperationCompleted, userState);
        }
        
        private void OnblockNumbersOperationCompleted(object arg) {
            if ((this.blockNumbersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.blockNumbersCompleted(this, new blockNumbersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/unblockNumbers", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public UnblockNumbersResultType unblockNumbers(AuthenticationType authentication, UnblockNumbersBodyType requestBody) {
            object[] results = this.Invoke("unblockNumbers", new object[] {
                        authentication,
                        requestBody});
            return ((UnblockNumbersResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void unblockNumbersAsync(AuthenticationType authentication, UnblockNumbersBodyType requestBody) {
            this.unblockNumbersAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void unblockNumbersAsync(AuthenticationType authentication, UnblockNumbersBodyType requestBody, object userState) {
            if ((this.unblockNumbersOperationCompleted == null)) {
                this.unblockNumbersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnunblockNumbersOperationCompleted);
            }
            this.InvokeAsync("unblockNumbers", new object[] {
                        authentication,
                        requestBody}, this.unblockNumbersOperationCompleted, userState);
        }
        
        private void OnunblockNumbersOperationCompleted(object arg) {
            if ((this.unblockNumbersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.unblockNumbersCompleted(this, new unblockNumbersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://xml.m4u.com.au/2009/getBlockedNumbers", RequestNamespace="http://xml.m4u.com.au/2009", ResponseNamespace="http://xml.m4u.com.au/2009", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public GetBlockedNumbersResultType getBlockedNumbers(AuthenticationType authentication, GetBlockedNumbersBodyType requestBody) {
            object[] results = this.Invoke("getBlockedNumbers", new object[] {
                        authentication,
                        requestBody});
            return ((GetBlockedNumbersResultType)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void getBlockedNumbersAsync(AuthenticationType authentication, GetBlockedNumbersBodyType requestBody) {
            this.getBlockedNumbersAsync(authentication, requestBody, null);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public void getBlockedNumbersAsync(AuthenticationType authentication, GetBlockedNumbersBodyType requestBody, object userState) {
            if ((this.getBlockedNumbersOperationCompleted == null)) {
                this.getBlockedNumbersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetBlockedNumbersOperationCompleted);
            }
            this.InvokeAsync("getBlockedNumbers", new object[] {
                        authentication,
                        requestBody}, this.getBlockedNumbersOperationCompleted, userState);
        }
        
        private void OngetBlockedNumbersOperationCompleted(object arg) {
            if ((this.getBlockedNumbersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getBlockedNumbersCompleted(this, new getBlockedNumbersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

#pragma warning restore 1591
