/*
 * Saves the SEPA progress of each company in one XML file beside the company database and reads it
 * back. Save loads the file, or starts a new root if there is none, then updates or appends the
 * Company element with the company's Guid and rewrites the whole file. FillList reads the same
 * file and copies the saved values into company info objects that already exist. Companies with no
 * element keep the values they had. Both methods use Find for the lookup.
 */
namespace Lannetra.Common.Sepa.CompanyInfo.Interfaces
{
    using System.Collections.ObjectModel;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;

    /// <summary>
    /// Stores each company's SEPA progress (last check, records with IBAN/BIC, all records).
    /// </summary>
    public interface ISepaCompanyInfoDataProvider
    {
        void Save(ISepaCompanyInfo companyInfo);
        void FillList(ReadOnlyCollection<ISepaCompanyInfo> companyInfoList);
    }
}

namespace Lannetra.Common.Sepa.CompanyInfo.DataProvider
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Lannetra.Common.Sepa.CompanyInfo.Interfaces;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;

    /// <summary>
    /// Keeps the progress of all companies in the file SepaCompanyInfo.xml in the company database
    /// path: one element per company, keyed by the company's Guid.
    /// </summary>
    public class SepaCompanyInfoDataProvider : ISepaCompanyInfoDataProvider
    {
        private const string _fileName = "SepaCompanyInfo.xml";
        private readonly string _filePath;

        public SepaCompanyInfoDataProvider(string dbPath)
        {
            _filePath = Path.Combine(dbPath, _fileName);
        }

        public void Save(ISepaCompanyInfo companyInfo)
        {
            // Loading before each save keeps the elements already stored for other companies.
            XDocument document = File.Exists(_filePath) ? XDocument.Load(_filePath) : new XDocument(new XElement("SepaCompanyInfos"));
            XElement element = Find(document, companyInfo.Id);
            if (element == null)
            {
                // Id is set only when the element is created. The other attributes are overwritten
                // on every save.
                element = new XElement("Company", new XAttribute("Id", companyInfo.Id));
                document.Root.Add(element);
            }
            element.SetAttributeValue("Name", companyInfo.Name);
            // The "s" pattern is culture-independent (yyyy-MM-ddTHH:mm:ss) and drops fractions of
            // seconds and the offset. FillList reads it back with an invariant DateTime.Parse.
            element.SetAttributeValue("LastChecked", companyInfo.LastChecked.ToString("s", CultureInfo.InvariantCulture));
            element.SetAttributeValue("SepaRecords", companyInfo.SepaRecords);
            element.SetAttributeValue("TotalRecords", companyInfo.TotalRecords);
            document.Save(_filePath);
        }

        public void FillList(ReadOnlyCollection<ISepaCompanyInfo> companyInfoList)
        {
            if (!File.Exists(_filePath))
            {
                // With no file nothing has been saved yet, and every entry in the list stays as it
                // was.
                return;
            }
            XDocument document = XDocument.Load(_filePath);
            foreach (ISepaCompanyInfo companyInfo in companyInfoList)
            {
                XElement element = Find(document, companyInfo.Id);
                if (element != null)
                {
                    // If one of these attributes is absent, the parse or an int cast throws.
                    // FillList does not catch this.
                    companyInfo.LastChecked = DateTime.Parse((string)element.Attribute("LastChecked"), CultureInfo.InvariantCulture);
                    companyInfo.SepaRecords = (int)element.Attribute("SepaRecords");
                    companyInfo.TotalRecords = (int)element.Attribute("TotalRecords");
                }
            }
        }

        private static XElement Find(XDocument document, Guid id)
        {
            // Every Company element needs a Guid-parsable Id, because the explicit conversion
            // throws on an absent or malformed attribute. If ids repeat, the first match is used.
            return document.Root.Elements("Company").FirstOrDefault(e => (Guid)e.Attribute("Id") == id);
        }
    }
}
