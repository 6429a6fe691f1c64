/*
 * Exposes the banking functions to COM clients by forwarding every property and method of
 * IEBanking to static members of EBanking, so all account and contact state lives there and is
 * shared by every instance of this class. Plain properties read and write EBanking directly. The
 * contact properties read EBanking.CurrentBacContact anew on each access, so they reflect
 * whichever contact EBanking holds at that moment. Each forwarding method runs its call inside a
 * try block that logs any exception through NLog and rethrows it, leaving the result and the error
 * handling to EBanking and the COM caller.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Lannetra.Components.EBanking;

/// <summary>
/// With ClassInterfaceType.None, COM clients reach this class only through IEBanking, which
/// ComDefaultInterface names as the default interface.
/// </summary>
[Guid("B0A7E2B1-905E-485B-A27A-022DD574C8BC")]
[ComDefaultInterface(typeof(IEBanking))]
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[ProgId("")]
public class EBankingComVisible : IEBanking
{
    /// <summary>
    /// One logger is shared by all instances. It is named after this class, and both the error
    /// handlers and LogDebug write to it.
    /// </summary>
    private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The setter stores the value in EBanking's static state, so a second COM instance sees the
    /// value set through the first.
    /// </summary>
    string IEBanking.AccountBlz { get => EBanking.AccountBlz; set => EBanking.AccountBlz = value; }

    string IEBanking.AccountNumber { get => EBanking.AccountNumber; set => EBanking.AccountNumber = value; }

    public string Iban { get => EBanking.Iban; set => EBanking.Iban = value; }
    string IEBanking.Bic { get => EBanking.Bic; set => EBanking.Bic = value; }

    string IEBanking.Currency { get => EBanking.Currency; set => EBanking.Currency = value; }

    int IEBanking.CountryCode { get => EBanking.CountryCode; set => EBanking.CountryCode = value; }

    string IEBanking.BankName { get => EBanking.BankName; set => EBanking.BankName = value; }

    string IEBanking.ContactName { get => EBanking.ContactName; set => EBanking.ContactName = value; }

    /// <summary>
    /// There is no setter, so COM callers can only read this flag.
    /// </summary>
    bool IEBanking.NeedsSynchronisation { get => EBanking.NeedsSynchronisation; }

    int IEBanking.BacAccountCount { get => EBanking.BacAccountCount; }


    /// <summary>
    /// A null value becomes an empty string, so COM callers get an empty string instead of a null
    /// reference. The same fallback applies to the text fields below.
    /// </summary>
    string IEBanking.UserID => EBanking.CurrentBacContact.UserID ?? string.Empty;
    string IEBanking.SecurityMediaID => EBanking.CurrentBacContact.SecurityMediaID ?? string.Empty;
    /// <summary>
    /// The enum is cast to its underlying int and returned as decimal text. For example, a member
    /// whose value is 3 comes back as "3".
    /// </summary>
    string IEBanking.SecurityMediaType => ((int)EBanking.CurrentBacContact.SecurityMediaType).ToString();
    string IEBanking.CustomerSystemStatus => EBanking.CurrentBacContact.CustomerSystemStatus ?? string.Empty;
    string IEBanking.CustomerID => EBanking.CurrentBacContact.CustomerID ?? string.Empty;
    string IEBanking.BankUserID => EBanking.CurrentBacContact.BankUserID ?? string.Empty;
    string IEBanking.CommunicationsService => EBanking.CurrentBacContact.CommunicationsService ?? string.Empty;
    string IEBanking.CommunicationsAddress => EBanking.CurrentBacContact.CommunicationsAddress ?? string.Empty;
    string IEBanking.CustomerSystemID => EBanking.CurrentBacContact.CustomerSystemID ?? string.Empty;
    /// <summary>
    /// The value is converted with ToString and has no empty-string fallback, unlike the text
    /// fields above.
    /// </summary>
    string IEBanking.HBCIVersion => EBanking.CurrentBacContact.HBCIVersion.ToString();

    /// <summary>
    /// The remaining methods follow the same pattern. They call the EBanking method with the same
    /// arguments, return its result unchanged, and on failure log and rethrow.
    /// </summary>
    public void SetProductAndVersion(string product, string version)
    {
        try{EBanking.SetProductAndVersion(product, version);}
        catch (Exception ex) 
        {
            // The error is logged here because a COM client may only see the error code, not the
            // .NET exception and its stack trace.
            Log.Error(ex, "error occured");
            // A bare throw rethrows the same exception with its original stack trace, so the
            // failure still reaches the caller after it is logged.
            throw;
        }
    }

    public Boolean CreateOnlineContact()
    {
        try{return EBanking.CreateOnlineContact();} 
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public Account[] GetCurrentContactAccounts()
    {
        try{ return EBanking.GetCurrentContactAccounts(); } 
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public Account[] GetFinTSAccounts()
    {
        try { return EBanking.GetFinTsAccounts(); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public void ShowContactDetails(string contact)
    {
        try {EBanking.ShowContactDetails(contact);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    /// <summary>
    /// The from and to dates go to EBanking unchanged. Any check on their order or range is left to
    /// EBanking.
    /// </summary>
    public ReturnString GetAccountMovements(DateTime from, DateTime to)
    {
        try{ return EBanking.GetAccountMovements(from, to);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool LoginCurrentContact()
    {
        try{ return EBanking.LoginCurrentContact();}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public bool FindContactByAccount(string accountBlz, string accountNumber)
    {
        // The COM-facing name is FindContactByAccount, but the call goes to
        // EBanking.LoadContactByAccount, and its boolean result is returned as is.
        try{ return EBanking.LoadContactByAccount(accountBlz, accountNumber);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    /// <summary>
    /// This overload passes currency, account name and user id along with bank code and account
    /// number, so EBanking can narrow the match.
    /// </summary>
    public bool FindContactByAccount(string accountBlz, string accountNumber, string currency, string accountName, string userId)
    {
        try{return EBanking.LoadContactByAccount(accountBlz, accountNumber, currency, accountName, userId);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public bool FindContactByIban(string iban)
    {
        try{ return EBanking.LoadContactByIban(iban);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public void DeleteAccount(string accountBlz, string accountNumber)
    {
        try {EBanking.DeleteAccount(accountBlz, accountNumber);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public void LogoffCurrentContact()
    {
        try{EBanking.LogoffCurrentContact();}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    /// <summary>
    /// The XML text and the instant flag are passed through without parsing or validation. The
    /// ReturnBool result comes straight from EBanking.
    /// </summary>
    public ReturnBool SubmitSepaRemitt(string xmlTransaction, bool instantRemittance)
    {
        try {  return EBanking.SubmitSepaRemitt(xmlTransaction, instantRemittance); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool SubmitSepaMultRemitt(string xmlTransactions, bool singleBooking, bool instantRemittance)
    {
        try {  return EBanking.SubmitSepaMultRemitt(xmlTransactions, singleBooking, instantRemittance); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool SubmitSepaDebits(string xmlDebits, bool singleBooking)
    {
        try {  return EBanking.SubmitSepaDebits(xmlDebits, singleBooking); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnString GetStandingOrders()
    {
        try {  return EBanking.GetStandingOrders(); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool SubmitStandingOrders(string xmlStandingOrders)
    {
        try {  return EBanking.SubmitStandingOrders(xmlStandingOrders); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool CheckHbciVersion()
    {
        try{return EBanking.CheckHbciVersion();}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
        
    }

    /// <summary>
    /// The segment name and execution date are forwarded unchanged. Whether the date is allowed is
    /// decided by EBanking.
    /// </summary>
    public ReturnBool CheckExecutionDateTransaction(string segmentName, DateTime executingDate)
    {
        try{return EBanking.CheckExecutionDateTransaction(segmentName, executingDate);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool CheckExecutionDateSepaDebit(string segmentName, string sequenceName, DateTime executingDate)
    {
        try
        {
            return EBanking.CheckExecutionDateSepaDebit(segmentName, sequenceName, executingDate);
        }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    /// <summary>
    /// Both index arguments are forwarded as given, and range checks are left to EBanking.
    /// </summary>
    public ReturnString GetValueFromSegment(string segmentName, int degIndex, int deIndex)
    {
        try {  return EBanking.GetValueFromSegment(segmentName, degIndex, deIndex); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool HasSegment(string segmentName)
    {
        try {  return EBanking.HasSegment(segmentName); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnString CreateXmlFromSegment(string segmentName)
    {
        try { return EBanking.CreateXmlFromSegment(segmentName);}
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool SynchronizeCurrentContact()
    {
        try { return EBanking.SynchronizeCurrentContact(); }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    public ReturnBool OpenHomebankingContactsUi()
    {
        try
        {
            return EBanking.OpenHomebankingContactsUi();
        }
        catch (Exception ex) 
        {
            Log.Error(ex, "error occured");
            throw;
        }
    }

    /// <summary>
    /// Lets a COM client write its own debug messages into this class's log. Unlike the other
    /// methods it has no try/catch, so a logging failure goes straight to the caller.
    /// </summary>
    public void LogDebug(string message)
    {
        Log.Debug(message);
    }
}
