/*
 * Wraps the Act framework's contact manager with helpers for field descriptors, splitting names,
 * generating the next sequential ID, looking up contacts and copying a contact. Most lookups build
 * a Criteria array over a CriteriaColumn, pass it to LookupContactsReplace and return the
 * resulting ContactList. That list is sorted by a named field in ascending order or, when no field
 * is given, by contact name through SortBy_ContactName. The single-record getters run a list
 * lookup and take its first entry, returning null when the list is null or empty. Framework access
 * goes through the inherited actfwk and getFieldDescriptor members, which are built from the
 * ActLibrary passed to the constructor.
 */
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Phones;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxviVex
{
	public class Contacts : MutableEntities
	{
		public static string MenuURN;

		/// <summary>
		/// Binds the inherited entity helpers to the Contact record type, so the field names used
		/// below resolve against contact fields.
		/// </summary>
		public Contacts(ActLibrary actLibrary) : base(actLibrary, Act.Framework.RecordType.Contact)
		{
		}

		public ContactFieldDescriptor GetContactFieldDescriptor(string fieldName)
		{
			// The cast yields null when the base lookup returns null, and the lookupContacts
			// overloads that take a field name rely on this to return null.
			ContactFieldDescriptor result = (ContactFieldDescriptor)getFieldDescriptor(fieldName);
			return result;
		}

		/// <summary>
		/// Each of these three getters looks the descriptor up again on every read, by its display
		/// name.
		/// </summary>
		public ContactFieldDescriptor fdContactName
		{
			get
			{
				ContactFieldDescriptor result = GetContactFieldDescriptor("Name");
				return result;
			}
		}

		public ContactFieldDescriptor fdCompanyName
		{
			get
			{
				ContactFieldDescriptor result = GetContactFieldDescriptor("Company Name");
				return result;
			}
		}

		public ContactFieldDescriptor fdEmail
		{
			get
			{
				ContactFieldDescriptor result = GetContactFieldDescriptor("Email");
				return result;
			}
		}

		public ContactFieldDescriptor GetSecondaryContactFieldDescriptor(string fieldName)
		{
			// Only secondary contact descriptors are searched, and they are matched on DisplayName
			// rather than Name, ignoring case; the first match wins.
			ContactFieldDescriptor[] arrDescs = (ContactFieldDescriptor[])actfwk.Contacts.GetSecondaryContactFieldDescriptors();
			ContactFieldDescriptor[] array = arrDescs;
			foreach (ContactFieldDescriptor fd in array)
			{
				if (fieldName.Equals(fd.DisplayName, StringComparison.InvariantCultureIgnoreCase))
				{
					ContactFieldDescriptor result = fd;
					return result;
				}
			}
			// Throws instead of returning null when no secondary descriptor has the given display
			// name, so callers must handle the exception.
			throw new Exception(string.Format("Cant Get the field descriptor. Field name ({0}) for the Secondary  is not configured under \"Secondary Address Information\" tab. Please contact the administrator to configure the field.", fieldName));
		}

		/// <summary>
		/// Removes the last name from the end of the full name by length only. For example, a
		/// FullName of "First Middle Last" with LastName "Last" cuts 4 characters, leaving "First
		/// Middle " and then "First Middle" after Trim.
		/// </summary>
		public string Get_GivenNames(Contact c)
		{
			string results;
			if (!string.IsNullOrWhiteSpace(c.FullName))
			{
				if (string.IsNullOrWhiteSpace(c.LastName))
				{
					results = c.FullName;
				}
				else if (c.FullName == c.LastName)
				{
					// A full name made up only of the last name has no given names, so an empty
					// string is returned.
					results = "";
				}
				else
				{
					results = c.FullName.Substring(0, c.FullName.Length - c.LastName.Length);
					results = results.Trim();
				}
			}
			else
			{
				results = "";
			}
			return results;
		}

		/// <summary>
		/// Trims FirstName's length off the front of FullName and LastName's length off the back.
		/// This yields the middle part only when FullName starts with FirstName and ends with
		/// LastName. For example, "First Middle Last" becomes " Middle Last", then " Middle ", then
		/// "Middle".
		/// </summary>
		public string GetMiddleName(Contact c)
		{
			string mn;
			string results = string.Empty;
			if (!string.IsNullOrEmpty(c.FullName))
			{
				mn = c.FullName;
				if (!string.IsNullOrEmpty(c.FirstName))
				{
					mn = mn.Substring(c.FirstName.Length);
				}
				if (!string.IsNullOrEmpty(c.LastName))
				{
					mn = mn.Substring(0, mn.Length - c.LastName.Length);
				}
				if (!string.IsNullOrEmpty(mn))
				{
					results = mn.Trim();
				}
			}
			return results;
		}

		/// <summary>
		/// Returns the next ID as text. For example, if the highest numeric value is 41,
		/// _PaddingCount is 5 and _PaddingCharacter is '0', the result is "00042". PadLeft only
		/// adds characters, so a longer number is never cut.
		/// </summary>
		public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
		{
			bool bRes = false;
			int id = _Default;
			// Sorts the ID field descending and checks every value, so the result is one past the
			// highest numeric value even though text IDs sort "9" above "10". Non-numeric values
			// are skipped; if none parse, the result is _Default + 1.
			ContactList ctList = actfwk.Contacts.GetContacts(new Act.Shared.Collections.SortCriteria[1]
			{
				new Act.Shared.Collections.SortCriteria((PropertyDescriptor)getFieldDescriptor(_FieldName), ListSortDirection.Descending)
			});
			if (ctList != null && ctList.Count > 0)
			{
				foreach (Contact curContact in ctList)
				{
					// A failure while reading one contact's field is swallowed, so that contact is
					// skipped and the scan goes on.
					try
					{
						string value = getField_String(curContact, _FieldName, (string)null, "");
						int parsed;
						// The first parsed value is taken even when it is below _Default. After
						// that, only larger values replace it.
						if (int.TryParse(value, out parsed) && (!bRes || parsed > id))
						{
							id = parsed;
							bRes = true;
						}
					}
					catch
					{
					}
				}
			}
			int nextID = (bRes ? id : _Default) + 1;
			return nextID.ToString().PadLeft(_PaddingCount, _PaddingCharacter);
		}

		public Contact GetContact(Act.Framework.Activities.Activity _Activity)
		{
			// Takes the first of the activity's contacts, sorted by contact name, or returns null
			// when there are none.
			ContactList contacts = actfwk.Activities.ActivityContactsAsContactList(_Activity, SortBy_ContactName);
			Contact contact = ((contacts == null) ? null : ((contacts.Count > 0) ? contacts[0] : null));
			return contact;
		}

		public ContactList GetContacts(ContactFieldDescriptor searchField, object searchValue, OperatorEnum searchOperation = OperatorEnum.Equals, Act.Shared.Collections.SortCriteria[] sortCriterias = null, bool includeUsers = true)
		{
			// Runs a single criterion with no logical join and returns every match, sorted by
			// sortCriterias when given.
			ContactList results = actfwk.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.None, 0, 0, GetCriteriaColumn((MutableEntityFieldDescriptor)searchField), searchOperation, searchValue)
			}, true, includeUsers).GetContacts(sortCriterias);
			return results;
		}

		public ContactList GetContacts(ContactFieldDescriptor searchField, object[] searchValues, OperatorEnum searchOperation = OperatorEnum.Equals, Act.Shared.Collections.SortCriteria[] sortCriterias = null, bool includeUsers = true)
		{
			List<Criteria> list = new List<Criteria>();
			CriteriaColumn searchColumn = GetCriteriaColumn((MutableEntityFieldDescriptor)searchField);
			object[] array = searchValues;
			for (int i = 0; i < array.Length; i++)
			{
				object searchValue = array[i];
				// Every criterion is built with Or, and then the last one is switched to None.
				// This builds one chain across all values with the chain closed at the end.
				list.Add(new Criteria(LogicalOperator.Or, 0, 0, searchColumn, searchOperation, searchValue));
			}
			if (list.Count > 0)
			{
				list[list.Count - 1].LogicalOperator = LogicalOperator.None;
			}
			else
			{
				// An empty value array returns null instead of running a lookup with no criteria.
				return null;
			}
			ContactList results = actfwk.Lookups.LookupContactsReplace(list.ToArray(), true, includeUsers).GetContacts(sortCriterias);
			return results;
		}

		/// <summary>
		/// Returns the first match of the single-value GetContacts, in the order set by
		/// sortCriterias, or null.
		/// </summary>
		public Contact GetContact(ContactFieldDescriptor searchField, object searchValue, OperatorEnum searchOperation = OperatorEnum.Equals, Act.Shared.Collections.SortCriteria[] sortCriterias = null, bool includeUsers = true)
		{
			ContactList contacts = GetContacts(searchField, searchValue, searchOperation, sortCriterias, includeUsers);
			Contact contact = ((contacts != null && contacts.Count > 0) ? contacts[0] : null);
			return contact;
		}

		public Contact GetContactBy_Id(Guid contactId)
		{
			// No sort is applied, and the single Guid selects at most the matching record.
			ContactList contacts = actfwk.Contacts.GetContactsByID((Act.Shared.Collections.SortCriteria[])null, new Guid[1]
			{
				contactId
			});
			Contact contact = (((contacts != null) ? (contacts.Count > 0) : false) ? contacts[0] : null);
			return contact;
		}

		public Contact GetContactBy_Id(string idStr)
		{
			// new Guid throws ArgumentNullException for null and FormatException for text that is
			// not a valid Guid.
			return GetContactBy_Id(new Guid(idStr));
		}

		public ContactList lookupContacts(string fieldName, object fieldValue, OperatorEnum operater = OperatorEnum.Equals, string sortByFieldName = null)
		{
			return lookupContacts(GetContactFieldDescriptor(fieldName), fieldValue, operater, sortByFieldName);
		}

		public ContactList lookupContacts(ContactFieldDescriptor fd, object fieldValue, OperatorEnum operater = OperatorEnum.Equals, string sortByFieldName = null)
		{
			// A null descriptor, for example an unknown field name passed to the string overload,
			// gives null instead of an exception.
			if (fd == null)
			{
				return null;
			}
			Criteria[] criterias = new Criteria[1]
			{
				new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(fd), operater, fieldValue)
			};
			// A supplied sortByFieldName sorts ascending by that field; otherwise the list is
			// sorted by contact name.
			ContactList list = actfwk.Lookups.LookupContactsReplace(criterias, true, true).GetContacts((sortByFieldName != null) ? new Act.Shared.Collections.SortCriteria[1]
			{
				new Act.Shared.Collections.SortCriteria((PropertyDescriptor)getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending)
			} : SortBy_ContactName);
			return list;
		}

		public ContactList lookupContacts_DateRange(string fieldName, DateTime? fromDate, DateTime? toDate, string sortByFieldName = null)
		{
			return lookupContacts_DateRange(GetContactFieldDescriptor(fieldName), fromDate, toDate, sortByFieldName);
		}

		public ContactList lookupContacts_DateRange(ContactFieldDescriptor fd, DateTime? fromDate, DateTime? toDate, string sortByFieldName = null)
		{
			// Dates are turned into text bounds covering whole days. A fromDate is rounded down to
			// the start of its day and a toDate is extended to its last millisecond, so any
			// time-of-day part of either is ignored.
			if (fd != null)
			{
				CriteriaColumn criteriaColumn = actfwk.Lookups.GetCriteriaColumn(fd);
				Criteria[] criterias = null;
				if (fromDate.HasValue && !toDate.HasValue)
				{
					criterias = new Criteria[1]
					{
						new Criteria(LogicalOperator.And, 0, 0, criteriaColumn, OperatorEnum.GreaterThanOrEqual, fromDate.Value.ToString("yyyy-MM-dd 00:00:00.000"))
					};
				}
				else if (!fromDate.HasValue && toDate.HasValue)
				{
					criterias = new Criteria[1]
					{
						new Criteria(LogicalOperator.None, 0, 0, criteriaColumn, OperatorEnum.LessThanOrEqual, toDate.Value.ToString("yyyy-MM-dd 23:59:59.999"))
					};
				}
				else if (fromDate.HasValue && toDate.HasValue)
				{
					// When both dates fall on the same day, the range covers that whole day from
					// its start through its last millisecond.
					if (fromDate.Value.Date == toDate.Value.Date)
					{
						criterias = new Criteria[2]
						{
							new Criteria(LogicalOperator.And, 0, 0, criteriaColumn, OperatorEnum.GreaterThanOrEqual, fromDate.Value.ToString("yyyy-MM-dd 00:00:00.000")),
							new Criteria(LogicalOperator.None, 0, 0, criteriaColumn, OperatorEnum.LessThanOrEqual, fromDate.Value.ToString("yyyy-MM-dd 23:59:59.999"))
						};
					}
					else
					{
						criterias = new Criteria[2]
						{
							new Criteria(LogicalOperator.And, 0, 0, criteriaColumn, OperatorEnum.GreaterThanOrEqual, fromDate.Value.ToString("yyyy-MM-dd 00:00:00.000")),
							new Criteria(LogicalOperator.None, 0, 0, criteriaColumn, OperatorEnum.LessThanOrEqual, toDate.Value.ToString("yyyy-MM-dd 23:59:59.999"))
						};
					}
				}
				// When neither date is set, criterias stays null and the method returns null, as
				// it does for a null descriptor.
				if (criterias != null)
				{
					Act.Shared.Collections.SortCriteria[] scs;
					if (sortByFieldName != null)
					{
						scs = new Act.Shared.Collections.SortCriteria[1]
						{
							new Act.Shared.Collections.SortCriteria((PropertyDescriptor)getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending)
						};
					}
					else
					{
						scs = SortBy_ContactName;
					}
					return actfwk.Lookups.LookupContactsReplace(criterias, true, true).GetContacts(scs);
				}
			}
			return null;
		}

		public ContactList lookupContactsBy_CompanyContact(string companyName, string contactName, string sortByFieldName = null)
		{
			// Both descriptors must resolve. Otherwise no lookup runs and null is returned.
			ContactFieldDescriptor cfdContactName = fdContactName;
			ContactFieldDescriptor cfdCompanyName = fdCompanyName;
			if (cfdContactName == null)
			{
				return null;
			}
			if (cfdCompanyName == null)
			{
				return null;
			}
			// Both criteria must hold: the company name and the contact name must each match
			// exactly.
			Criteria[] criterias = new Criteria[2]
			{
				new Criteria(LogicalOperator.And, 0, 0, actfwk.Lookups.GetCriteriaColumn(cfdCompanyName), OperatorEnum.Equals, companyName),
				new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(cfdContactName), OperatorEnum.Equals, contactName)
			};
			ContactList list = actfwk.Lookups.LookupContactsReplace(criterias, true, true).GetContacts((sortByFieldName != null) ? new Act.Shared.Collections.SortCriteria[1]
			{
				new Act.Shared.Collections.SortCriteria((PropertyDescriptor)getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending)
			} : SortBy_ContactName);
			return list;
		}

		public ContactList lookupContacts_CreatedAfter(DateTime createDate)
		{
			// Passes only a lower bound, so this returns contacts created on or after the start of
			// createDate's day, sorted by create date.
			return this.lookupContacts_DateRange("CREATE_DT", createDate, null, "Create Date");
		}

		public ContactList lookupContacts_EditedAfter(DateTime editDate)
		{
			// Same as the created-after lookup, but on the edit date field and sorted by edit
			// date.
			return this.lookupContacts_DateRange("EDIT_DT", editDate, null, "Edit Date");
		}

		/// <summary>
		/// Each sort getter builds a new array on every read, so callers can change the result
		/// without affecting later calls.
		/// </summary>
		public Act.Shared.Collections.SortCriteria[] SortBy_ContactName
		{
			get
			{
				Act.Shared.Collections.SortCriteria[] result = new Act.Shared.Collections.SortCriteria[1]
				{
					new Act.Shared.Collections.SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("Name", true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public Act.Shared.Collections.SortCriteria[] SortBy_FirstNameSurname
		{
			get
			{
				// Sorts first by the full name field and then by last name, which only decides
				// order between equal full names.
				Act.Shared.Collections.SortCriteria[] result = new Act.Shared.Collections.SortCriteria[2]
				{
					new Act.Shared.Collections.SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("Name", true), ListSortDirection.Ascending),
					new Act.Shared.Collections.SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("Person Last Name", true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public Act.Shared.Collections.SortCriteria[] SortBy_FirstName
		{
			get
			{
				Act.Shared.Collections.SortCriteria[] result = new Act.Shared.Collections.SortCriteria[1]
				{
					new Act.Shared.Collections.SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("Person First Name", true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public Act.Shared.Collections.SortCriteria[] SortBy_Company
		{
			get
			{
				Act.Shared.Collections.SortCriteria[] result = new Act.Shared.Collections.SortCriteria[1]
				{
					new Act.Shared.Collections.SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("Company Name", true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public Act.Shared.Collections.SortCriteria[] SortBy_CreateDate
		{
			get
			{
				// These two date sorts resolve their field through the inherited
				// getFieldDescriptor, not through the contact manager's descriptor lookup.
				Act.Shared.Collections.SortCriteria[] result = new Act.Shared.Collections.SortCriteria[1]
				{
					new Act.Shared.Collections.SortCriteria((PropertyDescriptor)getFieldDescriptor("Create Date"), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public Act.Shared.Collections.SortCriteria[] SortBy_EditDate
		{
			get
			{
				Act.Shared.Collections.SortCriteria[] result = new Act.Shared.Collections.SortCriteria[1]
				{
					new Act.Shared.Collections.SortCriteria((PropertyDescriptor)getFieldDescriptor("Edit Date"), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		/// <summary>
		/// Creates a new contact, copies the value of every writable field from _Source, links the
		/// same company, and saves it. The copy is therefore a separate record in the database.
		/// </summary>
		public Contact duplicateContact(Contact _Source)
		{
			Contact copy = actfwk.Contacts.CreateContact();
			ContactFieldDescriptor[] arrDescs = actfwk.Contacts.GetContactFieldDescriptors();
			foreach (ContactFieldDescriptor fd in arrDescs)
			{
				if (!fd.IsReadOnly)
				{
					if (fd.Name == "Address Phone")
					{
						copy.FullName = _Source.FullName;
					}
					else
					{
						if (fd.ACTFieldType == (Act.Framework.Database.FieldDataType)17)
						{
							PhoneNumberFieldDescriptor cfd = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(fd.Name);
							cfd.SetValue(copy, cfd.GetValue(_Source));
						}
						fd.SetValue(copy, fd.GetValue(_Source));
					}
				}
			}
			// The company link is copied only when the source has a non-empty CompanyID.
			if (_Source.CompanyID != Guid.Empty)
			{
				Company company = actfwk.Contacts.GetLinkedCompany(_Source);
				copy.SetCompanyLink(company);
			}
			// For a limited-access copy, the accessors for the current user are read, the access
			// type is changed and the record is saved before the accessors are applied to it. It
			// is saved once more below.
			if (copy.IsLimitedAccess())
			{
				Guid[] userGuid = new Guid[1]
				{
					actfwk.CurrentUser.ID
				};
				Accessor[] copyAccessors = ((MutableEntityManager)actfwk.Contacts).GetAccessors(userGuid);
				copy.AccessType = (AccessType)0;
				copy.Update();
				((MutableEntityManager)actfwk.Contacts).SetAccessors(copy, copyAccessors);
			}
			copy.Update();
			Contact contact = copy;
			return contact;
		}

		public bool IsUserMyRecord(Contact CONTACT)
		{
			// True when the contact appears in the list returned by GetContactsUsers, matched by
			// the list's Contains.
			bool isMyContact = ((Act.Shared.Collections.DataList)ac.actfwk.Contacts.GetContactsUsers((Act.Shared.Collections.SortCriteria[])null)).Contains(CONTACT);
			return isMyContact;
		}
	}
}
