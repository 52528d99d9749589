/*
 * Thrown when sign-in is refused, such as for a wrong password.
 */
using System;

namespace InstaStoriesXamarin.Exceptions
{
    public class LoginException : Exception
    {
        public LoginException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
