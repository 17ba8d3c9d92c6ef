// The missing part of ActClass_SMS_MessageMedia_SOAP: its constructor, which ActClass_SMSAlerts (SMS/ActClass_SMSAlerts.cs)
// calls with the alert's SMS account, and myFramework, the name under which the other part reads the framework class
// (ActClass_SMS keeps it in Context).
namespace IxviVex
{
    partial class ActClass_SMS_MessageMedia_SOAP
    {
        private ActClass2 myFramework { get { return Context; } }

        public ActClass_SMS_MessageMedia_SOAP(ActClass2 _ActClass2, PrinoLio_Settings _Settings)
        {
            Context = _ActClass2;
            Settings = _Settings;
            SetupMessageMediaAccount();
            InitialiseSOAP();
            // Finds the SMS activity type and its Sent, Reply, Alert and Error history types.
            exisit_HistoryTypes();
            merge = new ActClass_TextMerge(Context);
        }
    }
}
