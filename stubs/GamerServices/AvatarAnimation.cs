// Stand-in for XNA's avatar animations. The preset clips' motion data is avatar art that is
// not here, so a preset keeps the rest pose; its clock runs as the game expects.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// An animation an avatar renderer draws: a clock, and the pose at that time.
    /// </summary>
    public interface IAvatarAnimation
    {
        TimeSpan CurrentPosition { get; set; }

        TimeSpan Length { get; }

        /// <summary>
        /// The transform of each bone at CurrentPosition.
        /// </summary>
        ReadOnlyCollection<Matrix> BoneTransforms { get; }

        /// <summary>
        /// The facial expression at CurrentPosition.
        /// </summary>
        AvatarExpression Expression { get; }

        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Wave
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        private static readonly ReadOnlyCollection<Matrix> restPose =
            new ReadOnlyCollection<Matrix>(new Matrix[0]);

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Length = TimeSpan.FromSeconds(2 + (int)animationPreset);
        }

        public TimeSpan CurrentPosition { get; set; }

        public TimeSpan Length { get; }

        public ReadOnlyCollection<Matrix> BoneTransforms => restPose;

        public AvatarExpression Expression => new AvatarExpression();

        /// <summary>
        /// Moves the clock on; past Length it wraps when looping and stops at Length otherwise.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position > Length)
            {
                position = loop ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            }
            CurrentPosition = position;
        }
    }
}
