using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.EBanking;

/// <summary>
/// The COM interface of <see cref="EBankingComVisible"/>, as the host program calls it.
/// </summary>
[Guid("DAFD0491-AA40-471D-B01D-4BD85418DB60")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[ComVisible(true)]
public interface IEBanking
{
    string AccountBlz { get; set; }
    string AccountNumber { get; set; }
    string Iban { get; set; }
    string Bic { get; set; }
    string Currency { get; set; }
    int CountryCode { get; set; }
    string BankName { get; set; }
    string ContactName { get; set; }
    bool NeedsSynchronisation { get; }
    int BacAccountCount { get; }
    string UserID { get; }
    string SecurityMediaID { get; }
    string SecurityMediaType { get; }
    string CustomerSystemStatus { get; }
    string CustomerID { get; }
    string BankUserID { get; }
    string CommunicationsService { get; }
    string CommunicationsAddress { get; }
    string CustomerSystemID { get; }
    string HBCIVersion { get; }

    void SetProductAndVersion(string product, string version);
    bool CreateOnlineContact();
    Account[] GetCurrentContactAccounts();
    Account[] GetFinTSAccounts();
    void ShowContactDetails(string contact);
    ReturnString GetAccountMovements(DateTime from, DateTime to);
    ReturnBool LoginCurrentContact();
    bool FindContactByAccount(string accountBlz, string accountNumber);
    bool FindContactByAccount(string accountBlz, string accountNumber, string currency, string accountName, string userId);
    bool FindContactByIban(string iban);
    void DeleteAccount(string accountBlz, string accountNumber);
    void LogoffCurrentContact();
    ReturnBool SubmitSepaRemitt(string xmlTransaction, bool instantRemittance);
    ReturnBool SubmitSepaMultRemitt(string xmlTransactions, bool singleBooking, bool instantRemittance);
    ReturnBool SubmitSepaDebits(string xmlDebits, bool singleBooking);
    ReturnString GetStandingOrders();
    ReturnBool SubmitStandingOrders(string xmlStandingOrders);
    ReturnBool CheckHbciVersion();
    ReturnBool CheckExecutionDateTransaction(string segmentName, DateTime executingDate);
    ReturnBool CheckExecutionDateSepaDebit(string segmentName, string sequenceName, DateTime executingDate);
    ReturnString GetValueFromSegment(string segmentName, int degIndex, int deIndex);
    ReturnBool HasSegment(string segmentName);
    ReturnString CreateXmlFromSegment(string segmentName);
    ReturnBool SynchronizeCurrentContact();
    ReturnBool OpenHomebankingContactsUi();
    void LogDebug(string message);
}

[ComVisible(true)]
public enum ErrorLevel
{
    None,
    Info,
    Warn,
    Error
}

/// <summary>The outcome of an operation.</summary>
[ComVisible(true)]
public class ReturnBool
{
    public bool Success { get; set; }

    public ErrorLevel ErrorType { get; set; }

    public string Message { get; set; }
}

/// <summary>The outcome of an operation that gives a text (mostly XML).</summary>
[ComVisible(true)]
public class ReturnString
{
    public string Result { get; set; }

    public ErrorLevel ErrorType { get; set; }

    public string Message { get; set; }
}

/// <summary>One account as the host lists it.</summary>
[ComVisible(true)]
public struct Account
{
    public string CountryCode;
    public string CustomerID;
    public string UserID;
    public string Contact;
    public string BankCode;
    public string BankName;
    public string MediaType;
    public string Currency;
    public string ITANSupported;
    public string AccountNumber;
    public string AccountName;
    public string AccountHolder;
    public string Iban;
    public string Bic;
    public bool NeedsSynchronization;
    public bool IsSepa;
}
