/*
 * Enumerates five scene values, Farm through YanShi, numbered 0 to 4.
 */
namespace Bubble.Screens
{
    public enum Sence
    {
        Farm = 0,
        IsLand = 1,
        Sea = 2,
        Forest = 3,
        YanShi = 4,
    }
}
