// Stand-in for the phone's back key: Escape on the window. MonoGame for Android hands the back key to the game as
// GamePad's Back button, so this attaches a virtual game controller to SDL (which MonoGame loads, and which opens
// the controller itself when SDL reports it) and presses or releases its Back button as Escape goes down or up.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

sealed class BackKey : GameComponent
{
    const int GameControllerType = 1, ButtonBack = 4;
    delegate int AttachVirtual(int type, int axes, int buttons, int hats);
    delegate IntPtr Open(int deviceIndex);
    delegate int SetVirtualButton(IntPtr joystick, int button, byte value);

    readonly SetVirtualButton setButton;
    readonly IntPtr joystick;
    bool down;

    public BackKey(Game game) : base(game)
    {
        var sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
        int index = Function<AttachVirtual>(sdl, "SDL_JoystickAttachVirtual")(GameControllerType, 6, 15, 0);
        joystick = Function<Open>(sdl, "SDL_JoystickOpen")(index);
        setButton = Function<SetVirtualButton>(sdl, "SDL_JoystickSetVirtualButton");
    }

    static T Function<T>(IntPtr library, string name) where T : Delegate =>
        Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));

    public override void Update(GameTime gameTime)
    {
        bool pressed = Keyboard.GetState().IsKeyDown(Keys.Escape);
        if (pressed != down)
            setButton(joystick, ButtonBack, (byte)(pressed ? 1 : 0));
        down = pressed;
    }
}
