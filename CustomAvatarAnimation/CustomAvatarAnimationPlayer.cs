using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Plays a custom avatar animation clip. From CurrentPosition it sets each bone's transform,
    /// and the expression, from the latest keyframe at or before that time.
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        private readonly Keyframe[] keyframes;
        private readonly ExpressionKeyframe[] expressionKeyframes;
        private readonly Matrix[] boneTransforms;
        private TimeSpan currentPosition;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length,
            List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            Name = name;
            Length = length;
            // Sorted by time, so a later keyframe of a bone overrides an earlier one.
            this.keyframes = keyframes.OrderBy(k => k.Time).ToArray();
            this.expressionKeyframes = expressionKeyframes.OrderBy(k => k.Time).ToArray();
            boneTransforms = new Matrix[keyframes.Count == 0 ? 0 : keyframes.Max(k => k.Bone) + 1];
            BoneTransforms = new ReadOnlyCollection<Matrix>(boneTransforms);
            UpdatePose();
        }

        public string Name { get; }

        public TimeSpan Length { get; }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; }

        public AvatarExpression Expression { get; private set; }

        /// <summary>
        /// Setting it moves the pose to that time; zero restarts the clip.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                currentPosition = value;
                UpdatePose();
            }
        }

        /// <summary>
        /// Moves the clip on; past Length it wraps when looping and stops at Length otherwise.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = currentPosition + elapsedAnimationTime;
            if (position > Length)
            {
                position = loop ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            }
            CurrentPosition = position;
        }

        private void UpdatePose()
        {
            for (int i = 0; i < boneTransforms.Length; i++)
            {
                boneTransforms[i] = Matrix.Identity;
            }
            foreach (Keyframe keyframe in keyframes.TakeWhile(k => k.Time <= currentPosition))
            {
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }

            Expression = new AvatarExpression();
            foreach (ExpressionKeyframe keyframe in expressionKeyframes.TakeWhile(k => k.Time <= currentPosition))
            {
                Expression = keyframe.Expression;
            }
        }
    }
}
