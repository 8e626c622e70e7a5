/*
 * Declares a factory class that has no members, so it builds nothing.
 */
namespace SelveVia.UITests.Shared.Factories
{
    public class VirtualModelFactory
    {
    }
}
