// The missing constructor of the trial sign-up form (SignUpForm.cs), which PluginMain opens with itself.
namespace IxviVex.Trials
{
    public partial class SignUpForm
    {
        public SignUpForm(SMSActPlugin.PluginMain host)
        {
            hostWindow = host;
            InitializeComponent();
        }
    }
}
