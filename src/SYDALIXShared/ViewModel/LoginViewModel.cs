/*
 * Holds the user name, password and licence id typed at sign-in and checks that they are filled
 * in.
 */
using System.Net.Http;
using SYDALIXShared.Models;

namespace SYDALIXShared.ViewModel
{
    public class LoginViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CustomerLicenseId { get; set; }

        /// <summary>
        /// Checks the argument, not this instance; all three must be non-empty, though whitespace
        /// counts as filled.
        /// </summary>
        public bool Validate(LoginViewModel loginViewModel)
        {
            bool isValid = false;
            if (!string.IsNullOrEmpty(loginViewModel.Username) &&
                !string.IsNullOrEmpty(loginViewModel.Password) &&
                !string.IsNullOrEmpty(loginViewModel.CustomerLicenseId))
                isValid = true;
            return isValid;
        }

        /// <summary>
        /// Stricter than Validate: whitespace-only values stop the account object from being built.
        /// </summary>
        public void SaveCredentials(LoginViewModel loginViewModel)
        {
            if (!string.IsNullOrWhiteSpace(loginViewModel.Username) &&
                !string.IsNullOrWhiteSpace(loginViewModel.Password) &&
                !string.IsNullOrWhiteSpace(loginViewModel.CustomerLicenseId))
            {
                var accountObj = new Xamarin.Auth.Account
                {
                    Username = loginViewModel.Username
                };
                accountObj.Properties.Add("Password", loginViewModel.Password);
                accountObj.Properties.Add("CustomerLicenseId", loginViewModel.CustomerLicenseId);

            }
        }
    }

}
