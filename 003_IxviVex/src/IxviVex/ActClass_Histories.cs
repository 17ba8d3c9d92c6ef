using System;
using System.Linq;
using System.Windows.Forms;

using System.ComponentModel;

using System.IO;

using Act.Framework.Activities;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.UI;
using Act.Shared.Collections;
using Act.Shared.Licensing;


namespace IxviVex
{
    public class ActClass_Histories
    {
        private ActClass2 act2;
        private ActFramework actfwk;
        private ActApplication _act;

        /// <summary>
        /// To create a new history for an opportunity record.  It takes a timestamp for the history rather than assigning the exact time the history record is created.
        /// </summary>
        /// <param name="_Opportunity">Record to attach the history to. </param>
        /// <param name="_HistoryType">History type id for the history. </param>
        /// <param name="_DateTime">Date and time to log as the history's date and time. </param>
        /// <param name="_DurationMinutes">Length of time to log. </param>
        /// <param name="_Regarding">Short description of the history. </param>
        /// <param name="_Details">Detailed description of the history. </param>
        /// <param name="_AttachmentFilename">User provided attachment, path and filename. </param>
        /// <param name="_AttachAsShortcut">Attach the document as a shortcut (when true) or attach convert to an attachment (when false). </param>
        /// <param name="_RecordManger">The record manager of the history. </param>
        public History new_History(Opportunity _Opportunity, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, String _Regarding, String _Details, String _AttachmentFilename, Boolean _AttachAsShortcut, User _RecordManger)
        {
            History bHistory;
            Attachment att;
            FileInfo fi;

            // Every contact linked to the opportunity is included, along with the opportunity
            // itself. The current user is recorded as creator and _RecordManger as manager, so
            // _RecordManger must not be null. The end time is _DateTime plus the duration; for
            // example 10:00 plus 30 minutes gives 10:30.
            bHistory = actfwk.Histories.CreateHistory(_Opportunity.GetContacts(null), null, null, act2.actfwk.Opportunities.GetOpportunityAsOpportunityList(_Opportunity), Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), _Regarding, _Details, null, act2.actfwk.CurrentUser.ID, _RecordManger.ID);

            // The history is saved once before the attachment step. If attachment creation throws,
            // for example because the file is missing, the history stays saved without an
            // attachment.
            bHistory.Update();

