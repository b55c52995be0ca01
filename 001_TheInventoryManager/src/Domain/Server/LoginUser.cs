/*
 * Carries login credentials and the user details that come with them: names and email, a Guid
 * UserId and a separate int UsreId, branch, token, account number, a result string and one
 * account-enabled flag.
 */
using System;

namespace TheInventoryManager.Domain.Server
{
    public class LoginUser
    {
        public Guid UserId { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }

        public string FirstName { get; set; }
        public string SurName { get; set; }
        public string EmailAddress { get; set; }

        public int UsreId { get; set; }
        public int BranchId { get; set; }
        public string Token { get; set; }
        public int AccountNumber { get; set; }
        public string Result { get; set; }
        public bool IsFixFloAccountEnabled { get; set; }
    }
}
