using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.Native
{
    /// <summary>
    /// App state client that just throws unsupported exceptions.  This is used for platforms
    /// that do not yet support saved games.
    /// </summary>
    internal class UnsupportedAppStateClient : AppStateClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GooglePlayGames.Native.UnsupportedAppStateClient"/> class.
        /// </summary>
        public UnsupportedAppStateClient()
        {
        }

        /// <summary>
        /// Loads the state from the AppState service.
        /// </summary>
        /// <param name="slot">Slot number to use.</param>
        /// <param name="listener">Listener for loaded event.</param>
        public void LoadState(int slot, OnStateLoadedListener listener)
        {
            // Always throws instead of calling the listener, so callers on this platform see an
            // exception and never get a load callback.
            throw new NotImplementedException("App State is not supported on this platform.");
        }

        /// <summary>
        /// Updates the state of the AppState service.
        /// </summary>
        /// <param name="slot">Slot number to use.</param>
        /// <param name="data">data to save.</param>
        /// <param name="listener">Listener for loaded event.</param>
        public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
        {
            // Same as LoadState: the data is never stored and the listener never runs.
            throw new NotImplementedException("App State is not supported on this platform.");
        }
    }
}
