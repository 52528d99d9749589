/*
 * Thrown when a server or network call fails.
 */
using System;

namespace InstaStoriesXamarin.Exceptions
{
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }
    }
}
