/*
 * Wraps two outside automation surfaces: user lookups against an Act framework session taken from
 * an ActClass2, and a Word instance driven through COM interop. WordClass opens or creates a
 * document, writes formatted text at the selection, reads it back and closes. It either attaches
 * to a running Word or starts one, and it keeps the application, document and selection in fields.
 * A constructor or Open must set doc before the write and read methods run, and Close then lets go
 * of the document before the application. MessageFilter installs a per-thread COM message filter
 * so that calls Word rejects as busy are retried instead of failing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxviVex
{
    /// <summary>
    /// The constructor copies the framework and application references once, so every later lookup
    /// uses the objects the given ActClass2 exposed at that moment.
    /// </summary>
    public class ActClass_Users
    {
        public ActClass_Users (ActClass2 _ActClass2)
        {
            this.customerClass = _ActClass2;
            this.act = customerClass.Framework;
            this.actapp = customerClass.actapp;
        }

        ActClass2 customerClass;
        Act.Framework.ActFramework act;
        Act.UI.ActApplication actapp;

        /// <summary>
        /// Returns the contact record linked to the logged-in user by passing CurrentUser to the
        /// overload below.
        /// </summary>
        public Act.Framework.Contacts.Contact get_MyRecord ()
        {
            Act.Framework.Contacts.Contact io_contact = get_MyRecord ( act.CurrentUser );
            return io_contact;
        }

        public Act.Framework.Contacts.Contact get_MyRecord (Act.Framework.Users.User _User )
        {
            // The contact is read from the user without a check, so the caller must pass a
            // non-null user.
            Act.Framework.Contacts.Contact io_contact = _User.Contact;
            return io_contact;
        }

        public Act.Framework.Users.User getUser (Guid _UserID)
        {
            Act.Framework.Users.User io_User = act.Users.GetUser ( _UserID );
            return io_User;
        }

        /// <summary>
        /// The framework's name lookup is tried first. Only when it returns null and tryBoth is
        /// true does the method fall back to matching display names, so a match from the first
        /// lookup always wins. Example: getUser("Sam Lee", true) with no hit from GetUser scans the
        /// display names instead.
        /// </summary>
        public Act.Framework.Users.User getUser (string userName, bool tryBoth = false)
        {
            Act.Framework.Users.User io_User = act.Users.GetUser ( userName );

            bool TryingBoth0 = io_User == null && tryBoth;
            if (TryingBoth0)
            {
                io_User = this.getUser_FromDisplayName ( userName );
            }

            return io_User;
        }

        /// <summary>
        /// This is a linear scan using C# string equality, which is ordinal and case-sensitive. It
        /// returns the first match in the collection's order, or null if nothing matches, so
        /// duplicate display names resolve to whichever comes first.
        /// </summary>
        public Act.Framework.Users.User getUser_FromDisplayName (string _UserDisplayName)
        {
            foreach (Act.Framework.Users.User _User in act.Users.Users)
            {
                bool match0 = _User.DisplayName == _UserDisplayName;
                if (match0) return _User;
            }
            return null;
        }

        /// <summary>
        /// Is the current user an Administrator or Manager?
        /// </summary>
        public bool isAdimistratorOrManager ()
        {
            bool io_Return = isAdimistratorOrManager ( act.CurrentUser );
            return io_Return;
        }
        /// <summary>
        /// Returns true only when the user's role equals the framework's Administrator role or its
        /// Manager role; every other role gives false.
        /// </summary>
        public bool isAdimistratorOrManager ( Act.Framework.Users.User _User )
        {
            bool io_Return = _User.Role == act.Roles.Role_Administrator || _User.Role == act.Roles.Role_Manager;
            return io_Return;
        }
    }

    /// <summary>
    /// The write and read helpers go through wordApp.ActiveWindow rather than doc. They therefore
    /// act on whichever document is active, which is doc only while it stays in front.
    /// </summary>
    public class WordClass
    {
        /// <summary>
        /// This field and missing both hold Type.Missing once a constructor runs. Word's optional
        /// parameters are passed by ref, and C# ref arguments need a variable, so these fields
        /// stand in for omitted arguments.
        /// </summary>
        public object TypeMissing;
        public Microsoft.Office.Interop.Word._Application wordApp;
        public object missing;
        public Microsoft.Office.Interop.Word._Document doc;
        public Microsoft.Office.Interop.Word.Selection currentSelection;
        /// <summary>
        /// Set while Open makes its single retry, so that a failure inside the retry is rethrown
        /// instead of starting another one.
        /// </summary>
        private bool openRetrying;

        /// <summary>
        /// Attaches to or starts Word, then hides it with alerts off. No document is opened, so doc
        /// and currentSelection stay null until Open is called.
        /// </summary>
        public WordClass ()
        {
            TypeMissing = System.Type.Missing;
            missing = System.Type.Missing;
            NewWordApplication ();
            wordApp.Visible = false;
            wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
        }

        /// <summary>
        /// visible is unboxed as bool and filename cast to string, so they must hold those types; a
        /// null filename passes the cast and takes the Add branch.
        /// </summary>
        public WordClass (Object filename, Object visible, bool editTemplate, Object readOnly)
        {
            TypeMissing = System.Type.Missing;
            missing = System.Type.Missing;
            NewWordApplication ();
            if ((bool) visible == false)
            {
                try
                {
                    wordApp.Visible = false;
                    wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                }
                catch { } // don't want unexpected crashes like (The RPC server is unavailable.(Exception from HRESULT: 0x80010001 (RPC_E_DISCONNECTED))).
            }
            // Held as dynamic so that the Open and Add calls below are bound at run time.
            dynamic docs = wordApp.Documents;

            // An existing file is opened only when editTemplate is true. Otherwise filename is
            // handed to Add as the template for a new document, and editTemplate becomes Add's
            // NewTemplate flag.
            if (!string.IsNullOrEmpty ( (string) filename ) && editTemplate)
            {
                // Documents.Open takes ConfirmConversions second and ReadOnly third, so readOnly
                // decides whether the file opens read-only.
                this.doc = docs.Open ( ref filename, ref missing, ref readOnly, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing );
            }
            else
            {
                object template_x = editTemplate;
                object newTemplate = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument;

                // Example: with filename "C:\t.dotx" and editTemplate false, a new blank-type
                // document is created from that template.
                this.doc = docs.Add ( ref filename, ref template_x, ref newTemplate, ref visible );
            }
            // The selection is captured from the new document's window at this point.
            this.currentSelection = this.doc.ActiveWindow.Selection;

            // Each release loop calls ReleaseComObject until the wrapper's count reaches zero.
            // Exceptions are swallowed so that cleanup never aborts construction.
            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( docs ) > 0) { }
            }
            catch { }

            // A Documents reference is fetched here only to be released. doc and wordApp are kept
            // for later calls.
            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( wordApp.Documents ) > 0) { }
            }
            catch { }
        }
        /// <summary>
        /// Follows the same flow as the overload above, except that a name ending in .doc or .docx
        /// is also opened in place when editTemplate is false. Example: "Report.DOCX" is
        /// lowercased, matches .docx and goes to Open. openReadonly supplies the ReadOnly argument.
        /// </summary>
        public WordClass (Object filename, Object visible, bool editTemplate, bool openReadonly = false)
        {
            TypeMissing = System.Type.Missing;
            missing = System.Type.Missing;
            NewWordApplication ();
            if ((bool) visible == false)
            {
                try
                {
                    wordApp.Visible = false;
                    wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                }
                catch { } // don't want unexpected crashes like (The RPC server is unavailable.(Exception from HRESULT: 0x80010001 (RPC_E_DISCONNECTED))).
            }
            dynamic docs = wordApp.Documents;

            if (!string.IsNullOrEmpty ( (string) filename ) && (editTemplate || ((string) filename).ToLower ().EndsWith ( ".doc" ) || ((string) filename).ToLower ().EndsWith ( ".docx" )))
            {
                // This false fills ConfirmConversions, so Word shows no conversion dialog.
                object oTemplate_x = false;
                object openReadonly_x = openReadonly;

                this.doc = docs.Open ( ref filename, ref oTemplate_x, ref openReadonly_x,
                    ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing,
                    ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing,
                    ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing,
                    ref TypeMissing );

            }
            else
            {
                object template_x = editTemplate;
                object newTemplate = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument;

                this.doc = docs.Add ( ref filename, ref template_x, ref newTemplate, ref visible );
            }

            this.currentSelection = this.doc.ActiveWindow.Selection;

            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( docs ) > 0) { }
            }
            catch { }

            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( wordApp.Documents ) > 0) { }
            }
            catch { }
        }

        /// <summary>
        /// Reuses the running Word if the ROT has one; GetActiveObject throws when none is
        /// registered, and that is the signal to start a new instance.
        /// </summary>
        public void NewWordApplication ()
        {
            try
            {
                // An instance attached this way may already hold other documents. That matters
                // later, because Close quits Word only when no documents remain.
                this.wordApp = (Microsoft.Office.Interop.Word.Application) Marshal.GetActiveObject ( "Word.Application" );
            }
            catch
            {
                this.wordApp = new Microsoft.Office.Interop.Word.Application ();
            }
        }

        /// <summary>
        /// On any failure the instance is recreated visible with alerts on and the call repeated.
        /// The retry drops open_readonly and is made only once; a second failure is rethrown.
        /// </summary>
        public void Open (object filename, object open_as_template, object visible, bool open_readonly = false)
        {
            try
            {
                // The bool casts sit inside the try, so a non-bool argument also lands in the
                // catch, and the retry then fails the same way and rethrows.
                wordApp.Visible = (bool) visible;
                wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;

                // This local shadows the missing field and carries the blank-document type into
                // Add's DocumentType argument.
                object missing = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument;
                // When true, filename is opened in place. When false, a new document is created
                // from it as a template, and open_as_template (false here) is passed as
                // NewTemplate.
                if ((bool) open_as_template)
                {
                    object oReadOnly = false;
                    object open_readonly_x = open_readonly;

                    this.doc =
                        wordApp.Documents.Open ( ref filename, ref oReadOnly, ref open_readonly_x, ref TypeMissing, ref TypeMissing,
                        ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing,
                        ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing, ref TypeMissing );
                }
                else
                {
                    this.doc =
                        wordApp.Documents.Add (
                        ref filename, ref open_as_template, ref missing, ref visible );
                }
                this.currentSelection = this.doc.ActiveWindow.Selection;
            }
            catch
            {
                if (openRetrying) throw;
                NewWordApplication ();
                // These settings only last until the recursive call, which resets Visible from the
                // visible argument and sets alerts back to none.
                wordApp.Visible = true;
                wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsAll;
                openRetrying = true;
                try
                {
                    Open ( filename, open_as_template, visible );
                }
                finally
                {
                    // Cleared in finally so that a later, separate Open call can retry again,
                    // whether this retry succeeded or threw.
                    openRetrying = false;
                }
            }
        }

        /// <summary>
        /// Closes the document with the given save choice and quits Word if nothing else is open,
        /// without forced COM release or garbage collection.
        /// </summary>
        public void Close (bool save)
        {
            Close ( save, true, true );
        }

        public void Close (bool save, bool close_document, bool quit = true)
        {
            Close ( save, close_document, quit, false );
        }

        /// <summary>
        /// Works in two stages, in order. First the document is closed if asked, optionally fully
        /// released, then dropped. Then comes the application: Word is quit only when it has no
        /// documents left; otherwise it is made visible and only this object's reference is
        /// dropped.
        /// </summary>
        public void Close (bool save, bool close_document, bool quit, bool perform_garbagecollection)
        {
            // When doc is already null the document stage is skipped, so calling Close again goes
            // straight to the application stage.
            if (wordApp != null && doc != null)
            {
                if (close_document)
                {
                    object oSave = save;
                    try
                    {
                        if (doc != null)
                        {
                            // missing fills OriginalFormat and RouteDocument. Errors are swallowed
                            // so that the application stage still runs.
                            doc.Close ( ref oSave, ref missing, ref missing );
                        }
                    }
                    catch { }

                }
                int numReleases = 0;
                // Looping until ReleaseComObject returns zero drops every reference count on the
                // wrapper. After that, any other holder of the same wrapper can no longer use it,
                // which is why this only happens on request.
                if (perform_garbagecollection)
                {
                    while ((numReleases = Marshal.ReleaseComObject ( doc )) > 0) ;
                }

                doc = null;
            }

            if (quit && wordApp != null)
            {
                // The count is read on the live instance, so documents open elsewhere in a shared
                // Word keep it running.
                if (wordApp.Documents == null || wordApp.Documents.Count == 0)
                {
                    try
                    {
                        // wdDoNotSaveChanges stops Quit from prompting. The call goes through the
                        // _Application interface, which avoids the clash between the Quit method
                        // and the Quit event on Application.
                        object oDoNotSave_x = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                        object oMissing = System.Type.Missing;
                        ((Microsoft.Office.Interop.Word._Application) wordApp.Application).Quit ( ref oDoNotSave_x, ref oMissing, ref oMissing );
                    }
                    catch { }



                    if (perform_garbagecollection)
                    {
                        try
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject ( wordApp.Application );
                        }
                        catch { }
                    }
                }
                else
                {
                    // Any remaining documents are left in a visible window instead of a hidden
                    // instance.
                    setVisible ( true );
                }
                int numReleases = 0;
                if (perform_garbagecollection)
                {
                    while ((numReleases = Marshal.ReleaseComObject ( wordApp )) > 0) ;
                }

                wordApp = null;
            }

            // Two collect-and-wait passes let the finalizers of released wrappers run, and then
            // reclaim what those finalizers freed.
            if (perform_garbagecollection)
            {
                GC.Collect ();
                GC.WaitForPendingFinalizers ();
                GC.Collect ();
                GC.WaitForPendingFinalizers ();
            }
        }

        /// <summary>
        /// Selects the whole main story of the active window and returns its text. The selection is
        /// left spanning the document, so any earlier cursor position is lost.
        /// </summary>
        public string readDocument ()
        {
            dynamic myWindow = wordApp.ActiveWindow;
            dynamic mySel = myWindow.Selection;
            mySel.WholeStory ();
            string io_str = mySel.Text;


            // Every release is wrapped in its own try, so a failed release never stops the text
            // from being returned.
            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( mySel ) > 0) { }
            }
            catch { }

            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( myWindow ) > 0) { }
            }
            catch { }


            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( wordApp.ActiveWindow.Selection ) > 0) { }
            }
            catch { }

            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject ( wordApp.ActiveWindow ) > 0) { }
            }
            catch { }

            return io_str;
        }

        /// <summary>
        /// Visible and DisplayAlerts change together: shown means all alerts, hidden means none.
        /// </summary>
        public void setVisible (bool visible)
        {
            wordApp.Visible = visible;
            wordApp.DisplayAlerts = visible ? Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsAll : Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;

            try { Marshal.ReleaseComObject ( wordApp.Visible ); }
            catch { }

            try { Marshal.ReleaseComObject ( wordApp.DisplayAlerts ); }
            catch { }
        }

        /// <summary>
        /// Every shorter overload ends in the five-argument version, with false for each flag it
        /// omits.
        /// </summary>
        public void writeToDocument (string text)
        {
            writeToDocument ( text, false, false, false, false );
        }
        public void writeToDocument (string text, bool overwrite)
        {
            writeToDocument ( text, overwrite, false, false, false );
        }
        public void writeToDocument (string text, bool overwrite, bool bold)
        {
            writeToDocument ( text, overwrite, bold, false, false );
        }
        public void writeToDocument (string text, bool overwrite, bool bold, bool underline)
        {
            writeToDocument ( text, overwrite, bold, underline, false );
        }
        /// <summary>
        /// The text is typed at the active window's selection. With overwrite, the whole story is
        /// selected first so the typed text replaces the contents. Bold, underline and italic apply
        /// only to this text and are then switched off. Example: writeToDocument("Total", false,
        /// true) types "Total" in bold, and the next write is plain.
        /// </summary>
        public void writeToDocument (string text, bool overwrite, bool bold, bool underline, bool italic)
        {
            dynamic myWindow = wordApp.ActiveWindow;
            dynamic mySel = myWindow.Selection;
            if (overwrite)
            {
                mySel.WholeStory ();
            }

            if (bold)
            {
                mySel.Font.Bold = 1;
            }

            if (underline)
            {
                mySel.Font.Underline = Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineSingle;
            }


            if (italic)
            {
                mySel.Font.Italic = 1;
            }
            mySel.TypeText ( text );

            mySel.Font.Bold = 0;
            mySel.Font.Underline = Microsoft.Office.Interop.Word.WdUnderline.wdUnderlineNone;
            mySel.Font.Italic = 0;

            mySel.Select ();
        }

        /// <summary>
        /// A single TypeParagraph ends the current line. writeParagraph types two, which leaves an
        /// empty paragraph between blocks.
        /// </summary>
        public void writeEndOfLine ()
        {
            dynamic myWindow = wordApp.ActiveWindow;
            dynamic mySel = myWindow.Selection;
            mySel.TypeParagraph ();
            mySel.Select ();
        }

        public void writeParagraph ()
        {
            dynamic myWindow = wordApp.ActiveWindow;
            dynamic mySel = myWindow.Selection;
            mySel.TypeParagraph ();
            mySel.TypeParagraph ();
            mySel.Select ();
        }

        public void writePageBreak ()
        {
            dynamic myWindow = wordApp.ActiveWindow;
            dynamic mySel = myWindow.Selection;

            // The break type is passed by ref to InsertBreak, so it needs a local variable.
            object missing = Microsoft.Office.Interop.Word.WdBreakType.wdPageBreak;
            mySel.InsertBreak ( ref missing );
            mySel.Select ();
        }

        /// <summary>
        /// Adds a rows-by-cols table at rng, with Word 9 default table behavior and columns
        /// auto-fitted to their content. Unlike the writers, it works on the given range rather
        /// than the selection.
        /// </summary>
        public Microsoft.Office.Interop.Word.Table writeTable (int rows, int cols, Microsoft.Office.Interop.Word.Range rng)
        {
            object wdWord9 = Microsoft.Office.Interop.Word.WdDefaultTableBehavior.wdWord9TableBehavior;
            object autoContent = Microsoft.Office.Interop.Word.WdAutoFitBehavior.wdAutoFitContent;

            Microsoft.Office.Interop.Word.Table tableReturn = rng.Tables.Add ( rng, rows, cols, ref wdWord9, ref autoContent );

            return tableReturn;
        }

        /// <summary>
        /// Copies through wordApp.Selection after selecting all of doc's content. This leaves the
        /// whole document selected and replaces the clipboard's contents.
        /// </summary>
        public void copyAllTextToClipboard ()
        {
            doc.Content.Select ();
            wordApp.Selection.Copy ();
        }

        /// <summary>
        /// Builds a zero-length range on doc just before the last character of dataRange. Example:
        /// End 120 gives Start = End = 119. The range is returned as object, ready for ref
        /// parameters.
        /// </summary>
        public object GetEndOfRange (Microsoft.Office.Interop.Word.Range dataRange)
        {
            object start = dataRange.End - 1;
            object end = dataRange.End - 1;

            Microsoft.Office.Interop.Word.Range rng = doc.Range ( ref start, ref end );

            object returnRange = rng;
            return returnRange;
        }
    }



    /// <summary>
    /// CoRegisterMessageFilter affects only the calling thread, and only a single-threaded
    /// apartment thread. Call Register before a run of Word calls and Revoke afterwards, on the
    /// same thread.
    /// </summary>
    public class MessageFilter : IOleMessageFilter
    {

        // Class containing the IOleMessageFilter
        // thread error-handling functions.

        // Start the filter.
        public static void Register ()
        {
            IOleMessageFilter newFilter = new MessageFilter ();
            IOleMessageFilter oldFilter = null;
            // The filter being replaced is discarded, so Revoke installs no filter rather than
            // restoring the previous one.
            CoRegisterMessageFilter ( newFilter, out oldFilter );
        }

        // Done with the filter, close it.
        public static void Revoke ()
        {
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter ( null, out oldFilter );
        }

        // IOleMessageFilter functions.
        // Handle incoming thread requests.
        int IOleMessageFilter.HandleInComingCall ( int dwCallType,
          IntPtr hTaskCaller, int dwTickCount, IntPtr
          lpInterfaceInfo )
        {
            //Return the flag SERVERCALL_ISHANDLED.
            return 0;
        }

        // Thread call was rejected, so try again.
        // This is for handling 'Object of type 'System.__ComObject' cannot be cast to type ...'
        int IOleMessageFilter.RetryRejectedCall ( IntPtr hTaskCallee,
          int dwTickCount, int dwRejectType )
        {
            // Any other rejection type returns -1, which cancels the call so that it fails with an
            // error.
            if (dwRejectType == 2)
            // flag = SERVERCALL_RETRYLATER.
            {
                // Retry the thread call immediately if return >=0 & 
                // <100.
                return 99;
            }
            // Too busy; cancel call.
            return -1;
        }

        int IOleMessageFilter.MessagePending ( IntPtr hTaskCallee,
          int dwTickCount, int dwPendingType )
        {
            //Return the flag PENDINGMSG_WAITDEFPROCESS.
            return 2;
        }
        [DllImport ( "Ole32.dll" )]
        private static extern int CoRegisterMessageFilter (IOleMessageFilter newFilter, out IOleMessageFilter oldFilter );


    }
}
