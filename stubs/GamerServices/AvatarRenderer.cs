// Stand-in for XNA's avatar renderer. The avatar art and its renderer are not here: it keeps
// the matrices it is given and draws nothing.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription avatarDescription)
        {
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        public void Draw(IAvatarAnimation animation)
        {
        }

        public void Dispose()
        {
        }
    }
}
