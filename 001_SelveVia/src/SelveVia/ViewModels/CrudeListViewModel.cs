/*
 * Fills a bindable list of active crude types for one well and load request, ranking the load
 * request's type first and the well's type next.
 */
using SelveVia.Interfaces;
using SelveVia.Models;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelveVia.ViewModels
{
    public class CrudeListViewModel
    {
        public ObservableCollection<CrudeTypeViewModel> CrudeTypes { get; private set; } = new ObservableCollection<CrudeTypeViewModel>();

        public CrudeTypeViewModel SelectedItem { get; set; }

        public void PopulateFrom(Well well, LoadRequestModel loadRequest)
        {
            var defaultId = well.CrudeTypeId;

            // Sort keys: -2 for the load request's type, -1 for the well's, else the type's
            // Ordering; a type matching both gets -2. OrderBy is stable, so equal keys keep the
            // finder's order. A null loadRequest marks no item.
            var viewModels =
                Container.Get<IFinder>().GetAllCrudeTypes()
                .Where(ct => ct.IsActive)
                .Select(item =>
                {
                    return new CrudeTypeViewModel
                    {
                        BackingData = item,
                        IsWellCrudeType = item.ServerKey == defaultId,
                        IsSpecifiedByLoadRequest = loadRequest?.CrudeTypeId == item.ServerKey
                    };
                })
                .OrderBy(item =>
                {
                    if (item.IsSpecifiedByLoadRequest)
                    {
                        return -2;
                    }
                    else if (item.IsWellCrudeType)
                    {
                        return -1;
                    }
                    else
                    {
                        return item.BackingData.Ordering;
                    }
                })
                .ToList();

            // Refilled in place so views bound to this collection see the change; SelectedItem is
            // not reset.
            CrudeTypes.Clear();

            foreach(var item in viewModels)
            {
                CrudeTypes.Add(item);
            }
        }

    }
}
