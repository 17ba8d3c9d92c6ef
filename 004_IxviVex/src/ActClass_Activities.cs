/*
 * Schedules, reschedules, deletes and looks up calendar activities through an
 * Act.Framework.ActFramework taken from an ActClass2 at construction. Most scheduling overloads
 * follow the same steps. Each creates an activity of a given type that runs from the start time to
 * the start plus a number of minutes, for a user's ID. It then attaches contacts, a company,
 * opportunities or a group, sets Regarding, Details, timeless and alarm fields, calls Update and
 * returns the template. The series methods find a named series template and rewrite each item's
 * organizer and contacts, and in one overload its Regarding, then schedule it from an anchor date.
 * The delete and clear methods walk each contact's open activities and delete those matching a
 * series key or a Regarding prefix built from a series ID.
 */
using System;

using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace IxviVex
{
	/// <summary>
	/// Holds no state of its own beyond the two references set in the constructor; every method
	/// reads or writes through the framework object.
	/// </summary>
	public class ActClass_Activities
	{
		/// <summary>
		/// Owner object; a few methods reach the framework through ac.actfwk instead of the field
		/// below.
		/// </summary>
		ActClass2 ac;

		Act.Framework.ActFramework actfwk;

		public ActClass_Activities(ActClass2 _ActClass2)
		{
			ac = _ActClass2;
			// Copied once here. This field and ac.actfwk refer to the same framework object only
			// as long as ac.actfwk is not reassigned after construction.
			actfwk = ac.actfwk;
		}

		public Act.Framework.Activities.ActivityType get_ActivityType(string _ActivityTypeName)
		{
			Act.Framework.Activities.ActivityType activityType;

			// The direct lookup may throw or return null for an unknown name. Both cases fall
			// through to the name scan below instead of failing.
			try
			{
				activityType = (Act.Framework.Activities.ActivityType) this.actfwk.Activities.GetActivityType(_ActivityTypeName);
				if (activityType != null)
				{
					return activityType;
				}
			}
			catch
			{
			}

			// The fallback scan compares Name with the string != operator, which is ordinal and
			// case-sensitive, so "meeting" does not match "Meeting". The first exact match is
			// returned, and null when none matches.
			foreach (Act.Framework.Activities.ActivityType item in this.actfwk.Activities.GetActivityTypes(true))
			{
				if (item.Name != _ActivityTypeName)
				{
					continue;
				}
				return item;
			}

			return null;
		}

		public Act.Framework.Activities.ActivityType get_ActivityType(Act.Framework.Activities.StandardActivityType _StandardActivityType)
		{
			return this.actfwk.Activities.GetActivityType(_StandardActivityType);
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Meeting(Act.Framework.Contacts.Contact _C, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor)
		{
			Act.Framework.Activities.ActivityType activityType;
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			// Resolves the standard Meeting type, then goes through the single-contact overload,
			// which passes not timeless, no alarm and zero lead minutes.
			activityType = this.actfwk.Activities.GetActivityType(Act.Framework.Activities.StandardActivityType.Meeting);
			activityTemplate = schedule_Activity(_C, activityType, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor);

			return activityTemplate;
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.ContactList _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor)
		{
			// Defaults for the short form: not timeless, no alarm, zero lead minutes.
			return ( schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0) );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.ContactList _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			// The end time is the start plus _DurationMinutes, so a start of 9:00 with 45 gives
			// 9:00 to 9:45. _ScheduleFor is dereferenced for its ID, so it cannot be null.
			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

			// Every contact in the list is attached; an empty list leaves the activity with no
			// contacts.
			foreach (Act.Framework.Contacts.Contact _C2 in _C)
			{
				activityTemplate.ActivityContacts.Add(_C2);
			}
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			// Timeless follows _isTimeless.
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			// LeadMinutes is set only when there is an alarm. Otherwise _AlarmLeadMinutes is
			// ignored and the template keeps the lead time CreateActivity gave it.
			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			// Update runs after every property is set, so the returned template carries all the
			// values above.
			activityTemplate.Update();

			return ( activityTemplate );
		}

		public void schedule_Activity_NoDuplicate(Act.Framework.Contacts.Contact _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor)
		{
			Act.Framework.Activities.ActivityList al;

			// Finds this contact's activities that are open, have exactly this Regarding text and
			// have this type's ActivityTypeId. No sort criteria is passed, and the LastInstance
			// restriction is applied.
			al = ac.actfwk.Activities.GetActivitiesForContact(null, new Act.Framework.Activities.IActivityFilterCriteria[] { new Act.Framework.Activities.ActivityComparisonFilterCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.ActivityStatus),
																																																																					  Act.Framework.ComparisonFilterCriteria.Operation.Equal,
																																																																					  (int) Act.Framework.Activities.ActivityStatus.Open),
																																															 new Act.Framework.Activities.ActivityComparisonFilterCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.Regarding),
																																																																					  Act.Framework.ComparisonFilterCriteria.Operation.Equal,
																																																																					  _Regarding),
																																															 new Act.Framework.Activities.ActivityComparisonFilterCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.ActivityTypeId),
																																																																					  Act.Framework.ComparisonFilterCriteria.Operation.Equal,
																																																																					  _Type.ActivityTypeId)
																															},
																											  _C,
																											  Act.Framework.Activities.FirstInstanceRestriction.LastInstance);
			// Any match counts as a duplicate. Every match has only its StartTime moved to the new
			// start, and nothing new is created, so _DurationMinutes, _Details and _ScheduleFor
			// are not applied to it.
			if (al != null && al.Count > 0)
            {
				foreach (Act.Framework.Activities.Activity a in al)
				{
					a.StartTime = _StartDateTime;
					a.Update();
				}
				return;
            }

			// With no open match, a new activity is created as not timeless and with no alarm; the
			// returned template is discarded.
			schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.Contact _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor)
		{
			// Same defaults as the list form: not timeless, no alarm, zero lead minutes.
			return ( schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0) );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.Contact _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			// Single-contact form of the list overload; the remaining steps are identical.
			activityTemplate.ActivityContacts.Add(_C);
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			activityTemplate.Update();

			return ( activityTemplate );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Companies.Company _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			// The company is wrapped in a one-item list for SetCompanies. This overload attaches
			// no contacts.
			activityTemplate.SetCompanies( ac.actfwk.Companies.GetCompanyAsCompanyList(_C) );
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			activityTemplate.Update();

			return ( activityTemplate );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Opportunities.Opportunity _O, bool _LinkToContacts, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			// The opportunity itself is always linked; its contacts are added only when
			// _LinkToContacts is true.
			activityTemplate.SetOpportunities( ac.actfwk.Opportunities.GetOpportunityAsOpportunityList(_O) );
			if ( _LinkToContacts == true )
			{
				Act.Framework.Contacts.ContactList al;

				// A null or empty contact list from the opportunity simply adds no contacts.
				al = _O.GetContacts(null);
				if ( al != null  &&  al.Count > 0 )
				{
					foreach ( Act.Framework.Contacts.Contact c in al )
					{
						activityTemplate.ActivityContacts.Add(c);
					}
				}
			}
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			activityTemplate.Update();

			return ( activityTemplate );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.Contact _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes, string _Location)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			// Same as the single-contact overload plus a Location, which is set before Update.
			activityTemplate = (Act.Framework.Activities.ActivityTemplate) this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			activityTemplate.ActivityContacts.Add(_C);
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			activityTemplate.Location = _Location;
			activityTemplate.Update();

			return ( activityTemplate );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.Contact _C, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes, Act.Framework.Activities.ActivityPriority _Priority)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			activityTemplate.ActivityContacts.Add(_C);
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if (_hasAlarm)
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			// Priority is the only addition to the single-contact overload and is set before
			// Update.
			activityTemplate.Priority = _Priority;
			activityTemplate.Update();

			return ( activityTemplate );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Contacts.Contact _C, Act.Framework.Opportunities.OpportunityList _Opportunities, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			activityTemplate.ActivityContacts.Add(_C);
			// A null opportunity list is skipped, leaving the activity linked only to the contact.
			if ( _Opportunities != null )
			{
				activityTemplate.SetOpportunities(_Opportunities);
			}
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			activityTemplate.Update();

			return ( activityTemplate );
		}

		public Act.Framework.Activities.ActivityTemplate schedule_Activity(Act.Framework.Groups.Group _G, Act.Framework.Contacts.ContactList _Contacts, Act.Framework.Activities.ActivityType _Type, System.DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, Act.Framework.Users.User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes)
		{
			Act.Framework.Activities.ActivityTemplate activityTemplate;

			activityTemplate = this.actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);
			// The group is wrapped in a one-item list for SetGroups.
			activityTemplate.SetGroups( this.actfwk.Groups.GetGroupAsGroupList(_G) );
			activityTemplate.Regarding = _Regarding;
			activityTemplate.Details = _Details;
			activityTemplate.IsTimeless = _isTimeless;

			activityTemplate.IsAlarmed = _hasAlarm;

			if ( _hasAlarm )
				activityTemplate.LeadMinutes = _AlarmLeadMinutes;

			{
				// Uses the given contacts, or the _ScheduleFor user's own contact when the list is
				// null. An empty but non-null list adds no contacts at all.
				if ( _Contacts != null )
				{
					foreach (Act.Framework.Contacts.Contact _C in _Contacts)
					{
						activityTemplate.ActivityContacts.Add(_C);
					}
				}
				else
				{
					activityTemplate.ActivityContacts.Add(_ScheduleFor.Contact);
				}

				// Update sits in this block after the contacts are added, so they are included.
				activityTemplate.Update();
			}

			return ( activityTemplate );
		}

		public Act.Framework.ActivitySeries.ActivitySeries get_ActivitySeries(string _SeriesName)
		{
			Act.Framework.ActivitySeries.ActivitySeriesList asl;

			// Linear search over all series templates; the first with an exactly equal Name is
			// returned, and null when none matches.
			asl = this.actfwk.ActivitySeries.GetActivitySeriesTemplates();
			foreach (Act.Framework.ActivitySeries.ActivitySeries _ActivitySeries in asl)
			{
				if (_ActivitySeries.Name == _SeriesName)
				{
					return ( _ActivitySeries );
				}
			}

			return ( null );
		}


		public void schedule_ActivitySeries(Act.Framework.Users.User _RecordManager, string _SeriesName, Act.Framework.Contacts.ContactList _Contacts, System.DateTime _AnchorDate)
		{
			Act.Framework.ActivitySeries.ActivitySeries seriesTemplate;
			bool foundIt;
			Int32 i;

			// Nothing is scheduled when the name is unknown or the lookup below returns null, and
			// the method gives no signal in either case.
			if (this.actfwk.ActivitySeries.ActivitySeriesNameExists(_SeriesName))
			{
				seriesTemplate = this.get_ActivitySeries(_SeriesName);
				foundIt = seriesTemplate != null;
				// The loop body runs at most once, because foundIt is cleared at the end of the
				// first pass.
				while (foundIt)
				{
					for (i = 0; i < seriesTemplate.Items.Count; i++)
					{
						// Items with no organizer get the calendar delegate grantor found for the
						// record manager's user ID; items that already have one keep it.
						if (seriesTemplate.Items[i].Organizer == null)
						{
							seriesTemplate.Items[i].Organizer = this.actfwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
						}
						// Each item's contacts are replaced rather than merged, so every item
						// carries exactly the _Contacts set.
						seriesTemplate.Items[i].ActivityContacts.Clear();
						foreach (Act.Framework.Contacts.Contact _cInfo in _Contacts)
						{
							seriesTemplate.Items[i].ActivityContacts.Add(_cInfo);
						}
					}
					// Scheduling happens after all items are edited, so the anchor date applies to
					// the adjusted template.
					this.actfwk.ActivitySeries.ScheduleActivitySeries(seriesTemplate, _AnchorDate);
					foundIt = false;
				}
			}
		}

		public void schedule_ActivitySeries(Act.Framework.Users.User _RecordManager, string _SeriesName, string _SeriesID, Act.Framework.Contacts.ContactList _Contacts, System.DateTime _AnchorDate)
		{
			bool seriesExists;
			Act.Framework.ActivitySeries.ActivitySeries seriesTemplate;
			bool foundIt;
			Int32 i;

			// Same flow as the other overload, plus a Regarding rewrite on each item when a series
			// ID is given.
			seriesExists = this.actfwk.ActivitySeries.ActivitySeriesNameExists(_SeriesName);
			if (seriesExists)
			{
				seriesTemplate = this.get_ActivitySeries(_SeriesName);
				foundIt = seriesTemplate != null;
				while (foundIt)
				{
					for (i = 0; i < seriesTemplate.Items.Count; i++)
					{
						// A null or empty _SeriesID leaves every Regarding untouched.
						if (_SeriesID != null && _SeriesID != "")
						{
							// Items that already start with the quoted prefix get the ID inserted
							// right after that prefix.
							if (seriesTemplate.Items[i].Regarding.StartsWith("Qbrc-\""))
							{
								// Builds the new text from the series ID and the old Regarding
								// minus its prefix. For ID 7 and Regarding "Qbrc-\"X",
								// the result is "Qbrc-\"7\"" + "X".
								seriesTemplate.Items[i].Regarding = string.Format("Qbrc-\"{0}\"{1}", _SeriesID, seriesTemplate.Items[i].Regarding.Substring("Qbrc-\"".Length));
							}
							else
							{
								// Other items get the prefix, the ID, a dash and a dollar sign in
								// front of the old text, so ID 7 with Regarding Call gives
								// Qbrc-"7-$Call.
								seriesTemplate.Items[i].Regarding = string.Format("Qbrc-\"{0}-${1}", _SeriesID, seriesTemplate.Items[i].Regarding);
							}
						}

						// Organizer and contact handling match the overload above.
						if (seriesTemplate.Items[i].Organizer == null)
						{
							seriesTemplate.Items[i].Organizer = this.actfwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
						}
						seriesTemplate.Items[i].ActivityContacts.Clear();

						foreach (Act.Framework.Contacts.Contact _cInfo in _Contacts)
						{
							seriesTemplate.Items[i].ActivityContacts.Add(_cInfo);
						}
					}

					this.actfwk.ActivitySeries.ScheduleActivitySeries(seriesTemplate, _AnchorDate);

					foundIt = false;
				}
			}
		}


		public void delete_Activity(Act.Framework.Activities.Activity ACTIVITY)
		{
			Act.Framework.ActivityAccessors.ActivityAccessor activityAccessor;
			bool needToDelete;

			// The current user, as delegation grantor, is passed to the delete call.
			activityAccessor = this.actfwk.CalendarDelegates.UserAsDelegationGrantor();
			// Cleared activities are left in place; only uncleared ones are deleted.
			needToDelete = ( ! ACTIVITY.IsCleared );
			if ( needToDelete )
			{
				this.actfwk.Activities.DeleteActivity(ACTIVITY, activityAccessor, true);
			}
		}

		public void delete_ActivitySeries_OpenActivities(Act.Framework.Contacts.ContactList _Contacts, Guid _SeriesKey)
		{
			Act.Framework.ActivityAccessors.ActivityAccessor ac2;
			Act.Framework.Activities.IActivityFilterCriteria[] ffa;
			Act.Framework.Activities.ActivitySortCriteria ssa;

			// The accessor, filter and sort are built once and reused for every contact.
			ac2 = this.actfwk.CalendarDelegates.UserAsDelegationGrantor();
			// Keeps activities whose ActivityStatus is in the one-value set {false}; the sort is
			// by When, ascending.
			ffa = new Act.Framework.Activities.IActivityFilterCriteria[] { new Act.Framework.Activities.ActivityInFilterCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.ActivityStatus),
																																   new bool[] { false })
																	     };

			ssa = new Act.Framework.Activities.ActivitySortCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.When),
																	System.ComponentModel.ListSortDirection.Ascending);

			foreach (Act.Framework.Contacts.Contact _Contact in _Contacts)
			{
				Act.Framework.Activities.ActivityList al;
				Int32 alc;

				// Each contact is queried separately, with IncludeDuplicateInstances.
				al = this.actfwk.Activities.GetActivitiesForContact(ssa, ffa, _Contact, Act.Framework.Activities.FirstInstanceRestriction.IncludeDuplicateInstances);
				alc = al.Count;
				foreach (Act.Framework.Activities.Activity _Activity in al)
				{
					// Cleared activities are skipped even when the query returns them.
					if ( _Activity.IsCleared == true )
					{
						continue;
					}
					// Only activities whose ActivitySeriesAppliedId equals _SeriesKey are deleted;
					// other open activities stay.
					if ( _Activity.ActivitySeriesAppliedId == _SeriesKey )
					{
						this.actfwk.Activities.DeleteActivity(_Activity, ac2, true);
					}
				}
			}
		}

		public void clear_ActivitySeriesActivities(Act.Framework.Contacts.ContactList _Contacts, string _SeriesID)
		{
			Act.Framework.ActivityAccessors.ActivityAccessor ac;
			Act.Framework.Activities.IActivityFilterCriteria[] ffa;
			Act.Framework.Activities.ActivitySortCriteria ssa;

			// Same accessor, filter and sort setup as delete_ActivitySeries_OpenActivities, built
			// once for all contacts.
			ac = this.actfwk.CalendarDelegates.UserAsDelegationGrantor();
			ffa = new Act.Framework.Activities.IActivityFilterCriteria[] { new Act.Framework.Activities.ActivityInFilterCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.ActivityStatus),
																																new bool[] { false })
																	    };

			ssa = new Act.Framework.Activities.ActivitySortCriteria(new Act.Framework.Activities.ActivityFieldDescriptor(Act.Framework.Activities.ActivityField.When),
																	System.ComponentModel.ListSortDirection.Ascending);

			foreach (Act.Framework.Contacts.Contact _Contact in _Contacts)
			{
				Act.Framework.Activities.ActivityList al;
				Int32 alc;

				al = this.actfwk.Activities.GetActivitiesForContact(ssa, ffa, _Contact, Act.Framework.Activities.FirstInstanceRestriction.IncludeDuplicateInstances);
				alc = al.Count;
				foreach (Act.Framework.Activities.Activity _Activity in al)
				{
					if (_Activity.IsCleared == true)
					{
						continue;
					}
					// Deletes an open activity whose Regarding starts with - Qbrc-" whatever the
					// series ID, or starts with Qbrc-" followed by _SeriesID and a closing quote.
					// With _SeriesID 7, Qbrc-"7"Call matches but Qbrc-"70"Call does not, because
					// the quote after 7 is part of the prefix.
					if ((! _Activity.Regarding.StartsWith("Qbrc-")  &&  _Activity.Regarding.StartsWith("- Qbrc-\""))  ||  _Activity.Regarding.StartsWith("Qbrc-\"" + _SeriesID + "\""))
					{
						this.actfwk.Activities.DeleteActivity(_Activity, ac, true);
					}
				}
			}
		}

		public Act.Framework.Activities.ActivityType new_CustomActivityType(string _ActivityName, string[] _ActivityResults)
		{
			Act.Framework.Activities.BareCustomHistoryType[] bhta;
			Int32 i;
			Act.Framework.Activities.ActivityType at;

			// One result entry per name, kept in the same order as _ActivityResults.
			bhta = new Act.Framework.Activities.BareCustomHistoryType[_ActivityResults.Length];
			for ( i=0; i<_ActivityResults.Length; i++ )
			{
				// First is a positive, Last is a negative, everything else is a maybe
				if ( i == 0 )
				{
					// Only this first entry passes true as the last argument. A one-element array
					// yields just this positive entry, because i == 0 is tested before the
					// last-index test, and an empty array yields no entries.
					bhta[i] = new Act.Framework.Activities.BareCustomHistoryType(_ActivityResults[i], "", Act.Framework.Histories.HistoryClearType.Positive, true );
				}
				else
				{
					if ( ( i == _ActivityResults.Length-1 ) )
					{
						bhta[i] = new Act.Framework.Activities.BareCustomHistoryType(_ActivityResults[i], "", Act.Framework.Histories.HistoryClearType.Negative, false );
					}
					else
					{
						bhta[i] = new Act.Framework.Activities.BareCustomHistoryType(_ActivityResults[i], "", Act.Framework.Histories.HistoryClearType.Maybe, false );
					}
				}
			}
			// The new type borrows its image from the Meeting type found by name, falling back to
			// the first entry returned by GetActivityTypes.
			at = this.get_ActivityType("Meeting");
			if ( at == null )
				at = this.get_ActivityType("Meeting");
			if ( at == null )
				at = ac.actfwk.Activities.GetActivityTypes()[0];

			// The image argument is null only when no type was found to borrow it from.
			this.actfwk.Activities.InsertCustomActivityType(_ActivityName, "", ((at != null) ? at.Image: null), true, bhta);

			// The new type is read back by its exact name, so the result is null if no type with
			// that name exists after the insert.
			at = this.get_ActivityType(_ActivityName);

			return ( at );
		}
	}
}
