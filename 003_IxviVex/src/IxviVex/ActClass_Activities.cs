/*
 * Wraps the Act framework's activity services to schedule, look up and delete calendar activities
 * and activity series, and to add custom activity types. Most scheduling overloads follow one
 * pattern: create an ActivityTemplate with CreateActivity, with its end set to the start plus the
 * duration in minutes; attach contacts, a company, opportunities or a group; copy the text,
 * timeless and alarm settings; then call Update to save it and return the template.
 * get_ActivityType and get_ActivitySeries resolve names for the series and custom-type methods.
 * The delete methods walk each contact's non-private activities and remove the uncleared ones that
 * match a series key or a Regarding prefix. Calls go through both _framework and _actClass.actfwk,
 * so each must be set before the methods that use it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Microsoft.VisualBasic;
using Act.Framework;
using Act.Shared;
using Act.Framework.Activities;
using Act.Framework.Users;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.Contacts;
using Act.UI.Menus;
using Act.UI.EventActions;
using Act.UI.Email;

namespace IxviVex {
    /// <summary>
    /// Stateless helper over the two framework references below; every method reads them on each
    /// call and keeps nothing between calls.
    /// </summary>
    public class ActClass_Activities {
        /// <summary>
        /// Its actfwk member serves the duplicate lookup, the company and opportunity list
        /// conversions, and the fallback type list in new_CustomActivityType.
        /// </summary>
        private ActClass2 _actClass;
        /// <summary>
        /// Serves most lookups, activity creation, series scheduling and deletion calls.
        /// </summary>
        private Act.Framework.ActFramework _framework;
        private Act.UI.ActApplication _application;

        /// <summary>
        /// Tries a direct lookup by name first, then scans every type whose Name equals the
        /// argument exactly, using case-sensitive ordinal ==; returns null when neither finds it.
        /// </summary>
        public ActivityType get_ActivityType(string _ActivityTypeName) {
            try {
                ActivityType found = _framework.Activities.GetActivityType(_ActivityTypeName);
                if (found != null) {
                    return found;
                }
            } catch {
            }
            ActivityType[] types = _framework.Activities.GetActivityTypes(true);
            foreach (ActivityType type in types) {
                // The first type with an exactly equal name wins; later types with the same name
                // are ignored.
                if (type.Name == _ActivityTypeName) {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// No fallback here: whatever the framework returns for the standard type, including null,
        /// is passed back unchanged.
        /// </summary>
        public ActivityType get_ActivityType(StandardActivityType _StandardActivityType) {
            ActivityType type = _framework.Activities.GetActivityType(_StandardActivityType);
            return type;
        }

        /// <summary>
        /// Resolves the standard Meeting type and uses the seven-argument Contact overload, so the
        /// meeting is never timeless and has no alarm.
        /// </summary>
        public ActivityTemplate schedule_Meeting(Contact _C, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor) {
            ActivityType type = _framework.Activities.GetActivityType(StandardActivityType.Meeting);
            ActivityTemplate activity = schedule_Activity(_C, type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor);
            return activity;
        }

        /// <summary>
        /// Applies the defaults of not timeless, no alarm and zero lead minutes, then uses the full
        /// ContactList overload.
        /// </summary>
        public ActivityTemplate schedule_Activity(ContactList _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor) {
            ActivityTemplate activity = schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            return activity;
        }

        public ActivityTemplate schedule_Activity(ContactList _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes) {
            // The end time is the start plus the duration, e.g. a 09:00 start with 90 minutes ends
            // at 10:30; a zero duration makes start and end equal.
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            // An empty list still produces an activity, saved with no contacts attached.
            foreach (Contact contact in _C) {
                activity.ActivityContacts.Add(contact);
            }
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            // LeadMinutes is written only when the alarm is on; otherwise the value the template
            // was created with stays.
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            // Update persists the template, so every property has to be assigned before this call.
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Reschedules instead of duplicating: non-private activities for the contact with the same
        /// Regarding and type are moved to the new start, and a new activity is created only when
        /// none are found.
        /// </summary>
        public void schedule_Activity_NoDuplicate(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor) {
            // Private is compared with 0, and Regarding and the type id are compared for equality;
            // the lookup runs through _actClass.actfwk, not _framework.
            ActivityList existing = _actClass.actfwk.Activities.GetActivitiesForContact((ActivitySortCriteria)null, new IActivityFilterCriteria[]{new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.Private), Act.Framework.ComparisonFilterCriteria.Operation.Equal, 0), new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.Regarding), Act.Framework.ComparisonFilterCriteria.Operation.Equal, _Regarding), new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.ActivityTypeId), Act.Framework.ComparisonFilterCriteria.Operation.Equal, _Type.ActivityTypeId)}, _C, FirstInstanceRestriction.FirstNonCommittedInstance);
            if (existing != null && existing.Count > 0) {
                // Every match is moved, so two earlier copies both get the new start; only
                // StartTime is assigned, and the duration, details and user arguments are not
                // applied to them.
                foreach (Activity activity in existing) {
                    activity.StartTime = _StartDateTime;
                    activity.Update();
                }
            } else {
                // With nothing found, a new activity is created with no alarm and not timeless;
                // nothing is returned either way.
                schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            }
        }

        /// <summary>
        /// Applies the defaults of not timeless, no alarm and zero lead minutes, then uses the full
        /// single-Contact overload.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor) {
            ActivityTemplate activity = schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            return activity;
        }

        /// <summary>
        /// Same steps as the ContactList version, with exactly one contact attached.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.ActivityContacts.Add(_C);
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Links the activity to a company, converted to a one-item list, and attaches no contacts.
        /// </summary>
        public ActivityTemplate schedule_Activity(Act.Framework.Companies.Company _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.SetCompanies(_actClass.actfwk.Companies.GetCompanyAsCompanyList(_C));
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Links the activity to one opportunity and, when asked, also adds that opportunity's
        /// contacts.
        /// </summary>
        public ActivityTemplate schedule_Activity(Opportunity _O, bool _LinkToContacts, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.SetOpportunities(_actClass.actfwk.Opportunities.GetOpportunityAsOpportunityList(_O));
            if (_LinkToContacts) {
                Act.Framework.Contacts.ContactList contacts = _O.GetContacts((Act.Shared.Collections.SortCriteria[])null);
                // A null or empty contact list leaves the activity linked only to the opportunity.
                if (contacts != null && contacts.Count > 0) {
                    foreach (Contact contact in contacts) {
                        activity.ActivityContacts.Add(contact);
                    }
                }
            }
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Same as the single-Contact overload, plus a Location.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes, string _Location) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.ActivityContacts.Add(_C);
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            // Location is assigned before Update so that it is saved with the rest.
            activity.Location = _Location;
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Same as the single-Contact overload, plus a Priority.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes, ActivityPriority _Priority) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.ActivityContacts.Add(_C);
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            activity.Priority = _Priority;
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Attaches one contact and, optionally, a list of opportunities.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, OpportunityList _Opportunities, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.ActivityContacts.Add(_C);
            // A null list skips SetOpportunities, so the activity carries only the contact.
            if (_Opportunities != null) {
                activity.SetOpportunities(_Opportunities);
            }
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Links the activity to one group and attaches either the given contacts or a fallback
        /// contact.
        /// </summary>
        public ActivityTemplate schedule_Activity(Group _G, ContactList _Contacts, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes, string _Regarding, string _Details, User _ScheduleFor, bool _isTimeless, bool _hasAlarm, int _AlarmLeadMinutes) {
            ActivityTemplate activity = _framework.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            activity.SetGroups(_framework.Groups.GetGroupAsGroupList(_G));
            activity.Regarding = _Regarding;
            activity.Details = _Details;
            activity.IsTimeless = _isTimeless;
            activity.IsAlarmed = _hasAlarm;
            if (_hasAlarm) {
                activity.LeadMinutes = _AlarmLeadMinutes;
            }
            // A null list attaches the contact record of the user it is scheduled for; an empty
            // non-null list attaches no contacts.
            if (_Contacts == null) {
                activity.ActivityContacts.Add(_ScheduleFor.Contact);
            } else {
                foreach (Contact contact in _Contacts) {
                    activity.ActivityContacts.Add(contact);
                }
            }
            activity.Update();
            return activity;
        }

        /// <summary>
        /// Returns the first series template whose Name equals the argument exactly, or null when
        /// none does.
        /// </summary>
        public Act.Framework.ActivitySeries.ActivitySeries get_ActivitySeries(string _SeriesName) {
            Act.Framework.ActivitySeries.ActivitySeriesList templates = _framework.ActivitySeries.GetActivitySeriesTemplates();
            foreach (Act.Framework.ActivitySeries.ActivitySeries series in templates) {
                if (series.Name == _SeriesName) {
                    return series;
                }
            }
            return null;
        }

        /// <summary>
        /// Schedules a named series for the given contacts from an anchor date, changing the
        /// template's items in memory first.
        /// </summary>
        public void schedule_ActivitySeries(User _RecordManager, string _SeriesName, Act.Framework.Contacts.ContactList _Contacts, DateTime _AnchorDate) {
            // Two guards: the name must exist, and the template scan must find it; if either fails
            // the method returns without scheduling or reporting anything.
            if (!_framework.ActivitySeries.ActivitySeriesNameExists(_SeriesName)) {
                return;
            }
            Act.Framework.ActivitySeries.ActivitySeries series = get_ActivitySeries(_SeriesName);
            if (series == null) {
                return;
            }
            for (int index = 0; index < series.Items.Count; index++) {
                // Items with no organizer get the delegation grantor found by the record manager's
                // user ID; items that already have one keep it.
                if (series.Items[index].Organizer == null) {
                    series.Items[index].Organizer = _framework.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
                }
                // Each item's contacts are cleared before the new list is added, so all items end
                // up with exactly the contacts passed in.
                series.Items[index].ActivityContacts.Clear();
                foreach (Contact contact in _Contacts) {
                    series.Items[index].ActivityContacts.Add(contact);
                }
            }
            _framework.ActivitySeries.ScheduleActivitySeries(series, _AnchorDate);
        }

        /// <summary>
        /// Same as the overload above, but when _SeriesID is not empty it first writes the ID into
        /// each item's Regarding.
        /// </summary>
        public void schedule_ActivitySeries(User _RecordManager, string _SeriesName, string _SeriesID, Act.Framework.Contacts.ContactList _Contacts, DateTime _AnchorDate) {
            if (!_framework.ActivitySeries.ActivitySeriesNameExists(_SeriesName)) {
                return;
            }
            Act.Framework.ActivitySeries.ActivitySeries series = get_ActivitySeries(_SeriesName);
            if (series == null) {
                return;
            }
            for (int index = 0; index < series.Items.Count; index++) {
                if (!string.IsNullOrEmpty(_SeriesID)) {
                    // Both branches call string.Format with the ID as the first argument and the
                    // Regarding as the second; when the text starts with the table prefix, exactly
                    // one leading character is dropped, whatever the prefix's length.
                    if (series.Items[index].Regarding.StartsWith(StringTable.StringTable.WBPbIhuf66(10074))) {
                        series.Items[index].Regarding = string.Format(StringTable.StringTable.WBPbIhuf66(10080), _SeriesID, series.Items[index].Regarding.Substring(1));
                    } else {
                        series.Items[index].Regarding = string.Format(StringTable.StringTable.WBPbIhuf66(10104), _SeriesID, series.Items[index].Regarding);
                    }
                }
                // Same organizer default as the overload above, applied after the Regarding
                // rewrite.
                if (series.Items[index].Organizer == null) {
                    series.Items[index].Organizer = _framework.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
                }
                series.Items[index].ActivityContacts.Clear();
                foreach (Contact contact in _Contacts) {
                    series.Items[index].ActivityContacts.Add(contact);
                }
            }
            _framework.ActivitySeries.ScheduleActivitySeries(series, _AnchorDate);
        }

        /// <summary>
        /// Deletes an activity as the current user acting as delegation grantor; an activity
        /// already cleared is skipped without notice.
        /// </summary>
        public void delete_Activity(Activity ACTIVITY) {
            Act.Framework.ActivityAccessors.ActivityAccessor grantor = _framework.CalendarDelegates.UserAsDelegationGrantor();
            if (!ACTIVITY.IsCleared) {
                _framework.Activities.DeleteActivity(ACTIVITY, grantor, true);
            }
        }

        /// <summary>
        /// For each contact, deletes every uncleared activity that was applied from the series with
        /// the given key.
        /// </summary>
        public void delete_ActivitySeries_OpenActivities(Act.Framework.Contacts.ContactList _Contacts, Guid _SeriesKey) {
            Act.Framework.ActivityAccessors.ActivityAccessor grantor = _framework.CalendarDelegates.UserAsDelegationGrantor();
            // new bool[1] holds a single false, so the In filter keeps only activities whose
            // Private value is false.
            IActivityFilterCriteria[] filters = new IActivityFilterCriteria[]{new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.Private), new bool[1])};
            ActivitySortCriteria sort = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.DateBegins), System.ComponentModel.ListSortDirection.Ascending);
            foreach (Contact contact in _Contacts) {
                // AllInstances with the ascending DateBegins sort returns every instance of a
                // recurring activity in start order.
                ActivityList activities = _framework.Activities.GetActivitiesForContact(sort, filters, contact, FirstInstanceRestriction.AllInstances);
                foreach (Activity activity in activities) {
                    if (!activity.IsCleared && activity.ActivitySeriesAppliedId == _SeriesKey) {
                        _framework.Activities.DeleteActivity(activity, grantor, true);
                    }
                }
            }
        }

        /// <summary>
        /// For each contact, deletes uncleared, non-private activities whose Regarding begins with
        /// series-marker text built from the string table.
        /// </summary>
        public void clear_ActivitySeriesActivities(Act.Framework.Contacts.ContactList _Contacts, string _SeriesID) {
            Act.Framework.ActivityAccessors.ActivityAccessor grantor = _framework.CalendarDelegates.UserAsDelegationGrantor();
            IActivityFilterCriteria[] filters = new IActivityFilterCriteria[]{new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.Private), new bool[1])};
            ActivitySortCriteria sort = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.DateBegins), System.ComponentModel.ListSortDirection.Ascending);
            foreach (Contact contact in _Contacts) {
                ActivityList activities = _framework.Activities.GetActivitiesForContact(sort, filters, contact, FirstInstanceRestriction.AllInstances);
                foreach (Activity activity in activities) {
                    if (activity.IsCleared) {
                        continue;
                    }
                    bool matches;
                    // The first test matches any Regarding that starts with the second prefix but
                    // not the first, whatever its series ID; otherwise only the exact sequence of
                    // prefix, _SeriesID and suffix matches.
                    if (!activity.Regarding.StartsWith(StringTable.StringTable.WBPbIhuf66(10126)) && activity.Regarding.StartsWith(StringTable.StringTable.WBPbIhuf66(10132))) {
                        matches = true;
                    } else {
                        matches = activity.Regarding.StartsWith(StringTable.StringTable.WBPbIhuf66(10152) + _SeriesID + StringTable.StringTable.WBPbIhuf66(10158));
                    }
                    if (matches) {
                        _framework.Activities.DeleteActivity(activity, grantor, true);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one result type per name, inserts a custom activity type that borrows an existing
        /// type's image, and returns the stored type looked up again by name.
        /// </summary>
        public ActivityType new_CustomActivityType(string _ActivityName, string[] _ActivityResults) {
            BareCustomHistoryType[] results = new BareCustomHistoryType[_ActivityResults.Length];
            for (int index = 0; index < _ActivityResults.Length; index++) {
                // Result roles by position: for {"A","B","C"}, A clears and writes a comment (flag
                // true), B clears and spawns, and C does not clear but reschedules. With a single
                // name, index 0 takes the first branch; an empty array gives no results.
                if (index == 0) {
                    results[index] = new BareCustomHistoryType(_ActivityResults[index], "", Act.Framework.Histories.HistoryClearType.ClearAndWriteComment, true);
                } else if (index == _ActivityResults.Length - 1) {
                    results[index] = new BareCustomHistoryType(_ActivityResults[index], "", Act.Framework.Histories.HistoryClearType.NoClearEditReschedule, false);
                } else {
                    results[index] = new BareCustomHistoryType(_ActivityResults[index], "", Act.Framework.Histories.HistoryClearType.ClearAndSpawn, false);
                }
            }
            // The image source is the first type found by name, then a second name, then the first
            // entry of the full type list.
            ActivityType template = get_ActivityType(StringTable.StringTable.WBPbIhuf66(10164));
            if (template == null) {
                template = get_ActivityType(StringTable.StringTable.WBPbIhuf66(10202));
            }
            if (template == null) {
                template = _actClass.actfwk.Activities.GetActivityTypes()[0];
            }
            // The image is null only when every lookup above gave null.
            Image image = template == null ? null : template.Image;
            _framework.Activities.InsertCustomActivityType(_ActivityName, "", image, true, results);
            // The new type is fetched back through get_ActivityType, so the result is null if the
            // name cannot be found after the insert.
            return get_ActivityType(_ActivityName);
        }
    }
}
