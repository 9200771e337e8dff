/*
 * Decides whether the user in a signature may open its business account. An account with no owner
 * and no permission list is open to everyone, and the owner always gets in. Anyone else must
 * appear in the permission list and then pass the password check of the supplied requester.
 * AccountOperationWithoutNeedPasswordRequester approves every password request, so with it, access
 * depends on list membership alone.
 */
using System;
using System.Linq;

namespace RalnoRa.BusinessAccountFlow.Authorization
{
    public class BusinessAccountAuthorizer
    {
        private readonly BusinessAccountAuthorizationSignature _accountAuthorizationSignature;

        public BusinessAccountAuthorizer(BusinessAccountAuthorizationSignature accountAuthorizationSignature)
        {
            if(accountAuthorizationSignature == null)
            {
                throw new ArgumentNullException(nameof(accountAuthorizationSignature));
            }
            _accountAuthorizationSignature = accountAuthorizationSignature;
        }

        public bool AuthorizeUserToAccessAccount(IBusinessAccountPasswordRequester accountPasswordRequester)
        {
            if (accountPasswordRequester == null)
            {
                throw new ArgumentNullException(nameof(accountPasswordRequester));
            }
            // Order matters here: UserIsAccountOwner dereferences BusinessAccount, and it is
            // reached only after the configuration check has confirmed the account is non-null.
            if (!AccountHasPermissionConfiguration() || UserIsAccountOwner()) return true;
            return UserIsInsidePermissions() && accountPasswordRequester.RequestPassword(_accountAuthorizationSignature.BusinessAccount);
        }

        private bool AccountHasPermissionConfiguration()
        {
            var businessAccount = _accountAuthorizationSignature.BusinessAccount;
            // An owner id of 0 counts as no owner. Example: owner 0 with an empty or null list
            // means no configuration, so access is granted.
            return businessAccount != null && (businessAccount.AccountOwner != 0 || businessAccount.UsersPermissionList?.Count > 0);
        }

        private bool UserIsAccountOwner()
        {
            var userId = _accountAuthorizationSignature.User.Id;
            return _accountAuthorizationSignature.BusinessAccount.AccountOwner == userId;
        }

        private bool UserIsInsidePermissions()
        {
            var userId = _accountAuthorizationSignature.User.Id;
            // The list holds ids as strings, so user 7 matches the entry "7"; a null account or a
            // null list counts as no match.
            return _accountAuthorizationSignature.BusinessAccount?.UsersPermissionList?.Contains(userId.ToString()) ?? false;
        }
    }

    public class AccountOperationWithoutNeedPasswordRequester : IBusinessAccountPasswordRequester
    {
        public bool RequestPassword(Entities.BusinessAccount businessAccount)
        {
            return true;
        }
    }

}
