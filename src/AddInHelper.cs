using System.DirectoryServices;
using Microsoft.Office.Interop.Outlook;

namespace Belverex.MicrosoftSync.Plugin.Ui
{
    /// <summary>
    /// Resolves the current user's SMTP address from their Exchange address entry.
    /// </summary>
    internal class AddInHelper
    {
        public string GetSmtpAddressViaOutlookObjectModel(AddressEntry addressEntry)
        {
            return addressEntry.GetExchangeUser().PrimarySmtpAddress;
        }

        /// <summary>
        /// Looks the Exchange (X.500) address up in the directory, for hosts older than Outlook
        /// 2010.
        /// </summary>
        public string GetSmtpAddress(string exchangeAddress)
        {
            using (var searcher = new DirectorySearcher(string.Format("(legacyExchangeDN={0})", exchangeAddress), new[] { "mail" }))
            {
                var result = searcher.FindOne();
                return result == null ? string.Empty : (string)result.Properties["mail"][0];
            }
        }
    }
}
