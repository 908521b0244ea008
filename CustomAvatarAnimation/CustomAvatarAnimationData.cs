using System;
using System.Collections.Generic;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// A custom avatar animation clip as the content pipeline builds it from XML: the bone
    /// keyframes and the facial expression keyframes of one clip.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes;
        public List<ExpressionKeyframe> ExpressionKeyframes;
    }
}
