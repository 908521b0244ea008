/*
 * Draws a two-entry menu centred on the viewport and turns new controller presses into a moved
 * selection, an exit of the game, or the removal of every screen. ScreenManager calls HandleInput
 * only while this screen is on top, passing this frame's and the previous frame's pad states, and
 * IsNewPress compares the two so a held button acts only once. Draw needs LoadContent to have set
 * the font first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// The main menu. Up and down on the D-pad or left stick move the selection, A chooses it
    /// and Back quits the game.
    /// </summary>
    public class LMainMenuScreen : GameScreen
    {
        private readonly string[] entries = { "Play Game", "Exit" };
        private int selectedEntry = 0;
        private SpriteFont font;

        public override void LoadContent()
        {
            font = ScreenManager.Game.Content.Load<SpriteFont>("myFont");
        }

        public override void HandleInput(GamePadState currentGamePadState, GamePadState lastGamePadState)
        {
            if (IsNewPress(Buttons.DPadUp, currentGamePadState, lastGamePadState) ||
                IsNewPress(Buttons.LeftThumbstickUp, currentGamePadState, lastGamePadState))
            {
                // Adding Length - 1 rather than subtracting 1 keeps the sum non-negative before
                // the modulo: with two entries, 0 becomes (0 + 2 - 1) % 2 = 1, wrapping round to
                // Exit.
                selectedEntry = (selectedEntry + entries.Length - 1) % entries.Length;
            }

            if (IsNewPress(Buttons.DPadDown, currentGamePadState, lastGamePadState) ||
                IsNewPress(Buttons.LeftThumbstickDown, currentGamePadState, lastGamePadState))
            {
                selectedEntry = (selectedEntry + 1) % entries.Length;
            }

            // Back is checked first and A sits in its else branch, so when both are newly pressed
            // in the same frame the game exits.
            if (IsNewPress(Buttons.Back, currentGamePadState, lastGamePadState))
            {
                ScreenManager.Game.Exit();
            }
            else if (IsNewPress(Buttons.A, currentGamePadState, lastGamePadState))
            {
                if (selectedEntry == 0)
                {
                    // Play Game: leaving the menu and its background uncovers the game's own
                    // mode choice screen.
                    foreach (GameScreen screen in ScreenManager.GetScreens())
                    {
                        // GetScreens returns a copy, so removing screens here does not change the
                        // list being walked.
                        screen.ExitScreen();
                    }
                }
                else
                {
                    ScreenManager.Game.Exit();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The first entry is centred 40 pixels above the viewport's centre, and each later one
            // 60 pixels below the one before.
            Vector2 position = new Vector2(viewport.Width / 2, viewport.Height / 2 - 40);

            spriteBatch.Begin();
            for (int i = 0; i < entries.Length; i++)
            {
                Color color = (i == selectedEntry) ? Color.Yellow : Color.White;
                Vector2 origin = font.MeasureString(entries[i]) / 2;
                spriteBatch.DrawString(font, entries[i], position, color, 0, origin, 1.5f, SpriteEffects.None, 0);
                position.Y += 60;
            }
            spriteBatch.End();
        }

        private static bool IsNewPress(Buttons button, GamePadState currentGamePadState, GamePadState lastGamePadState)
        {
            return currentGamePadState.IsButtonDown(button) && lastGamePadState.IsButtonUp(button);
        }
    }
}
