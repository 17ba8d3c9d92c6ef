/*
 * A WinForms text box that keeps a decimal amount in step with its text and filters typed
 * characters so that digits, backspace, a single decimal point and a sign toggle get through.
 * OnTextChanged parses the text back into the amount whenever monitorChanges is set. Code that
 * rewrites Text itself clears that flag first, so the amount is left alone and no TextChanged
 * event is raised. The Amount setter goes the other way, writing the value into Text with two
 * decimals, and losing focus reformats or blanks the text.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace IxviVex
{
    public class NumericTextBox : TextBox
    {
        //> extends textBox to allow only number input
        public bool allownegativevalues,
                    editable;
        private decimal amount;
        private bool allowdecimal, monitorChanges;

        public bool allowNegatives
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return allownegativevalues;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                allownegativevalues = value;
            }
        }

        public bool allowEditing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return editable;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                editable = value;
                // Turning editing off also stops text changes from updating the amount and from
                // raising TextChanged.
                monitorChanges = value;
            }
        }

        public decimal Amount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return amount;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                amount = value;
                // With monitorChanges set, this assignment runs OnTextChanged, which parses the
                // formatted text back into amount. For example, 1234.5 becomes "1,234.50" in an
                // en-US culture and parses back to 1234.50.
                Text = amount.ToString("N2");
            }
        }

        public bool AllowDecimal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return allowdecimal;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                allowdecimal = value;
            }
        }

        public int IntAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Convert.ToInt32 rounds a decimal to the nearest integer, sending halves to the
                // even one (2.5 gives 2, 3.5 gives 4). It throws OverflowException outside the int
                // range.
                int val = Convert.ToInt32(Amount);
                return val;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NumericTextBox()
        {
            allownegativevalues = true;
            allowdecimal = true;
            editable = true;
            amount = 0;
            monitorChanges = true;

            // The flag is cleared around this assignment so that setting the initial "0" raises no
            // TextChanged event.
            monitorChanges = false;
            this.Text = Amount.ToString();
            monitorChanges = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            if (editable)
            {
                monitorChanges = false;
                monitorChanges = true;
                this.SelectAll();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            if (editable)
            {
                monitorChanges = false;
                // Because the flag is off, blanking the text leaves amount at 0 rather than
                // parsing "".
                if (Amount == 0)
                {
                    this.Text = "";
                }
                else
                {
                    Text = Amount.ToString("N2");
                }
                monitorChanges = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnKeyPress(KeyPressEventArgs e)
        {

            if (editable)
            {
                // Digits and backspace match no branch below, so Handled stays false and the key
                // is inserted as typed.
                if (Char.IsDigit(e.KeyChar) || e.KeyChar == 8 || e.KeyChar == '.' || e.KeyChar == '-') //digits, backspace, decimal or minus
                {
                    bool charvalid = AllowDecimal && e.KeyChar == '.'; //decimal

                    //does the text contain a decimal?
                    if (charvalid)
                    {
                        // Only a literal '.' is checked for, whatever the culture's decimal
                        // separator is.
                        if (Text.IndexOf('.') == -1) //not found a decimal, you can add one
                        {
                            e.Handled = false;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                    else if (e.KeyChar == '-') //found a minus
                    {
                        if (allowNegatives)
                        {
                            // The caret is captured first because assigning Text moves it.
                            int start = SelectionStart;
                            bool hasMinusSign = this.Text.StartsWith("-");

                            if (hasMinusSign)
                            {
                                //remove minus
                                this.Text = this.Text.Substring(1);
                                this.Select(start, 0);
                            }
                            else if (amount != 0)
                            {
                                // Setting Text runs OnTextChanged, so amount becomes negative, for
                                // example 12 becomes -12.
                                this.Text = "-" + this.Text;
                                // The caret moves right by one to make room for the inserted sign.
                                this.Select(start + 1, 0);
                            }
                        }
                        // The '-' itself is never inserted; the sign is toggled only by rewriting
                        // Text above.
                        e.Handled = true;
                    }
                    else if (e.KeyChar == '.') //decimals not allowed
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    // Every other character, letters and spaces included, is discarded.
                    e.Handled = true;
                }
            }
            else
            {
                // While editing is off, every keypress is dropped.
                e.Handled = true;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnTextChanged(System.EventArgs e)
        {
            if (monitorChanges)
            {
                amount = currencytodecimal(Text);
                base.OnTextChanged(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal currencytodecimal(string currencyvalue)
        {
            decimal result;
            try
            {
                // When negatives are not allowed, minus signs are stripped before parsing, so the
                // stored amount is then never negative even when the text shows "-".
                if (!allowNegatives)
                    currencyvalue = currencyvalue.Replace("-", "");
                // NumberStyles.Currency accepts the current culture's currency symbol, group
                // separators, parentheses and a leading or trailing sign.
                result = decimal.Parse(currencyvalue, NumberStyles.Currency, NumberFormatInfo.CurrentInfo);
            }
            catch (Exception)
            {
                // Any text that fails to parse, such as "" or a lone "-", yields 0.
                result = 0;
            }
            return result;
        }
    }
}
