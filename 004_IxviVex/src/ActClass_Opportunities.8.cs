/*
 * Thin static wrappers over Act.Framework members: property reads and writes, list indexers, and
 * manager calls for notes, lookups, accessors and stages. Each wrapper passes its arguments
 * straight through, except ComputeStringHash, which computes its own 32-bit hash. The wrappers
 * keep no state and need no call order.
 */
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Files;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.SupplementalFiles;
using Act.Framework.Teams;
using Act.Framework.Types;
using Act.Framework.Users;
using Act.Framework.Utility;
using Act.Shared;
using Act.Shared.Collections;
using System;
using System.Linq;
using System.Web;
using IxviVex;

namespace IxviVex
{
	public partial class ActClass_Opportunities
	{
		internal static void SetProductItemNumber(OpportunityProduct product, string itemNumber)
		{
			product.ItemNumber = itemNumber;
		}

		internal static NoteManager GetNoteManager(ActFramework framework)
		{
			return framework.Notes;
		}

		internal static int GetDataListCount(DataList<IData> list)
		{
			return list.Count;
		}

		internal static Note GetNoteAt(NoteList notes, int index)
		{
			return notes[index];
		}

		internal static NoteList GetOpportunityNotes(NoteManager manager, NoteSortCriteria[] sortCriteria, Opportunity opportunity, IFilterCriteria[] filterCriteria, bool includePrivate)
		{
			return manager.GetNotes(sortCriteria, opportunity, filterCriteria, includePrivate);
		}

		internal static Guid GetUserId(User user)
		{
			return user.ID;
		}

		internal static Note CreateNote(NoteManager manager, NoteType noteType, string text, DateTime startTime, bool isPrivate, ContactList contacts, GroupList groups, CompanyList companies, OpportunityList opportunities, Attachment attachment, Guid managerId, Guid creatorId)
		{
			return manager.CreateNote(noteType, text, startTime, isPrivate, contacts, groups, companies, opportunities, attachment, managerId, creatorId);
		}

		internal static void UpdateNote(Note note)
		{
			note.Update();
		}

		/// <summary>
		/// This is FNV-1a over the string's UTF-16 chars, not its bytes. Each char is XORed into
		/// the hash, and the hash is then multiplied by the FNV prime, wrapping modulo 2^32. For
		/// example, "a" gives 0xE40C292C. A null or empty string skips the loop and returns the
		/// offset basis 2166136261.
		/// </summary>
		internal static uint ComputeStringHash(string text)
		{
			uint hash = 2166136261u;
			if (text != null)
			{
				foreach (char ch in text)
				{
					hash = (ch ^ hash) * 16777619u;
				}
			}
			return hash;
		}

		internal static void SetOpportunityStatus(Opportunity opportunity, OpportunityStatus status)
		{
			opportunity.Status = status;
		}

		/// <summary>
		/// DateTime inequality compares only Ticks, so two values with the same ticks but a
		/// different Kind count as equal.
		/// </summary>
		internal static bool DatesDiffer(DateTime first, DateTime second)
		{
			return first != second;
		}

		/// <summary>
		/// string.Concat treats a null argument as empty, so a null part never throws here.
		/// </summary>
		internal static string Concat3(string first, string second, string third)
		{
			return string.Concat(first, second, third);
		}

		internal static string FormatPhone(ActClass2 actClass, string phone, string countryCode, bool removeCountryCode)
		{
			return actClass.formatPhone(phone, countryCode, removeCountryCode);
		}

		/// <summary>
		/// If trimChars is null or empty, String.TrimEnd removes trailing whitespace instead.
		/// </summary>
		internal static string TrimEndChars(string text, char[] trimChars)
		{
			return text.TrimEnd(trimChars);
		}

		/// <summary>
		/// String.Substring throws ArgumentOutOfRangeException when startIndex plus length runs
		/// past the end of text or either value is negative.
		/// </summary>
		internal static string SubstringOf(string text, int startIndex, int length)
		{
			return text.Substring(startIndex, length);
		}

		internal static AccessorType GetAccessorType(Accessor accessor)
		{
			return accessor.AccessorType;
		}

		internal static string GetAccessorName(Accessor accessor)
		{
			return accessor.Name;
		}

		internal static string Concat2(string first, string second)
		{
			return string.Concat(first, second);
		}

		internal static object GetAccessors(MutableEntityManager manager)
		{
			return manager.GetAccessors();
		}

		internal static string GetTeamName(Team team)
		{
			return team.Name;
		}

		internal static CriteriaColumn GetCriteriaColumn(LookupManager manager, MutableEntityFieldDescriptor field)
		{
			return manager.GetCriteriaColumn(field);
		}

		/// <summary>
		/// The criteria array is handed unchanged to LookupManager.LookupOpportunitiesReplace.
		/// </summary>
		internal static OpportunityList LookupOpportunitiesReplace(LookupManager manager, Criteria[] criteria)
		{
			return manager.LookupOpportunitiesReplace(criteria);
		}

		internal static ContactList GetOpportunityContacts(Opportunity opportunity, Act.Shared.Collections.SortCriteria[] sortCriteria)
		{
			return opportunity.GetContacts(sortCriteria);
		}

		internal static Contact GetContactAt(ContactList contacts, int index)
		{
			return contacts[index];
		}

		internal static Company GetCompanyAt(CompanyList companies, int index)
		{
			return companies[index];
		}

		internal static object GetStageManager(ActFramework framework)
		{
			return framework.StageManager;
		}

		internal static string GetProcessName(Process process)
		{
			return process.Name;
		}

		/// <summary>
		/// Dereferences text directly, so a null argument throws NullReferenceException instead of
		/// returning null.
		/// </summary>
		internal static string TrimString(string text)
		{
			return text.Trim();
		}

		internal static object GetProcessStages(Process process)
		{
			return process.Stages;
		}

		internal static string GetStageName(Stage stage)
		{
			return stage.Name;
		}

		internal static int GetStageNumber(Stage stage)
		{
			return stage.Number;
		}
    }
}
