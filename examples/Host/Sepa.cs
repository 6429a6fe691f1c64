using System;
using System.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lannetra.Common.Sepa.DataExchangeContainer;
using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
using Lannetra.Common.Sepa.DataProvider.Interfaces;
using Lannetra.Common.Sepa.GenerationWizard;
using Lannetra.Common.WebHelp;
using Microsoft.Win32;
using Tallatix.BusinessComponents.Administration.Objects;
using Tallatix.BusinessComponents.Core.Objects;

namespace Host
{
	/// <summary>
	/// sepa generate &lt;context&gt; &lt;application&gt; [company]: gives the bank items of the applications IBAN and BIC
	/// with SepaBankDataManager and prints the result lists.
	/// sepa wizard &lt;context&gt; &lt;application&gt;: opens the wizard through its COM class, as the host program does.
	/// </summary>
	internal static class Sepa
	{
		public static int Run(string[] args)
		{
			if (args.Length < 3 || (args[0] != "generate" && args[0] != "wizard"))
			{
				Console.Error.WriteLine("Aufruf: Host.exe sepa generate <Kontext> <Anwendung> [Firma] | sepa wizard <Kontext> <Anwendung>");
				return 2;
			}
			WriteProductFolders(args[2]);
			if (args[0] == "wizard")
			{
				HelpCaller.Instance.ShowHelpWebPageAction = url => Console.WriteLine("Hilfe: " + url);
				try
				{
					new SepaGenerationWizardFormCom().ShowDialog(0, args[1], args[2]);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
					return 1;
				}
				return 0;
			}
			InitSession(args[1], args[2]);
			string company = args.Length > 3 ? args[3] : SessionInstance.Instance.GetManager<ICompanyManager>().GetActiveCompanyInfo().Name;

			using (var manager = new SepaBankDataManager(args[2]))
			{
				manager.LoadAllData(company);
				manager.GenerateIbanBicForAllBankItems();
				Print("Vorhandene IBAN/BIC", manager.BankListIbanBicExistingData);
				Print("Neu erzeugte IBAN/BIC", manager.BankListIbanBicClearResults);
				Print("Abweichende IBAN/BIC (Korrektur)", manager.BankListIbanBicCorrectedResult);
				Print("Nicht umsetzbar", manager.BankListIbanBicUnclearResults);

				// The host accepts every new value, as a user ticking all of them in the wizard.
				foreach (IBankItem item in manager.BankListIbanBicClearResults)
					item.MarkedForSaving = true;
				manager.SaveAllData();
				Print("Gespeichert", manager.BankListGeneratedAndSavedData);
			}
			return 0;
		}

		/// <summary>
		/// The product's folders in the registry, as its setup writes them (here from Host.exe.config).
		/// </summary>
		internal static void WriteProductFolders(string application)
		{
			string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\" + application + @"\Verzeichnisse";
			foreach (var setting in new[] { new[] { "SepaDataPath", "Daten" }, new[] { "SepaFramePath", "Programm" }, new[] { "SepaHelpPath", "Hilfe" } })
			{
				string path = ConfigurationManager.AppSettings[setting[0]];
				if (!string.IsNullOrEmpty(path))
					Registry.SetValue(key, setting[1], FullPath(path));
			}
		}

		/// <summary>
		/// The business components session with the plug-in fragments beside the wizard, as the wizard itself starts it.
		/// </summary>
		internal static void InitSession(string context, string application)
		{
			string wizardDir = Path.GetDirectoryName(typeof(SepaBankDataManager).Assembly.Location);
			SessionInstance.Instance.InitKernel(Path.Combine(wizardDir, "Fragments"));
			SessionInstance.Instance.InitContext(context);
			SessionInstance.Instance.StandardApplicationShortName = application;
		}

		/// <summary>A path from Host.exe.config; relative ones are taken from the folder of Host.exe.</summary>
		internal static string FullPath(string path)
		{
			return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
		}

		private static void Print(string title, IList<IBankItem> items)
		{
			Console.WriteLine("{0} ({1}):", title, items.Count);
			foreach (IBankItem item in items)
				Console.WriteLine("  {0,-9} {1,-24} BLZ {2,-8} Konto {3,-10} IBAN {4,-22} BIC {5}",
					item.Owner, item.Accountholder, item.BankCode, item.AccountNumber, item.Iban, item.Bic);
		}
	}

	/// <summary>
	/// The example application's SEPA data provider (registered in Fragments/Sepa.xml): the bank items of the
	/// active company from the XML file that Host.exe.config names (SepaBankItemsFile):
	/// &lt;Bankverbindungen Anwendung="…"&gt;&lt;Firma Name="…"&gt;&lt;Bankverbindung Id="1" Art="Customer" Inhaber="…"
	/// BLZ="…" Konto="…" IBAN="…" BIC="…" /&gt;…&lt;/Firma&gt;&lt;/Bankverbindungen&gt;
	/// </summary>
	public sealed class SepaXmlDataProvider : ILannetraCommonSepaDataProvider
	{
		private readonly string _file = Sepa.FullPath(ConfigurationManager.AppSettings["SepaBankItemsFile"]);

		public string ApplicationName
		{
			get { return (string)XDocument.Load(_file).Root.Attribute("Anwendung"); }
		}

		public string ActiveCompanyName { get; set; }

		public string ActiveApplicationShortName { get; set; }

		public IBankList LoadData()
		{
			var list = new BankList();
			foreach (XElement element in CompanyElement(XDocument.Load(_file)).Elements("Bankverbindung"))
			{
				list.Add(new SepaXmlBankItem
				{
					Id = (string)element.Attribute("Id"),
					Owner = (BankItemOwner)Enum.Parse(typeof(BankItemOwner), (string)element.Attribute("Art") ?? "None"),
					Accountholder = (string)element.Attribute("Inhaber"),
					BankCode = int.Parse((string)element.Attribute("BLZ") ?? "0", CultureInfo.InvariantCulture),
					AccountNumber = (string)element.Attribute("Konto"),
					Iban = (string)element.Attribute("IBAN"),
					Bic = (string)element.Attribute("BIC"),
				});
			}
			return list;
		}

		/// <summary>Writes IBAN and BIC of the items marked for saving back into their records.</summary>
		public void SaveData(IBankList bankList)
		{
			XDocument document = XDocument.Load(_file);
			XElement company = CompanyElement(document);
			for (int i = 0; i < bankList.Count; i++)
			{
				var item = (SepaXmlBankItem)bankList.Item(i);
				if (!item.MarkedForSaving)
					continue;
				XElement element = company.Elements("Bankverbindung").First(e => (string)e.Attribute("Id") == item.Id);
				element.SetAttributeValue("IBAN", item.Iban);
				element.SetAttributeValue("BIC", item.Bic);
			}
			document.Save(_file);
		}

		private XElement CompanyElement(XDocument document)
		{
			return document.Root.Elements("Firma").FirstOrDefault(f => (string)f.Attribute("Name") == ActiveCompanyName) ?? new XElement("Firma");
		}
	}

	internal sealed class SepaXmlBankItem : BankItem
	{
		public string Id { get; set; }
	}
}
