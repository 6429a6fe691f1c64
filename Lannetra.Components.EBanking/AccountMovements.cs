/*
 * Fetches booked account movements from a bank through the DDBAC FinTS library and turns them into
 * one XML text. Three fetch methods each build a transaction (camt, plain statement or credit-card
 * turnover), run it through DDBACHelper.ExecuteOrder, and report success plus a warning or error
 * text through out parameters. Callers then pass the response to the matching
 * GetAccountMovementsXml overload. That overload maps the response onto the shared
 * AccountMovementsResponse model: the camt and plain responses share one mapper, and the card
 * response is mapped field by field. Every path ends in GetAccountMovementsXmlInternal, which
 * writes the balances and one TRANSACTION element per statement.
 */
using DDBAC.Net;
using DDBAC.Net.FinTS;
using DDBAC.Net.Swift;
using Lannetra.Components.EBanking.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Lannetra.Components.EBanking
{
    /// <summary>
    /// Holds only static methods and no state, so fetching and converting are separate calls joined
    /// by the response object the caller keeps.
    /// </summary>
    internal class AccountMovements
    {
        /// <summary>
        /// Asks for movements between from and to in a camt format. On success it returns the
        /// response, and message holds the warning text or null. On failure it returns null, and
        /// message holds the error text.
        /// </summary>
        internal static AcctMvmtsSpecifiedPeriodCamt.Response GetAccountMovementsCamt(BACAccount account, DateTime from, DateTime to, out Boolean success, out string message)
        {
            // Looks up the bank parameter segment for this order type and takes the first camt
            // data format the bank lists as supported; that single descriptor is the only format
            // requested.
            string camtDescriptor = new DDBAC.Net.FinTS.AcctMvmtsSpecifiedPeriodCamt.Parameter(account.FindOptimalBPDSegment(DDBAC.Net.FinTS.AcctMvmtsSpecifiedPeriodCamt.Parameter.HBCICode)).AcctMvmtsSpecifiedPeriodCamt.Supported_Camt_DataFormats[0];

            AcctMvmtsSpecifiedPeriodCamt transaction = new DDBAC.Net.FinTS.AcctMvmtsSpecifiedPeriodCamt(account);
            transaction.InsertOrderingAccount(account);

            transaction.CamtDescriptors.New.CamtDescriptor = camtDescriptor;

            // False restricts the order to the ordering account set above instead of all accounts.
            transaction.All_Acct = false;
            transaction.StartDate = from;
            transaction.EndDate = to;

            // The returned flag decides which of the two return paths below is taken.
            success = DDBACHelper.ExecuteOrder(null, transaction);

            // An empty warning becomes null, so callers can test message against null; on failure
            // this value is replaced by the error text.
            message = transaction.WarningMessage.Length > 0 ? transaction.WarningMessage : null;

            if (success)
            {
                return transaction.getResponse;
            }
            else
            {
                message = transaction.ErrorMessage;
                return null;
            }
        }

        /// <summary>
        /// Same flow as the camt variant but without a format descriptor; its response also exposes
        /// BookedTrans, which ToInternalResponse reads.
        /// </summary>
        internal static AcctMvmtsSpecifiedPeriod.Response GetAccountMovements(BACAccount account, DateTime from, DateTime to, out Boolean success, out string message)
        {
            var transaction = new AcctMvmtsSpecifiedPeriod(account);

            transaction.InsertOrderingAccount(account);

            transaction.All_Acct = false;
            transaction.StartDate = from;
            transaction.EndDate = to;

            success = DDBACHelper.ExecuteOrder(null, transaction);

            message = transaction.WarningMessage.Length > 0 ? transaction.WarningMessage : null;

            if (success)
            {
                return transaction.getResponse;
            }
            else
            {
                message = transaction.ErrorMessage;
                return null;
            }
        }

        /// <summary>
        /// Credit-card turnover order: the card number is taken from the account number and only a
        /// start date is sent, so the to argument does not reach the request.
        /// </summary>
        internal static DKKKU.Response GetAccountMovementsDKKKU(BACAccount account, DateTime from, DateTime to, out Boolean success, out string message)
        {
            var transaction = new DKKKU(account);
            transaction.InsertOrderingAccount(account);

            transaction.Kreditkartennummer = account.AccountNumber;
            transaction.DatumVon = from;

            success = DDBACHelper.ExecuteOrder(null, transaction);

            message = transaction.WarningMessage.Length > 0 ? transaction.WarningMessage : null;

            if (success)
            {
                return transaction.getResponse;
            }
            else
            {
                message = transaction.ErrorMessage;
                return null;
            }
        }

        /// <summary>
        /// Both this overload and the next pass through ToInternalResponse, which reads the same
        /// BookedTrans members from either response type.
        /// </summary>
        internal static string GetAccountMovementsXml(AcctMvmtsSpecifiedPeriodCamt.Response response)
        {
            return GetAccountMovementsXmlInternal(ToInternalResponse(response));
        }

        internal static string GetAccountMovementsXml(AcctMvmtsSpecifiedPeriod.Response response)
        {
            return GetAccountMovementsXmlInternal(ToInternalResponse(response));
        }

        /// <summary>
        /// Takes dynamic so one method serves both response types, whose equally named members are
        /// bound at runtime. A null response yields zero balances dated with the current time and
        /// no statements. The XML then still has both balance elements and an empty TRANSACTIONS
        /// element. Any other type throws ArgumentException.
        /// </summary>
        private static AccountMovementsResponse ToInternalResponse(dynamic response)
        {
            if (response == null)
            {
                return new AccountMovementsResponse { OpeningBalanceAmount = 0, OpeningBalanceDate = DateTime.Now, ClosingBalanceAmount = 0, ClosingBalanceDate = DateTime.Now, Statements = new List<Model.Statement>() };
            }
            else if (!(response is AcctMvmtsSpecifiedPeriodCamt.Response) && !(response is AcctMvmtsSpecifiedPeriod.Response))
            {
                throw new ArgumentException("Invalid response type", nameof(response));
            }

            var accountMovementsResponse = new AccountMovementsResponse();
            // These member reads are resolved by dynamic binding, so a misspelt member fails only
            // at runtime.
            accountMovementsResponse.OpeningBalanceAmount = response.BookedTrans.OpeningBalanceAmount;
            accountMovementsResponse.OpeningBalanceDate = response.BookedTrans.OpeningBalanceDate;
            accountMovementsResponse.ClosingBalanceAmount = response.BookedTrans.ClosingBalanceAmount;
            accountMovementsResponse.ClosingBalanceDate = response.BookedTrans.ClosingBalanceDate;
            // The cast gives StatementLines a static type, which Select and its lambda need
            // because extension methods cannot be bound on a dynamic value. Each line is copied
            // field by field, and PurposeLines is materialised into a list.
            accountMovementsResponse.Statements = ((BACSwiftStatement)response.BookedTrans).StatementLines.Select(line => new Model.Statement
            {
                Amount = line.Amount,
                Bic = line.BIC,
                BusinessTransactionCode = line.BusinessTransactionCode,
                BusinessTransactionText = line.BusinessTransactionText,
                CurrencyCode = line.CurrencyCode,
                EntryDate = line.EntryDate,
                Iban = line.IBAN,
                Name = line.Name,
                OriginalAmount = line.OriginalAmount,
                OriginalCurrencyCode = line.OriginalCurrencyCode,
                PurposeLines = line.PurposeLines.ToList(),
                SepaPurpose = line.SepaPurpose,
                ValidityDate = line.ValidityDate
            }).ToList();

            return accountMovementsResponse;
        }

        /// <summary>
        /// The credit-card response carries no opening balance, so it is written as zero, dated
        /// with the previous statement date (the default date for a card's first statement). The
        /// booked amounts are in the account's currency.
        /// </summary>
        internal static string GetAccountMovementsXml(DKKKU.Response response)
        {
            // An empty previous statement date leaves DateTime.MinValue, which the writer emits as
            // YEAR 0001, MONTH 01, DAY 01.
            var accountMovementsResponse = new AccountMovementsResponse
            {
                OpeningBalanceAmount = 0,
                OpeningBalanceDate = string.IsNullOrEmpty(response.VorsAbrechnungsdatum) ? DateTime.MinValue : ParseStringToDate(response.VorsAbrechnungsdatum),
            };

            // When Wert is null the closing amount keeps its default of zero. A flag of "D" marks
            // a debit, so 250.00 with "D" becomes -250.00 and is later written with PREFIX "-" and
            // text 250.00.
            if (response.Aktuellersaldo.Wert != null)
            {
                accountMovementsResponse.ClosingBalanceAmount = (decimal)response.Aktuellersaldo.Wert;
                if (response.Aktuellersaldo.SollHabenKennzeichen == "D")
                {
                    accountMovementsResponse.ClosingBalanceAmount = -accountMovementsResponse.ClosingBalanceAmount;
                }
            }

            // Without a date the closing balance date stays default(DateTime), the same value as
            // DateTime.MinValue.
            if (!string.IsNullOrEmpty(response.Aktuellersaldo.Datum))
            {
                accountMovementsResponse.ClosingBalanceDate = ParseStringToDate(response.Aktuellersaldo.Datum);
            }

            var statements = new List<Statement>();
            foreach (var transaction in response.UmsatzKreditkartenkonto)
            {
                // The card record is read for no counterparty fields, so these are set to empty
                // text and zero, giving the PEER, TXCODE and TYPE elements defined values.
                var entry = new Statement
                {
                    Iban = "",
                    Bic = "",
                    Name = "",
                    BusinessTransactionCode = 0,
                    BusinessTransactionText = ""
                };

                if (!string.IsNullOrEmpty(transaction.Buchungsdatum))
                {
                    entry.EntryDate = ParseStringToDate(transaction.Buchungsdatum);
                }

                // The value date prefers Wertstellungsdatum, then Belegdatum; with neither it
                // stays at the default date, as does EntryDate without Buchungsdatum.
                if (!string.IsNullOrEmpty(transaction.Wertstellungsdatum))
                {
                    entry.ValidityDate = ParseStringToDate(transaction.Wertstellungsdatum);
                }
                else if (!string.IsNullOrEmpty(transaction.Belegdatum))
                {
                    entry.ValidityDate = ParseStringToDate(transaction.Belegdatum);
                }

                // A missing booked amount counts as zero, and the debit flag flips the sign as for
                // the closing balance.
                entry.Amount = transaction.BuchungsbetragWert ?? 0;
                if (transaction.BuchungsbetragSollHabenKennzeichen == "D")
                {
                    entry.Amount = -entry.Amount;
                }  
                // The currency comes from the shared static EBanking.CurrentBacAccount, not from
                // the response, so that property must point to the account this response belongs
                // to before the call.
                entry.CurrencyCode = EBanking.CurrentBacAccount.Currency;
                // Without an original amount the already signed booked amount is reused; the
                // original currency is copied as delivered and may be null.
                entry.OriginalAmount = transaction.OriginalbetragWert ?? entry.Amount;
                entry.OriginalCurrencyCode = transaction.OriginalbetragWaehrung;
                // Always exactly four purpose lines, with nulls replaced by empty text, so each
                // card transaction gets four TEXT elements under PURPOSE.
                entry.PurposeLines = new List<string>(4)
                {
                    transaction.TransaktionGrundtextEins ?? "",
                    transaction.TransaktionGrundtextZwei ?? "",
                    transaction.TransaktionGrundtextDrei ?? "",
                    transaction.TransaktionGrundtextVier ?? ""
                };

                statements.Add(entry);
            }

            accountMovementsResponse.Statements = statements;

            return GetAccountMovementsXmlInternal(accountMovementsResponse);
        }

        /// <summary>
        /// Accepts only eight digits in year, month, day order, read with the invariant culture.
        /// Any other form, including surrounding spaces, yields DateTime.MinValue instead of an
        /// exception. Callers test for null or empty first, because a null string raises
        /// ArgumentNullException, which this catch does not handle.
        /// </summary>
        private static DateTime ParseStringToDate(string date)
        {
            try
            {
                return DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return DateTime.MinValue; // Return a default value if parsing fails
            }
        }

        /// <summary>
        /// Writes the model as a RESPONSE element of TYPE TRANSACTION_LIST and returns the whole
        /// document as a string, or null for a null model.
        /// </summary>
        private static string GetAccountMovementsXmlInternal(AccountMovementsResponse response)
        {
            if (response == null)
            {
                return null;
            }

            string xmlText;
            // A StringWriter reports UTF-16, so the declaration written by WriteStartDocument
            // names utf-16 as the encoding.
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                {

                    xmlWriter.WriteStartDocument();
                    xmlWriter.WriteStartElement("RESPONSE");
                    xmlWriter.WriteAttributeString("TYPE", "TRANSACTION_LIST");

                    xmlWriter.WriteStartElement("OPENING_BALANCE");
                    xmlWriter.WriteStartElement("VALUE");
                    // Both balance values carry the fixed currency code EUR, whereas each
                    // transaction amount takes its currency from its statement.
                    xmlWriter.WriteAttributeString("CURRENCY", "EUR");
                    // The sign goes into PREFIX and the text holds the absolute value with two
                    // decimals ("F" under the invariant culture). For example, -1234.5 gives
                    // PREFIX "-" and text 1234.50, while zero gets "+".
                    xmlWriter.WriteAttributeString("PREFIX", response.OpeningBalanceAmount >= 0 ? "+" : "-");
                    xmlWriter.WriteString(Math.Abs(response.OpeningBalanceAmount).ToString("F", CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("DATE");
                    // Each date is split into zero-padded YEAR, MONTH and DAY attributes, so month
                    // 3 is written as 03.
                    xmlWriter.WriteAttributeString("YEAR", response.OpeningBalanceDate.ToString("yyyy"));
                    xmlWriter.WriteAttributeString("MONTH", response.OpeningBalanceDate.ToString("MM"));
                    xmlWriter.WriteAttributeString("DAY", response.OpeningBalanceDate.ToString("dd"));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("CLOSING_BALANCE");
                    xmlWriter.WriteStartElement("VALUE");
                    xmlWriter.WriteAttributeString("CURRENCY", "EUR");
                    xmlWriter.WriteAttributeString("PREFIX", response.ClosingBalanceAmount >= 0 ? "+" : "-");
                    xmlWriter.WriteString(Math.Abs(response.ClosingBalanceAmount).ToString("F", CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("DATE");
                    xmlWriter.WriteAttributeString("YEAR", response.ClosingBalanceDate.ToString("yyyy"));
                    xmlWriter.WriteAttributeString("MONTH", response.ClosingBalanceDate.ToString("MM"));
                    xmlWriter.WriteAttributeString("DAY", response.ClosingBalanceDate.ToString("dd"));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("TRANSACTIONS");
                    // One TRANSACTION per statement in list order; an empty list produces an empty
                    // TRANSACTIONS element.
                    foreach (var statement in response.Statements)
                    {
                        xmlWriter.WriteStartElement("TRANSACTION");

                        xmlWriter.WriteStartElement("PEER");
                        xmlWriter.WriteStartElement("ACCOUNT");
                        xmlWriter.WriteElementString("ACCOUNTID", statement.Iban);
                        xmlWriter.WriteElementString("FI", statement.Bic);
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteElementString("NAME", statement.Name);
                        xmlWriter.WriteEndElement();

                        // The transaction code is written as integer text, and the transaction
                        // text goes into TYPE.
                        xmlWriter.WriteElementString("TXCODE", statement.BusinessTransactionCode.ToString());
                        xmlWriter.WriteElementString("TYPE", statement.BusinessTransactionText);

                        xmlWriter.WriteStartElement("ENTRY_DATE");
                        xmlWriter.WriteStartElement("DATE");
                        xmlWriter.WriteAttributeString("YEAR", statement.EntryDate.ToString("yyyy"));
                        xmlWriter.WriteAttributeString("MONTH", statement.EntryDate.ToString("MM"));
                        xmlWriter.WriteAttributeString("DAY", statement.EntryDate.ToString("dd"));
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteStartElement("VALIDITY_DATE");
                        xmlWriter.WriteStartElement("DATE");
                        xmlWriter.WriteAttributeString("YEAR", statement.ValidityDate.ToString("yyyy"));
                        xmlWriter.WriteAttributeString("MONTH", statement.ValidityDate.ToString("MM"));
                        xmlWriter.WriteAttributeString("DAY", statement.ValidityDate.ToString("dd"));
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteStartElement("AMOUNT");
                        xmlWriter.WriteStartElement("VALUE");
                        // Booked and original amounts use the same sign split as the balances,
                        // each with the currency code stored on the statement.
                        xmlWriter.WriteAttributeString("PREFIX", statement.Amount >= 0 ? "+" : "-");
                        xmlWriter.WriteAttributeString("CURRENCY", statement.CurrencyCode);
                        xmlWriter.WriteString(Math.Abs(statement.Amount).ToString("F", CultureInfo.InvariantCulture));
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteStartElement("ORIGINAL_AMOUNT");
                        xmlWriter.WriteStartElement("VALUE");
                        xmlWriter.WriteAttributeString("PREFIX", statement.OriginalAmount >= 0 ? "+" : "-");
                        xmlWriter.WriteAttributeString("CURRENCY", statement.OriginalCurrencyCode);
                        xmlWriter.WriteString(Math.Abs(statement.OriginalAmount).ToString("F", CultureInfo.InvariantCulture));
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteStartElement("PURPOSE");

                        // One TEXT element per purpose line: four for card entries, and as many as
                        // the bank delivered for camt or plain statement lines.
                        foreach (var purposeLine in statement.PurposeLines)
                        {
                            xmlWriter.WriteElementString("TEXT", purposeLine);
                        }

                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteStartElement("SEPAPURPOSE");
                        xmlWriter.WriteElementString("TEXT", statement.SepaPurpose);
                        xmlWriter.WriteEndElement();

                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();

                    // Flushing and closing pushes all buffered output, including the end tags,
                    // into the StringWriter before it is read below.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
                // Read only after the XmlWriter's using block has ended, so the string holds the
                // complete document.
                xmlText = stringWriter.ToString();
            }
            return xmlText;
        }
    }
}
