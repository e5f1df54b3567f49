using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.Android.GameFramework.XNA.Graphics
{
    /// <summary>
    /// A SpriteBatch shared by nested screens, layers and elements: Begin while begun ends the open
    /// batch first, and End when not begun does nothing, so each level may Begin and End freely.
    /// </summary>
    public class AESpriteBatch : SpriteBatch
    {
        public bool IsBegun { get; private set; }

        public AESpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        public new void Begin(SpriteSortMode sortMode = SpriteSortMode.Deferred, BlendState blendState = null, SamplerState samplerState = null,
            DepthStencilState depthStencilState = null, RasterizerState rasterizerState = null, Effect effect = null, Matrix? transformMatrix = null)
        {
            End();
            base.Begin(sortMode, blendState, samplerState, depthStencilState, rasterizerState, effect, transformMatrix);
            IsBegun = true;
        }

        public new void End()
        {
            if (!IsBegun)
                return;
            IsBegun = false;
            base.End();
        }
    }
}
