using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VirtualGamePad;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CustomAvatarAnimationSample.Tests
{
    /// <summary>
    /// Runs the real game as its Main does, with a virtual controller, and steps a test script
    /// once a frame, after the frame is drawn. A script yields null to wait a frame, or another
    /// script to run that first.
    /// </summary>
    public sealed class GameRun : DrawableGameComponent
    {
        private const int FrameLimit = 4000;
        private readonly Stack<IEnumerator> scripts = new Stack<IEnumerator>();
        private Exception failure;
        private bool scriptFinished;

        private GameRun(CustomAvatarAnimationSampleGame game)
            : base(game)
        {
        }

        public VirtualController Pad { get; private set; }

        /// <summary>
        /// Frames drawn since the game started.
        /// </summary>
        public int Frames { get; private set; }

        /// <summary>
        /// The game time of the last update.
        /// </summary>
        public TimeSpan Elapsed { get; private set; }

        /// <summary>
        /// Runs the game until the script ends or the game exits by itself; true for the first.
        /// </summary>
        public static bool Play(Func<GameRun, IEnumerable> script)
        {
            CustomAvatarAnimationSampleGame game = new CustomAvatarAnimationSampleGame();
            GameRun run = new GameRun(game);
            try
            {
                // One update a frame, so every press the game reads in Update reaches the game
                // logic that its Draw runs.
                game.IsFixedTimeStep = false;
                run.scripts.Push(script(run).GetEnumerator());
                game.Components.Add(run);
                using (run.Pad = new VirtualController())
                {
                    game.Run();
                }
            }
            finally
            {
                game.Dispose();
                // A disposed game's GL context is left for the next game's run loop to delete,
                // after SDL has closed the display it was made on, which crashes the next game in
                // this process. It went with its display, so the queue is dropped here.
                FieldInfo disposeContexts = typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static);
                ((List<IntPtr>)disposeContexts.GetValue(null)).Clear();
                // Its sound system is shut down with it but still marked as started, so the next
                // game in this process would have none; it is marked as not started again.
                FieldInfo soundState = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
                soundState.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
            }
            if (run.failure != null)
                ExceptionDispatchInfo.Capture(run.failure).Throw();
            return run.scriptFinished;
        }

        public override void Update(GameTime gameTime)
        {
            Elapsed = gameTime.ElapsedGameTime;
        }

        public override void Draw(GameTime gameTime)
        {
            Frames++;
            try
            {
                if (Frames > FrameLimit)
                    throw new TimeoutException("The script did not end within " + FrameLimit + " frames.");
                Step();
            }
            catch (Exception e)
            {
                failure = e;
                Game.Exit();
            }
        }

        private void Step()
        {
            while (scripts.Count > 0)
            {
                IEnumerator top = scripts.Peek();
                if (!top.MoveNext())
                    scripts.Pop();
                else if (top.Current is IEnumerable nested)
                    scripts.Push(nested.GetEnumerator());
                else
                    return;
            }
            scriptFinished = true;
            Game.Exit();
        }

        public T Get<T>(string field)
        {
            return (T)Field(field).GetValue(Game);
        }

        public void Set(string field, object value)
        {
            Field(field).SetValue(Game, value);
        }

        /// <summary>
        /// Puts the player, and so the camera and vehicle behind it, at a point on the map.
        /// </summary>
        public void MoveTo(Vector3 position)
        {
            Matrix world = Get<Matrix>("world");
            world.Translation = position;
            Set("world", world);
        }

        public IEnumerable Wait(int frames)
        {
            for (int i = 0; i < frames; i++)
                yield return null;
        }

        public IEnumerable Until(Func<bool> condition)
        {
            while (!condition())
                yield return null;
        }

        /// <summary>
        /// Presses a button for a few frames, then lets it go for a few.
        /// </summary>
        public IEnumerable Tap(Buttons button)
        {
            yield return Until(() => GamePad.GetState(PlayerIndex.One).IsConnected);
            Pad.SetButton(button, true);
            yield return Wait(3);
            Pad.SetButton(button, false);
            yield return Wait(3);
        }

        /// <summary>
        /// Chooses Play Game on the main menu, which leaves the game's mode choice screen.
        /// </summary>
        public IEnumerable PlayGame()
        {
            yield return Tap(Buttons.A);
            yield return Until(() => Get<ScreenManager>("screenManager").GetScreens().Length == 0);
        }

        private static FieldInfo Field(string name)
        {
            return typeof(CustomAvatarAnimationSampleGame).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new MissingFieldException(nameof(CustomAvatarAnimationSampleGame), name);
        }
    }
}
