using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// A layer drawn by the ScreenManager, such as a menu. Only the top screen gets input.
    /// </summary>
    public abstract class GameScreen
    {
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose controller drives this screen; null means player one.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        public virtual void LoadContent()
        {
        }

        public virtual void HandleInput(GamePadState currentGamePadState, GamePadState lastGamePadState)
        {
        }

        public abstract void Draw(GameTime gameTime);

        /// <summary>
        /// Takes this screen off the screen manager.
        /// </summary>
        public void ExitScreen()
        {
            ScreenManager.RemoveScreen(this);
        }
    }
}
