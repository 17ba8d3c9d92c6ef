// The missing constructors of 003's SMS sender (SmsGateway/SmsSender.cs), which PluginMain and IxviVex.PrinoLio call:
// with no settings (null) the sender reads its own (readConfigurationSettings: the local settings file, the shared
// defaults, the alert account), else it takes the given ones. Then it names its files, makes the MessageMedia client,
// finds the SMS activity and history types and the merge. The files: the user's settings and reply queues in the
// application data folder (ActClass2.getAppDataFileName), the shared default settings in the Act! plug-ins folder.
using IxviVex;

namespace SmsGateway
{
	internal partial class SmsSender
	{
		public SmsSender(ActClass2 _ActClass2, string _SettingsFile)
		{
			SetUp(_ActClass2);
			if (string.IsNullOrEmpty(_SettingsFile))
				readConfigurationSettings();
			else
				readXmlConfiguration(_SettingsFile);
			Start();
		}

		public SmsSender(ActClass2 _ActClass2, PrinoLio_Settings _Settings)
		{
			SetUp(_ActClass2);
			Settings = _Settings;
			Start();
		}

		private void SetUp(ActClass2 _ActClass2)
		{
			Context = _ActClass2;
			Instance = this;
			string database = Context.actfwk.CurrentDatabase;
			localXMLFilename = ActClass2.getAppDataFileName("PrinoLio_Settings.xml");
			altlocalXMLFilename = ActClass2.getAppDataFileName(string.Format("PrinoLio_Settings_{0}.xml", database));
			defaultXMLFilename = Context.getPluginsFileName("PrinoLio_Settings.xml");
			db_defaultXMLFilename = Context.getPluginsFileName(string.Format("PrinoLio_Settings_{0}.xml", database));
			globalQFilename = Context.getPluginsFileName("PrinoLio_Replies.txt");
			localQFilename = ActClass2.getAppDataFileName("PrinoLio_Replies.txt");
			localEmailQFilename = ActClass2.getAppDataFileName("PrinoLio_ReplyEmails.txt");
			HistoryFailedLogFilename = ActClass2.getAppDataFileName("PrinoLio_FailedHistories.txt");
		}

		private void Start()
		{
			InitializeSettings();
			InitializeClient();
			PendingReplies = new ReplyQueue(localQFilename);
			PendingEmails = new EmailQueue(localEmailQFilename);
			merge = new ActClass_TextMerge(Context);
			exisit_HistoryTypes();
		}
	}
}
