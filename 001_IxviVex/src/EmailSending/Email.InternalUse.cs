/*
 * Builds an email draft through the host application's email connector, fills in its recipients,
 * HTML body, subject, history and receipt settings and attachments, and then sends it, saves it,
 * or opens it in a draft window. Each sending method, directly or by forwarding, follows the same
 * path: check the email manager's configuration and permission, initialize the connector, confirm
 * the account is ready, create a draft, and address every later call to the integer index that
 * NewDraft returned. Recipients come from plain strings, from field descriptors read off contact,
 * company, group or opportunity records, or from related contacts reached through relationships.
 * TryGetRelatedContact filters relationship records, and FindEmailLookupMatch maps addresses by
 * suffix. An unexpected exception discards the unfinished draft through the shared helper, and the
 * user is told about failures in message boxes.
 */
using System;
using System.Collections.Generic;
using IxviVex;

namespace EmailSending
{

    /// <summary>
    /// Holds only the ActClass2 reference. It uses that reference to reach the application object,
    /// the email manager, the relationship and field helpers, and the history service. The class
    /// keeps no per-message state between calls: each draft index lives in a local variable of the
    /// method that created it.
    /// </summary>
    internal class EmailDraftComposer
    {

        /// <summary>
        /// Set once by the constructor and read by every method. If it were null, the first access
        /// to actapp would throw inside the try block. That exception would reach the general
        /// handler with no connector and no draft, so the user would only see the message.
        /// </summary>
        ActClass2 actClass2;

        /// <summary>
        /// Stores the dependency without validating it, so any later failure surfaces only when a
        /// sending method runs.
        /// </summary>
        public EmailDraftComposer(ActClass2 actClass2)
        {
            this.actClass2 = actClass2;
        }


