// The missing constructors of the public SMS API class IxviVex.PrinoLio (IxviVex/PrinoLio.cs): 005's web pages create
// it on the web session's framework with the SMS account they hold (blank: the stored settings' account); 003's plug-in
// creates it with no arguments, and then it uses the plug-in's own sender (published in SharedState at logon).
using Act.Framework;

namespace IxviVex
{
    public partial class PrinoLio
    {
        public PrinoLio()
        {
            mySMS = SharedState.Sender;
            parentWM = mySMS == null ? new ActClass2(Act.UI.ActApplication.Instance) : mySMS.Context;
        }

        public PrinoLio(ActFramework FRAMEWORK, string USERNAME, string PASSWORD)
        {
            parentWM = new ActClass2(FRAMEWORK);
            mySMS = new SmsGateway.SmsSender(parentWM, (string)null);
            if (!string.IsNullOrEmpty(USERNAME))
            {
                mySMS.Settings.Username = USERNAME;
                mySMS.Settings.Password = PASSWORD;
                ((SmsGateway.SmsSender)mySMS).InitializeClient();
            }
        }
    }
}

/// <summary>What 003's plug-in shares with the API class: its SMS sender (Sender), and whether the
/// plug-in's SMS jobs are enabled (activated and initialised: EU9bCsKMQY enables, t2jbJaxhoJ disables).</summary>
internal static class SharedState
{
    internal static IxviVex.ActClass_SMS Sender;
    internal static bool Enabled;

    internal static void EU9bCsKMQY() { Enabled = true; }
    internal static void t2jbJaxhoJ() { Enabled = false; }
}
