/*
 * Thrown when no account is signed in any more.
 */
using System;

namespace InstaStoriesXamarin.Exceptions
{
    public class LoginRequiredException : Exception
    {
        public LoginRequiredException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
