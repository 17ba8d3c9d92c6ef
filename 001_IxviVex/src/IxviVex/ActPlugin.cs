/*
 * Adds a plugin to the host Act application and builds its menus and handlers at each logon.
 * OnLoad only subscribes to logon and logoff. Logon creates the ActClass2 context, checks a
 * license file and falls back to a subscription check, then adds the IxviVex menu and, when
 * licensed, the Word-merge menus, field mappings and event hooks. Contact and field-change events
 * feed CheckStatus, which turns payment menu items on or off from three contact fields. Each menu
 * click builds a new Merge2Word from the license flags and mapping dictionary cached at logon, and
 * logoff removes the menus and drops the context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.UI;
using Act.UI.Core;
using LicenseStore;
using Licensing;
using static IxviVex.ActClass_UI;


namespace IxviVex
{
	/// <summary>
	/// The fields are shared state across the host's event handlers; _growerClass is set at logon
	/// and nulled at logoff and unload, and every handler except OnLoad reads it.
	/// </summary>
	public class ActPlugin : IPlugin
	{
		[SuppressMessage("ReSharper", "NotAccessedField.Local")]
			private    LicenseFile            _customLicensing;
		[SuppressMessage("ReSharper", "NotAccessedField.Local")]
			private    SubscriptionChecker    _ACTLicensingClass;
		[SuppressMessage("ReSharper", "NotAccessedField.Local")]
			private    ActClass2              _growerClass;
		[SuppressMessage("ReSharper", "NotAccessedField.Local")]
			private    ActFramework           _actFramework;
			private    ActApplication        _actApp;
			/// <summary>
			/// The four license flags are computed once per licensed logon and passed unchanged
			/// into every Merge2Word created afterwards.
			/// </summary>
			private    bool                   MailMergeLicensed;
			private    bool                   QuoteMergeLicensed;
			private    bool                   JavaScriptEvaluationLicensed;
			private    bool                   JavaScriptMergeFunctionLicensed;
			/// <summary>
			/// Holds key-to-value pairs read from a license file's notes; the same instance is
			/// handed to each Merge2Word and refilled in place by LoadMetaDataMappings.
			/// </summary>
			private    Dictionary<string, string> _metaDataFieldMappings = new Dictionary<string, string>();

		#region IPlugin Members

		[SuppressMessage("ReSharper", "RedundantCommaInDoubleArrayCreationExpressionInitializer")]
		public void OnLoad(ActApplication actApp)
		{
			// A failure here shows a message box and leaves the logon and logoff handlers
			// unsubscribed, so the plugin adds no menus.
			try
			{
				_actFramework = actApp.ActFramework;
				_actApp = actApp;

				// The context stays null until AfterLogon fires, because it is built per logon
				// from the application.
				_growerClass = null;
				

				_actApp.AfterLogon += _actApp_actApp_OnLogon;
				_actApp.BeforeLogoff += _actApp_BeforeLogoff;
				
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "IxviVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Teardown order: window hooks are detached first, then the settings-template menus are
		/// removed through a Merge2Word built with false flags and no mappings, then the child
		/// items, then their parent item and the menu root.
		/// </summary>
		private void _actApp_BeforeLogoff(object sender, EventArgs e)
		{
			ActMenuExtensions.ActWindowMenuInjector.DetachHooks();
			var m = new Merge2Word(_growerClass, false, false, null, false);
			m.RemoveSettingsTemplateMenus();

			// Child items are removed before their parent "/IxviVex" item and before the menu
			// itself.
			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex|WordMerge");
			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex|WordMerge|NewTemplate");
			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex|WordMerge|EditTemplate");
			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex|WordMerge|QuoteMerge");
			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex|WordMerge|MailMerge");
			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex|CustomFunctions");

			_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex");


			_growerClass.UI.remove_Menu(URN_Menu);

			// Clearing the context means handlers that run after logoff see no live session.
			_growerClass = null;
			_customLicensing = null;
		}

		[SuppressMessage("ReSharper", "JoinDeclarationAndInitializer")]
		private void _actApp_actApp_OnLogon(object sender, EventArgs e)
		{
			try
			{
				// A fresh context is created on each logon, and the license checks below read it.
				_growerClass = new ActClass2(_actApp);
				bool Licensed               = false;
				bool UseCompanyTemplate     = false;
				// Any exception from the license-file check is swallowed and leaves Licensed
				// false, which sends the flow to the subscription fallback.
				try
				{
					_customLicensing = new LicenseFile(_growerClass);
					License.License.eLicenseState state;
					state = _growerClass.Licensing.getLicenseState();
					Licensed = _growerClass.Licensing.isValidateLicenseState(state);
				}
				catch
				{
					//no license
				}

				// The subscription check runs only when the license file is not valid; its result
				// alone decides whether the licensed features below are set up.
				if (!Licensed)
				{
					_ACTLicensingClass = new SubscriptionChecker(_growerClass, "00000000-0000-0000-0000-000000000000", "ixviVex.QuoteMerge4act");
					UseCompanyTemplate = _ACTLicensingClass.CheckSubscription(true, 7);
				}

				// The root menu is created whether or not a license was found, so the activation
				// item added at the end always has a parent.
				_growerClass.UI.new_Menu(URN_Menu, "IxviVex");
				if (Licensed || UseCompanyTemplate)
				{
					MailMergeLicensed               = Get_isMailMergeLicensed();
					QuoteMergeLicensed              = Get_isQuoteMergeLicensed();
					JavaScriptEvaluationLicensed    = isJavaScriptEvaluationEnabled();
					JavaScriptMergeFunctionLicensed = isJavaScriptMergeFunctionsEnabled();

					if (JavaScriptMergeFunctionLicensed)
						//only add the events if the client is licensed to use the function
					{
						// Removing before adding keeps a single subscription if logon happens more
						// than once in a session.
						_actApp.CurrentContactChanged -= _actApp_CurrentContactChanged;
						_actApp.CurrentContactChanged += _actApp_CurrentContactChanged;
					}

					CustomFunctionatlity.CheckForCustomLicenses(_growerClass);

					// The mappings are loaded before CreateMenu so the dictionary is filled when
					// it is passed to Merge2Word.
					LoadMetaDataMappings();
					CreateMenu();

					ActMenuExtensions.ActWindowMenuInjector.actContext     = _growerClass;
					ActMenuExtensions.ActWindowMenuInjector.AttachHooks();

				}
				// The activation item is added in every outcome; clicking it opens the activation
				// form handled by MenuIDClicked.
				_growerClass.UI.new_MenuItem(URN_Menu + "/IxviVex", "IxviVex Plugin add-ons available", "", MenuIDClicked, false);
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(ex.Message), "Error Active Plugin", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void _actApp_CurrentContactChanged(object sender, EventArgs e)
		{
		    // Each new current contact gets FieldChanged hooked once, remove then add, and the
		    // payment menus are refreshed immediately for that contact.
		    if (_actApp?.ApplicationState.CurrentContact != null)
		    {
		        (_actApp.ApplicationState.CurrentContact).Fields.FieldChanged -= Fields_FieldChanged;
		        (_actApp.ApplicationState.CurrentContact).Fields.FieldChanged += Fields_FieldChanged;

		        CheckStatus();
		    }
		}
		private void Fields_FieldChanged(string Name)
		{

			// The payment menus are refreshed only for changes to the three fields CheckStatus
			// reads, matched by exact, case-sensitive display name.
			ContactFieldDescriptor fieldDescriptor = _growerClass.Contacts.getFieldDescriptor(Name);
			if (fieldDescriptor != null)
			{
				if (fieldDescriptor.DisplayName == "IxviVexOrderMode_" ||
				    fieldDescriptor.DisplayName == "Payment Type" ||
				    fieldDescriptor.DisplayName == "Credit Card Status")
				{
					CheckStatus();
				}

			}
		}


		
		/// <summary>
		/// CheckStatus acts only when the order-mode field is exactly "Order"; any other value,
		/// including blank, disables all three payment popups and the three card items.
		/// </summary>
		private void CheckStatus()
		{
			string OrderMode = _growerClass.Contacts.getField_String(_actApp.ApplicationState.CurrentContact, "IxviVexOrderMode_");
			
			if (!string.IsNullOrWhiteSpace(OrderMode) && OrderMode.Equals("Order"))
			{
				string PaymentType       = _growerClass.Contacts.getField_String(_actApp.ApplicationState.CurrentContact, "Payment Type");
				string CreditCardStatus  = _growerClass.Contacts.getField_String(_actApp.ApplicationState.CurrentContact, "Credit Card Status");
				bool   Authorized        = false;

				// A payment type starting with CREDIT CARD, CHECK or CASH is mapped to a popup
				// label and sets found to false. SetMenuDisabled passes found as the Enabled
				// value, so the three card items are turned off. For example, "CREDIT CARD - VISA"
				// becomes "Use Credit Card" and disables them. Any other payment type keeps its
				// own text and leaves the items enabled.
				if (!string.IsNullOrWhiteSpace(PaymentType))
				{
					string ct = PaymentType;
					bool found = true;
					if (PaymentType.StartsWith("CREDIT CARD"))
					{
						ct = "Use Credit Card";
						found = false;
					}
					else if (PaymentType.StartsWith("CHECK"))
					{
						ct = "Pay Later with Check";
						found = false;
					}
					else if (PaymentType.StartsWith("CASH"))
					{
						ct = "Pay Later with Cash";
						found = false;
					}
					// With StartsWith true, a Payment Options sub-item is enabled when the label
					// begins with that item's text.
					Authorized = SetMenuPopupEnabled(ct, "Payment Options", true);
					SetMenuDisabled("New Card Info Required", found);
					SetMenuDisabled("Try Another Card", found);
					SetMenuDisabled("Credit Card Received Manually", found);
				}
				else
				{
					SetMenuDisabled("New Card Info Required", true);
					SetMenuDisabled("Try Another Card", true);
					SetMenuDisabled("Credit Card Received Manually", true);
					// When there is no payment type, the Payment Options items are enabled only if
					// the card status is also blank.
					SetMenuPopupDisabled(string.IsNullOrWhiteSpace(CreditCardStatus), "Payment Options");
				}
				if (!string.IsNullOrWhiteSpace(CreditCardStatus))
				{
					// The card status picks a Card Authorization label, with "Not Authorized" as
					// the default. For example, "Approved - Pending Submission" gives "Card
					// Authorized", and "Authorization Failure: timeout" gives "Card Declined".
					string auth = "Not Authorized";
					if (CreditCardStatus.StartsWith("Approved") || CreditCardStatus.Contains("Authorized"))
					{
						auth = "Card Authorized";
					}
					else if (CreditCardStatus.StartsWith("Declined") || CreditCardStatus.StartsWith("Authorization Failure"))
					{
						auth = "Card Declined";
					}
					else if (CreditCardStatus.StartsWith("Paid"))
					{
						auth = "Card Charged";
					}
					SetMenuPopupEnabled(auth, "Card Authorization", true);
				}
				else
				{
					SetMenuPopupDisabled(true, "Card Authorization");
				}
				// A credit-card or gift-card payment type takes precedence over the status text
				// and sets CCOwnerFound. That forces the "Credit Card Received Manually" sub-item
				// on in SetMenuPopupEnabled.
				if (!string.IsNullOrWhiteSpace(CreditCardStatus))
				{
					bool CCOwnerFound = false;
					string ff = CreditCardStatus;
					if (!string.IsNullOrWhiteSpace(PaymentType) && PaymentType.StartsWith("CREDIT CARD"))
					{
						ff = "Credit Card Received Manually";
						CCOwnerFound = true;
					}
					else
					if (!string.IsNullOrWhiteSpace(PaymentType) && PaymentType.StartsWith("GIFT CARD"))
					{
						ff = "Gift Card Received Manually";
						CCOwnerFound = true;
					}
					else if (CreditCardStatus.StartsWith("Approved"))
					{
						ff = "Ready to receive charge";
					}
					else if (CreditCardStatus.StartsWith("Declined"))
					{
						ff = "TRY AGAIN - CARD DECLINED";
					}
					else if (CreditCardStatus.StartsWith("Processing"))
					{
						ff = "Run the Authorization ASAP";
					}
					else if (CreditCardStatus.StartsWith("Externally Processed"))
					{
						ff = "External Authorization";
					}
					else if (CreditCardStatus.StartsWith("Approved - Pending Submission"))
					{
						ff = "Ready to receive charge";
						
					}
					else if (CreditCardStatus.StartsWith("Authorization Failure"))
					{
						ff = "Authorization Failure";
					}
					else if (CreditCardStatus.StartsWith("Card Charged"))
					{
						ff = "Received - Card Charged";
					}
					else if (CreditCardStatus.StartsWith("Credit Card Processed"))
					{
						ff = "Manually Calling For CC Info";
					}
					else if (CreditCardStatus.StartsWith("Clerk Authorized Funds"))
					{
						ff = "Request Customer Call Us";
						CCOwnerFound = false;
					}
					else if (CreditCardStatus.StartsWith("Customer Called to Confirm"))
					{
						ff = "Don't Call Customer Again!";
					}
					// With StartsWith false, the Card Status sub-items whose text begins with ff
					// are enabled; if ff matches no item, the status text itself is compared.
					SetMenuPopupEnabled(ff, "Card Status", false, CCOwnerFound);
				}
				else
				{
					SetMenuPopupDisabled(true, "Card Status");
				}
			}
			else
			{
				SetMenuPopupDisabled(true, "Payment Options");
				SetMenuPopupDisabled(true, "Card Authorization");
				SetMenuPopupDisabled(true, "Card Status");

				SetMenuDisabled("New Card Info Required", true);
				SetMenuDisabled("Try Another Card", true);
				SetMenuDisabled("Credit Card Received Manually", true);
			}
		}

		/// <summary>
		/// Enables each sub-item of the named popup that matches esstr and disables the rest,
		/// comparing ordinally and ignoring case. StartsWith true tests esstr against the item
		/// text, and false tests the item text against esstr. For example, esstr "Use Credit Card"
		/// with StartsWith true enables an item titled "Use Credit". The method returns whether any
		/// item matched, and returns false when the popup is missing or empty.
		/// </summary>
		private bool SetMenuPopupEnabled(string esstr, string msstr, bool StartsWith = false, bool alwaysShowCreditCardReceived = false)
		{
			bool mnuItemsEnabled = false;

			CommandBarControl mnuItem = _growerClass.UI.get_MenuItem(msstr);
			if (mnuItem != null && mnuItem.SubItems.Length > 0)
			{
				CommandBarControl ccmnuItem = null;
				foreach (CommandBarControl mnu in mnuItem.SubItems	)
				{
					bool Show = StartsWith ? esstr.StartsWith(mnu.Text, StringComparison.OrdinalIgnoreCase)
				                           : mnu.Text.StartsWith(esstr, StringComparison.OrdinalIgnoreCase);

					mnu.Enabled = Show;
					if (Show)
					{
						mnuItemsEnabled = true;
					}

					// This sub-item is remembered so it can be enabled afterwards when nothing
					// matched or when the caller forces it.
					if(mnu.Text.StartsWith("Credit Card Received Manually"))
					{
						ccmnuItem = mnu;
					}
				}
				if ((!mnuItemsEnabled || alwaysShowCreditCardReceived) && ccmnuItem != null)
				{
					// if we didn't find anything then show the "credit card received manually".
					ccmnuItem.Enabled = true;
				}
			}
			return mnuItemsEnabled;
		}
		

		/// <summary>
		/// Sets Enabled on every sub-item of the popup to the given value, so passing true turns
		/// them all on; a missing or empty popup is ignored.
		/// </summary>
		private void SetMenuPopupDisabled(bool enable, string msstr)
		{
			CommandBarControl mnuItem = _growerClass.UI.get_MenuItem(msstr);

			if (mnuItem != null && mnuItem.SubItems.Length > 0)
			{
				foreach (CommandBarControl mnu in mnuItem.SubItems)
				{
					mnu.Enabled = enable;
				}
			}
		}

		/// <summary>
		/// Assigns the given value straight to Enabled, so true enables the item; an item that is
		/// not found is ignored.
		/// </summary>
		private void SetMenuDisabled(string msstr, bool enable)
		{
			CommandBarControl mnuItem = _growerClass.UI.get_MenuItem(msstr);
			if (mnuItem != null)
			{
				mnuItem.Enabled = enable;
			}
		}

		/// <summary>
		/// The license file is looked up in the plugins folder; any exception while reading or
		/// validating it counts as unlicensed.
		/// </summary>
		private bool Get_isMailMergeLicensed()
		{
			bool _chk;
			License.License.eLicenseState state;
			
			try
			{
				state      = _growerClass.Licensing.getLicenseState(_growerClass.getPluginsFileName("MailMerge4act.act_lic"));
				_chk       = _growerClass.Licensing.isValidateLicenseState(state);

				return _chk;
			}
			catch { }
			return false;
		}
		
		private bool Get_isQuoteMergeLicensed()
		{
			bool _chk;
			License.License.eLicenseState state;
			
			try
			{
				state = _growerClass.Licensing.getLicenseState(_growerClass.getPluginsFileName("QuoteMerge4act.act_lic"));
				_chk = _growerClass.Licensing.isValidateLicenseState(state);

				return _chk;
			}
			catch { }

			return false;
		}
		
		/// <summary>
		/// Returns true in every case, so JavaScript evaluation is on whenever the licensed logon
		/// path reaches this call.
		/// </summary>
		private bool isJavaScriptEvaluationEnabled()
		{
			try
			{
				bool _chk = true;

				return _chk;
			}
			catch { }

			return false;
		}

		private bool isJavaScriptMergeFunctionsEnabled()
		{
			License.License.eLicenseState state;
			
			try
			{
				// The license file name embeds the current database, so this feature is licensed
				// per database.
				state = _growerClass.Licensing.getLicenseState(_growerClass.getPluginsFileName("MailMerge_JavaScriptMergeFunctions_" + _actFramework.CurrentDatabase + ".act_lic"));
				bool _chk = _growerClass.Licensing.isValidateLicenseState(state);

				return _chk;
			}
			catch { }

			return false;
		}
		
		/// <summary>
		/// A database-specific mapping file is tried first, then the generic one, and it is read
		/// only if it passes license validation. Its notes are split into non-empty lines, and each
		/// line is split at the first '|'. For example, "Company|Customer|Name" maps "Company" to
		/// "Customer|Name". Lines with a blank side are skipped, and the first occurrence of a key
		/// wins. An exception keeps whatever entries were added before it.
		/// </summary>
		private void LoadMetaDataMappings()
		{
			// Clearing first means a reload carries no stale entries from an earlier database.
			_metaDataFieldMappings.Clear();
			try
			{
				string fName = _growerClass.getPluginsFileName(string.Format("4ACT-MergeMappings_{0}.ini", _actFramework.CurrentDatabase));

				if (!System.IO.File.Exists(fName))
					fName = _growerClass.getPluginsFileName("4ACT-MergeMappings.ini");
				
				if (System.IO.File.Exists(fName))
				{
					License.License.eLicenseState state;
					
					state = _growerClass.Licensing.getLicenseState(fName);
					
					bool _chk = _growerClass.Licensing.isValidateLicenseState(state);
					
					if (_chk)
					{
						string notes = _growerClass.Licensing.GetNotes(fName);
						if(!string.IsNullOrWhiteSpace(notes))
						{
							string[] _metaLines = notes.Split(new [] {'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
							if (_metaLines != null && _metaLines.Length > 0)
							{
								foreach (string _m in _metaLines)
								{
									string[] _meta = _m.Split(new [] {'|'}, 2);
									if (_meta != null && _meta.Length > 1)
									{
										if (!string.IsNullOrWhiteSpace(_meta[0]) && !string.IsNullOrWhiteSpace(_meta[1])
											&& !_metaDataFieldMappings.ContainsKey(_meta[0]))
										{
											_metaDataFieldMappings.Add(_meta[0], _meta[1]);
										}
									}
								}
							}
						}
					}
				}

			}
			catch (Exception)
			{
				//just don't load the rest of the required info...
			}
		}

		private void CreateMenu()
		{
			_growerClass.UI.new_MenuItem(URN_Menu + "/IxviVex|WordMerge", "Use Word to merge contacts", "", WordMenuClicked, true);
			_growerClass.UI.new_MenuItem(URN_Menu + "/IxviVex|WordMerge|NewTemplate", "Create new merge template", "", NewTemplateMenuClicked, false);
			_growerClass.UI.new_MenuItem(URN_Menu + "/IxviVex|WordMerge|EditTemplate", "Edit merge template", "", EditTemplateMenuClicked, false);

			Merge2Word m = new Merge2Word(_growerClass, MailMergeLicensed, QuoteMergeLicensed, _metaDataFieldMappings, JavaScriptEvaluationLicensed);
			m.AddSettingsTemplateMenus();
			//this must happen after the creation of the word merge menu

			//create the event handlers to refresh the contacts panel if getField is used
			_actApp.ViewLoaded                                  -= AppView_Loaded;
			_actApp.CurrentViewChanged                          -= _actApp_CurrentViewChanged;
			_actApp.UIOpportunityManager.OnAdjunctQuoteClick    -= UIOpportunityManager_OnAdjunctQuoteClick;
			_actApp.UIOpportunityManager.OnQuoteGenerationComplete -= UIOpportunityManager_OnQuoteGenerationComplete;
			_actApp.ViewLoaded                                  += AppView_Loaded;
			_actApp.CurrentViewChanged                          += _actApp_CurrentViewChanged;
			_actApp.UIOpportunityManager.OnAdjunctQuoteClick    += UIOpportunityManager_OnAdjunctQuoteClick;
			_actApp.UIOpportunityManager.OnQuoteGenerationComplete += UIOpportunityManager_OnQuoteGenerationComplete;

			if (CustomFunctionatlity.FenlaVia_Enabled)
			{
				_growerClass.UI.new_MenuItem(URN_Menu + "/IxviVex|CustomFunctions", "Merge Payment Plans Together", "",
					                            CustomPayment_MenuClicked, true);
			}
		}

		private void UIOpportunityManager_OnQuoteGenerationComplete(string path, OpportunityProductInfo[] products, Contact contact)
		{
		}

		/// <summary>
		/// Runs the Word merge in place of the host's quote action and returns true, which the
		/// local names cancel.
		/// </summary>
		private bool UIOpportunityManager_OnAdjunctQuoteClick()
		{
			WordMenuClicked("IxviVex|WordMerge");
			bool cancel = true;
			return cancel;
		}

		private void _actApp_CurrentViewChanged(object sender, EventArgs e)
		{
		}

		private void AppView_Loaded(object sender, ViewEventArgs e)
		{
			// Only these three views are refreshed, matched by display name, so data changed by a
			// merge shows up when they load.
			if (e.View.InterfaceDisplayName() == "Opportunities" ||
			    e.View.InterfaceDisplayName() == "Attachments" ||
			    e.View.InterfaceDisplayName() == "Activities")
			{
				e.View.RefreshView();
			}
		}

		/// <summary>
		/// Drops the references only; event subscriptions made at logon are not removed here.
		/// </summary>
		public void OnUnLoad()
		{
			_actApp                      = null;
			_actFramework                = null;
			_growerClass                 = null;
		}

		#endregion

		private void NewTemplateMenuClicked(string menuID)
		{
			Merge2Word m = new Merge2Word(_growerClass, MailMergeLicensed, QuoteMergeLicensed, _metaDataFieldMappings, JavaScriptEvaluationLicensed);
			m.NewTemplate();
		}

		private void EditTemplateMenuClicked(string menuID)
		{
			Merge2Word m = new Merge2Word(_growerClass, MailMergeLicensed, QuoteMergeLicensed, _metaDataFieldMappings, JavaScriptEvaluationLicensed);
			m.EditTemplate();
		}

		private void WordMenuClicked(string menuID)
		{
			try
			{
			    // Each click builds a new Merge2Word from the cached flags and mappings. Errors
			    // are shown with their stack trace rather than passed to the host.
			    new  Merge2Word(_growerClass, MailMergeLicensed, QuoteMergeLicensed, _metaDataFieldMappings, JavaScriptEvaluationLicensed).MergeDocuments(null, null);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace, "ERROR MERGING2", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		private void ShowOrderForm_MenuClicked(string menu)
		{
			List<string> selectedDocs = _growerClass.UI.GetSelectedDocuments();
			FileOrder f = new FileOrder(selectedDocs);

			DialogResult res = f.ShowDialog();
			if (res == DialogResult.OK)
			{
				List<string> ordered_items = f.ordered_files;
			}
		}
		
		/// <summary>
		/// Counts the invoices across all merge records and asks for confirmation; for example, one
		/// invoice across two companies reads "1 Invoice to be merged for 2 companies." After
		/// confirmation, every invoice's "Payment Type" is set to "Q" and saved one at a time. The
		/// progress bar advances once per company, not per invoice.
		/// </summary>
		private void CustomPayment_MenuClicked(string menu)
		{
			String ValidationString = "Welcome to the FenlaVia Custom function.";
			// Setup step one
			Dictionary<string, FenlaVia_MergeRecord> mergeOrders = CustomFunctionatlity.GetCompaniesToMerge(_growerClass, null);
			if (mergeOrders != null && mergeOrders.Count > 0)
			{
				// count invoices to merge
				int invoicecount = 0;
				foreach (FenlaVia_MergeRecord o in mergeOrders.Values)
				{
					if (o.invoicing != null)
						invoicecount += o.invoicing.Count;
				}
				if (MessageBox.Show(string.Format(ValidationString + "{0} Invoice{1} to be merged for {2} compan{3}.", invoicecount, (invoicecount == 1 ? "" : "s"), mergeOrders.Keys.Count, (mergeOrders.Keys.Count == 1 ? "" : "ies")), "Start FenlaVia Payment Merge ?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question ) == DialogResult.OK)
				{
					// Setup the work
					int totalWork = 0;
					ActClass_CustomSubEntities comsEnts = new ActClass_CustomSubEntities(_growerClass, "Plan");
					CustomEntityFieldDescriptor descriptor = comsEnts.getFieldDescriptor("Payment Type");

					// install progress bar
					ProgressForm pForm = new ProgressForm("Payment Plan Merge", "", mergeOrders.Keys.Count);
					pForm.Show();
					pForm.Refresh() ;
					// do the work
					foreach ( FenlaVia_MergeRecord mergeRecord in mergeOrders.Values )
					{
						pForm.stepprogresbar() ;
						if ( mergeRecord != null && mergeRecord.invoicing != null && mergeRecord.invoicing.Count >  0 )
						{
							foreach ( CustomSubEntity invoice in mergeRecord.invoicing )
							{
								comsEnts.setField( invoice, descriptor, "Q" );
								invoice.Update();
								totalWork++ ;
							}
						}
					}
					pForm.Close() ;

					MessageBox.Show (String.Format("Payment Mergers are Complete!\n\t{0} Plan{1} changed to Payment Plans", totalWork, (totalWork==1?"":"s")), "Process Complete", MessageBoxButtons.OK );

				}
			}
			else
			{
				// Reached when there are no merge records at all.
				MessageBox.Show("No Merge Records.\nNo customer with individual Payment Plans registered at this time.", "No Payments", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		
		private void MenuIDClicked(string menuID)
		{
			// The form receives the current license file and subscription checker, either of which
			// may be null if the corresponding logon step did not run.
			MergeSettingsUi.ActivationForm f = new MergeSettingsUi.ActivationForm("IxviVex Plugin",       _growerClass, _customLicensing, _ACTLicensingClass );

			if (f.ShowDialog() == DialogResult.OK)
			{
				// The form's license manager replaces the one created at logon.
				_customLicensing                = f.LicenseManager;

				if (_customLicensing.IsVerified)
				{
					// A verified license removes the activation item, so it disappears from the
					// menu.
					_growerClass.UI.remove_MenuItem(URN_Menu + "/IxviVex" );
				}

				if (_customLicensing.IsTrial || _customLicensing.IsVerified)
				{
					// A trial or verified license builds the merge menus, but CreateMenu reuses
					// the license flags and mappings computed at logon, and this handler does not
					// recompute them.
					CreateMenu();
				}
			}
		}

	}
		
}
