/*
 * Describes a sub-item with a state, a score measured against a maximum score, and optional
 * actions; sub-items raise property-change notifications so bound views can refresh. Each action
 * exposes a name, an executability check and a delegate that takes one object argument.
 */
using System;

namespace Lannetra.Components.GlobalInterfaces.Siz
{
    public interface ISicherheitszentraleSubItem : System.ComponentModel.INotifyPropertyChanged
    {
        string Type { get; }
        string Name { get; }
        string Text { get; }
        SicherheitszentraleState State { get; }
        int FullfillmentScore { get; }
        int MaxFullfillmentScore { get; }
        bool HasActions { get; }
        System.Collections.Generic.IEnumerable<ISicherheitszentraleAction> Actions { get; }
    }
    public interface ISicherheitszentraleAction
    {
        string DefaultActionName { get; }
        bool IsActionExecutable();
        Action<object> DefaultAction { get; }
    }
    public enum SicherheitszentraleState
    {
        Fullfiled,
        PartlyFullfiled,
        NotFulfilled,
        IgnoreModule,
        Disabled
    }
}
