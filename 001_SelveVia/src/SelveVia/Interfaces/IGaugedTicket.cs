/*
 * A gauged ticket adds its valid tank, a validity flag and all of its seals to the tank height
 * values.
 */
using SelveVia.Models;
using System.Collections.Generic;

namespace SelveVia.Interfaces
{
    public interface IGaugedTicket : ITankHeightValues
    {
        ValidTank ValidTank { get; }
        bool IsValid { get; }
        IReadOnlyCollection<Seal> AllSeals { get; }
    }
}
