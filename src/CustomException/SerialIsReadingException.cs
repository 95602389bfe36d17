/*
 * An exception that carries only a message; catch blocks tell it apart by its type.
 */
using System;

namespace FlashLink.CustomException
{
    public class SerialIsReadingException : Exception
    {
        public SerialIsReadingException(string message)
            : base(message)
        { }
    }
}
