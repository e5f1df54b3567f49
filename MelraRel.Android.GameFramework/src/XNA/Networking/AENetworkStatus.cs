/*
 * Two network states; Available is value zero and so the default.
 */
namespace MelraRel.Android.GameFramework.XNA.Networking
{
    public enum AENetworkStatus
    {
        Available,
        NotAvailable
    }
}
