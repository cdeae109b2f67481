/*
 * Drives the connection wizard's server-page validation through reflection. A domain is written
 * into the private server text box, the private page-validating handler is invoked, and the event
 * arguments give the verdict. The tests cover domains with an http or https prefix and a domain
 * already saved in the account store.
 */
using System;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.UI.Controls.Connections;
using Melletra.DotNetCore.Utility;
using Xunit;

namespace UI.Tests
{
    /// <summary>
    /// The server page of the connection wizard (a WinForms form: run under xvfb-run).
    /// </summary>
    public class WizardServerPageTests
    {
        /// <summary>
        /// Runs the server page's validation for the domain; null when Next would be allowed.
        /// </summary>
        private static string Validate(string domain)
        {
            using (var wizard = new NewConnectionWizard(Constants.Product.Admin))
            {
                // Both members are private instance members, so the lookups need the NonPublic and
                // Instance flags; renaming either one breaks these tests only at run time.
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                ((TextEdit)typeof(NewConnectionWizard).GetField("serverNameTextBox", flags).GetValue(wizard)).Text = domain;
                var e = new WizardPageValidatingEventArgs(Direction.Forward);
                typeof(NewConnectionWizard).GetMethod("serverWizardPage_PageValidating", flags).Invoke(wizard, new object[] { wizard, e });
                // A refusal without error text returns an empty string, so it stays distinct from
                // success, which is null.
                return e.Valid ? null : e.ErrorText ?? "";
            }
        }

        [Fact]
        public void ServerWithProtocolPrefix_IsRefused()
        {
            Assert.Contains("must NOT begin with http:// or https://", Validate("https://prefix-test.melletra.com"));
            Assert.Contains("must NOT begin with http:// or https://", Validate("http://prefix-test.melletra.com"));
        }

        [Fact]
        public void ServerAlreadySaved_IsRefused()
        {
            var saved = new MelletraConnection { Domain = "duplicate-test.melletra.com", Username = "someone@example.com", ApiKey = "0123456789abcdef0123456789" };
            MelletraAccount.Save(saved);
            try
            {
                Assert.Contains("An account for this Melletra server already exists", Validate("duplicate-test.melletra.com"));
                Assert.Null(Validate("not-saved-test.melletra.com"));
            }
            finally
            {
                // Deleting in finally removes the saved connection even when an assertion fails,
                // so later runs don't start with a duplicate already stored.
                MelletraAccount.Delete(saved);
            }
        }
    }
}
