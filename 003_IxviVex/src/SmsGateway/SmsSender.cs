/*
 * Sends SMS text from contact records through a SOAP client and brings inbound replies back as
 * history, as part of a class over ActClass_SMS. Each send overload that does any work ends in the
 * private SendSmsToContact, which checks opt-out, validates the phone number, merges tags into the
 * text, calls the client and records history. The shared soap field must be built by
 * InitializeClient before any send, credit check or reply check uses it. Replies are pulled either
 * on demand by CheckForReplies, which loops in batches of 100 until the server reports none
 * remaining, or by a one-shot timer that re-arms itself after each pass. Send paths gather
 * per-record errors into one text and, depending on DebugMode, either throw it or show it and
 * return false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.Users;
using Act.Shared.Collections;
using IxviVex;
using IxviVex.MessageMedia.Soap;

namespace SmsGateway
{
	internal partial class SmsSender : ActClass_SMS
	{
		/// <summary>
		/// One-shot timer behind the automatic reply check; it is created on the first
		/// enableAutoCheck4Replies call and reused afterwards.
		/// </summary>
		System.Timers.Timer myTimer;
		/// <summary>
		/// Client shared by the sends, CheckAvailableCredit() and both reply checks; it stays null
		/// until InitializeClient runs.
		/// </summary>
		private IxviVex.MessageMedia_SoapClient soap;

		/// <summary>
		/// Builds the shared client from the stored account and proxy settings, replacing any
		/// earlier one, so it must run again after those settings change.
		/// </summary>
		public void InitializeClient()
		{
			soap = new MessageMedia_SoapClient(this.Settings.Username, this.Settings.Password, Settings.Proxy_Server, Settings.Proxy_Port, Settings.DefaultProxySettings, this.Settings.Proxy_Username, this.Settings.Proxy_Password);
		}

		/// <summary>
		/// Creates default settings when none are loaded, then marks this gateway as able to check
		/// replies automatically, whatever the loaded settings said.
		/// </summary>
		private void InitializeSettings()
		{
			if (Settings == null)
			{
				Settings = new PrinoLio_Settings();
			}
			Settings.Supports_AutoCheck4Replies = true;

			if (Settings.DebugMode)
			{
				try
				{
					String test = String.Format("Username={0}\nPassword={1}\nProxy={2}\nPort={3}\nProxy Username={4}\nProxy Password={5}\nProxy Domain={6}",
						Settings.Username, Settings.Password, Settings.Proxy_Server, Settings.Proxy_Port.ToString(), Settings.Proxy_Username, Settings.Proxy_Password, Settings.Proxy_Domain);

					if (Environment.UserInteractive)
					{
						MessageBox.Show(String.Format(test, "Test Settings"));
					}
				}
				catch (Exception ex)
				{
					if (Environment.UserInteractive)
					{
						MessageBox.Show(ex.Message, "Failure");
					}
				}
			}
		}

		/// <summary>
		/// Tests a set of credentials without touching the shared soap field: a separate client is
		/// built from the arguments and queried once. Failures are returned as text, not thrown,
		/// with the inner exception's message on a new line when there is one.
		/// </summary>
		public override string CheckAvailableCredit(string _Username, string _Password, string _ProxyServer, int _ProxyPort, bool _UseDefaultSettings, string _ProxyUsername, string _ProxyPassword)
		{
			try
			{
				// Local client, separate from the soap field, so a failed test leaves the working
				// connection untouched.
				IxviVex.MessageMedia_SoapClient soap = new MessageMedia_SoapClient(_Username, _Password, _ProxyServer, _ProxyPort, _UseDefaultSettings, _ProxyUsername, _ProxyPassword);
				IxviVex.MessageMedia.Soap.CheckUserResultType results = soap.get_UserInfo();
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(String.Format("Authentication successfully established as '{0}'.", _Username));
				if (results != null)
				{
					sb.AppendLine("");
					sb.AppendLine(String.Format("Account type: {0}", results.accountDetails.type));
					sb.AppendLine(String.Format("Credit balance: {0}", results.accountDetails.creditLimit));
					sb.AppendLine(String.Format("Credit remaining: {0}", results.accountDetails.creditRemaining));
					// Result reads "Available Credit:" followed by the authentication line, a
					// blank line and the type, limit and remaining lines, each ending with a
					// newline.
					return String.Format("Available Credit:{0}", sb.ToString());
				}
				else
				{
					return "Could not get balance...";
				}
			}
			catch (Exception err)
			{
				// Only one level of inner exception is reported; deeper causes are dropped.
				string inner = (err.InnerException == null) ? "" : Environment.NewLine + "Inner Exception: " + err.InnerException.Message;
				return err.Message + inner;
			}
		}

		/// <summary>
		/// Reports credit for the connection built by InitializeClient. If it has not run, the null
		/// client throws and the exception's message is returned as the result; a null reply from
		/// the service gives an empty string.
		/// </summary>
		public override string CheckAvailableCredit()
		{
			try
			{
				// Unlike the overload above, no authentication line is added, so the text starts
				// directly with the account type.
				IxviVex.MessageMedia.Soap.CheckUserResultType results = soap.get_UserInfo();
				bool noerror = results != null;
				if (noerror)
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine(String.Format("Account type: {0}", results.accountDetails.type));
					sb.AppendLine(String.Format("Credit balance: {0}", results.accountDetails.creditLimit));
					sb.AppendLine(String.Format("Credit remaining: {0}", results.accountDetails.creditRemaining));
					return String.Format("Available Credit:{0}", sb.ToString());
				}
				else
					return "";
			}
			catch (Exception err)
			{
				return err.Message;
			}
		}

		/// <summary>
		/// Shortest send form: records history as the sent type for the current user, with no
		/// regarding or details text and no copy to the user.
		/// </summary>
		private bool SendSmsToContact(Contact _Contact, PhoneNumberFieldDescriptor _PhoneNumberFieldDescriptor, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			return SendSmsToContact(_Contact, _PhoneNumberFieldDescriptor, _MessageID, _Message, _SentFrom, _RecordHistory, htSent, ac.actfwk.CurrentUser);
		}

		/// <summary>
		/// Passes null regarding and details and false for the copy flag, so the number is read
		/// from the contact itself.
		/// </summary>
		private bool SendSmsToContact(Contact _Contact, PhoneNumberFieldDescriptor _PhoneNumberFieldDescriptor, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory, HistoryType _HistoryType, User _User)
		{
			return SendSmsToContact(_Contact, _PhoneNumberFieldDescriptor, _MessageID, _Message, _SentFrom, _RecordHistory, _HistoryType, null, null, _User, false);
		}

		/// <summary>
		/// Core send used by every working send path. Order matters: opt-out is checked before the
		/// number is read so opted-out contacts are never dialled, tags are merged before the
		/// message ID is fixed, and history is written only after the service reports no failures.
		/// Invalid numbers return false; every other problem throws, which the callers turn into
		/// error text.
		/// </summary>
		private bool SendSmsToContact(Contact _Contact, PhoneNumberFieldDescriptor _PhoneNumberFieldDescriptor, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory, HistoryType _HistoryType, string _Regarding, string _Details, User _User, bool _GenerateEmail)
		{
			if (ac == null)
				throw new Exception("The connection to the Act! database has not been initialized.");

			if (_Contact == null)
				throw new Exception("You must provide one Contact to send an SMS");

			if (_GenerateEmail && (_User == null))
				throw new Exception("You must provide one User to send an SMS");

			if (_PhoneNumberFieldDescriptor == null)
				throw new Exception("You must provide a valid PhoneNumberFieldDescriptor to send an SMS");

			//1. First verify if contact has opted out, if they have opted out we throw an exception
			if (HasOptedOut(_Contact))
				throw new Exception("This contact has opted out and is not to be contacted.");

			// Filled by validatePhoneNumber with the number in the form sent to the service.
			String PhoneNumberStringValue = String.Empty;
			// When the copy flag is set, the number comes from the user's own contact record
			// rather than the target contact, so the alert reaches the user while merging still
			// uses the target contact.
			PhoneNumber PhoneNumberStringValue_Original = readPhoneNumber(_GenerateEmail ? _User.Contact : _Contact, _PhoneNumberFieldDescriptor);
			// A rejected number ends the send quietly with false (plus a dialog when interactive),
			// so bulk callers record no error text for it.
			if (!validatePhoneNumber(PhoneNumberStringValue_Original, out PhoneNumberStringValue))
			{
				if (Environment.UserInteractive)
				{
					MessageBox.Show("The phone number is not valid, the SMS has not been sent.", "Invalid Phone Number", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return false;
			}

			// A number that passes validation but normalises to nothing is treated as an error and
			// thrown, unlike the rejected case above.
			if (String.IsNullOrEmpty(PhoneNumberStringValue))
				throw new Exception(String.Format("The Phone Number of {0} is contains invalid caracters.", _PhoneNumberFieldDescriptor.DisplayName));

			//replace union tags
			Company __Company = (_Contact.CompanyID != Guid.Empty) ? ac.Companies.getCompanyBy_ID(_Contact.CompanyID.ToString()) : null;

			// The merge helper is created lazily here; other overloads in this class call merge
			// directly, so they rely on it already existing.
			if (merge == null)
			{
				merge = new ActClass_TextMerge(ac);
			}
			// Merging runs here even when the caller has already merged, so text passed in gets a
			// second pass with this contact and its company but no opportunity or activity.
			_Message = merge.MergeText(_Message, _Contact, __Company, (Opportunity)null, (IActivity)null);

			uint inMessageID;

			// Zero means "no ID chosen"; a fresh one is generated. Bulk callers pass their own
			// incrementing IDs, so each recipient in a run gets a distinct one.
			if (_MessageID == 0)
			{
				inMessageID = generateMessageID();
			}
			else
			{
				inMessageID = _MessageID;
			}

			// With LogOnly set, nothing reaches the service: the method throws with the
			// destination and merged text, so callers add that to their error report and no
			// history is written.
			if (!Settings.LogOnly)
			{
				// In debug mode an interactive user can cancel each send; Cancel returns false
				// before the service is called and before any history is written.
				if (Settings.DebugMode)
				{
					if (Environment.UserInteractive)
					{
						if (MessageBox.Show(String.Format("Destination:{0}\nMessage:{1}\nMessageID:{2}", PhoneNumberStringValue, _Message, inMessageID), "Send Information", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
						{
							return false;
						}
					}
				}

				// First argument passed as null; destination is the normalised number and the ID
				// is the one chosen above.
				SendMessagesResultType results = soap.SendMessage(null, PhoneNumberStringValue, _Message, inMessageID);

				// Any failed count throws with only the first reported error's code and content.
				if (results.failed != 0)
				{
					throw new Exception(String.Format("Destination:{0}\nError:{1} - {2}", PhoneNumberStringValue, results.errors[0].code, results.errors[0].content));
				}
			}
			else
			{
				throw new Exception(String.Format("Destination:{0}\nMessage:{1}", PhoneNumberStringValue, _Message));
			}

			// History is written for the single contact as a one-item list, carrying the
			// regarding, details, user and copy flag through unchanged.
			if (_RecordHistory != RecordHistory.No)
			{
				recordSentHistory(_RecordHistory, ac.actfwk.Contacts.GetContactAsContactList(_Contact), ac.Users.get_MyRecord(), PhoneNumberStringValue, _Message, inMessageID, _SentFrom, _HistoryType, _Regarding, _Details, _User, _GenerateEmail);
			}

			return true;
		}

		/// <summary>
		/// Pulls pending replies and returns them. Queued items are processed first and seed the
		/// result; then the service is polled 100 at a time, each reply is matched and recorded,
		/// and the batch is confirmed in one call. The loop ends only when the service reports zero
		/// remaining. On a polling or confirming failure the Q queue is written, the log is closed
		/// and a new exception is thrown; EQ is written only on the normal path.
		/// </summary>
		public override List<PrinoLio_Reply> CheckForReplies(bool ReceiveMessages = true)
		{
			System.IO.StreamWriter outp = null;

			#region REPLY LOG
			// With reply logging on, the log is opened for appending and left open for the whole
			// check; the default path is RepliesLog.txt under the roaming application data folder.
			if (Settings.ReplyLogging)
			{
				if (String.IsNullOrWhiteSpace(RepliesLogFilename))
					RepliesLogFilename = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\RepliesLog.txt";
				// Append mode keeps earlier runs; each run starts with two blank lines and a start
				// time.
				outp = new System.IO.StreamWriter(RepliesLogFilename, true);
				outp.WriteLine(Environment.NewLine + Environment.NewLine + String.Format("Started CheckForReplies at {0}", System.DateTime.Now.ToString("HH:mm:ss")));
				outp.AutoFlush = true;
			}
			#endregion REPLY LOG

			// define array
			List<PrinoLio_Reply> results1 = new List<PrinoLio_Reply>();

			// Passing false skips both queues, so only replies fetched from the service are
			// returned.
			if (ReceiveMessages)
			{
				try
				{
					Logging.WriteLine("Items in Email Inbox queue...", null, true, false);
					string res = processEmailQueue(); //try and process email inbox
					if ((Settings.ReplyLogging) && (!String.IsNullOrWhiteSpace(res)))
					{
						outp.WriteLine(res);
					}

					#region Process ReplyBox
					string replyresult = "";
					Logging.WriteLine("Items in Reply Box...", null, true, false);
					// Replaces the empty list, so the result holds the queued replies ahead of
					// those fetched below.
					results1 = processReplyQueue(out replyresult);
					if ((Settings.ReplyLogging) && (!String.IsNullOrWhiteSpace(replyresult)))
					{
						outp.WriteLine(replyresult);
					}
					#endregion Process ReplyBox
				}
				catch
				{
					// A queue that cannot be read ends the check; the log is closed first.
					if (outp != null) outp.Close();
					throw;
				}
			}

			// Makes a fresh list holding the same replies before server replies are appended.
			results1 = new List<PrinoLio_Reply>(results1.ToArray());

			try
			{
				// Controls the do/while below; it is reset on every pass from the remaining count.
				Boolean doCheckReplies = true;

				do
				{
					if (Settings.DebugMode && Environment.UserInteractive)
					{
						MessageBox.Show("About to Pull SMS's");
					}

					Logging.WriteLine("", false, true, false);
					Logging.WriteLine("Checking for incoming SMS...", null, true, false);
					// Requests at most 100 replies per call; the remaining count decides whether
					// another pass follows.
					CheckRepliesResultType params1 = soap.CheckReplies(100);

					Logging.WriteLine(String.Format("the check:\r\nnum replies: {0}", params1.replies.Length), null, true, false);
					Logging.WriteLine(String.Format("returned: {0}", params1.returned), null, true, false);
					Logging.WriteLine(String.Format("remaining: {0}", params1.remaining), null, true, false);

					if (Settings.DebugMode && Environment.UserInteractive)
					{
						MessageBox.Show("Pull Completed");
					}

					if (Settings.ReplyLogging)
					{
						outp.WriteLine(string.Format("{0}: results of democall.CheckReplies\r\nnum replies: {1}\r\nreturned: {2}\r\nremaining: {3}", System.DateTime.Now.ToString("HH:mm:ss"), params1.replies.Length, params1.returned, params1.remaining));
					}

					// Replies are confirmed only when the batch had any; an empty batch sends no
					// confirmation.
					if ((params1 != null) && (params1.replies != null) && (params1.replies.Length > 0))
					{
						List<uint> repliesForConfirmReplies = new List<uint>();
						foreach (var res1 in params1.replies)
						{
							#region REPLY LOG
							if (Settings.ReplyLogging)
							{
								outp.WriteLine(string.Format("receiptid:{0} uid:{1} date:{2} origin:{3} content:{4}", res1.receiptId, res1.uid, res1.received.Kind.Equals(DateTimeKind.Utc) ? res1.received.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") : res1.received.ToString("yyyy-MM-dd HH:mm:ss"), res1.origin, res1.content));
							}
							#endregion REPLY LOG

							//check for match
							Logging.WriteLine("", false, true, false);
							Logging.WriteLine(String.Format("receiptId:{0}\tuid:{1}", res1.receiptId, res1.uid), null, true, false);
							Logging.WriteLine("received:" + (res1.received.Kind.Equals(DateTimeKind.Utc) ? res1.received.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") : res1.received.ToString("yyyy-MM-dd HH:mm:ss")), null, true, false);
							Logging.WriteLine("origin:" + res1.origin, null, true, false);
							Logging.WriteLine("content:\r\n" + res1.content, null, true, false);

							// The match flag starts false and is set from the result of
							// recordReplyHistory below.
							PrinoLio_Reply act_rep = new PrinoLio_Reply(res1.received, res1.origin, res1.content, res1.uid, false);

							String RecordedReplyTo = "";
							String Repicient = "";
							String Company = "";
							Contact _Contact = null;

							// Records the reply as history on the matching record and fills in the
							// recorded-to text, the contact, a recipient name and company text;
							// its return value is the match flag.
							act_rep.MatchFound = recordReplyHistory(RecordHistory.FullHistoryDetails, ref act_rep, out RecordedReplyTo, out _Contact, out Repicient, out Company);

							Logging.WriteLine(Company, null, true, false);

							results1.Add(act_rep);

							if (act_rep.MatchFound && string.IsNullOrEmpty(Repicient))
							{
								Logging.WriteLine("Reply from [" + (_Contact == null ? "" : _Contact.FullName) + "] [" + (_Contact == null ? "" : _Contact.Company) + "] recorded to [" + RecordedReplyTo + "]", null, true, false);
							}
							else if (act_rep.MatchFound && !string.IsNullOrEmpty(Repicient))
							{
								Logging.WriteLine("Reply from [" + (_Contact == null ? "" : _Contact.FullName) + "] [" + (_Contact == null ? "" : _Contact.Company) + "] recorded to [" + RecordedReplyTo + "] from [" + Repicient, null, true, false);
							}
							else
							{
								Logging.WriteLine(String.Format("No contact found with this mobile, ignoring reply {0}", res1.uid), null, true, false);
							}

							if (act_rep.OptOut && Settings.ReplyLogging)
							{
								outp.WriteLine(String.Format("Reply {0} asks to opt us out!", res1.uid));
							}

							#region REPLY LOG
							if (Settings.ReplyLogging)
							{
								if (!String.IsNullOrWhiteSpace(Company))
									outp.Write("Recored Reply To: ");

								if (act_rep.MatchFound && String.IsNullOrEmpty(Repicient))
								{
									outp.WriteLine(String.Format("Reply from Contact: [{0}] : [{1}] : [{2}]", RecordedReplyTo, _Contact == null ? "" : _Contact.FullName, _Contact == null ? "" : _Contact.Company));
								}
								else if (act_rep.MatchFound && !String.IsNullOrEmpty(Repicient))
								{
									outp.WriteLine(String.Format("Reply from Contact: [{0}] : [{1}] : [{2}] : [{3}]", RecordedReplyTo, _Contact == null ? "" : _Contact.FullName, _Contact == null ? "" : _Contact.Company, Repicient));
								}
								else
									outp.WriteLine(String.Format("No contact id found with this reply {0}", res1.uid));

								if (act_rep.OptOut)
								{
									outp.WriteLine(String.Format("Reply {0} asks to opt us out!", res1.uid));
								}
							}
							#endregion REPLY LOG

							// Every reply in the batch is queued for confirmation, matched or not,
							// so unmatched replies are also cleared from the service.
							repliesForConfirmReplies.Add(res1.receiptId);
						}

						#region REPLY LOG
						if (Settings.ReplyLogging) outp.WriteLine(String.Format("Confirming replies for {0} replies", repliesForConfirmReplies.Count));
						#endregion
						// Confirmation happens after the whole batch is recorded; if it throws,
						// the catch below ends the check without confirming, so that batch may be
						// fetched again on a later check.
						soap.ConfirmReplies(repliesForConfirmReplies);
						Logging.WriteLine("Confirmed replies", null, true, false);
					}

					// A non-zero remaining count forces another pass. Example: 250 waiting gives
					// returned 100 and remaining 150, then 100 and 50, then 50 and 0, ending after
					// three passes.
					if ((params1 == null) || (params1.remaining != 0))
					{
						#region REPLY LOG
						if (Settings.ReplyLogging) outp.WriteLine(String.Format("Recheck Remainder = {0}", params1.remaining));
						#endregion
						Logging.WriteLine("", false, true, false);
						Logging.WriteLine(String.Format("Doing RE-CHECK with {0}", params1.remaining), null, true, false);
						doCheckReplies = true;
					}
					else
					{
						#region REPLY LOG
						if (Settings.ReplyLogging) outp.WriteLine("Remainder = 0");
						#endregion
						Logging.WriteLine("", false, true, false);
						Logging.WriteLine("All done, no replies left", null, true, false);
						doCheckReplies = false;
					}

				} while (doCheckReplies);
			}
			catch (Exception err)
			{
				// Only Q is written before the new exception is thrown; the message gains the
				// stack trace in debug mode, and the original exception object is not kept.
				Q.writeQueue();
				if (outp != null) outp.Close();
				throw new Exception(err.Message + (Settings.DebugMode ? err.StackTrace : ""));	//this will at least give a half decent exception description to ensure no activiy is missed
			}

			// Both queues are written on the normal path, after every batch has been confirmed.
			EQ.writeQueue();
			Q.writeQueue();

			#region REPLY LOG
			// On the exception path the writer is closed in the catch block before rethrowing.
			if (Settings.ReplyLogging)
			{
				outp.WriteLine(Environment.NewLine + Environment.NewLine + String.Format("Ended CheckForReplies at {0}", System.DateTime.Now.ToString("HH:mm:ss")));
				outp.Flush();
				outp.Close();
				outp.Dispose();
			}
			#endregion REPLY LOG

			return results1;
		}

		/// <summary>
		/// Picks the most recent opportunity by "Opportunity Date", preferring those linked to the
		/// activity; the contact's opportunities are used only when the activity is null or has
		/// none. Returns null when neither source has any.
		/// </summary>
		public Opportunity GetMostRecentOpportunity(IActivity _Activity, Contact _Contact)
		{
			Opportunity tempOpp = null;

			// An activity with opportunities returns straight away, so the contact's list is not
			// read.
			if (_Activity != null)
			{
				OpportunityList opps = _Activity.GetOpportunities();
				if ((opps != null) && (opps.Count > 0))
				{
					opps.Sort(new SortCriteria[] { new SortCriteria(ac.Opportunities.getFieldDescriptor("Opportunity Date", true), ListSortDirection.Descending) });
					return opps[0];
				}
			}

			if (_Contact != null)
			{
				OpportunityList opps = _Contact.GetOpportunities(new SortCriteria[] { new SortCriteria(ac.Opportunities.getFieldDescriptor("Opportunity Date", true), ListSortDirection.Descending) }, new IFilterCriteria[0]);
				if ((opps != null) && (opps.Count > 0))
					tempOpp = opps[0];
			}

			return tempOpp;
		}

		/// <summary>
		/// Same as the overload below with no sent-from value.
		/// </summary>
		public override bool SendSingleSMS(Activity _Activity, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, RecordHistory _RecordHistory)
		{
			return SendSingleSMS(_Activity, _PhoneNumberFieldDescriptorName, _MessageID, _Message, null, _RecordHistory);
		}

		/// <summary>
		/// Sends one SMS to the first contact, by name order, attached to the activity, merging
		/// activity tags before the core send merges again. A fresh message ID is always generated,
		/// so _MessageID is not used. Errors are collected into one text, then thrown outside debug
		/// mode or shown with a false result in debug mode.
		/// </summary>
		public override bool SendSingleSMS(Activity _Activity, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
			PhoneNumberFieldDescriptor pnfd = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);

			uint MessageID = generateMessageID();
			String errormessage = "";

			try
			{
				Contact contact = null;
				// Contacts are sorted by name, so when an activity has several contacts the one
				// first by name is chosen.
				ContactList contacts = ac.actfwk.Activities.ActivityContactsAsContactList(_Activity, ac.Contacts.SortBy_ContactName);
				if ((contacts != null) && (contacts.Count > 0))
				{
					contact = contacts[0];
				}

				Company co = (contact.CompanyID == Guid.Empty) ? null : ac.Companies.getCompanyBy_ID(contact.CompanyID.ToString());
				string messageToSend = merge.MergeText(_Message, contact, co, (Opportunity)null, _Activity);

				SendSmsToContact(contact, pnfd, MessageID, messageToSend, _SentFrom, _RecordHistory);

				// A generation-0 collection is forced after each send.
				System.GC.Collect(0);
			}
			catch (Exception err)
			{
				errormessage += err.Message + Environment.NewLine;
				if (Settings.DebugMode && (err.InnerException != null))
				{
					errormessage += err.StackTrace + Environment.NewLine + Environment.NewLine + err.InnerException.Message;
				}
			}

			// The result of SendSmsToContact is not checked, so a rejected number (which returns
			// false without throwing) still ends here with true.
			if (String.IsNullOrEmpty(errormessage))
			{
				return true;
			}

			String ErrorMessage = String.Format("The following records were unable to be processed due to the following errors: {0}", errormessage);
			// Outside debug mode errors are thrown to the caller; in debug mode they are shown
			// when interactive and reported as false.
			if (!Settings.DebugMode)
			{
				throw new Exception(ErrorMessage);
			}

			if (Environment.UserInteractive)
			{
				MessageBox.Show(ErrorMessage, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		/// <summary>
		/// Company sends are not supported here and report false without sending.
		/// </summary>
		public override bool SendSingleSMS(Company _Company, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			return false;
		}

		/// <summary>
		/// Group sends are not supported here and report false without sending.
		/// </summary>
		public override bool SendSingleSMS(Group _Group, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			return false;
		}

		/// <summary>
		/// Starts the send on a background worker with progress shown, then returns true at once,
		/// before any message is sent; errors surface later in the completion handler.
		/// </summary>
		public override bool SendSingleSMS(ContactList _ContactList, string _PhoneNumberFieldDescriptorName, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			SendBulkSmsWithProgress(_ContactList, _PhoneNumberFieldDescriptorName, _Message, _SentFrom, _RecordHistory, true);

			return true;
		}

		/// <summary>
		/// Runs a contact-list send on a BackgroundWorker so the UI stays responsive. The arguments
		/// are packed into an object array whose order DoWork unpacks by index. With progress, the
		/// worker and arguments are passed to ProgressForm_Threaded and the form is shown over the
		/// application window; without progress, the worker is started directly.
		/// </summary>
		public void SendBulkSmsWithProgress(ContactList _ContactList, string _PhoneNumberFieldDescriptorName, string _Message, string _SentFrom, RecordHistory _RecordHistory, bool _ShowProgress)
		{
			ProgressForm_Threaded v = null;

			System.ComponentModel.BackgroundWorker backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
			backgroundWorker1.WorkerReportsProgress = true;
			backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);

			// Index order must match the unpacking in backgroundWorker1_DoWork: list, field name,
			// message, sent-from, history mode.
			object[] args = new object[] { _ContactList, _PhoneNumberFieldDescriptorName, _Message, _SentFrom, _RecordHistory };

			// In this branch RunWorkerAsync is not called here; the worker is handed to the
			// progress form along with the arguments.
			if (_ShowProgress)
			{
				v = new ProgressForm_Threaded("PrinoLio Email Sending Progress...", "", _ContactList.Count, backgroundWorker1, null, args);
				v.TopMost = false;
				v.MinimizeBox = true;
				v.Show(Act.UI.ActApplication.Instance);

				v.Refresh();
			}
			else
			{
				// Returns immediately; the result arrives in backgroundWorker1_RunWorkerCompleted.
				backgroundWorker1.RunWorkerAsync(args);
			}
		}

		/// <summary>
		/// Shows the collected error text when the worker produced any; an empty or null result
		/// shows nothing. Nothing is thrown, since the caller has already returned.
		/// </summary>
		void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			string message = e.Result as string;

			if (!string.IsNullOrEmpty(message))
			{
				string t = string.Format("The following records were unable to be processed due to the following errors: {0}", message);

				if (Environment.UserInteractive)
				{
					MessageBox.Show(t, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Worker body: resolves the phone field once, generates one starting message ID and sends
		/// to each contact with the ID incremented per contact. Each contact's failure is caught
		/// and appended, so one bad record does not stop the rest. The error text becomes the
		/// worker result.
		/// </summary>
		void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			object[] o = e.Argument as object[];

			BackgroundWorker worker = sender as BackgroundWorker;

			ContactList _ContactList = null;
			string _PhoneNumberFieldDescriptorName = null;
			string _Message = null;
			string _SentFrom = null;
			RecordHistory _RecordHistory = RecordHistory.No;

			// A missing argument array leaves all values at their defaults, so the guard below
			// skips the work and the result stays null.
			if (o != null)
			{
				_ContactList = o[0] as ContactList;
				_PhoneNumberFieldDescriptorName = o[1] as string;
				_Message = o[2] as string;
				_SentFrom = o[3] as string;
				_RecordHistory = (RecordHistory)o[4];
			}

			// Without a list or field name nothing is sent and e.Result is not set.
			if ((_ContactList != null) && (_PhoneNumberFieldDescriptorName != null))
			{
				ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
				PhoneNumberFieldDescriptor pnfd = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);

				// First Create New MessageID
				uint MessageID = generateMessageID();

				String errormessage = "";

				// Progress is reported before each send, including for null contacts, so the bar
				// advances once per list entry.
				foreach (Contact contact in _ContactList)
				{
					try
					{
						worker.ReportProgress(1, new ProgressForm_Update(contact));

						if ((contact != null) && (fieldDesc != null))
						{
							// IDs run consecutively: if generateMessageID returns 500, the first
							// contact gets 500, the second 501 and so on. A field name that does
							// not resolve (fieldDesc null) skips every contact silently.
							SendSmsToContact(contact, pnfd, MessageID++, _Message, _SentFrom, _RecordHistory);
						}
					}
					catch (Exception err)
					{
						errormessage += err.Message + Environment.NewLine;
						if (Settings.DebugMode && (err.InnerException != null))
						{
							errormessage += err.StackTrace + Environment.NewLine + Environment.NewLine + err.InnerException.Message;
						}
					}
				}

				// Empty when every contact succeeded.
				e.Result = errormessage;
			}
		}

		/// <summary>
		/// Synchronous form of the list send, run on the calling thread. With progress, failures
		/// are shown in a dialog and false is returned; without progress, the collected errors are
		/// thrown. Failures in one contact do not stop the loop.
		/// </summary>
		public override bool SendSingleSMS(ContactList _ContactList, string _PhoneNumberFieldDescriptorName, string _Message, string _SentFrom, RecordHistory _RecordHistory, bool _ShowProgress)
		{
			ProgressForm frmProgress = null;

			if (_ShowProgress)
			{
				frmProgress = new ProgressForm("PrinoLio Email Sending Progress...", "", _ContactList.Count);
				frmProgress.Show();
				frmProgress.Refresh();					//force Refreshing the form
			}

			ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
			PhoneNumberFieldDescriptor phFieldDesc = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);

			// First Create New MessageID
			uint MessageID = generateMessageID();

			String errormessage = "";
			// Same per-contact scheme as the worker: consecutive IDs from one generated start,
			// null contacts skipped, errors appended per contact.
			foreach (Contact contact in _ContactList)
			{
				try
				{
					if (_ShowProgress) frmProgress.stepprogresbar(contact);

					if ((contact != null) && (fieldDesc != null))
					{
						SendSmsToContact(contact, phFieldDesc, MessageID++, _Message, _SentFrom, _RecordHistory);
					}
				}
				catch (Exception err)
				{
					errormessage += err.Message + Environment.NewLine;
					if (Settings.DebugMode)
					{
						if (err.InnerException != null)
						{
							errormessage += err.StackTrace + Environment.NewLine + Environment.NewLine + err.InnerException.Message;
						}
					}
				}
			}

			if (_ShowProgress)
			{
				frmProgress.Close();
			}

			if (string.IsNullOrEmpty(errormessage))
			{
				return true;
			}

			String FirstMessage = String.Format("The following records were unable to be processed due to the following errors: {0}", errormessage);

			// Without a progress form the caller gets an exception; with one, the user sees a
			// dialog instead.
			if (!_ShowProgress)
			{
				throw (new Exception(FirstMessage));
			}

			if (Environment.UserInteractive)
			{
				MessageBox.Show(FirstMessage, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}

			return false;
		}

		/// <summary>
		/// Merges opportunity tags first, then delegates; company tags are filled in by the core
		/// send's second merge.
		/// </summary>
		public override bool SendSingleSMS(Contact _Contact, Opportunity _Opportunity, PhoneNumberFieldDescriptor _PhoneNumberFieldDescriptor, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			string theMessage = (string)merge.MergeText(_Message, _Contact, (Company)null, _Opportunity, (IActivity)null);

			return SendSingleSMS(_Contact, _PhoneNumberFieldDescriptor, _MessageID, theMessage, _SentFrom, _RecordHistory);
		}

		/// <summary>
		/// Sends to one contact with the given ID, or a generated one when it is 0. Outside debug
		/// mode errors are thrown; in debug mode they are shown and false is returned. Debug text
		/// also adds the inner exception's stack trace.
		/// </summary>
		public override bool SendSingleSMS(Contact _Contact, PhoneNumberFieldDescriptor _PhoneNumberFieldDescriptor, uint _MessageID, string _Message, string _SentFrom, RecordHistory _RecordHistory)
		{
			string errormessage = "";

			uint MessageID = _MessageID;

			// The core send would generate one for 0 as well; generating here fixes the ID before
			// the call.
			if (_MessageID == 0)
			{
				MessageID = generateMessageID();
			}

			try
			{
				SendSmsToContact(_Contact, _PhoneNumberFieldDescriptor, MessageID, _Message, _SentFrom, _RecordHistory);

				System.GC.Collect(0);				//release the heap memory
			}
			catch (Exception _exc)
			{
				errormessage += _exc.Message + Environment.NewLine;
				if (Settings.DebugMode == true)								//write more detailed information 
				{
					if (_exc.InnerException != null)
					{
						errormessage += _exc.StackTrace + Environment.NewLine + Environment.NewLine + _exc.InnerException.Message + Environment.NewLine + Environment.NewLine + _exc.InnerException.StackTrace;
					}
				}
			}

			if (string.IsNullOrEmpty(errormessage))
			{
				return true;
			}

			String __errormessage = String.Format("{0}", errormessage);
			// Without debug mode, just the error text is thrown, with no heading added.
			if (!Settings.DebugMode)
			{
				throw (new Exception(__errormessage));
			}

			if (Environment.UserInteractive == true)
			{
				MessageBox.Show(__errormessage, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}

			return false;
		}

		/// <summary>
		/// Sends an alert to the activity's organising user, one message per contact attached to
		/// the activity, each merged with that contact's company, latest opportunity and the
		/// activity. The copy flag passed to the core send makes it read the user's own number. A
		/// duplicate match or a missing template file returns at once, leaving later contacts
		/// unprocessed.
		/// </summary>
		public override bool SendSingleSMS_Alert_ToUser(Activity _Activity, History _History, string _Template, string _Regarding, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, RecordHistory _RecordHistory, TimeZoneInfo _HistoryTimeZone, out string _ErrorMessageReferenceHistory)
		{
			_ErrorMessageReferenceHistory = String.Empty;

			ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
			PhoneNumberFieldDescriptor pnfd = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);
			uint MessageID = generateMessageID();
			String errormessage = "";

			try
			{
				List<Contact> mergedContacts = new List<Contact>();
				foreach (Contact contact in ac.actfwk.Activities.ActivityContactsAsContactList(_Activity, ac.Contacts.SortBy_ContactName))
				{
					mergedContacts.Add(contact);
				}

				// The organising user supplies the reply address, the user's own contact record
				// for merging, and the user passed to the core send.
				User us = ac.Users.getUser(_Activity.OrganizeUserId);
				String UserReplyEmailAddress = GetReplyEmailAddress(us);
				Contact me = ac.Users.get_MyRecord(us);
				// A template containing "{OLD}" means the message text is loaded from a file whose
				// path comes from merging the template.
				Boolean old = !String.IsNullOrEmpty(_Template) && _Template.Contains("{OLD}");

				foreach (Contact contact in mergedContacts)
				{
					string messageToSend = "";
					Company co = (contact.CompanyID == Guid.Empty) ? null : ac.Companies.getCompanyBy_ID(contact.CompanyID.ToString());
					Opportunity opp = GetMostRecentOpportunity(_Activity, contact);
					string template = _Template;
					string msgtext = _Message;

					// The template string is merged with '.' as the separator argument into a file
					// path; a missing file returns false at once with only a note in the reference
					// text, not an error.
					if (old)
					{
						template = merge.MergeText_CurlyBackets(template, contact, co, (Group)null, opp, _Activity, me, '.', _HistoryTimeZone);

						if (System.IO.File.Exists(template))
						{
							msgtext = System.IO.File.ReadAllText(template);
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Unable to load Union Template Tag file {0}", template);
							return false;
						}
					}

					try
					{
						if (!HasOptedOut(contact))
						{
							messageToSend = merge.MergeText(msgtext, contact, co, opp, _Activity, (History)null, me, ':', _HistoryTimeZone);

							// Dedup key: activity ID immediately followed by its occur time
							// converted to the history time zone as MM/dd/yyyy HH:mm:ss, then "; "
							// and the template's file name when there is a template.
							String HA = _Activity.ActivityId.ToString() + String.Format("{0:MM/dd/yyyy HH:mm:ss}", ActClass_TextMerge.ChangeTimezone(_Activity.OccurTime, _HistoryTimeZone));
							if (!String.IsNullOrEmpty(template))
							{
								HA = HA + "; " + System.IO.Path.GetFileName(template);
							}

							// Two key forms are checked, with "; " plus the full key and with ";"
							// plus the activity ID alone; a match on either returns true without
							// sending to this or any later contact.
							if (Is_MessageTheSame(_History, UserReplyEmailAddress, MessageID, messageToSend + "; " + HA, me, fieldDesc, true))
							{
								_ErrorMessageReferenceHistory += String.Format("Activity = {0} - {1} - Already Processed", _Activity.Regarding, _Activity.OccurTime.ToString("MM/dd/yyyy HH:mm:ss"));
								return true;
							}

							if (Is_MessageTheSame(_History, UserReplyEmailAddress, MessageID, messageToSend + ";" + _Activity.ActivityId.ToString(), me, fieldDesc, true))
							{
								_ErrorMessageReferenceHistory += String.Format("Activity = {0} - {1} - Already Processed", _Activity.Regarding, _Activity.OccurTime.ToString("MM/dd/yyyy HH:mm:ss"));
								return true;
							}

							// The copy flag is true, so the number is read from the user's record;
							// regarding is "SMS Alert: " plus the dedup key and details is the key
							// itself.
							if (SendSmsToContact(contact, pnfd, MessageID++, messageToSend, UserReplyEmailAddress, _RecordHistory, htAlert, "SMS Alert: " + HA, HA, us, true))
							{
								_ErrorMessageReferenceHistory += String.Format("Sent {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
							}
							else
							{
								_ErrorMessageReferenceHistory += String.Format("Unable to send {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
								// A failure history entry is only written when htError is set;
								// errors from writing it are ignored.
								if (htError != null)
								{
									try
									{
										AddHistoryEntry(contact, "Failed", messageToSend, true);
									}
									catch
									{
									}
								}
							}
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Skipping {0} @ {1}, has opted out...{2}", contact.FullName, contact.Company, Environment.NewLine);
						}
					}
					catch (Exception err)
					{
						// Per-contact errors are added to both the error text and the reference
						// text, and the loop moves to the next contact.
						errormessage += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err.Message);
						_ErrorMessageReferenceHistory += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err.Message);

						if (htError != null)
						{
							try
							{
								AddHistoryEntry(contact, err.Message, messageToSend, true);
							}
							catch
							{
							}
						}
					}
				}

				System.GC.Collect(0);
			}
			catch (Exception ex1)
			{
				errormessage += ex1.Message + Environment.NewLine;
				if (Settings.DebugMode && (ex1.InnerException != null))
				{
					errormessage += ex1.StackTrace + Environment.NewLine + Environment.NewLine + ex1.InnerException.Message;
				}
			}

			// Skipped, opted-out and already-processed contacts add no error text, so they still
			// end with true.
			if (String.IsNullOrEmpty(errormessage))
			{
				return true;
			}

			String t = String.Format("The following records were unable to be processed due to the following errors: {0}", errormessage);
			if (!Settings.DebugMode)
			{
				throw new Exception(t);
			}

			if (Environment.UserInteractive)
			{
				MessageBox.Show(t, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		/// <summary>
		/// Sends an activity alert to the activity's contacts when _SendTo is empty or contains
		/// "Contacts"; any other value leaves the list empty, so nothing is sent and true is
		/// returned. Field, phone field and null activity are checked up front and thrown before
		/// any work. Duplicates skip only that contact, and with _SendNow false each contact is
		/// reported as not sent without a send.
		/// </summary>
		public override bool SendSingleSMS_Alert(Activity _Activity, History _History, string _Template, string _SendTo, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, RecordHistory _RecordHistory, TimeZoneInfo _HistoryTimeZone, out string _ErrorMessageReferenceHistory, out string _ErrorMessage, Boolean _SendNow)
		{
			if (_Activity == null)
			{
				throw new NullReferenceException("The activity to send an alert for is null.");
			}

			_ErrorMessageReferenceHistory = String.Empty;

			ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
			if (fieldDesc == null)
			{
				throw new NullReferenceException(String.Format("Unable to find the field {0}.", _PhoneNumberFieldDescriptorName));
			}

			PhoneNumberFieldDescriptor pnfd = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);
			if (pnfd == null)
			{
				throw new NullReferenceException(String.Format("The field {0} is not a phone number field.", _PhoneNumberFieldDescriptorName));
			}

			//prepare unique ID for current dispatcher
			uint MessageID = generateMessageID();
			_ErrorMessage = "";

			try
			{
				List<Contact> list = new List<Contact>();

				// The contacts are copied into a list first, and the list is walked later.
				if (String.IsNullOrEmpty(_SendTo) || _SendTo.Contains("Contacts"))
				{
					foreach (Contact contact in ac.actfwk.Activities.ActivityContactsAsContactList(_Activity, ac.Contacts.SortBy_ContactName))
					{
						list.Add(contact);
					}
				}

				// A missing organising user is thrown inside the try, so it becomes error text
				// rather than escaping directly.
				User us = ac.Users.getUser(_Activity.OrganizeUserId);

				if (us == null)
				{
					throw new NullReferenceException(String.Format("Transformed puser is NULL: To be processed via userID {0}", _Activity.OrganizeUserId.ToString()));
				}

				String UserReplyEmailAddress = GetReplyEmailAddress(us);
				Contact me = ac.Users.get_MyRecord(us);

				// Same "{OLD}" file rule as the user alert: the merged template names the file,
				// and a missing file returns false at once.
				Boolean messageFromFile = !String.IsNullOrEmpty(_Template) && _Template.Contains("{OLD}");

				foreach (Contact contact in list)
				{
					Company company = (contact.CompanyID == Guid.Empty) ? null : ac.Companies.getCompanyBy_ID(contact.CompanyID.ToString());
					Opportunity opp = GetMostRecentOpportunity(_Activity, contact);
					string template = _Template;
					string messageText = _Message;

					if (messageFromFile)
					{
						_ErrorMessageReferenceHistory += String.Format("Template: {0}{1}", template, Environment.NewLine);
						template = merge.MergeText_CurlyBackets(template, contact, company, (Group)null, opp, _Activity, me, '.', _HistoryTimeZone);

						if (System.IO.File.Exists(template))
						{
							messageText = System.IO.File.ReadAllText(template);
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Unable to load Union Template Tag file {0}", template);
							return false;
						}
					}

					// The history details are cleaned once per contact for the reference text and
					// duplicate check.
					string detailz = (_History != null) ? ActClass2.clean_Details(_History.Details) : string.Empty;
					string finalSentMessage = string.Empty;

					try
					{
						if (!HasOptedOut(contact))
						{
							finalSentMessage = merge.MergeText(messageText, contact, company, opp, _Activity, (History)null, me, ':', _HistoryTimeZone);

							String AlertCheck = _Activity.ActivityId.ToString() + String.Format("{0:MM/dd/yyyy HH:mm:ss}", ActClass_TextMerge.ChangeTimezone(_Activity.OccurTime, _HistoryTimeZone));
							if (!String.IsNullOrEmpty(template))
							{
								AlertCheck = AlertCheck + "; " + System.IO.Path.GetFileName(template);
							}

							if (_History != null)
							{
								_ErrorMessageReferenceHistory += String.Format("History: {0} - {1}", _History.Regarding, detailz) + Environment.NewLine;

								// Unlike the user alert, the dedup key is checked only against the
								// given history and with the target contact, and a match skips
								// just this contact.
								if (Is_MessageTheSame(_History, UserReplyEmailAddress, MessageID, finalSentMessage + "; " + AlertCheck, contact, fieldDesc, false))
								{
									_ErrorMessageReferenceHistory += String.Format("Activity = {0} - {1} - Already Processed", _Activity.Regarding, _Activity.OccurTime.ToString("MM/dd/yyyy HH:mm:ss")) + Environment.NewLine;
									continue;
								}
							}

							// With _SendNow false, the message is merged and checked for
							// duplicates but not sent.
							if (_SendNow)
							{
								if (SendSmsToContact(contact, pnfd, MessageID++, finalSentMessage, UserReplyEmailAddress, _RecordHistory, htAlert, "SMS Alert: " + AlertCheck, AlertCheck, us, false))
								{
									_ErrorMessageReferenceHistory += String.Format("Sent {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
								}
								else
								{
									_ErrorMessageReferenceHistory += String.Format("Unable to send {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
									if (htError != null)
									{
										try
										{
											AddHistoryEntry(contact, "Failed", finalSentMessage, false);
										}
										catch
										{
										}
									}
								}
							}
							else
							{
								_ErrorMessageReferenceHistory += String.Format("Not sent {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
							}
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Skipping {0} @ {1}, has opted out...{2}", contact.FullName, contact.Company, Environment.NewLine);
						}
					}
					catch (Exception err6)
					{
						_ErrorMessage += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err6.Message);
						_ErrorMessageReferenceHistory += String.Format("Unable to process {0} @ {1} : {2} : {3} : {4}", contact.FullName, contact.Company, Environment.NewLine, err6.Message, err6.StackTrace);
						if (htError != null)
						{
							try
							{
								AddHistoryEntry(contact, "Failed", finalSentMessage, false);
							}
							catch
							{
							}
						}
					}
				}

				System.GC.Collect(0);
			}
			catch (Exception exception2)
			{
				_ErrorMessage += exception2.Message + Environment.NewLine;
				if (Settings.DebugMode && (exception2.InnerException != null))
				{
					_ErrorMessage += exception2.StackTrace + Environment.NewLine + Environment.NewLine + exception2.InnerException.Message;
				}
			}

			// Skipped and unsent contacts add no error text, so they still give true.
			if (String.IsNullOrEmpty(_ErrorMessage))
			{
				return true;
			}

			string t = string.Format("Unable to process the following records: {0}", _ErrorMessage);
			if (!Settings.DebugMode)
			{
				throw new Exception(t);
			}

			if (Environment.UserInteractive)
			{
				MessageBox.Show(t, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		/// <summary>
		/// Sends an alert to one contact on behalf of its record manager. Here the template file is
		/// read whether or not the template contains "{OLD}", so the template must always name an
		/// existing file, or false is returned with a note. A null template throws inside the try
		/// and becomes error text.
		/// </summary>
		public override bool SendSingleSMS_Alert(Contact _Contact, string _Regarding, History _History, string _Template, string _Subject, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, RecordHistory _RecordHistory, TimeZoneInfo _HistoryTimeZone, out string _ErrorMessageReferenceHistory, out string _ErrorMessage)
		{
			_ErrorMessageReferenceHistory = String.Empty;

			ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
			PhoneNumberFieldDescriptor pnfd = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);
			uint MessageID = generateMessageID();
			_ErrorMessage = "";

			try
			{
				List<Contact> list = new List<Contact>();
				list.Add(_Contact);

				// The record manager's user supplies the reply address and the "me" record used
				// when merging.
				User us = ac.Users.getUser(_Contact.RecordManagerID);
				String UserReplyEmailAddress = GetReplyEmailAddress(us);
				Console.Out.WriteLine(String.Format("Reply email address: {0}", UserReplyEmailAddress));
				Contact me = ac.Users.get_MyRecord(us);
				// With "{OLD}" present the template is first merged into a path; otherwise it is
				// used as a path unchanged by the file check below.
				Boolean messageFromFile = _Template.Contains("{OLD}");

				foreach (Contact contact in list)
				{
					Company company = (contact.CompanyID == Guid.Empty) ? null : ac.Companies.getCompanyBy_ID(contact.CompanyID.ToString());
					string template = _Template;
					string messageText = _Message;

					if (messageFromFile)
					{
						template = merge.MergeText_CurlyBackets(template, contact, company, (Group)null, (Opportunity)null, (Activity)null, me, '.', _HistoryTimeZone);
						_ErrorMessageReferenceHistory += String.Format("Template: {0}{1}", template, Environment.NewLine);
					}

					// This check sits outside the "{OLD}" branch, unlike in SendAlertMessage.
					if (System.IO.File.Exists(template))
					{
						messageText = System.IO.File.ReadAllText(template);
					}
					else
					{
						_ErrorMessageReferenceHistory += String.Format("Unable to load Union Template Tag file {0}", template);
						return false;
					}

					string detailz = (_History != null) ? ActClass2.clean_Details(_History.Details) : string.Empty;
					string finalSentMessage = string.Empty;

					try
					{
						if (!HasOptedOut(contact))
						{
							finalSentMessage = merge.MergeText(messageText, contact, company, (Opportunity)null, (IActivity)null, (History)null, me, ':', _HistoryTimeZone);
							Console.Out.WriteLine("Sending SMS alert...");
							Console.Out.WriteLine(String.Format("Regarding: {0} Template: {1}", _Regarding, template));

							// Regarding gains "; " and the full template path, while details gains
							// only its file name.
							string regarding = _Regarding;
							string details = _Regarding;
							if (!String.IsNullOrEmpty(template))
							{
								regarding = regarding + "; " + template;
								details = details + "; " + System.IO.Path.GetFileName(template);
							}

							// When a history is supplied, the contact is only noted in the
							// reference text and skipped, with no send.
							if (_History != null)
							{
								_ErrorMessageReferenceHistory += String.Format("History: {0} - {1}", _History.Regarding, detailz) + Environment.NewLine;
								continue;
							}

							// Commas are turned into semicolons on both sides and the comparison
							// ignores case, before the stricter Is_MessageTheSame check runs.
							string sentCheck = finalSentMessage + "; " + regarding;
							if (sentCheck.Replace(",", ";").Equals(detailz.Replace(",", ";"), StringComparison.CurrentCultureIgnoreCase))
							{
								if (Is_MessageTheSame(_History, UserReplyEmailAddress, MessageID, finalSentMessage + "; " + regarding, contact, fieldDesc, false))
								{
									_ErrorMessageReferenceHistory += String.Format("Skipping already sent {0}, Regarding {1}", template, _Regarding) + Environment.NewLine;
									continue;
								}
							}

							// Sends with the record manager as user and no copy flag, so the
							// contact's own number is used.
							if (SendSmsToContact(contact, pnfd, MessageID++, finalSentMessage, UserReplyEmailAddress, _RecordHistory, htAlert, regarding, details, us, false))
							{
								_ErrorMessageReferenceHistory += String.Format("Sent {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
							}
							else
							{
								_ErrorMessageReferenceHistory += String.Format("Unable to send {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
								if (htError != null)
								{
									try
									{
										AddHistoryEntry(contact, "Failed", finalSentMessage, false);
									}
									catch
									{
									}
								}
							}
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Skipping {0} @ {1}, has opted out...{2}", contact.FullName, contact.Company, Environment.NewLine);
						}
					}
					catch (Exception err)
					{
						_ErrorMessage += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err.Message);
						_ErrorMessageReferenceHistory += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err.Message);

						if (htError != null)
						{
							try
							{
								AddHistoryEntry(contact, "Failed", finalSentMessage, false);
							}
							catch
							{
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				_ErrorMessage += err.Message + Environment.NewLine;
				if (Settings.DebugMode && (err.InnerException != null))
				{
					_ErrorMessage += err.StackTrace + Environment.NewLine + Environment.NewLine + err.InnerException.Message;
				}
			}

			if (String.IsNullOrEmpty(_ErrorMessage))
			{
				return true;
			}

			string t = string.Format("Unable to process the following records: {0}", _ErrorMessage);
			if (!Settings.DebugMode)
			{
				throw new Exception(t);
			}

			if (Environment.UserInteractive)
			{
				MessageBox.Show(t, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		/// <summary>
		/// Same flow as the contact alert overload above, with one difference: the template file is
		/// read only when the template contains "{OLD}", so otherwise _Message is sent as given
		/// after merging. A missing file in that case returns false with a note, and a null
		/// template throws inside the try and becomes error text.
		/// </summary>
		public bool SendAlertMessage(Contact _Contact, string _Regarding, History _History, string _Template, string _Subject, string _PhoneNumberFieldDescriptorName, uint _MessageID, string _Message, RecordHistory _RecordHistory, TimeZoneInfo _HistoryTimeZone, out string _ErrorMessageReferenceHistory, out string _ErrorMessage)
		{
			_ErrorMessageReferenceHistory = String.Empty;

			ContactFieldDescriptor fieldDesc = ac.Contacts.getFieldDescriptor(_PhoneNumberFieldDescriptorName);
			PhoneNumberFieldDescriptor pnfd = ac.MutableEntities.getPhoneNumberFieldDescriptor(fieldDesc);
			uint MessageID = generateMessageID();
			_ErrorMessage = "";

			try
			{
				List<Contact> list = new List<Contact>();
				list.Add(_Contact);

				User us = ac.Users.getUser(_Contact.RecordManagerID);
				String UserReplyEmailAddress = GetReplyEmailAddress(us);
				Console.Out.WriteLine(String.Format("Reply email address: {0}", UserReplyEmailAddress));
				Contact me = ac.Users.get_MyRecord(us);
				Boolean messageFromFile = _Template.Contains("{OLD}");

				foreach (Contact contact in list)
				{
					Company company = (contact.CompanyID != Guid.Empty) ? ac.Companies.getCompanyBy_ID(contact.CompanyID.ToString()) : null;
					string template = _Template;
					string messageText = _Message;

					// Only templates marked "{OLD}" are merged into a path and loaded; others
					// leave messageText as _Message.
					if (messageFromFile)
					{
						template = merge.MergeText_CurlyBackets(template, contact, company, (Group)null, (Opportunity)null, (Activity)null, me, '.', _HistoryTimeZone);
						_ErrorMessageReferenceHistory += String.Format("Template: {0}{1}", template, Environment.NewLine);

						if (System.IO.File.Exists(template))
						{
							messageText = System.IO.File.ReadAllText(template);
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Unable to load Union Template Tag file {0}", template);
							return false;
						}
					}

					string detailz = (_History != null) ? ActClass2.clean_Details(_History.Details) : string.Empty;
					string finalSentMessage = string.Empty;

					try
					{
						if (!HasOptedOut(contact))
						{
							finalSentMessage = merge.MergeText(messageText, contact, company, (Opportunity)null, (IActivity)null, (History)null, me, ':', _HistoryTimeZone);
							Console.Out.WriteLine("Sending SMS alert...");
							Console.Out.WriteLine(String.Format("Regarding: {0} Template: {1}", _Regarding, template));

							string regarding = _Regarding;
							string details = _Regarding;
							if (!String.IsNullOrEmpty(template))
							{
								regarding = regarding + "; " + template;
								details = details + "; " + System.IO.Path.GetFileName(template);
							}

							if (_History != null)
							{
								_ErrorMessageReferenceHistory += String.Format("History: {0} - {1}", _History.Regarding, detailz) + Environment.NewLine;
								continue;
							}

							string sentCheck = finalSentMessage + "; " + regarding;
							if (sentCheck.Replace(",", ";").Equals(detailz.Replace(",", ";"), StringComparison.CurrentCultureIgnoreCase))
							{
								if (Is_MessageTheSame(_History, UserReplyEmailAddress, MessageID, finalSentMessage + "; " + regarding, contact, fieldDesc, false))
								{
									_ErrorMessageReferenceHistory += String.Format("Skipping already sent {0}, Regarding {1}", template, _Regarding) + Environment.NewLine;
									continue;
								}
							}

							if (SendSmsToContact(contact, pnfd, MessageID++, finalSentMessage, UserReplyEmailAddress, _RecordHistory, htAlert, regarding, details, us, false))
							{
								_ErrorMessageReferenceHistory += String.Format("Sent {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
							}
							else
							{
								_ErrorMessageReferenceHistory += String.Format("Unable to send {0} @ {1}{2}", contact.FullName, contact.Company, Environment.NewLine);
								if (htError != null)
								{
									try
									{
										AddHistoryEntry(contact, "Failed", finalSentMessage, false);
									}
									catch
									{
									}
								}
							}
						}
						else
						{
							_ErrorMessageReferenceHistory += String.Format("Skipping {0} @ {1}, has opted out...{2}", contact.FullName, contact.Company, Environment.NewLine);
						}
					}
					catch (Exception err)
					{
						_ErrorMessage += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err.Message);
						_ErrorMessageReferenceHistory += String.Format("Unable to process {0} @ {1} : {2} : {3}", contact.FullName, contact.Company, Environment.NewLine, err.Message);

						if (htError != null)
						{
							try
							{
								AddHistoryEntry(contact, "Failed", finalSentMessage, false);
							}
							catch
							{
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				_ErrorMessage += err.Message + Environment.NewLine;
				if (Settings.DebugMode && (err.InnerException != null))
				{
					_ErrorMessage += err.StackTrace + Environment.NewLine + Environment.NewLine + err.InnerException.Message;
				}
			}

			if (String.IsNullOrEmpty(_ErrorMessage))
			{
				return true;
			}

			string t = string.Format("Unable to process the following records: {0}", _ErrorMessage);
			if (!Settings.DebugMode)
			{
				throw new Exception(t);
			}

			if (Environment.UserInteractive)
			{
				MessageBox.Show(t, "Errors Encountered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		#region Autocheck for SMS
		/// <summary>
		/// Arms the one-shot reply timer at the given number of minutes: 5 gives 5 × 60 × 1000 =
		/// 300000 ms. Zero or negative minutes give an interval the timer rejects, and values above
		/// 35791 wrap in int arithmetic to a negative interval.
		/// </summary>
		public override void enableAutoCheck4Replies(int _MinuteInterval)
		{
			if (myTimer == null)
			{
				// The first call creates the timer; later calls only change its interval.
				myTimer = new System.Timers.Timer(_MinuteInterval * 60 * 1000);
			}
			else
			{
				myTimer.Interval = _MinuteInterval * 60 * 1000;
			}
			// Removing before adding keeps a single handler subscribed however often this is
			// called.
			myTimer.Elapsed -= new System.Timers.ElapsedEventHandler(myTimer_Elapsed);
			myTimer.Elapsed += new System.Timers.ElapsedEventHandler(myTimer_Elapsed);
			// With AutoReset off the timer fires once; the handler restarts it when done, so
			// passes never overlap.
			myTimer.AutoReset = false;
			myTimer.Stop();
			myTimer.Start();
		}

		/// <summary>
		/// One automatic pass: processes both queues, fetches a single batch of up to 100 replies,
		/// records each and confirms it alone, then writes both queues. A failure on one reply
		/// skips its confirmation and moves on; a failure outside that loop is logged and shown
		/// when interactive. The timer is restarted in every case.
		/// </summary>
		private void myTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			System.IO.StreamWriter writer = null;
			try
			{
				// The append flag follows ReplyLogging, so with logging off the file is
				// overwritten on each pass rather than left untouched.
				writer = new System.IO.StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\RepliesLog.txt", Settings.ReplyLogging);
				writer.AutoFlush = true;
				try
				{
					processEmailQueue();
					string replyresult;
					processReplyQueue(out replyresult);

					// Only one batch is fetched per tick; anything remaining is picked up on the
					// next tick.
					CheckRepliesResultType results = soap.CheckReplies(100);

					writer.WriteLine(string.Format("{0}: results of soap.CheckReplies\r\nnum replies: {1}\r\nreturned: {2}\r\nremaining: {3}", System.DateTime.Now.ToString("HH:mm:ss"), results.replies.Length, results.returned, results.remaining));

					// Replies are handled only when the service reports a non-zero returned count.
					if (results.returned != 0)
					{
						foreach (var reply in results.replies)
						{
							try
							{
								writer.WriteLine(string.Format("receiptid:{0} uid:{1} date:{2} origin:{3} content:{4}", reply.receiptId, reply.uid, reply.received.Kind.Equals(DateTimeKind.Utc) ? reply.received.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") : reply.received.ToString("yyyy-MM-dd HH:mm:ss"), reply.origin, reply.content));

								String RecordedReplyTo = "";
								String Repicient = "";
								String Company = "";
								Contact _Contact = null;

								PrinoLio_Reply act_rep = new PrinoLio_Reply(reply.received, reply.origin, reply.content, reply.uid, false);
								act_rep.MatchFound = recordReplyHistory(RecordHistory.FullHistoryDetails, ref act_rep, out RecordedReplyTo, out _Contact, out Repicient, out Company);

								if (act_rep.MatchFound && String.IsNullOrEmpty(Repicient))
								{
									writer.WriteLine(String.Format("Reply from Contact: [{0}] : [{1}] : [{2}]", RecordedReplyTo, _Contact == null ? "" : _Contact.FullName, _Contact == null ? "" : _Contact.Company));
								}
								else if (act_rep.MatchFound && !String.IsNullOrEmpty(Repicient))
								{
									writer.WriteLine(String.Format("Reply from Contact: [{0}] : [{1}] : [{2}] : [{3}]", RecordedReplyTo, _Contact == null ? "" : _Contact.FullName, _Contact == null ? "" : _Contact.Company, Repicient));
								}
								else
								{
									writer.WriteLine(String.Format("No contact id found with this reply {0}", reply.uid));
								}

								if (act_rep.OptOut)
								{
									writer.WriteLine(String.Format("Reply {0} asks to opt us out!", reply.uid));
								}

								// Each reply is confirmed right after it is recorded; if recording
								// throws, the catch skips this call, so that reply stays
								// unconfirmed.
								soap.ConfirmReplies(new List<uint> { reply.receiptId });
							}
							catch (Exception)
							{
							}
						}
					}
					EQ.writeQueue();
					Q.writeQueue();
				}
				catch (Exception err)
				{
					try
					{
						// In debug mode the message adds the stack trace and the client's user ID;
						// the dialog then appends the stack trace again.
						string message = err.Message + (Settings.DebugMode ? "\r\n" + err.StackTrace + "\r\nUser: " + soap.authentication.userId : "");

						if (Environment.UserInteractive)
						{
							MessageBox.Show(message + "\r\n" + err.StackTrace, "PrinoLio " + ActClass_SMS.VersionString + " - Checking for Replies", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}

						writer.WriteLine("Error: " + message);
					}
					catch
					{
					}
				}
			}
			finally
			{
				if (writer != null) writer.Close();
				// Restarting here re-arms the timer after every pass, including failed ones.
				myTimer.Start();
			}
		}

		/// <summary>
		/// Stops the timer; a pass already running still restarts it from its finally block.
		/// </summary>
		public override void disableAutoCheck4Replies()
		{
			if (myTimer != null)
			{
				myTimer.Stop();
			}
		}

		#endregion Autocheck for SMS

	}
}
