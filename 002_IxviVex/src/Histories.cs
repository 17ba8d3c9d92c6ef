/*
 * Creates, finds and classifies history records through the Act framework's history manager, and
 * treats histories of the "Document Attached" type as a per-record document library. The
 * constructor caches the framework object from the given ActLibrary, and every other method works
 * through that one cached reference. NewHistory is the single path that builds and saves a
 * history: the daily-limit and library-document creators resolve a history type, wrap the target
 * record into a list, then call it. The Get...Histories methods build a newest-first sort plus
 * type, regarding and date filters; the document lookups and the daily-limit check query through
 * them. GetField_String turns one history into display text chosen by field-name constants from
 * Corrections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;
using Act;
using Act.Framework;
using Act.Framework.Histories;
using Act.Shared;
using Act.Framework.SupplementalFiles;
using Act.Framework.Contacts;
using System.Net.Http;
using Newtonsoft.Json;
using Act.Framework.Companies;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.Activities;
using Act.Framework.MutableEntities;
using COR = IxviVex.Corrections;

namespace IxviVex
{
    /// <summary>
    /// Stateless apart from the two references set in the constructor, so one instance can serve
    /// any number of calls; it must be constructed with an ActLibrary whose framework is already
    /// available.
    /// </summary>
    public class Histories
    {
        #region Variables
        /// <summary>
        /// Reference to base class
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ActLibrary bm;

        /// <summary>
        /// Reference to Act
        /// </summary>
        private Act.Framework.ActFramework actfwk;
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the wrapped library; the setter is private, so only the constructor assigns it.
        /// </summary>
        public ActLibrary act {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return this.bm; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set { this.bm = value; }
        }
        #endregion

        #region Constructor
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Histories(ActLibrary _ActLibrary)
        {
            // The library must be stored before the next line, which reads its framework through
            // the act property.
            this.act = _ActLibrary;
            // The framework reference is captured once here; if the library later swaps its own
            // framework object, this instance keeps using the old one.
            this.actfwk = act.actfwk;
        }
        #endregion

        #region NewHistory
        /// <summary>
        /// Create a new history item
        /// </summary>
        /// <param name="_HistoryType">History type being logged. Usually come from "GetHistoryType"</param>
        /// <param name="_StartTime">History's start time. If none provided, the system's current time is used</param>
        /// <param name="_DurationMinutes">History's duration in minutes. </param>
        /// <param name="_Regarding">History's regarding or subject</param>
        /// <param name="_Details">History's details or notes</param>
        /// <param name="_IsPrivate">Mark this as a private history. Default is false</param>
        /// <param name="_AttachmentFilename">Filename to be attached with the history</param>
        /// <param name="_AttachAsShortcut">Attachment should be attached as shortcut</param>
        /// <param name="_Contacts">Contacts as ContactList to link with the history. Use "actfwk.Contacts.GetContactAsContactList(ContactInstance)" to get this parameter.</param>
        /// <param name="_Companies">Companies as Company List to link with the history. Use "actfwk.Companies.GetCompanyAsCompanyList(CompanyInstance)"  to get this parameter.</param>
        /// <param name="_Groups">Groups as Group List to link with the history. Use "actfwk.Groups.GetGroupAsGroupList(GroupInstance)"  to get this parameter.</param>
        /// <param name="_Opportunities">Opportunities as Opportunity List to link with the histories. Use "actfwk.Opportunities.GetOpportunityAsOpportunityList(OpportunityInstance)"  to get this parameter</param>
        /// <param name="_RecordManagerID">Record manager as logged user. Can be keep as null. Optional parameter</param>
        /// <returns>Returns a History instance</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History NewHistory(
            HistoryType _HistoryType,
            DateTime? _StartTime = null,
            double _DurationMinutes = 0,
            String _Regarding = "",
            String _Details = "",
            bool _IsPrivate = false,
            String _AttachmentFilename = null,
            bool _AttachAsShortcut = false,
            ContactList _Contacts = null,
            CompanyList _Companies = null,
            GroupList _Groups = null,
            OpportunityList _Opportunities = null,
            Guid? _RecordManagerID = null)
        {
            // Only needed to take the bare file name that becomes the attachment's display name.
            FileInfo fi = null;

            // Validates the file before anything is created, so a missing file leaves no
            // half-built attachment or history behind; a null or empty name just means no
            // attachment.
            if (!String.IsNullOrEmpty(_AttachmentFilename) && !File.Exists(_AttachmentFilename))
            {
                throw new FileNotFoundException(_AttachmentFilename);
            }

            // A missing start time means the local clock at call time. The end time is the start
            // plus _DurationMinutes, e.g. 09:00 with 30 gives 09:30, and the default of 0 makes
            // start and end equal.
            if (!_StartTime.HasValue)
            {
                _StartTime = DateTime.Now;
            }

            // Stays null when no file is given, and is then passed to CreateHistory as-is.
            Attachment _theAttachment = null;

            if (!String.IsNullOrEmpty(_AttachmentFilename))
            {
                // Display name is the name without its folder, e.g. C:\docs\quote.pdf becomes
                // quote.pdf.
                fi = new FileInfo(_AttachmentFilename);

                // Chooses between the framework's shortcut and full attachment creators; both bind
                // the attachment to histories and pass holdFiles as false.
                if (_AttachAsShortcut)
                {
                    _theAttachment = this.actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, holdFiles: false);
                }
                else
                {
                    _theAttachment = this.actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, holdFiles: false);
                }
            }

            //Create the history
            History _NewHistory = actfwk.Histories.CreateHistory(
                _Contacts,
                _Groups,
                _Companies,
                _Opportunities,
                Guid.Empty,
                _HistoryType,
                _IsPrivate,
                _StartTime.Value,
                _StartTime.Value.AddMinutes(_DurationMinutes),
                _Regarding,
                _Details,
                _theAttachment,
                this.actfwk.CurrentUser.ID,
                _RecordManagerID.HasValue ? _RecordManagerID.Value : this.actfwk.CurrentUser.ID
            );

            //Save the history
            _NewHistory.Update();

            // The history is already saved by Update(). It was created with the current user as
            // creator and, unless _RecordManagerID was supplied, also as record manager, with
            // Guid.Empty in the slot before the history type.
            return _NewHistory;
        }
        #endregion

        #region NewHistory_DailyLimit
        /// <summary>
        /// Logs a history if there is none from that contact on that day with that history type and regarding.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History NewHistory_DailyLimit(
            int _DailyLimit,
            HistoryType _HistoryType,
            DateTime _StartTime,
            double _DurationMinutes = 0,
            String _Regarding = "",
            String _Details = "",
            bool _IsPrivate = false,
            String _AttachmentFilename = null,
            bool _AttachAsShortcut = false,
            Contact _Contact = null,
            Guid? _RecordManagerID = null)
        {
            // Looks for an existing history that matches the contact, the single history type, the
            // exact regarding text and the calendar day of _StartTime.
            HistoryList histories = null;
            // The window runs from midnight of the start day to midnight of the next, e.g. a start
            // of 14:15 searches 00:00 to 00:00 the following day, whatever the time of day.
            histories = GetContactHistories(_Contact, new List<HistoryType> { _HistoryType }, _Regarding, _StartTime.Date, _StartTime.Date.AddDays(1));

            // Any match at all stops creation and returns null, so callers must treat null as
            // "already logged today". The history is not linked to any company, group or
            // opportunity.
            if((histories != null) && (histories.Count > 0))
            {
                return null;
            }


            // Delegates to NewHistory with the contact wrapped in a one-item ContactList; company,
            // group and opportunity lists are passed as null.
            return NewHistory(_HistoryType, _StartTime, _DurationMinutes, _Regarding, _Details, _IsPrivate, _AttachmentFilename, _AttachAsShortcut, actfwk.Contacts.GetContactAsContactList(_Contact), null, null, null, _RecordManagerID);
        }
        #endregion

        #region GetHistory
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetHistory(Activity _Activity)
        {
            // The explicit cast throws InvalidCastException if the framework hands back something
            // other than a HistoryList.
            return (HistoryList)actfwk.Histories.GetHistories(_Activity);
        }
        #endregion

        #region GetContactHistories
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetContactHistories(Contact _Contact, List<HistoryType> _Historytypes = null, String _Regarding = null, DateTime? _FromDate = null, DateTime? _ToDate = null)
        {
            // Results are requested newest first by history date/time; the document lookups below
            // return the first match in this order.
            HistorySortCriteria[] sortCriterias = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), ListSortDirection.Descending)
            };

            // Top-level filters handed to the framework; each optional argument adds at most one
            // entry.
            List<IFilterCriteria> filters = new List<IFilterCriteria>();
            // Holds one criterion per requested type, later joined with OR.
            List<IFilterCriteria> typeFilters = new List<IFilterCriteria>();

            // A null or empty type list adds no type filter, so histories of every type are
            // returned.
            if (_Historytypes != null && _Historytypes.Count > 0)
            {
                foreach (HistoryType t in _Historytypes)
                {
                    // Each type becomes its own single-value IN criterion, e.g. IDs 5 and 7 give
                    // (type in {5}) OR (type in {7}).
                    typeFilters.Add(new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_TYPE_ID_T), new int[] { t.HistoryTypeId }));
                }
            }

            if (typeFilters.Count > 0)
            {
                // Grouping the type criteria in one OR clause lets a history match any listed
                // type, not all of them.
                filters.Add(new FilterClause(typeFilters.ToArray(), FilterClause.LogicalConnector.OR));
            }

            // Null skips the regarding filter, but an empty string still filters, matching only
            // histories whose regarding equals the empty string exactly.
            if (_Regarding != null)
            {
                filters.Add(new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_REGARDING_T), ComparisonFilterCriteria.Operation.Equal, _Regarding));
            }

            // The date range is applied only when both bounds are given; a single bound on its own
            // is ignored.
            if (_FromDate.HasValue && _ToDate.HasValue)
            {
                filters.Add(new DateFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), _FromDate.Value, _ToDate.Value));
            }

            // Queries by contact with the sort and all collected filters; with no filters every
            // history of the contact comes back.
            return (HistoryList)actfwk.Histories.GetHistories(sortCriterias, _Contact, filters.ToArray(), false);
        }
        #endregion

        #region GetCompanyHistories
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetCompanyHistories(Company _Company, Act.Framework.ComponentModel.AggregationType _AggregationsType, List<HistoryType> _Historytypes = null, String _Regarding = null, DateTime? _FromDate = null, DateTime? _ToDate = null)
        {
            // Same newest-first order as the contact query.
            HistorySortCriteria[] sortCriterias = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), ListSortDirection.Descending)
            };

            // Unlike the contact query, all filtering lives inside this check: with no history
            // types the method returns null without querying, and regarding or date arguments
            // alone are never applied.
            if (_Historytypes != null && _Historytypes.Count > 0)
            {
                List<IFilterCriteria> filters = new List<IFilterCriteria>();
                List<IFilterCriteria> typeFilters = new List<IFilterCriteria>();

                //Add type filter to set filter
                foreach (HistoryType t in _Historytypes)
                {
                    //Add history type filter
                    typeFilters.Add(new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_TYPE_ID_T), new int[] { t.HistoryTypeId }));
                }

                // Reached with a non-empty type list, so the OR clause is built here.
                if (typeFilters.Count > 0)
                {
                    filters.Add(new FilterClause(typeFilters.ToArray(), FilterClause.LogicalConnector.OR));
                }

                // Null skips the regarding filter; any other string, including empty, must match
                // exactly.
                if (_Regarding != null)
                {
                    filters.Add(new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_REGARDING_T), ComparisonFilterCriteria.Operation.Equal, _Regarding));
                }

                // Both bounds are required for the date filter, as in the contact query.
                if (_FromDate.HasValue && _ToDate.HasValue)
                {
                    filters.Add(new DateFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), _FromDate.Value, _ToDate.Value));
                }

                // Passes the caller's aggregation type to the company overload, which decides what
                // the histories are gathered from.
                return (HistoryList)actfwk.Histories.GetHistories(sortCriterias, _Company, _AggregationsType, filters.ToArray(), false);
            }

            // Null rather than an empty list signals that no type was requested.
            return null;
        }
        #endregion

        #region GetGroupHistories
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetGroupHistories(Group _Group, Act.Framework.ComponentModel.AggregationType _AggregationsType, List<HistoryType> _Historytypes = null, String _Regarding = null, DateTime? _FromDate = null, DateTime? _ToDate = null)
        {
            // Newest-first sort, shared by all query methods here.
            HistorySortCriteria[] sortCriterias = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), ListSortDirection.Descending)
            };

            // As with companies, a missing or empty type list returns null and skips the regarding
            // and date filters too.
            if (_Historytypes != null && _Historytypes.Count > 0)
            {
                List<IFilterCriteria> filters = new List<IFilterCriteria>();
                List<IFilterCriteria> typeFilters = new List<IFilterCriteria>();

                //Add type filter to set filter
                foreach (HistoryType t in _Historytypes)
                {
                    //Add history type filter
                    typeFilters.Add(new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_TYPE_ID_T), new int[] { t.HistoryTypeId }));
                }

                // Joins the per-type criteria so any listed type matches.
                if (typeFilters.Count > 0)
                {
                    filters.Add(new FilterClause(typeFilters.ToArray(), FilterClause.LogicalConnector.OR));
                }

                // Exact regarding match when a string is given.
                if (_Regarding != null)
                {
                    filters.Add(new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_REGARDING_T), ComparisonFilterCriteria.Operation.Equal, _Regarding));
                }

                // The date filter needs both bounds.
                if (_FromDate.HasValue && _ToDate.HasValue)
                {
                    filters.Add(new DateFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), _FromDate.Value, _ToDate.Value));
                }

                // Group overload with the caller's aggregation type.
                return (HistoryList)actfwk.Histories.GetHistories(sortCriterias, _Group, _AggregationsType, filters.ToArray(), false);
            }

            // Null means no types were requested, not that no histories exist.
            return null;
        }
        #endregion

        #region GetOpportunityHistories
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetOpportunityHistories(Opportunity _Opportunity, Act.Framework.ComponentModel.AggregationType _AggregationsType, List<HistoryType> _Historytypes = null, String _Regarding = null, DateTime? _FromDate = null, DateTime? _ToDate = null)
        {
            // Newest-first sort on history date/time.
            HistorySortCriteria[] sortCriterias = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), ListSortDirection.Descending)
            };

            // Declared outside the type check, so regarding and date filters still apply when no
            // types are given, matching the contact query rather than the company and group ones.
            List<IFilterCriteria> filters = new List<IFilterCriteria>();

            // Without types no type clause is added and all history types qualify.
            if (_Historytypes != null && _Historytypes.Count > 0)
            {

                List<IFilterCriteria> typeFilters = new List<IFilterCriteria>();

                //Add type filter to set filter
                foreach (HistoryType t in _Historytypes)
                {
                    //Add history type filter
                    typeFilters.Add(new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_TYPE_ID_T), new int[] { t.HistoryTypeId }));
                }

                // Joins the per-type criteria with OR so a history may match any listed type.
                if (typeFilters.Count > 0)
                {
                    filters.Add(new FilterClause(typeFilters.ToArray(), FilterClause.LogicalConnector.OR));
                }
            }

            // Null skips the regarding filter; an empty string filters for an empty regarding.
            if (_Regarding != null)
            {
                filters.Add(new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_REGARDING_T), ComparisonFilterCriteria.Operation.Equal, _Regarding));
            }

            // The date range is used only when both ends are present.
            if (_FromDate.HasValue && _ToDate.HasValue)
            {
                filters.Add(new DateFilterCriteria(new HistoryFieldDescriptor(HistoryField.HISTORY_DATETIME_T), _FromDate.Value, _ToDate.Value));
            }

            // Uses the opportunity overload that takes sort, record and filters.
            return (HistoryList)actfwk.Histories.GetHistories(sortCriterias, _Opportunity, filters.ToArray(), false);
        }
        #endregion

        #region getHistory_ByID
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History getHistory_ByID(Guid _HistoryID)
        {
            // Calls the manager's method named "GetHistory" by name through the Reflection helper
            // with the ID as its only argument; the as-cast yields null when the result is not a
            // History.
            return Reflection.invokeMethod(act.actfwk.Histories, "GetHistory", new object[] { _HistoryID }) as History;
        }
        #endregion

        #region isStandardOpportunityHistory
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isStandardOpportunityHistory(History history)
        {
            // Short-circuit OR of three tests: true for type IDs 57, 58, 60, 66, 61 or 59, or for
            // ID 3 when the history has at least one linked opportunity.
            return isOpportunityStatusChange(history) || isOpportunityStageChangeOrNewOpportunity(history) || isOpportunityFieldChange(history);
        }
        #endregion

        #region isOpportunityFieldChange
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isOpportunityFieldChange(History _History)
        {
            // Type ID 3 alone is not enough; the history must also carry a non-empty opportunity
            // list, and the null check runs first so Count is never read on null.
            return _History.OpportunityList != null && _History.OpportunityList.Count > 0 && _History.HistoryTypeID == 3;
        }
        #endregion

        #region isOpportunityStageChangeOrNewOpportunity
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isOpportunityStageChangeOrNewOpportunity(History _History)
        {
            // True for exactly the two IDs that isOpportunityStageChange and isNewOpportunity test
            // separately.
            return (_History.HistoryTypeID == 61) || (_History.HistoryTypeID == 59);
        }
        #endregion

        #region isOpportunityStageChange
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isOpportunityStageChange(History _History)
        {
            // Single-ID test; a subset of the previous method.
            return _History.HistoryTypeID == 61;
        }
        #endregion

        #region isOpportunityStatusChange
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isOpportunityStatusChange(History _History)
        {
            // Four accepted IDs; ID 59 is excluded here but included in the next method.
            return ((_History.HistoryTypeID == 57) || (_History.HistoryTypeID == 58) || (_History.HistoryTypeID == 60) || (_History.HistoryTypeID == 66));
        }
        #endregion

        #region isOpportunityStatusChangeOrNewOpportunity
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isOpportunityStatusChangeOrNewOpportunity(History _History)
        {
            // The union of isOpportunityStatusChange's four IDs and isNewOpportunity's ID 59.
            return ((_History.HistoryTypeID == 57) || (_History.HistoryTypeID == 58) || (_History.HistoryTypeID == 60) || (_History.HistoryTypeID == 66) || (_History.HistoryTypeID == 59));
        }
        #endregion

        #region isNewOpportunity
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isNewOpportunity(History _History)
        {
            // Matches only ID 59.
            return _History.HistoryTypeID == 59;
        }
        #endregion

        #region isAccessChanged
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool isAccessChanged(History _History)
        {
            // Matches only ID 18.
            return _History.HistoryTypeID == 18;
        }
        #endregion

        #region GetHistoryType
        /// <summary>
        /// Retrive a HistoryType instance based from result-like string provided
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryType GetHistoryType(string _HistoryResult)
        {
            // Casts the framework's manager to HistoryManager to reach the overload that takes a
            // string; the cast throws if the manager is another type. All the "Document Attached"
            // lookups in this class resolve their type through this method.
            return ((HistoryManager)this.actfwk.Histories).GetHistoryType(_HistoryResult);
        }
        #endregion

        #region GetHistoryType_Mobile
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryType GetHistoryType(ActivityType _ActivityType, string _Result)
        {
            // Collects the history types offered for the given activity type; the candidates come
            // only from this list.
            HistoryType[] historyTypes = ((HistoryManager)actfwk.Histories).GetHistoryTypes(_ActivityType, true, false);
            // Stays null when no candidate name matches.
            HistoryType retHistoryType = null;
            for(int i=0; i < historyTypes.Length; i++)
            {
                HistoryType ht = historyTypes[i];

                // The comparison lowercases both sides, so it ignores case, e.g. "ABC" matches
                // "abc"; the first match in the array wins.
                if (ht.Name.ToLower() == _Result.ToLower())
                {
                    retHistoryType = ht;
                    // Stops at the first hit, so later types with the same name are never
                    // returned.
                    break;
                }
            }

            // Null tells the caller that the activity type has no history type with that name.
            return retHistoryType;
        }
        #endregion

        #region GetDefaultHistoryType / GetCompletedHistoryType / GetHistoryType / GetNotCompletedHistoryType
        /// <summary>
        /// Retrives the default HistoryType designated for that Activity Type.
        /// </summary>
        /// <param name="_StandardType">Standard activity type</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryType GetDefaultHistoryType(StandardActivityType _StandardType)
        {
            // Converts the standard activity type to an ActivityType and delegates; a null result
            // from GetActivityType makes the overload return null.
            return GetDefaultHistoryType(actfwk.Activities.GetActivityType(_StandardType));
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryType GetDefaultHistoryType(ActivityType _ActivityType)
        {
            // Returned unchanged when the activity type is null or none of its history types is
            // flagged as default.
            HistoryType retHistoryType = null;

            // Null guard, so a missing activity type yields null instead of a failed lookup.
            if (_ActivityType != null)
            {
                HistoryType[] historyTypes = actfwk.Histories.GetHistoryTypes(_ActivityType, true);
                for (int i = 0; i < historyTypes.Length; i++)
                {
                    HistoryType ht = historyTypes[i];

                    // Takes the first history type flagged IsDefault; any later flagged ones are
                    // ignored.
                    if (ht.IsDefault)
                    {
                        retHistoryType = ht;
                        break;
                    }
                }
            }

            return retHistoryType;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryType GetCompletedHistoryType(ActivityType _ActivityType)
        {
            // Null result when nothing matches or the activity type is null.
            HistoryType retHistoryType = null;

            HistoryType[] historyTypes;
            // Without an activity type the lookup is skipped.
            if(_ActivityType != null)
            {
                // Reads the framework through the act property rather than the cached field; both
                // point to the same object unless the library changed its own reference.
                historyTypes = (HistoryType[])act.actfwk.Histories.GetHistoryTypes(_ActivityType, true);
                for(int i=0; i < historyTypes.Length; i++)
                {
                    HistoryType ht = historyTypes[i];

                    // Takes the first history type whose clear type is Completed.
                    if (ht.ClearType == HistoryClearType.Completed)
                    {
                        retHistoryType = ht;
                        break;
                    }
                }
            }

            return retHistoryType;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryType GetNotCompletedHistoryType(ActivityType _ActivityType)
        {
            // Null result when nothing matches or the activity type is null.
            HistoryType retHistoryType = null;

            HistoryType[] historyTypes;
            // Without an activity type the lookup is skipped.
            if(_ActivityType != null)
            {
                // Same candidate list as GetCompletedHistoryType.
                historyTypes = (HistoryType[])actfwk.Histories.GetHistoryTypes(_ActivityType, true);
                for(int i=0; i < historyTypes.Length; i++)
                {
                    HistoryType ht = historyTypes[i];

                    // Takes the first history type whose clear type is NotCompleted.
                    if (ht.ClearType == HistoryClearType.NotCompleted)
                    {
                        retHistoryType = ht;
                        break;
                    }
                }
            }

            return retHistoryType;
        }
        #endregion

        #region GetLibraryDocument
        /// <summary>
        /// Retrieves a document from Document Library in Act! based from name of the file. Uses the default "Document Attached" history type
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History GetLibraryDocument(Contact _Contact, string _Filename, bool endsWith = false, bool contains = false)
        {
           HistoryList histories = null;
           // Every "Document Attached" history of the contact, newest first, with no regarding or
           // date limits.
           histories = GetContactHistories(_Contact, new List<HistoryType>() { GetHistoryType("Document Attached") });
           // With no such histories the method falls through to null.
           if ((histories != null) && (histories.Count > 0))
           {
                // Only the file name is compared, e.g. C:\in\Report.pdf becomes Report.pdf.
                String filename = Path.GetFileName(_Filename);

                foreach (History history in histories)
                {
                    // Histories without an attachment or with a blank display name are skipped
                    // before any string test.
                    if (history.HasAttachment && !String.IsNullOrWhiteSpace(history.AttachmentDisplayName))
                    {
                        // First tier: exact, case-sensitive equality with the display name.
                        if (history.AttachmentDisplayName == filename)
                            return history;
                        else
                        {
                            // Second tier, only when endsWith is set: a case-sensitive suffix
                            // test, e.g. "Old Report.pdf" ends with "Report.pdf".
                            if (endsWith && history.AttachmentDisplayName.EndsWith(filename))
                            {
                                return history;
                            }
                            else
                            {
                                bool isFilenameMatch;
                                // Third tier, only when contains is set: case-insensitive; the
                                // display name must contain the name without its extension and end
                                // with the extension, e.g. "report_v2.pdf" matches Report.pdf.
                                if (contains)
                                {
                                    String filenameOnly = Path.GetFileNameWithoutExtension(_Filename).ToLower();
                                    String filenameExtension = Path.GetExtension(_Filename).ToLower();

                                    String docName = history.AttachmentDisplayName.ToLower();
                                    isFilenameMatch = docName.Contains(filenameOnly) && docName.EndsWith(filenameExtension);
                                }
                                else
                                {
                                    // With contains off, only the first two tiers can match.
                                    isFilenameMatch = false;
                                }

                                // The three tiers are tried for each history in turn, so an older
                                // exact match loses to a newer looser one.
                                if (isFilenameMatch)
                                {
                                    return history;
                                }
                            }
                        }
                    }
                }
           }

           // Null when no history passes any enabled tier.
           return null;
        }

        /// <summary>
        /// Retrieves a document from Document Library in Act! based from name of the file. Uses the default "Document Attached" history type
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History GetLibraryDocument(Group _Group, string _Filename, bool endsWith = false, bool contains = false)
        {
            // Filled from the group query below.
            HistoryList histories = null;

            // Always uses PrimaryEntity aggregation; the type list is non-empty, so
            // GetGroupHistories runs the query instead of returning null.
            histories = GetGroupHistories(_Group, Act.Framework.ComponentModel.AggregationType.PrimaryEntity, new List<HistoryType>() { GetHistoryType("Document Attached") });

            // Null or empty results give null.
            if ((histories != null) && (histories.Count > 0))
            {
                // Path stripped before comparing, so only the bare name counts.
                string filenameOnly = Path.GetFileName(_Filename);

                foreach (History history in histories)
                {
                    // Skips histories with no attachment or a blank display name.
                    if (history.HasAttachment && !String.IsNullOrWhiteSpace(history.AttachmentDisplayName))
                    {
                        // Exact, case-sensitive display-name match first.
                        if (history.AttachmentDisplayName == filenameOnly)
                        {
                            return history;
                        }
                        else if (endsWith && history.AttachmentDisplayName.EndsWith(filenameOnly))
                        {
                            // Case-sensitive suffix match when endsWith is set.
                            return history;
                        }
                        else if (contains)
                        {
                            // Case-insensitive: the name without extension must appear in the
                            // display name.
                            String filenameNoExtLower = Path.GetFileNameWithoutExtension(_Filename).ToLower();
                            String filenameExtensionNoExtLower = Path.GetExtension(_Filename).ToLower();

                            // Lowercased once so both tests ignore case.
                            String attachmentDisplayName = history.AttachmentDisplayName.ToLower();

                            // The display name must also end with the lowercased extension, e.g.
                            // "plan final.docx" matches Plan.docx.
                            if (attachmentDisplayName.Contains(filenameNoExtLower)
                                && attachmentDisplayName.EndsWith(filenameExtensionNoExtLower))
                            {
                                // First history passing a tier for its own entry is returned, in
                                // newest-first order.
                                return history;
                            }
                        }

                    }
                }
            }

            // No matching document.
            return null;
        }

        /// <summary>
        /// Retrieves a document from Document Library in Act! based from name of the file. Uses the default "Document Attached" history type
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History GetLibraryDocument(Opportunity _Opportunity, string _Filename, Act.Framework.ComponentModel.AggregationType _AggregationType = Act.Framework.ComponentModel.AggregationType.PrimaryEntity)
        {
            // Query by opportunity restricted to the "Document Attached" type.
            HistoryList histories = GetOpportunityHistories(_Opportunity, _AggregationType, new List<HistoryType>() { GetHistoryType("Document Attached") });

            // Null or empty results give null.
            if ((histories != null) && (histories.Count > 0))
            {
                foreach (History h in histories)
                {
                    // Only histories that carry an attachment are compared.
                    bool hasAttachment = h.HasAttachment;
                    if (hasAttachment)
                    {
                        // Compares AttachmentFileName, not the display name, against _Filename
                        // exactly as given, path included and case-sensitive; no suffix or
                        // contains modes exist here.
                        if (h.AttachmentFileName == _Filename)
                            return h;
                    }
                }
            }

            // No exact match.
            return null;
        }
        
        /// <summary>
        /// Retrieves documents from a Contact
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetLibraryDocuments(Contact _Contact)
        {
            // Every "Document Attached" history of the contact, newest first.
            return GetContactHistories(_Contact, new List<HistoryType>() { GetHistoryType("Document Attached") });
        }

        /// <summary>
        /// Retrieves documents from a Company
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetLibraryDocuments(Company _Group, Act.Framework.ComponentModel.AggregationType _AggregationType = Act.Framework.ComponentModel.AggregationType.PrimaryEntity)
        {
            // Company documents at the chosen aggregation; the type list is non-empty, so a list
            // is returned rather than null.
            return GetCompanyHistories(_Group, _AggregationType, new List<HistoryType>() { GetHistoryType("Document Attached") });
        }

        /// <summary>
        /// Retrieves documents from a Group
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetLibraryDocuments(Group _Group, Act.Framework.ComponentModel.AggregationType _AggregationType = Act.Framework.ComponentModel.AggregationType.PrimaryEntity)
        {
            // Group documents at the chosen aggregation, never short-circuited to null by the type
            // check.
            return GetGroupHistories(_Group, _AggregationType, new List<HistoryType>() { GetHistoryType("Document Attached") });
        }

        /// <summary>
        /// Retrieves documents from an Opportunity
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public HistoryList GetLibraryDocuments(Opportunity _Opportunity, Act.Framework.ComponentModel.AggregationType _AggregationType = Act.Framework.ComponentModel.AggregationType.PrimaryEntity)
        {
            // Opportunity documents; the type list is always non-empty.
            return GetOpportunityHistories(_Opportunity, _AggregationType, new List<HistoryType>() { GetHistoryType("Document Attached") });
        }
        #endregion

        #region NewLibraryDocument
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History NewLibraryDocument(Contact _Contact, Company _Company, Group _Group, Opportunity _Opportunity, String _AttachmentFilename, bool _AttachAsShortcut, bool _DeleteFileAfterwards = false, string regarding = "")
        {
            // Each non-null record is wrapped into a one-item list and linked; the history starts
            // now with zero duration, empty details, not private and the current user as record
            // manager. NewHistory throws if the file is missing, and then nothing is deleted.
            History newHistory = NewHistory(GetHistoryType("Document Attached"), DateTime.Now, 0, regarding, string.Empty, false, _AttachmentFilename, _AttachAsShortcut, _Contact != null ? actfwk.Contacts.GetContactAsContactList(_Contact) : null, _Company != null ? actfwk.Companies.GetCompanyAsCompanyList(_Company) : null, _Group != null ? actfwk.Groups.GetGroupAsGroupList(_Group) : null, _Opportunity != null ? actfwk.Opportunities.GetOpportunityAsOpportunityList(_Opportunity) : null, null);

            // Deletion happens only after NewHistory returned, so only after the history has been
            // saved.
            if (_DeleteFileAfterwards)
            {
                // Only a full attachment lets the source file be removed; shortcut attachments
                // never delete it.
                if (!_AttachAsShortcut)
                {
                    // A failed delete is swallowed and the saved history is still returned.
                    try
                    {
                        File.Delete(_AttachmentFilename);
                    }
                    catch
                    {
                        //Not much to do here
                    }
                }
            }

            // The saved history, whether or not deletion succeeded.
            return newHistory;
        }
        #endregion


        #region NewLibraryDocument
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History NewLibraryDocument(MutableEntity entity, String attachmentFilename, bool attachAsShortcut = false, bool deleteFileAfterAttaching = false)
        {
            // Null when no entity is given.
            History newHistory;
            // A null entity creates nothing and returns null.
            if (entity != null)
            {
                // Each runtime type check fills at most one link list; an entity that is none of
                // the four types still gets a history, linked to no record. The regarding is
                // always empty here.
                newHistory = NewHistory(
                    GetHistoryType("Document Attached"), 
                    DateTime.Now, 
                    0, 
                    string.Empty, 
                    string.Empty, 
                    false, 
                    attachmentFilename, 
                    attachAsShortcut, 
                    entity is Contact ? actfwk.Contacts.GetContactAsContactList(entity as Contact) : null, 
                    entity is Company ? actfwk.Companies.GetCompanyAsCompanyList(entity as Company) : null, 
                    entity is Group ? actfwk.Groups.GetGroupAsGroupList(entity as Group) : null, 
                    entity is Opportunity ? actfwk.Opportunities.GetOpportunityAsOpportunityList(entity as Opportunity) : null, 
                    null);

                // Deletion runs only after the history is saved.
                if (deleteFileAfterAttaching)
                {
                    // Only a full attachment lets the source file be removed; shortcut attachments
                    // never delete it.
                    if (!attachAsShortcut)
                    {
                        // Delete failures are ignored.
                        try
                        {
                            File.Delete(attachmentFilename);
                        }
                        catch
                        {
                            //Not much to do here
                        }
                    }
                }
            }
            else
            {
                // Null entity, so no history is created.
                newHistory = null;
            }

            // The saved history, or null for a null entity.
            return newHistory;
        }
        #endregion
        
        #region NewLibraryDocument
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public History NewLibraryDocument(MutableEntityList entities, String attachmentFilename, bool attachAsShortcut = false, bool deleteFileAfterAttaching = false)
        {
            // Null when no list is given.
            History newHistory;
            // A null list creates nothing and returns null.
            if (entities != null)
            {
                // The list is passed through in the slot matching its runtime type; a list of
                // another kind gives a history with no linked records.
                newHistory = NewHistory(
                    GetHistoryType("Document Attached"), 
                    DateTime.Now, 
                    0, 
                    string.Empty, 
                    string.Empty, 
                    false, 
                    attachmentFilename,
                    attachAsShortcut, 
                    entities is ContactList ? (ContactList)entities : null, 
                    entities is CompanyList ? (CompanyList)entities : null,
                    entities is GroupList ? (GroupList)entities : null, 
                    entities is OpportunityList ? (OpportunityList)entities : null,
                    null);

                // Deletion runs only after the history is saved.
                if (deleteFileAfterAttaching)
                {
                    // Only a full attachment lets the source file be removed; shortcut attachments
                    // never delete it.
                    if (!attachAsShortcut)
                    {
                        // Delete failures are ignored.
                        try
                        {
                            File.Delete(attachmentFilename);
                        }
                        catch
                        {
                            //Not much to do here
                        }
                    }
                }
            }
            else
            {
                // Null list, so no history is created.
                newHistory = null;
            }

            // The saved history, or null for a null list.
            return newHistory;
        }
        #endregion

        #region GetField_String
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public String GetField_String(History history, String fieldName)
        {
            // The empty string is the result for any unrecognised field name.
            String ret = String.Empty;

            DateTime dt;

            // Matches fieldName against the Corrections constants by exact, case-sensitive string
            // comparison.
            switch (fieldName)
            {
                case Corrections._HistoryAll_HistoryType:
                    {
                        // This field gives the activity type's name, while the next case gives the
                        // history type's own name.
                        ret = history.HistoryType.ActivityTypeName;
                        break;
                    }
                case Corrections._History_HistoryType:
                    {
                        ret = history.HistoryType.Name;
                        break;
                    }
                case Corrections._History_StartTime:
                    {
                        dt = history.StartTime;
                        // Time-only text in the current culture's short time format.
                        ret = dt.ToShortTimeString();
                        break;
                    }
                case Corrections._History_EndTime:
                    {
                        dt = history.EndTime;
                        ret = dt.ToShortTimeString();
                        break;
                    }
                case Corrections._History_Duration:
                    {
                        // Returned as the framework's own duration string, with no formatting
                        // here.
                        ret = history.Duration;
                        break;
                    }
                case Corrections._History_StartDate:
                    {
                        dt = history.StartTime;
                        // Date-only text in the current culture's short date format; the EndDate
                        // case below does the same.
                        ret = dt.ToShortDateString();
                        break;
                    }
                case Corrections._History_EndDate:
                    {
                        dt = history.EndTime;
                        ret = dt.ToShortDateString();
                        break;
                    }
                case Corrections._History_Regarding:
                    {
                        ret = history.Regarding;
                        break;
                    }
                case Corrections._History_Notes:
                    {
                        // The notes field maps to the history's Details.
                        ret = history.Details;
                        break;
                    }
                case Corrections._HistoryAll_CreateDate:
                    {
                        dt = history.CreateDate;
                        // Create and edit dates are rendered date-only, dropping their time.
                        ret = dt.ToShortDateString();
                        break;
                    }
                case Corrections._HistoryAll_EditDate:
                    {
                        dt = history.EditDate;
                        ret = dt.ToShortDateString();
                        break;
                    }
                case Corrections._History_RecordManager:
                    {
                        // The record manager's user name, not its ID.
                        ret = history.ManageUserName;
                        break;
                    }
                default:
                    {
                        // Unknown names fall through to the empty string, with no exception.
                        ret = String.Empty;
                        break;
                    }
            }

            // Always a string; the value depends only on the matched case.
            return ret;
        }
        #endregion
    }
}
