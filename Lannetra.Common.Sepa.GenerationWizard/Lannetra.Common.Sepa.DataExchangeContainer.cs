namespace Lannetra.Common.Sepa.DataExchangeContainer.Interfaces
{
    using System;

    /// <summary>
    /// Whose bank details an item holds; the result lists are ordered and grouped by it.
    /// </summary>
    public enum BankItemOwner
    {
        None,
        Company,
        Customer,
        Supplier,
        Employee
    }

    /// <summary>
    /// One bank connection of an application record, as a data provider hands it over.
    /// </summary>
    public interface IBankItem
    {
        string AccountNumber { get; }
        int BankCode { get; }
        string Iban { get; set; }
        string Bic { get; set; }
        bool MarkedForSaving { get; set; }
        BankItemOwner Owner { get; }
        string Accountholder { get; }
    }

    public interface IBankList
    {
        int Count { get; }
        IBankItem Item(int index);
        bool ExistItemsMarkedForSaving();
        void Add(IBankItem item);
        void Clear();
    }

    /// <summary>
    /// A company with its saved SEPA progress.
    /// </summary>
    public interface ISepaCompanyInfo
    {
        Guid Id { get; }
        string Name { get; }
        bool CurrentCompany { get; }
        DateTime LastChecked { get; set; }
        int SepaRecords { get; set; }
        int TotalRecords { get; set; }
    }
}

namespace Lannetra.Common.Sepa.DataExchangeContainer
{
    using System;
    using System.Collections.Generic;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;

    public class BankList : IBankList
    {
        private readonly List<IBankItem> _items = new List<IBankItem>();

        public int Count
        {
            get { return _items.Count; }
        }

        public IBankItem Item(int index)
        {
            return _items[index];
        }

        public bool ExistItemsMarkedForSaving()
        {
            return _items.Exists(item => item.MarkedForSaving);
        }

        public void Add(IBankItem item)
        {
            _items.Add(item);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }

    /// <summary>
    /// A bank item as the applications' data providers hand it over.
    /// </summary>
    public class BankItem : IBankItem
    {
        public string AccountNumber { get; set; }
        public int BankCode { get; set; }
        public string Iban { get; set; }
        public string Bic { get; set; }
        public bool MarkedForSaving { get; set; }
        public BankItemOwner Owner { get; set; }
        public string Accountholder { get; set; }
    }

    public class EnumerableBankList : List<IBankItem>
    {
    }

    public class SepaCompanyInfo : ISepaCompanyInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool CurrentCompany { get; set; }
        public DateTime LastChecked { get; set; }
        public int SepaRecords { get; set; }
        public int TotalRecords { get; set; }
    }
}
