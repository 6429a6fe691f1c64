/*
 * Pairs one HbciFeature with an account and works out, once at construction, whether the bank and
 * the user support it; the string properties turn those two flags into OK or -- for display.
 */
using System.Linq;
using DDBAC.Net;

namespace Lannetra.Components.EBanking.Model;

public class AccountTransaction
{
    internal AccountTransaction(BACAccount account, HbciFeature feature)
    {
        Feature = feature;
        // Bank support means some segment in the contact's bank data has a type equal to the
        // feature's BankSegment; user support checks the account's available transactions against
        // UserSegment in the same way.
        IsSupportedByBank = account.Contact.BankData.Segments.Any(segment => segment.Type.Equals(feature.BankSegment));
        IsSupportedByUser = account.AvailableTransactions.Any(transaction => transaction.Type.Equals(feature.UserSegment));
    }

    public HbciFeature Feature { get; }
    
    public bool IsSupportedByBank { get; }
    
    public bool IsSupportedByUser { get; }

    public string DescriptionString => Feature.Title;
    
    public string BankString
    {
        get
        {
            if (!IsSupportedByBank)
                return "--";
            return "OK";
        }
    }
    
    public string UserString
    {
        get
        {
            if (!IsSupportedByUser)
                return "--";
            return "OK";
        }
    }
    
    public override string ToString()
    {
        return $"{DescriptionString} | Bank ({Feature.BankSegment}): {IsSupportedByBank} | " +
               $"User ({Feature.UserSegment}): {IsSupportedByUser}";
    }
}
