/*
 * Message carrying the app's initialized state, set once by the constructor.
 */
namespace DorviVio.Windows.Explorer.Messages.App
{
    public class AppInitializingStateChanged
    {
        public bool IsInitialized { get; private set; }

        public AppInitializingStateChanged(bool isInitialized)
        {
            IsInitialized = isInitialized;
        }
    }
}
