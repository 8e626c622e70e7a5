/*
 * Adds a BSW choice (a list of strings, a selected index and an optional percentage) to a depth
 * view model with change notification.
 */
using SelveVia.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelveVia.Interfaces
{
    public interface IObsBswViewModel : IDepthViewModel, INotifyPropertyChanged
    {
        IEnumerable<string> BswStrings { get; }
        int SelectedBswIndex { get; }
        decimal? BswPercentage { get; }
    }
}
