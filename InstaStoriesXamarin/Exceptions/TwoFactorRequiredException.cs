/*
 * Thrown when sign-in needs a security code; Data holds username, obfuscated_phone_number and
 * two_factor_identifier.
 */
using System;

namespace InstaStoriesXamarin.Exceptions
{
    public class TwoFactorRequiredException : Exception
    {
    }
}