            if (!string.IsNullOrEmpty(_AttachmentFilename))
            {
                fi = new FileInfo(_AttachmentFilename);
                if (_AttachAsShortcut == true)
                {
                    att = (Attachment)actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                else
                {
                    att = actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                bHistory.Attachment = att;
                bHistory.Update();
            }

            return bHistory;
        }

        /// <summary>
        /// To create a new history for a contact, for a single history type ***PER DAY***.  Once this history has been added, adding something later today no longer uses this method.  
        /// </summary>
        /// <param name="_Contact">Record to attach the history to. </param>
        /// <param name="_HistoryType">History type id for the history. </param>
        /// <param name="_DateTime">Date and time to log as the history's date and time. </param>
        /// <param name="_DurationMinutes">Length of time to log. </param>
        /// <param name="_Regarding">Short description of the history. </param>
        /// <param name="_Details">Detailed description of the history. </param>
        /// <param name="_AttachmentFilename">User provided attachment, path and filename. </param>
        /// <param name="_AttachAsShortcut">Attach the document as a shortcut (when true) or attach convert to an attachment (when false). </param>
        /// <param name="_RecordManger">The record manager of the history. </param>
        public History new_History_One_Per_Day(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, String _Regarding, String _Details, String _AttachmentFilename, Boolean _AttachAsShortcut, User _RecordManger)
        {
            HistoryList bHistories;
            History bHistory = null;

            // A match needs the same type, the exact same Regarding text and the same calendar
            // day. Any difference in Regarding wording creates a second history on the same day.
            bHistories = this.getHistories(_Contact, _Regarding, _HistoryType, _DateTime);
            // When a match already exists nothing is created or changed, and the method returns
            // null rather than the existing history. Callers must treat null as "already logged
            // today", not as a failure. A null history type also makes the lookup return null,
            // which leads to the create branch.
            if (bHistories != null && bHistories.Count > 0)
            {
                
            }
            else
            {
                bHistory = actfwk.Histories.CreateHistory(_Contact, System.Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);
                if (!string.IsNullOrEmpty(_AttachmentFilename))
                {
                    FileInfo fi = new FileInfo(_AttachmentFilename);
                    Attachment att;
                    if (_AttachAsShortcut == true)
                    {
                        att = (Attachment)actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                    }
                    else
                    {
                        att = actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                    }
                    bHistory.Attachment = (Attachment)att;
                    bHistory.Update();

                }
                // The history is written before ManageUserID is set and written again afterwards.
                // With an attachment that makes three Update calls in a row. _RecordManger must
                // not be null, or the history is already saved by the time the exception is
                // thrown.
                bHistory.Update();
                bHistory.ManageUserID = _RecordManger.ID;
                bHistory.Update();
            }
            return bHistory;
        }


        /// <summary>
        /// To create a new history for a contact with a record manager.
        /// </summary>
        /// <param name="_Contact">Record to attach the history to. </param>
        /// <param name="_HistoryType">History type id for the history. </param>
        /// <param name="_DateTime">Date and time to log as the history's date and time. </param>
        /// <param name="_DurationMinutes">Length of time to log. </param>
        /// <param name="_Regarding">Short description of the history. </param>
        /// <param name="_Details">Detailed description of the history. </param>
        /// <param name="_AttachmentFilename">User provided attachment, path and filename. </param>
        /// <param name="_AttachAsShortcut">Attach the document as a shortcut (when true) or attach convert to an attachment (when false). </param>
        /// <param name="_RecordManger">The record manager of the history. </param>
        public History new_History(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, String _Regarding, String _Details, String _AttachmentFilename, Boolean _AttachAsShortcut, User _RecordManger)
        {
            History bHistory;
            Attachment att;
            FileInfo fi;

            // Created through the same call as the overload without a record manager. The manager
            // is set afterwards by assigning ManageUserID and calling Update.
            bHistory = actfwk.Histories.CreateHistory(_Contact, System.Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);

            if (!string.IsNullOrEmpty(_AttachmentFilename))
            {
                fi = new FileInfo(_AttachmentFilename);
                if (_AttachAsShortcut == true)
                {
                    att = actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                else
                {
                    att = actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                bHistory.Attachment = (Attachment)att;
                bHistory.Update();
            }

            bHistory.Update();
            bHistory.ManageUserID = _RecordManger.ID;
            bHistory.Update();

            return bHistory;
        }

        /// <summary>
        /// To create a new history for a contact without a duration.
        /// </summary>
        /// <param name="_Contact">Record to attach the history to. </param>
        /// <param name="_HistoryType">History type id for the history. </param>
        /// <param name="_DateTime">Date and time to log as the history's date and time. </param>
        /// <param name="_Regarding">Short description of the history. </param>
        /// <param name="_Details">Detailed description of the history. </param>
        /// <param name="_AttachmentFilename">User provided attachment, path and filename. </param>
        /// <param name="_AttachAsShortcut">Attach the document as a shortcut (when true) or attach convert to an attachment (when false). </param>
        public History new_History(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, String _Regarding, String _Details, String _AttachmentFilename, Boolean _AttachAsShortcut)
        {
            History bHistory;

            // Passes a duration of zero, so the start and end times are equal.
            bHistory = new_History(_Contact, _HistoryType, _DateTime, 0, _Regarding, _Details, _AttachmentFilename, _AttachAsShortcut);
            return bHistory;
        }

        /// <summary>
        /// To create a new history for a contact.
        /// </summary>
        /// <param name="_Contact">Record to attach the history to. </param>
        /// <param name="_HistoryType">History type id for the history. </param>
        /// <param name="_DateTime">Date and time to log as the history's date and time. </param>
        /// <param name="_DurationMinutes">Length of time to log. </param>
        /// <param name="_Regarding">Short description of the history. </param>
        /// <param name="_Details">Detailed description of the history. </param>
        /// <param name="_AttachmentFilename">User provided attachment, path and filename. </param>
        /// <param name="_AttachAsShortcut">Attach the document as a shortcut (when true) or attach convert to an attachment (when false). </param>
        public History new_History(Contact _Contact, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, String _Regarding, String _Details, String _AttachmentFilename, Boolean _AttachAsShortcut)
        {
            History bHistory;
            FileInfo fi;
            bool addAttachment;
            Attachment att;

            addAttachment = !string.IsNullOrEmpty(_AttachmentFilename);

            if (addAttachment == true)
            {
                bHistory = actfwk.Histories.CreateHistory(_Contact, System.Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);

                fi = new FileInfo(_AttachmentFilename);
                if (_AttachAsShortcut == true)
                {
                    att = actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                else
                {
                    att = actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }

                // Only this overload checks for a null attachment; if none is created, the history
                // is returned without one. The no-attachment branch below saves the history
                // directly.
                if (att != null)
                {
                    bHistory.Attachment = (Attachment)att;

                    bHistory.Update();
                }

                return bHistory;
            }
            else
            {
                bHistory = actfwk.Histories.CreateHistory(_Contact, System.Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);
                bHistory.Update();
                return bHistory;
            }
        }

        /// <summary>
        /// To create a new history for multiple records.
        /// </summary>        
        /// <param name="_Contacts">the basic history value for the contacts </param>
        /// <param name="_HistoryType">History type id for the history. </param>
        /// <param name="_DateTime">Date and time to log as the history's date and time. </param>
        /// <param name="_DurationMinutes">Length of time to log. </param>
        /// <param name="_Regarding">Short description of the history. </param>
        /// <param name="_Details">Detailed description of the history. </param>
        /// <param name="_AttachmentFilename">User provided attachment, path and filename. </param>
        /// <param name="_AttachAsShortcut">Attach the document as a shortcut (when true) or attach convert to an attachment (when false). </param>
        public History new_History(ContactList _Contacts, HistoryType _HistoryType, DateTime _DateTime, decimal _DurationMinutes, String _Regarding, String _Details, String _AttachmentFilename, Boolean _AttachAsShortcut)
        {
            History bHistory;
            FileInfo fi;
            Boolean addAttachment;
            Attachment att;

            // The same history is linked to every contact in the list. Null is passed for the
            // second list argument.
            bHistory = this.actfwk.Histories.CreateHistory(_Contacts, null, Guid.Empty, _HistoryType, false, _DateTime, _DateTime.AddMinutes(Convert.ToDouble(_DurationMinutes)), _Regarding, _Details);

            addAttachment = !string.IsNullOrEmpty(_AttachmentFilename);

            if (addAttachment == true)
            {
                fi = new FileInfo(_AttachmentFilename);
                if (_AttachAsShortcut == true)
                {
                    att = (Attachment)actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                else
                {
                    att = actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, _AttachmentFilename, fi.Name, false);
                }
                bHistory.Attachment = att;

                // The history is saved here with its attachment, or in the else branch without
                // one.
                bHistory.Update();
            }
            else
            {
                bHistory.Update();
            }

            return bHistory;
        }


        /// <summary>
        /// To get a history records.  _Regarding paramenter is used to get the histories only for the same Regard
        /// </summary> 
        public HistoryList getHistories(Contact _Contact, String _Regarding, HistoryType _Historytype)
        {
            HistorySortCriteria[] shcHistorySortCriteria;
            HistoryList hHistories;

            IFilterCriteria[] ifcHistoryFilterCriteria;
           
            shcHistorySortCriteria = new HistorySortCriteria[1] { 
                      new HistorySortCriteria(new HistoryFieldDescriptor( HistoryField.Date),ListSortDirection.Descending)  
                    };


            // A null type returns null instead of searching all types. Callers cannot tell "no
            // type" from "no result" except by that null.
            if( _Historytype == null ) 
            {            
                hHistories = null;
            }
            else
            {
                // Regarding is matched with EqualTo, so only histories with exactly this text are
                // returned. The results are sorted newest first.
                ifcHistoryFilterCriteria = new IFilterCriteria[2] {
                   new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), new int[] {_Historytype.HistoryTypeId}),        
                   new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Regarding), ComparisonFilterCriteria.Operation.EqualTo, _Regarding),        
                };
                hHistories = this.actfwk.Histories.GetHistories(shcHistorySortCriteria, _Contact, ifcHistoryFilterCriteria, false);
            }            
           
            return hHistories;
        }

