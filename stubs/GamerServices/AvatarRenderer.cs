// Stand-in for XNA's avatar renderer. The avatar art and its renderer are not here: it keeps
// the matrices and the animation it is given and draws nothing.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription avatarDescription)
        {
            AvatarDescription = avatarDescription;
        }

        public AvatarDescription AvatarDescription { get; }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        /// <summary>
        /// The animation last drawn, whose pose a renderer would show.
        /// </summary>
        public IAvatarAnimation Animation { get; private set; }

        public bool IsDisposed { get; private set; }

        public void Draw(IAvatarAnimation animation)
        {
            Animation = animation;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
