/*
 * Exception for mismatched array lengths, offering the usual empty, message and message-plus-inner
 * constructors.
 */
using System;

namespace BleAgent.Command.Exceptions
{
    public class ArrayLengthNotMatchException : Exception
    {
        public ArrayLengthNotMatchException()
        {

        }

        public ArrayLengthNotMatchException(string message) : base(message)
        {

        }

        public ArrayLengthNotMatchException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
