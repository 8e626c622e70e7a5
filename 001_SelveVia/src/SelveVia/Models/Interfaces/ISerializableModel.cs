/*
 * Declares one parameterless void method that models run for their post-load logic.
 */
namespace SelveVia.Models.Interfaces
{
    public interface ISerializableModel
    {
        void PerformPostLoadLogic();
    }
}
