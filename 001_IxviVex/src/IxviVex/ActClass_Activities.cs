/*
 * Looks up activity types and creates activities, activity series and custom activity types, and
 * deletes open activities, all through an ActFramework taken from an ActClass2. Every
 * schedule_Activity overload takes the same path: CreateActivity from the start time to the start
 * plus the duration for the scheduling user's ID, then attach contacts, companies, opportunities
 * or groups, set Regarding, Details and the timeless and alarm fields, and call Update last. The
 * short overloads pass no timeless flag, no alarm and zero lead minutes to a longer overload. The
 * second schedule_ActivitySeries overload can tag each item's Regarding with a series ID, and
 * clear_ActivitySeriesActivities later deletes open activities by that tag. The constructor copies
 * the framework reference once, so ActClass2.Framework must already be set when an instance is
 * built.
 */
using System;
using System.ComponentModel;

using Act.Shared;

using Act.Framework;
using Act.Framework.ActivityAccessors;
using Act.Framework.Activities;
using Act.Framework.ActivitySeries;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Framework.Users;

namespace IxviVex {
    /// <summary>
    /// Holds no state of its own beyond the references copied in the constructor, so each call
    /// works directly against the framework.
    /// </summary>
    public class ActClass_Activities {

        /// <summary>
        /// Some methods reach the framework through _ActClass2.Framework and others through fwk;
        /// both point at the same object, because the constructor copies fwk from it.
        /// </summary>
        private ActClass2 _ActClass2;

        private ActFramework fwk;
        private Act.UI.ActApplication uiapp;

        /// <summary>
        /// Reads Framework and actapp once here, so a framework that ActClass2 replaces later is
        /// not seen through fwk.
        /// </summary>
        public ActClass_Activities(ActClass2 _ActClass2) {
            this._ActClass2 = _ActClass2;

            this.fwk = _ActClass2.Framework;
            this.uiapp = _ActClass2.actapp;

        }

