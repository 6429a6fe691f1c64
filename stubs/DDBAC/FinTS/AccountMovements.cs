// Stand-in for DDBAC.Net.FinTS's account movement orders: turnovers for a period as MT940 (HKKAZ) or
// camt (HKCAZ), and credit-card turnovers (DKKKU). The bank answers them from the account's turnover
// lines in the bank file (BankFile.Statement).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DDBAC.Net.Swift;

namespace DDBAC.Net.FinTS
{
	/// <summary>What the turnover orders for a period share: the period, and the bank's answer, the account's statement for it.</summary>
	public abstract class BACPeriodTransaction<TResponse> : BACTransactionBase where TResponse : BACPeriodResponse, new()
	{
		internal BACPeriodTransaction(BACAccount account, string code) : base(account, code)
		{
		}

		public bool All_Acct { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		public TResponse getResponse { get; private set; }

		internal override void Execute(XDocument bankFile, XElement account)
		{
			getResponse = new TResponse { BookedTrans = BankFile.Statement(account, StartDate, EndDate) };
			Accept("Umsätze übermittelt.");
		}
	}

	/// <summary>The answer to a turnover order for a period.</summary>
	public class BACPeriodResponse
	{
		public BACSwiftStatement BookedTrans { get; internal set; }
	}

	/// <summary>A list of an order's entries (camt or pain formats asked for), each added through New.</summary>
	public class BACEntryList<T> : List<T> where T : new()
	{
		/// <summary>Adds an entry and returns it.</summary>
		public T New
		{
			get
			{
				var item = new T();
				Add(item);
				return item;
			}
		}
	}

	public class AcctMvmtsSpecifiedPeriod : BACPeriodTransaction<AcctMvmtsSpecifiedPeriod.Response>
	{
		public AcctMvmtsSpecifiedPeriod(BACAccount account) : base(account, Parameter.HBCICode)
		{
		}

		public class Response : BACPeriodResponse
		{
		}

		public static class Parameter
		{
			public const string HBCICode = "HKKAZ";
		}
	}

	public class AcctMvmtsSpecifiedPeriodCamt : BACPeriodTransaction<AcctMvmtsSpecifiedPeriodCamt.Response>
	{
		public AcctMvmtsSpecifiedPeriodCamt(BACAccount account) : base(account, Parameter.HBCICode)
		{
		}

		/// <summary>The camt formats asked for.</summary>
		public BACEntryList<CamtDescriptorItem> CamtDescriptors { get; } = new BACEntryList<CamtDescriptorItem>();

		public class Response : BACPeriodResponse
		{
		}

		public class CamtDescriptorItem
		{
			public string CamtDescriptor { get; set; }
		}

		/// <summary>The bank's parameters for camt turnovers (HICAZS).</summary>
		public class Parameter
		{
			public const string HBCICode = "HKCAZ";

			public Parameter(BACSegment segment)
			{
				AcctMvmtsSpecifiedPeriodCamt = new Values
				{
					Supported_Camt_DataFormats = segment.Values.Where(value => value.StartsWith("urn:iso:std:iso:20022:tech:xsd:camt.")).ToList()
				};
			}

			public Values AcctMvmtsSpecifiedPeriodCamt { get; }

			public class Values
			{
				public List<string> Supported_Camt_DataFormats { get; internal set; }
			}
		}
	}

	/// <summary>Credit-card turnovers from a start date on, with the card's current balance.</summary>
	public class DKKKU : BACTransactionBase
	{
		public DKKKU(BACAccount account) : base(account, Parameter.HBCICode)
		{
		}

		public string Kreditkartennummer { get; set; }

		public DateTime DatumVon { get; set; }

		public Response getResponse { get; private set; }

		internal override void Execute(XDocument bankFile, XElement account)
		{
			var statement = BankFile.Statement(account, DatumVon, DateTime.MaxValue.Date);
			getResponse = new Response
			{
				VorsAbrechnungsdatum = DatumVon.AddDays(-1).ToString("yyyyMMdd"),
				Aktuellersaldo = new Saldo
				{
					Wert = Math.Abs(statement.ClosingBalanceAmount),
					SollHabenKennzeichen = statement.ClosingBalanceAmount < 0 ? "D" : "C",
					Datum = DateTime.Today.ToString("yyyyMMdd")
				},
				UmsatzKreditkartenkonto = statement.StatementLines.Select(line => new Umsatz
				{
					Buchungsdatum = line.EntryDate.ToString("yyyyMMdd"),
					Wertstellungsdatum = line.ValidityDate.ToString("yyyyMMdd"),
					Belegdatum = line.EntryDate.ToString("yyyyMMdd"),
					BuchungsbetragWert = Math.Abs(line.Amount),
					BuchungsbetragSollHabenKennzeichen = line.Amount < 0 ? "D" : "C",
					OriginalbetragWert = Math.Abs(line.OriginalAmount),
					OriginalbetragWaehrung = line.OriginalCurrencyCode,
					TransaktionGrundtextEins = line.PurposeLines.ElementAtOrDefault(0),
					TransaktionGrundtextZwei = line.PurposeLines.ElementAtOrDefault(1),
					TransaktionGrundtextDrei = line.PurposeLines.ElementAtOrDefault(2),
					TransaktionGrundtextVier = line.PurposeLines.ElementAtOrDefault(3)
				}).ToArray()
			};
			Accept("Kreditkartenumsätze übermittelt.");
		}

		public class Response
		{
			public string VorsAbrechnungsdatum { get; internal set; }

			public Saldo Aktuellersaldo { get; internal set; }

			public Umsatz[] UmsatzKreditkartenkonto { get; internal set; }
		}

		public class Saldo
		{
			public decimal? Wert { get; internal set; }

			public string SollHabenKennzeichen { get; internal set; }

			public string Datum { get; internal set; }
		}

		public class Umsatz
		{
			public string Buchungsdatum { get; internal set; }

			public string Wertstellungsdatum { get; internal set; }

			public string Belegdatum { get; internal set; }

			public decimal? BuchungsbetragWert { get; internal set; }

			public string BuchungsbetragSollHabenKennzeichen { get; internal set; }

			public decimal? OriginalbetragWert { get; internal set; }

			public string OriginalbetragWaehrung { get; internal set; }

			public string TransaktionGrundtextEins { get; internal set; }

			public string TransaktionGrundtextZwei { get; internal set; }

			public string TransaktionGrundtextDrei { get; internal set; }

			public string TransaktionGrundtextVier { get; internal set; }
		}

		public static class Parameter
		{
			public const string HBCICode = "DKKKU";
		}
	}
}
