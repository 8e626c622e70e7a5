/*
 * Wraps a Material for list display by splitting MaterialDesc at its first comma. "Pipe, steel,
 * 2in" gives Title "Pipe" and Detail " steel, 2in", with the leading space kept. A description
 * with no comma becomes the whole Title and leaves Detail null.
 */
using System;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class MaterialListViewModel : ViewModel
    {
        public Material BackingData { get; set; }   
        public string Title => BackingData.MaterialDesc.IndexOf(",") == -1 ? BackingData.MaterialDesc : BackingData.MaterialDesc.Substring(0, BackingData.MaterialDesc.IndexOf(","));
        public string Detail => BackingData.MaterialDesc.IndexOf(",") == -1 ? null : BackingData.MaterialDesc.Substring(BackingData.MaterialDesc.IndexOf(",") + 1 );

        public bool IsOtherMaterial => BackingData.MaterialId == 4; 

        protected override void AddValidationRules()
        {
            
        }
    }
}
