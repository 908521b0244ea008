/*
 * Plays the whole game once per script through GameRun and checks its private fields by name after
 * simulated controller input, so each test reads the game's state and not its picture. Scripts are
 * iterators: a yield of null waits one drawn frame, and yielding another script, such as Tap or
 * PlayGame, runs that one first. Tests that need the paid version go through PlayFullVersion,
 * which clears Guide.IsTrialMode for one run only; the rest play as a trial. Names such as modey
 * or seg2red must match the game's fields, or GameRun's lookup throws MissingFieldException.
 */
using System;
using System.Collections;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace CustomAvatarAnimationSample.Tests
{
    /// <summary>
    /// One test for each job of the game, played through the game's own code with the
    /// virtual controller.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void MainMenuPlayGameUncoversTheModeChoiceAndExitOrBackEndTheGame()
        {
            IEnumerable PlayGame(GameRun run)
            {
                // Read before any input: the game starts with the background below the main menu.
                GameScreen[] screens = run.Get<ScreenManager>("screenManager").GetScreens();
                Assert.Equal(2, screens.Length);
                Assert.IsType<BackgroundScreen>(screens[0]);
                Assert.IsType<LMainMenuScreen>(screens[1]);
                // Tap holds A for three frames and releases it for three, so by its end the menu
                // has removed every screen while modey is still 0.
                yield return run.Tap(Buttons.A);
                Assert.Empty(run.Get<ScreenManager>("screenManager").GetScreens());
                Assert.Equal(0f, run.Get<float>("modey"));
            }
            // Play returns true only when the script runs to its end, and false when the game
            // exits on its own first.
            Assert.True(GameRun.Play(PlayGame));

            IEnumerable ChooseExit(GameRun run)
            {
                yield return run.Tap(Buttons.DPadDown);
                yield return run.Tap(Buttons.A);
                // The long wait gives the game time to exit by itself; if it did not, the script
                // would finish, Play would return true and the assertion would fail.
                yield return run.Wait(100);
            }
            Assert.False(GameRun.Play(ChooseExit));

            IEnumerable PressBack(GameRun run)
            {
                yield return run.Tap(Buttons.Back);
                yield return run.Wait(100);
            }
            Assert.False(GameRun.Play(PressBack));
        }

        [Fact]
        public void LoadingStartsTheSceneAndMusicAfter28Frames()
        {
            IEnumerable Load(GameRun run)
            {
                // Until ends on the step after the 27th draw and the next yield lands on the 28th,
                // which pins loading to exactly that frame: nothing is loaded after 27 draws and
                // every model is after 28.
                yield return run.Until(() => run.Frames == 27);
                Assert.Equal(0f, run.Get<float>("loady"));
                Assert.Null(run.Get<Model>("groundModel"));
                yield return null;
                Assert.Equal(3f, run.Get<float>("loady"));
                foreach (string model in new[] { "grassModel", "groundModel", "groundModel9f", "OilTanker", "avaBoat" })
                    Assert.NotNull(run.Get<Model>(model));
                Assert.True(MediaPlayer.IsRepeating);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
            Assert.True(GameRun.Play(Load));
        }

        [Fact]
        public void ModeChoiceInTrialShowsTheTrialPictureAndOnlyBStartsTheHunt()
        {
            IEnumerable ModeChoice(GameRun run)
            {
                yield return run.PlayGame();
                // Reads 0 because Guide.IsTrialMode stays true outside PlayFullVersion.
                Assert.Equal(0f, run.Get<float>("purchy"));
                // X and Y are ignored in the trial: modey, seg2red and missnum must all stay 0
                // after both taps.
                yield return run.Tap(Buttons.X);
                yield return run.Tap(Buttons.Y);
                Assert.Equal(0f, run.Get<float>("modey"));
                Assert.Equal(0f, run.Get<float>("seg2red"));
                Assert.Equal(0f, run.Get<float>("missnum"));
                yield return run.Tap(Buttons.B);
                Assert.Equal(1f, run.Get<float>("modey"));
            }
            Assert.True(GameRun.Play(ModeChoice));
        }

        [Fact]
        public void FullVersionXUnlocksTheMapAndStartsMissionOneInTheSameFrame()
        {
            IEnumerable UnlockAndStart(GameRun run)
            {
                yield return run.PlayGame();
                Assert.Equal(1f, run.Get<float>("purchy"));
                // X is held rather than tapped, and Until checks after every frame, so the
                // assertions below run in the very frame modey turns 2; the unlocked map and
                // missnum 1 must already be set then.
                run.Pad.SetButton(Buttons.X, true);
                yield return run.Until(() => run.Get<float>("modey") == 2f);
                AssertMapUnlocked(run);
                Assert.Equal(1f, run.Get<float>("missnum"));
            }
            Assert.True(PlayFullVersion(UnlockAndStart));
        }

        [Fact]
        public void FullVersionYUnlocksEverythingWithNoMissionActive()
        {
            IEnumerable UnlockAll(GameRun run)
            {
                yield return run.PlayGame();
                // Y must set modey to 3, unlock the map, set missnum to 99 and mark every
                // mission's target from miss1targ to miss5targ.
                yield return run.Tap(Buttons.Y);
                Assert.Equal(3f, run.Get<float>("modey"));
                AssertMapUnlocked(run);
                Assert.Equal(99f, run.Get<float>("missnum"));
                for (int m = 1; m <= 5; m++)
                    Assert.Equal(1f, run.Get<float>("miss" + m + "targ"));
            }
            Assert.True(PlayFullVersion(UnlockAll));
        }

        [Fact]
        public void FlyingMovesAwayFromTheCameraOrStraightUpAndDownByTimeAndSpeed()
        {
            IEnumerable Fly(GameRun run)
            {
                yield return run.PlayGame();
                Vector3 step = Vector3.Zero;
                Vector3 fromCamera = Vector3.Zero;
                // Records the position and its offset from modelPosition, lets one frame pass,
                // then checks the step length against elapsed milliseconds × 0.0033 × travmode.
                // For example, 16 ms at travmode 15 gives 0.792. Elapsed is read per frame because
                // GameRun turns off the fixed time step, so frame times vary.
                IEnumerable Frame()
                {
                    Vector3 before = run.Get<Matrix>("world").Translation;
                    fromCamera = before - run.Get<Vector3>("modelPosition");
                    yield return null;
                    step = run.Get<Matrix>("world").Translation - before;
                    float expected = (float)run.Elapsed.TotalMilliseconds * 0.0033f * run.Get<float>("travmode");
                    Assert.Equal(expected, step.Length(), 4);
                }

                run.Pad.SetLeftStick(new Vector2(0, 1));
                // Three frames let the new stick value reach GamePad.GetState and the game before
                // a step is measured.
                yield return run.Wait(3);
                yield return Frame();
                Assert.Equal(0f, step.Y);
                // A zero Y with a positive dot product against the offset from modelPosition means
                // the step was level and away from the camera.
                Assert.True(Vector3.Dot(step, fromCamera) > 0);

                run.Pad.SetButton(Buttons.Y, true);
                yield return run.Wait(3);
                yield return Frame();
                // While Y is held the whole step must go straight up, and while A is held straight
                // down.
                Assert.Equal(step.Length(), step.Y, 4);
                run.Pad.SetButton(Buttons.Y, false);

                run.Pad.SetButton(Buttons.A, true);
                yield return run.Wait(3);
                yield return Frame();
                Assert.Equal(-step.Length(), step.Y, 4);
                run.Pad.SetButton(Buttons.A, false);

                // Past the controller's own dead zone, but under the game's 0.2.
                run.Pad.SetLeftStick(new Vector2(0.35f, 0));
                yield return run.Wait(3);
                // Checks that the reading really lands in that band, so an unmoved player shows
                // the game's own threshold at work and not a zero reading.
                Assert.InRange(GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X, 0.01f, 0.2f);
                Vector3 still = run.Get<Matrix>("world").Translation;
                yield return run.Wait(3);
                Assert.Equal(still, run.Get<Matrix>("world").Translation);
            }
            Assert.True(GameRun.Play(Fly));
        }

        [Fact]
        public void CameraTurnsAndZoomsWithinItsLimitsAndTheRightStickClickResetsIt()
        {
            IEnumerable Camera(GameRun run)
            {
                yield return run.PlayGame();
                run.Pad.SetRightStick(new Vector2(1, 0));
                yield return run.Wait(3);
                float rotation = run.Get<float>("cameraRotation");
                yield return null;
                // A full right stick to the side must lower cameraRotation by 0.1 in one frame,
                // compared to five decimals.
                Assert.Equal(rotation - 0.1f, run.Get<float>("cameraRotation"), 5);

                foreach (float pitch in new[] { 1f, -1f })
                {
                    run.Pad.SetRightStick(new Vector2(0, pitch));
                    yield return run.Wait(30);
                    // After 30 frames at full pitch, cameraArc must rest at +π/5 or -π/5.
                    Assert.Equal(pitch * MathHelper.Pi / 5, run.Get<float>("cameraArc"));
                }
                run.Pad.SetRightStick(Vector2.Zero);

                run.Pad.SetTriggers(0, 1);
                yield return run.Wait(3);
                float distance = run.Get<float>("cameraDistance");
                yield return null;
                // The full right trigger must take 0.1 off cameraDistance each frame, and after 30
                // more frames the distance must rest at 1.5.
                Assert.Equal(distance - 0.1f, run.Get<float>("cameraDistance"), 5);
                yield return run.Wait(30);
                Assert.Equal(1.5f, run.Get<float>("cameraDistance"));
                // The field is set directly so the upper end can be reached without a long wait;
                // the left trigger must then leave the distance at 175.5.
                run.Set("cameraDistance", 175f);
                run.Pad.SetTriggers(1, 0);
                yield return run.Wait(10);
                Assert.Equal(175.5f, run.Get<float>("cameraDistance"));
                run.Pad.SetTriggers(0, 0);

                // Clicking the right stick must put cameraArc back to π/10, cameraRotation to π
                // and cameraDistance to 3.
                yield return run.Tap(Buttons.RightStick);
                Assert.Equal(MathHelper.Pi / 10, run.Get<float>("cameraArc"));
                Assert.Equal(MathHelper.Pi, run.Get<float>("cameraRotation"));
                Assert.Equal(3f, run.Get<float>("cameraDistance"));
            }
            Assert.True(GameRun.Play(Camera));
        }

        [Fact]
        public void VehiclesAreHeldToTheHelicopterInTrialAndChosenInTheFullVersion()
        {
            IEnumerable Choose(GameRun run, Buttons button, float speed, float mode)
            {
                // Both fields are zeroed first, so the values read after the tap can only come
                // from that press.
                run.Set("travmode", 0f);
                run.Set("avamode", 0f);
                yield return run.Tap(button);
                Assert.Equal(speed, run.Get<float>("travmode"));
                Assert.Equal(mode, run.Get<float>("avamode"));
            }

            IEnumerable Trial(GameRun run)
            {
                yield return run.PlayGame();
                // In the trial every vehicle button must give travmode 15 and avamode 3.
                foreach (Buttons button in new[] { Buttons.DPadLeft, Buttons.DPadUp, Buttons.DPadDown,
                    Buttons.DPadRight, Buttons.RightShoulder, Buttons.LeftShoulder })
                    yield return Choose(run, button, 15, 3);
            }
            Assert.True(GameRun.Play(Trial));

            IEnumerable Full(GameRun run)
            {
                yield return run.PlayGame();
                yield return Choose(run, Buttons.DPadLeft, 5, 2);
                yield return Choose(run, Buttons.DPadUp, 55, 4);
                yield return Choose(run, Buttons.DPadDown, 10, 5);
                yield return Choose(run, Buttons.DPadRight, 15, 3);
                AvatarRenderer before = run.Get<AvatarRenderer>("avatarRenderer");
                // RightShoulder must give travmode 1 and avamode 1, with a new renderer built from
                // a description other than the signed-in player's.
                yield return Choose(run, Buttons.RightShoulder, 1, 1);
                Assert.NotSame(before, run.Get<AvatarRenderer>("avatarRenderer"));
                Assert.NotSame(SignedInPlayerOne().Avatar, run.Get<AvatarDescription>("avatarDescription"));
            }
            Assert.True(PlayFullVersion(Full));
        }

        [Fact]
        public void FindingTheEightHiddenAvatarsUnlocksTheMapAndStartsMissionOne()
        {
            IEnumerable Hunt(GameRun run)
            {
                yield return run.PlayGame();
                yield return run.Tap(Buttons.B);
                Assert.Equal(8, run.Get<System.Collections.Generic.List<Avatar>>("avatars").Count);
                for (int n = 1; n <= 8; n++)
                {
                    Vector3 target = run.Get<Vector3>("position" + n);
                    // At 150 units along X the avatar must count as nearby but not yet found, so
                    // foundme still holds the previous count.
                    run.MoveTo(target + new Vector3(150, 0, 0));
                    yield return null;
                    Assert.Equal(1f, run.Get<float>("nearby"));
                    Assert.Equal(n - 1f, run.Get<float>("foundme"));

                    run.MoveTo(target);
                    yield return run.Wait(2);
                    Assert.Equal(1f, run.Get<float>("found" + n));
                    Assert.Equal(9f, run.Get<float>("seg" + (n + 1) + "red"));
                    Assert.Equal(1f, run.Get<float>("seg" + (n + 1) + "fin"));
                    Assert.Equal(9f, run.Get<float>("seg" + (n + 1) + "snd"));
                    // foundme must follow the count up to seven and jump to 9 on the eighth find,
                    // which also sets missnum and nocheck to 1.
                    Assert.Equal(n < 8 ? n : 9f, run.Get<float>("foundme"));
                }
                Assert.Equal(1f, run.Get<float>("missnum"));
                Assert.Equal(1f, run.Get<float>("nocheck"));
            }
            Assert.True(GameRun.Play(Hunt));
        }

        [Fact]
        public void EachDeliveryMovesTheMissionsOnToTheEnd()
        {
            Assert.True(PlayFullVersion(DeliverEverything));
        }

        [Fact]
        public void FireworksAlternateAfterTheLastMissionUntilBOrTheTimeOut()
        {
            IEnumerable Finish(GameRun run, bool pressB)
            {
                // The two Untils in turn show that fw1 and fw2 alternate. Without B the script
                // waits for missnum to leave 7, and that has to happen within GameRun's 4000-frame
                // limit or the run fails with a timeout.
                yield return DeliverEverything(run);
                yield return run.Until(() => run.Get<float>("fw2") == 1f && run.Get<float>("fw1") == 0f);
                yield return run.Until(() => run.Get<float>("fw1") == 1f && run.Get<float>("fw2") == 0f);
                if (pressB)
                    yield return run.Tap(Buttons.B);
                else
                    yield return run.Until(() => run.Get<float>("missnum") != 7f);
                Assert.Equal(8f, run.Get<float>("missnum"));
                Assert.Equal(0f, run.Get<float>("fw1") + run.Get<float>("fw2"));
            }
            // Two separate runs, one ending with B and one left to time out, must both reach
            // missnum 8 with both fireworks off.
            Assert.True(PlayFullVersion(run => Finish(run, true)));
            Assert.True(PlayFullVersion(run => Finish(run, false)));
        }

        [Fact]
        public void SignInLoadsThePlayersAvatarAndTheLeftShoulderReloadsItInTheFullVersion()
        {
            IEnumerable SignIn(GameRun run)
            {
                // The first script step comes after the first drawn frame, by which time
                // GamerServicesComponent has signed player one in, so the game must already hold
                // that gamer's exact description object.
                Assert.NotNull(run.Get<AvatarRenderer>("avatarRenderer"));
                Assert.Same(SignedInPlayerOne().Avatar, run.Get<AvatarDescription>("avatarDescription"));
                yield return run.PlayGame();
                yield return run.Tap(Buttons.RightShoulder);
                Assert.NotSame(SignedInPlayerOne().Avatar, run.Get<AvatarDescription>("avatarDescription"));
                AvatarRenderer before = run.Get<AvatarRenderer>("avatarRenderer");
                // Zeroed so the later check reads the value that LeftShoulder sets, and not one
                // left over from an earlier press.
                run.Set("travmode", 0f);
                yield return run.Tap(Buttons.LeftShoulder);
                Assert.NotSame(before, run.Get<AvatarRenderer>("avatarRenderer"));
                Assert.Same(SignedInPlayerOne().Avatar, run.Get<AvatarDescription>("avatarDescription"));
                Assert.Equal(1f, run.Get<float>("travmode"));
                Assert.Equal(1f, run.Get<float>("avamode"));
            }
            Assert.True(PlayFullVersion(SignIn));
        }

        [Fact]
        public void MovingPlaysTheCustomWalkLoopingAndStoppingPlaysIdles()
        {
            IEnumerable Walk(GameRun run)
            {
                yield return run.PlayGame();
                IAvatarAnimation[] animations = run.Get<IAvatarAnimation[]>("animations");
                // The animations array is indexed by AnimationType, so the Walk slot must hold the
                // custom player.
                CustomAvatarAnimationPlayer walk = Assert.IsType<CustomAvatarAnimationPlayer>(animations[(int)AnimationType.Walk]);
                Assert.Equal("Walk", walk.Name);

                run.Pad.SetLeftStick(new Vector2(0, 1));
                yield return run.Until(() => run.Get<AnimationType>("currentType") == AnimationType.Walk);
                TimeSpan last = walk.CurrentPosition;
                bool wrapped = false;
                // Loops frame by frame until CurrentPosition drops below the previous value, which
                // happens only when Update wraps a looping clip past Length.
                while (!wrapped)
                {
                    yield return null;
                    Assert.Equal(AnimationType.Walk, run.Get<AnimationType>("currentType"));
                    Assert.True(walk.CurrentPosition < walk.Length);
                    // The placeholder clip swings bone 0 one way before half a second, then back.
                    Assert.Equal(walk.CurrentPosition < TimeSpan.FromSeconds(0.5), walk.BoneTransforms[0].M23 > 0);
                    wrapped = walk.CurrentPosition < last;
                    last = walk.CurrentPosition;
                }

                run.Pad.SetLeftStick(Vector2.Zero);
                yield return run.Until(() => run.Get<AnimationType>("currentType") != AnimationType.Walk);
                IAvatarAnimation idle = animations[(int)run.Get<AnimationType>("currentType")];
                // Once the stick is released, the current slot must be one of the preset idles.
                Assert.IsType<AvatarAnimation>(idle);

                // One tick before the end, a single frame must carry the clip past Length;
                // currentType is read again because the game may have moved to another idle, and
                // whichever one is current must start at zero.
                idle.CurrentPosition = idle.Length - TimeSpan.FromTicks(1);
                yield return null;
                Assert.Equal(TimeSpan.Zero, animations[(int)run.Get<AnimationType>("currentType")].CurrentPosition);
            }
            Assert.True(GameRun.Play(Walk));
        }

        /// <summary>
        /// Starts the missions with X in the full version and makes each delivery in turn.
        /// </summary>
        private static IEnumerable DeliverEverything(GameRun run)
        {
            yield return run.PlayGame();
            yield return run.Tap(Buttons.X);
            for (int m = 1; m <= 5; m++)
            {
                Assert.Equal(m, run.Get<float>("missnum"));
                Assert.Equal(1f, run.Get<float>("miss" + m + "targ"));
                run.MoveTo(run.Get<Vector3>("positionM" + m));
                yield return null;
                // foundme must read the mission number × 10 + 1, so mission 3 gives 31.
                Assert.Equal(m * 10 + 1f, run.Get<float>("foundme"));
                Assert.Equal(1f, run.Get<float>("miss" + m + "fin"));
            }
            // After the fifth delivery, missnum must be 7.
            Assert.Equal(7f, run.Get<float>("missnum"));
        }

        private static SignedInGamer SignedInPlayerOne()
        {
            // SignedInGamers is static, and each run's GamerServicesComponent puts a new gamer in
            // slot One, so during a run this returns that run's gamer.
            return Gamer.SignedInGamers[PlayerIndex.One];
        }

        private static void AssertMapUnlocked(GameRun run)
        {
            // Shared by the X and Y tests: segments 2 to 9 must read 9 and 1, all eight finds must
            // be set, and nocheck must be 1.
            for (int n = 2; n <= 9; n++)
            {
                Assert.Equal(9f, run.Get<float>("seg" + n + "red"));
                Assert.Equal(1f, run.Get<float>("seg" + n + "fin"));
            }
            for (int n = 1; n <= 8; n++)
                Assert.Equal(1f, run.Get<float>("found" + n));
            Assert.Equal(1f, run.Get<float>("nocheck"));
        }

        /// <summary>
        /// Plays with the stand-in's purchase check answering paid, for this call only.
        /// </summary>
        private static bool PlayFullVersion(Func<GameRun, IEnumerable> script)
        {
            Guide.IsTrialMode = false;
            try
            {
                return GameRun.Play(script);
            }
            finally
            {
                // Reset in finally, even when the run fails, so the tests that expect a trial
                // still get one. GameRun's assembly attribute turns off parallel tests, so no
                // other run can see the flag while it is cleared.
                Guide.IsTrialMode = true;
            }
        }
    }
}
