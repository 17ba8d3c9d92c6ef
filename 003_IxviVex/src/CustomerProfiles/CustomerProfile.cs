/*
 * Holds a customer profile in nine private fields. Some fields use paired Get/Set methods and
 * others use properties. None of them validate input, so any value, null included, is stored and
 * returned unchanged. The LoadText methods read fixed entries from StringTable by integer key and
 * use no instance state, and GetDefaultLimit returns a constant, so no call order is required.
 */
using System.Diagnostics;

namespace CustomerProfiles
{
    internal class CustomerProfile
    {
            /// <summary>
            /// DebuggerBrowsableState.Never hides the field from debugger variable windows. Every
            /// field carries it, so during debugging the values show only through the accessors.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string primaryText;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string secondaryText;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string phone;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string tertiaryText;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string industry;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string note;

            /// <summary>
            /// This field is an int, so the Email property takes and returns whole numbers rather
            /// than text.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private int email;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string reference;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string company;

            /// <summary>
            /// Each call passes key 119092 to StringTable.WBPbIhuf66 again, and nothing is cached
            /// on the instance.
            /// </summary>
            public string LoadText1()
            {
                string text = StringTable.StringTable.WBPbIhuf66(119092);
                return text;
            }

            /// <summary>
            /// Returns null until SetPrimaryText is called, because the field has no initializer.
            /// The same holds for every string field here.
            /// </summary>
            public string GetPrimaryText()
            {
                return this.primaryText;
            }

            public void SetPrimaryText(string value)
            {
                this.primaryText = value;
            }

            public string GetSecondaryText()
            {
                return this.secondaryText;
            }

            public void SetSecondaryText(string value)
            {
                this.secondaryText = value;
            }

            public string Phone
            {
            get
            {
                    return this.phone;
                }
            set
            {
                    this.phone = value;
                }
            }

            /// <summary>
            /// Follows the same pattern as LoadText1 with key 119118. LoadText1 through LoadText5
            /// each pass a different key.
            /// </summary>
            public string LoadText2()
            {
                string text = StringTable.StringTable.WBPbIhuf66(119118);
                return text;
            }

            public string LoadText3()
            {
                string text = StringTable.StringTable.WBPbIhuf66(119146);
                return text;
            }

            public string LoadText4()
            {
                string text = StringTable.StringTable.WBPbIhuf66(119194);
                return text;
            }

            public string GetTertiaryText()
            {
                return this.tertiaryText;
            }

            public void SetTertiaryText(string value)
            {
                this.tertiaryText = value;
            }

            public string LoadText5()
            {
                string text = StringTable.StringTable.WBPbIhuf66(119230);
                return text;
            }

            public string Industry
            {
            get
            {
                    return this.industry;
                }
            set
            {
                    this.industry = value;
                }
            }

            public string GetNote()
            {
                return this.note;
            }

            public void SetNote(string value)
            {
                this.note = value;
            }

            /// <summary>
            /// The 50 is a literal, not a field, so it cannot differ between instances or be
            /// changed through this class.
            /// </summary>
            public int GetDefaultLimit()
            {
                int result = 50;
                return result;
            }

            /// <summary>
            /// The default is 0 rather than null, because the backing field is an int.
            /// </summary>
            public int Email
            {
            get
            {
                    return this.email;
                }
            set
            {
                    this.email = value;
                }
            }

            public string GetReference()
            {
                return this.reference;
            }

            public void SetReference(string value)
            {
                this.reference = value;
            }

            public string Company
            {
            get
            {
                    return this.company;
                }
            set
            {
                    this.company = value;
                }
            }
    }
}
