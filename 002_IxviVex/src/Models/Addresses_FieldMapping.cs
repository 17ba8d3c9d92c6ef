namespace IxviVex.Models
{
	/// <summary>
	/// The class is internal, so only its own assembly can use it. It declares no constructor, so
	/// instances start with every name null and every flag false until the setters are called.
	/// </summary>
	internal class Addresses_FieldMapping
	{
		/// <summary>
		/// Never hides each backing field from the debugger's variable view. An inspected instance
		/// then shows each value once, under its public property, instead of twice.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string recordType;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string companyFieldname;

		/// <summary>
		/// This is the first of the seven bool flags. Each flag sits right after the name field it
		/// is paired with, so the field order shows which flags exist.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnCompanyField;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string addressLine1Fieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnAddressLine1;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string addressLine2Fieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnAddressLine2;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string addressLine3Fieldname;

		/// <summary>
		/// Suburb, state, postcode and country each have a name field followed by a flag field.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string suburbFieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnSuburb;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string stateFieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnState;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string postcodeFieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnPostcode;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string countryFieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool triggerOnCountry;

		/// <summary>
		/// Latitude and longitude are stored only as field names. The class holds no numeric
		/// coordinates, so any parsing or range checking of the values those fields carry has to
		/// happen wherever the mapping is applied.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string latitudeFieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string longitudeFieldname;

		/// <summary>
		/// Phone and website, like latitude and longitude, have no flag. They are the last two of
		/// the thirteen string fields.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string phoneFieldname;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string websiteFieldname;

		/// <summary>
		/// RecordType is the only string property here whose name does not end in _Fieldname. It is
		/// stored and returned unchanged, like the others.
		/// </summary>
		public string RecordType
		{
			// NoInlining keeps the JIT from inlining this accessor, so each read and write stays a
			// real method call. Every accessor in the class carries the same attribute, so the
			// behaviour is the same across all of them.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.recordType;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.recordType = value;
			}
		}

		/// <summary>
		/// The setter accepts any string, including null or empty, and the getter returns exactly
		/// what was last stored. No trimming or validation happens here.
		/// </summary>
		public string Company_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.companyFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.companyFieldname = value;
			}
		}

		/// <summary>
		/// The getter returns false until the setter is called with true. A caller that never sets
		/// it cannot tell "left unset" from "set to false".
		/// </summary>
		public bool TriggerOn_CompanyField
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnCompanyField;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnCompanyField = value;
			}
		}

		/// <summary>
		/// The public name uses underscores (Address_Line1_Fieldname) while its backing field is
		/// camel case. Code that looks properties up by name must use the public spelling.
		/// </summary>
		public string Address_Line1_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.addressLine1Fieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.addressLine1Fieldname = value;
			}
		}

		public bool TriggerOn_AddressLine1
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnAddressLine1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnAddressLine1 = value;
			}
		}

		public string Address_Line2_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.addressLine2Fieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.addressLine2Fieldname = value;
			}
		}

		public bool TriggerOn_AddressLine2
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnAddressLine2;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnAddressLine2 = value;
			}
		}

		public string Address_Line3_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.addressLine3Fieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.addressLine3Fieldname = value;
			}
		}

		public string Suburb_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.suburbFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.suburbFieldname = value;
			}
		}

		public bool TriggerOn_Suburb
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnSuburb;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnSuburb = value;
			}
		}

		/// <summary>
		/// State_Fieldname and TriggerOn_State are independent. Setting the flag does not require a
		/// name, and clearing the name leaves the flag as it was.
		/// </summary>
		public string State_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.stateFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.stateFieldname = value;
			}
		}

		public bool TriggerOn_State
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnState;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnState = value;
			}
		}

		public string Postcode_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.postcodeFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.postcodeFieldname = value;
			}
		}

		public bool TriggerOn_Postcode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnPostcode;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnPostcode = value;
			}
		}

		/// <summary>
		/// The country name and its flag are the last name-and-flag pair. Every property after this
		/// one is a plain name with no flag.
		/// </summary>
		public string Country_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.countryFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.countryFieldname = value;
			}
		}

		public bool TriggerOn_Country
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.triggerOnCountry;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.triggerOnCountry = value;
			}
		}

		/// <summary>
		/// The stored value is a field name string, not a coordinate. It is returned as given, so
		/// an empty or null name passes straight through to the caller.
		/// </summary>
		public string Latitude_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.latitudeFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.latitudeFieldname = value;
			}
		}

		public string Longitude_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.longitudeFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.longitudeFieldname = value;
			}
		}

		public string Phone_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.phoneFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.phoneFieldname = value;
			}
		}

		/// <summary>
		/// The website name is the last of the thirteen string properties. Like the phone name, it
		/// has no paired flag and no default beyond null.
		/// </summary>
		public string Website_Fieldname
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.websiteFieldname;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.websiteFieldname = value;
			}
		}
	}
}
