/*
 * Builds a busy overlay: a full-screen black texture at half opacity dims what lies beneath it,
 * and an animated sprite sheet plays at its centre. The screen's own content manager loads the
 * spinner texture and is unloaded with the screen.
 */
namespace Bubble.Screens
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    using MelraRel.Android.GameFramework;
    using MelraRel.Android.GameFramework.Sprite;
    using MelraRel.Android.GameFramework.UI;
    using MelraRel.Android.GameFramework.UI.Control;
    using MelraRel.Android.GameFramework.XNA;
    using MelraRel.Android.GameFramework.XNA.Effects;
    using MelraRel.Android.GameFramework.XNA.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class BusyScreen : GameScreenObj
    {
        private ContentManager contentManager;

        public BusyScreen()
            : base()
        {
            this.Orientation = DisplayOrientation.LandscapeLeft;
        }

        protected override void LoadContent()
        {
            Layer layer = new Layer() { ZIndex = 0 };
            layer.isFullScreen = true;
            Background blackBackground = new Background();
            // The black texture is generated at the preferred back-buffer size, so one background
            // covers the whole screen.
            blackBackground.Image = Microsoft.Xna.Framework.Color.Black.ToTexture2D(GraphicsDevice,
                (Context as AEGame).Graphics.PreferredBackBufferWidth,
                (Context as AEGame).Graphics.PreferredBackBufferHeight);
            blackBackground.Opacity = 0.5f;
            layer.AddChild(blackBackground);

            //加载背景素材
            contentManager = new ContentManager((Context as BubbleGame).Services, "Content");
            UserSprite loadImage = new UserSprite(false);
            loadImage.Texture =
                contentManager.Load<Texture2D>("Textures\\loading");
            loadImage.TimeSpanPerFrame =
                TimeSpan.FromTicks(833333);
            loadImage.FrameSize = new Point(68, 68);
            loadImage.Origin = new Vector2(34, 34);
            loadImage.CurrentFrame = new Point(0, 0);
            // Nine 68 by 68 frames in a single row; the origin of 34,34 set above is each frame's
            // centre, so the sprite is placed by its middle.
            loadImage.SheetSize = new Point(9, 1);
            loadImage.Position = new Vector2((Context as AEGame).Graphics.PreferredBackBufferWidth / 2, 400);
            loadImage.Visible = true;
            layer.AddChild(loadImage);
            AddLayer(layer);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Frees the spinner texture; this relies on LoadContent having created the manager
            // first.
            contentManager.Unload();
            base.UnloadContent();
        }
    }
}
