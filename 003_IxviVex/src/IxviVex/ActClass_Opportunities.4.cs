/*
 * Reads and writes Act! opportunity data through the framework: typed getters for numbered user
 * fields and for descriptor-backed fields, creation of products attached to an opportunity, and
 * reading and adding notes. Each getter falls back to a default value when the opportunity, the
 * descriptor or the runtime type of the value does not match what it expects, so none of them
 * throws for a missing value. The overloads that take a field name resolve a descriptor with
 * getFieldDescriptor and hand it to the descriptor overload. Products are built by
 * new_OpportunityProduct, then linked and saved by the seven-argument add_OpportunityProduct; the
 * six-argument overload wraps that in a retry loop. Notes are read by sorting an opportunity's
 * notes by note type and taking the first one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Act.Framework;
using Act.Framework.Opportunities;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Database;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        /// <summary>
        /// Returns the value only when it is boxed exactly as decimal; the exact type comparison
        /// means a boxed int or double, or a string such as "12.5", yields zero instead of being
        /// converted.
        /// </summary>
        public decimal getUserField_Decimal(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object val = this.GetOpportunityUser(_Opportunity, _UserFieldNumber);
            decimal retVal;

            if (val != null && val.GetType() == typeof(decimal))
            {
                retVal = (decimal)val;
            }
            else
            {
                retVal = decimal.Zero;
            }

            return retVal;
        }

        /// <summary>
        /// Accepts either a string, parsed with DateTime.TryParse, or a boxed DateTime; null, any
        /// other type or unparseable text gives DateTime.MinValue, which therefore doubles as the
        /// "no date" result.
        /// </summary>
        public DateTime getUserField_DateTime(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object val = this.GetOpportunityUser(_Opportunity, _UserFieldNumber);
            DateTime retVal;

            if (val != null && val.GetType() == typeof(string))
            {
                DateTime dt;
                // TryParse uses the current thread culture, so a day/month string can be read
                // differently on machines with different regional settings.
                if (DateTime.TryParse(val.ToString(), out dt))
                {
                    retVal = dt;
                }
                else
                {
                    retVal = DateTime.MinValue;
                }
            }
            else if (val != null && val.GetType() == typeof(DateTime))
            {
                retVal = (DateTime)val;
            }
            else
            {
                retVal = DateTime.MinValue;
            }

            return retVal;
        }

        /// <summary>
        /// The descriptor is looked up again on every call; if the lookup yields null, the
        /// descriptor overload returns zero.
        /// </summary>
        public decimal getField_Decimal(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor fd = this.getFieldDescriptor(_FieldName, true);
            decimal returnValue = this.getField_Decimal(_Opportunity, fd);
            return returnValue;
        }

        public decimal getField_Decimal(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            decimal returnValue;
            object propVal;

            if ((_Opportunity != null) && (_FieldDescriptor != null))
            {
                propVal = _FieldDescriptor.GetValue(_Opportunity);
                // The declared Act field type and the runtime type must both agree: a Decimal or
                // Currency field holding a boxed decimal; a numeric value in a field of any other
                // type returns zero.
                if (((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal) || (_FieldDescriptor.ACTFieldType == FieldDataType.Currency)) && (propVal != null) && (propVal.GetType() == typeof(decimal)))
                {
                    returnValue = (decimal)propVal;
                }
                else
                {
                    returnValue = decimal.Zero;
                }
            }
            else
            {
                returnValue = decimal.Zero;
            }

            return returnValue;
        }

        public int getField_Int(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor fd = this.getFieldDescriptor(_FieldName, true);
            int returnValue = this.getField_Int(_Opportunity, fd);
            return returnValue;
        }

        public int getField_Int(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            int returnValue;
            object propVal;

            if ((_Opportunity != null) && (_FieldDescriptor != null))
            {
                propVal = _FieldDescriptor.GetValue(_Opportunity);

                // Unlike the decimal getter, the field's declared type is not checked; a boxed int
                // or a boxed decimal is accepted.
                if ((propVal != null) && (propVal.GetType() == typeof(int)))
                {
                    returnValue = (int)propVal;
                }
                else if ((propVal != null) && (propVal.GetType() == typeof(decimal)))
                {
                    // Convert.ToInt32(decimal) rounds to the nearest integer with ties to even, so
                    // 2.5 becomes 2, 3.5 becomes 4 and 2.7 becomes 3; a value outside the Int32
                    // range throws OverflowException, which is not caught here.
                    returnValue = System.Convert.ToInt32((decimal)propVal);
                }
                else
                {
                    returnValue = 0;
                }
            }
            else
            {
                returnValue = 0;
            }

            return returnValue;
        }

        public int? getField_IntN(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor fd = this.getFieldDescriptor(_FieldName, true);

            var returnValue = getField_IntN(_Opportunity, fd);

            return returnValue;
        }

        /// <summary>
        /// Returns null for a missing opportunity or descriptor, a null value or a value that
        /// cannot be converted, so a caller can tell an absent value from a real zero, which
        /// getField_Int collapses together.
        /// </summary>
        public int? getField_IntN(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            int? returnValue;

            if ((_FieldDescriptor != null) && (_Opportunity != null))
            {
                var propVal = _FieldDescriptor.GetValue(_Opportunity);

                if (propVal != null)
                {
                    if (propVal.GetType() == typeof(int))
                    {
                        returnValue = (int)propVal;
                    }
                    else if (propVal.GetType() == typeof(decimal))
                    {
                        returnValue = System.Convert.ToInt32((decimal)propVal);
                    }
                    else if (propVal.GetType() == typeof(string))
                    {
                        int result;
                        // With the default number style only whole-number text parses (sign and
                        // surrounding whitespace allowed); "12.0" or "1,000" fails and gives null.
                        if (Int32.TryParse((string)propVal, out result))
                        {
                            returnValue = result;
                        }
                        else
                        {
                            returnValue = null;
                        }
                    }
                    else
                    {
                        returnValue = null;
                    }
                }
                else
                {
                    returnValue = null;
                }
            }
            else
            {
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Any non-null value is turned into text with ToString, so a decimal or DateTime comes
        /// back formatted for the current culture; null gives an empty string.
        /// </summary>
        public string getUserField_String(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object val = this.GetOpportunityUser(_Opportunity, _UserFieldNumber);
            string retVal;

            bool pass = val != null;

            if (pass)
            {
                retVal = val.ToString();
            }
            else
            {
                retVal = string.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// Only numbers 1 through 8 map to a property; any other number is ignored without error.
        /// The value is assigned as given with no conversion, and this method calls no Update.
        /// </summary>
        public void setUserField(Opportunity _Opportunity, int _UserFieldNumber, object _FieldValue)
        {
            int num = _UserFieldNumber;

            switch (num)
            {
                case 1:
                    _Opportunity.User1 = _FieldValue;
                    break;

                case 2:
                    _Opportunity.User2 = _FieldValue;
                    break;

                case 3:
                    _Opportunity.User3 = _FieldValue;
                    break;

                case 4:
                    _Opportunity.User4 = _FieldValue;
                    break;

                case 5:
                    _Opportunity.User5 = _FieldValue;
                    break;

                case 6:
                    _Opportunity.User6 = _FieldValue;
                    break;

                case 7:
                    _Opportunity.User7 = _FieldValue;
                    break;

                case 8:
                    _Opportunity.User8 = _FieldValue;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Delegates with an empty item number.
        /// </summary>
        public OpportunityProduct new_OpportunityProduct(string _Name, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            OpportunityProduct returnValue = new_OpportunityProduct(_Name, "", _Cost, _Price, _Quantity);
            return returnValue;
        }

        public OpportunityProduct new_OpportunityProduct(string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            OpportunityProduct newProduct = default(OpportunityProduct);

            // The product is created unattached to any opportunity and without an Update call;
            // Discount starts at zero.
            newProduct = this.framework.Products.OpportunityProductManager.CreateCustomEntity();
            newProduct.Name = _Name;
            newProduct.ItemNumber = _ItemNumber;
            newProduct.Cost = _Cost;
            newProduct.Price = _Price;
            newProduct.Quantity = _Quantity;
            newProduct.Discount = decimal.Zero;

            OpportunityProduct returnValue = newProduct;
            return returnValue;
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            OpportunityProduct returnValue = add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity);
            return returnValue;
        }

        /// <summary>
        /// Allows at most five attempts: each failure increments count, failures one to four show a
        /// retry message and loop again immediately, and the fifth shows the final message and
        /// returns null. No exception escapes, so callers must check for null. When the process is
        /// not interactive the dialogs are skipped and the retries run silently.
        /// </summary>
        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            OpportunityProduct returnValue = default(OpportunityProduct);

            int count = 0;

            while (true)
            {
                try
                {
                    // This overload always adds the product with zero discount.
                    returnValue = this.add_OpportunityProduct(_Opp, _Name, _ItemNumber, _Cost, _Price, _Quantity, decimal.Zero);
                    break;
                }
                catch (Exception _Ex)
                {
                    count += 1;

                    if (count < 5)
                    {
                        // MessageBox.Show is modal, so in an interactive session each retry waits
                        // until the user dismisses the dialog.
                        if (Environment.UserInteractive)
                        {
                            MessageBox.Show(string.Format("add_OpportunityProduct() Error Message: {0}", _Ex.Message), "Add Product Error (Attempt Retry)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        if (Environment.UserInteractive)
                        {
                            MessageBox.Show("add_OpportunityProduct() failed." + Environment.NewLine + Environment.NewLine + "Error Message: " + _Ex.Message, "Add Product Error (FINAL)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }                        

                        returnValue = null;
                        break;
                    }
                }
            }

            return returnValue;
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            OpportunityProduct returnValue = add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity, _Discount);
            return returnValue;
        }

        /// <summary>
        /// Order matters: the product is built by new_OpportunityProduct (which leaves the item
        /// number empty), linked to the opportunity, given its discount and real item number, and
        /// only then saved by Update. Exceptions from any step reach the caller; the six-argument
        /// overload is the one that catches and retries them.
        /// </summary>
        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            OpportunityProduct newProduct;
            OpportunityProduct returnProduct = default(OpportunityProduct);

            newProduct = this.new_OpportunityProduct(_Name, _Cost, _Price, _Quantity);
            // SetOpportunities takes a list, so the single opportunity is wrapped in a one-item
            // list.
            newProduct.SetOpportunities(this.framework.Opportunities.GetOpportunityAsOpportunityList(_Opp));
            newProduct.Discount = _Discount;
            newProduct.ItemNumber = _ItemNumber;
            newProduct.Update();

            returnProduct = newProduct;
            return returnProduct;
        }

        /// <summary>
        /// Sorts the opportunity's notes by note type ascending and returns the text of whichever
        /// note comes first in that order; no notes (or a null list) gives an empty string.
        /// </summary>
        public string get_Details(Opportunity _Opp)
        {
            string returnValue;
            NoteSortCriteria[] sortOrder;
            NoteList notes = default(NoteList);

            sortOrder = new NoteSortCriteria[] { new NoteSortCriteria(new NoteFieldDescriptor(NoteField.NoteType), ListSortDirection.Ascending) };
            notes = this.framework.Notes.GetNotes(sortOrder, _Opp);

            if ((notes != null) && (notes.Count != 0))
            {
                returnValue = notes[0].NoteText;
            }
            else
            {
                returnValue = string.Empty;
            }

            return returnValue;
        }

        /// <summary>
        /// Runs the same query as get_Details but returns the first Note object itself rather than
        /// its text, or null when there are no notes.
        /// </summary>
        public Note get_DetailsNote(Opportunity _Opp)
        {
            Note returnValue = default(Note);

            NoteSortCriteria[] noteSortOrder = new NoteSortCriteria[] { new NoteSortCriteria(new NoteFieldDescriptor(NoteField.NoteType), ListSortDirection.Ascending) };

            // get Opp notes
            var notes = this.framework.Notes.GetNotes(noteSortOrder, _Opp as Act.Framework.IEntity);

            if ((notes != null) && (notes.Count != 0))
            {
                returnValue = (Note)notes[0];
            }
            else
            {
                returnValue = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Each call creates and saves a new Details-type note dated _NoteDateTime, linked to the
        /// opportunity through a one-item list and attributed to the current user; existing notes
        /// are left in place, so repeated calls add more notes rather than replacing one.
        /// </summary>
        public void add_DetailsNote(Opportunity _Opp, DateTime _NoteDateTime, string _NoteDetails)
        {
            OpportunityList entity;

            entity = this.framework.Opportunities.GetOpportunityAsOpportunityList(_Opp);
            NoteType noteType = new NoteType(SystemNoteType.Details);

            Note newNote = (Note)this.framework.Notes.CreateNote(noteType, _NoteDetails, _NoteDateTime, false, null, null, null, entity, null, this.framework.CurrentUser.LookUpUser(), this.framework.CurrentUser.ID);
            newNote.Update();
        }
    }
}
