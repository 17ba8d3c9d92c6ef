/*
 * Runs a merge over a list of record combinations and then does optional follow-up work for each
 * one. For every combination it builds an output name and an optional password. It then merges a
 * Word template into a document, or it builds an email with attachments and a merged body. Last,
 * it can schedule an activity. One Word instance is held in a local and passed by reference to
 * every merge and save call, so one record reuses the instance left by the one before. After the
 * loop that instance is closed unless a document was left visible, and saved documents may then be
 * opened.
 */
using Act.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using System.Windows.Forms;
namespace IxviVex
{
	public partial class Merge2Word
	{
		/// <summary>
		/// Merges each combination as the settings direct. Any exception is caught and shown in a
		/// message box with its stack trace, so the caller never sees a failure. The finally block
		/// closes the log whether the merge succeeded, failed or returned early.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void merge(List<Merge_Records> combinations, Quotes4Act_Settings settings)
		{
			// The signed-in user's contact is passed to every doMerge call beside the record's own
			// contact, company, group and opportunity.
			Contact contact = this.framework.CurrentUser.Contact;
			// Starts as null and is created or replaced through the ref arguments of the merge and
			// save helpers. Every record and attachment in this run shares it.
			WordClass word_Base = null;

			try
			{
				List<string> documentsToOpen = new List<string>();
				// When the configured history type cannot be resolved, a fixed type is used
				// instead and the setting is overwritten before any record is processed.
				HistoryType historyType = this.actContext.Histories.get_HistoryType(settings.HistoryType);

				if (historyType == null)
				{
					historyType = this.actContext.Histories.get_HistoryType("{CONTACT}");
					settings.HistoryType = "Toprocess";
				}
				// These flags are copied before the loop because the open-documents step after the
				// loop depends on them.
				bool mergeToEmail = settings.MergeToEmail;
				bool openDocument = settings.OpenDocument;
				this.taxRate = settings.TaxRate;

				try
				{
					// A failed lookup is caught and stored as null so that the merge can go on
					// without the amount field.
					this.amountField = this.actContext.Opportunities.getFieldDescriptor("{_StockPriceWhole}", true);
				}
				catch
				{
					this.amountField = null;
				}
				// Becomes true when a merged document is shown in Word rather than saved as an
				// attachment. That keeps the shared Word instance from being closed at the end.
				bool documentShown = false;
				int recordCount;
				// Computed only for the log message.
				if (combinations == null)
				{
					recordCount = 0;
				}
				else
				{
					recordCount = combinations.Count;
				}
				this.WriteLog(string.Format("{0}\\r\\nMerging Records...", recordCount));
				foreach (Merge_Records current in combinations)
				{
					// The copy-to value depends on the record's contact and is passed to every
					// save call for this record.
					string copyTo = this.GetCopyTo(current.CONTACT, settings);
					this.WriteLog(string.Format("\r\nGetting Template Mergeable Document ({0}).", copyTo));
					// An empty template setting gives an empty path rather than a merged one.
					string mergeable_document_path = string.IsNullOrEmpty(settings.DocumentTemplate) ? "" : this.MergeFilePathText(settings.DocumentTemplate, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, null);
					int last_page_position_in_document = 0;
					// The PDF flag is set when either the merge or the attachments go to PDF. The
					// method gives back a last-page position through its out parameter, and every
					// doMerge call for this record uses that value.
					string outputName = this.GenerateOutputName(current, mergeable_document_path, settings.MergeToPDF || settings.AttachAsPDF, settings.FilenameTemplate, out last_page_position_in_document, "");
					this.WriteLog(string.Format("\r\nTemplate Mergeable Document: {0}.", outputName));

					// A blank password setting gives an empty password, and the helpers treat that
					// as no password.
					string documentPassword = string.IsNullOrWhiteSpace(settings.DocumentPassword) ? "" : this.MergeTemplateText(settings.DocumentPassword, "", current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, null, "");

					bool mergeToDocument = settings.MergeToDocument;

					if (mergeToDocument)
					{
						this.WriteLog(string.Format("Merging: {0}.", mergeable_document_path));

						// A false result skips both attaching and showing, so nothing from this
						// record is added to the documents to open.
						if (this.doMerge(mergeable_document_path, contact, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, current.CUSTOMENTITY, settings.DisplayHiddenProducts, ref word_Base, last_page_position_in_document))
						{
							bool attachDocument = settings.AttachDocument;
							if (attachDocument)
							{
								this.WriteLog(string.Format("Merged: {0}.", mergeable_document_path));
								// Saves the merged document, records history and returns the saved
								// path. Only this path feeds the documents that may be opened
								// after the loop.
								string merged_document_path = this.Merged2Word_CreateHistoryActivityGetMergedDocumentPath(ref word_Base, current, mergeable_document_path, settings.AttachDocument, historyType, settings.MergeToPDF, settings.OpenDocument, settings.FilenameTemplate, documentPassword, "", copyTo, true);

								documentsToOpen.Add(merged_document_path);
								this.WriteLog(string.Format("QUOTES. Merged Document Path. {0}.", merged_document_path));
							}
							else
							{
								// When the document is not being attached, the merged result is
								// left visible to the user. The flag set next keeps Word from
								// being closed.
								word_Base.setVisible(true);
								documentShown = true;
							}
						}
					}
					else
					{
						bool flag5;
						// The email branch runs when the record is to be emailed or sent to
						// related contacts. If neither is set and no document merge was asked for,
						// only activity scheduling can take place.
						if (!settings.MergeToEmail)
						{
							flag5 = settings.MergeToRelatedContacts;
						}
						else
						{
							flag5 = true;
						}
						if (flag5)
						{
							List<string> attachments = new List<string>();
							string combinedAttachmentNames = "";
							bool attachSelectedDocuments = settings.AttachSelectedDocuments;
							if (attachSelectedDocuments)
							{
								List<string> documentsToAttach;
								// The user interface returns documents already on the selected
								// entities, which are attached as they are. Through the out list
								// it also returns files that this loop processes one by one.
								List<string> selectedDocuments = this.actContext.UserInterface.GetSelectedDocuments(new List<string>
								{
									StringDecoder.Strings.FJXR3KWvpK(100704),
									StringDecoder.Strings.FJXR3KWvpK(100716),
									StringDecoder.Strings.FJXR3KWvpK(100730),
									StringDecoder.Strings.FJXR3KWvpK(100742),
									StringDecoder.Strings.FJXR3KWvpK(100756)
								}, out documentsToAttach);
								// When both lists are empty the whole block is skipped, so no
								// progress form is shown.
								if (selectedDocuments.Count > 0 || documentsToAttach.Count > 0)
								{
									this.WriteLog(string.Format("Collected {0} document(s) from selected entities.", selectedDocuments.Count));
									// A dialog to set the order appears only when there are two or
									// more files.
									if (documentsToAttach.Count > 1)
									{
										this.WriteLog(string.Format("Collected {0} documents for ordering.", documentsToAttach.Count));

										FileOrder fileOrder = new FileOrder(documentsToAttach);
										if (fileOrder.ShowDialog() == DialogResult.OK)
										{
											documentsToAttach = fileOrder.ordered_files;
										}
										else
										{
											this.WriteLog("No documents will be attached.");
											// Cancelling the order dialog returns from merge at
											// once. The remaining records, the closing of Word and
											// the opening of documents after the loop do not run,
											// but the finally block still closes the log.
											return;
										}
									}
									ProgressForm progressForm = new ProgressForm(StringDecoder.Strings.FJXR3KWvpK(100960), "", selectedDocuments.Count);
									progressForm.Show();
									progressForm.Refresh();
									List<string> pdfsToCombine = new List<string>();
									if (selectedDocuments.Count > 0)
									{
										attachments.AddRange(selectedDocuments);
									}
									foreach (string documentPath in documentsToAttach)
									{
										progressForm.stepprogresbar(documentPath);
										this.WriteLog(string.Format("Adding selected document: {0}.", documentPath));
										bool flag7;
										// A file is converted only when attach-as-PDF is on and
										// its name ends with one of four listed extensions,
										// compared without regard to case.
										if (settings.AttachAsPDF)
										{
											if (!documentPath.EndsWith(StringDecoder.Strings.FJXR3KWvpK(101084), StringComparison.CurrentCultureIgnoreCase) && !documentPath.EndsWith(StringDecoder.Strings.FJXR3KWvpK(101096), StringComparison.CurrentCultureIgnoreCase) && !documentPath.EndsWith(StringDecoder.Strings.FJXR3KWvpK(101108), StringComparison.CurrentCultureIgnoreCase))
											{
												flag7 = documentPath.EndsWith(StringDecoder.Strings.FJXR3KWvpK(101122), StringComparison.CurrentCultureIgnoreCase);
											}
											else
											{
												flag7 = true;
											}
										}
										else
										{
											flag7 = false;
										}
										if (flag7)
										{
											// If no Word instance exists yet, the first file to
											// convert creates it. Later conversions reopen files
											// in that same instance.
											if (word_Base == null)
											{
												this.WriteLog("WordApp is null.");
												word_Base = new WordClass(documentPath, true, false, true);
												this.WriteLog("Opened new WordApp to convert document to PDF.");
											}
											else
											{
												this.WriteLog("Using exisiting WordApp to convert document to PDF.");
												word_Base.Open(documentPath, true, false, true);
												this.WriteLog("Opened file.");
											}
											word_Base.setVisible(true);
											string tempFileName = this.actContext.getTempFileName(".pdf");
											// The document is saved to a temp PDF name, without
											// attaching it and without a history flag. When
											// documents are combined the password is left empty
											// here, because the combined file is encrypted once
											// later on.
											string convertedPdfPath = this.Merged2Word_CreateHistoryActivityGetMergedDocumentPath(ref word_Base, current, documentPath, false, historyType, true, false, tempFileName, settings.CombineDocuments ? "" : documentPassword, "", copyTo, false);
											this.WriteLog(string.Format("Converted document to PDF: {0}.", convertedPdfPath));
											// When combining, converted PDFs are collected for one
											// combined file. Otherwise each is attached on its
											// own.
											if (settings.CombineDocuments)
											{
												pdfsToCombine.Add(convertedPdfPath);
											}
											else
											{
												attachments.Add(convertedPdfPath);
											}
										}
										else
										{
											bool flag9;
											// A file that is not converted goes to the combine
											// list only when combining is on and its name ends
											// with the listed extension. All other files are
											// attached unchanged.
											if (settings.CombineDocuments)
											{
												flag9 = documentPath.EndsWith(StringDecoder.Strings.FJXR3KWvpK(101384), StringComparison.CurrentCultureIgnoreCase);
											}
											else
											{
												flag9 = false;
											}
											if (flag9)
											{
												pdfsToCombine.Add(documentPath);
											}
											else
											{
												attachments.Add(documentPath);
											}
										}
									}
									bool flag11;
									if (settings.CombineDocuments)
									{
										flag11 = (pdfsToCombine.Count > 0);
									}
									else
									{
										flag11 = false;
									}
									// A combined file is built only when combining is on and at
									// least one PDF was collected.
									if (flag11)
									{
										this.WriteLog(string.Format("Combining {0} document(s) into one.", pdfsToCombine.Count));
										int last_page_position = 1;
										string destPDFPath;
										// Without a filename template the combined PDF takes the
										// name of the first file in the set, in a new temp folder.
										if (string.IsNullOrWhiteSpace(settings.FilenameTemplate))
										{
											// A new folder named by a GUID keeps a file name that
											// is reused across records from overwriting an earlier
											// combined file.
											destPDFPath = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, Path.GetFileName(pdfsToCombine[0]));
										}
										else
										{
											// With a template, the output name is built from the
											// record and the attachment names. The last-page
											// position it returns is not used after this.
											destPDFPath = this.GenerateOutputName(current, settings.FilenameTemplate, true, settings.FilenameTemplate, out last_page_position, this.BuildAttachmentNames(pdfsToCombine));
										}
										this.MergePdfs(destPDFPath, pdfsToCombine);
										this.WriteLog(string.Format("Combined {0} document(s) into one.", destPDFPath));
										// The combined PDF is encrypted only when the record has a
										// non-blank password.
										if (!string.IsNullOrWhiteSpace(documentPassword))
										{
											this.WriteLog("Adding document password.");
											this.EncryptPdf(destPDFPath, documentPassword);

											this.WriteLog("Added document password.");
										}
										attachments.Add(destPDFPath);
										// These names are passed to the email helpers.
										combinedAttachmentNames = this.BuildAttachmentNames(pdfsToCombine);
									}
									progressForm.Close();
								}
							}
							bool flag14;
							// Additional attachments from the settings are added after the
							// selected documents and any combined PDF.
							if (settings.AdditionalAttachments != null)
							{
								flag14 = (settings.AdditionalAttachments.Count > 0);
							}
							else
							{
								flag14 = false;
							}
							if (flag14)
							{
								attachments.AddRange(settings.AdditionalAttachments);
							}
							string attachmentTemplatePath = string.IsNullOrEmpty(settings.EmailAttachmentTemplate) ? "" : this.MergeFilePathText(settings.EmailAttachmentTemplate, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, null);
							string bodyTemplatePath = string.IsNullOrEmpty(settings.EmailBodyTemplate) ? "" : this.MergeFilePathText(settings.EmailBodyTemplate, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, null);
							bool flag17;
							// A template whose merged path does not exist on disk is skipped with
							// no message.
							if (!string.IsNullOrWhiteSpace(attachmentTemplatePath))
							{
								flag17 = File.Exists(attachmentTemplatePath);
							}
							else
							{
								flag17 = false;
							}
							if (flag17)
							{
								this.WriteLog(string.Format("QUOTES. Merging Attachment Document to Word. {0}.", attachmentTemplatePath));
								if (doMerge(attachmentTemplatePath, contact, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, current.CUSTOMENTITY, settings.DisplayHiddenProducts, ref word_Base, last_page_position_in_document))
								{
									this.WriteLog("QUOTES Merged Attachment Document to Word.");
									// The merged attachment template is saved using the
									// attach-as-PDF flag and the document's password. Its path
									// joins the attachments.
									attachments.Add(Merged2Word_CreateHistoryActivityGetMergedDocumentPath(ref word_Base, current, attachmentTemplatePath, settings.AttachDocument, historyType, settings.AttachAsPDF, settings.OpenDocument, settings.FilenameTemplate, documentPassword, "", copyTo, true));
								}
							}
							bool flag20;
							if (!string.IsNullOrWhiteSpace(bodyTemplatePath))
							{
								flag20 = File.Exists(bodyTemplatePath);
							}
							else
							{
								flag20 = false;
							}
							if (flag20)
							{
								bool flag22;
								// The choice of HTML is made from the extension of the unmerged
								// template setting, not from the merged path.
								if (!settings.EmailBodyTemplate.EndsWith(".htm", StringComparison.CurrentCultureIgnoreCase))
								{
									flag22 = settings.EmailBodyTemplate.EndsWith(".html", StringComparison.CurrentCultureIgnoreCase);
								}
								else
								{
									flag22 = true;
								}
								if (flag22)
								{
									this.WriteLog(string.Format("QUOTES. Merging HTML EmailBody Document to Word. {0}.", bodyTemplatePath));
									// An HTML body is merged into text plus embedded items, which
									// are sent through the Outlook-style email helper. A false
									// result sends no email for this record.
									if (doMerge_HTML(bodyTemplatePath, contact, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, settings.DisplayHiddenProducts, out string htmlBody, out List<ActClass_Outlook_EmbeddedItem> embeddedItems, last_page_position_in_document))
									{
										// The attachment template path is passed when it is not
										// empty. Otherwise the body template path is passed.
										this.MergeAndSendEmail(settings.EmailSubject, string.IsNullOrEmpty(attachmentTemplatePath) ? bodyTemplatePath : attachmentTemplatePath, htmlBody, attachments, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, ref word_Base, null, null, settings.ToEmailFieldDescriptors.ToArray(), settings.CCEmailFieldDescriptors.ToArray(), settings.Email_IncludeBCC ? settings.Email_BCC : "", settings.SendImmediately, embeddedItems, combinedAttachmentNames);
									}
								}
								else
								{
									this.WriteLog(string.Format("QUOTES. Merging Email Document to Word. {0}.", bodyTemplatePath));
									if (doMerge(bodyTemplatePath, contact, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, current.CUSTOMENTITY, settings.DisplayHiddenProducts, ref word_Base, last_page_position_in_document))
									{
										Act.Framework.Contacts.Contact contacter;
										// The record manager of the custom entity is looked up as
										// the sender contact. Without a custom entity it is null.
										if (current.CUSTOMENTITY == null)
										{
											contacter = null;
										}
										else
										{
											contacter = this.actContext.Users.getUser(current.CUSTOMENTITY.RecordManagerID).Contact;
										}

										this.MergeAndSendWithDocument(settings.EmailSubject, string.IsNullOrEmpty(attachmentTemplatePath) ? bodyTemplatePath : attachmentTemplatePath, attachments, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, ref word_Base, null, null, settings.ToEmailFieldDescriptors.ToArray(), settings.CCEmailFieldDescriptors.ToArray(), settings.Email_IncludeBCC ? settings.Email_BCC : "", settings.SendImmediately, combinedAttachmentNames, contacter);
									}
								}
							}
							else
							{
								// When no body template exists on disk, the email is still sent
								// through the document-based helper, with the same sender lookup
								// as above.
								Act.Framework.Contacts.Contact contacter;
								if (current.CUSTOMENTITY == null)
								{
									contacter = null;
								}
								else
								{
									contacter = this.actContext.Users.getUser(current.CUSTOMENTITY.RecordManagerID).Contact;
								}

								this.MergeAndSendWithDocument(settings.EmailSubject, string.IsNullOrEmpty(attachmentTemplatePath) ? bodyTemplatePath : attachmentTemplatePath, attachments, current.CONTACT, current.COMPANY, current.GROUP, current.OPPORTUNITY, ref word_Base, null, null, settings.ToEmailFieldDescriptors.ToArray(), settings.CCEmailFieldDescriptors.ToArray(), settings.Email_IncludeBCC ? settings.Email_BCC : "", settings.SendImmediately, combinedAttachmentNames, contacter);
							}
						}
					}
					// Runs for every record after its merge or email, whatever the result of those
					// steps.
					bool scheduleActivity = settings.ScheduleActivity;
					if (scheduleActivity)
					{
						this.ScheduleActivity(current, settings);
					}
				}

				bool flag28;
				// Word is closed only when it was created and no merged document was left visible.
				// Errors during the close are ignored.
				if (word_Base != null)
				{
					flag28 = !documentShown;
				}
				else
				{
					flag28 = false;
				}
				if (flag28)
				{
					try
					{
						word_Base.Close(false, true, true);
					}
					catch
					{
					}
				}
				bool flag26;
				// Saved documents are opened only when not emailing, attach-document is on and
				// open-document is on. documentsToOpen is filled only by the merge-to-document
				// path.
				if (!mergeToEmail)
				{
					flag26 = settings.AttachDocument;
				}
				else
				{
					flag26 = false;
				}
				if (flag26 && openDocument)
				{
					IEnumerator<string> enumerator5 = documentsToOpen.GetEnumerator();
					try
					{
						while (enumerator5.MoveNext())
						{
							string documentToOpen = enumerator5.Current;
							ActClass2.open_File_WithDefaultApplication(documentToOpen);
						}
					}
					finally
					{
						enumerator5.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message + System.Environment.NewLine + System.Environment.NewLine + ex.StackTrace, "Error: Word Merge", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
			finally
			{
				this.CloseLog();
			}
		}

		/// <summary>
		/// Creates one activity for a combination from the activity settings. It is scheduled for a
		/// user resolved from the setting and the primary entity's manager and creator, and it is
		/// linked to every non-null record in the combination. Every exception is swallowed, so a
		/// failure creates no activity and shows no message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ScheduleActivity(Merge_Records combination, Quotes4Act_Settings qsettings)
		{
			try
			{
				Act.Framework.MutableEntities.MutableEntity primaryEntity = combination.GetPrimaryEntity();
				Act.Framework.Users.User user = this.ResolveUser(qsettings.ActivityScheduledFor, primaryEntity.RecordManagerID, primaryEntity.RecordCreator);
				string text = this.MergeTemplateText(qsettings.ActivityRegarding, null, combination.CONTACT, combination.COMPANY, combination.GROUP, combination.OPPORTUNITY, null, "");
				string partOfDocument = this.MergeTemplateText(qsettings.ActivityLocation, null, combination.CONTACT, combination.COMPANY, combination.GROUP, combination.OPPORTUNITY, null, "");
				bool isTimeless;
				// The start is parsed first so that the end time can be set as start plus
				// duration. For example, a start at 9:00 with a 30-minute duration ends at 9:30.
				DateTime activity_StartsIn = this.ParseStartTime(qsettings.ActivityStartsIn, out isTimeless);
				TimeSpan activity_Duration = this.ParseDuration(qsettings.ActivityDuration);
				TimeSpan activity_Duration2 = this.ParseDuration(qsettings.ActivityAlarm);
				Act.Framework.Activities.ActivityType activityType = this.actContext.Activities.get_ActivityType(qsettings.ActivityType);
				Act.Framework.Activities.ActivityTemplate activityTemplate = this.framework.Activities.CreateActivity(activityType, activity_StartsIn, activity_StartsIn.AddMinutes(activity_Duration.TotalMinutes), user.ID);
				if (combination.CONTACT != null)
				{
					activityTemplate.ActivityContacts.Add(combination.CONTACT);
				}
				if (combination.COMPANY != null)
				{
					activityTemplate.SetCompanies(this.actContext.Framework.Companies.GetCompanyAsCompanyList(combination.COMPANY));
				}
				if (combination.GROUP != null)
				{
					activityTemplate.SetGroups(this.actContext.Framework.Groups.GetGroupAsGroupList(combination.GROUP));
				}
				if (combination.OPPORTUNITY != null)
				{
					activityTemplate.SetOpportunities(this.actContext.Framework.Opportunities.GetOpportunityAsOpportunityList(combination.OPPORTUNITY));
				}
				activityTemplate.IsTimeless = isTimeless;
				activityTemplate.Regarding = text;
				activityTemplate.Details = "";
				// A zero alarm span leaves the activity without an alarm. Otherwise the lead time
				// is the span in whole minutes, rounded by Convert.ToInt32, so 1.5 minutes gives
				// 2.
				if (activity_Duration2.TotalMinutes != 0.0)
				{
					activityTemplate.IsAlarmed = true;
					activityTemplate.LeadMinutes = Convert.ToInt32(activity_Duration2.TotalMinutes);
				}
				if (!string.IsNullOrWhiteSpace(qsettings.ActivityPriority))
				{
					activityTemplate.Priority = this.GetActivityPriority(qsettings.ActivityPriority);
				}
				activityTemplate.Location = partOfDocument;
				// Nothing is saved until Update runs. An exception from any earlier line therefore
				// leaves no activity.
				activityTemplate.Update();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resolves a priority by name through the framework. A blank name is never passed, because
		/// the caller checks for it first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Act.Framework.Activities.ActivityPriority GetActivityPriority(string priorityName)
		{
			return this.actContext.Framework.Activities.GetActivityPriority(priorityName);
		}

		/// <summary>
		/// Turns a relative start setting into a date and time and reports through the out flag
		/// whether the activity is timeless. A span of 2 hours gives now plus two hours and is not
		/// timeless. A span of 3 days gives midnight three days from today and is timeless. A zero
		/// span gives midnight today and is also timeless. Seconds do not affect which branch is
		/// taken.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private DateTime ParseStartTime(string activityStartsIn, out bool startsInIsSetToTimeless)
		{
			startsInIsSetToTimeless = false;
			var timeSpan = ParseDuration(activityStartsIn);
			DateTime result;
			// The hours and minutes components are tested, so only a span of whole days with zero
			// leftover hours and minutes (for example 1 day) falls to the timeless branch below.
			if (timeSpan.Hours != 0 || timeSpan.Minutes != 0)
			{
				result = DateTime.Now + timeSpan;
			}
			else
			{
				startsInIsSetToTimeless = true;
				// The start is based on today's date, not the current time, so a timeless start
				// always falls at midnight.
				DateTime now = DateTime.Today;
				now = now.AddDays(timeSpan.Days);
				result = now.Date;
			}
			return result;
		}
	}
}
