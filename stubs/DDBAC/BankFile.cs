// Stand-in for the banks behind the DDBAC banking components: one bank-data XML file whose path is the
// environment variable DDBAC_BANKFILE, and the library's contact store, a file BACContacts.xml beside it.
// Every part of the stand-in reads and writes the files through this class (load, save, find).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DDBAC.Net
{
	internal static partial class BankFile
	{
		public const string Variable = "DDBAC_BANKFILE";

		public static string PathName
		{
			get
			{
				var path = Environment.GetEnvironmentVariable(Variable);
				if (string.IsNullOrEmpty(path))
					throw new BACException("Keine Bankdaten: die Umgebungsvariable " + Variable + " nennt keine Bankdatei.");
				return Path.GetFullPath(path);
			}
		}

		public static string ContactsPathName => Path.Combine(Path.GetDirectoryName(PathName), "BACContacts.xml");

		public static XDocument Load() => XDocument.Load(PathName);

		public static void Save(XDocument bankFile) => bankFile.Save(PathName);

		public static XDocument LoadContacts() =>
			File.Exists(ContactsPathName) ? XDocument.Load(ContactsPathName) : new XDocument(new XElement("Contacts"));

		public static void SaveContacts(XDocument contacts) => contacts.Save(ContactsPathName);

		/// <summary>The bank with this bank code (BLZ), or null.</summary>
		public static XElement FindBank(XDocument bankFile, string bankCode) =>
			bankFile.Root.Elements("Bank").FirstOrDefault(bank => (string)bank.Attribute("Code") == bankCode);

		/// <summary>The bank's customer with this user id, or null.</summary>
		public static XElement FindCustomer(XElement bank, string userId) =>
			bank?.Elements("Customer").FirstOrDefault(customer => (string)customer.Attribute("UserId") == userId);

		/// <summary>The customer's account with this number, or null.</summary>
		public static XElement FindAccount(XElement customer, string accountNumber) =>
			customer?.Elements("Account").FirstOrDefault(account => (string)account.Attribute("Number") == accountNumber);

		public static string Text(XElement element, string attribute, string fallback = null) =>
			(string)element.Attribute(attribute) ?? fallback;

		public static decimal Amount(XElement element, string attribute) =>
			decimal.Parse((string)element.Attribute(attribute) ?? "0", CultureInfo.InvariantCulture);

		public static DateTime Date(XElement element, string attribute) =>
			DateTime.ParseExact((string)element.Attribute(attribute), "yyyy-MM-dd", CultureInfo.InvariantCulture);

		/// <summary>Writes the object's public string, int and enum properties as attributes of the element.</summary>
		public static XElement WriteProperties(object source, XElement element)
		{
			foreach (var property in StoredProperties(source.GetType()))
			{
				var value = property.GetValue(source, null);
				if (value != null)
					element.SetAttributeValue(property.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			return element;
		}

		/// <summary>Reads back what <see cref="WriteProperties"/> wrote.</summary>
		public static void ReadProperties(XElement element, object target)
		{
			foreach (var property in StoredProperties(target.GetType()))
			{
				var text = (string)element.Attribute(property.Name);
				if (text == null)
					continue;
				var type = property.PropertyType;
				property.SetValue(target, type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture), null);
			}
		}

		private static PropertyInfo[] StoredProperties(Type type) =>
			type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
				&& (p.PropertyType == typeof(string) || p.PropertyType == typeof(int) || p.PropertyType.IsEnum)).ToArray();
	}
}
