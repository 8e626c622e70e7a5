/*
 * A flow exposes its main document as an untyped object.
 */
namespace SelveVia.Flows
{
    public interface IFlow
    {
        object MainDocument { get; }
    }
}
