using System;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// The avatar's facial expression from a time in the clip on.
    /// </summary>
    public class ExpressionKeyframe
    {
        public TimeSpan Time;
        public AvatarExpression Expression;
    }
}
