/*
 * Interface for updating and loading byte data by integer slot, with results reported through an
 * OnStateLoadedListener.
 */
namespace GooglePlayGames.Native
{
    using GooglePlayGames.BasicApi;

    internal interface AppStateClient
    {
        void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);

        void LoadState(int slot, OnStateLoadedListener listener);
    }
}
