/*
 * Base for the e-banking dialog view models. The OK, Cancel and Help commands call virtual methods
 * that invoke the matching actions, which the hosting window attaches to close itself or open
 * help. Property change notification goes through OnPropertyChanged.
 */
using Lannetra.Components.EBanking.Interface;
using Lannetra.Components.GlobalHelper.WPF;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Lannetra.Components.EBanking.ViewModel
{
    public abstract class EBankingBaseViewModel : INotifyPropertyChanged, IEBankingWindow
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public ICommand CancelCommand { get; set; }

        public ICommand OkCommand { get; set; }

        public ICommand HelpCommand { get; set; }

        public Action<bool> CancelAction { get; set; }

        public Action<bool> OkAction { get; set; }

        public Action<bool> HelpAction { get; set; }

        protected EBankingBaseViewModel()
        {
            CancelCommand = new RelayCommand(Cancel);
            OkCommand = new RelayCommand(Ok);
            HelpCommand = new RelayCommand(OnHelp);
        }

        /// <summary>
        /// The field is always assigned and the event always raised, even when the value is
        /// unchanged.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each of these three methods passes false and does nothing when no handler is attached; a
        /// subclass can override Ok to add checks before calling the base.
        /// </summary>
        internal virtual void Cancel(object? parameter)
        {
            CancelAction?.Invoke(false);
        }

        internal virtual void Ok(object? parameter)
        {
            OkAction?.Invoke(false);
        }

        internal virtual void OnHelp(object? parameter)
        {
            HelpAction?.Invoke(false);
        }
    }
}