        /// <summary>
        /// Creates a draft for one address string. The address is also used as the display name,
        /// and a blank address leaves the draft without a To recipient but the method carries on.
        /// The body is always set as HTML, and an empty subject or body is simply not set.
        /// SendOnBothSuccessAndFail chooses between sending at once (true) and showing the draft to
        /// the user (false).
        /// </summary>
        public void SendSimpleEmail(string ToEmailAddress, string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType EmailCreateHistoryType, bool UseReceipt, bool CreateHistory, string[] fileAttachements, bool SendOnBothSuccessAndFail)
        {
            // The value -1 means no draft is owned yet. The general catch passes this index to the
            // discard helper, which skips -1, so a failure before NewDraft discards nothing.
            int LastSentMessageIndex = -1;
            // Declared outside the try so the general catch can still pass the connector to the
            // discard helper. It stays null if the failure happens before the singleton is
            // fetched.
            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                // Both checks must pass, otherwise the method returns without any message. Only
                // the later initialization and account checks tell the user about a failure.
                // Because of &&, CanEmail is not called when verification fails.
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    // The connector is a shared singleton instance, so the draft index obtained
                    // below is an index into that shared instance's drafts.
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    // A false result skips all draft work and shows the message box in the outer
                    // else branch.
                    if (InternalEmail.Initialize(true))
                    {
                        // When the account is not ready, no draft is created and the message box
                        // in the inner else branch is shown instead.
                        if (InternalEmail.IsAccountReady())
                        {
                            // Every later connector call passes this index to reach the same
                            // draft. It is stored at once so that a failure in any later step can
                            // still discard the draft.
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            if (!string.IsNullOrWhiteSpace(ToEmailAddress))
                            {
                                // Both locals are only set here and passed straight into ToAdd
                                // below.
                                string s_name = string.Empty;
                                Guid ToUserID = Guid.Empty;
                                s_name = ToEmailAddress;
                                // The same string is passed as address and display name, and
                                // Guid.Empty is passed as text in the ID argument.
                                InternalEmail.ToAdd(LastSentMessageIndex, s_name, s_name, ToUserID.ToString(), "");
                            }
                            // A null or empty body skips SetBody entirely, so the draft's body is
                            // left as NewDraft created it.
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                // The body is always declared as HTML. Plain text passed in is
                                // handed over unchanged under that MIME type.
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            // History and receipt settings are applied every time, whether the
                            // draft will be sent or only shown in a window.
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, EmailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            // An empty subject is not set, so the draft keeps whatever subject it
                            // had when it was created.
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // A null array means no attachments. Each entry is passed to the
                            // connector as a file name, and this code does not check that the file
                            // exists.
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    // The two-argument overload is used for each file here. Other
                                    // methods in this class pass an extra false for some
                                    // attachments.
                                    InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                }
                            }
                            // True sends the draft right away. False hands the filled draft to the
                            // user through a window, where it can still be edited or closed.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                // Opening the window ends this method's work on the draft. What
                                // happens to it afterwards is decided in that window.
                                InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                            }
                            // Clears the owned index once the draft has been sent or shown. This
                            // keeps the rule that the discard helper only acts on an index other
                            // than -1.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Shown with a hand icon when the account is not ready. The caption
                            // and text are read from the string resource table by numeric key.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6158), StringResources.Strings.FJXR3KWvpK(6240), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Reached when Initialize returns false. No draft exists at this point, so
                        // nothing needs discarding.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6262), StringResources.Strings.FJXR3KWvpK(6340), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // ExternalException covers COMException, which the connector may raise. This
                // branch shows the message with the application window as owner and does not
                // discard a draft that already exists. C# requires this more specific catch to
                // come before the Exception catch.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Any other exception discards the draft if NewDraft already returned an index,
                // and then shows the exception message.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Same steps as SendSimpleEmail for one address string, with its own resource messages.
        /// The dictionary parameter is accepted alongside the usual settings.
        /// </summary>
        public void SendEmailWithLookup(Dictionary<string, string> FromEmailLookup, string ToEmailAddress, string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType EmailCreateHistoryType, bool UseReceipt, bool CreateHistory, string[] fileAttachements, bool SendOnBothSuccessAndFail)
        {
            // Same -1 rule as in SendSimpleEmail: the general catch discards only after NewDraft
            // has returned a real index.
            int LastSentMessageIndex = -1;
            // Kept outside the try so both catch blocks can see it, and null until the singleton
            // is fetched.
            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                // A failed configuration or permission check ends the method silently, with no
                // message.
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    // Initialize and IsAccountReady are checked in this order. Each must succeed
                    // before a draft is created.
                    if (InternalEmail.Initialize(true))
                    {
                        if (InternalEmail.IsAccountReady())
                        {
                            // From here on every call targets this index, and a thrown exception
                            // leads to discarding it.
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            // IsNullOrWhiteSpace treats an address made only of spaces as blank,
                            // so no To entry is added for it.
                            if (!string.IsNullOrWhiteSpace(ToEmailAddress))
                            {
                                string s_name = string.Empty;
                                Guid ToUserID = Guid.Empty;
                                s_name = ToEmailAddress;
                                // The address serves as both address and display name. The ID
                                // argument is Guid.Empty as text.
                                InternalEmail.ToAdd(LastSentMessageIndex, s_name, s_name, ToUserID.ToString(), "");
                            }
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                // The body is declared as HTML. An empty or null body is skipped
                                // by the test above.
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            // History type and flag are passed through unchanged from the caller.
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, EmailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                }
                            }
                            // The same switch as in SendSimpleEmail: send now, or open the draft
                            // window.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                            }
                            // The draft has been sent or shown, so the index is cleared.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a hand-icon box with resource text, and no draft
                            // is created.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6362), StringResources.Strings.FJXR3KWvpK(6444), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Initialization failed: a hand-icon box with resource text.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6466), StringResources.Strings.FJXR3KWvpK(6544), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // Connector failures of the external kind are shown without discarding the draft.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft at the saved index and report the message.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Convenience entry point that forwards every argument to SendEmailToRecipients with
        /// SendInBackground fixed at false. A draft that is not sent at once is therefore always
        /// opened in a window, never saved.
        /// </summary>
        public void SendContactEmail(Act.Framework.Contacts.Contact contact, Act.Framework.Companies.Company company,
            Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity,
            object[] ToFields, object[] CCFields, object[] BCCFields,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail, string PdfAttachementPath)
        {
            // The literal false fills the SendInBackground parameter. All other arguments keep
            // their order.
            SendEmailToRecipients(contact, company, group, opportunity, ToFields, CCFields, BCCFields, emailSubject, emailBody, emailCreateHistoryType, UseReceipt, CreateHistory, fileAttachements, SendOnBothSuccessAndFail, false, PdfAttachementPath);
        }

        /// <summary>
        /// Builds To and CC from mixed objects and BCC from plain field descriptors, across the
        /// contact, company, group and opportunity passed in. A MutableEntityFieldDescriptor entry
        /// is read from the one record of the matching kind. A Quotes4Act_RelatedContactField entry
        /// is read from every contact returned for its Relationship. Record IDs of the added
        /// recipients are gathered for the history entry, which is written when PdfAttachementPath
        /// is given.
        /// </summary>
        public void SendEmailToRecipients(Act.Framework.Contacts.Contact contact, Act.Framework.Companies.Company company,
            Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity,
            object[] ToFields, object[] CCFields, object[] BCCFields,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail, bool SendInBackground, string PdfAttachementPath)
        {
            // Same -1 rule: only a draft index returned by NewDraft is ever passed on for
            // discarding.
            int LastSentMessageIndex = -1;
            // Collects the record IDs, as strings, of every To or CC recipient added, with no
            // duplicates across both lists. It is passed to CutEmailSentHistory.
            List<string> emailsSent = new List<string>();

            // Null until the singleton is fetched, so an early failure reaches the discard helper
            // with nothing to discard.
            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                // The same silent gate as the other methods: no message box appears if the email
                // manager refuses.
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    if (InternalEmail.Initialize(true))
                    {
                        if (InternalEmail.IsAccountReady())
                        {
                            // The draft exists from here on, so later failures in recipient
                            // resolution discard it.
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            // A null or empty array skips To. The draft can still go out with CC
                            // or BCC only.
                            if (ToFields != null && ToFields.Length > 0)
                            {
                                // Duplicate guard for the To list only. An address already added
                                // to To is skipped. List.Contains compares strings ordinally and
                                // case-sensitively, so two copies of one address that differ only
                                // in case are both added. CC has its own list, so the same address
                                // can appear in both To and CC.
                                IList<string> emailsUsed = new List<string>();
                                string emailAddress = string.Empty;
                                // Each entry is an object and is sorted by its runtime type below.
                                foreach (object toField in ToFields)
                                {
                                    // Rebuilt for each field so a descriptor only reads from the
                                    // records chosen for it.
                                    var entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = null;
                                    // The order of the type tests decides the record: opportunity,
                                    // then group, contact, company. If the matching record is
                                    // null, or the descriptor is of none of these four types,
                                    // entities stays empty and the loop below runs zero times.
                                    if (toField is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        if (toField is Act.Framework.Opportunities.OpportunityFieldDescriptor && opportunity != null) entities.Add(opportunity);
                                        else if (toField is Act.Framework.Groups.GroupFieldDescriptor && group != null) entities.Add(group);
                                        else if (toField is Act.Framework.Contacts.ContactFieldDescriptor && contact != null) entities.Add(contact);
                                        else if (toField is Act.Framework.Companies.CompanyFieldDescriptor && company != null) entities.Add(company);
                                        // The descriptor is set even when no record was added.
                                        // That is harmless, because the loop below iterates over
                                        // the empty list.
                                        fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)toField;
                                    }
                                    else if (toField is Quotes4Act_RelatedContactField && contact != null)
                                    {
                                        // For a related-contact entry, the field to read comes
                                        // from the wrapper. The records are every contact returned
                                        // for the named relationship.
                                        fieldDescriptor = ((Quotes4Act_RelatedContactField)toField).FieldDescriptor;
                                        // All related contacts are added without filtering. The
                                        // relationship-aware method further down filters them
                                        // through TryGetRelatedContact instead.
                                        entities.AddRange(actClass2.Relationships.getRelatedContacts(contact, ((Quotes4Act_RelatedContactField)toField).Relationship));
                                    }
                                    // entities is created fresh above and is never null. This test
                                    // only drops entries that matched neither branch.
                                    if (fieldDescriptor != null && entities != null)
                                    {
                                        // Each record contributes at most one address, the value
                                        // of the chosen field.
                                        foreach (Act.Framework.MutableEntities.MutableEntity entity in entities)
                                        {
                                            // Captured before the lookup so the same ID is used
                                            // for ToAdd and for the history list.
                                            Guid entityID = entity.ID;
                                            // Reads the field as a string from this record. A
                                            // blank result is skipped by the next test.
                                            emailAddress = actClass2.MutableEntities.getField_String(entity, fieldDescriptor);
                                            // Example: two related contacts sharing one address
                                            // add it once. The second contact's ID is also not
                                            // collected, because the ID is only added inside this
                                            // branch.
                                            if (!string.IsNullOrWhiteSpace(emailAddress) && !emailsUsed.Contains(emailAddress))
                                            {
                                                // Passes the address as both address and display
                                                // name, the record ID as text, and a trailing true.
                                                InternalEmail.ToAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                                // Recorded only after ToAdd returns, so an address
                                                // whose ToAdd threw is never marked as used. The
                                                // throw itself reaches the general handler.
                                                emailsUsed.Add(emailAddress);
                                                // Example: a contact reached through both a contact
                                                // field and a relationship field adds its ID once,
                                                // even if two different addresses were added for it.
                                                if (!emailsSent.Contains(entityID.ToString())) emailsSent.Add(entityID.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            // CC repeats the To resolution with a fresh duplicate list. The
                            // difference is that each CCAdd sits in its own try.
                            if (CCFields != null && CCFields.Length > 0)
                            {
                                // Separate from the To guard, so CC deduplicates only within
                                // itself.
                                IList<string> emailsUsed = new List<string>();
                                string emailAddress = string.Empty;
                                // Entries follow the same two shapes as To: a plain descriptor or
                                // a related-contact wrapper.
                                foreach (object ccField in CCFields)
                                {
                                    var entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = null;
                                    // The same type order and null checks pick the record for a
                                    // plain descriptor.
                                    if (ccField is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        if (ccField is Act.Framework.Opportunities.OpportunityFieldDescriptor && opportunity != null) entities.Add(opportunity);
                                        else if (ccField is Act.Framework.Groups.GroupFieldDescriptor && group != null) entities.Add(group);
                                        else if (ccField is Act.Framework.Contacts.ContactFieldDescriptor && contact != null) entities.Add(contact);
                                        else if (ccField is Act.Framework.Companies.CompanyFieldDescriptor && company != null) entities.Add(company);
                                        fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)ccField;
                                    }
                                    else if (ccField is Quotes4Act_RelatedContactField && contact != null)
                                    {
                                        // The related-contact branch again takes every contact
                                        // returned for the relationship name.
                                        fieldDescriptor = ((Quotes4Act_RelatedContactField)ccField).FieldDescriptor;
                                        // Without a contact the else-if above is skipped, so
                                        // relationship entries add nothing.
                                        entities.AddRange(actClass2.Relationships.getRelatedContacts(contact, ((Quotes4Act_RelatedContactField)ccField).Relationship));
                                    }
                                    if (fieldDescriptor != null && entities != null)
                                    {
                                        foreach (Act.Framework.MutableEntities.MutableEntity entity in entities)
                                        {
                                            Guid entityID = entity.ID;
                                            emailAddress = actClass2.MutableEntities.getField_String(entity, fieldDescriptor);
                                            // Blank addresses and addresses already in CC are
                                            // skipped before CCAdd is tried.
                                            if (!string.IsNullOrWhiteSpace(emailAddress) && !emailsUsed.Contains(emailAddress))
                                            {
                                                // The local try keeps one rejected CC address from
                                                // aborting the whole draft.
                                                try
                                                {
                                                    // Adds with the same argument pattern as ToAdd
                                                    // above.
                                                    InternalEmail.CCAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                                    emailsUsed.Add(emailAddress);
                                                    if (!emailsSent.Contains(entityID.ToString())) emailsSent.Add(entityID.ToString());
                                                }
                                                catch (Exception ex)
                                                {
                                                    // The failure is shown and swallowed. The address is
                                                    // not recorded in emailsUsed or emailsSent, and the
                                                    // loop moves on to the next recipient.
                                                    System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(6590), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // BCC entries are cast straight to MutableEntityFieldDescriptor, so
                            // each entry must be one. A related-contact wrapper here throws
                            // InvalidCastException, which reaches the general handler and discards
                            // the draft. BCC has no duplicate guard and adds no IDs to the history
                            // list.
                            if (BCCFields != null && BCCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (object bccField in BCCFields)
                                {
                                    Guid entityID = Guid.Empty;
                                    // Passes all four records and the descriptor to a helper that
                                    // returns the address and, through entityID, a record ID.
                                    // entityID starts as Guid.Empty before the call.
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, company, group, opportunity, (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)bccField, out entityID);
                                    // BCC passes an empty display name, while To and CC repeat the
                                    // address there.
                                    if (!string.IsNullOrEmpty(emailAddress)) InternalEmail.BCCAdd(LastSentMessageIndex, emailAddress, "", entityID.ToString(), "");
                                }
                            }
                            // The body is set only when it is non-empty, and always as HTML.
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            // Applied after recipients are in place. Nothing in this method
                            // depends on the order of these setters.
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // The same null-means-none rule for attachments as in the other
                            // methods.
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                }
                            }
                            // The sent-email history is written only when a PDF path is given, and
                            // it is written before the send step. It therefore records the
                            // recipients resolved above even if a draft opened in a window is
                            // later changed or closed unsent. The last argument is fixed at false
                            // in this method.
                            if (PdfAttachementPath != null)
                            {
                                // The history call gets the collected IDs, the subject, the PDF
                                // path and the current local time.
                                actClass2.Framework.Histories.CutEmailSentHistory(emailsSent.ToArray(), null, emailSubject, PdfAttachementPath, DateTime.Now, false);
                            }

                            // Three outcomes: send now, otherwise save the draft when
                            // SendInBackground is true, or open it for the user when it is false.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                // Background mode saves without showing any window, so no user
                                // step is needed.
                                if (SendInBackground)
                                {
                                    // Saving is chosen instead of opening the window when the
                                    // caller asked for background work.
                                    InternalEmail.Save(LastSentMessageIndex);    //Save Draft for later Sending.
                                }
                                else
                                {
                                    InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                                }
                            }
                            // The draft has been sent, saved or shown, so the index is cleared.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message with a hand icon, and no draft
                            // is created.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6616), StringResources.Strings.FJXR3KWvpK(6698), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Connector initialization failed: a resource message with a hand icon.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6720), StringResources.Strings.FJXR3KWvpK(6798), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures show their message with the application window as owner. The
                // draft is left in place.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft at the saved index, then show the message.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Resolves To and CC like SendEmailToRecipients, with three differences. Related contacts
        /// are found per relationship record and filtered by TryGetRelatedContact. BCC comes from a
        /// semicolon-separated string. Every added address is matched against FromEmailLookup by
        /// suffix. It also tracks whether any recipient came from a field other than a Flag field,
        /// and passes that to the history call.
        /// </summary>
        public void SendEmailWithLookupAndRelationships(Dictionary<string, string> FromEmailLookup, Act.Framework.Contacts.Contact contact,
            Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity,
            object[] ToFields, object[] CCFields, string BCCEmail,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail, bool SendInBackground, string PdfAttachementPath)
        {
            // Same -1 rule as the other methods, checked by the discard helper.
            int LastSentMessageIndex = -1;
            // Record IDs of To and CC recipients, with no duplicates, used only by the history
            // call.
            List<string> emailsSent = new List<string>();

            // Becomes true once any To or CC address is added from a field whose ACTFieldType is
            // not Flag. It is passed as the last argument of CutEmailSentHistory.
            bool _ec_att = false;
            // Holds the lookup value for the most recent matching address, since each match
            // overwrites it. To is matched first, then CC, then BCC, so a BCC match wins over
            // earlier ones.
            string _first_ec = null;

            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    if (InternalEmail.Initialize(true))
                    {
                        if (InternalEmail.IsAccountReady())
                        {
                            // All recipient, body and attachment calls below target this draft
                            // index.
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            // An empty or null To array leaves To unset and the method carries on.
                            if (ToFields != null && ToFields.Length > 0)
                            {
                                // The To duplicate guard: ordinal, case-sensitive, and separate
                                // from CC.
                                IList<string> emailsUsed = new List<string>();
                                string emailAddress = string.Empty;
                                foreach (object toField in ToFields)
                                {
                                    // A fresh list per entry, so records chosen for one field do
                                    // not leak into the next.
                                    var entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = null;
                                    // Plain descriptors pick one record by type, in the order
                                    // opportunity, group, contact, company.
                                    if (toField is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        if (toField is Act.Framework.Opportunities.OpportunityFieldDescriptor && opportunity != null) entities.Add(opportunity);
                                        else if (toField is Act.Framework.Groups.GroupFieldDescriptor && group != null) entities.Add(group);
                                        else if (toField is Act.Framework.Contacts.ContactFieldDescriptor && contact != null) entities.Add(contact);
                                        else if (toField is Act.Framework.Companies.CompanyFieldDescriptor && company != null) entities.Add(company);
                                        fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)toField;
                                    }
                                    else if (toField is Quotes4Act_RelatedContactField && contact != null)
                                    {
                                        // The wrapper supplies the field to read. Its DisplayName
                                        // is also the text compared inside TryGetRelatedContact.
                                        fieldDescriptor = ((Quotes4Act_RelatedContactField)toField).FieldDescriptor;
                                        // Fetches the relationship records rather than the
                                        // contacts, so each record's status and labels can be
                                        // checked first.
                                        IList<Act.Framework.Associations.Association> relationships = actClass2.Relationships.getRelationships(contact, ((Quotes4Act_RelatedContactField)toField).Relationship);
                                        // Each relationship record is judged on its own. A contact
                                        // can be accepted through one record even if another
                                        // record for the same contact is rejected.
                                        foreach (Act.Framework.Associations.Association relationship in relationships)
                                        {
                                            Act.Framework.Contacts.Contact entity = null;
                                            // Passes the main contact, the record, and the
                                            // descriptor's display name. On success the other
                                            // party of the relationship comes back in entity.
                                            if (TryGetRelatedContact(contact, relationship, fieldDescriptor.DisplayName, out entity))
                                            {
                                                // List.Contains keeps one copy of a contact that
                                                // appears in several relationship records.
                                                if (entity != null && !entities.Contains(entity))
                                                {
                                                    entities.Add(entity);
                                                }
                                            }
                                        }
                                    }
                                    // Both values are set whenever one of the two branches
                                    // matched. Otherwise the loop is skipped.
                                    if (fieldDescriptor != null && entities != null)
                                    {
                                        foreach (Act.Framework.MutableEntities.MutableEntity entity in entities)
                                        {
                                            Guid entityID = entity.ID;
                                            // Reads the chosen field from each accepted record.
                                            // Blank results are ignored by the next test.
                                            emailAddress = actClass2.MutableEntities.getField_String(entity, fieldDescriptor);
                                            // Skips blank addresses and repeats within To, using
                                            // case-sensitive comparison.
                                            if (!string.IsNullOrWhiteSpace(emailAddress) && !emailsUsed.Contains(emailAddress))
                                            {
                                                // Adds the address with the address as display name
                                                // and the record ID as text.
                                                InternalEmail.ToAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                                emailsUsed.Add(emailAddress);
                                                if (!emailsSent.Contains(entityID.ToString())) emailsSent.Add(entityID.ToString());
                                                // Addresses from Flag fields leave the flag as it
                                                // is. A draft addressed only through Flag fields
                                                // passes false to the history call.
                                                if (fieldDescriptor.ACTFieldType != Act.Framework.Database.FieldDataType.Flag)
                                                {
                                                    _ec_att = true;
                                                }
                                                // Example: if the lookup has a key "d1" and the
                                                // address ends in "d1", ignoring case, the key's
                                                // value replaces _first_ec. If nothing matches, null
                                                // is returned and _first_ec is kept.
                                                string _emailFromE = FindEmailLookupMatch(FromEmailLookup, emailAddress);
                                                // A null result means no suffix matched, and the
                                                // earlier value is kept.
                                                if (_emailFromE != null)
                                                {
                                                    // Overwritten on every match, so the last matching
                                                    // recipient decides the value.
                                                    _first_ec = _emailFromE;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // CC follows the To steps with its own duplicate list and a try around
                            // each add.
                            if (CCFields != null && CCFields.Length > 0)
                            {
                                IList<string> emailsUsed = new List<string>();
                                string emailAddress = string.Empty;
                                // Each entry is either a plain descriptor or a related-contact
                                // wrapper, as in To.
                                foreach (object ccField in CCFields)
                                {
                                    var entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = null;
                                    // The same record selection by descriptor type as To.
                                    if (ccField is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        if (ccField is Act.Framework.Opportunities.OpportunityFieldDescriptor && opportunity != null) entities.Add(opportunity);
                                        else if (ccField is Act.Framework.Groups.GroupFieldDescriptor && group != null) entities.Add(group);
                                        else if (ccField is Act.Framework.Contacts.ContactFieldDescriptor && contact != null) entities.Add(contact);
                                        else if (ccField is Act.Framework.Companies.CompanyFieldDescriptor && company != null) entities.Add(company);
                                        fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)ccField;
                                    }
                                    else if (ccField is Quotes4Act_RelatedContactField && contact != null)
                                    {
                                        fieldDescriptor = ((Quotes4Act_RelatedContactField)ccField).FieldDescriptor;
                                        // Relationship records for the CC wrapper, each filtered
                                        // through TryGetRelatedContact.
                                        IList<Act.Framework.Associations.Association> relationships = actClass2.Relationships.getRelationships(contact, ((Quotes4Act_RelatedContactField)ccField).Relationship);
                                        foreach (Act.Framework.Associations.Association relationship in relationships)
                                        {
                                            Act.Framework.Contacts.Contact entity = null;
                                            // A relationship record that fails the status or label
                                            // checks contributes nothing to CC.
                                            if (TryGetRelatedContact(contact, relationship, fieldDescriptor.DisplayName, out entity))
                                            {
                                                // The same null and duplicate test as in To before
                                                // the contact is kept.
                                                if (entity != null && !entities.Contains(entity))
                                                {
                                                    entities.Add(entity);
                                                }
                                            }
                                        }
                                    }
                                    if (fieldDescriptor != null && entities != null)
                                    {
                                        foreach (Act.Framework.MutableEntities.MutableEntity entity in entities)
                                        {
                                            Guid entityID = entity.ID;
                                            emailAddress = actClass2.MutableEntities.getField_String(entity, fieldDescriptor);
                                            // Blank and already-used CC addresses are skipped
                                            // before the try.
                                            if (!string.IsNullOrWhiteSpace(emailAddress) && !emailsUsed.Contains(emailAddress))
                                            {
                                                try
                                                {
                                                    // Adds to CC with the same argument pattern as
                                                    // ToAdd.
                                                    InternalEmail.CCAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                                    emailsUsed.Add(emailAddress);
                                                    if (!emailsSent.Contains(entityID.ToString())) emailsSent.Add(entityID.ToString());
                                                    // CC recipients from non-Flag fields also set the
                                                    // history flag.
                                                    if (fieldDescriptor.ACTFieldType != Act.Framework.Database.FieldDataType.Flag)
                                                    {
                                                        _ec_att = true;
                                                    }
                                                    // CC matches can replace a value found through To.
                                                    string _emailFromE = FindEmailLookupMatch(FromEmailLookup, emailAddress);
                                                    if (_emailFromE != null)
                                                    {
                                                        _first_ec = _emailFromE;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A failed CC add is reported and skipped. Its
                                                    // lookup match and history flag are not applied,
                                                    // because those steps come after CCAdd inside the
                                                    // try.
                                                    System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(7418), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Whitespace-only input skips BCC. Splitting "A;;B;" on ';' with
                            // RemoveEmptyEntries yields "A" and "B". Entries are not trimmed, so a
                            // space after a semicolon stays part of the next address.
                            if (!string.IsNullOrWhiteSpace(BCCEmail))
                            {
                                // Each piece is added as its own BCC recipient, with no duplicate
                                // check and no record ID.
                                foreach (string bccemail in BCCEmail.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    // The draft index is also used as the index into
                                    // OutlookMailMessage.Messages. If that entry is not an
                                    // OutlookMailMessage, the as-cast yields null and the BCCAdd
                                    // call throws, which reaches the general handler.
                                    if (!string.IsNullOrEmpty(bccemail))
                                    {
                                        (Act.UI.Email.OutlookMailMessage.Messages[LastSentMessageIndex] as Act.UI.Email.OutlookMailMessage).BCCAdd(bccemail, bccemail, "", "", false);
                                        // BCC addresses are matched against the lookup last, so a
                                        // BCC match overrides any To or CC match.
                                        string _emailFromE = FindEmailLookupMatch(FromEmailLookup, bccemail);
                                        if (_emailFromE != null)
                                        {
                                            _first_ec = _emailFromE;
                                        }
                                    }
                                }
                            }
                            // The two branches together set the HTML body whenever it is
                            // non-empty, whatever SendInBackground is. The first branch handles
                            // foreground drafts and the second handles background ones.
                            if (!string.IsNullOrEmpty(emailBody) && !SendInBackground)
                            {
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            } else if (emailBody != null && !emailBody.Equals(string.Empty))
                            {
                                // Reached for a non-empty body when SendInBackground is true. A
                                // null or empty body sets nothing in either branch.
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            // In this method the subject is set before the history and receipt
                            // settings. The connector calls are independent of each other.
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // History and receipt settings come from the caller unchanged.
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            // Each attachment name goes to the connector as given.
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                }
                            }
                            // Unlike SendEmailToRecipients, the last argument carries _ec_att,
                            // which is true only when some To or CC recipient came from a field
                            // other than a Flag field.
                            if (PdfAttachementPath != null)
                            {
                                // The history call gets the IDs of the To and CC recipients only.
                                // BCC strings carry no record ID.
                                actClass2.Framework.Histories.CutEmailSentHistory(emailsSent.ToArray(), null, emailSubject, PdfAttachementPath, DateTime.Now, _ec_att);
                            }

                            // Send now, otherwise save or open the draft depending on
                            // SendInBackground.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                // Background mode keeps the draft without showing a window.
                                if (SendInBackground)
                                {
                                    // Saving ends this method's work. The saved draft stays with
                                    // the connector.
                                    InternalEmail.Save(LastSentMessageIndex);    //Save Draft for later Sending.
                                }
                                else
                                {
                                    InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                                }
                            }
                            // Cleared once the draft has been sent, saved or shown.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message, and no draft is made.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(7444), StringResources.Strings.FJXR3KWvpK(7526), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Initialization failed: a resource message.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(7548), StringResources.Strings.FJXR3KWvpK(7626), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures are shown without discarding the draft.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Any other failure discards the draft at the saved index and shows the error.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Decides whether the contact on the other side of a relationship record should be
        /// addressed. It picks the other party and the relationship label seen from that side,
        /// strips rich text from Status, and accepts the contact when the status is blank or equal
        /// to one resource string. Otherwise, unless the status equals an excluded string ignoring
        /// case, it accepts the contact only when AttachMentSubject equals one of several resource
        /// format strings filled with the label. Some of these also require a particular status.
        /// </summary>
        private bool TryGetRelatedContact(Act.Framework.Contacts.Contact contact, Act.Framework.Associations.Association associate, string AttachMentSubject, out Act.Framework.Contacts.Contact RelatedTO)
        {
            // Set to null first so every false return leaves the out value null.
            RelatedTO = null;
            // Assigned in both branches below before it is used.
            Act.Framework.Contacts.Contact RelatedContact;
            // The relationship label as read from the other party's side, used to fill the format
            // strings.
            string ManagerRelationship = null;
            // A relationship record has two sides. When contact is EntityOne, the other party is
            // EntityTwo and the label is RelationshipOfTwoToOne; the reverse applies otherwise.
            // Both sides are cast to Contact, so a non-contact entity throws InvalidCastException
            // up to the caller's handler.
            if (associate.EntityOne.ID == contact.ID)
            {
                // The other party is EntityTwo because contact matched EntityOne.
                RelatedContact = (Act.Framework.Contacts.Contact)associate.EntityTwo;
                // The label for the direction from EntityTwo back to EntityOne.
                ManagerRelationship = associate.Fields[Act.Framework.Associations.StandardField.RelationshipOfTwoToOne].ToString();
            }
            else
            {
                // contact did not match EntityOne, so EntityOne is taken as the other party.
                RelatedContact = (Act.Framework.Contacts.Contact)associate.EntityOne;
                // The label for the opposite direction, from EntityOne to EntityTwo.
                ManagerRelationship = associate.Fields[Act.Framework.Associations.StandardField.RelationshipOfOneToTwo].ToString();
            }
            // Status may hold rich-text formatting. Stripping it first lets the plain string
            // comparisons below work.
            string RStatus = IxviVex.ActClass2.remove_RichTextFormating(associate.Fields[Act.Framework.Associations.StandardField.Status].ToString());
            // A blank status, or one equal to the first resource string under an ordinal,
            // case-sensitive ==, accepts the contact whatever the field's display name is.
            if (string.IsNullOrWhiteSpace(RStatus)
                || RStatus == StringResources.Strings.FJXR3KWvpK(7074))
            {
                // Accepted without checking AttachMentSubject.
                RelatedTO = RelatedContact;
                return true;
            }
            else if (!RStatus.Equals(StringResources.Strings.FJXR3KWvpK(7148), StringComparison.CurrentCultureIgnoreCase))
            {
                // Reached only when the status differs, ignoring case in the current culture, from
                // the excluded resource string; that status rejects the contact outright. Each
                // format string is filled with the relationship label, and the result is compared
                // with == against the field's display name.
                if ((AttachMentSubject == string.Format(StringResources.Strings.FJXR3KWvpK(7172), ManagerRelationship))
                    && (RStatus == StringResources.Strings.FJXR3KWvpK(7188)))
                {
                    // Accepted because both the formatted label and the status matched.
                    RelatedTO = RelatedContact;
                    return true;
                }
                // Three alternatives share one condition. The first two accept on the display name
                // alone. The parentheses tie the third display-name test to its own status test,
                // so only that alternative depends on status.
                if ((AttachMentSubject == string.Format(StringResources.Strings.FJXR3KWvpK(7238), ManagerRelationship))
                    || (AttachMentSubject == string.Format(StringResources.Strings.FJXR3KWvpK(7276), ManagerRelationship))
                    || ((AttachMentSubject == string.Format(StringResources.Strings.FJXR3KWvpK(7310), ManagerRelationship))
                    && (RStatus == StringResources.Strings.FJXR3KWvpK(7342))))
                {

                    // Accepted through one of the three label alternatives.
                    RelatedTO = RelatedContact;
                    return true;
                }
            }
            // Covers the excluded status, and any display name that matches none of the expected
            // label forms for this relationship.
            return false;
        }


        /// <summary>
        /// Works like SendEmailWithLookupAndRelationships without the suffix lookup. To and CC come
        /// from descriptors or related-contact wrappers, BCC from a semicolon-separated string, and
        /// recipients from fields other than Flag fields are tracked for history. Related contacts
        /// come straight from getRelatedContacts with no relationship filter, and a wrapper whose
        /// Relationship is blank targets contact itself.
        /// </summary>
        public void SendEmailWithFieldRecipients(Act.Framework.Contacts.Contact contact,
            Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity,
            object[] ToFields, object[] CCFields, string BCCEmail,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail, bool SendInBackground, string PdfAttachementPath)
        {
            // Same -1 rule as elsewhere, checked by the discard helper.
            int LastSentMessageIndex = -1;
            // IDs of To and CC recipients, with no duplicates, for the history call.
            List<string> emailsSent = new List<string>();

            // Set when a To or CC address comes from a field other than a Flag field, and passed
            // to the history call.
            bool _ec_att = false;

            // Kept outside the try so the general catch can pass it to the discard helper.
            Act.UI.Email.EmailConnector emailClient = null;
            try
            {
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    // The shared singleton connector, as in most methods here.
                    emailClient = Act.UI.Email.EmailConnector.Instance;
                    if (emailClient.Initialize(true))
                    {
                        if (emailClient.IsAccountReady())
                        {
                            // Every later call addresses this draft index.
                            LastSentMessageIndex = emailClient.NewDraft();
                            // A null or empty To array skips To.
                            if (ToFields != null && ToFields.Length > 0)
                            {
                                IList<string> emailsUsed = new List<string>();
                                string emailAddress = string.Empty;
                                foreach (object toField in ToFields)
                                {
                                    // A fresh list per entry keeps records from one field out of
                                    // the next.
                                    var entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = null;
                                    if (toField is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        if (toField is Act.Framework.Opportunities.OpportunityFieldDescriptor && opportunity != null) entities.Add(opportunity);
                                        else if (toField is Act.Framework.Groups.GroupFieldDescriptor && group != null) entities.Add(group);
                                        else if (toField is Act.Framework.Contacts.ContactFieldDescriptor && contact != null) entities.Add(contact);
                                        else if (toField is Act.Framework.Companies.CompanyFieldDescriptor && company != null) entities.Add(company);

                                        // Plain descriptors read from the one record chosen by
                                        // type above.
                                        fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)toField;
                                    }
                                    else if (toField is Quotes4Act_RelatedContactField && contact != null)
                                    {
                                        // The wrapper's descriptor names the field to read on each
                                        // related contact.
                                        fieldDescriptor = ((Quotes4Act_RelatedContactField)toField).FieldDescriptor;
                                        // Collected separately, then appended in one step below.
                                        var related_entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                        // IsNullOrWhiteSpace treats a relationship name made only
                                        // of spaces as blank, so the wrapper reads its field from
                                        // contact itself. Otherwise all contacts returned for that
                                        // relationship are used.
                                        if (string.IsNullOrWhiteSpace(((Quotes4Act_RelatedContactField)toField).Relationship))
                                        {
                                            /// "Relationship" is this Contact.
                                            related_entities.Add(contact);
                                        }
                                        else
                                        {
                                            // Every contact returned for the relationship is used,
                                            // with no status or label filtering.
                                            related_entities.AddRange(actClass2.Relationships.getRelatedContacts(contact, ((Quotes4Act_RelatedContactField)toField).Relationship));
                                        }
                                        // Appending in one step means the same contact could
                                        // appear more than once here. The address guard below
                                        // still keeps each address to one To entry.
                                        entities.AddRange(related_entities);
                                    }
                                    // entities always exists. This test drops entries that matched
                                    // neither branch.
                                    if (fieldDescriptor != null && entities != null)
                                    {
                                        foreach (Act.Framework.MutableEntities.MutableEntity entity in entities)
                                        {
                                            Guid entityID = entity.ID;
                                            emailAddress = actClass2.MutableEntities.getField_String(entity, fieldDescriptor);
                                            // Blank and repeated To addresses are skipped, using
                                            // case-sensitive comparison.
                                            if (!string.IsNullOrWhiteSpace(emailAddress) && !emailsUsed.Contains(emailAddress))
                                            {
                                                // Adds the address as both address and display name,
                                                // with the record ID as text.
                                                emailClient.ToAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                                emailsUsed.Add(emailAddress);
                                                if (!emailsSent.Contains(entityID.ToString())) emailsSent.Add(entityID.ToString());
                                                
                                                // Only fields whose type is not Flag turn on the
                                                // history flag.
                                                if (fieldDescriptor.ACTFieldType != Act.Framework.Database.FieldDataType.Flag)
                                                {
                                                    _ec_att = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // CC repeats these steps with its own duplicate list and a try around
                            // each add.
                            if (CCFields != null && CCFields.Length > 0)
                            {
                                IList<string> emailsUsed = new List<string>();
                                string emailAddress = string.Empty;
                                foreach (object ccField in CCFields)
                                {
                                    var entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = null;
                                    // The same type order picks the record for a plain CC
                                    // descriptor.
                                    if (ccField is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        if (ccField is Act.Framework.Opportunities.OpportunityFieldDescriptor && opportunity != null) entities.Add(opportunity);
                                        else if (ccField is Act.Framework.Groups.GroupFieldDescriptor && group != null) entities.Add(group);
                                        else if (ccField is Act.Framework.Contacts.ContactFieldDescriptor && contact != null) entities.Add(contact);
                                        else if (ccField is Act.Framework.Companies.CompanyFieldDescriptor && company != null) entities.Add(company);
                                        fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)ccField;
                                    }
                                    else if (ccField is Quotes4Act_RelatedContactField && contact != null)
                                    {   
                                        // A blank relationship name again targets contact itself.
                                        fieldDescriptor = ((Quotes4Act_RelatedContactField)ccField).FieldDescriptor;
                                        var related_entities = new List<Act.Framework.MutableEntities.MutableEntity>();
                                        // Spaces-only names count as blank here too.
                                        if (string.IsNullOrWhiteSpace(((Quotes4Act_RelatedContactField)ccField).Relationship))
                                        {
                                            /// "Relationship" is this Contact.
                                            related_entities.Add(contact);
                                        }
                                        else
                                        {
                                            // All contacts returned for the relationship are used
                                            // for CC.
                                            related_entities.AddRange(actClass2.Relationships.getRelatedContacts(contact, ((Quotes4Act_RelatedContactField)ccField).Relationship));
                                        }
                                        entities.AddRange(related_entities);
                                    }
                                    if (fieldDescriptor != null && entities != null)
                                    {
                                        foreach (Act.Framework.MutableEntities.MutableEntity entity in entities)
                                        {
                                            Guid entityID = entity.ID;
                                            emailAddress = actClass2.MutableEntities.getField_String(entity, fieldDescriptor);
                                            // Blank or repeated CC addresses are skipped.
                                            if (!string.IsNullOrWhiteSpace(emailAddress) && !emailsUsed.Contains(emailAddress))
                                            {
                                                try
                                                {
                                                    // Adds to CC. A failure jumps to the local catch.
                                                    emailClient.CCAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                                    emailsUsed.Add(emailAddress);
                                                    if (!emailsSent.Contains(entityID.ToString())) emailsSent.Add(entityID.ToString());
                                                    
                                                    // CC addresses from non-Flag fields also set the
                                                    // history flag.
                                                    if (fieldDescriptor.ACTFieldType != Act.Framework.Database.FieldDataType.Flag)
                                                    {
                                                        _ec_att = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // The error is shown and the loop moves on. The
                                                    // failed address is not recorded.
                                                    System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(6844), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A whitespace-only BCC string adds nothing.
                            if (!string.IsNullOrWhiteSpace(BCCEmail))
                            {
                                // Empty pieces between semicolons are dropped by
                                // RemoveEmptyEntries. The pieces are not trimmed.
                                foreach (string bccemail in BCCEmail.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    // The draft index is used to pick the message from
                                    // OutlookMailMessage.Messages. A null from the as-cast makes
                                    // the BCCAdd call throw, which the general handler catches.
                                    if (!string.IsNullOrEmpty(bccemail))
                                    {
                                        (Act.UI.Email.OutlookMailMessage.Messages[LastSentMessageIndex] as Act.UI.Email.OutlookMailMessage).BCCAdd(bccemail, bccemail, "", "", false);
                                    }
                                }
                            }
                            // Both branches set the HTML body whenever it is non-empty, whether
                            // the draft is saved in the background or not.
                            if (!string.IsNullOrEmpty(emailBody) && !SendInBackground)
                            {
                                // The foreground case, where SendInBackground is false.
                                emailClient.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            else if (emailBody != null && !emailBody.Equals(string.Empty))
                            {
                                // The background case, when the body is non-empty.
                                emailClient.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                emailClient.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // Applied regardless of which outcome follows.
                            emailClient.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            emailClient.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    emailClient.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                }
                            }
                            
                            // History is written before sending, saving or opening, and only when
                            // a PDF path is given. The last argument carries the non-Flag
                            // tracking.
                            if (PdfAttachementPath != null)
                            {
                                // The recorded IDs cover To and CC only.
                                actClass2.Framework.Histories.CutEmailSentHistory(emailsSent.ToArray(), null, emailSubject, PdfAttachementPath, DateTime.Now, _ec_att);
                            }

                            // Send now, otherwise save or open depending on SendInBackground.
                            if (SendOnBothSuccessAndFail)
                            {
                                emailClient.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                // True keeps the draft without showing it.
                                if (SendInBackground)
                                {
                                    emailClient.Save(LastSentMessageIndex);    //Save Draft for later Sending.
                                }
                                else
                                {
                                    emailClient.OpenDraftWindow(LastSentMessageIndex);
                                }
                            }
                            // Cleared after the draft has been sent, saved or shown.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message, and no draft is created.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6870), StringResources.Strings.FJXR3KWvpK(6952), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Initialization failed: a resource message.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(6974), StringResources.Strings.FJXR3KWvpK(7052), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures are shown with the application window as owner. The draft is
                // left in place.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft and report the error.
                _quotes4ActEmail_DiscardIfPossible(emailClient, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Uses typed descriptor arrays only, and a newly created OutlookEmailConnector instead of
        /// the shared singleton. Each To, CC and BCC descriptor is resolved through the
        /// getField_String overload that takes all four records. There is no duplicate guard, no
        /// relationship handling and no history call. SendInBackground chooses saving over opening
        /// when the draft is not sent at once.
        /// </summary>
        public void SendEmailWithFieldDescriptors(Act.Framework.Contacts.Contact contact,
            Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity,
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor[] ToFields, Act.Framework.MutableEntities.MutableEntityFieldDescriptor[] CCFields, Act.Framework.MutableEntities.MutableEntityFieldDescriptor[] BCCFields,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail, bool SendInBackground)
        {
            // Same -1 rule as elsewhere.
            int LastSentMessageIndex = -1;
            // Declared as the concrete connector type. The discard helper still accepts it where
            // an EmailConnector is expected.
            EmailConnectors.OutlookEmailConnector InternalEmail = null;
            try
            {
                // The same configuration and permission gate as the other methods.
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    // A new connector object is created for each call, rather than taking the
                    // singleton instance.
                    InternalEmail = new EmailConnectors.OutlookEmailConnector();
                    // This connector takes extra arguments on Initialize, IsAccountReady and
                    // NewDraft. Each call must succeed before the next is attempted, as in the
                    // singleton path.
                    if (InternalEmail.Initialize(true, false))
                    {
                        // A false result shows the account message below, and no draft is created.
                        if (InternalEmail.IsAccountReady(0))
                        {
                            // The returned index addresses this draft in the new connector only.
                            LastSentMessageIndex = InternalEmail.NewDraft(0, false);
                            // A null or empty array skips To.
                            if (ToFields != null && ToFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                // Each descriptor is resolved once against all four records.
                                foreach (Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor in ToFields)
                                {
                                    Guid entityID = Guid.Empty;
                                    // The helper returns the address and, through entityID, a
                                    // record ID.
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, company, group, opportunity, fieldDescriptor, out entityID);
                                    // To entries are added with whatever the helper returns. CC
                                    // and BCC below skip null or empty addresses.
                                    InternalEmail.ToAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                }
                            }
                            // A null or empty CC array skips CC.
                            if (CCFields != null && CCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor in CCFields)
                                {
                                    Guid entityID = Guid.Empty;
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, company, group, opportunity, fieldDescriptor, out entityID);
                                    // Only non-empty addresses reach the try around CCAdd.
                                    if (!string.IsNullOrEmpty(emailAddress))
                                        try
                                        {
                                            // Adds to CC. A failure is shown and the loop
                                            // continues.
                                            InternalEmail.CCAdd(LastSentMessageIndex, emailAddress, emailAddress, entityID.ToString(), "", true);
                                        }
                                        catch(Exception ex)
                                        {
                                            // A failed CC add is reported and skipped without
                                            // stopping the draft.
                                            System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(7668), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                        }
                                }
                            }
                            // BCC uses typed descriptors here, so no cast is needed.
                            if (BCCFields != null && BCCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor in BCCFields)
                                {
                                    Guid entityID = Guid.Empty;
                                    // Resolved the same way as To and CC.
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, company, group, opportunity, fieldDescriptor, out entityID);
                                    // BCC passes an empty display name and a trailing true.
                                    if (!string.IsNullOrEmpty(emailAddress)) InternalEmail.BCCAdd(LastSentMessageIndex, emailAddress, "", entityID.ToString(), "", true);
                                }
                            }
                            // The body is set as HTML only when it is non-empty.
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    // Each attachment goes through the three-argument overload
                                    // with false.
                                    InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName, false);
                                }
                            }
                            // Send now, otherwise save or open depending on SendInBackground.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                // Background mode saves the draft instead of showing it.
                                if (SendInBackground)
                                {
                                    InternalEmail.Save(LastSentMessageIndex);    //Save Draft for later Sending.
                                }
                                else
                                {
                                    InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                                }
                            }
                            // Cleared after the draft has been sent, saved or shown.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(7694), StringResources.Strings.FJXR3KWvpK(7776), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Initialization failed: a resource message.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(7798), StringResources.Strings.FJXR3KWvpK(7876), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures are reported without discarding.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft in this connector and report the error.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Resolves every recipient against a single record, contact, typed as MutableEntity. A
        /// plain descriptor reads from that record. A related-contact wrapper reads from one
        /// related contact, and only when the record is a Contact. BCC descriptors are read from
        /// the record directly and added by reflection. Attachments that are shortcut files are
        /// replaced by their targets.
        /// </summary>
        public void SendEmailWithAttachments(Act.Framework.MutableEntities.MutableEntity contact, object[] ToFields, object[] CCFields, object[] BCCFields,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail)
        {
            // Same -1 rule as elsewhere.
            int LastSentMessageIndex = -1;
            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                // The usual gate, which fails silently.
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    // The shared singleton connector.
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    if (InternalEmail.Initialize(true))
                    {
                        if (InternalEmail.IsAccountReady())
                        {
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            // A null or empty To array skips To.
                            if (ToFields != null && ToFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                // Entries are objects, tested by runtime type.
                                foreach (Object fieldDescriptor in ToFields)
                                {
                                    // Both locals must be set for the entry to add a recipient.
                                    Act.Framework.MutableEntities.MutableEntity _entity = null;
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor _fieldDescriptor = null;
                                    // Plain descriptors are read from the single record passed in.
                                    if (fieldDescriptor is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        // Every plain descriptor is read from this one record,
                                        // whatever kind of record the descriptor belongs to.
                                        _entity = contact;
                                        _fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)fieldDescriptor;
                                    }
                                    else if (fieldDescriptor is Quotes4Act_RelatedContactField && contact is Act.Framework.Contacts.Contact)
                                    {
                                        // The wrapper supplies the field to read on the related
                                        // contact.
                                        _fieldDescriptor = ((Quotes4Act_RelatedContactField)fieldDescriptor).FieldDescriptor;
                                        // Only one related contact is used, the one returned by
                                        // getRelatedContact. A null result leaves _entity null and
                                        // the entry is skipped.
                                        _entity = actClass2.Relationships.getRelatedContact((Act.Framework.Contacts.Contact)contact, ((Quotes4Act_RelatedContactField)fieldDescriptor).Relationship);
                                    }

                                    // Entries that matched neither branch, or found no related
                                    // contact, add nothing.
                                    if (_fieldDescriptor != null && _entity != null)
                                    {
                                        // Reads the field from the chosen record.
                                        emailAddress = actClass2.MutableEntities.getField_String(_entity, _fieldDescriptor);
                                        // To has no empty-address check here, and the
                                        // four-argument ToAdd carries the record ID.
                                        InternalEmail.ToAdd(LastSentMessageIndex, emailAddress, emailAddress, _entity.ID.ToString(), "");
                                    }
                                }
                            }
                            // CC uses the same record rules as To.
                            if (CCFields != null && CCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Object fieldDescriptor in CCFields)
                                {
                                    Act.Framework.MutableEntities.MutableEntity _entity = null;
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor _fieldDescriptor = null;
                                    if (fieldDescriptor is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        _entity = contact;
                                        _fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)fieldDescriptor;
                                    }
                                    else if (fieldDescriptor is Quotes4Act_RelatedContactField && contact is Act.Framework.Contacts.Contact)
                                    {
                                        _fieldDescriptor = ((Quotes4Act_RelatedContactField)fieldDescriptor).FieldDescriptor;
                                        _entity = actClass2.Relationships.getRelatedContact((Act.Framework.Contacts.Contact)contact, ((Quotes4Act_RelatedContactField)fieldDescriptor).Relationship);
                                    }

                                    // Both locals must be set, as for To.
                                    if (_fieldDescriptor != null && _entity != null)
                                    {
                                        // Reads the CC address from the chosen record.
                                        emailAddress = actClass2.MutableEntities.getField_String(_entity, _fieldDescriptor);
                                        // Only non-empty addresses are tried.
                                        if (!string.IsNullOrEmpty(emailAddress))
                                            try
                                            {
                                                // Adds the address to CC with the record ID as text.
                                                InternalEmail.CCAdd(LastSentMessageIndex, emailAddress, emailAddress, _entity.ID.ToString(), "", true);
                                            }
                                            catch(Exception ex)
                                            {
                                                // A failed CC add is shown and skipped.
                                                System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(7898), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                            }
                                            
                                    }
                                }
                            }
                            // BCC reads only from the single record passed in.
                            if (BCCFields != null && BCCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                // Entries must be plain descriptors, because of the cast below.
                                foreach (Object fieldDescriptor in BCCFields)
                                {
                                    // The cast throws for a related-contact wrapper, and that
                                    // exception reaches the general handler.
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)fieldDescriptor);
                                    // Empty addresses are skipped.
                                    if (!string.IsNullOrEmpty(emailAddress))
                                    {
                                        // BCCAdd is called by reflection on the connector with
                                        // four arguments and no draft index. The method is found
                                        // by name at run time, so a signature mismatch shows up
                                        // only when this line runs.
                                        IxviVex.ActClass_Reflection.invokeMethod(InternalEmail, "BCCAdd", new object[] { emailAddress, emailAddress, "", 3 });
                                    }
                                }
                            }
                            // The body is set as HTML when it is non-empty.
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // A null array means no attachments.
                            if (fileAttachements != null)
                            {
                                // Each file name is checked for a shortcut extension before it is
                                // attached.
                                foreach (string fileName in fileAttachements)
                                {
                                    // A name ending in .lnk, compared ignoring case, is opened as
                                    // a Windows Script Host shortcut, and its TargetPath is
                                    // attached instead. Example: "Report.LNK" attaches the file
                                    // the shortcut points to.
                                    if (fileName.EndsWith(".lnk", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // A new shell object is created for each shortcut.
                                        IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                                        // CreateShortcut on an existing path loads that shortcut's
                                        // settings. Nothing is written unless Save is called.
                                        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)(shell).CreateShortcut(fileName);
                                        // The target is attached through the three-argument
                                        // overload with false, while ordinary files use the
                                        // two-argument call.
                                        InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, shortcut.TargetPath, false);
                                    }
                                    else
                                    {
                                        // Files that are not shortcuts are attached as given.
                                        InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                    }
                                }
                            }

                            // Send now, or open the draft window. There is no background option
                            // here.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                // The user finishes the draft in the window.
                                InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                            }
                            // Cleared after the draft has been sent or shown.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(8040), StringResources.Strings.FJXR3KWvpK(8122), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Initialization failed: a resource message.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(8144), StringResources.Strings.FJXR3KWvpK(8222), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures are reported without discarding.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft and report the error.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Same flow as SendEmailWithAttachments, with two differences. A related-contact wrapper
        /// with a blank Relationship targets the record itself. Every added To, CC or BCC address
        /// is matched against FromEmailLookup, and the last match is kept in _first_ec.
        /// </summary>
        public void SendEmailWithLookupAndAttachments(Dictionary<string, string> FromEmailLookup, Act.Framework.MutableEntities.MutableEntity contact, object[] ToFields, object[] CCFields, object[] BCCFields,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements,
            bool SendOnBothSuccessAndFail)
        {
            // Same -1 rule as elsewhere.
            int LastSentMessageIndex = -1;
            // The last lookup value matched. To is matched first, then CC, then BCC.
            string _first_ec = null;

            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    if (InternalEmail.Initialize(true))
                    {
                        if (InternalEmail.IsAccountReady())
                        {
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            // A null or empty To array skips To.
                            if (ToFields != null && ToFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Object fieldDescriptor in ToFields)
                                {
                                    Act.Framework.MutableEntities.MutableEntity _entity = null;
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor _fieldDescriptor = null;
                                    // Plain descriptors are read from the single record.
                                    if (fieldDescriptor is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        _entity = contact;
                                        _fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)fieldDescriptor;
                                    }
                                    else if (fieldDescriptor is Quotes4Act_RelatedContactField && contact is Act.Framework.Contacts.Contact)
                                    {
                                        // The wrapper names the field to read.
                                        _fieldDescriptor = ((Quotes4Act_RelatedContactField)fieldDescriptor).FieldDescriptor;
                                        // A blank relationship name reads from the record itself.
                                        // Spaces-only names count as blank.
                                        if (string.IsNullOrWhiteSpace(((Quotes4Act_RelatedContactField)fieldDescriptor).Relationship))
                                        {
                                            /// Related as Self.
                                            _entity = (Act.Framework.Contacts.Contact)contact;
                                        }
                                        else
                                        {
                                            // Otherwise one related contact is looked up. A null
                                            // result skips the entry.
                                            _entity = actClass2.Relationships.getRelatedContact((Act.Framework.Contacts.Contact)contact, ((Quotes4Act_RelatedContactField)fieldDescriptor).Relationship);
                                        }
                                    }

                                    // Both locals must be set for a To entry to be added.
                                    if (_fieldDescriptor != null && _entity != null)
                                    {
                                        // Reads the To address from the chosen record.
                                        emailAddress = actClass2.MutableEntities.getField_String(_entity, _fieldDescriptor);
                                        // Added without an empty-address check. The lookup below
                                        // ignores blank addresses.
                                        InternalEmail.ToAdd(LastSentMessageIndex, emailAddress, emailAddress, _entity.ID.ToString(), "");
                                        // Suffix lookup on the address just added.
                                        string _emailFromE = FindEmailLookupMatch(FromEmailLookup, emailAddress);
                                        // No match leaves the earlier value in place.
                                        if (_emailFromE != null)
                                        {
                                            // A To match can be replaced by later CC or BCC
                                            // matches.
                                            _first_ec = _emailFromE;
                                        }
                                    }
                                }
                            }
                            // CC follows the To record rules, with a try around each add.
                            if (CCFields != null && CCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Object fieldDescriptor in CCFields)
                                {
                                    Act.Framework.MutableEntities.MutableEntity _entity = null;
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor _fieldDescriptor = null;
                                    if (fieldDescriptor is Act.Framework.MutableEntities.MutableEntityFieldDescriptor)
                                    {
                                        _entity = contact;
                                        _fieldDescriptor = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)fieldDescriptor;
                                    }
                                    else if (fieldDescriptor is Quotes4Act_RelatedContactField && contact is Act.Framework.Contacts.Contact)
                                    {
                                        _fieldDescriptor = ((Quotes4Act_RelatedContactField)fieldDescriptor).FieldDescriptor;
                                        // The same blank-relationship rule as for To.
                                        if (string.IsNullOrWhiteSpace(((Quotes4Act_RelatedContactField)fieldDescriptor).Relationship))
                                        {
                                            /// Related as Self.
                                            _entity = (Act.Framework.Contacts.Contact)contact;
                                        }
                                        else
                                        {
                                            _entity = actClass2.Relationships.getRelatedContact((Act.Framework.Contacts.Contact)contact, ((Quotes4Act_RelatedContactField)fieldDescriptor).Relationship);
                                        }
                                    }

                                    if (_fieldDescriptor != null && _entity != null)
                                    {
                                        emailAddress = actClass2.MutableEntities.getField_String(_entity, _fieldDescriptor);
                                        // Only non-empty CC addresses are tried.
                                        if (!string.IsNullOrEmpty(emailAddress))
                                            try
                                            {
                                                // Added first, so the lookup below runs only when
                                                // CCAdd succeeds.
                                                InternalEmail.CCAdd(LastSentMessageIndex, emailAddress, emailAddress, _entity.ID.ToString(), "", true);

                                                // A CC match replaces any To match.
                                                string _emailFromE = FindEmailLookupMatch(FromEmailLookup, emailAddress);
                                                if (_emailFromE != null)
                                                {
                                                    _first_ec = _emailFromE;
                                                }
                                            }
                                            catch(Exception ex)
                                            {
                                                // A failed CC add is shown and skipped, and its
                                                // lookup is not applied.
                                                System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(8244), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                            }   
                                    }
                                }
                            }
                            // BCC reads from the single record and must hold plain descriptors.
                            if (BCCFields != null && BCCFields.Length > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Object fieldDescriptor in BCCFields)
                                {
                                    // The cast throws for a related-contact wrapper, which the
                                    // general handler catches.
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)fieldDescriptor);
                                    if (!string.IsNullOrEmpty(emailAddress))
                                    {
                                        // BCCAdd is invoked by reflection with four arguments, as
                                        // in SendEmailWithAttachments.
                                        IxviVex.ActClass_Reflection.invokeMethod(InternalEmail, "BCCAdd", new object[] { emailAddress, emailAddress, "", 3 });
                                        // BCC matches are applied last and override earlier ones.
                                        string _emailFromE = FindEmailLookupMatch(FromEmailLookup, emailAddress);
                                        if (_emailFromE != null)
                                        {
                                            _first_ec = _emailFromE;
                                        }
                                    }
                                }
                            }
                            // The body is set as HTML when it is non-empty.
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // Attachments follow the same shortcut handling as
                            // SendEmailWithAttachments.
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    // .lnk names, compared ignoring case, are replaced by their
                                    // shortcut targets.
                                    if (fileName.EndsWith(".lnk", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                                        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)(shell).CreateShortcut(fileName);
                                        InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, shortcut.TargetPath, false);
                                    }
                                    else
                                    {
                                        InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                    }
                                }
                            }

                            // Send now, or open the draft window.
                            if (SendOnBothSuccessAndFail)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                            }
                            // Cleared after the draft has been sent or shown.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(8386), StringResources.Strings.FJXR3KWvpK(8468), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(8490), StringResources.Strings.FJXR3KWvpK(8568), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures are reported without discarding.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft and report the error.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Addresses a draft to whole contact lists. To addresses come from the extra descriptors
        /// named in additionalToEmailFields, one per field per contact. CC and BCC read the field
        /// named "Account.Email" and also pass the contact's full name and company.
        /// BitNoEntityLoadBack chooses sending (true) or opening the draft window (false). There is
        /// no background save.
        /// </summary>
        public void SendEmailToContactLists(Act.Framework.Contacts.ContactList _contactTo, Act.Framework.Contacts.ContactList _contactsCC, Act.Framework.Contacts.ContactList _contactsBcc,
            string emailSubject, string emailBody, Act.Framework.Preferences.Enums.EmailCreateHistoryType emailCreateHistoryType,
            bool UseReceipt, bool CreateHistory, string[] fileAttachements, string[] additionalToEmailFields, bool BitNoEntityLoadBack)
        {
            // Same -1 rule as elsewhere.
            int LastSentMessageIndex = -1;
            Act.UI.Email.EmailConnector InternalEmail = null;
            try
            {
                // Filled only after the account check, from the names the caller supplies.
                List<Act.Framework.MutableEntities.MutableEntityFieldDescriptor> additionalToFieldList = new List<Act.Framework.MutableEntities.MutableEntityFieldDescriptor>();
                // Resolved before the email checks and used for every CC and BCC contact. The
                // string is passed as a field name to GetMutableEntityFieldDescriptor.
                Act.Framework.MutableEntities.MutableEntityFieldDescriptor emailAddressFieldDescriptor = actClass2.actapp.ActFramework.Contacts.GetMutableEntityFieldDescriptor("Account.Email", true);
                // The usual gate, which fails silently.
                if (actClass2.actapp.UIEmailManager.ConfigurationVerification() && actClass2.actapp.UIEmailManager.CanEmail())
                {
                    InternalEmail = Act.UI.Email.EmailConnector.Instance;
                    if (InternalEmail.Initialize(true))
                    {
                        // The extra To fields are resolved only once the account is ready.
                        if (InternalEmail.IsAccountReady())
                        {
                            // Names that resolve to no descriptor are dropped. If the array is
                            // null or none of the names resolve, the list stays empty and no To
                            // recipients are added, even when _contactTo holds contacts.
                            if (additionalToEmailFields != null)
                            {
                                // Field names are looked up in order, and their descriptors keep
                                // that order.
                                for (int n = 0; n < additionalToEmailFields.Length; n++)
                                {
                                    // The lookup uses the same form as the "Account.Email" lookup
                                    // above.
                                    Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = actClass2.actapp.ActFramework.Contacts.GetMutableEntityFieldDescriptor(additionalToEmailFields[n], true);
                                    // A null descriptor is skipped rather than added.
                                    if (fieldDescriptor != null)
                                    {
                                        additionalToFieldList.Add(fieldDescriptor);
                                    }
                                }
                            }
                            // Created after the field list so the draft exists only once the
                            // descriptors are known.
                            LastSentMessageIndex = InternalEmail.NewDraft();
                            // A null or empty To list skips To.
                            if (_contactTo != null && _contactTo.Count > 0)
                            {
                                string emailAddress = string.Empty;
                                // Each contact contributes one address per resolved field.
                                foreach (Act.Framework.Contacts.Contact contact in _contactTo)
                                {
                                    // Example: two contacts and two resolved fields give four
                                    // ToAdd calls, each with an empty display name and the
                                    // contact's ID. Empty addresses are not filtered here.
                                    foreach (Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor in additionalToFieldList)
                                    {
                                        // Reads each listed field from the contact.
                                        emailAddress = actClass2.MutableEntities.getField_String(contact, fieldDescriptor);
                                        // The display name is left empty for To, while CC and BCC
                                        // pass the full name.
                                        InternalEmail.ToAdd(LastSentMessageIndex, emailAddress, "", contact.ID.ToString(), "");
                                    }
                                }
                            }
                            // A null or empty CC list skips CC.
                            if (_contactsCC != null && _contactsCC.Count > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Act.Framework.Contacts.Contact contact in _contactsCC)
                                {
                                    // CC reads the single address field resolved earlier.
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, emailAddressFieldDescriptor);
                                    // Contacts with no address are skipped.
                                    if (!string.IsNullOrEmpty(emailAddress))
                                    {
                                        // CC and BCC pass the contact's full name and company
                                        // along with the address and the record ID.
                                        InternalEmail.CCAdd(LastSentMessageIndex, emailAddress, contact.FullName, contact.ID.ToString(), contact.Company);
                                    }
                                }
                            }
                            if (_contactsBcc != null && _contactsBcc.Count > 0)
                            {
                                string emailAddress = string.Empty;
                                foreach (Act.Framework.Contacts.Contact contact in _contactsBcc)
                                {
                                    emailAddress = actClass2.MutableEntities.getField_String(contact, emailAddressFieldDescriptor);
                                    if (!string.IsNullOrEmpty(emailAddress))
                                    {
                                        // BCC uses the same argument pattern as CCAdd.
                                        InternalEmail.BCCAdd(LastSentMessageIndex, emailAddress, contact.FullName, contact.ID.ToString(), contact.Company);
                                    }
                                }
                            }
                            // The body is set as HTML when it is non-empty.
                            if (!string.IsNullOrEmpty(emailBody))
                            {
                                InternalEmail.SetBody(LastSentMessageIndex, true, Act.UI.Email.MimeType.text_html, emailBody);
                            }
                            InternalEmail.SetCreateHistory(LastSentMessageIndex, emailCreateHistoryType, CreateHistory);
                            InternalEmail.SetReturnReceipt(LastSentMessageIndex, UseReceipt);
                            if (!string.IsNullOrEmpty(emailSubject))
                            {
                                InternalEmail.SetSubject(LastSentMessageIndex, emailSubject);
                            }
                            // Attachment names are passed as given. There is no shortcut handling
                            // here.
                            if (fileAttachements != null)
                            {
                                foreach (string fileName in fileAttachements)
                                {
                                    InternalEmail.AttachmentFileNameAdd(LastSentMessageIndex, fileName);
                                }
                            }
                            // True sends now. False opens the draft window.
                            if (BitNoEntityLoadBack)
                            {
                                InternalEmail.Send(LastSentMessageIndex);
                            }
                            else
                            {
                                InternalEmail.OpenDraftWindow(LastSentMessageIndex);
                            }
                            // Cleared after the draft has been sent or shown.
                            LastSentMessageIndex = -1;
                        }
                        else
                        {
                            // Account not ready: a resource message.
                            System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(8646), StringResources.Strings.FJXR3KWvpK(8728), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        // Initialization failed: a resource message.
                        System.Windows.Forms.MessageBox.Show(StringResources.Strings.FJXR3KWvpK(8750), StringResources.Strings.FJXR3KWvpK(8828), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException exe)
            {
                // External failures, including any from the field lookups before the gate, are
                // shown without discarding.
                System.Windows.Forms.MessageBox.Show(actClass2.actapp, exe.Message, System.Windows.Forms.Application.ProductName);
            }
            catch (Exception ex)
            {
                // Other failures discard the draft and report the error.
                _quotes4ActEmail_DiscardIfPossible(InternalEmail, LastSentMessageIndex, ex);
            }
        }

        /// <summary>
        /// Maps an address to a lookup value by suffix. It returns the value of the first key the
        /// address ends with, ignoring case under the current culture. It returns null when the
        /// dictionary is null, the address is blank, or no key matches. Example: keys "d1" and "1"
        /// both match an address ending in "d1", and which value comes back depends on the
        /// dictionary's enumeration order.
        /// </summary>
        public string FindEmailLookupMatch(Dictionary<string, string> FromEmailLookup, string ec_email)
        {
            // A null dictionary or a blank address skips the scan and falls through to null.
            if (FromEmailLookup != null && !string.IsNullOrWhiteSpace(ec_email))
                foreach (string ec_end in FromEmailLookup.Keys)
                {
                    // An empty key would match every address, because EndsWith returns true for an
                    // empty string.
                    if (ec_email.EndsWith(ec_end, StringComparison.CurrentCultureIgnoreCase))
                        return FromEmailLookup[ec_end];
                }
            // Reached when no key is a suffix of the address.
            return null;
        }

        /// <summary>
        /// Reads a property named CurrentWordProcessorManager from the correspondence manager by
        /// reflection.
        /// </summary>
        private Act.UI.Correspondence.IWordProcessorManager CurrentWordProcessorManager
        {
            get
            {
                // The as-cast yields null when the value is not an IWordProcessorManager.
                Act.UI.Correspondence.IWordProcessorManager processorManager = IxviVex.ActClass_Reflection.getProperty(actClass2.actapp.UICorrespondenceManager, "CurrentWordProcessorManager") as Act.UI.Correspondence.IWordProcessorManager;
                return processorManager;
            }
        }


        /// <summary>
        /// Shared cleanup for every general catch here. It discards the draft at MessageIndex when
        /// a connector exists and the index is not -1. Any error from that discard is ignored, so
        /// it cannot replace the original exception. In finally it shows the original exception's
        /// message unless Silence is true. Every call in this class leaves Silence at false, so the
        /// message is always shown.
        /// </summary>
        private void _quotes4ActEmail_DiscardIfPossible(Act.UI.Email.EmailConnector emailConnector, int MessageIndex, Exception ex, bool Silence=false)
        {
            try
            {
                // A null connector means the failure came before the singleton was fetched. An
                // index of -1 means no draft was created, or it was already sent, saved or shown.
                if (emailConnector != null && MessageIndex != -1)
                {
                    // Removes the unfinished draft so it is not left behind in the connector.
                    emailConnector.Discard(MessageIndex);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs even when Discard throws, so the user sees the original error rather than
                // the discard failure.
                if (!Silence)
                {
                    // Shows the original exception's message with a resource caption and a hand
                    // icon.
                    System.Windows.Forms.MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(8850), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
        }
    }
}
