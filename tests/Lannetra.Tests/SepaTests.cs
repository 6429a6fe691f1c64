using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DDBAC.Net.IbanKonverter;
using Lannetra.Common.Sepa.DataExchangeContainer;
using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
using Lannetra.Common.Sepa.DataProvider.Interfaces;
using Lannetra.Common.Sepa.GenerationWizard;
using Microsoft.Win32;
using Tallatix.BusinessComponents.Core.Objects;
using Xunit;

namespace Lannetra.Tests
{
	/// <summary>
	/// The SEPA IBAN/BIC generation: session with a Fragments folder registering <see cref="SepaTestDataProvider"/>,
	/// a bank file with two banks (DDBAC_BANKFILE).
	/// </summary>
	[Collection("SepaSession")]
	public class SepaTests : IDisposable
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "SepaTests" + Guid.NewGuid().ToString("N"));

		public SepaTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "Fragments"));
			File.WriteAllText(Path.Combine(_dir, "Fragments", "Test.xml"),
				"<Fragment><Component Name='TestProvider' Type='Lannetra.Tests.SepaTestDataProvider, Lannetra.Tests' />"
				+ "<Extension Point='Lannetra.Common.Sepa.DataProviderPlugIn' Type='Lannetra.Common.Sepa.DataProvider.Interfaces.SepaDataProviderPlugInExtension, Lannetra.Common.Sepa.GenerationWizard'"
				+ " ContextName='All' ApplicationShortName='LFO' ComponentName='TestProvider' /></Fragment>");
			File.WriteAllText(Path.Combine(_dir, "banks.xml"),
				"<Banks><Bank Code='37040044' Name='Commerzbank' Bic='COBADEFFXXX' /><Bank Code='12030000' Name='DKB' Bic='BYLADEM1001' /></Banks>");
			Environment.SetEnvironmentVariable("DDBAC_BANKFILE", Path.Combine(_dir, "banks.xml"));
			SessionInstance.Instance.InitKernel(Path.Combine(_dir, "Fragments"));
			SessionInstance.Instance.InitContext("Standard");
			SessionInstance.Instance.StandardApplicationShortName = "SEPATEST";
			SepaTestDataProvider.Items = new List<IBankItem>();
			SepaTestDataProvider.SavedPackages = new List<List<IBankItem>>();
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Tallatix\SEPATEST", false);
			Directory.Delete(_dir, true);
		}

		private static BankItem Item(string holder, int bankCode, string account, string iban = "", string bic = "")
		{
			var item = new BankItem { Accountholder = holder, BankCode = bankCode, AccountNumber = account, Iban = iban, Bic = bic, Owner = BankItemOwner.Customer };
			SepaTestDataProvider.Items.Add(item);
			return item;
		}

		[Fact]
		public void GeneratesIbanBicSortsItemsIntoResultListsAndSavesTheMarkedOnes()
		{
			var fresh = Item("Anna", 37040044, "532013000");
			var correct = Item("Bernd", 37040044, "532013000", "DE89370400440532013000", "COBADEFFXXX");
			var wrong = Item("Carla", 37040044, "1234567", "DE12370400440001234567", "COBADEFFXXX");
			var foreign = Item("Denis", 37040044, "88776655", "FR1420041010050500013M02606", "PSSTFRPPLIL");
			var zero = Item("Emil", 37040044, "0");
			var unknownBank = Item("Frida", 99999999, "12345");

			using (var manager = new SepaBankDataManager("LFO"))
			{
				manager.LoadAllData("Muster GmbH");
				manager.GenerateIbanBicForAllBankItems();

				Assert.Equal(6, manager.BankItemTotalCount);
				Assert.Equal(new IBankItem[] { fresh }, manager.BankListIbanBicClearResults);
				Assert.Equal(new IBankItem[] { correct, wrong, foreign }, manager.BankListIbanBicExistingData);
				Assert.Equal(new IBankItem[] { wrong }, manager.BankListIbanBicCorrectedResult);
				Assert.Equal(new IBankItem[] { zero, unknownBank }, manager.BankListIbanBicUnclearResults);
				Assert.Equal("DE89370400440532013000", fresh.Iban);
				Assert.Equal("COBADEFFXXX", fresh.Bic);

				fresh.MarkedForSaving = true;
				manager.SaveAllData();

				Assert.True(manager.WereDataTransferred);
				Assert.Equal(new IBankItem[] { fresh }, manager.BankListGeneratedAndSavedData);
				Assert.Equal(new IBankItem[] { fresh }, SepaTestDataProvider.SavedPackages.SelectMany(p => p).Where(i => i.MarkedForSaving));
				Assert.Equal("Muster GmbH", SepaTestDataProvider.LastCompany);
			}
		}

		[Theory]
		[InlineData(37040044, "532013000", "DE89370400440532013000")]
		[InlineData(12030000, "202051", "DE02120300000000202051")]      // check digits below 10 keep their zero
		[InlineData(37040044, "12 345 67", "DE33370400440001234567")]   // spaces are dropped, the account padded
		public void GeneratedIbanCarriesIso7064CheckDigits(int bankCode, string account, string iban)
		{
			var item = new BankItem { BankCode = bankCode, AccountNumber = account };

			Assert.Equal("Clear", SepaBankDataManager.GenerateIbanBic(new BACIbanKonverter(), item).ToString());
			Assert.Equal(iban, item.Iban);
		}

		[Theory]
		[InlineData("", "", "x", "DE89370400440532013000", "COBADEFFXXX", "Clear")]            // both filled in
		[InlineData("DE89370400440532013000", "", "x", "DE89370400440532013000", "COBADEFFXXX", "Clear")]  // BIC added
		[InlineData("DE00370400440532013000", "", "x", "DE00370400440532013000", "", "Unclear")]          // other IBAN, no BIC
		[InlineData("", "COBADEFFXXX", "x", "DE89370400440532013000", "COBADEFFXXX", "Clear")]          // IBAN added
		[InlineData("", "INGDDEFFXXX", "x", "", "INGDDEFFXXX", "Unclear")]                              // other BIC
		[InlineData("de89370400440532013000", "COBADEFFXXX", "x", "de89370400440532013000", "COBADEFFXXX", "Corrected")]  // compared case-sensitively, kept
		[InlineData("DE89370400440532013000", "COBADEFFXXX", "unknown", "DE89370400440532013000", "COBADEFFXXX", "Corrected")] // bank unknown, values stored
		[InlineData("", "", "unknown", "", "", "Unclear")]
		[InlineData("", "", "letters", "", "", "Unclear")]
		public void ClassifiesStoredValuesAgainstTheComputedOnes(string iban, string bic, string kind, string newIban, string newBic, string result)
		{
			var item = new BankItem { BankCode = kind == "unknown" ? 99999999 : 37040044, AccountNumber = kind == "letters" ? "53201300A" : "532013000", Iban = iban, Bic = bic };

			Assert.Equal(result, SepaBankDataManager.GenerateIbanBic(new BACIbanKonverter(), item).ToString());
			Assert.Equal(newIban, item.Iban);
			Assert.Equal(newBic, item.Bic);
		}

		[Fact]
		public void SavesInPackagesOfTenAndOnlyListsWithMarkedItems()
		{
			for (int i = 0; i < 25; i++)
				Item("Kunde " + i, 37040044, (1000 + i).ToString());
			using (var manager = new SepaBankDataManager("LFO"))
			{
				manager.LoadAllData("Muster GmbH");
				manager.GenerateIbanBicForAllBankItems();

				manager.SaveAllData();
				Assert.Empty(SepaTestDataProvider.SavedPackages);

				manager.BankListIbanBicClearResults[3].MarkedForSaving = true;
				manager.SaveAllData();
				Assert.Equal(new[] { 10, 10, 5 }, SepaTestDataProvider.SavedPackages.Select(p => p.Count));
				Assert.Single(manager.BankListGeneratedAndSavedData);
				Assert.Equal(24, manager.BankListGeneratedButNotSavedData.Count);
			}
		}

		[Theory]
		[InlineData("Standard", "LFO", true)]
		[InlineData("Professional", "LFO", false)]   // other context
		[InlineData("All", "", false)]               // no application
		[InlineData("All", "framework", true)]
		[InlineData("All", "LOHN", true)]            // enabled for the active company
		[InlineData("All", "KASSE", false)]          // enabled for another company only
		public void UsesProvidersOfTheContextAndOfTheApplicationsTheCompanyHas(string providerContext, string providerApplication, bool usedByLfo)
		{
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Tallatix\SEPATEST\Verzeichnisse", "Daten", _dir);
			File.WriteAllText(Path.Combine(_dir, "Firmen.xml"), "<Firmen Aktiv='6f1c2a9e-3b7d-4c1e-9a55-0d2f4b8e7c11'>"
				+ "<Firma Guid='6f1c2a9e-3b7d-4c1e-9a55-0d2f4b8e7c11' Name='Muster GmbH' Anwendungen='LFO LOHN' />"
				+ "<Firma Guid='b2d4e6f8-1a3c-4e5f-8a7b-9c0d1e2f3a4b' Name='Beispiel KG' Anwendungen='KASSE' /></Firmen>");
			var extension = new SepaDataProviderPlugInExtension { ContextName = providerContext, ApplicationShortName = providerApplication };

			Assert.Equal(usedByLfo, new SepaBankDataManager("LFO").CanSepaDataProviderBeUsed(extension));
			Assert.Equal(usedByLfo, new SepaBankDataManager("Frame").CanSepaDataProviderBeUsed(extension));
			// any other application takes only its own providers
			Assert.Equal(providerContext != "Professional" && providerApplication == "LOHN", new SepaBankDataManager("Lohn").CanSepaDataProviderBeUsed(extension));
		}
	}

	[CollectionDefinition("SepaSession", DisableParallelization = true)]
	public class SepaSessionCollection
	{
	}

	/// <summary>The test's application: hands out <see cref="Items"/> and records each package it is asked to save.</summary>
	public class SepaTestDataProvider : ILannetraCommonSepaDataProvider
	{
		internal static List<IBankItem> Items;
		internal static List<List<IBankItem>> SavedPackages;
		internal static string LastCompany;

		public string ApplicationName => "Testanwendung";
		public string ActiveCompanyName { set { LastCompany = value; } }
		public string ActiveApplicationShortName { set { } }

		public IBankList LoadData()
		{
			var list = new BankList();
			Items.ForEach(list.Add);
			return list;
		}

		public void SaveData(IBankList bankList)
		{
			SavedPackages.Add(Enumerable.Range(0, bankList.Count).Select(bankList.Item).ToList());
		}
	}
}
