/*
 * Event data for the wizard's two long-running phases: loading or saving per data provider, and
 * IBAN/BIC generation per bank item. Both classes are fixed at construction. A listener compares
 * CurrentNumber with TotalNumbers to show progress and checks Finished to see that the phase is
 * over. The generation arguments also name the application and the owner of the item being
 * processed.
 */
namespace Lannetra.Common.Sepa.GenerationWizard
{
    using System;
    using Lannetra.Common.Sepa.DataExchangeContainer.Interfaces;

    /// <summary>
    /// Progress of loading or saving: the provider being worked on, its number and the total.
    /// </summary>
    public class DataProviderChangedEventArgs : EventArgs
    {
        public DataProviderChangedEventArgs(string name, int currentNumber, int totalNumbers, bool finished)
        {
            Name = name;
            CurrentNumber = currentNumber;
            TotalNumbers = totalNumbers;
            Finished = finished;
        }

        public string Name { get; private set; }
        /// <summary>
        /// The numbers are stored as given. Nothing here checks that CurrentNumber stays within
        /// TotalNumbers.
        /// </summary>
        public int CurrentNumber { get; private set; }
        public int TotalNumbers { get; private set; }
        public bool Finished { get; private set; }
    }

    /// <summary>
    /// Progress of the IBAN/BIC generation over all loaded bank items.
    /// </summary>
    public class IbanBicGenerationProgressChangedEventArgs : EventArgs
    {
        public IbanBicGenerationProgressChangedEventArgs(string applicationName, BankItemOwner bankItemOwner, int currentNumber, int totalNumbers, bool finished)
        {
            ApplicationName = applicationName;
            BankItemOwner = bankItemOwner;
            CurrentNumber = currentNumber;
            TotalNumbers = totalNumbers;
            Finished = finished;
        }

        public string ApplicationName { get; private set; }
        public BankItemOwner BankItemOwner { get; private set; }
        public int CurrentNumber { get; private set; }
        public int TotalNumbers { get; private set; }
        public bool Finished { get; private set; }
    }
}
