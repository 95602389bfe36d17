/*
 * An exception told apart by its type alone, built with or without a message.
 */
using System;

namespace FlashLink.CustomException
{
    public class SerialNoResponseException : Exception
    {
        public SerialNoResponseException(string message)
            : base(message)
        { }
        public SerialNoResponseException()
        { }
    }
}
