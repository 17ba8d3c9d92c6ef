/*
 * Wraps the Act framework's history API in two ways: it creates history records for a contact, a
 * contact list, an opportunity or any mix of records, and it queries the histories of a contact or
 * opportunity. A new record can carry a file attached either as a copy or as a shortcut. The
 * creation methods call CreateHistory, then set the attachment and the record manager, and call
 * Update after each change. The query methods sort by UpdateDate, newest first, and filter by
 * history type ID, Regarding text or a one-day window. The library-document methods look up a
 * history type by name and feed it into those queries or into the final new_History overload; the
 * classification helpers compare HistoryTypeID with fixed ID sets.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using Act.Framework;

using Act.Framework.Activities;
using Act.Framework.ACTOutlook;
using Act.Framework.Histories;

using Act.Framework.Associations;
using Act.Framework.Opportunities;

using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Companies;
using Act.Shared.Collections;

namespace IxviVex
{
	/// <summary>
	/// Holds no state beyond the two framework references below, so each method works directly on
	/// the database those references reach.
	/// </summary>
	public class ActClass_Histories
	{

		ActClass2 ac;

		/// <summary>
		/// Most create and query calls go through this reference. The opportunity overload of
		/// new_History and getHistory_ByID reach the framework through ac.actfwk instead.
		/// </summary>
		ActFramework actfwk;

		#region

		/// <summary>
		/// Links the history to every contact returned by the opportunity and to the opportunity
		/// itself, with no groups or companies. The creator is the current user and the record
		/// manager is _RecordManger.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History(Opportunity _Opportunity, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut, User _RecordManger)
		{
			// The end time is the start plus the duration, converted from decimal to double. For
			// example, a start of 10:00 with 30 minutes gives an end of 10:30, and 1.5 gives
			// 10:01:30.
			History h = actfwk.Histories.CreateHistory(_Opportunity.GetContacts((SortCriteria[])(null)), (GroupList)(null), (CompanyList)(null), ac.actfwk.Opportunities.GetOpportunityAsOpportunityList(_Opportunity), Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), (System.String)(_Regarding), _Details, (Attachment)(null), ac.actfwk.CurrentUser.ID, _RecordManger.ID);

			// The history is saved here before any attachment is considered, so it is persisted
			// even when _AttachmentFilename is empty.
			h.Update();

			if (!string.IsNullOrEmpty(_AttachmentFilename))
			{
				Attachment attach;

				FileInfo f = new FileInfo(_AttachmentFilename);

				// _AttachAsShortcut selects CreateShortcutAttachment over CreateAttachment. Both
				// receive f.Name, the file-name part of the path, as the display name, so a path
				// ending in reports\q1.pdf is shown as q1.pdf.
				if (_AttachAsShortcut) { attach = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); } else { attach = actfwk.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); }

				h.Attachment = attach;
				// A second Update is needed because the attachment is assigned after the first
				// save.
				h.Update();
			}

			return h;
		}

		/// <summary>
		/// Creates a contact history only if the contact has no history with the same type and
		/// exact Regarding text whose UpdateDate falls on the calendar day of _DateTime.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History_One_Per_Day(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut, User _RecordManger)
		{
			// The day window used by this query is the whole day of _DateTime, from midnight to
			// 23:59:59, and it is applied to UpdateDate rather than to the start time passed in.
			HistoryList hist = getHistories(_Contact, _Regarding, _HistoryType, _DateTime);
			// getHistories returns null when _HistoryType is null, so a null type skips the
			// duplicate check and creation goes ahead.
			if (hist != null && hist.Count > 0)
			{
				// A null return means a matching history already exists that day, and callers have
				// to handle that case.
				return null;
			}

			// This CreateHistory overload takes one contact and no creator or manager. The record
			// manager is therefore set separately after the record is saved.
			History h2 = actfwk.Histories.CreateHistory(_Contact, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), (System.String)(_Regarding), (System.String)(_Details));

			if (!string.IsNullOrEmpty(_AttachmentFilename))
			{
				FileInfo f = new FileInfo(_AttachmentFilename);

				Attachment attach;

				if (_AttachAsShortcut) { attach = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); } else { attach = actfwk.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); }

				h2.Attachment = attach;
				h2.Update();
			}

			// The record is saved whether or not an attachment was added; only after that is
			// ManageUserID assigned and saved again.
			h2.Update();

			h2.ManageUserID = _RecordManger.ID;
			h2.Update();

			return h2;
		}

		/// <summary>
		/// Works like new_History_One_Per_Day without the duplicate check, so calling it twice with
		/// the same arguments creates two histories.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut, User _RecordManger)
		{
			History h;

			h = actfwk.Histories.CreateHistory(_Contact, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), (System.String)(_Regarding), (System.String)(_Details));

			if (!string.IsNullOrEmpty(_AttachmentFilename))
			{
				FileInfo f = new FileInfo(_AttachmentFilename);

				Attachment attach;

				if (_AttachAsShortcut) { attach = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); } else { attach = actfwk.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); }

				h.Attachment = attach;
				h.Update();
			}

			// The record is saved before ManageUserID is changed, and the final Update stores the
			// record manager.
			h.Update();
			h.ManageUserID = _RecordManger.ID;
			h.Update();

			return h;
		}

		/// <summary>
		/// A zero duration makes the start and end times equal. The call goes to the eight-argument
		/// contact overload, which sets no record manager.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut)
		{
			return new_History(_Contact, _HistoryType, _DateTime, 0m, _Regarding, _Details, _AttachmentFilename, _AttachAsShortcut);
		}

		/// <summary>
		/// Unlike the overloads above, this one sets no record manager and saves only once, after
		/// the attachment has been decided.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut)
		{
			History h;

			h = actfwk.Histories.CreateHistory(_Contact, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), (System.String)(_Regarding), (System.String)(_Details));

			if (!string.IsNullOrEmpty(_AttachmentFilename))
			{
				FileInfo f = new FileInfo(_AttachmentFilename);

				Attachment attach;

				if (_AttachAsShortcut) { attach = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); } else { attach = actfwk.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); }

				// A null attachment from the file manager leaves the history without an attachment
				// instead of assigning null.
				if (attach != null)
				{
					h.Attachment = attach;
				}
			}

			h.Update();
			return h;
		}

		/// <summary>
		/// Links one history to every contact in _Contacts with no groups, and saves it once at the
		/// end with any attachment already set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History(ContactList _Contacts, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut)
		{
			History h;

			h = actfwk.Histories.CreateHistory(_Contacts, (GroupList)(null), Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), (System.String)(_Regarding), (System.String)(_Details));
			if (!string.IsNullOrEmpty(_AttachmentFilename))
			{
				FileInfo f = new FileInfo(_AttachmentFilename);

				Attachment attach;

				if (_AttachAsShortcut) { attach = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); } else { attach = actfwk.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, _AttachmentFilename, f.Name, false); }

				h.Attachment = attach;
			}

			h.Update();
			return h;
		}


		/// <summary>
		/// Returns a contact's histories of one type whose Regarding equals _Regarding, newest
		/// UpdateDate first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public HistoryList getHistories(Contact _Contact, string _Regarding, HistoryType _Historytype)
		{
			HistorySortCriteria[] sortCriteria;

			sortCriteria = new Act.Framework.Histories.HistorySortCriteria[] { new Act.Framework.Histories.HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.UpdateDate), System.ComponentModel.ListSortDirection.Descending) };

			// A null type returns null rather than an empty list, so callers must check for null
			// as well as Count.
			if (_Historytype != null)
			{
				IFilterCriteria[] filterCriteria = new Act.Framework.IFilterCriteria[] { new Act.Framework.InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] { _Historytype.HistoryTypeId }), new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Regarding), Act.Framework.ComparisonFilterCriteria.Operation.Equals, (System.String)(_Regarding)) };
				return actfwk.Histories.GetHistories(sortCriteria, _Contact, filterCriteria, false);
			}
			else
			{
				return null;
			}

		}



		/// <summary>
		/// Adds a date filter on UpdateDate to the type and Regarding filters. The window runs from
		/// _Date.Date to one second before the next midnight, so a _Date at 14:30 covers 00:00:00
		/// through 23:59:59 of that day.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public HistoryList getHistories(Contact _Contact, string _Regarding, HistoryType _Historytype, DateTime _Date)
		{
			HistorySortCriteria[] sortCriteria;

			sortCriteria = new Act.Framework.Histories.HistorySortCriteria[] { new Act.Framework.Histories.HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.UpdateDate), System.ComponentModel.ListSortDirection.Descending) };

			if (_Historytype != null)
			{
				IFilterCriteria[] filterCriteria = new Act.Framework.IFilterCriteria[] { new Act.Framework.InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] { _Historytype.HistoryTypeId }), new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Regarding), Act.Framework.ComparisonFilterCriteria.Operation.Equals, (System.String)(_Regarding)), new Act.Framework.DateFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.UpdateDate), _Date.Date, _Date.Date.AddDays(1).AddSeconds(- 1)) };
				return actfwk.Histories.GetHistories(sortCriteria, _Contact, filterCriteria, false);
			}
			else
			{
				return null;
			}

		}

		/// <summary>
		/// Filters only by history type. A null type returns null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public HistoryList getHistories(Contact _Contact, HistoryType _Historytype)
		{
			HistorySortCriteria[] sortCriteria;

			sortCriteria = new Act.Framework.Histories.HistorySortCriteria[] { new Act.Framework.Histories.HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.UpdateDate), System.ComponentModel.ListSortDirection.Descending) };

			if (_Historytype != null)
			{
				IFilterCriteria[] filterCriteria = new Act.Framework.IFilterCriteria[] { new Act.Framework.InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] { _Historytype.HistoryTypeId }) };
				return actfwk.Histories.GetHistories(sortCriteria, _Contact, filterCriteria, false);
			}
			else
			{
				return null;
			}

		}


		/// <summary>
		/// Works like the contact version, but the histories come from the opportunity. A null type
		/// again returns null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public HistoryList getHistories(Opportunity _Opportunity, HistoryType _Historytype)
		{
			HistorySortCriteria[] sortCriteria;



			sortCriteria = new Act.Framework.Histories.HistorySortCriteria[] { new Act.Framework.Histories.HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.UpdateDate), System.ComponentModel.ListSortDirection.Descending) };

			if (_Historytype != null)
			{
				IFilterCriteria[] filterCriteria = new Act.Framework.IFilterCriteria[] { new Act.Framework.InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] { _Historytype.HistoryTypeId }) };
				return actfwk.Histories.GetHistories(sortCriteria, _Opportunity, filterCriteria, false);
			}
			else
			{
				return null;
			}

		}

		#endregion

		#region

		/// <summary>
		/// Looks up a history by its ID through a method invoked by name on the history manager via
		/// ActClass_Reflection.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History getHistory_ByID(Guid _HistoryID)
		{
			try
			{
				// The as cast turns any result that is not a History into null.
				return ActClass_Reflection.invokeMethod(ac.actfwk.Histories, PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("09571451A2EEDD115413771064E3A8CC27731866E60378A40A", "FB2369AC9354FB837ED36BD1DF1FFE96"), new object[] { _HistoryID }) as Act.Framework.Histories.History;
			}
			catch
			{
				// Any exception thrown during the invocation is swallowed and reported as null, so
				// a missing ID and a failed call look the same to the caller.
				return null;
			}


		}

		/// <summary>
		/// Combines the three checks below, so a history counts when its type ID is 57, 58, 59, 60,
		/// 61 or 66. Type 3 counts too, but only when at least one opportunity is linked.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isStandardOpportunityHistory(Act.Framework.Histories.History history)
		{
			return isOpportunityStatusChange(history) || isOpportunityStageChangeOrNewOpportunity(history) || isOpportunityFieldChange(history);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isOpportunityFieldChange(Act.Framework.Histories.History _History)
		{
			// Type ID 3 alone is not enough. For example, a type 3 history with a null or empty
			// OpportunityList returns false.
			return _History.OpportunityList != null && _History.OpportunityList.Count > 0 && _History.HistoryTypeID == 3;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isOpportunityStageChangeOrNewOpportunity(Act.Framework.Histories.History _History)
		{
			return _History.HistoryTypeID == 61 || _History.HistoryTypeID == 59;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isOpportunityStageChange(Act.Framework.Histories.History _History)
		{
			return _History.HistoryTypeID == 61;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isOpportunityStatusChange(Act.Framework.Histories.History _History)
		{
			return _History.HistoryTypeID == 57 || _History.HistoryTypeID == 58 || _History.HistoryTypeID == 60 || _History.HistoryTypeID == 66;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isOpportunityStatusChangeOrNewOpportunity(Act.Framework.Histories.History _History)
		{
			// Covers the same IDs as isOpportunityStatusChange plus 59, which isNewOpportunity
			// tests on its own.
			return _History.HistoryTypeID == 57 || _History.HistoryTypeID == 58 || _History.HistoryTypeID == 59 || _History.HistoryTypeID == 60 || _History.HistoryTypeID == 66;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isAccessChanged(Act.Framework.Histories.History _History)
		{
			return _History.HistoryTypeID == 18;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool isNewOpportunity(Act.Framework.Histories.History _History)
		{
			return _History.HistoryTypeID == 59;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.HistoryType get_HistoryType(string _HistoryResult)
		{
			// Resolves a history type from its name through the framework lookup and passes on
			// whatever that lookup returns.
			return actfwk.Histories.GetHistoryType(_HistoryResult);
		}

		/// <summary>
		/// Searches the history types that the framework lists for the activity type and returns
		/// the first one whose name matches _Result, ignoring case.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.HistoryType get_HistoryType(Act.Framework.Activities.ActivityType _ActivityType, string _Result)
		{
			Act.Framework.Histories.HistoryType[] types = actfwk.Histories.GetHistoryTypes(_ActivityType, true, false);

			Act.Framework.Histories.HistoryType[] loopTo = types;
			for (int i = 0; i < loopTo.Length; i++)
			{
				Act.Framework.Histories.HistoryType ht = loopTo[i];


				// Both sides are lowered before the comparison, so "Completed" matches
				// "completed". _Result must not be null, because ToLower is called on it.
				if (ht.Name.ToLower() == _Result.ToLower())
				{
					return ht;
				}

			}
			// null means no listed type has that name.
			return null;
		}
		/// <summary>
		/// Unlike getHistories, a null type here returns all of the contact's histories instead of
		/// null. Both paths sort by UpdateDate, newest first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.HistoryList get_Histories(Contact _Contact, HistoryType _HistoryType)
		{
			Act.Framework.Histories.HistoryList hts;

			HistorySortCriteria[] sortCriteria;
			sortCriteria = new Act.Framework.Histories.HistorySortCriteria[] { new Act.Framework.Histories.HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.UpdateDate), System.ComponentModel.ListSortDirection.Descending) };

			if (_HistoryType != null)
			{
				InFilterCriteria[] inFilterCriteria = new Act.Framework.InFilterCriteria[] { new Act.Framework.InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] { _HistoryType.HistoryTypeId }) };

				hts = actfwk.Histories.GetHistories(sortCriteria, _Contact, inFilterCriteria, false);

			}
			else
			{
				hts = actfwk.Histories.GetHistories(sortCriteria, _Contact, false);
			}

			return hts;
		}


		/// <summary>
		/// Converts the standard activity type to the framework's ActivityType and delegates to the
		/// overload below.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.HistoryType get_DefaultHistoryType(StandardActivityType _StandardType)
		{
			return get_DefaultHistoryType(actfwk.Activities.GetActivityType(_StandardType));
		}
		/// <summary>
		/// Returns the first history type flagged IsDefault, in the order the framework lists them
		/// for the activity type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.HistoryType get_DefaultHistoryType(Act.Framework.Activities.ActivityType _ActivityType)
		{
			HistoryType[] types = null;
			if (_ActivityType != null)
			{
				types = actfwk.Histories.GetHistoryTypes(_ActivityType, true);
			}
			else
			{
				// A null activity type returns null without querying the framework.
				return null;
			}

			HistoryType[] loopTo = types;
			for (int i = 0; i < loopTo.Length; i++)
			{
				Act.Framework.Histories.HistoryType ht = loopTo[i];


				if (ht.IsDefault)
				{
					return ht;
				}

			}
			// null is also returned when no listed type carries the IsDefault flag.
			return null;
		}
		#endregion

		#region "Known Documents"




		/// <summary>
		/// Finds the contact's most recently updated history of the type looked up by name that has
		/// an attachment whose display name equals the file-name part of FILENAME.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History GetLibraryDocument(Contact CONTACT, string FILENAME)
		{
			HistoryList hs = getHistories(CONTACT, get_HistoryType(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("8A421F574BF0563212", "CA323D433E3F")));
			// If the name lookup yields no type, getHistories returns null, and the method falls
			// through to return null.
			if (hs != null && hs.Count > 0)
			{
				// Only the file name is compared, so a folder\report.txt argument matches an
				// attachment displayed as report.txt from any folder.
				string filename = System.IO.Path.GetFileName(FILENAME);
				foreach (Act.Framework.Histories.History h in hs)
				{
					if (h.HasAttachment)
					{
						if (h.AttachmentDisplayName == filename)
						{
							// The list is sorted newest first, so the first match is the latest of
							// any duplicates.
							return h;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike the contact overload, this one compares AttachmentFileName with FILENAME exactly
		/// as passed, with no path stripping.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History GetLibraryDocument(Opportunity OPPORTUNITY, string FILENAME)
		{
			HistoryList hs = getHistories(OPPORTUNITY, get_HistoryType(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("0211F217E4A0AC9F59", "A0E0A66AD7720B297B")));
			if (hs != null && hs.Count > 0)
			{
				foreach (Act.Framework.Histories.History h in hs)
				{
					if (h.HasAttachment)
					{
						if (h.AttachmentFileName == FILENAME)
						{
							return h;
						}
					}
				}
			}

			return null;
		}



		/// <summary>
		/// Returns the contact's histories of the type looked up by name, sorted newest first. The
		/// result is null if that type cannot be resolved.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.HistoryList GetLibraryDocuments(Contact CONTACT)
		{
			return getHistories(CONTACT, get_HistoryType(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("B1FBDD1521D36D2C67", "F0D31260E1D07AED00")));
		}
		#endregion


		/// <summary>
		/// Attaches a copy of FILENAME to a new history of a type looked up by name. The history is
		/// linked to whichever of the contact, company, group and opportunity are non-null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History New_LibraryDocument(Contact CONTACT, Company COMPANY, Group GROUP, Opportunity OPPORTUNITY, string FILENAME, bool OPENDOCUMENT, bool DELETEFILE_AFTERATTACHING)
		{
			FileInfo f = new FileInfo(FILENAME);



			// The attachment is created before the history exists and is handed to new_History
			// below, which saves it in the same CreateHistory call.
			Attachment fileAttachment = actfwk.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, FILENAME, f.Name, false);

			// Each non-null record is wrapped as a one-item list, and a null record stays null.
			// The history has the current time, zero minutes, and empty Regarding and Details.
			var h = new_History(CONTACT == null ? null : actfwk.Contacts.GetContactAsContactList(CONTACT), COMPANY == null ? null : actfwk.Companies.GetCompanyAsCompanyList(COMPANY), GROUP == null ? null : actfwk.Groups.GetGroupAsGroupList(GROUP), OPPORTUNITY == null ? null : actfwk.Opportunities.GetOpportunityAsOpportunityList(OPPORTUNITY), get_HistoryType(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("A5C7F2E69BCB9CC0878CE4", "DA0E17D2E1A6E4ACFEDD4F")), DateTime.Now, 0, "", "", fileAttachment);
			if (DELETEFILE_AFTERATTACHING)
			{

				// The source file is deleted only after the history has been saved. Any deletion
				// error is ignored, so the history is kept even if the file stays on disk.
				try { System.IO.File.Delete(FILENAME); } catch { }
			}

			return h;
		}
		/// <summary>
		/// Works like New_LibraryDocument, but the attachment is created as a shortcut to FILENAME
		/// and the source file is never deleted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History New_LibraryDocumentShortcut(Contact CONTACT, Company COMPANY, Group GROUP, Opportunity OPPORTUNITY, string FILENAME, bool OPENDOCUMENT)
		{
			FileInfo f = new FileInfo(FILENAME);


			var fileAttachment = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, FILENAME, f.Name, false);
			return 
				new_History(CONTACT == null ? null : actfwk.Contacts.GetContactAsContactList(CONTACT), COMPANY == null ? null :actfwk.Companies.GetCompanyAsCompanyList(COMPANY), GROUP == null ? null :actfwk.Groups.GetGroupAsGroupList(GROUP), OPPORTUNITY == null ? null :actfwk.Opportunities.GetOpportunityAsOpportunityList(OPPORTUNITY), get_HistoryType(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("7CA0DEC88DF496916CF601B2D9AA82DC6B1702A5F328", "1CE6D90286CB303658187671F3B34C9633B0EEF458")), DateTime.Now, 0, "", "", fileAttachment);
		}

		/// <summary>
		/// This list-based version passes the four lists through unchanged, so any of them may be
		/// null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History New_LibraryDocumentShortcut(ContactList CONTACTS, CompanyList COMPANIES, GroupList GROUPS, OpportunityList OPPORTUNITIES, string FILENAME, bool OPENDOCUMENT)
		{
			FileInfo f = new FileInfo(FILENAME);

			Attachment fileAttachment = actfwk.SupplementalFileManager.CreateShortcutAttachment(Act.Framework.SupplementalFiles.AttachmentMate.History, FILENAME, f.Name, false);
			return new_History(CONTACTS, COMPANIES, GROUPS, OPPORTUNITIES, get_HistoryType(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("605670745642D5AA6FC870B00F2E840E9809422786C6", "08F2303ADC70BC05CD06367CA9F671C7F0DA024AAA5B")), DateTime.Now, 0, "", "", fileAttachment);
		}



		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History New_LibraryDocument_FolderShortcut(Contact CONTACT, Company COMPANY, Group GROUP, Opportunity OPPORTUNITY, string FILENAME, bool OPENDOCUMENT)
		{
			// Every call throws an Exception with a fixed message, and no history or attachment is
			// created.
			throw new Exception(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("0264B466F4E9C98F17E1E46408FD2956D030528433DA396F48AA7A444B511F", "7267DF43915BBC7D0F858A780CA4EF77E14BEEE1028BC203E069D71D78059ED7"));
		}

		/// <summary>
		/// Keeps the part of FullPath that starts at the last occurrence of a separator string,
		/// then strips two prefixes if they are present.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string getFolderName(string FullPath)
		{
			// If the separator does not occur in FullPath, LastIndexOf returns -1 and Substring
			// throws ArgumentOutOfRangeException.
			string s = FullPath.Substring(FullPath.LastIndexOf(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("7C", "15")));
			if (s.StartsWith(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("8D", "D9")))
			{
				// Replace removes every occurrence of the text in s, not just the leading one.
				s = s.Replace(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("02", "7E"), "");
			}

			if (s.StartsWith(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("6A07FD01016A47", "111B6621240E34")))
			{
				s = s.Replace(PRIVILIN_Include.ActClass_GeneralFunctions.str_backward("B3DEC3C3DEB3FD", "3E973A1F1D395F"), "");
			}

			return s;
		}

		/// <summary>
		/// This is the overload that every library-document creator uses. Its end time is DATE plus
		/// MINUTES, so the zero minutes they pass make the start and end equal.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public Act.Framework.Histories.History new_History(ContactList CONTACTS, CompanyList COMPANIES, GroupList GROUPS, OpportunityList OPPORTUNITIES, Act.Framework.Histories.HistoryType HISTORYTYPE, DateTime DATE, double MINUTES, string REGARDING, string DETAILS, Attachment ATTACHMENT)
		{
			History h;

			// The arguments follow the framework overload's order, with groups before companies.
			// Both the creator and the record manager are set to the current user. The history is
			// saved before it is returned.
			h = actfwk.Histories.CreateHistory(CONTACTS, GROUPS, COMPANIES, OPPORTUNITIES, Guid.Empty, HISTORYTYPE, false, DATE, DATE.AddMinutes(MINUTES), (System.String)(REGARDING), (System.String)(DETAILS), ATTACHMENT, actfwk.CurrentUser.ID, actfwk.CurrentUser.ID);
			h.Update();

			return h;
		}
	}

}
