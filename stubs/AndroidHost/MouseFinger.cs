// Stand-in for the phone's touch screen: the left mouse button is the finger. Like MonoGame for Android, it
// hands each touch to TouchPanel's internal AddEvent, with window positions scaled to back-buffer pixels.
// The mouse is read from SDL's event-fed window state (SDL_GetMouseState, which MonoGame loads but does not
// use): Mouse.GetState asks the global pointer state, whose position can stay put while a button is held.
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

sealed class MouseFinger : GameComponent
{
    static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
        new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });
    static readonly Delegate mouseState = (Delegate)typeof(Game).Assembly.GetType("Sdl+Mouse").GetField("GetState").GetValue(null);
    bool down;
    Vector2 last;

    public MouseFinger(Game game) : base(game) { }

    public override void Update(GameTime gameTime)
    {
        var pp = Game.GraphicsDevice.PresentationParameters;
        if (TouchPanel.DisplayWidth != pp.BackBufferWidth || TouchPanel.DisplayHeight != pp.BackBufferHeight)
        {
            TouchPanel.DisplayWidth = pp.BackBufferWidth;
            TouchPanel.DisplayHeight = pp.BackBufferHeight;
        }
        var xy = new object[] { 0, 0 };
        var pressed = (Convert.ToInt32(mouseState.DynamicInvoke(xy)) & 1) != 0;
        var position = new Vector2((int)xy[0], (int)xy[1]);
        if (pressed != down)
            Touch(pressed ? TouchLocationState.Pressed : TouchLocationState.Released, position);
        else if (down && position != last)
            Touch(TouchLocationState.Moved, position);
        down = pressed;
        last = position;
    }

    static void Touch(TouchLocationState state, Vector2 position) => addEvent.Invoke(null, new object[] { 0, state, position });
}
