/*
 * Callback a splash screen uses to tell its owner to continue.
 */
namespace Sources.UI
{
    public interface ISplashScreenDelegate
    {
        void SplashScreenDelegate_continue();
    }
}
