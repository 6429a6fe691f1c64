/*
 * Backs the supported-transactions window: from one library account it builds a row for each
 * HbciFeature in catalogue order, plus a list of label and value pairs describing the account.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lannetra.Components.EBanking.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lannetra.Components.EBanking.ViewModel
{
    public partial class SupportedTransactionsViewModel : ObservableObject
    {
        /// <summary>
        /// The ObservableProperty attribute makes the toolkit generate public Transactions and
        /// ContactInfos properties with change notification around these fields.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AccountTransaction>? _transactions;

        [ObservableProperty]
        private ObservableCollection<Tuple<string, string>> _contactInfos = new ObservableCollection<Tuple<string, string>>();

        public SupportedTransactionsViewModel(DDBAC.Net.BACAccount account)
        {
            Account = account;

            // The fields are set directly during construction, before any binding exists, so no
            // change events are needed.
            _transactions = new ObservableCollection<AccountTransaction>(
                  HbciFeature.All.Select(feature => new AccountTransaction(account, feature)));

            _contactInfos.Add(Tuple.Create("Kontonummer", account.AccountNumber));
            _contactInfos.Add(Tuple.Create("BLZ", account.BankCode));
            _contactInfos.Add(Tuple.Create("Kontobezeichnung", account.AcctName));
            _contactInfos.Add(Tuple.Create("IBAN (lt. Bank)", account.IBAN));
            _contactInfos.Add(Tuple.Create("BIC (lt. Bank)", account.BIC));
        }

        public DDBAC.Net.BACAccount Account { get; }
    }
}
