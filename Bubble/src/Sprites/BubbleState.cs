/*
 * Enumerates ten bubble states, Normal through BeforeReady, numbered 0 to 9.
 */
namespace Bubble.Sprites
{
    public enum BubbleState
    {
        Normal = 0,
        Fall = 1,
        Move = 2,
        Disappar = 3,
        Breth = 4,
        Down = 5,
        Effect = 6,
        WillFall = 7,
        None = 8,
        BeforeReady = 9,
    }
}
