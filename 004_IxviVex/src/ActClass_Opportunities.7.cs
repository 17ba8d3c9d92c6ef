/*
 * Helper methods for opportunities. They convert between status text or numbers and status values,
 * build single-field ascending sort criteria, and return the first contact or company linked to an
 * opportunity. They also find a process and its stages by display text or by leading stage number.
 * Process and stage lookups throw an Exception when nothing matches, while the contact and company
 * lookups return null instead.
 */
using System;
using Microsoft.VisualBasic;
using Act.Framework;
using Act.Shared;
using Act.Shared.Collections;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Users;
using Act.Framework.Opportunities;
using Act.Framework.Database;
using Act.Framework.Import;
using System.Windows.Forms;
using Act.Framework.MutableEntities;
using Act.Framework.ClassExtensions;
using System.ComponentModel;
using Act.Framework.Phones;
using System.Runtime.Remoting.Contexts;
using System.Web.Services;
using eibMRcQ0Ks0IoRspGg;
namespace IxviVex
{
	public partial class ActClass_Opportunities
	{
		public OpportunityStatus GetOpportunityStatus(string STATUS_STRING)
		{
			OpportunityStatus result = default(OpportunityStatus);
			// Null or empty input yields Open.
			if (STATUS_STRING == null || string.IsNullOrEmpty(STATUS_STRING))
			{
				result = OpportunityStatus.Open;
			}
			else
			{
				string a = STATUS_STRING;
				// Matching is exact and case-sensitive; text that equals none of the four
				// looked-up strings leaves result at default(OpportunityStatus).
				if (a == e4C95TCrIaf4yGe7oL.e6ehhpDAp(8504))
				{
					result = OpportunityStatus.ClosedLost;
				}
				else if (a == e4C95TCrIaf4yGe7oL.e6ehhpDAp(8530))
				{
					result = OpportunityStatus.ClosedWon;
				}
				else if (a == e4C95TCrIaf4yGe7oL.e6ehhpDAp(8554))
				{
					result = OpportunityStatus.Inactive;
				}
				else if (a == e4C95TCrIaf4yGe7oL.e6ehhpDAp(8574))
				{
					result = OpportunityStatus.Open;
				}
			}
			return result;
		}

		public SortCriteria[] SortByField(string _FieldName)
		{
			// Builds a new one-element array sorting ascending on the named field, as the
			// descriptor from getFieldDescriptor(_FieldName, true) resolves it.
			return new SortCriteria[]
			{
				new SortCriteria(getFieldDescriptor(_FieldName, true), ListSortDirection.Ascending)
			};
		}

		/// <summary>
		/// Same shape as SortByField but with a fixed looked-up field name; each get builds a fresh
		/// array.
		/// </summary>
		public SortCriteria[] SortByCreateDate
		{
			get
			{
				return new SortCriteria[]
				{
					new SortCriteria(getFieldDescriptor(e4C95TCrIaf4yGe7oL.e6ehhpDAp(8586), true), ListSortDirection.Ascending)
				};
			}
		}

		public Contact getContact(Opportunity _Opportunity)
		{
			// The list is sorted by contact name, so index 0 is the first contact alphabetically
			// by that sort; a null or empty list gives null.
			ContactList contactList = _Opportunity.GetContacts(ac.Contacts.SortBy_ContactName);
			Contact result;
			if (contactList != null && contactList.Count > 0)
			{
				result = (Contact)contactList[0];
			}
			else
			{
				result = null;
			}
			return result;
		}

		public Company getCompany(Opportunity _Opportunity)
		{
			// The list is sorted by company name, so the first company by that order is returned,
			// or null when there is none.
			CompanyList companyList = _Opportunity.GetCompanies(ac.Companies.SortBy_CompanyName);
			Company result;
			if (companyList != null && companyList.Count > 0)
			{
				result = (Company)companyList[0];
			}
			else
			{
				result = null;
			}
			return result;
		}

		public Process getProcess(string _ProcessName)
		{
			// Linear search that returns the first active process whose display text equals the
			// name exactly.
			Process[] activeProcesses = actfwk.StageManager.ActiveProcesses;
			for (int i = 0; i < activeProcesses.Length; i++)
			{
				Process process = activeProcesses[i];
				if (process.MutableEntity.DisplayValue == _ProcessName)
				{
					return process;
				}
			}
			throw new Exception(string.Format(e4C95TCrIaf4yGe7oL.e6ehhpDAp(8612), _ProcessName));
		}

		public Stage getStage(string _ProcessName, string _StageName)
		{
			// A missing process throws from getProcess before any stage is searched.
			Process process = getProcess(_ProcessName);
			return getStage(process, _StageName);
		}

		public Stage getStage(Process _Process, string _StageName)
		{
			// Returns the first stage whose display text equals _StageName; the exception text
			// includes the process's display text and the requested name.
			Stage[] array = _Process.GetStages();
			int i = 0;
			Stage result;
			while (i < array.Length)
			{
				Stage stage = array[i];
				if (stage.MutableEntity.DisplayValue == _StageName)
				{
					result = stage;
					return result;
				}
				i++;
			}
			throw new Exception(string.Format(e4C95TCrIaf4yGe7oL.e6ehhpDAp(8660), _Process.MutableEntity.DisplayValue, _StageName));
		}

		public Stage getStage(string _ProcessName, int _StageNumber)
		{
			Process process = getProcess(_ProcessName);
			return getStage(process, _StageNumber);
		}

		public Stage getStage(Process _Process, int _StageNumber)
		{
			Stage[] array = _Process.GetStages();
			int i = 0;
			Stage result;
			while (i < array.Length)
			{
				Stage stage = array[i];
				// The number is read from the text before the first '-': "3 - Quote" gives "3 ",
				// Val gives 3, rounding gives 3. Text with no leading digits gives 0, and a value
				// beyond int range throws OverflowException.
				if (checked((int)Math.Round(Conversion.Val(stage.MutableEntity.DisplayValue.Split(new char[]
				{
					'-'
				})[0]))) != _StageNumber)
				{
					i++;
				}
				else
				{
					result = stage;
					return result;
				}
			}
			throw new Exception(string.Format(e4C95TCrIaf4yGe7oL.e6ehhpDAp(8752), _Process.MutableEntity.DisplayValue, _StageNumber));
		}

		public string StatusNumberToString(int STATUSNUM)
		{
			string result;
			// Cases 0 to 3 map to looked-up texts; any other number gives an empty string.
			switch (STATUSNUM)
			{
				case 0:
					result = e4C95TCrIaf4yGe7oL.e6ehhpDAp(8858);
					break;
				case 1:
					result = e4C95TCrIaf4yGe7oL.e6ehhpDAp(8870);
					break;
				case 2:
					result = e4C95TCrIaf4yGe7oL.e6ehhpDAp(8880);
					break;
				case 3:
					result = e4C95TCrIaf4yGe7oL.e6ehhpDAp(8892);
					break;
				default:
					result = "";
					break;
			}
			return result;
		}
	}
}
