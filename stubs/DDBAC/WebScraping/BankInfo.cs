// Stand-in for DDBAC.Net's bank directory and options as the screen-scraping proxy uses them:
// BACBankInfo (a bank by its code, with its web-scraping access), the access's contact parameters, and
// BACConfig (the library's options). A bank's web-scraping access is written in the bank file as
//   <Bank Code="..." Name="..." Country="280"> <Webscraping Id="WebScraping.Musterbank">
//       <Parameter Id="UserID" Label="Anmeldename" MinLength="3" MaxLength="20" Mandatory="true"/> ...
//   </Webscraping> ... </Bank>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DDBAC.Net
{
	public class BACBankInfo
	{
		private BACBankInfo(XElement bank)
		{
			Bankname = BankFile.Text(bank, "Name");
			var webscraping = bank.Element("Webscraping");
			if (webscraping != null)
				WebscrapingConnection = new BACWebscrapingConnection(webscraping);
		}

		/// <summary>The bank with this bank code, or null when the bank file does not list it.</summary>
		public static BACBankInfo FindByBlz(string bankCode)
		{
			var bank = BankFile.FindBank(BankFile.Load(), bankCode);
			return bank == null ? null : new BACBankInfo(bank);
		}

		public string Bankname { get; }

		/// <summary>The bank's access by web scraping; null when it has none.</summary>
		public BACWebscrapingConnection WebscrapingConnection { get; }
	}

	/// <summary>An access to a bank with the parameters that a contact for it needs.</summary>
	public class BACBankConnection
	{
		internal BACBankConnection(XElement connection)
		{
			BankCode = BankFile.Text(connection.Parent, "Code");
			BankName = BankFile.Text(connection.Parent, "Name");
			CountryCode = int.Parse(BankFile.Text(connection.Parent, "Country", "280"));
			Parameters = connection.Elements("Parameter").Select(parameter => new BACContactParameter(parameter)).ToList();
		}

		internal string BankCode { get; }

		internal string BankName { get; }

		internal int CountryCode { get; }

		public IEnumerable<BACContactParameter> Parameters { get; }

		/// <summary>
		/// A contact for this access from the parameters' values: its user id is UserID, or UserID1 to
		/// UserID3 joined; its customer id CustomerID, else the user id.
		/// </summary>
		public BACContact CreateContact()
		{
			string Value(string id) => Parameters.FirstOrDefault(parameter => parameter.ID == id)?.Value;
			var userId = Value("UserID") ?? string.Concat(Value("UserID1"), Value("UserID2"), Value("UserID3"));
			return new BACContact
			{
				BankCode = BankCode,
				Name = BankName,
				CountryCode = CountryCode,
				UserID = userId,
				CustomerID = string.IsNullOrEmpty(Value("CustomerID")) ? userId : Value("CustomerID"),
				IsWebScraping = true
			};
		}
	}

	public class BACWebscrapingConnection : BACBankConnection
	{
		internal BACWebscrapingConnection(XElement webscraping) : base(webscraping)
		{
			SecurityMediaDetailID = BankFile.Text(webscraping, "Id");
		}

		/// <summary>The id of the web scraper that serves this bank (BACScrapers.GetWebScraper).</summary>
		public string SecurityMediaDetailID { get; }
	}

	public class BACContactParameter
	{
		internal BACContactParameter(XElement parameter)
		{
			ID = BankFile.Text(parameter, "Id");
			Label = BankFile.Text(parameter, "Label", ID);
			MinLength = int.Parse(BankFile.Text(parameter, "MinLength", "0"));
			MaxLength = int.Parse(BankFile.Text(parameter, "MaxLength", "30"));
			IsMandatory = BankFile.Text(parameter, "Mandatory", "true") == "true";
		}

		public string ID { get; }

		public string Label { get; }

		public int MinLength { get; }

		public int MaxLength { get; }

		public bool IsMandatory { get; }

		/// <summary>The value entered for the contact.</summary>
		public string Value { get; set; }
	}

	/// <summary>The library's options, by name; unset ones are empty.</summary>
	public static class BACConfig
	{
		private static readonly Dictionary<string, string> Options = new Dictionary<string, string>();

		public static void SetOption(string name, string value) => Options[name] = value;

		public static string GetOption(string name) => Options.TryGetValue(name, out var value) ? value : "";
	}
}
