/*
 * Finds the contact tied to a sent SMS, using its message ID and the sender's phone number, and
 * fills out-parameters with that history's regarding text, details, start time and record manager.
 * getSentHistory picks one of several paths. If a SQL connection string is set, it hands off to
 * FindContact. On framework major version 16 or later, it filters histories by type and the
 * Regarding field. Otherwise it queries the report database through FindContactForNumber. Each
 * path returns the first contact linked to a matching history, or null; the out values may already
 * be filled even when null is returned.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Histories;
using Act.Framework.Contacts;
using Act.Shared.Collections;
using ActDataAccess;


namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        /// <summary>
        /// Picks the format by which fields are present: if Company is empty the name-only format
        /// is used, even when FullName is also empty; the name-and-company format is used only when
        /// both are present.
        /// </summary>
        private string BuildSmsMessage(Contact c)
        {
            string message;

            if (string.IsNullOrEmpty(c.Company))
                message = string.Format(ActClassString.Fmt_Contact_Name, c.FullName);
            else if (string.IsNullOrEmpty(c.FullName))
                message = string.Format(ActClassString.Fmt_Contact_Company, c.Company);
            else
                message = string.Format(ActClassString.Fmt_Contact_Name_Company, c.FullName, c.Company);

            return message;
        }

        #region Get Sent Message Details

        public Contact getSentHistory(uint _MessageID, string _FromNumber, out string HistoryRegarding, out string HistoryDetails, out DateTime HistoryStartTime, out string HistoryRecordManager)
        {
            // Both type IDs feed every history filter below; the phone-call type is included so
            // that replies logged as calls also match.
            HistoryType historyTypeSMS = Context.Histories.get_HistoryType(ActClassSQL.HISTORYTYPE_SMS);
            HistoryType historyTypePhone = Context.Histories.get_HistoryType(ActClassSQL.HISTORYTYPE_CALLS);

            Contact        c = null;
            String         number = "";

            // These defaults are what the caller gets when no history matches: empty strings and
            // today's date at midnight.
            HistoryRegarding = HistoryDetails = HistoryRecordManager = string.Empty;
            HistoryStartTime = DateTime.Today;

            // The length check keeps Substring(2) in range. A number starting with the unformatted
            // prefix loses one leading character, any other loses two; for example, a 12-character
            // number becomes 11 or 10 characters. The confirmation suffix is then appended, so the
            // result is matched against the Regarding text of reply histories.
            if (!string.IsNullOrEmpty(_FromNumber) && _FromNumber.Length > 2)
            {
                if (_FromNumber.StartsWith(ActClassString.UnformattedPhoneNumberStartCharacters))
                    number = _FromNumber.Substring(1);
                else
                    number = _FromNumber.Substring(2);

                number = string.Concat( number, ActClassString.ToPhone_From_Reply_Subject_Confirmation_Text);
            }

            if (!string.IsNullOrEmpty(SQLConnectionStr))
            {
                // This path takes the untrimmed _FromNumber, unlike the later FindContact call,
                // which gets the trimmed number with the suffix.
                c = FindContact(_MessageID, _FromNumber, historyTypeSMS.HistoryTypeId, historyTypePhone.HistoryTypeId, ref HistoryRegarding, ref HistoryDetails, ref HistoryStartTime, ref HistoryRecordManager);
                return c;
            }

            try
            {

            
               int version_Major  = Context.getVersion_Major();
               int version_Minor = Context.getVersion_Minor();
               if (Settings.DebugMode && Environment.UserInteractive) MessageBox.Show(string.Format(ActClassString.ACT_version_Major_Minor, version_Major, version_Minor));
               if (version_Major >= 16)
               {
                       // The operator is found by comparing each enum member's name with a string
                       // constant. If no name matches, the enum's default value is used.
                       ComparisonFilterCriteria.Operation operation = default(ComparisonFilterCriteria.Operation);
                       foreach (object i in System.Enum.GetValues(typeof(ComparisonFilterCriteria.Operation)))
                       {
                           if (i.ToString() == ActClassString.Equals_Operation) operation = (ComparisonFilterCriteria.Operation)i;
                       }


                       HistoryList histories = null;
                     
                       // Below major version 21, GetHistories is called by reflection with null
                       // sort criteria. From 21 on, it is called directly, sorted by EndTime
                       // newest first, with the message ID wrapped in percent signs for a
                       // contains-style match.
                       if (version_Major < 21)
                       {
                        histories = ActClass_Reflection.invokeMethod(Context.actfwk.Histories, ActClassString.GetHistories, new object[] { null, new IFilterCriteria[] { 
                                          new InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] {
                                              historyTypeSMS.HistoryTypeId, historyTypePhone.HistoryTypeId
                                           }),
                                          new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Regarding), operation, 
                                              string.Format(ActClassString.FMT_MessageID,_MessageID) )  } }) as HistoryList;

                       }
                        else
                       {
              
                        if (Settings.DebugMode && Environment.UserInteractive) MessageBox.Show(ActClassString.Call_to_GetHistories_library);
                        
                        
                        histories = Context.actfwk.Histories.GetHistories(
                                        new HistorySortCriteria[] { new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.EndTime), ListSortDirection.Descending) },
                                        new IFilterCriteria[] {
                                          new InFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), new int[] {
                                              historyTypeSMS.HistoryTypeId, historyTypePhone.HistoryTypeId
                                           }), 
                                          new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Regarding), operation, 
                                             string.Format( ActClassString.FMT_MessageID_with_PercentageSignsOnEachSide, _MessageID)) } );


                            if (Settings.DebugMode && Environment.UserInteractive) MessageBox.Show("Count from GetHistories library:" + ((histories == null ) ? "Returned Null" : (histories.Count).ToString()) );

                        }

                        // Only the first history whose Regarding contains the trimmed number is
                        // used. Its values fill the outs, and its first linked contact is
                        // returned. If that history has no contacts, the loop continues, but the
                        // outs keep that history's values.
                        if (histories != null && histories.Count > 0)
                        {
                            foreach (Act.Framework.Histories.History h in histories)
                            {
                                if (h.Regarding.Contains(number))
                                {
                                    HistoryRegarding = h.Regarding;
                                    // CleanDetails and GetHistoryUserName return objects that are
                                    // cast to string here.
                                    HistoryDetails = (string)CleanDetails(h.Details);
                                    HistoryStartTime = h.StartTime;
                                    HistoryRecordManager = (string)GetHistoryUserName(h);

                                    ContactList contacts = h.ContactList;
                                    if (contacts != null && contacts.Count > 0)
                                    { 
                                        foreach (Contact ccs in contacts) { c = contacts[0]; return c; }
                                    }
                                }
                            }

                        }
                        else //Just in case nothing is found with the Regarding field added, just take the top record
                        {
                            // The fallback query filters on the SMS type only, with the default
                            // operator, and matches Regarding against the number wrapped in the
                            // percent-sign pattern, ignoring the message ID.
                            histories = ActClass_Reflection.invokeMethod(Context.actfwk.Histories, ActClassString.GetHistories, new object[] { new HistorySortCriteria[] { new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.EndTime), ListSortDirection.Descending) }, 
                            new IFilterCriteria[] {
                                          new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID), default(ComparisonFilterCriteria.Operation), 
                                              historyTypeSMS.HistoryTypeId ),
                                          new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Regarding), operation, 
                                              string.Format( ActClassString.Fmt_PercentageSign_Msg, number) ) } }) 
                                             
                                             as HistoryList;
        

                            if (histories != null && histories.Count > 0) { 
                            // Sorting by EndTime descending makes the loop return the contact of
                            // the newest matching history. Details are left empty on this path.
                            SortData(histories, new HistorySortCriteria[] { new HistorySortCriteria(new HistoryFieldDescriptor(HistoryField.EndTime), ListSortDirection.Descending) });
        
                            foreach (Act.Framework.Histories.History h in histories)
                            {
                                HistoryRegarding = h.Regarding;
                                HistoryDetails = "";
                                HistoryStartTime = h.StartTime;
                                HistoryRecordManager = (string)GetHistoryUserName(h);
        
                                ContactList contacts = h.ContactList;
                                if (contacts != null && contacts.Count > 0)
                                    foreach (Contact ccs in contacts) { c = contacts[0]; return c; }
                            }

                            }
                        }

                     }

            
                else
                {
                    // Versions below 16 go to FindContact when a connection string is set.
                    // Otherwise they go to the report database lookup, and both receive the
                    // trimmed number.
                    if (!string.IsNullOrWhiteSpace(SQLConnectionStr))
                    {
                        c = FindContact(_MessageID, number, historyTypeSMS.HistoryTypeId, historyTypePhone.HistoryTypeId, ref HistoryRegarding, ref HistoryDetails, ref HistoryStartTime, ref HistoryRecordManager);
                        return c;
                    }
                    else
                    {
                        c = FindContactForNumber(_MessageID, number, ref HistoryRegarding, ref HistoryDetails, ref HistoryStartTime, ref HistoryRecordManager);
                        return c;
                    }
                }

           }
            catch (Exception ex1) { 
                if (Environment.UserInteractive ) MessageBox.Show(ex1.Message); 

            }

            c = null;

            return c;
        }


        /// <summary>
        /// Looks up sent-message rows in the report database, first by message ID and then by phone
        /// number. It returns the contact whose GUID is stored in the first row whose Regarding
        /// contains _FromNumber.
        /// </summary>
        private Contact FindContactForNumber(uint _MessageID, string _FromNumber, ref string HistoryRegarding, ref string HistoryDetails, ref DateTime HistoryStartTime, ref string HistoryRecordManager)
        {
            #region Retrieve message from the report database

            string  strSQL = null;

            // The gateway is connected and flushed before any query. Its Connected state then
            // selects the local or the connected variant of each SQL statement.
            OleDbReportGateway gateway = new OleDbReportGateway(this);
            gateway.EnsureConnection();
            FlushGateway(gateway);

            if (!gateway.Connected)
                strSQL = string.Format(ActClassString.SQL_getSentHistory_from_MessageID_Local, _MessageID);
            else
                strSQL = string.Format(ActClassString.SQL_getSentHistory_from_MessageID, _MessageID);

            // The message-ID query runs through QueryGateway. The phone-number fallback below runs
            // through RunNamedQuery.
            DataTable messages = (DataTable)QueryGateway(gateway, strSQL);

            if (messages == null || messages.Rows.Count == 0)
            {
                // Single quotes are doubled so the number can sit inside a quoted SQL string
                // literal built by string.Format.
                string safeNumber = _FromNumber == null ? null : _FromNumber.Replace("'", "''");

                if (!gateway.Connected)
                    strSQL = string.Format(ActClassString.SQL_getSentHistory_from_Phone_Number_Only, safeNumber);
                else
                    strSQL = string.Format(ActClassString.getSentHistory_Base_SQL, safeNumber);

                messages = gateway.RunNamedQuery(strSQL);
            }

            if (messages != null)
            {
                if (messages.Rows.Count > 0)
                {
                    // Each row overwrites the outs before the match test. If no row matches, the
                    // method returns null and the outs hold the last row's values.
                    foreach (DataRow dr in messages.Rows)
                    {
                        // The "Regards" column holds the contact GUID, which is cast to Guid only
                        // once the row matches.
                        object a = dr["Regards"];

                        HistoryRegarding     = dr["Regarding"] as string;
                        HistoryDetails       = dr["Details"] as string;
                        HistoryStartTime     = (DateTime)dr["StartTime"];
                        HistoryRecordManager = dr["ownerId"] as string;

                        if (Settings.DebugMode && Environment.UserInteractive)
                            MessageBox.Show(HistoryRegarding + '/' + _FromNumber);

                        // The match is a plain substring test of the caller's number within the
                        // Regarding text.
                        if (HistoryRegarding.Contains(_FromNumber))
                        {
                            #region If the number is contained in the Regarding field the contact is retrieved from the contact guid
                            Guid GuidContact = (Guid)a;
                            return Context.Contacts.getContact(GuidContact);
                            #endregion
                        }
                    }//For Each Loop ends here
                }//Row count > 0
            }//messages != null

            #endregion

            // Reached when both queries return no rows or no row's Regarding contains the number.
            return null;
        }
        #endregion
    }
}
