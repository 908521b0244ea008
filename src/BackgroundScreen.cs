using Microsoft.Xna.Framework;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// Fills the screen behind the menus.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.MidnightBlue);
        }
    }
}
