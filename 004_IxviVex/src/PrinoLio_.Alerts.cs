using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.Companies;
using Act.Framework.Campaigns;
using Act.Framework.Docs;
using Act.Framework.Settings;
using System.ComponentModel;
using Act.Framework.MutableEntities;
using System;
using Act.Framework.Lookups;
using Act.Shared.Collections;
using IxviVex;
using System.Net.Http;
using Act.Shared;

namespace IxviVex {
	public class ActClass_Numbering {
		
		private ActClass2 ac;
		Act.Framework.ActFramework actfwk;
		string alphabet = "ZABCDEFGHIJKLMNOPQRSTUVWXY";

		/// <summary>
		/// Returns the prefix plus the next number for an opportunity field, worked out from the
		/// highest stored value, or the padded _InitialNumber when none parses. PadLeft never
		/// shortens, so numbers longer than _ValueLength keep all their digits.
		/// </summary>
		public string nextSequentialNumber(MutableEntityFieldDescriptor _OpportunityField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber) {
			#region foo
            
			if (_OpportunityField == null) throw new Exception("Cannot determine next sequential number. The specified alert field could not be found.");
			
			//use _InitialNumber when no previous used number is found
			string next = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

			// Descending sort orders the stored values as text, so every entry that parses as a
			// number is checked for the highest one.
			SortCriteria[] sc = new SortCriteria[] {new SortCriteria(_OpportunityField, ListSortDirection.Descending)};
			// With no prefix every record with any text in the field is looked up. With a prefix,
			// only values that begin with it are looked up, which is why the loop can cut the
			// prefix off by length.
			OpportunityList ol = (_Prefix == string.Empty) ? actfwk.Lookups.LookupOpportunitiesReplace(ValueEnum.Anything, OperatorEnum.AnyText, _OpportunityField).GetOpportunities(sc) : actfwk.Lookups.LookupOpportunitiesReplace(_Prefix, OperatorEnum.TextBeginsWith, _OpportunityField).GetOpportunities(sc);

			//try to determine the last number used
			if(ol.Count > 0) {
				// This starting value is always overwritten by TryParse, which sets 0 on failure.
				// The value that matters is highest, the largest number parsed.
				int lastNumber = _InitialNumber;
				long highest = (long)_InitialNumber - 1;

				// Loop through all alerts to find the highest number
				foreach(Opportunity o in ol) {
					
					//Get the value for the defined field on the Alert
					string sNumber = ac.Opportunities.getField_String(o, _OpportunityField);					
					
					//If there's is a prefix in use then take the prefix out of the string before calculating the number that has been used.
					//Note: If no prefix is used and there are special alphabet characters in the string... then the int.TryParse will catch that.
					if((_Prefix != string.Empty))
						sNumber = sNumber.Substring(_Prefix.Length);
					
					// Every value that parses is compared, because the text ordering of the list
					// matches the numeric ordering only when stored values share the same
					// padded length.
					if (int.TryParse(sNumber, out lastNumber)) {
						if (lastNumber > highest)
							highest = lastNumber;
					}
				}
				// A highest value below _InitialNumber leaves next at the padded initial
				// number. Example: initial 100, highest found 42, so the result is 100, not
				// 43.
				if ((highest >= _InitialNumber))
				next = (highest + 1).ToString().PadLeft(_ValueLength, _PadChar);
			}
			// The prefix is added after padding, so _ValueLength counts only the numeric part.
			// Example: prefix "OP-", pad '0', length 5, last "OP-00041" gives "OP-00042".
			next = ((_Prefix) + (next));
			#endregion
			
			return next;
		}

		/// <summary>
		/// Set the next sequential number for a alert.
		/// </summary>
		/// <param name="_Opportunity">Define the alert to set the next sequential number for.</param>
		/// <param name="_OpportunityField">Define the alert field to store the next sequential number.</param>
		/// <param name="_Prefix">Define the prefix string to use for the generated number.</param>
		/// <param name="_PadChar">Define the padding character to use for the generated number.</param>
		/// <param name="_ValueLength">Define the length of the generated number.</param>
		/// <param name="_InitialNumber">Define the value to use if there are no previous matching alerts.</param>
		/// <returns>The next sequential number.</returns>
		public string setNextSequentialNumber(Opportunity _Opportunity, MutableEntityFieldDescriptor _OpportunityField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber) {
			string _result;
			
			// With a missing record or field nothing is written and an empty string comes back
			// instead of the exception nextSequentialNumber would throw.
			if (_Opportunity != null && _OpportunityField != null) {
				string nextNumber = nextSequentialNumber(_OpportunityField, _Prefix, _PadChar, _ValueLength, _InitialNumber);
				// The value is set before Update is called; without Update the number would not be
				// saved on the record.
				_OpportunityField.SetValue(_Opportunity, nextNumber);
				_Opportunity.Update();
				_result = nextNumber;
			}
			else
				_result = string.Empty;
			
			return _result;
		}
		
