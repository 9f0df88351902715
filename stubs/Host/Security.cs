/*
 * Stand-in for the accounting host's security: users (Shared/Users.tsv: User, Password, Status,
 * AppAdmin), the user service that tells why a login failed, and the administrator check.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Security;
using Sage.Business.AOF;
using Sage.Configuration;
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
    public class EntityService
    {
        public EntityService(CRESession session)
        {
            Session = session;
        }

        public CRESession Session { get; }
    }

    public static class EntityServiceFactory
    {
        public static EntityService Create(CRESession session)
        {
            return new EntityService(session);
        }
    }
}

namespace Sage.Business.Security
{
    public class UserServices
    {
        public enum UserError
        {
            None,
            InvalidCredentials,
            Disabled,
            PasswordExpired,
            AccountLocked
        }

        public enum AuthenticationIdentifier
        {
            Recent
        }

        private UserError _lastError = UserError.None;

        public EntityService EntityService { get; set; }
        public string UserIdentifier { get; set; }
        public SecureString ClearTextPassword { get; set; }

        /// <summary>
        /// A disabled, expired or locked user gets that status as the error; an active user with
        /// the right password none; anyone else invalid credentials.
        /// </summary>
        public bool ValidateCredentials(AuthenticationIdentifier identifier)
        {
            DataRow user = HostTables.FindUser(UserIdentifier);
            string status = user == null ? string.Empty : user["Status"].ToString();
            switch (status)
            {
                case "Disabled":
                    _lastError = UserError.Disabled;
                    break;
                case "PasswordExpired":
                    _lastError = UserError.PasswordExpired;
                    break;
                case "AccountLocked":
                    _lastError = UserError.AccountLocked;
                    break;
                default:
                    bool valid = HostTables.CanLogIn(UserIdentifier, ToPlainText(ClearTextPassword));
                    _lastError = valid ? UserError.None : UserError.InvalidCredentials;
                    break;
            }
            return _lastError == UserError.None;
        }

        public UserError GetLastAuthenticationError()
        {
            return _lastError;
        }

        private static string ToPlainText(SecureString secureString)
        {
            if (secureString == null)
            {
                return string.Empty;
            }
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return Marshal.PtrToStringUni(text);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }
    }
}

namespace Sage.ApplicationServices.UI
{
    public class VerificationResult
    {
        public VerificationResult(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }

    public class DataConnectionVerifier
    {
        /// <summary>
        /// Valid when the user's AppAdmin is True.
        /// </summary>
        public VerificationResult ValidApplicationAdministrator(string userName)
        {
            DataRow user = HostTables.FindUser(userName);
            return new VerificationResult(user != null &&
                string.Equals(user["AppAdmin"].ToString(), "True", StringComparison.OrdinalIgnoreCase));
        }
    }
}
