/*
 * Data shapes for an account-movements result: opening and closing balances with their dates plus
 * a list of statement entries. Each entry carries an IBAN, BIC and name, a numeric transaction
 * code with text, entry and validity dates, an amount and an original amount with their currency
 * codes, and purpose text.
 */
using System;
using System.Collections.Generic;

namespace Lannetra.Components.EBanking.Model;

internal class AccountMovementsResponse
{
    public decimal OpeningBalanceAmount { get; set; }

    public DateTime OpeningBalanceDate { get; set; }
    
    public decimal ClosingBalanceAmount { get; set; }
    
    public DateTime ClosingBalanceDate { get; set; }

    public List<Statement> Statements { get; set; }
}

internal class Statement
{
    public string Iban { get; set; }

    public string Bic { get; set; }

    public string Name { get; set; }

    public int BusinessTransactionCode { get; set; }

    public string BusinessTransactionText { get; set; }

    public DateTime EntryDate { get; set; }

    public DateTime ValidityDate { get; set; }

    public decimal Amount { get; set; }

    public string CurrencyCode { get; set; }

    public decimal OriginalAmount { get; set; }

    public string OriginalCurrencyCode { get; set; }

    public List<string> PurposeLines { get; set; }

    public string SepaPurpose { get; set; }
}
