using SelveVia.Dto;
using SelveVia.ViewModels;

namespace SelveVia.Interfaces
{
    /// <summary>
    /// The interface for the shared UI page used in both valve and seal creation
    /// </summary>
    public interface ISealsPage : IBarcodePage
    {
        /// <summary>
        /// The seal type this page represents if it is a seal page or none
        /// </summary>
        SealTypes SealType { get; }
        /// <summary>
        /// The valve type this page represents if it is a valve page or none
        /// </summary>
        ValveTypes ValveType { get; }
        /// <summary>
        /// Dismisses the keyboard, for example before the scanner opens.
        /// </summary>
        void HideKeyboard();
    }
}
