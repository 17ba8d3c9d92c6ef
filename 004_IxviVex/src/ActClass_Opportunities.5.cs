/*
 * Helpers for Act opportunity records: they write numbered user fields, build product line items
 * and attach them to an opportunity, read and add the opportunity's details note, and set fields
 * by name. Product calls run from the add_OpportunityProduct overloads down to the seven-argument
 * version. That version builds the product through new_OpportunityProduct, links it to the
 * opportunity, then calls Update. The six-argument overload with an item number wraps that call in
 * a retry loop. Note reads sort by date ascending, so the earliest note serves as the details. All
 * framework access goes through the shared actfwk object, and user lookup by display name goes
 * through ac.
 */
using System;
using System.Windows.Forms;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using Act.Framework.Notes;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        //Y//Primary Types/
        /// -------------------------------------------------------------------------------------------------
        /// <summary>   Sets a user field.</summary>
        ///
        /// <param name="_Opportunity">     The opp. </param>
        /// <param name="_UserFieldNumber"> Number of the user field. </param>
        /// <param name="_FieldValue">      The field value. </param>
        /// -------------------------------------------------------------------------------------------------
        public void setUserField(Opportunity _Opportunity, int _UserFieldNumber, object _FieldValue)
        {
            // Only numbers 1 to 8 are handled; any other number, such as 0 or 9, matches no case
            // and the method returns without changing anything. The value is assigned as an object
            // with no conversion or check here.
            switch (_UserFieldNumber)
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
            }
        }



        /// -------------------------------------------------------------------------------------------------
        /// <summary>   New opportunity product.</summary>
        ///
        /// <param name="_Name">        The name. </param>
        /// <param name="_Cost">        The cost. </param>
        /// <param name="_Price">       The price. </param>
        /// <param name="_Quantity">    The quantity. </param>
        ///
        /// <returns>   An OpportunityProduct. </returns>
        /// -------------------------------------------------------------------------------------------------
        public OpportunityProduct new_OpportunityProduct(string _Name, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // Delegates with an empty string as the item number.
            return new_OpportunityProduct(_Name, "", _Cost, _Price, _Quantity);
        }

        public OpportunityProduct new_OpportunityProduct(string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // This method never calls Update or links the product to an opportunity. Callers that
            // need it stored and attached must do both, as the seven-argument
            // add_OpportunityProduct does.
            OpportunityProduct pRet = actfwk.Products.OpportunityProductManager.CreateCustomEntity();
            pRet.Name = _Name;
            pRet.ItemNumber = _ItemNumber;
            pRet.Cost = _Cost;
            pRet.Price = _Price;
            pRet.Quantity = _Quantity;
            // Discount always starts at 0 here; callers that need another discount overwrite it
            // afterwards.
            pRet.Discount = 0;

            return pRet;
        }

        /// -------------------------------------------------------------------------------------------------
        /// <summary>   Adds an opportunity product.</summary>
        /// 
        /// <param name="_Opp">         The opp. </param>
        /// <param name="_Name">        The name. </param>
        /// <param name="_Cost">        The cost. </param>
        /// <param name="_Price">       The price. </param>
        /// <param name="_Quantity">    The quantity. </param>
        /// 
        /// <returns>   An OpportunityProduct. </returns>
        /// -------------------------------------------------------------------------------------------------
        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // Delegates to the overload that retries on failure, passing an empty item number.
            return add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity);
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // Counts failed attempts so the loop can give up after five.
            int i = 0;
            OpportunityProduct pRet = null;

            while (true)
            {
                //can end up with occasional exceptions, so have bypass code
                try
                {
                    // Passes a zero discount to the non-retrying overload; success leaves the loop
                    // at once with the product.
                    pRet = add_OpportunityProduct
                        (_Opp, _Name, _ItemNumber, _Cost, _Price, _Quantity, decimal.Zero);

                    break;
                }

                catch (Exception exc)
                {
                    i++;

                    // Trace: failures one to four give i values 1 to 4, which pass this test and
                    // retry. The fifth failure makes i 5, takes the else branch and ends the loop.
                    // So there are at most five attempts.
                    if (i < 5)
                    {
                        // The dialog only appears in an interactive session, so a non-interactive
                        // process retries without any prompt. The dialog offers only OK, so the
                        // user cannot stop the retries.
                        if (Environment.UserInteractive) MessageBox.Show(string.Format("Error during add_OpportunityProduct!\n\n(Exception message: {0})", exc.Message), "Try again?", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        continue;
                    }

                    else
                    {
                        if (Environment.UserInteractive) MessageBox.Show(string.Format("add_OpportunityProduct failed!\n\n(Exception message: {0})", exc.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // After five failures the caller gets null instead of an exception and
                        // must check for it.
                        pRet = null;
                    }

                    break;
                }
            }

            return pRet;
        }


        /// -------------------------------------------------------------------------------------------------
        /// <summary>   Adds an opportunity product. </summary>
        /// 
        /// <param name="_Opp">         The opp. </param>
        /// <param name="_Name">        The name. </param>
        /// <param name="_Cost">        The cost. </param>
        /// <param name="_Price">       The price. </param>
        /// <param name="_Quantity">    The quantity. </param>
        /// <param name="_Discount">    The discount. </param>
        /// 
        /// <returns>   An OpportunityProduct. </returns>
        /// -------------------------------------------------------------------------------------------------
        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            // Unlike the overload without a discount, this path has no retry loop, so exceptions
            // from creation or Update reach the caller.
            return add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity, _Discount);
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            // The helper sets the item number to an empty string and the discount to 0; both are
            // overwritten below before the product is saved.
            OpportunityProduct pRet = new_OpportunityProduct(_Name, _Cost, _Price, _Quantity);

            // The product is linked through the list that GetOpportunities returns for the given
            // opportunity, not through the opportunity object itself.
            pRet.SetOpportunities(actfwk.Opportunities.GetOpportunities(_Opp));
            pRet.Discount = _Discount;
            pRet.ItemNumber = _ItemNumber;
            // Update comes last, after the link, discount and item number are all set, so one call
            // stores the complete product.
            pRet.Update();

            return pRet;
        }

        /// -------------------------------------------------------------------------------------------------
        /// <summary>   Gets the details.</summary>
        ///
        /// <param name="_Opp"> The opp. </param>
        ///
        /// <returns>   The details. </returns>
        /// -------------------------------------------------------------------------------------------------
        public string get_Details(Opportunity _Opp)
        {
            // Sorting by DateTime ascending puts the oldest note at index 0, so the "details" are
            // the first note attached to the opportunity.
            NoteSortCriteria[] NoteSortCriteria = new NoteSortCriteria[] { new NoteSortCriteria(new NoteFieldDescriptor(NoteField.DateTime), System.ComponentModel.ListSortDirection.Ascending) };
            NoteList nlist = actfwk.Notes.GetNotes(NoteSortCriteria, _Opp, null, false);

            // With a null list or no notes the result is an empty string, so callers cannot tell a
            // missing note from an empty one.
            if (nlist != null && nlist.Count > 0)
            { return nlist[0].NoteText; }
            else
            { return string.Empty; }
        }

        public Note get_DetailsNote(Opportunity _Opp)
        {
            NoteSortCriteria[] NoteSortCriteria = new NoteSortCriteria[] { new NoteSortCriteria(new NoteFieldDescriptor(NoteField.DateTime), System.ComponentModel.ListSortDirection.Ascending) };
            // Same query as get_Details, but it returns the Note object itself so the caller can
            // edit it; the result is null when there are no notes.
            NoteList nlist = (NoteList)actfwk.Notes.GetNotes(NoteSortCriteria, _Opp, null, false);

            if (nlist != null && nlist.Count > 0)
            { return nlist[0]; }
            else
            { return null; }
        }

        public void add_DetailsNote(Opportunity _Opp, DateTime _NoteDateTime, string _NoteDetails)
        {
            // The note is tied to the opportunity through this list, which is passed in the Add
            // call below.
            OpportunityList oplist = actfwk.Opportunities.GetOpportunities(_Opp);
            NoteType nt = null;

            nt = new NoteType(SystemNoteType.Opportunity);

            // Only the opportunity list and the current user are supplied; the other association
            // arguments are null. The current user appears both as a User object and as an ID.
            Note note = actfwk.Notes.Add
            (
                nt, _NoteDetails, _NoteDateTime, false,
                null, null, null, oplist, null,
                actfwk.Users.GetUser(actfwk.CurrentUser.ID), actfwk.CurrentUser.ID
             );

            // Update is called on the note that Add returns, after it has been created with all
            // its associations.
            note.Update();
        }

        //W//Writing/
        /// -------------------------------------------------------------------------------------------------
        /// <summary>   Sets a field.</summary>
        ///
        /// <param name="_Opportunity">     The opportunity. </param>
        /// <param name="_FieldName">       Name of the field. </param>
        /// <param name="_FieldValue">      The field value. </param>
        /// -------------------------------------------------------------------------------------------------
        public void setField(Opportunity _Opportunity, string _FieldName, object _FieldValue)
        {
            try
            {
                // The when guards send a Summary or AssignedTo with a null or empty value to the
                // default branch, so it is written through the field descriptor path.
                switch (_FieldName)
                {
                    case "Summary" when _FieldValue != null && !string.IsNullOrEmpty(_FieldValue.ToString()):
                        {
                            // Lowercasing lets "Won", "WON" and "won" match the same case; German
                            // and English words map to the same status.
                            string stat = _FieldValue.ToString().ToLower();

                            switch (stat)
                            {
                                case "closed-won":
                                case "won":
                                case "gewonnen":
                                    _Opportunity.Status = OpportunityStatus.ClosedWon;
                                    break;

                                case "closed-lost":
                                case "lost":
                                case "verloren":
                                    _Opportunity.Status = OpportunityStatus.ClosedLost;
                                    break;

                                case "inactive":
                                    _Opportunity.Status = OpportunityStatus.Inactive;
                                    break;

                                // Any other text, for example "pending", sets the status to Open
                                // instead of raising an error.
                                default:
                                    { _Opportunity.Status = OpportunityStatus.Open; }
                                    break;
                            }
                            break;
                        }
                    case "AssignedTo" when _FieldValue != null && !string.IsNullOrEmpty(_FieldValue.ToString()):
                        {
                            // If no user matches the display name, AssignedTo stays unchanged and
                            // no error is raised.
                            User peUsr = ac.Users.getUser_FromDisplayName(_FieldValue.ToString());

                            if (peUsr != null)
                            { _Opportunity.AssignedTo = peUsr; }
                            break;
                        }
                    default:
                        {
                            // An unknown field name gives a null descriptor here, and the value is
                            // then dropped silently.
                            MutableEntityFieldDescriptor fd = getFieldDescriptor(_FieldName, true);

                            if (fd != null)
                            {
                                bool val = false;

                                // A null value is replaced by an empty string before the
                                // descriptor overload of setField is called.
                                if (_FieldValue != null) { val = true; } else { val = false; }

                                if (val)
                                { setField(_Opportunity, fd, _FieldValue); }
                                else { setField(_Opportunity, fd, ""); }
                            }
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                // Any failure is rethrown as a plain Exception whose message starts with the field
                // name, for example "Summary " followed by the original message.
                throw new Exception(_FieldName + " " + exc.Message);
            }
        }
    }
}
