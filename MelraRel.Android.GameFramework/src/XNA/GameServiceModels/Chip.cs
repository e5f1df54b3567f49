/*
 * Plain record of a long amount, an in-use flag and a device string.
 */
namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    public class Chip
    {
        public long Amount { get; set; }
        public bool Inuse { get; set; }
        public string Device { get; set; }
    }
}