        /// <summary>
        /// To get a history records.  _Regarding paramenter is used to get the histories only for the same Regard
        /// </summary> 
        public HistoryList getHistories(Contact _Contact, String _Regarding, HistoryType _Historytype, DateTime _Date)
        {
            HistorySortCriteria[] shcHistorySortCriteria;
            HistoryList hHistories;

            IFilterCriteria[] ifcHistoryFilterCriteria;
            
            shcHistorySortCriteria = new HistorySortCriteria[1] { 
                      new HistorySortCriteria(new HistoryFieldDescriptor( HistoryField.Date),ListSortDirection.Descending)  
                    };

            if (_Historytype != null) 
            {
                // The day window runs from midnight to 23:59:59 of the same calendar day. For a
                // value of 10:30 on one day the range is 00:00:00 to 23:59:59 of that day,
                // whatever its time part. A history stamped in the last fraction of the final
                // second falls outside the window.
                ifcHistoryFilterCriteria = new IFilterCriteria[3] {
                    new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId), new int[] { _Historytype.HistoryTypeId }),
                    new ComparisonFilterCriteria(new HistoryFieldDescriptor(HistoryField.Regarding), ComparisonFilterCriteria.Operation.EqualTo, _Regarding),        
                    new DateFilterCriteria(new HistoryFieldDescriptor(HistoryField.Date), _Date.Date, _Date.Date.AddDays(1).AddSeconds(-1))
                };
            }
            else
            {
                return null;
            }
            hHistories = this.actfwk.Histories.GetHistories(shcHistorySortCriteria, _Contact, ifcHistoryFilterCriteria, false);

