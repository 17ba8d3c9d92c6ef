/*
 * Raised by contact-list SendSMS_Immediately when settings are missing or not activated.
 */
using System;

namespace IxviVex
{
    public class PrinoLio_ActivationException : Exception
    {
        public PrinoLio_ActivationException()
        {
        }
    }
}
