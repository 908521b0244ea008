/*
 * Tests drive CustomAvatarAnimationPlayer directly with one shared one-second clip, advancing its
 * clock with Update or setting CurrentPosition, and check the pose after each step. The box test
 * instead scripts a whole game through GameRun. It moves the player to points just inside and just
 * outside each box and reads game values by name after every yielded step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CustomAvatarAnimationSample.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the walk player's clock and keyframes, and the boxes around
    /// the hidden avatars and delivery goals.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// These are opposite rotations, so each assertion shows which of a bone's two keyframes is
        /// in force.
        /// </summary>
        private static readonly Matrix Early = Matrix.CreateRotationX(0.3f);
        private static readonly Matrix Late = Matrix.CreateRotationX(-0.3f);
        /// <summary>
        /// This differs from a default AvatarExpression, which the player reports until the 0.5 s
        /// expression keyframe is reached.
        /// </summary>
        private static readonly AvatarExpression Smile = new AvatarExpression { Mouth = AvatarMouth.Happy };

        private static CustomAvatarAnimationPlayer Clip()
        {
            // Given out of order: the player goes by time.
            List<Keyframe> keyframes = new List<Keyframe>
            {
                new Keyframe { Bone = 0, Time = TimeSpan.FromSeconds(0.5), Transform = Late },
                new Keyframe { Bone = 0, Time = TimeSpan.Zero, Transform = Early },
                new Keyframe { Bone = 2, Time = TimeSpan.FromSeconds(0.8), Transform = Late }
            };
            List<ExpressionKeyframe> expressions = new List<ExpressionKeyframe>
            {
                new ExpressionKeyframe { Time = TimeSpan.FromSeconds(0.5), Expression = Smile }
            };
            // The clip is one second long, and bone 1 has no keyframe, so the tests expect it to
            // stay at identity.
            return new CustomAvatarAnimationPlayer("Test", TimeSpan.FromSeconds(1), keyframes, expressions);
        }

        [Fact]
        public void WalkPlayerWrapsPastItsLengthWhenLoopingAndStopsAtItOtherwise()
        {
            CustomAvatarAnimationPlayer player = Clip();
            // Worked: 0.75 + 0.5 = 1.25 s, which wraps past the one-second length to 0.25 s.
            player.Update(TimeSpan.FromSeconds(0.75), true);
            player.Update(TimeSpan.FromSeconds(0.5), true);
            Assert.Equal(TimeSpan.FromSeconds(0.25), player.CurrentPosition);

            // Without looping, 0.25 + 0.9 = 1.15 s clamps to Length, and a further step leaves it
            // there.
            player.Update(TimeSpan.FromSeconds(0.9), false);
            Assert.Equal(player.Length, player.CurrentPosition);
            player.Update(TimeSpan.FromSeconds(0.1), false);
            Assert.Equal(player.Length, player.CurrentPosition);
        }

        [Fact]
        public void WalkPlayerPosesFromTheLatestKeyframeAtOrBeforeItsPosition()
        {
            CustomAvatarAnimationPlayer player = Clip();
            // Three transforms are expected, for bones 0 to 2. Before any Update, the keyframe at
            // time zero already poses bone 0.
            Assert.Equal(3, player.BoneTransforms.Count);
            Assert.Equal(Early, player.BoneTransforms[0]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[1]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[2]);
            Assert.Equal(new AvatarExpression(), player.Expression);

            // At exactly 0.5 s the keyframe at that time counts, while bone 2's keyframe at 0.8 s
            // does not yet.
            player.Update(TimeSpan.FromSeconds(0.5), true);
            Assert.Equal(Late, player.BoneTransforms[0]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[2]);
            Assert.Equal(Smile, player.Expression);

            player.Update(TimeSpan.FromSeconds(0.3), true);
            Assert.Equal(Late, player.BoneTransforms[2]);

            // Moving the position back poses the clip from the start again, so bone 2 and the
            // expression return to their defaults.
            player.CurrentPosition = TimeSpan.Zero;
            Assert.Equal(Early, player.BoneTransforms[0]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[2]);
            Assert.Equal(new AvatarExpression(), player.Expression);
        }

        [Fact]
        public void BoxesCountOnlyStrictlyInsideAndEachAvatarOnce()
        {
            // Each yield hands a step back to GameRun.Play, so the asserts that follow read game
            // values after that step.
            IEnumerable Edges(GameRun run)
            {
                yield return run.PlayGame();
                yield return run.Tap(Buttons.B);
                Vector3 avatar = run.Get<Vector3>("position1");

                // 21 units out along X is outside the hidden avatar's box and 20.9 is inside, so a
                // point on the edge does not count.
                run.MoveTo(avatar + new Vector3(21, 0, 0));
                yield return null;
                Assert.Equal(0f, run.Get<float>("foundme"));
                run.MoveTo(avatar + new Vector3(20.9f, 0, 0));
                yield return null;
                Assert.Equal(1f, run.Get<float>("foundme"));
                // Leaving the avatar and coming back must leave foundme at 1, because each avatar
                // counts only once.
                run.MoveTo(avatar + new Vector3(0, 0, -20.9f));
                yield return run.Wait(3);
                run.MoveTo(Vector3.Zero);
                yield return null;
                run.MoveTo(avatar);
                yield return null;
                Assert.Equal(1f, run.Get<float>("foundme"));

                // Mission 1's delivery box, which reaches 100 along X, once all are found.
                for (int n = 2; n <= 8; n++)
                {
                    // Avatars 2 to 8 are visited so that the delivery check below applies.
                    run.MoveTo(run.Get<Vector3>("position" + n));
                    yield return null;
                }
                Vector3 ship = run.Get<Vector3>("positionM1");
                // Exactly 100 units from positionM1 lies on the edge and leaves missnum at 1; 99.9
                // units is inside and moves it to 2.
                run.MoveTo(ship + new Vector3(-100, 0, 0));
                yield return null;
                Assert.Equal(1f, run.Get<float>("missnum"));
                run.MoveTo(ship + new Vector3(-99.9f, 0, 0));
                yield return null;
                Assert.Equal(2f, run.Get<float>("missnum"));
            }
            Assert.True(GameRun.Play(Edges));
        }
    }
}
