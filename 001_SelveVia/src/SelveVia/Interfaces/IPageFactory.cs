/*
 * Creates barcode pages, and seal pages for a given valve and seal type, with the user role
 * defaulting to NotSpecified.
 */
using SelveVia.Dto;
using SelveVia.Models;
using SelveVia.Interfaces;

namespace SelveVia.Interfaces
{
   public interface IPageFactory
    {
        IBarcodePage CreateBarcodePage();

        ISealsPage CreateSealsPage(ValveTypes valve, SealTypes seal, UserRole userRole = UserRole.NotSpecified);
    }
}
