/*
 * Wraps the Act! framework's activity API with type lookups, field formatting, filtered queries,
 * scheduling and deletion of single activities and activity series. Queries build arrays of filter
 * criteria (type id, date range, completion, regarding text) and pass them to the framework's list
 * calls. Most scheduling overloads create an ActivityTemplate from a type, a start time plus a
 * duration in minutes and the scheduling user's ID, attach contacts or linked records, then call
 * Update to save. Several thin overloads forward to fuller ones with timeless off and no alarm.
 * Series methods fetch a template by name, rewrite each item's organizer, contacts and optionally
 * a regarding prefix, then schedule it; the clearing methods later find open activities again by
 * series key or regarding prefix.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.ActivityAccessors;
using Act.Shared;
using Act.Shared.Collections;
using Act.Framework.ActivitySeries;
using Act.Framework.CalendarDelegates;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Companies;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using Act.Framework.Contacts;

namespace IxviVex {
    /// <summary>
    /// Keeps no state of its own besides the two framework references below. Each method is a
    /// self-contained call sequence against the framework's Activities, ActivitySeries,
    /// CalendarDelegates, Groups, Companies and Opportunities managers.
    /// </summary>
    public class Activities{
        private ActLibrary ac;
        /// <summary>
        /// Most methods dereference this without a null check, so it must be set before any method
        /// of this class runs.
        /// </summary>
        private ActFramework actfwk;
        /// <summary>
        /// Resolves an activity type by name in two steps: the framework's direct name lookup
        /// first, then, if that returned null or threw, a linear scan of GetActivityTypes(true).
        /// The scan compares with ==, which is an exact, case-sensitive match. Returns null when
        /// neither step finds the name. CreateCustomActivityType relies on this both to borrow the
        /// Call type's icon and to fetch the type it has just inserted.
        /// </summary>
        public ActivityType GetActivityType(String activityTypeName) {
            #region scripted
            ActivityType[] aActivityTypes = null;
            ActivityType _ActivityType = null;
            Boolean found = false; 
            // Any exception from the direct lookup is swallowed, so an unknown name falls through
            // to the scan instead of reaching the caller.
            try {
                _ActivityType = actfwk.Activities.GetActivityType(activityTypeName);
                if (_ActivityType != null) found = true;
            }
            catch (Exception) { 
                // ignore
            }
            // found stays false both when the lookup returned null and when it threw, so either
            // case triggers the scan.
            if (found == false) {
                // Get all the activity types.
                aActivityTypes = actfwk.Activities.GetActivityTypes(true);
                // Look for the activity type.
                foreach (ActivityType ActivityType in aActivityTypes) {
                    // The first exact match wins; if two types share a name, the one earlier in
                    // the returned array is used.
                    if (ActivityType.Name == activityTypeName) {
                        _ActivityType = ActivityType;
                        break;
                    }
                }
            }
            // Null when neither the lookup nor the scan found the name.
            return _ActivityType;
            #endregion
        }

        /// <summary>
        /// Looks up one of the built-in standard types. Unlike the name overload it has no fallback
        /// scan and no exception handling, so framework errors reach the caller.
        /// </summary>
        public ActivityType GetActivityType(StandardActivityType standardActivityType) {
            #region scripted
            return (ActivityType) actfwk.Activities.GetActivityType(standardActivityType);
            #endregion
        }

        /// <summary>
        /// Inserts a new activity type with the given list of result choices and returns the type
        /// re-read by its name. activityResults must not be null, since its Count is read first; an
        /// empty list inserts a type with no results.
        /// </summary>
        public ActivityType CreateCustomActivityType(String activityName
        , List<string> activityResults
        , System.Drawing.Image iconImage = null) {
            #region scripted
            BareCustomHistoryType[] aActivityResults;
            // An empty list gets a zero-length array rather than null, so the insert call always
            // receives an array.
            if(activityResults.Count == 0){
                aActivityResults = new BareCustomHistoryType[0];
            }
            else{
                aActivityResults = new BareCustomHistoryType[activityResults.Count];
                for (int i = 0; i < activityResults.Count; i++) {
                    // Result roles depend on position: the first clears the activity and passes
                    // true, the last leaves the activity open, and any in between get the enum's
                    // default value. Example with results A, B, C: A is ClearsActivity, B is
                    // default, C is RemainsOpen. With a single result only this i == 0 branch
                    // runs, so it clears; with two, the second remains open.
                    if (i == 0){
                        aActivityResults[i] = new BareCustomHistoryType(activityResults[i], "", Act.Framework.Histories.HistoryClearType.ClearsActivity, true);
                    }
                    else{
                        if (i == activityResults.Count - 1){
                            aActivityResults[i] = new BareCustomHistoryType(activityResults[i], "", Act.Framework.Histories.HistoryClearType.RemainsOpen, false);
                        }
                        else{
                            // default(HistoryClearType) is the enum member whose underlying value
                            // is zero.
                            aActivityResults[i] = new BareCustomHistoryType(activityResults[i], "", default(Act.Framework.Histories.HistoryClearType), false);
                        }
                    }
                }
            }
            // Without a supplied icon, the image of the type named Call is borrowed; if that name
            // cannot be resolved, the image of the first type returned by GetActivityTypes() is
            // used.
            if (iconImage == null){
                ActivityType at = GetActivityType("Call");
                if (at != null){
                    iconImage = at.Image;
                }
                else{
                    // Indexing [0] requires that at least one activity type exists.
                    iconImage = ac.actfwk.Activities.GetActivityTypes()[0].Image;
                }
            }
            actfwk.Activities.InsertCustomActivityType(activityName, "", iconImage, true, aActivityResults);
            // The insert call's result is not used; the new type is looked up again through the
            // name overload, which returns null if the name cannot be resolved.
            ActivityType ReturnValue = GetActivityType(activityName);
            return ReturnValue;
            #endregion
        }

        #region Methods relating to SAD-1, SAD-2, and SAD-3
        /// <summary>
        /// Builds a fresh list of display labels in a fixed order on every call, so callers may
        /// modify the returned list. The labels share their wording with the case labels in
        /// GetField_String, which matches on exact text.
        /// </summary>
        public List<string> GetActivityFieldnames() {
            List<string> FieldnameList = new List<string>();
            FieldnameList.Add("Act! ActivityID");
            FieldnameList.Add("Type of activity");
            FieldnameList.Add("Date of the call");
            FieldnameList.Add("Time of the call");
            FieldnameList.Add("Timezone of the call begin time");
            FieldnameList.Add("End date of the call");
            FieldnameList.Add("End time of the call");
            FieldnameList.Add("Is Timeless");
            FieldnameList.Add("Duration of the call");
            FieldnameList.Add("Person activity is scheduled for");
            FieldnameList.Add("Subject of the call regarding");
            FieldnameList.Add("Location");
            FieldnameList.Add("Priority of the call");
            FieldnameList.Add("Person(s) involved in the call");
            FieldnameList.Add("Details of the call");
            FieldnameList.Add("Other Attendee Email Addresses");
            FieldnameList.Add("No Attendees are required");
            FieldnameList.Add("Reminder set?");
            FieldnameList.Add("Alarm time");
            FieldnameList.Add("Status of the call result");
            FieldnameList.Add("Notes of the call result");
            FieldnameList.Add("Organizer who scheduled the call");
            return FieldnameList;
        }

        /// <summary>
        /// mapping of strings to Act! Activities fields and their values
        /// </summary>
        public string GetField_String(IActivity activity, String fieldName, TimeZoneInfo myTimezone = null) {
            #region Scripted
            // Renders one activity property as text, chosen by an exact, case-sensitive label
            // match. Any label without a case yields an empty string instead of throwing. Dates
            // and times are shifted into myTimezone through Converters.ChangeTimezone before
            // short-format rendering, so the output also depends on the current culture.
            String sReturnValue;
            TimeSpan tOffSet;
            // A missing time zone defaults to the local machine's zone.
            if (myTimezone == null) myTimezone = TimeZoneInfo.Local;
            switch (fieldName) {
                case "Type of activity":{
                    sReturnValue = activity.Type.Name;
                    break;
                }
                case "Date of the call":{
                    // Date and time come from separate cases, so a caller wanting both makes two
                    // calls; both convert OccurTime the same way.
                    sReturnValue = Converters.ChangeTimezone(activity.OccurTime, myTimezone).ToShortDateString();
                    break;
                }
                case "Time of the call":{
                    sReturnValue = Converters.ChangeTimezone(activity.OccurTime, myTimezone).ToShortTimeString();
                    break;
                }
                case "Timezone of the call begin time": {
                    // The offset is taken for the activity's own OccurTime, so daylight saving at
                    // that moment counts, not today's. Only positive offsets get the UTC+ prefix;
                    // zero and negative ones are bare numbers. Examples: +5.5 hours gives
                    // "UTC+5.5", -5 hours gives "-5", zero gives "0". TotalHours is a double, so
                    // the decimal separator follows the current culture.
                    tOffSet = myTimezone.GetUtcOffset(activity.OccurTime);
                    string sTimeZoneDetail = "";
                    if (tOffSet.TotalHours > 0) sTimeZoneDetail = "UTC+";
                    sReturnValue = String.Format("{0}{1}",
                        sTimeZoneDetail
                        , tOffSet.TotalHours);
                    break;
                }
                case "End date of the call":{
                    DateTime _DT;
                    // End date and end time use OccurEndTime with the same conversion as the start
                    // fields.
                    _DT = Converters.ChangeTimezone(activity.OccurEndTime, myTimezone);
                    sReturnValue = _DT.ToShortDateString();
                    break;
                }
                case "End time of the call":{
                    DateTime _DT;
                    _DT = Converters.ChangeTimezone(activity.OccurEndTime, myTimezone);
                    sReturnValue = _DT.ToShortTimeString();
                    break;
                }
                case "Is Timeless":{
                    sReturnValue = activity.IsTimeless.ToString();
                    break;
                }
                case "Timezone name of the call":{
                    // Picks the zone's daylight or standard display name depending on whether
                    // OccurTime falls in daylight saving time for myTimezone.
                    Boolean bDST = myTimezone.IsDaylightSavingTime(activity.OccurTime);
                    if (bDST == true){
                        sReturnValue = myTimezone.DaylightName;
                    }
                    else{
                        sReturnValue = myTimezone.StandardName;
                    }
                    break;
                }
                case "Duration of the call":{
                    // Two labels expose duration differently: this one returns the framework's
                    // combined time-and-duration text, while "Length of the call" returns the
                    // Duration property.
                    sReturnValue = activity.TimeAndDurationString;
                    break;
                }
                case "Length of the call":{
                    sReturnValue = activity.Duration;
                    break;
                }
                case "Person activity is scheduled for":{
                    sReturnValue = activity.ScheduledFor;
                    break;
                }
                case "Subject of the call regarding":{
                    sReturnValue = activity.Regarding;
                    break;
                }
                case "Location": {
                    sReturnValue = activity.Location;
                    break;
                }
                case "Priority of the call":{
                    sReturnValue = activity.Priority.Name;
                    break;
                }
                case "Person(s) involved in the call":{
                    sReturnValue = activity.ScheduledWith;
                    break;
                }
                case "Person(s) who attended the call":{
                    sReturnValue = activity.ScheduledWithCompany;
                    break;
                }
                case "Contact person's phonenumber":{
                    sReturnValue = activity.ScheduledWithPhone;
                    break;
                }
                case "Notes of the call":{
                    // Details pass through Converters.ToPlainText before being returned, unlike
                    // the other text fields, which are returned as stored.
                    sReturnValue = Converters.ToPlainText(activity.Details);
                    break;
                }
                case "Organizer who scheduled the call":{
                    sReturnValue = activity.ScheduledBy;
                    break;
                }
                default:{
                    // Unmatched labels, whatever their source, fall through to an empty string.
                    sReturnValue = "";
                    break;
                }
            }
            return sReturnValue;
            #endregion
        }
        #endregion

        #region Methods relating to OTA-3
        /// <summary>
        /// Collects Act! activities within a requested date/time range, restricted to the requested activity types.
        /// </summary>
        /// <param name="scheduledFrom">Start of the range; when missing the activities from now on are collected</param>
        /// <param name="scheduledTo">End of the range; when missing there is no upper limit</param>
        /// <param name="activityTypes">Activity types to include; when empty all types are included</param>
        public ActivityList GetActivities(DateTime? scheduledFrom, DateTime? scheduledTo, List<ActivityType> activityTypes) {
            #region scripted
            // collect the ids of the requested activity types
            List<int> ActivityIDs = new List<int>();
            // Null and empty type lists both leave ActivityIDs empty, which below means no type
            // filter is added at all.
            if (activityTypes != null && activityTypes.Count > 0){
                foreach (ActivityType ActivityType in activityTypes){
                    ActivityIDs.Add(ActivityType.ActivityTypeId);
                }
            }
            // if no start date has been supplied then get the activities from now on otherwise get the activities for the nominated time period
            ActivityList aTransientList;
            // Without a start, the range runs from DateTime.Now to the framework's maximum date
            // and only the type filter (if any) applies; scheduledTo is ignored in this branch.
            if (scheduledFrom == null){
                aTransientList = actfwk.Activities.GetActivityList(
                    new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.DatePerformed), System.ComponentModel.ListSortDirection.Ascending) 
                    , ActivityIDs.Count <= 0
                        ? new IActivityFilterCriteria[0]
                        : new IActivityFilterCriteria[] { 
                            new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.TypeID), ActivityIDs.ToArray())
                        }
                    , DateTime.Now
                    , actfwk.Activities.MAX_SMALL_DATE_TIME
                );
            }
            else{
                // A missing end is replaced by the framework's maximum date, so the date filter
                // always has an upper bound.
                if (scheduledTo == null){
                    scheduledTo = actfwk.Activities.MAX_SMALL_DATE_TIME;
                }
                // Results are sorted by DatePerformed ascending. The explicit DatePerformed filter
                // applies both bounds, while the range arguments take scheduledFrom as the lower
                // limit and the maximum date as the upper one. Example: from Monday 09:00 and to
                // missing gives a filter from Monday 09:00 up to the maximum date.
                aTransientList = actfwk.Activities.GetActivityList(
                    new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.DatePerformed), System.ComponentModel.ListSortDirection.Ascending),
                    ActivityIDs.Count <= 0 
                        ? new IActivityFilterCriteria[] {
                            new ActivityDateFilterCriteria(new ActivityFieldDescriptor(ActivityField.DatePerformed), scheduledFrom.Value, scheduledTo.Value) 
                        } 
                        : new IActivityFilterCriteria[] {
                            new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.TypeID), ActivityIDs.ToArray())
                            , new ActivityDateFilterCriteria(new ActivityFieldDescriptor(ActivityField.DatePerformed), scheduledFrom.Value, scheduledTo.Value)
                        },
                    scheduledFrom.Value,
                    actfwk.Activities.MAX_SMALL_DATE_TIME
                );
            }
            return aTransientList;
            #endregion
        }
        #endregion

        #region Methods relating to OTA-27
        /// <summary>
        /// Identify the Activities signficant to today taking into account CalendarDelegates
        /// </summary>
        /// <param name="endDateStart">Start of the range to monitor</param>
        /// <param name="endDateEnd">End of the range to monitor</param>
        public Activity[] GetActivitiesEnding(DateTime endDateStart, DateTime endDateEnd, List<ActivityType> activityTypes, ActivityAccessor[] activityAccessors) {
            #region scripted
            // Same type-id collection as GetActivities: null or empty activityTypes means no type
            // filter.
            List<int> ActivityIDs = new List<int>();
            if (activityTypes != null && activityTypes.Count > 0){
                foreach (ActivityType ActivityType in activityTypes) {
                    ActivityIDs.Add(ActivityType.ActivityTypeId);
                }
            }
            // Selects activities whose DateCleared lies between endDateStart and endDateEnd,
            // adding the type filter only when types were given.
            IActivityFilterCriteria[] _ActivityFilter =
                ActivityIDs.Count <= 0
                    ? new IActivityFilterCriteria[] {
                            new ActivityDateFilterCriteria(new ActivityFieldDescriptor(ActivityField.DateCleared), endDateStart, endDateEnd) 
                        }
                    : new IActivityFilterCriteria[] {
                            new ActivityInFilterCriteria(
                                new ActivityFieldDescriptor(ActivityField.TypeID)
                                , ActivityIDs.ToArray()),
                            new ActivityDateFilterCriteria(new ActivityFieldDescriptor(ActivityField.DateCleared), endDateStart, endDateEnd)
                        };
            // The calendar window is the whole calendar day of endDateStart, midnight to midnight,
            // whatever its time part or endDateEnd. Example: endDateStart at 14:30 gives a window
            // from 00:00 that day to 00:00 the next. activityAccessors is passed straight through
            // to the framework.
            var activities = actfwk.Activities.GetActivitiesForCalendar(_ActivityFilter
                , activityAccessors
                , false
                , endDateStart.Date, endDateStart.Date.AddHours(24));
            return activities;
            #endregion
        }
        #endregion

        #region Methods relating to ContactActivity
        /// <summary>
        /// returns the Activity related to the History
        /// </summary>
        public Activity GetActivity(History history) {
            #region scripted
            // A history that cleared no activity has an empty ActivityClearedId and yields null;
            // otherwise the first instance returned for that id is taken.
            if (history.ActivityClearedId != Guid.Empty){
                return actfwk.Activities.GetActivityInstancesByActivityId(new Guid[] { history.ActivityClearedId })[0];
            }
            else{
                return null;
            }
            #endregion
        }
        #endregion

        #region Methods dealing with multi Contact activities
        /// <summary>
        /// return the first contact in the activities list
        /// </summary>
        public Contact GetFirstAcivityContact(IActivity a){
            #region Scripted
            ContactList _cl;
            Contact _C;
            // Null sort criteria leave ordering to the framework, so the first contact is
            // whichever the framework lists first. A null or empty list gives null.
            _cl = (ContactList)actfwk.Activities.ActivityContactsAsContactList(a, (SortCriteria[])null); // get list of contacts
            if ((_cl != null) && (_cl.Count > 0)) _C = _cl[0];
            else _C = null;
            return _C;
            #endregion
        }
        
        /// <summary>
        /// return the contacts for the activity given
        /// </summary>
        public ContactList GetAcivityContact(IActivity a) {
            ContactList _cl;
            // Same framework call as GetFirstAcivityContact, but the list is returned as is,
            // without that method's null check.
            _cl = actfwk.Activities.ActivityContactsAsContactList(a, (SortCriteria[])null); // get list of contacts
            return _cl;
        }
        
        #endregion

        #region Methods relating to contact names (ContactList related)
        /// <summary>
        /// get a string with the names of all contacts linked to the activity
        /// </summary>
        public string GetContactNames(IActivity activity) {
            // you don't need to use a stringbuilder for four names BUT for many you do ...
            System.Text.StringBuilder sb;
            sb = new System.Text.StringBuilder();
            // Names are joined with "; ", the separator added before every name but the first, so
            // there is no trailing separator. Each entry is FirstName, a space and LastName; a
            // missing part leaves a stray space. With no contacts the result is an empty string.
            foreach (ActivityContact attendee in activity.ActivityContacts){
                if (sb.Length > 0){
                    sb.Append("; ");
                }
                sb.Append(attendee.FirstName + " " + attendee.LastName);
            }
            string s = sb.ToString();
            return s;
        }
        #endregion

        #region Methods relating to Event and Meeting-related scheduling
        public ActivityTemplate schedule_Meeting(Contact _C, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor) {
            #region scripted
            // Uses the built-in Meeting type rather than a type supplied by the caller.
            ActivityType _Activity_Type = (ActivityType)actfwk.Activities.GetActivityType(StandardActivityType.Meeting);
            // Forwards to the single-Contact seven-argument overload, which forwards again with
            // timeless off, no alarm and zero lead minutes, then saves.
            ActivityTemplate _At = schedule_Activity(_C, _Activity_Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor);
            return _At;
            #endregion
        }
        #endregion

        #region Methods relating to Activity-related scheduling
        /// <summary>
        /// Creates and saves an activity for a list of contacts, optionally linked to one
        /// opportunity. The end time is start plus _DurationMinutes, and a zero duration marks the
        /// activity timeless. The alarm is switched off here; colour and location are set only when
        /// supplied.
        /// </summary>
        public ActivityTemplate schedule_Activity(ContactList _C, Opportunity opportunity, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Color? colour = null, String location = null
            ) {
            #region scripted
            // _ScheduleFor is dereferenced for its ID, so it must not be null.
            ActivityTemplate _At = actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            foreach (Contact _Co in _C) {
                _At.ActivityContacts.Add(_Co);
            }
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            // Example: 0 minutes gives end equal to start and IsTimeless true; 30 minutes gives a
            // half-hour slot that is not timeless.
            _At.IsTimeless = _DurationMinutes == 0;
            _At.IsAlarmed = false;
            if (colour.HasValue){
                _At.BannerColor = colour.Value;
            }
            if (location != null){
                _At.Location = location;
            }
            // The template is saved first; the opportunity link is then applied to the instance
            // fetched back by its ActivityId, and that instance is saved with its own Update.
            _At.Update();
            // E1-1133: Support linking an activity with an opportunity on activity creation ...
            if (opportunity != null){
                // Any failure while linking is swallowed, so the activity stays saved without the
                // link and the template is still returned.
                try{
                    ActivityList _aList = actfwk.Activities.GetActivityInstancesByActivityId(new Guid[1] { _At.ActivityId });
                    // If no instance comes back for the id, the link is skipped silently.
                    bool _aListExists = _aList != null && _aList.Count > 0;
                    if (_aListExists){
                        _aList[0].SetOpportunities(actfwk.Opportunities.GetOpportunityAsOpportunityList(opportunity));
                        _aList[0].Update();
                    }
                }
                catch (Exception){

                }
            }
            return _At;
            #endregion
        }

        /// <summary>
        /// Convenience form that forwards with timeless off, no alarm and zero lead minutes.
        /// </summary>
        public ActivityTemplate schedule_Activity(ContactList _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor) {
            #region scripted
            return schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding
                , _Details, _ScheduleFor, false, false, 0);
            #endregion
        }

        /// <summary>
        /// Core ContactList overload: creates, fills and saves the template. Unlike the opportunity
        /// overload, IsTimeless comes from the flag, not from a zero duration.
        /// </summary>
        public ActivityTemplate schedule_Activity(ContactList _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes){
            #region scripted
            // create a blank Activity and fill it in ...
            ActivityTemplate _At;
            // End time is start plus _DurationMinutes; _ScheduleFor must not be null.
            _At = actfwk
                .Activities
                    .CreateActivity(
                        _Type
                        , _StartDateTime
                        , _StartDateTime.AddMinutes((double)_DurationMinutes)
                        , _ScheduleFor.ID);
            // Every contact in _C is attached, so _C must not be null; an empty list attaches
            // none.
            foreach (Contact _Co in _C) {
                _At.ActivityContacts.Add(_Co);
            }
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            // LeadMinutes is set only when an alarm is requested; otherwise the template keeps its
            // own value.
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            _At.Update();
            return _At;
            #endregion
        }

        /// <summary>
        /// Moves the open Activities of the given type and regarding for the Contact to the new start time,
        /// or schedules a new Activity when there are none
        /// </summary>
        public void schedule_Activity_NoDuplicate(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor) {
            #region scripted
            // An existing activity counts as a duplicate when it is not completed, its Regarding
            // equals _Regarding exactly and its type id matches. Start time and details are not
            // part of the match.
            IActivityFilterCriteria[] _ActivityFilter =
                new IActivityFilterCriteria[] {
                    new ActivityComparisonFilterCriteria(
                        new ActivityFieldDescriptor(ActivityField.Completed),
                        ComparisonFilterCriteria.Operation.Equal,
                        0)
                    , new ActivityComparisonFilterCriteria(
                        new ActivityFieldDescriptor(ActivityField.Regarding),
                        ComparisonFilterCriteria.Operation.Equal,
                        _Regarding)
                    , new ActivityComparisonFilterCriteria(
                        new ActivityFieldDescriptor(ActivityField.TypeID),
                        ComparisonFilterCriteria.Operation.Equal,
                        _Type.ActivityTypeId)
                };
            // Only activities of this one contact are searched, so the same regarding text on
            // another contact's activity does not count.
            ActivityList aListMatches = ac.actfwk.Activities.GetActivitiesForContact((ActivitySortCriteria)null, _ActivityFilter, _C, FirstInstanceRestriction.StartDateRange);
            // Every match is moved, not only the first. Only StartTime is assigned, so
            // _DurationMinutes, _Details and _ScheduleFor are not applied to existing activities.
            if (aListMatches != null && aListMatches.Count > 0){
                // move the existing open activities to the new start time ...
                foreach (Activity _Existing in aListMatches) {
                    _Existing.StartTime = _StartDateTime;
                    _Existing.Update();
                }
            }
            else{
                // With no match, a new activity is created through the single-Contact ten-argument
                // overload with timeless off and no alarm. The method returns nothing in either
                // case.
                schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding, _Details, _ScheduleFor, false, false, 0);
            }
            #endregion
        }

        /// <summary>
        /// Convenience form for one contact; forwards with timeless off, no alarm and zero lead
        /// minutes.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor) {
            #region scripted
            return schedule_Activity(_C, _Type, _StartDateTime, _DurationMinutes, _Regarding
                , _Details, _ScheduleFor, false, false, 0);
            #endregion
        }

        /// <summary>
        /// Core single-contact overload: same steps as the ContactList form, but attaches exactly
        /// one contact.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes){
            #region scripted
            // create a blank Activity and fill it in ...
            ActivityTemplate _At;
            _At = actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            _At.ActivityContacts.Add(_C);
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            _At.Update();
            return _At;
            #endregion
        }

        /// <summary>
        /// Links the activity to one company through a one-item company list; this overload
        /// attaches no contacts.
        /// </summary>
        public ActivityTemplate schedule_Activity(Company _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes) {
            #region scripted
            // create a blank Activity and fill it in ...
            ActivityTemplate _At;
            _At = actfwk
                .Activities                 
                    .CreateActivity(
                        _Type
                        , _StartDateTime
                        , _StartDateTime.AddMinutes((double)_DurationMinutes)
                        , _ScheduleFor.ID);
            // The company list is built from _C and replaces whatever companies the new template
            // had.
            _At.SetCompanies(ac.actfwk.Companies.GetCompanyAsCompanyList(_C));
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            _At.Update();
            return _At;
            #endregion
        }

        /// <summary>
        /// Links the activity to one opportunity and, when _LinkToContacts is true, also attaches
        /// that opportunity's contacts.
        /// </summary>
        public ActivityTemplate schedule_Activity(Opportunity _O, Boolean _LinkToContacts, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes) {
            #region scripted
            // create a blank Activity and fill it in ...
            ActivityTemplate _At;
                _At = actfwk
                    .Activities
                        .CreateActivity(
                            _Type
                            , _StartDateTime
                            , _StartDateTime.AddMinutes((double) _DurationMinutes)
                            , _ScheduleFor.ID);
            _At.SetOpportunities(ac.actfwk.Opportunities.GetOpportunityAsOpportunityList(_O));
            if (_LinkToContacts){
                // take the Contacts in the Opportunity and link them to this Activity ...
                ContactList _cListFromOpportunity = _O.GetContacts(null);
                if (_cListFromOpportunity != null && _cListFromOpportunity.Count > 0){
                    foreach (Contact _Co in _cListFromOpportunity) {
                        _At.ActivityContacts.Add(_Co);
                    }
                }
            }
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            _At.Update();
            return _At;
            #endregion
        }
        
        /// <summary>
        /// Schedule an Appointment against the passed Contact originally  added in response to OTA-68
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes
            , String _Location){
            #region scripted
            // Same steps as the single-contact core overload, plus a location.
            ActivityTemplate _At;
            _At = actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID);
            _At.ActivityContacts.Add(_C);
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            // Location is assigned as given, including null, unlike the optional location of the
            // opportunity-list overload, which is skipped when null.
            _At.Location = _Location;
            _At.Update();
            return _At;
            #endregion
        }

        /// <summary>
        /// Returns the open Activity of the given type starting at the given time for the passed Contact and tags it with the external id,
        /// otherwise creates a new Activity for the Contact
        /// </summary>
        public IActivity schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, DateTime _EndDateTime
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes
            , String _ExternalId) {
            #region scripted
            // A match must start at exactly _StartDateTime, still be open and have the same type;
            // Regarding, details and end time are not compared.
            IActivityFilterCriteria[] _ActivityFilter =
                new IActivityFilterCriteria[] {
                    new ActivityComparisonFilterCriteria(
                        new ActivityFieldDescriptor(ActivityField.StartTime),
                        ComparisonFilterCriteria.Operation.Equal,
                        _StartDateTime)
                    , new ActivityComparisonFilterCriteria(
                        new ActivityFieldDescriptor(ActivityField.Completed),
                        ComparisonFilterCriteria.Operation.Equal,
                        0)
                    , new ActivityComparisonFilterCriteria(
                        new ActivityFieldDescriptor(ActivityField.TypeID),
                        ComparisonFilterCriteria.Operation.Equal,
                        _Type.ActivityTypeId)
                };
            ActivityList aListMatches = ac.actfwk.Activities.GetActivitiesForContact((ActivitySortCriteria)null, _ActivityFilter, _C, FirstInstanceRestriction.StartDateRange);
            IActivity a;
            if (
                aListMatches != null
                && aListMatches.Count > 0
            )
            {
                // Only the first match is tagged. No Update is called in this method on either
                // branch, so persisting the external id or the new activity is left to the caller.
                aListMatches[0].ExternalId = _ExternalId;
                a = aListMatches[0];
            }
            else{
                ActivityTemplate _At;
                // The end time comes straight from _EndDateTime instead of start plus minutes.
                _At = actfwk.Activities.CreateActivity(_Type, _StartDateTime, _EndDateTime, _ScheduleFor.ID);
                _At.ActivityContacts.Add(_C);
                _At.Regarding = _Regarding;
                _At.Details = _Details;
                _At.IsTimeless = _isTimeless;
                _At.IsAlarmed = _hasAlarm;
                if (_hasAlarm){
                    _At.LeadMinutes = _AlarmLeadMinutes;
                }
                // The unsaved template is returned as an IActivity, matching the type of the
                // tagged existing activity.
                a = _At;
            }
            return a;
            #endregion
        }

        /// <summary>
        /// Single-contact overload that also sets priority and banner colour.
        /// </summary>
        public ActivityTemplate schedule_Activity(Contact _C, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes
            , Act.Framework.Activities.ActivityPriority _Priority, Color colour){
            #region scripted
            ActivityTemplate _At;
            _At = actfwk
                .Activities
                    .CreateActivity(
                        _Type
                        , _StartDateTime
                        , _StartDateTime.AddMinutes((double)_DurationMinutes)
                        , _ScheduleFor.ID);
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            _At.IsTimeless = _isTimeless;
            _At.ActivityContacts.Add(_C);
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            // colour is not nullable here, so the banner colour is set on every call, unlike the
            // optional colour of the opportunity-list overload.
            _At.BannerColor = colour;
            _At.Priority = _Priority;
            _At.Update();
            return _At;
            #endregion
        }

        public ActivityTemplate schedule_Activity(Contact _C, OpportunityList _Opportunities, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
            , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes) {
            #region scripted
            ActivityTemplate _At;
            _At = actfwk.Activities.CreateActivity(_Type, _StartDateTime, _StartDateTime.AddMinutes((double)_DurationMinutes), _ScheduleFor.ID); // create a blank Activity and fill it in ...
            _At.ActivityContacts.Add(_C);
            // A null opportunity list skips linking; an empty but non-null list is still passed to
            // SetOpportunities.
            bool valid_Opportunity = _Opportunities != null;
            if(valid_Opportunity){
                _At.SetOpportunities(_Opportunities);
            }
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            _At.Update();
            return _At;
            #endregion
        }

        /// <summary>
        /// Links the activity to one group through a one-item group list, then attaches contacts.
        /// </summary>
        public ActivityTemplate schedule_Activity(Group _G, ContactList _Contacts, ActivityType _Type, DateTime _StartDateTime, int _DurationMinutes
                    , string _Regarding, string _Details, User _ScheduleFor, Boolean _isTimeless, Boolean _hasAlarm, int _AlarmLeadMinutes){
            #region scripted
            // create a blank Activity and fill it in ...
            ActivityTemplate _At;
            _At = actfwk
                .Activities
                    .CreateActivity(
                        _Type
                        , _StartDateTime
                        , _StartDateTime.AddMinutes((double)_DurationMinutes)
                        , _ScheduleFor.ID);
            _At.SetGroups(actfwk.Groups.GetGroupAsGroupList(_G));
            _At.Regarding = _Regarding;
            _At.Details = _Details;
            _At.IsTimeless = _isTimeless;
            _At.IsAlarmed = _hasAlarm;
            if (_hasAlarm){
                _At.LeadMinutes = _AlarmLeadMinutes;
            }
            // A null contact list attaches the scheduling user's own contact record; an empty list
            // attaches none.
            if (_Contacts == null){
                _At.ActivityContacts.Add(_ScheduleFor.Contact);
            }
            else{
                foreach (Contact _Co in _Contacts) {
                    _At.ActivityContacts.Add(_Co);
                }
            }
            _At.Update();
            return _At;
            #endregion
        }
        #endregion

        #region Methods relating to ActivitySeries
        /// <summary>
        /// Returns the first series template whose Name equals _SeriesName exactly, or null when
        /// none does.
        /// </summary>
        public ActivitySeries get_ActivitySeries(String _SeriesName) {
            #region scripted
            ActivitySeriesList _List = actfwk.ActivitySeries.GetActivitySeriesTemplates();
            foreach (ActivitySeries _Ser in _List) {
                if (_Ser.Name == _SeriesName)
                    return _Ser;
            }
            return null;
            #endregion
        }

        /// <summary>
        /// Schedules a named series template for the given contacts from an anchor date. An unknown
        /// name does nothing and reports nothing.
        /// </summary>
        public void schedule_ActivitySeries(User _RecordManager, String _SeriesName, ContactList _Contacts
          , DateTime _AnchorDate) {
            #region scripted
            // The framework's name check runs first; the result of get_ActivitySeries is also
            // tested for null, since it uses its own exact comparison.
            Boolean aSeriesFound = actfwk.ActivitySeries.ActivitySeriesNameExists(_SeriesName);
            if (aSeriesFound) {
                ActivitySeries _ActualSeries = get_ActivitySeries(_SeriesName);
                // lets start this thing off ...
                bool valid_ActivitySeries = _ActualSeries != null;
                if (valid_ActivitySeries) {
                    for (int i = 0; i < _ActualSeries.Items.Count; i++) {
                        // Items that already have an organizer keep it; the rest get the
                        // delegation grantor found for the record manager's ID.
                        if (_ActualSeries.Items[i].Organizer == null) {
                            _ActualSeries.Items[i].Organizer = actfwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
                        }
                        // Each item's contacts are replaced, not merged: the template item's
                        // contacts are cleared and every contact in _Contacts is added, so all
                        // items share the same attendees.
                        _ActualSeries.Items[i].ActivityContacts.Clear();
                        foreach (Contact _CD in _Contacts) {
                            _ActualSeries.Items[i].ActivityContacts.Add(_CD);
                        }
                    }
                    // The changes are made on the template object fetched above and handed to
                    // ScheduleActivitySeries with the anchor date; nothing here saves the template
                    // itself.
                    actfwk.ActivitySeries.ScheduleActivitySeries(_ActualSeries, _AnchorDate);
                }
            } 
            #endregion
        }

        /// <summary>
        /// Same as the overload above, but first stamps _SeriesID into each item's Regarding so the
        /// scheduled activities can later be matched by clear_ActivitySeriesActivities.
        /// </summary>
        public void schedule_ActivitySeries(User _RecordManager, String _SeriesName, String _SeriesID, ContactList _Contacts
          , DateTime _AnchorDate) {
            #region scripted
            Boolean aSeriesFound = actfwk.ActivitySeries.ActivitySeriesNameExists(_SeriesName);
            if (aSeriesFound) {
                ActivitySeries _ActualSeries = get_ActivitySeries(_SeriesName);
                // lets start this thing off ...
                bool valid_ActivitySeries = _ActualSeries != null;
                if (valid_ActivitySeries) {
                    for (int i = 0; i < _ActualSeries.Items.Count; i++){
                        // A null or empty _SeriesID leaves Regarding untouched.
                        if (String.IsNullOrEmpty(_SeriesID) == false){
                            // When Regarding already starts with "(", the id is inserted right
                            // after that bracket; otherwise "(id) " is prefixed. Example with id
                            // 42: "(01) - Intro" becomes "(4201) - Intro", and "Intro" becomes
                            // "(42) Intro".
                            if (_ActualSeries.Items[i].Regarding.StartsWith("(")){
                                _ActualSeries.Items[i].Regarding = String.Format("({0}{1}", _SeriesID, _ActualSeries.Items[i].Regarding.Substring(1));
                            } else {
                                _ActualSeries.Items[i].Regarding = String.Format("({0}) {1}", _SeriesID, _ActualSeries.Items[i].Regarding);
                            }
                        }
                        if (_ActualSeries.Items[i].Organizer == null) {
                            _ActualSeries.Items[i].Organizer = actfwk.CalendarDelegates.GetCalendarDelegateGrantorByAccessorId(_RecordManager.ID);
                        }
                        _ActualSeries.Items[i].ActivityContacts.Clear();
                        foreach (Contact _CD in _Contacts) {
                            _ActualSeries.Items[i].ActivityContacts.Add(_CD);
                        }
                    }
                    actfwk.ActivitySeries.ScheduleActivitySeries(_ActualSeries, _AnchorDate);
                }
            }
            #endregion
        }
        #endregion

        #region Methods relating to the deletion of Activities
        /// <summary>
        /// Deletes an open activity; cleared activities are left as they are.
        /// </summary>
        public void delete_Activity(Activity ACTIVITY) {
            #region scripted
            ActivityAccessor _Accessor = null;
            if (ACTIVITY.IsCleared) {
            }
            else {
                // Deletion runs with the current user as delegation grantor.
                _Accessor = actfwk.CalendarDelegates.UserAsDelegationGrantor();
                actfwk.Activities.DeleteActivity(ACTIVITY, _Accessor, true);
            }
            #endregion
        }

        public void delete_ActivitySeries_OpenActivities(ContactList _Contacts, Guid _SeriesKey) {
            #region scripted
            // The grantor, filter and sort are built once and reused for every contact.
            ActivityAccessor _Accessor = actfwk.CalendarDelegates.UserAsDelegationGrantor();
            // The framework filter restricts to activities not completed; IsCleared is checked
            // again per activity, together with the series key.
            IActivityFilterCriteria[] _ActivityFilter = new IActivityFilterCriteria[] 
            { 
                new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.Completed), new bool[] { false })
            };
            ActivitySortCriteria _ActivitySort = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.StartTime), System.ComponentModel.ListSortDirection.Ascending);
            foreach (Contact _Person in _Contacts) {
                // Activities are read per contact, sorted by start time, with no first-instance
                // restriction.
                ActivityList _List = actfwk.Activities.GetActivitiesForContact(_ActivitySort, _ActivityFilter, _Person, FirstInstanceRestriction.None);
                int _Count = _List.Count;
                foreach (Activity _Details in _List) {
                    // Only open activities whose applied series id equals _SeriesKey are deleted.
                    if (_Details.IsCleared == false && _Details.ActivitySeriesAppliedId == _SeriesKey) {
                        actfwk.Activities.DeleteActivity(_Details, _Accessor, true);
                    }
                }
            }
            #endregion
        }

        public void clear_ActivitySeriesActivities(ContactList _Contacts, String _SeriesID) {
            #region scripted

            // Same setup as delete_ActivitySeries_OpenActivities, but matches by Regarding text
            // instead of series key.
            ActivityAccessor _Accessor = actfwk.CalendarDelegates.UserAsDelegationGrantor(); 
            IActivityFilterCriteria[] _ActivityFilter = new IActivityFilterCriteria[] { new ActivityInFilterCriteria(new ActivityFieldDescriptor(ActivityField.Completed), new bool[] { false }) };
            ActivitySortCriteria _ActivitySort = new ActivitySortCriteria(new ActivityFieldDescriptor(ActivityField.StartTime), System.ComponentModel.ListSortDirection.Ascending);
            foreach (Contact _Person in _Contacts) {
                ActivityList _List = actfwk.Activities.GetActivitiesForContact(_ActivitySort, _ActivityFilter, _Person, FirstInstanceRestriction.None);
                int _Count = _List.Count;
                foreach (Activity _Details in _List) {
                    if (_Details.IsCleared == false) {
                        // An open activity is deleted if its Regarding starts with "(01) - " and
                        // not with "#", or starts with "(" + _SeriesID + ")". Example with id 42:
                        // "(42) Intro" and "(01) - Intro" are deleted, "(43) Intro" is kept.
                        // Regarding must not be null here.
                        if ((_Details.Regarding.StartsWith("#") == false && _Details.Regarding.StartsWith("(01) - ") == true) || _Details.Regarding.StartsWith("(" + _SeriesID + ")") == true) {
                            // delete it ...
                            actfwk.Activities.DeleteActivity(_Details, _Accessor, true);
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
