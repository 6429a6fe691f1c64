/*
 * Builds a multi-line, tab-indented text for logging that lists each account of a banking contact
 * and, under it, one line per feature in HbciFeature.All.
 */
using DDBAC.Net;
using Lannetra.Components.EBanking.Model;
using System.Linq;
using System.Text;

namespace Lannetra.Components.EBanking.Extensions;

public static class BACContactExtensions
{
    public static string GetSupportedTransactionsLogString(this BACContact contact)
    {
        var sb = new StringBuilder();

        sb.AppendLine($"supported transactions for contact '{contact.Name}':");
        foreach (var account in contact.Accounts)
        {
            sb.AppendLine($"\tAccount {account.AcctName}, IBAN: {account.IBAN}:");
            // Each account is paired with every feature in HbciFeature.All, with no filtering
            // here, so every account gets one line per feature, as rendered by
            // AccountTransaction's ToString. A contact with no accounts yields only the header
            // line.
            foreach (var transaction in HbciFeature.All.Select(feature => new AccountTransaction(account, feature)))
            {
                sb.AppendLine($"\t\t{transaction}");
            }
        }
        return sb.ToString();
    }
}
