using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// One of the hidden avatars: a random avatar standing at World, waving.
    /// </summary>
    public class Avatar
    {
        public Matrix World { get; set; }
        public AvatarRenderer Renderer { get; private set; }
        public IAvatarAnimation Animation { get; private set; }

        public Avatar()
        {
            Renderer = new AvatarRenderer(AvatarDescription.CreateRandom());
            Animation = new AvatarAnimation(AvatarAnimationPreset.Wave);
        }
    }
}
