/*
 * Raised by contact-list SendSMS_Immediately when the sender reports it is not initialised.
 */
using System;

namespace IxviVex
{
    public class PrinoLio_InitialisationException : Exception
    {
        public PrinoLio_InitialisationException()
        {
        }
    }
}
