/*
 * Plain data holder for one account, copied from a library account by Contact.FillAccounts.
 */
namespace Lannetra.Components.EBanking.Model
{
    public class Account
    {
        public string AccountName { get; set; }

        public string AccountNumber { get; set; }

        public string BankCode { get; set; }

        public string Currency { get; set; }

        public string CustomerName { get; set; }
    }
}
