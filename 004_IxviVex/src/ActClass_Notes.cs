/*
 * Creates a note of the framework's built-in Note type for one contact through the framework
 * instance held in a field, updates it and returns it.
 */
#pragma warning disable 1591

namespace IxviVex
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	
	using Act.Shared.Collections;
	
	using Act.Framework;
	
	
	public class ActClass_Notes
	{
		
		private ActClass2 ac;

		/// <summary>
		/// Must be set before addNote is called, because addNote dereferences it without a null
		/// check.
		/// </summary>
		private Act.Framework.ActFramework actfwk;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Act.Framework.Notes.Note addNote(Act.Framework.Contacts.Contact _Contact, DateTime _DateTime, string _Details, bool _isPrivate)
		{
			Act.Framework.Notes.NoteType notetype = default(Act.Framework.Notes.NoteType);
			Act.Framework.Notes.Note ReturnVal = default(Act.Framework.Notes.Note);
			Act.Framework.Notes.Note newNote = default(Act.Framework.Notes.Note);
			// Every note made here gets the system Note type, while the text, date and privacy
			// flag come from the arguments.
			notetype = new Act.Framework.Notes.NoteType(Act.Framework.Notes.SystemNoteType.Note);
			newNote = this.actfwk.Notes.CreateNote(notetype, _Details, _DateTime, _isPrivate, _Contact);
			newNote.Update();
			ReturnVal = newNote;
			return ReturnVal;
		}
	}
}
