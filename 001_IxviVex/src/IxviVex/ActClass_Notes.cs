/*
 * Adds a note to a contact through the Act framework held by an ActClass2 instance. The
 * constructor copies that instance's Framework and actapp references into fields. addNote then
 * uses the framework's Notes to create the note and save it.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Net.Mail;
using System.Net.Security;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.CSharp;
using Act.Framework.Opportunities;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;

using Act.Shared;
using Act.Shared.Collections;
using Act.Framework;


using Act.Shared.Utilities;

using Act.UI;
using Act.UI.Core;
using System.Diagnostics.CodeAnalysis;

namespace IxviVex
{
    public class ActClass_Notes
    {
        private ActClass2 ACTCLASS;

        private ActFramework actFramework;
        private ActApplication actApplication;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActClass_Notes(ActClass2 _ActClass2)
        {
            ACTCLASS = _ActClass2;

            actFramework = ACTCLASS.Framework;
            actApplication = ACTCLASS.actapp;
        }


        /// <summary>
        /// Every note gets the system type ResponseReceived, whatever the caller passes; the date,
        /// text, privacy flag and contact come from the arguments. Update is called on the new note
        /// before it is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public Note addNote(Contact _Contact, DateTime _DateTime, string _Details, bool _isPrivate)
        {
            NoteType ntyNoteType = new NoteType(SystemNoteType.ResponseReceived);
            Note ntyNote = actFramework.Notes.CreateNote(ntyNoteType, _Details, _DateTime, _isPrivate, _Contact);
            ntyNote.Update();
            return ntyNote;
        }

    }
}
