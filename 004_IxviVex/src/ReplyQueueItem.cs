/*
 * Pairs a received reply with its received date, which may be null.
 */
using System;

namespace IxviVex
{
    public class ReplyQueueItem
    {
        public PrinoLio_Reply reply;
        public Nullable<DateTime> receivedDate;
        public ReplyQueueItem(Nullable<DateTime> _RecDate, PrinoLio_Reply _Reply)
        {
            reply = _Reply;
            receivedDate = _RecDate;
        }
    }
}
