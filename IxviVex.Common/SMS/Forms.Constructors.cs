// The missing constructors of 003's template editor (SettingsDialogs/MainForm.cs) and replies form
// (SmsReplies/RepliesForm.Designer.cs), which PluginMain and the settings form call.
using System.Linq;
using IxviVex;

namespace SettingsDialogs
{
	internal partial class MainForm
	{
		/// <summary>The template editor on a new, empty template; the custom field list holds the database's own
		/// contact fields.</summary>
		public MainForm(ActClass2 _ActClass2)
		{
			ixviVex = _ActClass2;
			customFields = ixviVex.actfwk.Contacts.GetContactFieldDescriptors().Where(d => d.IsCustom).Select(d => d.DisplayName).ToArray();
			InitializeComponent();
			isNewDocument = true;
		}
	}
}

namespace SmsReplies
{
	internal partial class RepliesForm
	{
		public RepliesForm(ActClass_SMS _SmsClass)
		{
			smsClass = _SmsClass;
			InitializeComponent();
		}
	}
}
