// The client proxy of the SMS-for-Act! activation web service (ASMX, SOAP document/literal), written from its callers
// (SettingsForm.cs, SettingsForm.Activation.cs, CTJZ0pDIEK1NSVX5QP/Act.Email.Settings.cs, ActClass_SMS.ActivateAccount)
// and the two completed-event-args classes beside it. Its address is the setting
// IxviVex_SMS_for_ACT__net_redirectme_perth_SMSforACT_Activation.
#pragma warning disable 1591

namespace IxviVex.ActivationServer {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SMSforACT_ActivationSoap", Namespace="http://tempuri.org/")]
    public class SMSforACT_Activation : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback registerM4UUsernameOperationCompleted;

        private System.Threading.SendOrPostCallback getAllRegistedAccountsOperationCompleted;

        public SMSforACT_Activation() {
            this.Url = global::IxviVex.Properties.Settings.Default.IxviVex_SMS_for_ACT__net_redirectme_perth_SMSforACT_Activation;
        }

        public event registerM4UUsernameCompletedEventHandler registerM4UUsernameCompleted;

        public event getAllRegistedAccountsCompletedEventHandler getAllRegistedAccountsCompleted;

        /// <summary>The activation code for the SMS account username; empty when the account is not activated.</summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/activateSMSforACT", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string activateSMSforACT(string username) {
            object[] results = this.Invoke("activateSMSforACT", new object[] {
                        username});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/registerM4UUsername", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool registerM4UUsername(string username, out string error) {
            object[] results = this.Invoke("registerM4UUsername", new object[] {
                        username});
            error = ((string)(results[1]));
            return ((bool)(results[0]));
        }

        public void registerM4UUsernameAsync(string username, object userState) {
            if ((this.registerM4UUsernameOperationCompleted == null)) {
                this.registerM4UUsernameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnregisterM4UUsernameOperationCompleted);
            }
            this.InvokeAsync("registerM4UUsername", new object[] {
                        username}, this.registerM4UUsernameOperationCompleted, userState);
        }

        private void OnregisterM4UUsernameOperationCompleted(object arg) {
            if ((this.registerM4UUsernameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.registerM4UUsernameCompleted(this, new registerM4UUsernameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/getAllRegistedAccounts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet getAllRegistedAccounts() {
            object[] results = this.Invoke("getAllRegistedAccounts", new object[0]);
            return ((System.Data.DataSet)(results[0]));
        }

        public void getAllRegistedAccountsAsync(object userState) {
            if ((this.getAllRegistedAccountsOperationCompleted == null)) {
                this.getAllRegistedAccountsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllRegistedAccountsOperationCompleted);
            }
            this.InvokeAsync("getAllRegistedAccounts", new object[0], this.getAllRegistedAccountsOperationCompleted, userState);
        }

        private void OngetAllRegistedAccountsOperationCompleted(object arg) {
            if ((this.getAllRegistedAccountsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllRegistedAccountsCompleted(this, new getAllRegistedAccountsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void registerM4UUsernameCompletedEventHandler(object sender, registerM4UUsernameCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3761.0")]
    public delegate void getAllRegistedAccountsCompletedEventHandler(object sender, getAllRegistedAccountsCompletedEventArgs e);
}

#pragma warning restore 1591
