// Stand-in for the Windows password policy that both the SQL Server stand-in and the Windows account
// store stand-in apply: Windows' complexity rule.
using System;
using System.Linq;

namespace Stubs
{
    internal static class PasswordPolicy
    {
        private const int MINIMUM_LENGTH = 6;
        private const int MINIMUM_KINDS = 3;

        /// <summary>
        /// At least six characters drawn from at least three of uppercase letters, lowercase letters,
        /// digits and other characters.
        /// </summary>
        public static bool IsMet(string password)
        {
            if(password == null || password.Length < MINIMUM_LENGTH)
            {
                return false;
            }

            var kinds = new Func<char, bool>[] { Char.IsUpper, Char.IsLower, Char.IsDigit, c => !Char.IsLetterOrDigit(c) };
            return kinds.Count(kind => password.Any(kind)) >= MINIMUM_KINDS;
        }
    }
}
