using Microsoft.Xna.Framework;
using MelraRel.Android.GameFramework.Input;

namespace MelraRel.Android.GameFramework.Interface
{
    /// <summary>
    /// An element asked about touches, highest ZIndex first; CheckInput returns whether it
    /// handled the touch and reports through cancel whether the touch stops there.
    /// </summary>
    public interface IInputable
    {
        int ZIndex { get; }
        bool Enabled { get; }
        bool Visible { get; }
        bool CheckInput(Vector2 position, InputType type, int touchLocationId, out bool cancel);
        void ReleaseTouchLocationId();
    }
}
