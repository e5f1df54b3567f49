/*
 * Draws debug text over the game using a font named debug_font from the game's embedded content.
 * Write calls append a message, a position and a colour to three lists kept in step by index. Draw
 * renders them in one sprite batch and marks them as shown. The first Write after a draw clears
 * the lists, so each shown set is what was written since the previous draw. With no new writes,
 * the last set keeps being drawn every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MelraRel.Android.GameFramework.XNA.Graphics;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// 用于XNA开发时使用的DEBUG工具。
    /// </summary>
    /// <remarks>
    /// 使用前，需要将debug_font.xnb放入“Embedded\Fonts”中。
    /// </remarks>
    /// <example>
    /// <code source="Serinus-2D/Serinus-2D/Android.GameFramework/XNA/Debugger.cs" lang="cs" />
    /// </example>
    public class Debugger : DrawableGameComponent
    {
        /// <summary>
        /// 当前实例。
        /// </summary>
        public static Debugger Current { get { return _instance; } }
        private static Debugger _instance;

        private SpriteFont _font;
        private AESpriteBatch _spriteBatch;
        /// <summary>
        /// Set by Draw and cleared by AddMessage. It decides whether the next write starts a new
        /// set.
        /// </summary>
        private volatile bool _isShowed = false;

        private List<string> _messages = new List<string>();
        private List<Vector2> _positions = new List<Vector2>();
        private List<Color> _colors = new List<Color>();


        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="context">游戏实例</param>
        public Debugger(Game context) : base(context)
        {
            // The game passed in must be an AEGame, because EmbeddedContent is read through that
            // cast. The font loads here, before LoadContent runs.
            _font = (context as AEGame).EmbeddedContent.Load<SpriteFont>("debug_font");
            // Highest draw order, so this component draws after the others and its text lands on
            // top.
            DrawOrder = int.MaxValue;
            _instance = this;
        }

        /// <summary>
        /// 加载以绘画信息。
        /// </summary>
        protected override void LoadContent()
        {
            // The sprite batch is created here rather than in the constructor because it needs
            // GraphicsDevice.
            _spriteBatch = new AESpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        /// <summary>
        /// 绘画DEBUG信息。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Skips Begin and End entirely when nothing has been written.
            if (_messages.Count <= 0)
            {
                return;
            }
            _spriteBatch.Begin();
            for (int i = 0; i < _messages.Count; i++)
            {
                _spriteBatch.DrawString(_font, _messages[i], _positions[i], _colors[i]);
            }
            _spriteBatch.End();
            // Marks the current set as displayed. The next AddMessage starts a new set instead of
            // appending.
            _isShowed = true;

            base.Draw(gameTime);
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在指定的画面上）。
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="color">字体颜色</param>
        /// <param name="value">信息</param>
        public void Write(Vector2 position, Color color, object value)
        {
            // Any value is accepted and turned into text with ToString in AddMessage.
            AddMessage(position, color, value);            
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在指定的画面上）。
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="value">信息</param>
        public void Write(Vector2 position, object value)
        {
            Write(position, Color.White, value);
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在指定的画面上）。
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="color">字体颜色</param>
        /// <param name="message">信息</param>
        public void Write(Vector2 position, Color color, string message)
        {
            AddMessage(position, color, message);
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在指定的画面上）。
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="message">信息</param>
        public void Write(Vector2 position, string message)
        {
            Write(position, Color.White, message);
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在左上角）。
        /// </summary>
        /// <param name="message">信息</param>
        public void Write(string message)
        {
            Write(Vector2.Zero, message);
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在指定的画面上）。
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="color">字体颜色</param>
        /// <param name="format">格式声明字符串</param>
        /// <param name="args">参数</param>
        public void Write(Vector2 position, Color color, string format, params object[] args)
        {
            // Formatted once at write time, so later changes to args do not show. A null format or
            // a placeholder without a matching argument makes string.Format throw.
            AddMessage(position, color, string.Format(format, args));
        }

        /// <summary>
        /// 写调试信息（用这种方式调用将显示在指定的画面上）。
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="format">格式声明字符串</param>
        /// <param name="args">参数</param>
        public void Write(Vector2 position, string format, params object[] args)
        {
            Write(position, Color.White, format, args);
        }

        private void AddMessage(Vector2 position, Color color, object value)
        {
            // The first write after a draw clears the previous set from all three lists together,
            // keeping them the same length.
            if (_isShowed)
            {
                _messages.Clear();
                _positions.Clear();
                _colors.Clear();
                _isShowed = false;
            }

            _positions.Add(position);
            // ToString is called on the value, so writing a null value throws
            // NullReferenceException.
            _messages.Add(value.ToString());
            _colors.Add(color);
        }
    }
}
