/*
 * Creates, looks up and classifies history records through the Act framework's history API. Every
 * creation path ends in a CreateHistory call whose end time is the start time plus a number of
 * minutes. When a file name is given, a file or shortcut attachment is built through
 * SupplementalFileManager and set on the history, and Update is called to save each round of
 * changes. Lookup methods share one newest-first sort on CreateDate and add history-type,
 * Regarding and day filters. The library-document helpers combine these lookups with the
 * "Document" history type. The classifier methods only compare HistoryTypeID with fixed numbers.
 */
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.SupplementalFiles;
using Act.Shared.Collections;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    public class ActClass_Histories
    {
        /// <summary>
        /// Source of the framework and application handles; getHistory_ByID and the opportunity
        /// overload of new_History read Framework from it again at call time instead of using the
        /// cached field.
        /// </summary>
        private ActClass2 actClass;

        /// <summary>
        /// Cached from actClass.Framework once, in the constructor. If ActClass2 later exposes a
        /// different framework, methods using this field will not see it.
        /// </summary>
        private ActFramework actFramework;

        private Act.UI.ActApplication actApplication;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActClass_Histories(ActClass2 _ActClass2)
        {
            this.actClass = _ActClass2;
            this.actFramework = this.actClass.Framework;
            this.actApplication = this.actClass.actapp;
        }

        /// <summary>
        /// Builds a history for an opportunity, linking every contact the opportunity returns plus
        /// the opportunity itself. The current user is the creator and _RecordManger is the
        /// manager, both set at creation. The end time is _DateTime plus _DurationMinutes: 90
        /// minutes from 09:00 gives 10:30, and 0 gives an end equal to the start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History(Act.Framework.Opportunities.Opportunity _Opportunity, HistoryType _HistoryType, System.DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut, Act.Framework.Users.User _RecordManger)
        {
            History history = this.actFramework.Histories.CreateHistory(_Opportunity.GetContacts(null), null, null, this.actClass.Framework.Opportunities.GetOpportunityAsOpportunityList(_Opportunity), Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(System.Convert.ToDouble(_DurationMinutes)), _Regarding, _Details, null, this.actClass.Framework.CurrentUser.ID, _RecordManger.ID);
            // Saved before any attachment work, so if building the attachment throws, the history
            // already exists without one.
            history.Update();
            if (!string.IsNullOrEmpty(_AttachmentFilename))
            {
                FileInfo fileInfo = new FileInfo(_AttachmentFilename);
                Attachment attachment;
                if (_AttachAsShortcut)
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                else
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                history.Attachment = attachment;
                // A second Update is needed because the attachment is set after the first save.
                history.Update();
            }
            return history;
        }

        /// <summary>
        /// Creates at most one history per contact, Regarding text, type and calendar day, and
        /// returns null when a match already exists, so callers must check for null. The day window
        /// is taken from _DateTime but tested against the stored CreateDate field. A null
        /// _HistoryType makes getHistories return null, which counts as no match, so a history is
        /// still created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History_One_Per_Day(Act.Framework.Contacts.Contact _Contact, HistoryType _HistoryType, System.DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut, Act.Framework.Users.User _RecordManger)
        {
            HistoryList histories = this.getHistories(_Contact, _Regarding, _HistoryType, _DateTime);
            History history;
            if (((histories != null) && (histories.Count > 0)))
            {
                history = null;
            }
            else
            {
                history = this.actFramework.Histories.CreateHistory(_Contact, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(System.Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);
                if (!string.IsNullOrEmpty(_AttachmentFilename))
                {
                    FileInfo fileInfo = new FileInfo(_AttachmentFilename);
                    Attachment attachment;
                    if (_AttachAsShortcut)
                    {
                        attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                    }
                    else
                    {
                        attachment = this.actFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                    }
                    history.Attachment = attachment;
                    history.Update();
                }
                history.Update();
                // The manager is set only after the history has been saved once, and then it is
                // saved again; the create-time ownership arguments are not available on this
                // CreateHistory overload.
                history.ManageUserID = _RecordManger.ID;
                history.Update();
            }
            return history;
        }

        /// <summary>
        /// Contact version of the full creation path. The history is saved after the attachment
        /// step, and the manager is then assigned and saved in a separate Update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History(Act.Framework.Contacts.Contact _Contact, HistoryType _HistoryType, System.DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut, Act.Framework.Users.User _RecordManger)
        {
            History history = this.actFramework.Histories.CreateHistory(_Contact, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(System.Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);
            if (!string.IsNullOrEmpty(_AttachmentFilename))
            {
                FileInfo fileInfo = new FileInfo(_AttachmentFilename);
                Attachment attachment;
                if (_AttachAsShortcut)
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                else
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                history.Attachment = attachment;
                history.Update();
            }
            history.Update();
            history.ManageUserID = _RecordManger.ID;
            history.Update();
            return history;
        }

        /// <summary>
        /// Convenience overload with a zero duration, so the end time equals _DateTime. It
        /// delegates to the eight-argument contact overload, which never assigns a record manager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History(Act.Framework.Contacts.Contact _Contact, HistoryType _HistoryType, System.DateTime _DateTime, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut)
        {
            History history = this.new_History(_Contact, _HistoryType, _DateTime, 0M, _Regarding, _Details, _AttachmentFilename, _AttachAsShortcut);
            return history;
        }
        /// <summary>
        /// Unlike the other overloads, a null attachment result is skipped rather than assigned. A
        /// single Update at the end saves both the history and any attachment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History(Act.Framework.Contacts.Contact _Contact, HistoryType _HistoryType, System.DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut)
        {
            History history = this.actFramework.Histories.CreateHistory(_Contact, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(System.Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);
            if (!string.IsNullOrEmpty(_AttachmentFilename))
            {
                FileInfo fileInfo = new FileInfo(_AttachmentFilename);
                Attachment attachment;
                if (_AttachAsShortcut)
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                else
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                if (attachment != null)
                {
                    history.Attachment = attachment;
                }
            }
            history.Update();
            return history;
        }
        /// <summary>
        /// Same as the single-contact overload, but one history is linked to every contact in
        /// _Contacts. The attachment, when present, is saved by the one Update at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History(Act.Framework.Contacts.ContactList _Contacts, HistoryType _HistoryType, System.DateTime _DateTime, decimal _DurationMinutes, string _Regarding, string _Details, string _AttachmentFilename, bool _AttachAsShortcut)
        {
            History history = this.actFramework.Histories.CreateHistory(_Contacts, null, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(System.Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);
            if (!string.IsNullOrEmpty(_AttachmentFilename))
            {
                FileInfo fileInfo = new FileInfo(_AttachmentFilename);
                Attachment attachment;
                if (_AttachAsShortcut)
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                else
                {
                    attachment = this.actFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fileInfo.Name, false);
                }
                history.Attachment = attachment;
            }
            history.Update();
            return history;
        }

        /// <summary>
        /// Returns histories for _Contact whose type is _Historytype and whose Regarding equals
        /// _Regarding exactly, newest CreateDate first. A null _Historytype returns null instead of
        /// an unfiltered list, unlike get_Histories.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryList getHistories(Act.Framework.Contacts.Contact _Contact, string _Regarding, HistoryType _Historytype)
        {
            HistorySortCriteria[] criteria = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.CreateDate), System.ComponentModel.ListSortDirection.Descending)
            };
            HistoryList histories;
            if ((_Historytype != null))
            {
                IFilterCriteria[] filter = new IFilterCriteria[]
                {
                    new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HistoryTypeID), new int[]{_Historytype.HistoryTypeId}),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Regarding), ComparisonFilterCriteria.Operation.Equal, _Regarding)
                };
                histories = this.actFramework.Histories.GetHistories(criteria, _Contact, filter, false);
            }
            else
            {
                histories = null;
            }
            return histories;
        }

        /// <summary>
        /// Adds a CreateDate window covering the whole calendar day of _Date. For 14:30 on some
        /// day, the window runs from 00:00:00 of that day to 23:59:59, which is midnight plus one
        /// day minus one second. new_History_One_Per_Day uses this overload as its duplicate check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryList getHistories(Act.Framework.Contacts.Contact _Contact, string _Regarding, HistoryType _Historytype, System.DateTime _Date)
        {
            HistorySortCriteria[] criteria = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.CreateDate), System.ComponentModel.ListSortDirection.Descending)
            };
            HistoryList histories;
            if ((_Historytype != null))
            {
                IFilterCriteria[] filter = new IFilterCriteria[]
                {
                    new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HistoryTypeID), new int[]{_Historytype.HistoryTypeId}),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Regarding), ComparisonFilterCriteria.Operation.Equal, _Regarding),
                    new DateFilterCriteria(new HistoryFieldDescriptor(HistoryField.CreateDate), _Date.Date, _Date.Date.AddDays(1).AddSeconds(-1))
                };
                histories = this.actFramework.Histories.GetHistories(criteria, _Contact, filter, false);
            }
            else
            {
                histories = null;
            }
            return histories;
        }

        /// <summary>
        /// Type-only filter for a contact. A null type yields null, which callers such as
        /// GetLibraryDocument treat as "no histories".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryList getHistories(Act.Framework.Contacts.Contact _Contact, HistoryType _Historytype)
        {
            HistorySortCriteria[] criteria = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.CreateDate), System.ComponentModel.ListSortDirection.Descending)
            };
            HistoryList histories;
            if ((_Historytype != null))
            {
                IFilterCriteria[] filter = new IFilterCriteria[]
                {
                    new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HistoryTypeID), new int[]{_Historytype.HistoryTypeId})
                };
                histories = this.actFramework.Histories.GetHistories(criteria, _Contact, filter, false);
            }
            else
            {
                histories = null;
            }
            return histories;
        }

        /// <summary>
        /// Opportunity counterpart of the type-only lookup, with the same newest-first order and
        /// the same null result for a null type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryList getHistories(Act.Framework.Opportunities.Opportunity _Opportunity, HistoryType _Historytype)
        {
            HistorySortCriteria[] criteria = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.CreateDate), System.ComponentModel.ListSortDirection.Descending)
            };
            HistoryList histories;
            if ((_Historytype != null))
            {
                IFilterCriteria[] filter = new IFilterCriteria[]
                {
                    new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HistoryTypeID), new int[]{_Historytype.HistoryTypeId})
                };
                histories = this.actFramework.Histories.GetHistories(criteria, _Opportunity, filter, false);
            }
            else
            {
                histories = null;
            }
            return histories;
        }

        /// <summary>
        /// Fetches a history by ID through ActClass_Reflection with the method name "GetHistory".
        /// Any exception, or a result that is not a History, becomes null, so null covers both "not
        /// found" and "call failed".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History getHistory_ByID(Guid _HistoryID)
        {
            History history;
            try
            {
                history = ActClass_Reflection.invokeMethod(this.actClass.Framework.Histories, "GetHistory", new object[]{_HistoryID}) as History;
            }
            catch
            {
                history = null;
            }
            return history;
        }

        /// <summary>
        /// True when the history is a status change, a stage change or new opportunity, or a field
        /// change. The first two checks compare IDs only; isOpportunityFieldChange, which also
        /// reads OpportunityList, runs only when both of them are false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isStandardOpportunityHistory(History history)
        {
            bool flag;
            if (!this.isOpportunityStatusChange(history) && !this.isOpportunityStageChangeOrNewOpportunity(history))
            {
                flag = this.isOpportunityFieldChange(history);
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Requires a non-empty OpportunityList as well as type ID 3; a history with no opportunity
        /// list is never a field change, whatever its type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isOpportunityFieldChange(History _History)
        {
            bool flag;
            if (((_History.OpportunityList != null) && (_History.OpportunityList.Count > 0)))
            {
                flag = (_History.HistoryTypeID == 3);
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// True for type IDs 61 and 59, so it is the union of isOpportunityStageChange and
        /// isNewOpportunity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isOpportunityStageChangeOrNewOpportunity(History _History)
        {
            bool flag;
            if ((_History.HistoryTypeID != 61))
            {
                flag = (_History.HistoryTypeID == 59);
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isOpportunityStageChange(History _History)
        {
            return (_History.HistoryTypeID == 61);
        }

        /// <summary>
        /// True for type IDs 57, 58, 60 and 66. ID 59 is excluded here and added in
        /// isOpportunityStatusChangeOrNewOpportunity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isOpportunityStatusChange(History _History)
        {
            bool flag;
            if (((_History.HistoryTypeID != 57) && (_History.HistoryTypeID != 58) && (_History.HistoryTypeID != 60)))
            {
                flag = (_History.HistoryTypeID == 66);
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// True for IDs 57, 58, 59, 60 and 66, which is isOpportunityStatusChange plus
        /// isNewOpportunity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isOpportunityStatusChangeOrNewOpportunity(History _History)
        {
            bool flag;
            if ((((_History.HistoryTypeID != 57) && (_History.HistoryTypeID != 58)) && (_History.HistoryTypeID != 59) && (_History.HistoryTypeID != 60) && (_History.HistoryTypeID != 66)))
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isAccessChanged(History _History)
        {
            return (_History.HistoryTypeID == 18);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isNewOpportunity(History _History)
        {
            return (_History.HistoryTypeID == 59);
        }

        /// <summary>
        /// Looks up a history type by its name string. GetLibraryDocument and the library-document
        /// creators pass fixed names such as "Document" here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryType get_HistoryType(string _HistoryResult)
        {
            HistoryType historyType = this.actFramework.Histories.GetHistoryType(_HistoryResult);
            return historyType;
        }

        /// <summary>
        /// Returns the first history type of _ActivityType whose Name matches _Result after both
        /// are lower-cased, so "Completed" and "completed" match. Returns null if none matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryType get_HistoryType(Act.Framework.Activities.ActivityType _ActivityType, string _Result)
        {
            HistoryType[] historyTypes = this.actFramework.Histories.GetHistoryTypes(_ActivityType, true, false);
            HistoryType[] array = historyTypes;
            HistoryType result;
            for (int i = 0; i < array.Length; i++)
            {
                HistoryType historyType = array[i];
                if (historyType.Name.ToLower() == _Result.ToLower())
                {
                    result = historyType;
                    return result;
                }
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Unlike getHistories, a null _HistoryType returns all of the contact's histories instead
        /// of null. A non-null type filters by its ID, and both cases are sorted newest first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryList get_Histories(Act.Framework.Contacts.Contact _Contact, HistoryType _HistoryType)
        {
            HistorySortCriteria[] criteria = new HistorySortCriteria[]
            {
                new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.CreateDate), System.ComponentModel.ListSortDirection.Descending)
            };
            HistoryList histories;
            if (_HistoryType == null)
            {
                histories = this.actFramework.Histories.GetHistories(criteria, _Contact, false);
            }
            else
            {
                InFilterCriteria[] filter = new InFilterCriteria[]
                {
                    new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.HistoryTypeID), new int[]{_HistoryType.HistoryTypeId})
                };
                histories = this.actFramework.Histories.GetHistories(criteria, _Contact, filter, false);
            }
            return histories;
        }

        /// <summary>
        /// Resolves the standard activity type to an ActivityType and delegates; if that lookup
        /// yields null, the result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryType get_DefaultHistoryType(Act.Framework.Activities.StandardActivityType _StandardType)
        {
            HistoryType historyType = this.get_DefaultHistoryType(this.actFramework.Activities.GetActivityType(_StandardType));
            return historyType;
        }

        /// <summary>
        /// Returns the first history type flagged IsDefault for the activity type, or null when the
        /// activity type is null or has no default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryType get_DefaultHistoryType(Act.Framework.Activities.ActivityType _ActivityType)
        {
            HistoryType result;
            if (_ActivityType == null)
            {
                result = null;
            }
            else
            {
                HistoryType[] historyTypes = this.actFramework.Histories.GetHistoryTypes(_ActivityType, true);
                HistoryType[] array = historyTypes;
                for (int i = 0; i < array.Length; i++)
                {
                    HistoryType historyType = array[i];
                    if (historyType.IsDefault)
                    {
                        result = historyType;
                        return result;
                    }
                }
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Finds the contact's most recent "Document" history whose attachment display name equals
        /// the file-name part of FILENAME. For example, "C:\Docs\report.docx" matches a display
        /// name of "report.docx". Because the list is sorted newest first, the first match is the
        /// latest one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History GetLibraryDocument(Act.Framework.Contacts.Contact CONTACT, string FILENAME)
        {
            HistoryList histories = this.getHistories(CONTACT, this.get_HistoryType("Document"));
            History result;
            if (((histories != null) && (histories.Count > 0)))
            {
                // Only the file name is compared because AttachmentDisplayName is compared against
                // the name alone, not against a full path.
                string fileName = Path.GetFileName(FILENAME);
                foreach(var item in (DataList)histories)
                {
                    History history = (History)item;
                    if (history.HasAttachment)
                    {
                        if (history.AttachmentDisplayName == fileName)
                        {
                            result = history;
                            return result;
                        }
                    }
                }
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Matches the opportunity's histories of the type looked up by this name against
        /// AttachmentFileName using the full FILENAME string. The comparison is exact and
        /// case-sensitive, unlike the contact version, which compares display names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History GetLibraryDocument(Act.Framework.Opportunities.Opportunity OPPORTUNITY, string FILENAME)
        {
            HistoryList histories = this.getHistories(OPPORTUNITY, this.get_HistoryType("~Opportuntiy Document"));
            History result;
            if (((histories != null) && (histories.Count > 0)))
            {
                foreach(var item in (DataList)histories)
                {
                    History history = (History)item;
                    if (history.HasAttachment)
                    {
                        if (history.AttachmentFileName == FILENAME)
                        {
                            result = history;
                            return result;
                        }
                    }
                }
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Returns every "Document" history for the contact, newest first. The result is null if
        /// that type cannot be resolved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HistoryList GetLibraryDocuments(Act.Framework.Contacts.Contact CONTACT)
        {
            HistoryList histories = this.getHistories(CONTACT, this.get_HistoryType("Document"));
            return histories;
        }

        /// <summary>
        /// Attaches the file at FILENAME as a copy-type attachment and creates a "Document" history
        /// for whichever of contact, company, group and opportunity are non-null; each present one
        /// is wrapped in a one-item list. The start time is now, the duration is zero, and
        /// Regarding and Details are empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History New_LibraryDocument(Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Groups.Group GROUP, Act.Framework.Opportunities.Opportunity OPPORTUNITY, string FILENAME, bool OPENDOCUMENT, bool DELETEFILE_AFTERATTACHING)
        {
            FileInfo fileInfo = new FileInfo(FILENAME);
            Attachment attachment = this.actFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.History, FILENAME, fileInfo.Name, false);
            History history = this.new_History((CONTACT != null) ? this.actFramework.Contacts.GetContactAsContactList(CONTACT) : null, (COMPANY != null) ? this.actFramework.Companies.GetCompanyAsCompanyList(COMPANY) : null, (GROUP != null) ? this.actFramework.Groups.GetGroupAsGroupList(GROUP) : null, (OPPORTUNITY != null) ? this.actFramework.Opportunities.GetOpportunityAsOpportunityList(OPPORTUNITY) : null, this.get_HistoryType("Document"), System.DateTime.Now, 0.0, "", "", attachment);
            if (OPENDOCUMENT)
            {
                // Opens the history's stored attachment path, not FILENAME, so this still works
                // when the source file is deleted below.
                ActClass2.open_File_WithDefaultApplication(history.AttachmentFileName);
            }
            if (DELETEFILE_AFTERATTACHING)
            {
                // Failures to delete are swallowed, so the history is returned even if the source
                // file remains.
                try
                {
                    File.Delete(FILENAME);
                }
                catch
                {
                }
            }
            return history;
        }

        /// <summary>
        /// Same as New_LibraryDocument but links a shortcut attachment and offers no delete option,
        /// so the file at FILENAME is left in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History New_LibraryDocumentShortcut(Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Groups.Group GROUP, Act.Framework.Opportunities.Opportunity OPPORTUNITY, string FILENAME, bool OPENDOCUMENT)
        {
            FileInfo fileInfo = new FileInfo(FILENAME);
            Attachment attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, FILENAME, fileInfo.Name, false);
            History history = this.new_History((CONTACT != null) ? this.actFramework.Contacts.GetContactAsContactList(CONTACT) : null, (COMPANY != null) ? this.actFramework.Companies.GetCompanyAsCompanyList(COMPANY) : null, (GROUP != null) ? this.actFramework.Groups.GetGroupAsGroupList(GROUP) : null, (OPPORTUNITY != null) ? this.actFramework.Opportunities.GetOpportunityAsOpportunityList(OPPORTUNITY) : null, this.get_HistoryType("Document"), System.DateTime.Now, 0.0, "", "", attachment);
            if (OPENDOCUMENT)
            {
                ActClass2.open_File_WithDefaultApplication(history.AttachmentFileName);
            }
            return history;
        }

        /// <summary>
        /// List-based shortcut variant. The lists go straight to the creation call, and any of them
        /// may be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History New_LibraryDocumentShortcut(Act.Framework.Contacts.ContactList CONTACTS, Act.Framework.Companies.CompanyList COMPANIES, Act.Framework.Groups.GroupList GROUPS, Act.Framework.Opportunities.OpportunityList OPPORTUNITIES, string FILENAME, bool OPENDOCUMENT)
        {
            FileInfo fileInfo = new FileInfo(FILENAME);
            Attachment attachment = this.actFramework.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, FILENAME, fileInfo.Name, false);
            History history = this.new_History(CONTACTS, COMPANIES, GROUPS, OPPORTUNITIES, this.get_HistoryType("Document"), System.DateTime.Now, 0.0, "", "", attachment);
            if (OPENDOCUMENT)
            {
                ActClass2.open_File_WithDefaultApplication(history.AttachmentFileName);
            }
            return history;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public History New_LibraryDocument_FolderShortcut(Act.Framework.Contacts.Contact CONTACT, Act.Framework.Companies.Company COMPANY, Act.Framework.Groups.Group GROUP, Act.Framework.Opportunities.Opportunity OPPORTUNITY, string FILENAME, bool OPENDOCUMENT)
        {
            throw new Exception("TODO - Validate Folder Shortcut Functionality and upgrade");
        }

        /// <summary>
        /// Returns the text after the last backslash in FullPath, so "C:\Docs\Reports" gives
        /// "Reports". FullPath must contain a backslash; without one, LastIndexOf returns -1 and
        /// Substring throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getFolderName(string FullPath)
        {
            string text = FullPath.Substring(FullPath.LastIndexOf(@"\"));
            if (text.StartsWith(@"\"))
            {
                // The substring starts with the backslash it was split on; Replace removes it, and
                // since it is the only backslash left, nothing else changes.
                text = text.Replace(@"\", "");
            }
            // If a forward slash follows, every forward slash in the remainder is removed, so
            // "\/a/b" ends up as "ab".
            if (text.StartsWith("/"))
            {
                text = text.Replace("/", "");
            }
            return text;
        }

        /// <summary>
        /// Shared creator for the library-document methods. The current user is set as both creator
        /// and manager, and the end time is DATE plus MINUTES.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public History new_History(Act.Framework.Contacts.ContactList CONTACTS, Act.Framework.Companies.CompanyList COMPANIES, Act.Framework.Groups.GroupList GROUPS, Act.Framework.Opportunities.OpportunityList OPPORTUNITIES, HistoryType HISTORYTYPE, System.DateTime DATE, double MINUTES, string REGARDING, string DETAILS, Attachment ATTACHMENT)
        {
            // Groups are passed before companies in this call, the reverse of this method's own
            // parameter order.
            History history = this.actFramework.Histories.CreateHistory(CONTACTS, GROUPS, COMPANIES, OPPORTUNITIES, Guid.Empty, HISTORYTYPE, false, DATE, DATE.AddMinutes(MINUTES), REGARDING, DETAILS, ATTACHMENT, this.actFramework.CurrentUser.ID, this.actFramework.CurrentUser.ID);
            history.Update();
            return history;
        }
    }
}
