using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// Keeps the game's screens, such as the menus. Screens are drawn in the order they were
    /// added, over the game's own picture, and input goes to the top one.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        private readonly List<GameScreen> screens = new List<GameScreen>();

        private GamePadState currentGamePadState;
        private GamePadState lastGamePadState;

        public ScreenManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Shared by the screens for their drawing.
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// Screens added before the graphics device exists load their content along with the
        /// screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ScreenManager = this;
            screen.ControllingPlayer = controllingPlayer;
            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            screens.Remove(screen);
        }

        /// <summary>
        /// A copy of the screens, bottom first, so a caller can exit them while it goes through.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (screens.Count == 0)
                return;

            GameScreen top = screens[screens.Count - 1];
            lastGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState(top.ControllingPlayer ?? PlayerIndex.One);
            top.HandleInput(currentGamePadState, lastGamePadState);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                screen.Draw(gameTime);
            }
        }
    }
}
