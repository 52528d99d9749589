/*
 * Thrown when the account must be verified (Data["checkpointUrl"] holds the address).
 */
using System;

namespace InstaStoriesXamarin.Exceptions
{
    public class CheckPointRequiredException : Exception
    {
        public CheckPointRequiredException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
