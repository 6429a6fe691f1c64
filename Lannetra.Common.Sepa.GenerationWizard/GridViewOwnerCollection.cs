/*
 * Groups the bank items of one result list by owner into collections that carry the list title and
 * the owner. The wizard pages, the Excel export and the XML writer can then treat each owner's
 * items as one block. Create builds these collections. OwnerText turns an owner into the German
 * label that is used as grid text, Excel value and XML Owner content. WriteXml writes one
 * collection into a writer that the caller owns and positions.
 */
namespace Lannetra.Common.Sepa.GenerationWizard
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;

    /// <summary>
    /// The rows of one list of a page that belong to one owner (customers, suppliers, ...), as they
    /// are printed and exported.
    /// </summary>
    public class GridViewOwnerCollection : Collection<IBankItem>
    {
        public GridViewOwnerCollection(string listTitle, BankItemOwner owner)
        {
            ListTitle = listTitle;
            Owner = owner;
        }

        public string ListTitle { get; private set; }

        public BankItemOwner Owner { get; private set; }

        /// <summary>The list's items grouped by owner, in the order of the owners.</summary>
        public static IList<GridViewOwnerCollection> Create(string listTitle, IEnumerable<IBankItem> items)
        {
            List<GridViewOwnerCollection> result = new List<GridViewOwnerCollection>();
            // GroupBy keeps the input order of items within each group, and OrderBy sorts the
            // groups by the enum's numeric value: None, then Company, Customer, Supplier,
            // Employee. An owner with no items gets no collection, so an empty input gives an
            // empty list.
            foreach (IGrouping<BankItemOwner, IBankItem> group in items.GroupBy(item => item.Owner).OrderBy(group => group.Key))
            {
                GridViewOwnerCollection collection = new GridViewOwnerCollection(listTitle, group.Key);
                foreach (IBankItem item in group)
                {
                    collection.Add(item);
                }
                result.Add(collection);
            }
            return result;
        }

        public static string OwnerText(BankItemOwner owner)
        {
            switch (owner)
            {
                case BankItemOwner.Company: return "Firma";
                case BankItemOwner.Customer: return "Kunden";
                case BankItemOwner.Supplier: return "Lieferanten";
                case BankItemOwner.Employee: return "Mitarbeiter";
                // None and any value outside the named members get this label.
                default: return "Sonstige";
            }
        }

        /// <summary>
        /// &lt;OwnerList&gt;&lt;Title/&gt;&lt;Owner/&gt;&lt;Count/&gt;&lt;Item&gt;&lt;Accountholder/&gt;&lt;BankCode/&gt;&lt;AccountNumber/&gt;&lt;Iban/&gt;&lt;Bic/&gt;&lt;/Item&gt;…&lt;/OwnerList&gt;
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("OwnerList");
            writer.WriteElementString("Title", ListTitle);
            writer.WriteElementString("Owner", OwnerText(Owner));
            // Count is the number of items in this collection. Invariant culture keeps it plain
            // digits whatever the UI culture is.
            writer.WriteElementString("Count", Count.ToString(CultureInfo.InvariantCulture));
            foreach (IBankItem item in this)
            {
                writer.WriteStartElement("Item");
                // Null strings are replaced by string.Empty, so each Item always gets all five
                // child elements. BankCode is an int and needs no such guard.
                writer.WriteElementString("Accountholder", item.Accountholder ?? string.Empty);
                writer.WriteElementString("BankCode", item.BankCode.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("AccountNumber", item.AccountNumber ?? string.Empty);
                writer.WriteElementString("Iban", item.Iban ?? string.Empty);
                writer.WriteElementString("Bic", item.Bic ?? string.Empty);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
