/*
 * Fills a reply record from the constructor arguments. MatchFound ends up equal to _MatchFound
 * whatever _Text holds, and OptOut always starts false.
 */
using System;
using System.Windows.Forms;

using IxviVex;

namespace IxviVex
{
    public partial class PrinoLio_Reply
    {
        public PrinoLio_Reply(DateTime _Date, string _PhoneNumber, string _Text, uint _ID, bool _MatchFound)
        {
            PhoneNumber = _PhoneNumber;
            ReplyDate = _Date;
            MessageText = _Text;
            if (_Text == null)
            {
                MatchFound = false;
            }
            MessageID = _ID;
            MatchFound = _MatchFound;
            OptOut = false;
        }
    }
}
