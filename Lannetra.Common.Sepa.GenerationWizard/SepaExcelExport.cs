/*
 * Flattens the owner collections into dictionary rows, whose keys become the column headers, and
 * lets MiniExcel write them as one worksheet named "IBAN BIC". The flag given to the constructor
 * fixes the layout for the whole instance.
 */
namespace Lannetra.Common.Sepa.GenerationWizard
{
    using System.Collections.Generic;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;
    using MiniExcelLibs;

    /// <summary>
    /// Writes the lists into an .xlsx worksheet: one row per bank item, or without details one
    /// row per list and owner with the number of items.
    /// </summary>
    public class SepaExcelExport
    {
        private readonly bool _includeDetails;

        public SepaExcelExport(bool includeDetails)
        {
            _includeDetails = includeDetails;
        }

        public void ExportToFile(string fileName, string companyName, IList<GridViewOwnerCollection> ownerListCollection)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (GridViewOwnerCollection ownerList in ownerListCollection)
            {
                if (!_includeDetails)
                {
                    // Summary layout gives one row per collection. For example, a list with 3
                    // customers and 2 suppliers gives two rows, with Anzahl 3 and 2.
                    rows.Add(new Dictionary<string, object> { { "Firma", companyName }, { "Liste", ownerList.ListTitle }, { "Art", GridViewOwnerCollection.OwnerText(ownerList.Owner) }, { "Anzahl", ownerList.Count } });
                    continue;
                }
                foreach (IBankItem item in ownerList)
                {
                    rows.Add(new Dictionary<string, object>
                    {
                        { "Firma", companyName },
                        { "Liste", ownerList.ListTitle },
                        { "Art", GridViewOwnerCollection.OwnerText(ownerList.Owner) },
                        { "Kontoinhaber", item.Accountholder },
                        { "BLZ", item.BankCode },
                        { "Kontonummer", item.AccountNumber },
                        { "IBAN", item.Iban },
                        { "BIC", item.Bic }
                    });
                }
            }
            // overwriteFile lets an existing file at fileName be replaced instead of making the
            // call fail.
            MiniExcel.SaveAs(fileName, rows, sheetName: "IBAN BIC", overwriteFile: true);
        }
    }
}
