/*
 * Creates and saves Act! notes for a contact through the class's ActFramework field, each filed
 * under the incoming-call note type.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Act.Framework;
using Act.Framework.License;
using Act.Framework.Contacts;
using Act.Framework.Notes;
using Act.Framework.Projects;
using Act.Framework.Reports;
using Act.Framework.Tasks;
using Act.UI;
using Act.UI.EmailMessaging;
using Act.Shared.Collections;
using Act.Shared.Windows.Forms;
using Act.UI.Controls;

namespace IxviVex
{
    public class ActClass_Notes
    {
        private ActClass2 ActClass2 = default(ActClass2);
        private Act.Framework.ActFramework ActFramework = default(Act.Framework.ActFramework);
        private Act.UI.ActApplication ActApplication = default(Act.UI.ActApplication);
        /// <summary>
        /// The caller supplies the contact, the note's date, its text and a privacy flag, and gets
        /// back a Note that has already been committed.
        /// </summary>
        public Note addNote(Contact _Contact, System.DateTime _DateTime, string _Details, bool _isPrivate)
        {
            // The note type is fixed here, so every note made by this method is filed as an
            // incoming call.
            NoteType noteTypeForIncomingCall = new NoteType(SystemNoteType.IncomingCall);
            Note thisAct = ActFramework.Notes.CreateNote(noteTypeForIncomingCall, _Details, _DateTime, _isPrivate, _Contact);
            // Update commits the new note before it is handed back.
            thisAct.Update();
            return thisAct;
        }
    }
}
