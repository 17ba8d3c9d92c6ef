// The missing constructors of the reply and reply e-mail queues (IxviVex/MobileLookupController.cs): each queue is a
// tab-separated file, named by the SMS sender that creates it.
using System.Collections.Generic;

namespace IxviVex
{
    public partial class ReplyQueue
    {
        public ReplyQueue(string fileName)
        {
            fn = fileName;
            replyQ = new List<ReplyQueueItem>();
        }
    }

    public partial class EmailQueue
    {
        public EmailQueue(string fileName)
        {
            fn = fileName;
            emailQ = new List<ReplyEmailItem>();
        }
    }
}