        /// <summary>
        /// Resolves a type by name in two steps and returns null when neither step finds it.
        /// </summary>
        public ActivityType get_ActivityType(string _ActivityTypeName) {
            ActivityType M_ActType = null;

            // Any exception from the direct lookup is swallowed, so a failing GetActivityType
            // falls through to the list scan instead of reaching the caller.
            try {
                M_ActType = fwk.Activities.GetActivityType(_ActivityTypeName);
                if (M_ActType != null) {
                    return M_ActType;
                }

            } catch {
            }

            // The fallback scans the full list from GetActivityTypes(true) and returns the first
            // type whose Name equals the argument with case-sensitive ==, so "call" does not match
            // "Call".
            ActivityType[] M_ActTypes = fwk.Activities.GetActivityTypes(true);

            foreach (ActivityType _ActType in M_ActTypes) {
                if (_ActType.Name == _ActivityTypeName) {
                    M_ActType = _ActType;
                    return M_ActType;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the name overload, this has no fallback and no exception handling; whatever
        /// GetActivityType returns or throws reaches the caller.
        /// </summary>
        public ActivityType get_ActivityType(StandardActivityType _StandardActivityType) {
            ActivityType M_ActType = fwk.Activities.GetActivityType(_StandardActivityType);
            return M_ActType;
        }

        // Schedule Activity - Simple
        public ActivityTemplate schedule_Meeting(Contact _C, DateTime _StartDateTime, int _DurationMinutes, String _Regarding, String _Details, User _ScheduleFor) {
            // Resolves to the seven-argument Contact overload, so the meeting is created
            // untimed-off, with no alarm and zero lead minutes.
            ActivityType M_ActType = fwk.Activities.GetActivityType(StandardActivityType.Meeting);

            ActivityTemplate M_ActivityTemplate = schedule_Activity(_C, M_ActType, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor);

            return M_ActivityTemplate;
        }

        /// <summary>
        /// Creates one activity shared by every contact in the list, not one activity per contact.
        /// </summary>
        public ActivityTemplate schedule_Activity(ContactList _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor) {
            ActivityTemplate M_ActivityTemplate = schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            return M_ActivityTemplate;
        }

        public ActivityTemplate schedule_Activity(ContactList _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes) {
            ActivityTemplate M_ActivityTemplate;

            // The end time is derived from the duration; a start of 09:00 with 30 minutes gives an
            // end of 09:30, and 0 minutes makes start and end equal.
            M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            // An empty list creates the activity with no contacts attached.
            foreach (Contact _Contact in _C) {
                M_ActivityTemplate.ActivityContacts.Add(_Contact);
            }

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            // IsTimeless follows _isTimeless here, as in every overload that sets it.
            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            // LeadMinutes is only assigned when an alarm is requested; otherwise _AlarmLeadMinutes
            // is ignored and the template keeps whatever CreateActivity gave it.
            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            // Update comes after every field is set, so all values above are included in it.
            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }

        /// <summary>
        /// Reschedules an existing matching open activity instead of creating a second one, and
        /// returns nothing in either case.
        /// </summary>
        public void schedule_Activity_NoDuplicate(Contact _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor) {
            ActivityList _ActivityList;
            // Look for Duplicates: Same Regarding, Activity Type.
            _ActivityList = this._ActClass2.Framework.Activities.GetActivitiesForContact(null, new IActivityFilterCriteria[] {
                                                    new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.Completed), Act.Framework.ComparisonFilterCriteria.Operation.Equal, 0),
                                                    new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.Regarding), Act.Framework.ComparisonFilterCriteria.Operation.Equal, _Regarding),
                                                    new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.ActivityTypeId), Act.Framework.ComparisonFilterCriteria.Operation.Equal, _Type.ActivityTypeId)},
                                                    _C,
                                                    FirstInstanceRestriction.OpenActivitiesOnly
                                                );

            // Every match, not just the first, has its StartTime moved to _StartDateTime;
            // duration, details and the scheduled user of those matches are left unchanged.
            if (_ActivityList != null && _ActivityList.Count > 0) {
                foreach (Activity M_Activity in _ActivityList) {
                    M_Activity.StartTime = _StartDateTime;
                    M_Activity.Update();
                }


            } else {
                // With no match a new activity is created through the ten-argument Contact
                // overload, and the returned template is discarded.
                schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            }


        }

        /// <summary>
        /// Delegates with no timeless flag, no alarm and zero lead minutes.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor) {
            ActivityTemplate M_ActivityTemplate = schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            return M_ActivityTemplate;
        }

        /// <summary>
        /// Attaches exactly one contact; the other Contact overloads below repeat these steps and
        /// add one extra field.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            M_ActivityTemplate.ActivityContacts.Add(_C);

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }

        /// <summary>
        /// Links the activity to a company rather than to contacts; no contacts are attached here.
        /// </summary>
        public ActivityTemplate schedule_Activity(Company _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            // SetCompanies takes a list, so the single company is wrapped with
            // GetCompanyAsCompanyList first.
            M_ActivityTemplate.SetCompanies(this._ActClass2.Framework.Companies.GetCompanyAsCompanyList(_C));

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }


        /// <summary>
        /// When _LinkToContacts is true, every contact returned by the opportunity is also attached
        /// to the activity.
        /// </summary>
        public ActivityTemplate schedule_Activity(Opportunity _O, Boolean _LinkToContacts, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            M_ActivityTemplate.SetOpportunities(this._ActClass2.Framework.Opportunities.GetOpportunityAsOpportunityList(_O));

            if (_LinkToContacts) {
                // A null or empty contact list from the opportunity leaves the activity linked
                // only to the opportunity.
                ContactList _Contacts = _O.GetContacts(null);

                if (_Contacts != null && _Contacts.Count > 0) {

                    foreach (Contact _Contact in _Contacts) {
                        M_ActivityTemplate.ActivityContacts.Add(_Contact);
                    }
                }
            }

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }

        /// <summary>
        /// Same steps as the ten-argument Contact overload, plus Location, which is set just before
        /// Update.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes, String _Location) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            M_ActivityTemplate.ActivityContacts.Add(_C);

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            M_ActivityTemplate.Location = _Location;

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }

        /// <summary>
        /// Same steps as the ten-argument Contact overload, plus Priority, which is set just before
        /// Update.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes, ActivityPriority _Priority) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            M_ActivityTemplate.ActivityContacts.Add(_C);

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            M_ActivityTemplate.Priority = _Priority;

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }


        /// <summary>
        /// A null _Opportunities skips SetOpportunities, so the activity is then linked only to the
        /// contact.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, OpportunityList _Opportunities, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            M_ActivityTemplate.ActivityContacts.Add(_C);

            if (_Opportunities != null)
            {
                M_ActivityTemplate.SetOpportunities(_Opportunities);
            }
            

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;
        }

        /// <summary>
        /// Links the activity to one group and to contacts chosen by the rule at the contact step
        /// below.
        /// </summary>
        public ActivityTemplate schedule_Activity(Group _G, ContactList _Contacts, ActivityType _Type, DateTime _StartDateTime, Int32 _DurationMinutes, String _Regarding, String _Details, Act.Framework.Users.User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, Int32 _AlarmLeadMinutes) {
            ActivityTemplate M_ActivityTemplate = fwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes(_DurationMinutes), _ScheduleFor.ID);

            M_ActivityTemplate.SetGroups(this.fwk.Groups.GetGroupAsGroupList(_G));

            M_ActivityTemplate.Regarding = _Regarding;
            M_ActivityTemplate.Details = _Details;

            M_ActivityTemplate.IsTimeless = _isTimeless;
            M_ActivityTemplate.IsAlarmed = _hasAlarm;

            if (_hasAlarm) {
                M_ActivityTemplate.LeadMinutes = _AlarmLeadMinutes;
            }

            // When _Contacts is null, the scheduling user's own Contact is attached; a non-null
            // but empty list attaches no contacts at all.
            if (_Contacts == null) {
                M_ActivityTemplate.ActivityContacts.Add(_ScheduleFor.Contact);

            } else {
                foreach (Contact _Contact in _Contacts) {
                    M_ActivityTemplate.ActivityContacts.Add(_Contact);
                }
            }

            M_ActivityTemplate.Update();

            return M_ActivityTemplate;

        }

        /// <summary>
        /// Returns the first series template whose Name equals _SeriesName exactly, or null when
        /// none matches.
        /// </summary>
        public ActivitySeries get_ActivitySeries(String _SeriesName) {
            ActivitySeriesList _SeriesList = this.fwk.ActivitySeries.GetActivitySeriesTemplates();

            foreach (ActivitySeries M_ActivitySeries in _SeriesList) {
                if (M_ActivitySeries.Name == _SeriesName) {
                    return M_ActivitySeries;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies a named series template to a contact list, starting from _AnchorDate; nothing
        /// happens if the name is unknown or the template is not found.
        /// </summary>
        public void schedule_ActivitySeries(Act.Framework.Users.User _RecordManager, String _SeriesName, ContactList _Contacts, DateTime _AnchorDate) {
            Boolean _SeriesNameExists = this.fwk.ActivitySeries.ActivitySeriesNameExists(_SeriesName);

            if (_SeriesNameExists) {
                ActivitySeries M_ActivitySeries = get_ActivitySeries(_SeriesName);

                if (M_ActivitySeries != null) {
                    // Each template item is changed before scheduling: a missing Organizer is
                    // filled from the calendar delegate grantor for the record manager's ID, and
                    // the item's contacts are replaced.
                    for (Int32 i = 0; i < M_ActivitySeries.Items.Count; i++) {
                        if (M_ActivitySeries.Items[i].Organizer == null) {
                            M_ActivitySeries.Items[i].Organizer = this.fwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
                        }

                        // Clear runs before the adds so contacts already on the template item are
                        // dropped, not merged with _Contacts.
                        M_ActivitySeries.Items[i].ActivityContacts.Clear();
                        foreach (Contact _Contact in _Contacts) {
                            M_ActivitySeries.Items[i].ActivityContacts.Add(_Contact);
                        }
                    }

                    // Scheduling happens only after all items are prepared, so the organizer and
                    // contact changes are included.
                    this.fwk.ActivitySeries.ScheduleActivitySeries(M_ActivitySeries, _AnchorDate);
                }



            }
        }

        /// <summary>
        /// Works like the four-argument overload, but can also tag every item's Regarding with
        /// _SeriesID so clear_ActivitySeriesActivities can find the scheduled activities later.
        /// </summary>
        public void schedule_ActivitySeries(Act.Framework.Users.User _RecordManager, String _SeriesName, String _SeriesID, ContactList _Contacts, DateTime _AnchorDate) {
            Boolean _SeriesNameExists = this.fwk.ActivitySeries.ActivitySeriesNameExists(_SeriesName);

            if (_SeriesNameExists) {
                ActivitySeries M_ActivitySeries = get_ActivitySeries(_SeriesName);

                if (M_ActivitySeries != null) {
                    for (Int32 i = 0; i < M_ActivitySeries.Items.Count; i++) {

                        // A null or empty _SeriesID leaves Regarding untouched, so activities
                        // created this way cannot be found by that tag.
                        if (!String.IsNullOrEmpty(_SeriesID)) {
                            // A leading tab is dropped before tagging to avoid a doubled tab: with
                            // _SeriesID "42", "\tCall back" and "Call back" both become "&42\tCall
                            // back".
                            if (M_ActivitySeries.Items[i].Regarding.StartsWith("\t")) {
                                M_ActivitySeries.Items[i].Regarding = String.Format("&{0}\t{1}", _SeriesID, M_ActivitySeries.Items[i].Regarding.Substring(1));
                            } else {
                                M_ActivitySeries.Items[i].Regarding = String.Format("&{0}\t{1}", _SeriesID, M_ActivitySeries.Items[i].Regarding);
                            }
                        }

                        if (M_ActivitySeries.Items[i].Organizer == null) {
                            M_ActivitySeries.Items[i].Organizer = this.fwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
                        }

                        M_ActivitySeries.Items[i].ActivityContacts.Clear();
                        foreach (Contact _Contact in _Contacts) {
                            M_ActivitySeries.Items[i].ActivityContacts.Add(_Contact);
                        }
                    }

                    this.fwk.ActivitySeries.ScheduleActivitySeries(M_ActivitySeries, _AnchorDate);
                }
            }
        }

        /// <summary>
        /// Uses the current user as delegation grantor and deletes only an activity that is not
        /// cleared; a cleared one is left as it is.
        /// </summary>
        public void delete_Activity(Activity ACTIVITY) {
            ActivityAccessor _As = this.fwk.CalendarDelegates.UserAsDelegationGrantor();

            if (!ACTIVITY.IsCleared) {
                this.fwk.Activities.DeleteActivity(ACTIVITY, _As, true);
            }
        }

        /// <summary>
        /// Deletes, for each contact, the open activities that came from the series whose applied
        /// ID equals _SeriesKey.
        /// </summary>
        public void delete_ActivitySeries_OpenActivities(ContactList _Contacts, Guid _SeriesKey) {
            ActivityAccessor _As = this.fwk.CalendarDelegates.UserAsDelegationGrantor();

            // Only activities whose Completed field is false are fetched, sorted by StartTime
            // ascending, with no first-instance restriction.
            IActivityFilterCriteria[] _Criteria = new IActivityFilterCriteria[] {
                    new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.Completed), new Boolean[] { false })
            };
            ActivitySortCriteria _Sort = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.StartTime), ListSortDirection.Ascending);

            ActivityList _ActivityList = null;
            Int32 c = 0;

            foreach (Contact _Contact in _Contacts) {
                _ActivityList = this.fwk.Activities.GetActivitiesForContact(_Sort, _Criteria, _Contact, FirstInstanceRestriction.None);
                c = _ActivityList.Count;
                foreach (Activity _Activity in _ActivityList) {
                    if (!_Activity.IsCleared) {
                        // Matches on the applied series ID rather than on Regarding, so activities
                        // whose Regarding was edited are still found.
                        if (_Activity.ActivitySeriesAppliedId == _SeriesKey) {
                            this.fwk.Activities.DeleteActivity(_Activity, _As, true);
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Deletes open activities tagged in Regarding by the second schedule_ActivitySeries
        /// overload.
        /// </summary>
        public void clear_ActivitySeriesActivities(ContactList _Contacts, String _SeriesID) {
            ActivityAccessor _As = this.fwk.CalendarDelegates.UserAsDelegationGrantor();

            IActivityFilterCriteria[] _Criteria = new IActivityFilterCriteria[] {
                    new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.Completed), new Boolean[] { false })
            };
            ActivitySortCriteria _Sort = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.StartTime), ListSortDirection.Ascending);

            ActivityList _ActivityList = null;
            Int32 c = 0;

            foreach (Contact _Contact in _Contacts) {

                _ActivityList = this.fwk.Activities.GetActivitiesForContact(_Sort, _Criteria, _Contact, FirstInstanceRestriction.None);
                c = _ActivityList.Count;

                foreach (Activity _Activity in _ActivityList) {
                    // Prefix example with _SeriesID "42": "&42\tCall back" is deleted, while
                    // "&420\tCall" is not, because the tab must follow the ID directly.
                    if (!_Activity.IsCleared) {
                        // An open, non-cleared activity is deleted when its Regarding starts with
                        // "&" + _SeriesID + tab. Activities tagged with any other series ID, or
                        // untagged ones, are kept.
                        if (_Activity.Regarding.StartsWith("&" + _SeriesID + "\t")) {
                            this.fwk.Activities.DeleteActivity(_Activity, _As, true);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds one history result type per entry in _ActivityResults, creates the custom type,
        /// then looks it up by name to return it.
        /// </summary>
        public ActivityType new_CustomActivityType(String _ActivityName, String[] _ActivityResults) {
            BareCustomHistoryType[] _BareCustomHistoryTypes = new BareCustomHistoryType[_ActivityResults.Length];

            for (Int32 i = 0; i < _ActivityResults.Length; i++) {
                // The first result is marked InitialEmpty with the flag set to true, the last
                // CompleteEmpty, and the rest Normal; for ["Open", "Working", "Done"] this gives
                // InitialEmpty, Normal, CompleteEmpty.
                if (i == 0) {
                    _BareCustomHistoryTypes[i] = new BareCustomHistoryType(_ActivityResults[i], "", Act.Framework.Histories.HistoryClearType.InitialEmpty, true);
                } else if (i == _ActivityResults.Length - 1) {
                    _BareCustomHistoryTypes[i] = new BareCustomHistoryType(_ActivityResults[i], "", Act.Framework.Histories.HistoryClearType.CompleteEmpty, false);
                } else {
                    _BareCustomHistoryTypes[i] = new BareCustomHistoryType(_ActivityResults[i], "", Act.Framework.Histories.HistoryClearType.Normal, false);
                }
            }


            // The image for the new type is borrowed from an existing type, tried in order:
            // "Reference Letter", then "Call", then the first type in the list.
            ActivityType _CloneActivityType = get_ActivityType("Reference Letter");

            if (_CloneActivityType == null) {
                _CloneActivityType = get_ActivityType("Call");
            }

            if (_CloneActivityType == null) {
                _CloneActivityType = this._ActClass2.Framework.Activities.GetActivityTypes()[0];
            }

            // A null clone passes a null image.
            this.fwk.Activities.InsertCustomActivityType(_ActivityName, "", _CloneActivityType == null ? null : _CloneActivityType.Image, true, _BareCustomHistoryTypes);

            // The new type is read back by name through the lookup with the list-scan fallback, so
            // the result is null if it cannot be found.
            ActivityType _ActivityTypeNew = this.get_ActivityType(_ActivityName);

            return _ActivityTypeNew;
        }
    }
}
