/*
 * Builds Outlook mail items from Act records. Each public Send method creates a new Outlook
 * Application and MailItem and sets the subject and HTML body. It then fills To and CC, and in two
 * methods BCC, with addresses read from the contact, company, group or opportunity it is given.
 * Finally it attaches inline items and files and either sends the item or shows it. Field lists
 * may mix entity field descriptors with related-contact fields, which expand to contacts reached
 * through Act relationships and filtered by IsRelatedContactMatch. The only instance state is the
 * ActClass2 passed to the constructor. Every field read and relationship lookup goes through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Act.Framework;
using Act.Framework.MutableEntities;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using IxviVex;
using Act.UI;
using Act.Shared.Collections;
using System.IO;
using System.ComponentModel;
using Act.UI.Email;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Opportunities;
using Act.Framework.Groups;
using Act.Framework.Associations;

namespace MailDispatch
{
	class MailComposer
	{
		/// <summary>
		/// Set once by the constructor. Every entity field read, relationship lookup and
		/// current-user lookup in this class goes through this object.
		/// </summary>
		private ActClass2 actClass;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MailComposer(ActClass2 actClass)
		{
			this.actClass = actClass;
		}

		/// <summary>
		/// Takes descriptors only, all read through one getField_String overload that receives all
		/// four entities. To addresses are added one by one as recipients of a
		/// Redemption.SafeMailItem wrapper rather than set as a To string. CC addresses are set as
		/// one joined string. Unlike the later methods, this one never drops duplicate addresses.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendEntityMail(Contact contact, Company company, Group group, Opportunity opportunity, MutableEntityFieldDescriptor[] toFields, MutableEntityFieldDescriptor[] ccFields, MutableEntityFieldDescriptor[] bccFields, String subject, String htmlBody, List<ActClass_Outlook_EmbeddedItem> EMBEDDEDFILES, Boolean sendNow)
		{
			Microsoft.Office.Interop.Outlook.Application oApp4;
			oApp4 = new Microsoft.Office.Interop.Outlook.Application();
			Microsoft.Office.Interop.Outlook.NameSpace oNS4;
			// The namespace name comes from a resource string. Logon passes Type.Missing for every
			// optional COM argument, so Outlook applies its own defaults. The later Send methods
			// skip this logon step.
			oNS4 = oApp4.GetNamespace(StringResources.Strings.FJXR3KWvpK(25484));
			oNS4.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			Microsoft.Office.Interop.Outlook.MailItem oMailItem4 = oApp4.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
			oMailItem4.Subject = subject;
			oMailItem4.HTMLBody = htmlBody;
			Redemption.SafeMailItem oSafeItem4;
			// The wrapper holds the mail item, and the To recipients added through
			// oSafeItem4.Recipients below end up on that item.
			oSafeItem4 = new Redemption.SafeMailItem();
			oSafeItem4.Item = oMailItem4;
			Boolean hasTo;
			// A null array and an empty array both mean "no To fields". The same null-or-empty
			// test is repeated for every list in this class.
			if (toFields != null) hasTo = (toFields.Length != 0); else hasTo = false;
			if (hasTo)
			{
				String toList;
				String address;
				toList = string.Empty;
				address = string.Empty;
				foreach (MutableEntityFieldDescriptor field in toFields)
				{
					Guid fieldId;
					fieldId = Guid.Empty;
					// The out field id is not used afterwards. Only the returned address string
					// matters.
					address = actClass.MutableEntities.getField_String(contact, company, group, opportunity, field, out fieldId);
					toList = toList + address + StringResources.Strings.FJXR3KWvpK(25572);
					// Blank or whitespace addresses are skipped. A repeated address is added
					// again, because this method keeps no list of addresses already used.
					if (!string.IsNullOrWhiteSpace(address)) oSafeItem4.Recipients.Add(address);
				}
			}
			Boolean hasCc;
			if (ccFields != null) hasCc = (ccFields.Length != 0); else hasCc = false;
			if (hasCc)
			{
				String address;
				String ccList;
				address = string.Empty;
				ccList = string.Empty;
				foreach (MutableEntityFieldDescriptor field in ccFields)
				{
					Guid fieldId;
					fieldId = Guid.Empty;
					address = actClass.MutableEntities.getField_String(contact, company, group, opportunity, field, out fieldId);
					// Unlike the To loop, the CC loop appends every returned address, including
					// empty ones. The CC string is left unset only when the whole joined text is
					// blank.
					ccList = ccList + address + StringResources.Strings.FJXR3KWvpK(25578);
				}
				if (!string.IsNullOrWhiteSpace(ccList))
				{
					oMailItem4.CC = ccList;
				}
			}
			// EMBEDDEDFILES is enumerated without a null check, here and in the next two methods.
			// A null list throws NullReferenceException before the item is sent or displayed. Only
			// SendContactMail guards against it.
			foreach (ActClass_Outlook_EmbeddedItem embeddedItem in EMBEDDEDFILES)
			{
				Microsoft.Office.Interop.Outlook.Attachment attachment;
				// Each item is attached as olEmbeddeditem from its file path, with the bare file
				// name as display name. A property named by a resource string is then set to the
				// item's ContentId.
				attachment = oMailItem4.Attachments.Add(embeddedItem.Filename, Microsoft.Office.Interop.Outlook.OlAttachmentType.olEmbeddeditem, null, Path.GetFileName(embeddedItem.Filename));
				attachment.PropertyAccessor.SetProperty(StringResources.Strings.FJXR3KWvpK(25584), embeddedItem.ContentId);
			}
			// With sendNow true the item goes out at once. Otherwise Display(false) opens it
			// non-modally, so the user can edit it and send it themselves.
			if (sendNow) oMailItem4.Send(); else oMailItem4.Display(false);
		}

		/// <summary>
		/// Field arrays hold objects. An entity field descriptor reads one passed entity. A
		/// Quotes4Act_RelatedContactField expands to every contact returned by getRelatedContacts,
		/// with no further filtering. To and CC each keep their own list of used addresses, so one
		/// address can appear in both. Plain file attachments are added after the embedded items.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendMailWithAttachments(Contact contact, Company company, Group group, Opportunity opportunity, object[] toFields, object[] ccFields, object[] bccFields, String subject, String htmlBody, List<ActClass_Outlook_EmbeddedItem> EMBEDDEDFILES, Boolean sendNow, string[] attachmentFiles)
		{
			Microsoft.Office.Interop.Outlook.Application oApp34;
			oApp34 = new Microsoft.Office.Interop.Outlook.Application();
			Microsoft.Office.Interop.Outlook.MailItem oMailItem34 = oApp34.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
			oMailItem34.Subject = subject;
			oMailItem34.HTMLBody = htmlBody;
			Boolean hasTo;
			if (toFields != null) hasTo = (toFields.Length != 0); else hasTo = false;
			if (hasTo)
			{
				String address;
				String toList;
				List<String> toAddresses;
				address = string.Empty;
				toList = string.Empty;
				toAddresses = new List<String>();
				foreach (object field in toFields)
				{
					List<MutableEntity> entities;
					entities = new List<MutableEntity>();
					MutableEntityFieldDescriptor descriptor;
					descriptor = null;
					// The descriptor's derived type chooses which passed entity is read. A
					// descriptor of any other type still becomes the descriptor but gets no
					// entity. Because of the Count test below, such a field adds no address.
					if (field is MutableEntityFieldDescriptor)
					{
						if (field is OpportunityFieldDescriptor)
						{
							entities.Add(opportunity);
						}
						else if (field is GroupFieldDescriptor)
						{
							entities.Add(group);
						}
						else if (field is ContactFieldDescriptor)
						{
							entities.Add(contact);
						}
						else if (field is CompanyFieldDescriptor)
						{
							entities.Add(company);
						}
						descriptor = field as MutableEntityFieldDescriptor;
					}
					else if (field is Quotes4Act_RelatedContactField)
					{
						// Related-contact fields need a primary contact. If getRelatedContacts
						// throws, the exception is swallowed and entities stays empty, so that
						// field contributes nothing.
						if (contact != null)
						{
							descriptor = ((Quotes4Act_RelatedContactField)field).FieldDescriptor;
							try
							{
								entities.AddRange(actClass.Relationships.getRelatedContacts(contact, ((Quotes4Act_RelatedContactField)field).Relationship));
							}
							catch { }
						}
					}
					if (descriptor != null && entities != null && entities.Count > 0)
					{
						foreach (MutableEntity entity in entities)
						{
							address = actClass.MutableEntities.getField_String(entity, descriptor);
							// The duplicate check uses List.Contains with default string equality,
							// which is case-sensitive. For example, "a@b" and "A@b" are both kept.
							if (!string.IsNullOrWhiteSpace(address) && !toAddresses.Contains(address))
							{
								toList = toList + address + StringResources.Strings.FJXR3KWvpK(25768);
								toAddresses.Add(address);
							}
						}
					}
				}
				if (!string.IsNullOrWhiteSpace(toList))
				{
					oMailItem34.To = toList;
				}
			}
			Boolean hasCc;
			if (ccFields != null) hasCc = (ccFields.Length != 0); else hasCc = false;
			if (hasCc)
			{
				String address;
				String ccList;
				List<String> ccAddresses;
				address = string.Empty;
				ccList = string.Empty;
				ccAddresses = new List<String>();
				foreach (object field in ccFields)
				{
					List<MutableEntity> entities;
					entities = new List<MutableEntity>();
					MutableEntityFieldDescriptor descriptor;
					descriptor = null;
					if (field is MutableEntityFieldDescriptor)
					{
						if (field is OpportunityFieldDescriptor)
						{
							entities.Add(opportunity);
						}
						else if (field is GroupFieldDescriptor)
						{
							entities.Add(group);
						}
						else if (field is ContactFieldDescriptor)
						{
							entities.Add(contact);
						}
						else if (field is CompanyFieldDescriptor)
						{
							entities.Add(company);
						}
						descriptor = field as MutableEntityFieldDescriptor;
					}
					else if (field is Quotes4Act_RelatedContactField)
					{
						if (contact != null)
						{
							descriptor = ((Quotes4Act_RelatedContactField)field).FieldDescriptor;
							// In the CC branch this call is not inside a try. An exception here
							// leaves the method before the item is sent or displayed.
							entities.AddRange(actClass.Relationships.getRelatedContacts(contact, ((Quotes4Act_RelatedContactField)field).Relationship));
						}
					}
					// There is no Count test here. An empty entity list just loops zero times, so
					// the result is the same as in the To branch.
					if (descriptor != null && entities != null)
					{
						foreach (MutableEntity entity in entities)
						{
							address = actClass.MutableEntities.getField_String(entity, descriptor);
							if (!string.IsNullOrWhiteSpace(address) && !ccAddresses.Contains(address))
							{
								ccList = ccList + address + StringResources.Strings.FJXR3KWvpK(25774);
								ccAddresses.Add(address);
							}
						}
					}
				}
				if (!string.IsNullOrWhiteSpace(ccList))
				{
					oMailItem34.CC = ccList;
				}
			}
			foreach (ActClass_Outlook_EmbeddedItem embeddedItem in EMBEDDEDFILES)
			{
				Microsoft.Office.Interop.Outlook.Attachment attachment;
				attachment = oMailItem34.Attachments.Add(embeddedItem.Filename, Microsoft.Office.Interop.Outlook.OlAttachmentType.olEmbeddeditem, null, Path.GetFileName(embeddedItem.Filename));
				attachment.PropertyAccessor.SetProperty(StringResources.Strings.FJXR3KWvpK(25780), embeddedItem.ContentId);
			}
			Boolean hasAttachments;
			// Paths are added as given, with default attachment type and no existence check. An
			// invalid path makes the COM call fail.
			if (attachmentFiles != null) hasAttachments = (attachmentFiles.Length != 0); else hasAttachments = false;
			if (hasAttachments)
			{
				foreach (String attachmentFile in attachmentFiles)
				{
					oMailItem34.Attachments.Add(attachmentFile, Type.Missing, Type.Missing, Type.Missing);
				}
			}
			if (sendNow) oMailItem34.Send(); else oMailItem34.Display(false);
		}

		/// <summary>
		/// Related-contact fields expand through getRelationships, and each association is kept
		/// only if IsRelatedContactMatch accepts it for the field's display name. One usedAddresses
		/// list is shared by To, CC and BCC and filled in that order. An address therefore appears
		/// only once across all three lines, in the first line that reached it. BCC comes in as a
		/// raw semicolon-separated string rather than as fields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendMailWithRelatedContacts(Contact contact, Company company, Group group, Opportunity opportunity, object[] toFields, object[] ccFields, String bccAddresses, String subject, String htmlBody, List<ActClass_Outlook_EmbeddedItem> EMBEDDEDFILES, Boolean sendNow, string[] attachmentFiles)
		{
			Microsoft.Office.Interop.Outlook.Application oApp45;
			oApp45 = new Microsoft.Office.Interop.Outlook.Application();
			Microsoft.Office.Interop.Outlook.MailItem oMailItem45 = oApp45.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
			oMailItem45.Subject = subject;
			oMailItem45.HTMLBody = htmlBody;
			List<String> usedAddresses;
			usedAddresses = new List<String>();
			Boolean hasTo;
			if (toFields != null) hasTo = (toFields.Length != 0); else hasTo = false;
			if (hasTo)
			{
				String toList;
				String address;
				toList = string.Empty;
				address = string.Empty;
				foreach (object field in toFields)
				{
					List<MutableEntity> entities;
					entities = new List<MutableEntity>();
					MutableEntityFieldDescriptor descriptor;
					descriptor = null;
					if (field is MutableEntityFieldDescriptor)
					{
						if (field is OpportunityFieldDescriptor)
						{
							entities.Add(opportunity);
						}
						else if (field is GroupFieldDescriptor)
						{
							entities.Add(group);
						}
						else if (field is ContactFieldDescriptor)
						{
							entities.Add(contact);
						}
						else if (field is CompanyFieldDescriptor)
						{
							entities.Add(company);
						}
						descriptor = field as MutableEntityFieldDescriptor;
					}
					else if (field is Quotes4Act_RelatedContactField)
					{
						if (contact != null)
						{
							descriptor = ((Quotes4Act_RelatedContactField)field).FieldDescriptor;
							try
							{
								// Contacts matched before an exception stay in entities and are
								// still read below. The rest of that field's associations are
								// skipped.
								List<Association> associations = actClass.Relationships.getRelationships(contact, ((Quotes4Act_RelatedContactField)field).Relationship);
								foreach (Association association in associations)
								{
									Contact relatedContact;
									relatedContact = null;
									Boolean isMatch = IsRelatedContactMatch(contact, association, descriptor.DisplayName, out relatedContact, ((Quotes4Act_RelatedContactField)field).Relationship);
									if (isMatch)
									{
										// Contacts are compared with Contains, so an association
										// pair that yields the same contact twice is read only
										// once.
										if (relatedContact != null && !entities.Contains(relatedContact))
										{
											entities.Add(relatedContact);
										}
									}
								}
							}
							catch { }
						}
					}
					if (descriptor != null && entities != null && entities.Count > 0)
					{
						foreach (MutableEntity entity in entities)
						{
							address = actClass.MutableEntities.getField_String(entity, descriptor);
							if (!string.IsNullOrWhiteSpace(address) && !usedAddresses.Contains(address))
							{
								toList = toList + address + StringResources.Strings.FJXR3KWvpK(25964);
								usedAddresses.Add(address);
							}
						}
					}
				}
				if (!string.IsNullOrWhiteSpace(toList))
				{
					oMailItem45.To = toList;
				}
			}
			Boolean hasCc;
			if (ccFields != null) hasCc = (ccFields.Length != 0); else hasCc = false;
			if (hasCc)
			{
				String address;
				String ccList;
				address = string.Empty;
				ccList = string.Empty;
				foreach (object field in ccFields)
				{
					List<MutableEntity> entities;
					entities = new List<MutableEntity>();
					MutableEntityFieldDescriptor descriptor;
					descriptor = null;
					if (field is MutableEntityFieldDescriptor)
					{
						if (field is OpportunityFieldDescriptor)
						{
							entities.Add(opportunity);
						}
						else if (field is GroupFieldDescriptor)
						{
							entities.Add(group);
						}
						else if (field is ContactFieldDescriptor)
						{
							entities.Add(contact);
						}
						else if (field is CompanyFieldDescriptor)
						{
							entities.Add(company);
						}
						descriptor = field as MutableEntityFieldDescriptor;
					}
					else if (field is Quotes4Act_RelatedContactField)
					{
						if (contact != null)
						{
							descriptor = ((Quotes4Act_RelatedContactField)field).FieldDescriptor;
							try
							{
								List<Association> associations = actClass.Relationships.getRelationships(contact, ((Quotes4Act_RelatedContactField)field).Relationship);
								foreach (Association association in associations)
								{
									Contact relatedContact;
									relatedContact = null;
									Boolean isMatch = IsRelatedContactMatch(contact, association, descriptor.DisplayName, out relatedContact, ((Quotes4Act_RelatedContactField)field).Relationship);
									if (isMatch)
									{
										if (relatedContact != null && !entities.Contains(relatedContact))
										{
											entities.Add(relatedContact);
										}
									}
								}
							}
							catch { }
						}
					}
					if (descriptor != null && entities != null)
					{
						foreach (MutableEntity entity in entities)
						{
							address = actClass.MutableEntities.getField_String(entity, descriptor);
							if (!string.IsNullOrWhiteSpace(address) && !usedAddresses.Contains(address))
							{
								ccList = ccList + address + StringResources.Strings.FJXR3KWvpK(25970);
								usedAddresses.Add(address);
							}
						}
					}
				}
				if (!string.IsNullOrWhiteSpace(ccList))
				{
					oMailItem45.CC = ccList;
				}
			}
			Boolean hasBcc = !string.IsNullOrWhiteSpace(bccAddresses);
			if (hasBcc)
			{
				String bccList;
				bccList = string.Empty;
				// The BCC string is split on ';' and empty pieces are dropped. Pieces are not
				// trimmed. With "x;y;x", if y was already used in To or CC, only x is added to
				// BCC, and only once.
				String[] bccParts = bccAddresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (String bccPart in bccParts)
				{
					Boolean isNew;
					if (!string.IsNullOrEmpty(bccPart)) isNew = !usedAddresses.Contains(bccPart); else isNew = false;
					if (isNew)
					{
						bccList = bccList + bccPart + StringResources.Strings.FJXR3KWvpK(25976);
						usedAddresses.Add(bccPart);
					}
				}
				Boolean hasBccList;
				hasBccList = !string.IsNullOrWhiteSpace(bccList);
				if (hasBccList)
				{
					oMailItem45.BCC = bccList;
				}
			}
			foreach (ActClass_Outlook_EmbeddedItem embeddedItem in EMBEDDEDFILES)
			{
				Microsoft.Office.Interop.Outlook.Attachment attachment;
				attachment = oMailItem45.Attachments.Add(embeddedItem.Filename, Microsoft.Office.Interop.Outlook.OlAttachmentType.olEmbeddeditem, null, Path.GetFileName(embeddedItem.Filename));
				attachment.PropertyAccessor.SetProperty(StringResources.Strings.FJXR3KWvpK(25982), embeddedItem.ContentId);
			}
			Boolean hasAttachments;
			if (attachmentFiles != null) hasAttachments = (attachmentFiles.Length != 0); else hasAttachments = false;
			if (hasAttachments)
			{
				foreach (String attachmentFile in attachmentFiles)
				{
					oMailItem45.Attachments.Add(attachmentFile, Type.Missing, Type.Missing, Type.Missing);
				}
			}
			if (sendNow) oMailItem45.Send(); else oMailItem45.Display(false);
		}

		/// <summary>
		/// Returns the value of the first key that the address ends with, compared
		/// case-insensitively in the current culture. If several keys are suffixes of the address,
		/// dictionary enumeration order decides the winner. Returns null for a null lookup, a blank
		/// address, or no matching key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public String LookupSenderAlias(Dictionary<string, string> FromEmailLookup, String address)
		{
			Boolean canLookup;
			if (FromEmailLookup != null) canLookup = !string.IsNullOrWhiteSpace(address); else canLookup = false;
			if (canLookup)
			{
				foreach (String domain in FromEmailLookup.Keys)
				{
					Boolean matches;
					matches = address.EndsWith(domain, StringComparison.CurrentCultureIgnoreCase);
					if (matches)
					{
						String sender;
						sender = FromEmailLookup[domain];
						return sender;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Extends SendMailWithRelatedContacts in four ways: company-wide flagged contacts behind a
		/// custom switch, extra cases for related-contact fields, attachment checks with shortcut
		/// resolution, and choice of a sending account. That account comes from the sender alias of
		/// the last To or CC address found in FromEmailLookup. selectedContact is used only by one
		/// related-contact case in the To list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendContactMail(Dictionary<string, string> FromEmailLookup, Contact contact, Company company, Group group, Opportunity opportunity, object[] toFields, object[] ccFields, String bccAddresses, String subject, String htmlBody, List<ActClass_Outlook_EmbeddedItem> EMBEDDEDFILES, Boolean sendNow, string[] attachmentFiles, Contact selectedContact = null)
		{
			Microsoft.Office.Interop.Outlook.Application oApp37;
			oApp37 = new Microsoft.Office.Interop.Outlook.Application();
			Microsoft.Office.Interop.Outlook.MailItem oMailItem37 = oApp37.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
			oMailItem37.Subject = subject;
			oMailItem37.HTMLBody = htmlBody;
			String senderAddress;
			senderAddress = null;
			List<String> usedAddresses;
			usedAddresses = new List<String>();
			Boolean hasTo;
			if (toFields != null) hasTo = (toFields.Length != 0); else hasTo = false;
			if (hasTo)
			{
				String toList;
				String address;
				toList = string.Empty;
				address = string.Empty;
				foreach (object field in toFields)
				{
					List<MutableEntity> entities;
					entities = new List<MutableEntity>();
					MutableEntityFieldDescriptor descriptor;
					descriptor = null;
					if (field is MutableEntityFieldDescriptor)
					{
						// Applies only when the custom switch is on and a contact descriptor's
						// ACTFieldType is the zero value of FieldDataType. In that case the field
						// is read as a bool on every contact of the company. Each contact where it
						// is true adds the address from a field named by a resource string
						// straight to To. The descriptor stays null, so the generic read below is
						// skipped. These addresses are never checked against FromEmailLookup.
						if (CustomFunctionatlity.FenlaVia_Enabled && field is ContactFieldDescriptor && ((ContactFieldDescriptor)field).ACTFieldType == (FieldDataType)0)
						{
							if (company != null)
							{
								ContactList companyContacts;
								// Null sort criteria are passed. The contacts are only filtered
								// here, so their order matters only for the order of addresses in
								// To.
								companyContacts = company.GetContacts((SortCriteria[])null);
								if (companyContacts != null && companyContacts.Count > 0)
								{
									foreach (Contact companyContact in companyContacts)
									{
										Boolean isFlagged = actClass.Contacts.getField_Bool(companyContact, (ContactFieldDescriptor)field);
										if (isFlagged)
										{
											address = actClass.Contacts.getField_String(companyContact, StringResources.Strings.FJXR3KWvpK(26166), null);
											if (!string.IsNullOrWhiteSpace(address) && !usedAddresses.Contains(address))
											{
												toList = toList + address + StringResources.Strings.FJXR3KWvpK(26182);
												usedAddresses.Add(address);
											}
										}
									}
								}
							}
						}
						else
						{
							if (field is OpportunityFieldDescriptor)
							{
								entities.Add(opportunity);
							}
							else if (field is GroupFieldDescriptor)
							{
								entities.Add(group);
							}
							else if (field is ContactFieldDescriptor)
							{
								entities.Add(contact);
							}
							else if (field is CompanyFieldDescriptor)
							{
								entities.Add(company);
							}
							descriptor = field as MutableEntityFieldDescriptor;
						}
					}
					else if (field is Quotes4Act_RelatedContactField)
					{
						if (contact != null)
						{
							descriptor = ((Quotes4Act_RelatedContactField)field).FieldDescriptor;
							try
							{
								// A blank relationship on a related-contact field means the field
								// is read from the primary contact itself.
								if (string.IsNullOrWhiteSpace(((Quotes4Act_RelatedContactField)field).Relationship))
								{
									entities.Add(contact);
								}
								else if (((Quotes4Act_RelatedContactField)field).Relationship == StringResources.Strings.FJXR3KWvpK(26188))
								{
									if (selectedContact != null)
									{
										entities.Add(selectedContact);
									}
								}
								else
								{
									List<Association> associations = actClass.Relationships.getRelationships(contact, ((Quotes4Act_RelatedContactField)field).Relationship);
									foreach (Association association in associations)
									{
										Contact relatedContact;
										relatedContact = null;
										Boolean isMatch = IsRelatedContactMatch(contact, association, descriptor.DisplayName, out relatedContact, ((Quotes4Act_RelatedContactField)field).Relationship);
										if (isMatch)
										{
											if (relatedContact != null && !entities.Contains(relatedContact))
											{
												entities.Add(relatedContact);
											}
										}
									}
								}
							}
							catch { }
						}
					}
					if (descriptor != null && entities != null && entities.Count > 0)
					{
						foreach (MutableEntity entity in entities)
						{
							address = actClass.MutableEntities.getField_String(entity, descriptor);
							if (!string.IsNullOrWhiteSpace(address) && !usedAddresses.Contains(address))
							{
								String alias;
								// senderAddress is overwritten by every later address that has an
								// alias, and CC is processed after To. If a To address maps to
								// alias S1 and a CC address maps to S2, the mail is sent as S2.
								alias = LookupSenderAlias(FromEmailLookup, address);
								if (alias != null)
								{
									senderAddress = alias;
								}
								toList = toList + address + StringResources.Strings.FJXR3KWvpK(26218);
								usedAddresses.Add(address);
							}
						}
					}
				}
				if (!string.IsNullOrWhiteSpace(toList))
				{
					oMailItem37.To = toList;
				}
			}
			Boolean hasCc;
			if (ccFields != null) hasCc = (ccFields.Length != 0); else hasCc = false;
			if (hasCc)
			{
				String ccList;
				String address;
				ccList = string.Empty;
				address = string.Empty;
				foreach (object field in ccFields)
				{
					List<MutableEntity> entities;
					entities = new List<MutableEntity>();
					MutableEntityFieldDescriptor descriptor;
					descriptor = null;
					if (field is MutableEntityFieldDescriptor)
					{
						if (field is OpportunityFieldDescriptor)
						{
							entities.Add(opportunity);
						}
						else if (field is GroupFieldDescriptor)
						{
							entities.Add(group);
						}
						else if (field is ContactFieldDescriptor)
						{
							entities.Add(contact);
						}
						else if (field is CompanyFieldDescriptor)
						{
							entities.Add(company);
						}
						descriptor = field as MutableEntityFieldDescriptor;
					}
					else if (field is Quotes4Act_RelatedContactField)
					{
						if (contact != null)
						{
							descriptor = ((Quotes4Act_RelatedContactField)field).FieldDescriptor;
							try
							{
								// CC keeps the blank-relationship shortcut but not the
								// selectedContact case.
								if (string.IsNullOrWhiteSpace(((Quotes4Act_RelatedContactField)field).Relationship))
								{
									entities.Add(contact);
								}
								else
								{
									List<Association> associations = actClass.Relationships.getRelationships(contact, ((Quotes4Act_RelatedContactField)field).Relationship);
									foreach (Association association in associations)
									{
										Contact relatedContact;
										relatedContact = null;
										Boolean isMatch = IsRelatedContactMatch(contact, association, descriptor.DisplayName, out relatedContact, ((Quotes4Act_RelatedContactField)field).Relationship);
										if (isMatch)
										{
											if (relatedContact != null && !entities.Contains(relatedContact))
											{
												entities.Add(relatedContact);
											}
										}
									}
								}
							}
							catch { }
						}
					}
					if (descriptor != null && entities != null)
					{
						foreach (MutableEntity entity in entities)
						{
							address = actClass.MutableEntities.getField_String(entity, descriptor);
							if (!string.IsNullOrWhiteSpace(address) && !usedAddresses.Contains(address))
							{
								String alias;
								alias = LookupSenderAlias(FromEmailLookup, address);
								if (alias != null)
								{
									senderAddress = alias;
								}
								ccList = ccList + address + StringResources.Strings.FJXR3KWvpK(26224);
								usedAddresses.Add(address);
							}
						}
					}
				}
				if (!string.IsNullOrWhiteSpace(ccList))
				{
					oMailItem37.CC = ccList;
				}
			}
			Boolean hasBcc = !string.IsNullOrWhiteSpace(bccAddresses);
			if (hasBcc)
			{
				String bccList;
				bccList = string.Empty;
				String[] bccParts = bccAddresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (String bccPart in bccParts)
				{
					Boolean isNew;
					if (!string.IsNullOrEmpty(bccPart)) isNew = !usedAddresses.Contains(bccPart); else isNew = false;
					if (isNew)
					{
						bccList = bccList + bccPart + StringResources.Strings.FJXR3KWvpK(26230);
						usedAddresses.Add(bccPart);
					}
				}
				Boolean hasBccList;
				hasBccList = !string.IsNullOrWhiteSpace(bccList);
				if (hasBccList)
				{
					oMailItem37.BCC = bccList;
				}
			}
			// This method alone tolerates a null EMBEDDEDFILES list.
			if (EMBEDDEDFILES != null)
			{
				foreach (ActClass_Outlook_EmbeddedItem embeddedItem in EMBEDDEDFILES)
				{
					Microsoft.Office.Interop.Outlook.Attachment attachment;
					attachment = oMailItem37.Attachments.Add(embeddedItem.Filename, Microsoft.Office.Interop.Outlook.OlAttachmentType.olEmbeddeditem, null, Path.GetFileName(embeddedItem.Filename));
					attachment.PropertyAccessor.SetProperty(StringResources.Strings.FJXR3KWvpK(26236), embeddedItem.ContentId);
				}
			}
			Boolean hasAttachments;
			if (attachmentFiles != null) hasAttachments = (attachmentFiles.Length != 0); else hasAttachments = false;
			if (hasAttachments)
			{
				foreach (String attachmentFile in attachmentFiles)
				{
					Boolean isShortcut;
					// A path ending in a resource-string suffix is resolved through
					// ShortcutHelper.GetShortcutTarget, and the target is attached only if it
					// exists. Other paths are attached only if the file exists. Missing files are
					// skipped without any message.
					isShortcut = attachmentFile.EndsWith(StringResources.Strings.FJXR3KWvpK(26344), StringComparison.OrdinalIgnoreCase);
					if (isShortcut)
					{
						String targetFile;
						targetFile = ShortcutTools.ShortcutHelper.GetShortcutTarget(attachmentFile);
						Boolean targetExists;
						targetExists = File.Exists(targetFile);
						if (targetExists)
						{
							oMailItem37.Attachments.Add(targetFile, Type.Missing, Type.Missing, Type.Missing);
						}
					}
					else
					{
						Boolean fileExists;
						fileExists = File.Exists(attachmentFile);
						if (fileExists)
						{
							oMailItem37.Attachments.Add(attachmentFile, Type.Missing, Type.Missing, Type.Missing);
						}
					}
				}
			}
			Boolean hasSender;
			hasSender = !string.IsNullOrEmpty(senderAddress);
			if (hasSender)
			{
				// A message box shows the chosen sender and the session's account count. It blocks
				// until the user dismisses it, before any account is chosen.
				System.Windows.Forms.MessageBox.Show(String.Format(StringResources.Strings.FJXR3KWvpK(26356), senderAddress, oMailItem37.Application.Session.Accounts.Count));
				Microsoft.Office.Interop.Outlook.Account senderAccount;
				senderAccount = null;
				foreach (Microsoft.Office.Interop.Outlook.Account account in oMailItem37.Application.Session.Accounts)
				{
					Boolean isSender;
					// Account selection uses exact, case-sensitive equality with SmtpAddress and
					// stops at the first match.
					isSender = (account.SmtpAddress == senderAddress);
					if (isSender)
					{
						senderAccount = account;
						break;
					}
				}
				Boolean accountFound;
				accountFound = (senderAccount != null);
				if (accountFound)
				{
					// When a matching account exists, the item is sent through it. The reply
					// recipient is taken from the current user's contact record, in a field named
					// by a resource string, if that field is not blank.
					oMailItem37.SendUsingAccount = senderAccount;
					String replyAddress;
					replyAddress = actClass.Contacts.getField_String(actClass.Framework.CurrentUser.Contact, StringResources.Strings.FJXR3KWvpK(26420), null);
					Boolean hasReplyAddress;
					hasReplyAddress = !string.IsNullOrWhiteSpace(replyAddress);
					if (hasReplyAddress)
					{
						oMailItem37.ReplyRecipients.Add(replyAddress);
					}
				}
				else
				{
					Boolean canSendOnBehalf;
					// senderAddress already passed a non-empty check above. This stricter
					// whitespace test only stops an alias made entirely of whitespace from being
					// set as SentOnBehalfOfName.
					canSendOnBehalf = !string.IsNullOrWhiteSpace(senderAddress);
					if (canSendOnBehalf)
					{
						oMailItem37.SentOnBehalfOfName = senderAddress;
						String replyAddress;
						replyAddress = actClass.Contacts.getField_String(actClass.Framework.CurrentUser.Contact, StringResources.Strings.FJXR3KWvpK(26436), null);
						Boolean hasReplyAddress;
						hasReplyAddress = !string.IsNullOrWhiteSpace(replyAddress);
						if (hasReplyAddress)
						{
							oMailItem37.ReplyRecipients.Add(replyAddress);
						}
					}
				}
			}
			if (sendNow) oMailItem37.Send(); else oMailItem37.Display(false);
		}

		/// <summary>
		/// Decides whether an association links the given contact to a contact wanted by a
		/// related-contact field, and returns that other contact through relatedContact.
		/// relatedContact stays null whenever the result is false. The casts to Contact and the
		/// field reads can throw. Every caller wraps this call in an empty catch, so an exception
		/// ends the scan of that field's remaining associations.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean IsRelatedContactMatch(Contact contact, Association association, String fieldName, out Contact relatedContact, String relationshipName = null)
		{
			relatedContact = null;
			Contact otherContact;
			String relationship = null;
			// Comparing IDs tells which side the given contact is on. If it is EntityOne, the
			// other contact is EntityTwo and the label comes from RelationshipOfTwoToOne.
			// Otherwise the other contact is EntityOne and the label comes from
			// RelationshipOfOneToTwo.
			Boolean isEntityOne = association.EntityOne.ID == contact.ID;
			if (isEntityOne)
			{
				otherContact = (Contact)association.EntityTwo;
				relationship = association.Fields[StandardField.RelationshipOfTwoToOne].ToString();
			}
			else
			{
				otherContact = (Contact)association.EntityOne;
				relationship = association.Fields[StandardField.RelationshipOfOneToTwo].ToString();
			}
			Boolean hasRelationshipName = !string.IsNullOrWhiteSpace(relationshipName);
			// A non-blank relationshipName from the caller replaces the label read from the
			// association. This name is then used in the field-name patterns below.
			if (hasRelationshipName) relationship = relationshipName;
			Boolean hasDetails;
			// The Status field is passed through remove_RichTextFormating and trimmed before any
			// comparison. A Status made only of whitespace counts as blank.
			String details = ActClass2.remove_RichTextFormating(association.Fields[StandardField.Status].ToString());
			hasDetails = !string.IsNullOrWhiteSpace(details);
			if (hasDetails)
			{
				details = details.Trim();
			}
			// A blank Status, or one exactly equal to a resource string, accepts the association
			// for any field name.
			if (string.IsNullOrWhiteSpace(details) || details == StringResources.Strings.FJXR3KWvpK(26452))
			{
				relatedContact = otherContact;
				return true;
			}
			else if (!details.Equals(StringResources.Strings.FJXR3KWvpK(26526), StringComparison.CurrentCultureIgnoreCase))
			{
				// Any other Status accepts only if both tests pass. The field's display name must
				// exactly equal a pattern filled in with the relationship label. The Status must
				// also exactly equal the value paired with that pattern.
				if ((fieldName == String.Format(StringResources.Strings.FJXR3KWvpK(26550), relationship)) && details == StringResources.Strings.FJXR3KWvpK(26566))
				{
					relatedContact = otherContact;
					return true;
				}
				else if ((fieldName == String.Format(StringResources.Strings.FJXR3KWvpK(26616), relationship) ||
					 fieldName == String.Format(StringResources.Strings.FJXR3KWvpK(26646), relationship) ||
					 fieldName == String.Format(StringResources.Strings.FJXR3KWvpK(26672), relationship)) && details == StringResources.Strings.FJXR3KWvpK(26696))
				{
					relatedContact = otherContact;
					return true;
				}
			}
			return false;
		}
	}
}
