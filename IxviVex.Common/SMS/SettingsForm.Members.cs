// The missing part of 003's settings form (CTJZ0pDIEK1NSVX5QP.SettingsForm: the control declarations and loader in
// CTJZ0pDIEK1NSVX5QP/*.cs, the layout and handlers in SettingsForm*.cs): its constructor, which PluginMain and
// IxviVex.PrinoLio call with the SMS sender, and the names under which the layout creates, and the handlers read, the
// controls that the declarations hold under another name.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using IxviVex;
using IxviVex.SMS;

namespace CTJZ0pDIEK1NSVX5QP
{
    internal partial class SettingsForm
    {
        public SettingsForm(ActClass_SMS actApp)
        {
            ActApp = actApp;
            // The working activation and trial state, copied back into the settings on save.
            ActSettings = new PrinoLio_Settings();
            ActSettings.Is_Activated = actApp.Settings.Is_Activated;
            ActSettings.Activation_Code = actApp.Settings.Activation_Code;
            ActSettings.inTrial = actApp.Settings.inTrial;
            ActSettings.trialToken = actApp.Settings.trialToken;
            InitializeComponent();
            registrationWorker = new BackgroundWorker();
            registrationWorker.DoWork += LoadRegistration;
            registrationWorker.RunWorkerCompleted += OnRegistrationCompleted;
            if (!string.IsNullOrWhiteSpace(actApp.Settings.trialToken))
                StartWorker(registrationWorker);
        }

        // The layout creates the close button and the alerts panel under these names; the declarations and handlers
        // name them okButton and panelsFlow.
        private Button closeButton { get { return okButton; } set { okButton = value; } }
        private FlowLayoutPanel alertsFlowPanel { get { return panelsFlow; } set { panelsFlow = value; } }
        private TextBox taskStatusBox;
        private Button toggleTaskButton;
        private Label proxyNoteLabel;
        private Label trialNoteLabel;

        // "The user name was edited since the last activation": one flag under its two names.
        private bool m5vJeBFLA8;
        private bool usernameChanged { get { return m5vJeBFLA8; } set { m5vJeBFLA8 = value; } }

        // The apply button saves (SaveButtonClick); the proxy port is checked with the proxy host.
        private void OnApplyClicked(object sender, EventArgs e) { SaveButtonClick(sender, e); }
        private void OnAmountValidating(object sender, CancelEventArgs e) { ValidateProxyServerAndPort(sender, e); }
        private void OnProviderLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) { ActClass2.open_WebPage_InDefaultBrowser(ActApp.smsprovider_name); }

        private static System.Drawing.Image GetBannerImage() { return IxviVex.Properties.Resources.prinolio_logo_100; }
        private static System.Drawing.Image GetClearImage() { return IxviVex.Properties.Resources.remove; }
        private static System.Drawing.Image GetDeleteImage() { return IxviVex.Properties.Resources.Save; }
        private static System.Drawing.Image GetHelpImage() { return IxviVex.Properties.Resources.play; }
        private static System.Drawing.Image GetOpenFileImage() { return IxviVex.Properties.Resources.OpenFile; }
        private static System.Drawing.Image GetOptionsImage() { return IxviVex.Properties.Resources.process; }
        private static System.Drawing.Image GetRefreshImage() { return IxviVex.Properties.Resources.add; }
        private static System.Drawing.Image GetSettingsImage() { return IxviVex.Properties.Resources.notes_edit; }
        private static System.Drawing.Color GetDatabaseLabelColor() { return System.Drawing.Color.Red; }
    }
}
