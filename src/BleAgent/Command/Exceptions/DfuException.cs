/*
 * Exception for DFU failures, with the standard empty, message and message-plus-inner
 * constructors.
 */
using System;

namespace BleAgent.Command.Exceptions
{
    public class DfuException : Exception
    {
        public DfuException()
        { 
            
        }

        public DfuException(string message) : base(message)
        {

        }

        public DfuException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
