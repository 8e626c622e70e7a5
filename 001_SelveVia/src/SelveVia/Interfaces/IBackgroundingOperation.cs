/*
 * Marks operations that can put the app in the background and must react when it resumes.
 */
namespace SelveVia.Interfaces
{
    public interface IBackgroundingOperation
    {
        bool InitiatedBackgroundingOfApp { get; }
        void HandleAppResume();
    }
}