		#region Contact Numbering

		/// <summary>
		/// Same rules as the opportunity version, applied to contact fields.
		/// </summary>
		public string nextSequentialNumber(ContactFieldDescriptor _ContactField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber) {
			#region bar
			
			if (_ContactField == null) throw new Exception("Cannot determine next sequential number. The specified contact field could not be found.");

			//use _InitialNumber when no previous used number is found
			string next = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

			SortCriteria[] sc = new SortCriteria[] {new SortCriteria(_ContactField, ListSortDirection.Descending)};
			// The two trailing true arguments are passed to the contact lookup only; the other
			// record types call their lookup without them.
			ContactList cl = (_Prefix == string.Empty) ? actfwk.Lookups.LookupContactsReplace(ValueEnum.Anything, OperatorEnum.AnyText, _ContactField, true, true).GetContacts(sc) : actfwk.Lookups.LookupContactsReplace(_Prefix, OperatorEnum.TextBeginsWith, _ContactField, true, true).GetContacts(sc);

			//try to determine the last number used
			if (cl.Count > 0) {
				int lastNumber = _InitialNumber;
				int highest = _InitialNumber;

				// Loop through all contacts to find the highest number
				foreach(Contact c in cl) {
					
					//Get the value for the defined field on the contact					
					string sNumber = ac.Contacts.getField_String(c, _ContactField);	
					
					//If there's is a prefix in use then take the prefix out of the string before calculating the number that has been used.
					//Note: If no prefix is used and there are special alphabet characters in the string... then the int.TryParse will catch that.
					if ((_Prefix != string.Empty))
						sNumber = sNumber.Substring(_Prefix.Length);
					
					if (int.TryParse(sNumber, out lastNumber)) {
						// Same floor as the other versions: numbers below _InitialNumber are
						// ignored and the padded initial number is kept.
						if (lastNumber >= highest) {
							highest = lastNumber;
							next = (lastNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
						}
					}
				}
			}

			next = _Prefix + next;
			#endregion
			
			return next;
		}

		/// <summary>
		/// Set the next sequential number for a contact.
		/// </summary>
		/// <param name="_Contact">Define the contact to set the next sequential number for.</param>
		/// <param name="_ContactField">Define the contact field to store the next sequential number.</param>
		/// <param name="_Prefix">Define the prefix string to use for the generated number.</param>
		/// <param name="_PadChar">Define the padding character to use for the generated number.</param>
		/// <param name="_ValueLength">Define the length of the generated number.</param>
		/// <param name="_InitialNumber">Define the value to use if there are no previous matching contacts.</param>
		/// <returns>The next sequential number.</returns>
		public string setNextSequentialNumber(Contact _Contact, ContactFieldDescriptor _ContactField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber) {
			string _result;
			
			// Same guard as the opportunity version: a missing contact or field returns an empty
			// string and writes nothing.
			if (_Contact != null && _ContactField != null) {
				string nextNumber = nextSequentialNumber(_ContactField, _Prefix, _PadChar, _ValueLength, _InitialNumber);
				_ContactField.SetValue(_Contact, nextNumber);
				_Contact.Update();
				_result = nextNumber;
			}
			else
				_result = string.Empty;

			return _result;
		}
		
		#endregion
		
		#region Company Numbering

		/// <summary>
		/// Determine the next sequential number based on the next number assigned.
		/// </summary>
		/// <param name="_CompanyField">Define the company field to check for the next number.</param>
		/// <param name="_Prefix">Define a prefix to use to further identify the number being used.</param>
		/// <param name="_PadChar">Define the padding character to use for the generated number.</param>
		/// <param name="_ValueLength">Define the length of the generated number.</param>
		/// <param name="_InitialNumber">Define the value to use if there are no previous matching companies.</param>
		/// <returns>The next sequential number.</returns>
		public string nextSequentialNumber(CompanyFieldDescriptor _CompanyField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber) {
			#region baz
			
            if (_CompanyField == null) throw new Exception("Cannot determine next sequential number. The specified company field could not be found.");
			
            //use _InitialNumber when no previous used number is found
            string next = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            SortCriteria[] sc = new SortCriteria[] {new SortCriteria(_CompanyField, ListSortDirection.Descending)};
            // Companies are looked up and sorted the same way as opportunities, so the same text
            // ordering applies to their stored numbers.
            CompanyList cl = (_Prefix == string.Empty) ? actfwk.Lookups.LookupCompaniesReplace(ValueEnum.Anything, OperatorEnum.AnyText, _CompanyField).GetCompanies(sc) : actfwk.Lookups.LookupCompaniesReplace(_Prefix, OperatorEnum.TextBeginsWith, _CompanyField).GetCompanies(sc);

            //try to determine the last number used
            if(cl.Count > 0) {
				int lastNumber = _InitialNumber;
				int highest = _InitialNumber;

				// Loop through all companies to find the highest number
				foreach(Company c in cl) {
				
					string sNumber = ac.Companies.getField_String(c, _CompanyField);				
					
					//If there's is a prefix in use then take the prefix out of the string before calculating the number that has been used.
					//Note: If no prefix is used and there are special alphabet characters in the string... then the int.TryParse will catch that.
					if ((_Prefix != string.Empty))
						sNumber = sNumber.Substring(_Prefix.Length);
					
					if (int.TryParse(sNumber, out lastNumber)) {
						if (lastNumber >= highest) {
							highest = lastNumber;
							next = (lastNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
						}
					}
				}
            }
			next = _Prefix + next;
			#endregion
			
			return next;
		}

		#endregion
		
		#region Group Numbering

		/// <summary>
		/// Determine the next sequential number based on the next number assigned.
		/// </summary>
		/// <param name="_GroupField">Define the Group field to check for the next number.</param>
		/// <param name="_Prefix">Define a prefix to use to further identify the number being used.</param>
		/// <param name="_PadChar">Define the padding character to use for the generated number.</param>
		/// <param name="_ValueLength">Define the length of the generated number.</param>
		/// <param name="_InitialNumber">Define the value to use if there are no previous matching Groups.</param>
		/// <returns>The next sequential number.</returns>
		public string nextSequentialNumber(GroupFieldDescriptor _GroupField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber) {
			#region
            if (_GroupField == null) throw new Exception("Cannot determine next sequential number. The specified Group field could not be found.");
            //use _InitialNumber when no previous used number is found
            string next = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            SortCriteria[] sc = new SortCriteria[] {new SortCriteria(_GroupField, ListSortDirection.Descending)};
            // Groups follow the same lookup and text ordering as the other record types.
            GroupList gl = (_Prefix == string.Empty) ? actfwk.Lookups.LookupGroupsReplace(ValueEnum.Anything, OperatorEnum.AnyText, _GroupField).GetGroups(sc) : actfwk.Lookups.LookupGroupsReplace(_Prefix, OperatorEnum.TextBeginsWith, _GroupField).GetGroups(sc);

            //try to determine the last number used
            if (gl.Count > 0) {
				int lastNumber = _InitialNumber;
				int highest = _InitialNumber;

				// Loop through all Groups to find the highest number
				foreach(Group grp in gl) {
				
					string sNumber = ac.Groups.getField_String(grp, _GroupField);
					
					//If there's is a prefix in use then take the prefix out of the string before calculating the number that has been used.
					//Note: If no prefix is used and there are special alphabet characters in the string... then the int.TryParse will catch that.
					if (_Prefix != string.Empty)
						sNumber = sNumber.Substring(_Prefix.Length);

					if (int.TryParse(sNumber, out lastNumber)) {
						if (lastNumber >= highest) {
							highest = lastNumber;
							next = (lastNumber + 1).ToString().PadLeft(_ValueLength, _PadChar);
						}
					}
				}
            }
			next = _Prefix + next;
			
			#endregion
			return next;
		}


		#endregion
		
		#region Revision Numbering

		/// <summary>
		/// Determine the next revision number.
		/// </summary>
		/// <param name="CURRENTREV">Define the current revision to be increased.</param>
		/// <returns>The revision after the current revision.</returns>
		public string NextRevision(string CURRENTREV)
		{
		
			bool addLeading = true;
			string sRet="";
			int i;
			char cTmp;


			// A null or empty revision returns an empty string rather than a first revision.
			bool isEmpty = string.IsNullOrEmpty(CURRENTREV);
			if(isEmpty) {
				return string.Empty;
			}
			for(i=CURRENTREV.Length -1;i >=0;i--)
			{
				// Walks from the last character like a carry: each trailing 'Z' becomes 'A' and
				// the carry moves left. Example: "AZ" gives "BA", and "ZZ" gives "AAA" because the
				// leftmost 'Z' also adds a new leading 'A'.
				if(CURRENTREV[i] == 'Z' && addLeading)
				{
					sRet = string.Concat("A"+sRet);
					if (i == 0)
						sRet = string.Concat("A"+sRet);
				}else{
					if(addLeading)
					{
						// The alphabet starts with 'Z', so IndexOf+1 maps each letter to the one
						// after it: 'A' at index 1 gives 'B', 'Y' at index 25 gives 'Z'. A 'Z'
						// never reaches here while addLeading is true, so the index never runs
						// past the end.
						cTmp = alphabet[(alphabet.IndexOf(CURRENTREV[i]) + 1)];
						sRet = string.Concat(cTmp.ToString()+sRet);
						addLeading = false;
					}else{
						cTmp = CURRENTREV[i];
						sRet = string.Concat(cTmp.ToString()+sRet);
					}
				}
			}

			return sRet;
		}

		#endregion
	}
}
