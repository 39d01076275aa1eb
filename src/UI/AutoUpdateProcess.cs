/*
 * Declares a parameterless delegate type that returns nothing, usable as a plain notification
 * callback.
 */
namespace Melrovik.Client.AutoUpdater.UI
{
    public delegate void UpgradeOverHandler();
}