            return hHistories;
        }

        /// <summary>
        /// To get a list of history records for a contact, for a specific history type.
        /// </summary>        
        /// <param name="_Contact">Contact record to get the history from</param>
        /// <param name="_Historytype">History type of the history to return</param>        
        public HistoryList getHistories(Contact _Contact, HistoryType _Historytype)
        {
            HistorySortCriteria[] shcHistorySortCriteria;

            shcHistorySortCriteria = new HistorySortCriteria[1] { 
                      new HistorySortCriteria(new HistoryFieldDescriptor( HistoryField.Date),ListSortDirection.Descending) };

            
            if (_Historytype != null) 
            {                
                return (HistoryList)this.actfwk.Histories.GetHistories(shcHistorySortCriteria, _Contact, new Act.Framework.IFilterCriteria[]{new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId),  new int[] {  _Historytype.HistoryTypeId })} , false);
            }
            else            
            {                
                return null;
            }
        }


        /// <summary>
        /// To get a history log for an opportunity.
        /// </summary>        
        public HistoryList getHistories(Opportunity _Opportunity, HistoryType _Historytype)
        {
            HistorySortCriteria[] shcHistorySortCriteria;

            shcHistorySortCriteria = new HistorySortCriteria[1] { 
                      new HistorySortCriteria(new HistoryFieldDescriptor( HistoryField.Date),ListSortDirection.Descending)  
                    };


            if (_Historytype != null) 
            {
                return this.actfwk.Histories.GetHistories(shcHistorySortCriteria, _Opportunity, new Act.Framework.IFilterCriteria[]{new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId),  new int[] {  _Historytype.HistoryTypeId })} , false);
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// To get a history records from a history ID
        /// </summary>        
        /// <param name="_HistoryID">History id of the history record to return</param>   
        public History getHistory_ByID(Guid _HistoryID)
        {
            History bHistory;
            try
            {
                // The call goes through reflection by method name. Any exception, including an
                // unknown id or a missing method, is swallowed and turned into null.
                bHistory = ActClass_Reflection.invokeMethod(this.act2.actfwk.Histories, "GetHistory", new object[] { _HistoryID }) as History;
            }
            catch
            {
                bHistory = null;
            }
            return bHistory;
        }


        /// <summary>
        /// Is the history a standard opportunity history or a custom opportunity history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isStandardOpportunityHistory(History history)
        {
            // True for the status change, new opportunity, stage change and field change codes.
            // Field change also requires the history to be linked to at least one opportunity,
            // while the other checks look at the type code alone. Passing null throws.
            if (isOpportunityStatusChange(history) == true || isOpportunityStageChangeOrNewOpportunity(history) == true || isOpportunityFieldChange(history) == true)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns true when the history is an opportunity field change history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isOpportunityFieldChange(History _History)
        {
            // Type code 3 only counts as a field change when the history has at least one linked
            // opportunity. With no opportunity list the method returns false whatever the code.
            if (_History.OpportunityList != null && _History.OpportunityList.Count > 0)
            {
                return ((_History.HistoryTypeID == 3) );
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the history is an opportunity new opportunity history or an opportunity stage change history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isOpportunityStageChangeOrNewOpportunity(History _History)
        {
            return (_History.HistoryTypeID == 61 || _History.HistoryTypeID == 59);
        }

        /// <summary>
        /// Returns true when the history is an opportunity stage change history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isOpportunityStageChange(History _History)
        {
            return (_History.HistoryTypeID == 61);
        }


        /// <summary>
        /// Returns true when the history is an opportunity status change history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isOpportunityStatusChange(History _History)
        {
            return (_History.HistoryTypeID == 60 || 
                _History.HistoryTypeID == 58 || 
                _History.HistoryTypeID == 57 || 
                _History.HistoryTypeID == 66);
 
        }


        /// <summary>
        /// Returns true when the history is an opportunity status change history or an opportunity new opportunity history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isOpportunityStatusChangeOrNewOpportunity(History _History)
        {
            // This is the status change code set plus 59 for a new opportunity. It must stay in
            // step with isOpportunityStatusChange and isNewOpportunity.
            return (_History.HistoryTypeID == 60 || _History.HistoryTypeID == 59 || 
                _History.HistoryTypeID == 58 || 
                _History.HistoryTypeID == 57 || 
                _History.HistoryTypeID == 66);
        }

        /// <summary>
        /// Returns true when the history is an opportunity access history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isAccessChanged(History _History)
        {
            return (_History.HistoryTypeID == 18);
        }

        /// <summary>
        /// Returns true when the history is an opportunity new opportunity history.
        /// </summary>
        /// <param name="history">Histoy to check</param>
        public bool isNewOpportunity(History _History)
        {
            return (
                (_History.HistoryTypeID) == 59);
        }

        /// <summary>
        /// To get a history type record from a history result (text result)
        /// </summary>        
        /// <param name="_HistoryResult">History result, normally a string that equals the name of a history type, e.g. "Task", "Call placed", "Record added", etc.</param>
        public HistoryType get_HistoryType(string _HistoryResult)
        {
            return this.actfwk.Histories.GetHistoryType(_HistoryResult);
        }

        /// <summary>
        /// Finds the closest matching history type in an activity type for a given result term.
        /// </summary>        
        /// <param name="_ActivityType">Activity type to lookup the history types in</param>
        /// <param name="_Result">Result term to search for</param>
        public HistoryType get_HistoryType(ActivityType _ActivityType, string _Result)
        {
            // The comparison ignores case through ToLower, which uses the current culture. The
            // first match in array order wins. A null _Result throws, and null is returned when no
            // name matches.
            HistoryType[] histories = this.actfwk.Histories.GetHistoryTypes(_ActivityType, true, false);
            foreach (HistoryType historyType in histories)
            {
                if (historyType.Name.ToLower() == _Result.ToLower())
                {
                    return historyType;
                }
            }            
            return null;
        }

        /// <summary>
        /// To get a history records.
        /// </summary> 
        public HistoryList get_Histories(Contact _Contact, HistoryType _HistoryType)        
        {
            HistorySortCriteria[] shcHistorySortCriteria;
            HistoryList hHistories;
            
            shcHistorySortCriteria = new HistorySortCriteria[1] { 
                      new HistorySortCriteria(new HistoryFieldDescriptor( HistoryField.Date),ListSortDirection.Descending)  
                    };

            if (_HistoryType != null) 
            {
                hHistories = this.actfwk.Histories.GetHistories(shcHistorySortCriteria, _Contact, new Act.Framework.IFilterCriteria[]{new InFilterCriteria(new HistoryFieldDescriptor(HistoryField.TypeId),  new int[] {  _HistoryType.HistoryTypeId })} , false);
            }
            else
            {
                // Unlike getHistories, a null type here returns every history of the contact
                // instead of null.
                hHistories = this.actfwk.Histories.GetHistories(shcHistorySortCriteria, _Contact, false);
            }

            return hHistories;
        }

        /// <summary>
        /// Returns the default history type for a standard activity type.
        /// </summary>        
        /// <param name="_StandardType">The standard activity type to look up</param>        
        public HistoryType get_DefaultHistoryType(StandardActivityType _StandardType)
        {
            // If the standard type yields no activity type, the overload below returns null.
            HistoryType result = this.get_DefaultHistoryType(this.actfwk.Activities.GetActivityType(_StandardType));
            return result;
        }

        /// <summary>
        /// Returns the default history type for an activity type.
        /// </summary>        
        /// <param name="_ActivityType">The activity type to look up</param>        
        public HistoryType get_DefaultHistoryType(ActivityType _ActivityType)
        {
            HistoryType[] histories;
            HistoryType result;

            if (_ActivityType == null)
            {
                return null;
            }
            else
            {
                // The first type flagged IsDefault is returned. Null is returned when none is
                // flagged or when the activity type is null.
                histories = this.actfwk.Histories.GetHistoryTypes(_ActivityType, true);

                foreach (HistoryType history in histories)
                {
                    if (history.IsDefault == true)
                    {
                        result = history;
                        return result;
                    }
                }
            }

            return null;
        }









        /// <summary>
        /// To get back an index of a library document
        /// </summary>
        /// <param name="CONTACT">The contact to check the library document for</param>
        /// <param name="FILENAME">The library file name</param>    
        public History GetLibraryDocument(Contact CONTACT, String FILENAME)
        {
            HistoryList histories;
            String filename;
            History result = null;

            // The search uses the library history type looked up by name. If that type is not
            // found, the lookup returns null and so does this method. Histories are checked newest
            // first, so the most recent match wins.
            histories = this.getHistories(CONTACT, this.get_HistoryType(HistoryXML.STRING_ID_HISTORYTYPE_LIBRARY));

            if (histories != null && histories.Count > 0)
            {
                // The path is removed and the bare file name is compared against the display name,
                // case-sensitively.
                filename = System.IO.Path.GetFileName(FILENAME);
                foreach (History history in histories)
                {
                    if (history.HasAttachment == true)
                    {
                        if (history.AttachmentDisplayName == filename)
                        {
                            result = history;
                            break;
                        }
                    }
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// To get back an index of a library document
        /// </summary>
        /// <param name="OPPORTUNITY">The opportunity to check the library document for</param>
        /// <param name="FILENAME">The library file name</param>    
        public History GetLibraryDocument(Opportunity OPPORTUNITY, String FILENAME)
        {
            HistoryList histories;
            History result = null;

            histories = this.getHistories(OPPORTUNITY, this.get_HistoryType(HistoryXML.STRING_ID_HISTORYTYPE_LIBRARY));

            if (histories != null && histories.Count > 0)
            {
                foreach (History history in histories)
                {
                    // Unlike the contact overload, this compares the full FILENAME against the
                    // stored attachment file name, path included, and case-sensitively.
                    if (history.HasAttachment == true && history.AttachmentFileName == FILENAME)
                    {
                        result = history;
                        break;
                    }
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// To get back all the library documents for a contact
        /// </summary>
        /// <param name="CONTACT">The contact to get all th library documents for</param>          
        public HistoryList GetLibraryDocuments(Contact CONTACT)
        {
            return this.getHistories(CONTACT, this.get_HistoryType(HistoryXML.STRING_ID_HISTORYTYPE_LIBRARY));
        }

        /// <summary>
        /// To create a new library document, then attach a file to it and possibly open it.
        /// </summary>
        /// <param name="CONTACT">The contact to add the library document for/to</param>
        /// <param name="COMPANY">The company to add the library document for/to</param>
        /// <param name="GROUP">The group to add the library document for/to</param>
        /// <param name="OPPORTUNITY">The opportunity to add the library document for/to</param>
        /// <param name="FILENAME">The library file name</param>
        /// <param name="OPENDOCUMENT">Open the document after attaching</param>
        /// <param name="DELETEFILE_AFTERATTACHING">Delete the file from the system after attaching.</param>
        public History New_LibraryDocument(Contact CONTACT, Company COMPANY, Group GROUP, Opportunity OPPORTUNITY, String FILENAME, Boolean OPENDOCUMENT, Boolean DELETEFILE_AFTERATTACHING)
        {
            FileInfo fi;
            Attachment attachment;
            History result;
            History history;

            fi = new FileInfo(FILENAME);
            // The file is copied in as an attachment before the history exists. If history
            // creation then fails, the attachment has still been created.
            attachment = this.actfwk.SupplementalFileManager.CreateAttachment(AttachmentMate.History, FILENAME, fi.Name, false);

            // Each single record is wrapped in a one-item list, and null stays null. The history
            // uses the current time, zero minutes, and empty Regarding and Details, under the
            // library history type.
            history = this.new_History(CONTACT != null ? this.actfwk.Contacts.GetContactAsContactList(CONTACT) : (Act.Framework.Contacts.ContactList)null, COMPANY != null ? this.actfwk.Companies.GetCompanyAsCompanyList(COMPANY) : (Act.Framework.Companies.CompanyList)null, GROUP != null ? this.actfwk.Groups.GetGroupAsGroupList(GROUP) : (Act.Framework.Groups.GroupList)null, OPPORTUNITY != null ? this.actfwk.Opportunities.GetOpportunityAsOpportunityList(OPPORTUNITY) : (Act.Framework.Opportunities.OpportunityList)null, get_HistoryType(HistoryXML.STRING_ID_HISTORYTYPE_LIBRARY), System.DateTime.Now, 0, "", "", attachment);

            if (OPENDOCUMENT == true)
            {
                // This opens the attachment file name stored on the history, not the FILENAME
                // passed in.
                ActClass2.open_File_WithDefaultApplication(history.AttachmentFileName);
            }

            if (DELETEFILE_AFTERATTACHING == true)
            {
                try
                {
                    // The delete runs only after attaching, so the history's copy remains. A
                    // failed delete is ignored, and the method still returns the history.
                    System.IO.File.Delete(FILENAME);
                }
                catch
                {
                }
            }

            result = history;
            return result;
        }

        /// <summary>
        /// To create a new library document, then attach a file to it and possibly open it.
        /// </summary>
        /// <param name="CONTACT">The contact to add the library document for/to</param>
        /// <param name="COMPANY">The company to add the library document for/to</param>
        /// <param name="GROUP">The group to add the library document for/to</param>
        /// <param name="OPPORTUNITY">The opportunity to add the library document for/to</param>
        /// <param name="FILENAME">The library file name</param>
        /// <param name="OPENDOCUMENT">Open the document after attaching</param>
        public History New_LibraryDocumentShortcut(Contact CONTACT, Company COMPANY, Group GROUP, Opportunity OPPORTUNITY, String FILENAME, Boolean OPENDOCUMENT)
        {
            FileInfo fi;
            Attachment attachment;
            History result;
            History history;

            fi = new FileInfo(FILENAME);
            // A shortcut refers to FILENAME rather than copying it, so the file must stay where it
            // is for the shortcut to open.
            attachment = this.actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, FILENAME, fi.Name, false);

            history = this.new_History(CONTACT != null ? this.actfwk.Contacts.GetContactAsContactList(CONTACT) : (Act.Framework.Contacts.ContactList)null, COMPANY != null ? this.actfwk.Companies.GetCompanyAsCompanyList(COMPANY) : (Act.Framework.Companies.CompanyList)null, GROUP != null ? this.actfwk.Groups.GetGroupAsGroupList(GROUP) : (Act.Framework.Groups.GroupList)null, OPPORTUNITY != null ? this.actfwk.Opportunities.GetOpportunityAsOpportunityList(OPPORTUNITY) : (Act.Framework.Opportunities.OpportunityList)null, get_HistoryType(HistoryXML.STRING_ID_HISTORYTYPE_LIBRARY), System.DateTime.Now, 0, "", "", attachment);

            if (OPENDOCUMENT == true)
            {
                ActClass2.open_File_WithDefaultApplication(history.AttachmentFileName);
            }

            result = history;
            return result;
        }

        /// <summary>
        /// To create a new library document, then attach a file to it and possibly open it.
        /// </summary>
        /// <param name="CONTACTS">The contacts to add the library document for/to</param>
        /// <param name="COMPANIES">The companies to add the library document for/to</param>
        /// <param name="GROUPS">The groups to add the library document for/to</param>
        /// <param name="OPPORTUNITIES">The opportunities to add the library document for/to</param>
        /// <param name="FILENAME">The library file name</param>
        /// <param name="OPENDOCUMENT">Open the document after attaching</param>
        public History New_LibraryDocumentShortcut(ContactList CONTACTS, CompanyList COMPANIES, GroupList GROUPS, OpportunityList OPPORTUNITIES, String FILENAME, Boolean OPENDOCUMENT)
        {
            FileInfo fi;
            Attachment attachment;
            History result;
            History history;

            fi = new FileInfo(FILENAME);
            attachment = this.actfwk.SupplementalFileManager.CreateShortcutAttachment(AttachmentMate.History, FILENAME, fi.Name, false);

            // The lists are passed on unchanged; each can be null to leave that kind of record
            // unlinked.
            history = this.new_History(CONTACTS, COMPANIES, GROUPS, OPPORTUNITIES, get_HistoryType(HistoryXML.STRING_ID_HISTORYTYPE_LIBRARY), System.DateTime.Now, 0, "", "", attachment);

            if (OPENDOCUMENT == true)
            {
                ActClass2.open_File_WithDefaultApplication(history.AttachmentFileName);
            }

            result = history;
            return result;
        }

        /// <summary>
        /// To create a new library document, then attach a FOLDER to it and possibly open it.
        /// </summary>
        /// <param name="CONTACT">The contact to add the library document for/to</param>
        /// <param name="COMPANY">The company to add the library document for/to</param>
        /// <param name="GROUP">The group to add the library document for/to</param>
        /// <param name="OPPORTUNITY">The opportunity to add the library document for/to</param>
        /// <param name="FILENAME">The library file name</param>
        /// <param name="OPENDOCUMENT">Open the document after attaching</param>
        public History New_LibraryDocument_FolderShortcut(Contact CONTACT, Company COMPANY, Group GROUP, Opportunity OPPORTUNITY, String FILENAME, Boolean OPENDOCUMENT)
        {
            // Calling this always throws.
            throw new Exception("Function is not implemented!");
        }


        /// <summary>
        /// When given a full path name, gets the name of the actual child folder the file is contained in.
        /// If the value is a regular filename, it is simply being stripped from it's path.
        /// </summary>
        /// <param name="FullPath">The path, path + filename, of the file to return the folder name for.</param>
        public String getFolderName(String FullPath)
        {
            String tmpFolderName;
            int separatorIndex;

            // Only a backslash counts as a separator, so a path using forward slashes comes back
            // whole. The returned name starts after the last backslash, so a trailing backslash
            // such as "C:\Docs\" gives an empty string rather than "Docs". With no backslash the
            // input is returned as it is, and a null FullPath throws.
            separatorIndex = FullPath.LastIndexOf("\\");
            if (separatorIndex >= 0)
            {
                // Substring starts at the separator itself, so "C:\Docs\a.txt" gives "\a.txt"
                // here, and the leading backslash is removed next.
                tmpFolderName = FullPath.Substring(separatorIndex);
            }
            else
            {
                tmpFolderName = FullPath;
            }

            // Replace strips every backslash, not just the leading one. Only one can remain at
            // this point, the one kept by Substring, because it starts at the separator. The
            // second identical check below can therefore never match.
            if (tmpFolderName.StartsWith("\\"))
            {
                tmpFolderName = tmpFolderName.Replace("\\", "");
            }

            if (tmpFolderName.StartsWith("\\"))
            {
                tmpFolderName = tmpFolderName.Replace("\\", "");
            }

            return tmpFolderName;
        }

        #region "Create History Functions"

        /// <summary>
        /// To create a new history for a group of ids: contacts, companies, groups and opportunities and log either the start and end time or the duration.
        /// </summary>
        /// <param name="CONTACTS">The list of contacts.  This is optional, pass "null" to ignore this parameter.</param>
        /// <param name="COMPANIES">The list of companies.  This is optional, pass "null" to ignore this parameter.</param>
        /// <param name="GROUPS">The list of groups.  This is optional, pass "null" to ignore this parameter.</param>
        /// <param name="OPPORTUNITIES">The list of opportunities.  This is optional, pass "null" to ignore this parameter.</param>
        /// <param name="HISTORYTYPE">The history type to create.</param>
        /// <param name="DATE">The date/time to record to the history.</param>
        /// <param name="MINUTES">The number of minutes the event lasts, used to calculate the end time from the "date" parameter.</param>
        /// <param name="REGARDING">A string describing what the history is regarding.</param>
        /// <param name="DETAILS">A string that describes the details of what the history is about.</param>
        /// <param name="ATTACHMENT">The file or shortcut attachment to add to the history.  This is optional and can be null.</param>                        
        public History new_History(ContactList CONTACTS, CompanyList COMPANIES, GroupList GROUPS, OpportunityList OPPORTUNITIES, HistoryType HISTORYTYPE, System.DateTime DATE, double MINUTES, string REGARDING, string DETAILS, Attachment ATTACHMENT)
        {
            // The current user is recorded as both creator and manager. The end time is DATE plus
            // MINUTES, so 0 gives equal start and end times. The list arguments are forwarded in
            // the order contacts, groups, companies, opportunities, which differs from this
            // method's own parameter order.
            History bHistory = this.actfwk.Histories.CreateHistory(CONTACTS, GROUPS, COMPANIES, OPPORTUNITIES, System.Guid.Empty, HISTORYTYPE, false, DATE, DATE.AddMinutes(MINUTES), REGARDING, DETAILS, ATTACHMENT, this.actfwk.CurrentUser.ID, this.actfwk.CurrentUser.ID);
            bHistory.Update();
            return bHistory;
        }
        #endregion "Create History Functions"


        



    }//end class
}//end namespace
