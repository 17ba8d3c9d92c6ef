/*
 * Fills text templates from Act framework records. The code scans a template character by
 * character and replaces each bracketed field descriptor with a value read from a contact,
 * company, opportunity, activity, history, group or user record. The square-bracket MergeText
 * family and the curly-brace MergeText_CurlyBackets family each pass their overloads down to one
 * full worker, which fills in defaults such as the ':' separator, the local time zone and the
 * current user's record. Both workers split a descriptor into a record kind and a field name, and
 * look the field up through the shared ActClass2 helper. Activity and history fields go to
 * GetActivityField and GetHistoryField. The Merge overloads either load a template file or pick an
 * opportunity's first contact and company, then call MergeText.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Opportunities;
using Act.Framework.Histories;
using Act.Framework.Activities;
using Act.Framework.MutableEntities;


namespace IxviVex
{
	/// <summary>
	/// The only field is the ActClass2 helper. Every merge keeps its working state in locals, so
	/// repeated merges on one instance do not affect each other.
	/// </summary>
	public class ActClass_TextMerge
	{
		/// <summary>
		/// Supplies the record lists, field descriptors, field getters and user lookups that every
		/// merge path calls. The instance methods use it without a null check, so the constructor
		/// must be given a usable one.
		/// </summary>
		private ActClass2 ActClass2;

		public ActClass_TextMerge( ActClass2 _ActClass2 )
		{
			this.ActClass2 = _ActClass2;
		}

		/// <summary>
		/// Reads the whole template file, then merges it with the first contact and first company
		/// linked to the opportunity, each taken in name order. The merge uses ':' as the separator
		/// and no activity.
		/// </summary>
		public string Merge( string _TemplateFilename, Opportunity _Opp )
		{
			// The reader is closed right after reading, so the file is not held open during the
			// record lookups.
			StreamReader _StreamReader = new StreamReader( _TemplateFilename );
			string _Text = _StreamReader.ReadToEnd();
			_StreamReader.Close();

			ContactList _Contacts = _Opp.GetContacts(ActClass2.Contacts.SortBy_ContactName);
			CompanyList _Companies = _Opp.GetCompanies(ActClass2.Companies.SortBy_CompanyName);

			// A null or empty list yields null. For example, an opportunity with no contacts
			// merges its contact fields as MergeText handles a null contact, rather than failing
			// here.
			Contact _Contact = ( _Contacts == null || _Contacts.Count == 0 ? null : _Contacts[0] );
			Company _Company = ( _Companies != null && _Companies.Count != 0 ? _Companies[0] : null );

			string _MergedText = this.MergeText( _Text, _Contact, _Company, _Opp, null );
			return _MergedText;
		}

		/// <summary>
		/// Same as the opportunity overload, but the caller chooses the contact and company. Any of
		/// the three records may be null.
		/// </summary>
		public string Merge( string _TemplateFilename, Contact _Contact, Company _Company, Opportunity _Opp )
		{
			StreamReader _StreamReader = new StreamReader( _TemplateFilename );
			string _Text = _StreamReader.ReadToEnd();
			_StreamReader.Close();

			string _MergedText = this.MergeText( _Text, _Contact, _Company, _Opp, null );
			return _MergedText;
		}

		/// <summary>
		/// Like the first Merge overload, but takes the template text itself rather than a file
		/// name.
		/// </summary>
		public string Merge_Text( string _TemplateText, Opportunity _Opp )
		{
			ContactList _Contacts = _Opp.GetContacts( ActClass2.Contacts.SortBy_ContactName );
			CompanyList _Companies = _Opp.GetCompanies( ActClass2.Companies.SortBy_CompanyName );

			Contact _Contact = ( _Contacts == null || _Contacts.Count == 0 ? null : _Contacts[0] );
			Company _Company = ( _Companies != null && _Companies.Count != 0 ? _Companies[0] : null );

			string _MergedText = this.MergeText( _TemplateText, _Contact, _Company, _Opp, null );
			return _MergedText;
		}

		/// <summary>
		/// Shifts a time by the difference between the given zone's UTC offset and the machine's
		/// local offset, both taken at DATE. For example, a zone at UTC-5 and a local zone at UTC+1
		/// give -6 hours, so 14:00 becomes 08:00. AddHours keeps the Kind of DATE, so the result is
		/// meant only for display.
		/// </summary>
		public static DateTime ChangeTimezone( DateTime DATE, TimeZoneInfo _UsersTimezone )
		{
			double _offsetDifference;

			TimeSpan _tsOtherTimezone = _UsersTimezone.GetUtcOffset( DATE );
			double _hoursOtherTimezone = _tsOtherTimezone.TotalHours;

			TimeSpan _tsLocalTimezone = TimeZoneInfo.Local.GetUtcOffset( DATE );
			_offsetDifference = _hoursOtherTimezone - _tsLocalTimezone.TotalHours;


			DateTime __dtTime = DATE.AddHours( _offsetDifference );

			return __dtTime;
		}

		/// <summary>
		/// Maps one activity placeholder (the text after the separator, matched case-sensitively)
		/// to display text; an unknown name gives an empty string. Dates and times pass through
		/// ChangeTimezone so they show in the user's zone rather than the machine's.
		/// </summary>
		string GetActivityField ( string _Field, IActivity ACTIVITY, TimeZoneInfo _USERS_TIMEZONE )
        {
            string _FieldValue = string.Empty;
            switch ( _Field )
            {
                case "<ActivityForm>":

                    // Details that are only whitespace stay empty. Text starting with the RTF
                    // header has its rich text formatting removed; any other text is treated as
                    // HTML and reduced to plain text.
                    if ( !string.IsNullOrWhiteSpace( ACTIVITY.Details ) )
                    {
                        if ( ACTIVITY.Details.StartsWith( @"{\rtf1" ) )
                            _FieldValue = ActClass2.remove_RichTextFormating( ACTIVITY.Details );
                        else
                            _FieldValue = ActClass_HTML.ToPlainText( ACTIVITY.Details );
                    }
                    break;
                case "<ActivityDuration>":
                    _FieldValue = ACTIVITY.Duration;
                    break;
                case "<ActivityEndDate>":
                    _FieldValue = ChangeTimezone( ACTIVITY.OccurEndTime, _USERS_TIMEZONE ).ToShortDateString();
                    break;
                case "<ActivityEndTime>":
                    _FieldValue = ChangeTimezone( ACTIVITY.OccurEndTime, _USERS_TIMEZONE ).ToShortTimeString();
                    break;
                case "<ActivityLocation>":
                    _FieldValue = ACTIVITY.Location;
                    break;
                case "<ActivityPriority>":
                    _FieldValue = ACTIVITY.Priority.Name;
                    break;
                case "<ActivityRegarding>":
                    _FieldValue = ACTIVITY.Regarding;
                    break;
                case "<ActivityScheduledBy>":
                    _FieldValue = ACTIVITY.ScheduledBy;
                    break;
                case "<ActivityScheduledFor>":
                    _FieldValue = ACTIVITY.ScheduledFor;
                    break;
                case "<ActivityScheduledWith>":
                    _FieldValue = ACTIVITY.ScheduledWith;
                    break;
                case "<ActivityScheduledWithCompany>":
                    _FieldValue = ACTIVITY.ScheduledWithCompany;
                    break;
                case "<ActivityScheduledWithPhone>":
                    _FieldValue = ACTIVITY.ScheduledWithPhone;
                    break;
                case "<ActivityStartDate>":
                    _FieldValue = ChangeTimezone( ACTIVITY.OccurTime, _USERS_TIMEZONE ).ToShortDateString();
                    break;
                case "<ActivityStartTime>":
                    _FieldValue = ChangeTimezone( ACTIVITY.OccurTime, _USERS_TIMEZONE ).ToShortTimeString();
                    break;
                // Uses the record's own time and duration text, which ChangeTimezone does not
                // shift.
                case "<ActivityTimeString>":
                    _FieldValue = ACTIVITY.TimeAndDurationString;
                    break;
                case "<ActivityType>":
                    _FieldValue = ACTIVITY.Type.Name;
                    break;
                // The offset is taken at the activity's start, so daylight saving is included. For
                // example, -4 gives "GMT -4 hours", 5.5 gives "GMT +5.5 hours" and 0 gives "GMT 0
                // hours", since only positive values get a plus sign.
                case "<Timezone>":
                    TimeSpan _tsTimeZone = _USERS_TIMEZONE.GetUtcOffset( ACTIVITY.OccurTime );
                    _FieldValue = string.Format( "GMT {0}{1} hours", ( _tsTimeZone.TotalHours > 0 ? "+" : "" ), _tsTimeZone.TotalHours );
                    break;
                // Picks the daylight or standard name by whether the activity's start falls in
                // daylight saving time, then reduces it to initials. For example, "Eastern
                // Daylight Time" becomes "EDT".
                case "<TimezoneAbbreviation>":
                    if ( _USERS_TIMEZONE.IsDaylightSavingTime( ACTIVITY.OccurTime ) )
                        _FieldValue = Capitalize( _USERS_TIMEZONE.DaylightName );
                    else
                        _FieldValue = Capitalize( _USERS_TIMEZONE.StandardName );
                    break;
                case "<TimezoneName>":
                    if ( _USERS_TIMEZONE.IsDaylightSavingTime( ACTIVITY.OccurTime ) )
                        _FieldValue = _USERS_TIMEZONE.DaylightName;
                    else
                        _FieldValue = _USERS_TIMEZONE.StandardName;
                    break;
            }

            return _FieldValue;
        }

		/// <summary>
		/// Splits on spaces, dropping empty entries so that double spaces add no letters, and joins
		/// the upper-cased first character of each word. An empty or all-space name gives an empty
		/// string.
		/// </summary>
		string Capitalize( string _TimeZoneString )
		{
			string[] _Words = ( _TimeZoneString ).Split( new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			string _NewTimeZoneString = "";

			foreach ( string _Word in _Words )
				_NewTimeZoneString += "" + _Word.ToUpper()[0];

			return _NewTimeZoneString;
		}

		/// <summary>
		/// Maps one history placeholder to text; an unknown name gives an empty string. Unlike
		/// activity fields, history dates and times are not shifted to another time zone.
		/// &lt;TimeString&gt; returns the same Duration text as &lt;Duration&gt;.
		/// </summary>
		string GetHistoryField ( string _Field, Act.Framework.Histories.History HISTORY )
		{
            string _FieldValue = string.Empty;
            switch ( _Field )
            {
                case "<HistType>":
                    _FieldValue = HISTORY.HistoryType.ActivityTypeName;
                    break;
                case "<CreateDate>":
                    _FieldValue = HISTORY.CreateDate.ToShortDateString();
                    break;
                case "<Details>":
                    _FieldValue = HISTORY.Details;
                    break;
                case "<Duration>":
                    _FieldValue = HISTORY.Duration;
                    break;
                case "<EditDate>":
                    _FieldValue = HISTORY.EditDate.ToShortDateString();
                    break;
                case "<EndDate>":
                    _FieldValue = HISTORY.EndTime.ToShortDateString();
                    break;
                case "<EndTime>":
                    _FieldValue = HISTORY.EndTime.ToShortTimeString();
                    break;
                case "<HistRegarding>":
                    _FieldValue = HISTORY.Regarding;
                    break;
                case "<ManageUser>":
                    _FieldValue = HISTORY.ManageUserName;
                    break;
                case "<StartDate>":
                    _FieldValue = HISTORY.StartTime.ToShortDateString();
                    break;
                case "<StartTime>":
                    _FieldValue = HISTORY.StartTime.ToShortTimeString();
                    break;
                case "<TimeString>":
                    _FieldValue = HISTORY.Duration;
                    break;
                case "<Type>":
                    _FieldValue = HISTORY.HistoryType.Name;
                    break;
            }
            return _FieldValue;
		}

		/// <summary>
		/// Square-bracket merge with ':' as the separator. The overloads below fill in no history
		/// record, the local time zone and the current user's record.
		/// </summary>
		public string MergeText( string _TemplateText, Contact _Contact, Company _Company, Opportunity _Opp, IActivity _Activity )
		{
			return this.MergeText( _TemplateText, _Contact, _Company, _Opp, _Activity, ':' );
		}
		/// <summary>
		/// Adds no history record; the chain then supplies the local time zone and the current
		/// user's record.
		/// </summary>
		public string MergeText( string _TemplateText, Contact _Contact, Company _Company, Opportunity _Opp, IActivity _Activity, char _FieldNameSeparator )
		{
			return this.MergeText( _TemplateText, _Contact, _Company, _Opp, _Activity, null, _FieldNameSeparator );
		}

		public string MergeText( string TEMPLATETEXT, Contact CONTACT, Company COMPANY, Opportunity OPPORTUNITY, IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, char FIELD_SEPARATOR )
		{
			return this.MergeText( TEMPLATETEXT, CONTACT, COMPANY, OPPORTUNITY, ACTIVITY, HISTORY, FIELD_SEPARATOR, TimeZoneInfo.Local );
		}

		/// <summary>
		/// Supplies the current user's record as MY_RECORD, which only &lt;myrecordemailaddress&gt;
		/// fields read.
		/// </summary>
		public string MergeText( string TEMPLATETEXT, Contact CONTACT, Company COMPANY, Opportunity OPPORTUNITY, IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, char FIELD_SEPARATOR, TimeZoneInfo USERS_TIMEZONE )
		{
			return this.MergeText( TEMPLATETEXT, CONTACT, COMPANY, OPPORTUNITY, ACTIVITY, HISTORY, ActClass2.Users.get_MyRecord(), FIELD_SEPARATOR, USERS_TIMEZONE );
		}

		/// <summary>
		/// Walks the template once. Text outside square brackets is copied as is. Text between '['
		/// and ']' is collected as a descriptor such as [&lt;ContactEmailAddress&gt;:City]. The
		/// part before the first separator names the record kind, matched without regard to case,
		/// and the rest names the field. A descriptor with no separator is written back with its
		/// brackets. A failed lookup adds nothing for that field, and the merge goes on.
		/// </summary>
		public string MergeText ( string TEMPLATETEXT, Contact CONTACT, Company COMPANY, Opportunity OPPORTUNITY, IActivity ACTIVITY, Act.Framework.Histories.History HISTORY, Contact MY_RECORD, char FIELD_SEPARATOR, TimeZoneInfo USERS_TIMEZONE )
		{
			string _MergedText = string.Empty;
			bool _MergingField = false;
			string _Field = string.Empty;
            // Looked up once per call: the record of the user who manages the contact.
            // <myrecordinfo> fields read from this record rather than from MY_RECORD. With no
            // contact it stays null, and those fields merge to nothing.
            Contact _GeneralTabUser = ( CONTACT == null ? null : ActClass2.Users.get_MyRecord( ActClass2.Users.getUser( CONTACT.RecordManagerID ) ) );

			// Brackets do not nest. A second '[' only keeps collecting. A ']' outside a field
			// closes an empty descriptor and writes "[]". Text after an unclosed '[' at the end is
			// not added.
			foreach ( char _c in TEMPLATETEXT )
			{
				switch ( _c )
				{
					case '[':
						_MergingField = true;
						break;

					case ']':
						// The limit of two keeps any later separators in the field part. For
						// example, with ':' the text <OpportunityField>:Date:Time splits into
						// <OpportunityField> and Date:Time.
						string[] _FieldDescriptor = _Field.Split( new Char[] { FIELD_SEPARATOR }, 2 );

						if ( _FieldDescriptor != null && _FieldDescriptor.Length == 2 )
						{
							try
							{
								// An unknown record kind matches no case and adds nothing, so its
								// descriptor disappears from the output.
								switch ( _FieldDescriptor[ 0 ].ToLower() )
								{
									case "<companyname>":

										if ( COMPANY != null )
										{
											// The literal <ID> is matched case-sensitively and
											// yields the record's GUID in the braced "B" format.
											if ( _FieldDescriptor[ 1 ] == "<ID>" )
												_MergedText += COMPANY.ID.ToString( "B" );
											else
											{
												{
													string _FieldDescriptorValue = _FieldDescriptor[ 1 ];
													string _ExtraData = null;

													// A trailing '#' passes "True/False" as extra data
													// to the getter. The '#' is trimmed before the
													// display-name lookup, so Active# looks up Active.
													if ( _FieldDescriptorValue.EndsWith( "#" ) )
														_ExtraData = @"True/False";

													// This inner catch swallows lookup and read
													// failures, so a field name that does not exist
													// merges to nothing and shows no message.
													try
													{
														CompanyFieldDescriptor _CompanyFieldDescriptor = ActClass2.Companies.getFieldDescriptor_ByDisplayName( _FieldDescriptorValue.TrimEnd( new char[] { '#' } ) );
														_MergedText += ActClass2.Companies.getField_String( COMPANY, _CompanyFieldDescriptor, _ExtraData );
													}
													catch
													{
													}
												}
											}
										}
										break;

									case "<contactemailaddress>":
									{
										// This is the only record kind that writes the descriptor
										// back in brackets when its record is null; all the others
										// add nothing.
										if ( CONTACT != null )
										{
											if ( _FieldDescriptor[ 1 ] == "<ID>" )
												_MergedText += CONTACT.ID.ToString( "B" );
											else
											{
												{
													string _FieldDescriptorValue = _FieldDescriptor[ 1 ];
													string _ExtraData = null;

													if ( _FieldDescriptorValue.EndsWith( "#" ) )
														_ExtraData = @"True/False";

													try
													{
														ContactFieldDescriptor _ContactFieldDescriptor = ActClass2.Contacts.getFieldDescriptor_ByDisplayName( _FieldDescriptorValue.TrimEnd( new char[] { '#' } ) );

														if ( _ContactFieldDescriptor != null )
															_MergedText += ActClass2.Contacts.getField_String( CONTACT, _ContactFieldDescriptor, _ExtraData );
													}
													catch
													{
													}
												}
											}
										}
										else
											_MergedText += "[" + _Field + "]";

										break;
									}
									// Reads from MY_RECORD, which by default is the current user's
									// own record, not the contact's record manager.
									case "<myrecordemailaddress>":
										if ( MY_RECORD != null )
										{
											if ( _FieldDescriptor[ 1 ] == "<ID>" )
												_MergedText += MY_RECORD.ID.ToString( "B" );
											else
											{
												string _FieldDescriptorValue = _FieldDescriptor[ 1 ];
												string _ExtraData = null;

												if ( _FieldDescriptorValue.EndsWith( "#" ) )
													_ExtraData = @"True/False";

												try
												{
													ContactFieldDescriptor _ContactFieldDescriptor = ActClass2.Contacts.getFieldDescriptor_ByDisplayName( _FieldDescriptorValue.TrimEnd( new char[] { '#' } ) );
													_MergedText += ActClass2.Contacts.getField_String( MY_RECORD, _ContactFieldDescriptor, _ExtraData );
												}
												catch
												{
												}
											}
										}
										break;

									// There is no inner catch, '#' marker or <ID> case here. Any
									// exception from the lookup or the getter reaches the outer
									// catch, which may show a message box.
									case "<opportunityfield>":
										if ( OPPORTUNITY != null )
										{
											MutableEntityFieldDescriptor _OpportunityFieldDescriptor = ActClass2.Opportunities.getFieldDescriptor_ByDisplayName( _FieldDescriptor[ 1 ] );
											_MergedText += ActClass2.Opportunities.getField_String(OPPORTUNITY, _OpportunityFieldDescriptor, null);
										}
										break;

									case "<activityfield>":
										if ( ACTIVITY != null )
											_MergedText += GetActivityField (_FieldDescriptor[ 1 ], ACTIVITY, USERS_TIMEZONE );
										break;

									case "<historyfield>":
										if ( HISTORY != null )
											_MergedText += GetHistoryField( _FieldDescriptor[ 1 ], HISTORY );

										break;

									case "<myrecordinfo>":

										if ( _GeneralTabUser != null )
										{
											if ( _FieldDescriptor[ 1 ] == "<ID>" )
											{
												_MergedText += _GeneralTabUser.ID.ToString( "B" );
											}
											else
											{
												string _FieldDescriptorValue = _FieldDescriptor[ 1 ];
												string _ExtraData = null;

												if ( _FieldDescriptorValue.EndsWith( "#" ) )
													_ExtraData = @"True/False";

												try
												{
													ContactFieldDescriptor _ContactFieldDescriptor = ActClass2.Contacts.getFieldDescriptor_ByDisplayName( _FieldDescriptorValue.TrimEnd( new char[] { '#' } ) );
													_MergedText += ActClass2.Contacts.getField_String( _GeneralTabUser, _ContactFieldDescriptor, _ExtraData );
												}
												catch
												{
												}
											}
										}
										break;
								}
							}
							catch ( Exception _Exception )
							{
								// A message is shown only in interactive sessions. The failing
								// field adds nothing, and scanning continues with the next
								// character.
								if ( Environment.UserInteractive )
									MessageBox.Show( _Exception.Message );
							}
						}
						else
							_MergedText += string.Format( "[{0}]", _Field );

						// Reset after each closing bracket so the next descriptor starts empty.
						_Field = string.Empty;
						_MergingField = false;
						break;

					// Characters between brackets, including spaces and line breaks, go into the
					// descriptor; all other characters are copied to the output.
					default:
						if ( _MergingField )
							_Field += _c.ToString();
						else
							_MergedText += _c.ToString();
						break;
				}
			}
			return _MergedText;
		}

		/// <summary>
		/// Curly-brace merge using the local time zone and no company contact name.
		/// </summary>
		public string MergeText_CurlyBackets(string _TemplateText, Contact _Contact, Company _Company, Act.Framework.Groups.Group _Group, Opportunity _Opp, Activity _Activity, Contact _MyRecord, char _FieldNameSeparator)
		{
			return MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, _FieldNameSeparator, TimeZoneInfo.Local);
		}

		/// <summary>
		/// Curly-brace merge with a company contact name and the local time zone.
		/// </summary>
		public string MergeText_CurlyBackets(string _TemplateText, Contact _Contact, Company _Company, Act.Framework.Groups.Group _Group, Opportunity _Opp, Activity _Activity, Contact _MyRecord, string _CompanyContactName, char _FieldNameSeparator)
		{
			return MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, _CompanyContactName, _FieldNameSeparator, TimeZoneInfo.Local);
		}

		/// <summary>
		/// Curly-brace merge with an empty company contact name, so &lt;CompanyContactName&gt;
		/// fields merge to nothing.
		/// </summary>
		public string MergeText_CurlyBackets(string _TemplateText, Contact _Contact, Company _Company, Act.Framework.Groups.Group _Group, Opportunity _Opp, Activity _Activity, Contact _MyRecord, char _FieldNameSeparator, TimeZoneInfo _UsersTimezone)
		{
			return MergeText_CurlyBackets(_TemplateText, _Contact, _Company, _Group, _Opp, _Activity, _MyRecord, "", _FieldNameSeparator, _UsersTimezone);
		}

		/// <summary>
		/// Uses the same scan as the square-bracket MergeText, but with '{' and '}' as delimiters.
		/// It adds more record kinds, an optional case or format suffix on the field, and date
		/// placeholders that need no separator. Each field's value is built in _Format and appended
		/// only after case conversion, so a field whose lookup throws adds nothing at all.
		/// </summary>
		public string MergeText_CurlyBackets(string _TemplateText, Contact _Contact, Company _Company, Act.Framework.Groups.Group _Group, Opportunity _Opp, Activity _Activity, Contact _MyRecord, string _CompanyContactName, char _FieldNameSeparator, TimeZoneInfo _UsersTimezone)
		{
			string _MergedText = string.Empty;
			bool   _MergingField = false;
			string _Field = string.Empty;
			// A record passed by the caller wins. Only without one does the contact's record
			// manager stand in, and with neither it stays null.
			Contact _GeneralTabUser = _MyRecord;

			if (_GeneralTabUser == null && _Contact != null)
				_GeneralTabUser = ActClass2.Users.get_MyRecord(ActClass2.Users.getUser(_Contact.RecordManagerID));

			foreach (char _c in _TemplateText)
			{
				switch (_c)
				{
					case '{':
						_MergingField = true;
						break;

					case '}':
						string[] _FieldDescriptor = _Field.Split(new Char[] { _FieldNameSeparator }, 2);
						if (_FieldDescriptor != null && _FieldDescriptor.Length == 2)
						{
							try
							{
								string _Format = "";
								string _FormatText = null;
								string _FieldFormat = null;
								// A colon in the field part splits off a suffix, even when the
								// separator is not ':'. For example, with '|' the text
								// <ContactField>|City:U gives field City and suffix U. Only the
								// first two colon pieces are used, so City:U:x still gives City
								// and U.
								if (_FieldDescriptor[1].Contains(":"))
								{
									string[] _FormatViaColon = _FieldDescriptor[1].Split(':');
									_FieldDescriptor[1] = _FormatViaColon[0];
									_FormatText = _FormatViaColon[1];
									// Case codes are applied after the lookup and pass no format
									// to the getters. Any other suffix, such as a date pattern, is
									// handed to the getter as its format.
									switch (_FormatText)
									{
										case "U":
										case "u":
										case "U10":
										case "u10":
										case "UL10":
										case "ul10":
											break;
										case "LU":
										case "lu":
											break;
										case "L":
										case "l":
										case "L10":
										case "l10":
											break;
										default:
											_FieldFormat = _FormatText;
											break;
									}
								}

								// Several names share one branch, so <CompanyName> and
								// <CompanyField> read the same company fields.
								switch (_FieldDescriptor[0].ToLower())
								{
									case "<companyname>":
									case "<companyfield>":
										if (_Company != null)
										{
											if (_FieldDescriptor[1] == "<ID>")
												_Format += _Company.ID.ToString("B");
											else
												_Format += ActClass2.Companies.getField_String(_Company, _FieldDescriptor[1], _FieldFormat);
										}
										break;

									case "<contactfield>":
									case "<contactemailaddress>":
										if (_Contact != null)
										{
											if (_FieldDescriptor[1] == "<ID>")
												_Format += _Contact.ID.ToString("B");
											else
												_Format += ActClass2.Contacts.getField_String( _Contact,ActClass2.Contacts.getFieldDescriptor_ByDisplayName(_FieldDescriptor[1]), _FieldFormat);
										}
										break;

									case "<myrecordfield>":
										// Unlike <myrecordinfo>, the field is found by its display
										// name. Both the field value and "<ID>" come from the
										// resolved _GeneralTabUser, the field value falling back to
										// the current user's record. There is no null check on that
										// user for "<ID>", so a failure ends up in the catch below
										// and merges to nothing.
										if (_FieldDescriptor[1] == "<ID>")
											_Format += _GeneralTabUser.ID.ToString("B");
										else
											_Format += ActClass2.Contacts.getField_String(_GeneralTabUser ?? ActClass2.Users.get_MyRecord(), ActClass2.Contacts.getFieldDescriptor_ByDisplayName(_FieldDescriptor[1]), _FieldFormat);
										break;

									// The group, company, opportunity and <MyRecordInfo> getters
									// take the display name itself. <ContactField> and
									// <MyRecordField> look up a descriptor first.
									case "<groupfield>":
										if (_FieldDescriptor[1] == "<ID>")
											_Format += _Group.ID.ToString("B");
										else
											_Format += ActClass2.Groups.getField_String(_Group, _FieldDescriptor[1], _FieldFormat);
										break;

									case "<opportunityfield>":
										if (_Opp != null)
											_Format += ActClass2.Opportunities.getField_String(_Opp, _FieldDescriptor[1], _FieldFormat);
										break;

									case "<activityfield>":
										if (_Activity != null)
											_Format += GetActivityField(_FieldDescriptor[1], _Activity, _UsersTimezone);
										break;

									// Reads from the resolved _GeneralTabUser: the passed-in
									// record if there is one, otherwise the contact's record
									// manager. With neither, the field adds nothing.
									case "<mycontactfield>":
									case "<myrecordinfo>":
										if (_GeneralTabUser != null)
										{
											if (_FieldDescriptor[1] == "<ID>")
											{
												_Format += _GeneralTabUser.ID.ToString("B");
											}
											else
											{
												_Format += ActClass2.Contacts.getField_String(_GeneralTabUser, _FieldDescriptor[1], _FieldFormat);
											}
										}
										break;

									// Needs no record. <Name> gives the whole company contact
									// name, and <FirstName> gives its first space-separated word,
									// so "Alpha Beta" gives "Alpha". Other field names add
									// nothing.
									case "<companycontactname>":
										if (_FieldDescriptor[1] == "<Name>")
											_Format += _CompanyContactName;
										else if (_FieldDescriptor[1] == "<FirstName>")
										{
											if (!string.IsNullOrEmpty(_CompanyContactName))
											{
												string[] _Names = _CompanyContactName.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

												if (_Names != null && _Names.Length > 0)
													_Format += _Names[0];
											}
										}
										break;
								}

								// U, U10 and UL10 upper-case the value; L, L10 and LU lower-case
								// it. Codes match only in all-upper or all-lower form, so "Ul10"
								// is instead passed to the getter as a format.
								if (!string.IsNullOrEmpty(_FormatText))
								{
									switch (_FormatText)
									{

										case "U":
										case "u":
										case "U10":
										case "u10":
										case "UL10":
										case "ul10":
											_Format = _Format.ToUpper();
											break;

										case "L":
										case "l":
										case "L10":
										case "l10":
										case "LU":
										case "lu":
											_Format = _Format.ToLower();
											break;
										default:
											break;
									}
								}


								_MergedText += _Format;
							}
							catch (Exception _Exception)
							{
								// As in MergeText, a message is shown only in interactive
								// sessions, and the failing field adds nothing.
								if (Environment.UserInteractive)
									MessageBox.Show(_Exception.Message);
							}
						}
						else
						{
							// Without a separator the descriptor may be a date placeholder taken
							// from the current local date. <month>, <Month> and <MONTH> give the
							// month name in lower, unchanged or upper case. The year and day forms
							// give a four-digit year and a two-digit day whatever their case.
							switch (_Field)
							{
								case "<month>":
									_MergedText += DateTime.Now.ToString("MMMM").ToLower();
									break;
								case "<Month>":
									_MergedText += DateTime.Now.ToString("MMMM");
									break;
								case "<MONTH>":
									_MergedText += DateTime.Now.ToString("MMMM").ToUpper();
									break;
								case "<year>":
								case "<Year>":
								case "<YEAR>":
									_MergedText += DateTime.Now.ToString("yyyy");
									break;
								case "<day>":
								case "<Day>":
								case "<DAY>":
									_MergedText += DateTime.Now.ToString("dd");
									break;
								// Anything else, including a mixed-case name such as <mONTH>, is
								// written back in braces unchanged.
								default:
									_MergedText += $"{{{_Field}}}";
									break;
							}
						}

						// Clearing here makes each closing brace end exactly one descriptor.
						_Field = string.Empty;
						_MergingField = false;
						break;

					default:
						if (_MergingField)
							_Field += _c.ToString();
						else
							_MergedText += _c.ToString();
						break;
				}
			}
			return _MergedText;
		}

	}

}
