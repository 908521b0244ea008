// Stand-in for XNA's avatar facial expression: which eye, eyebrow and mouth shapes an avatar
// renderer shows. Only a few shapes are named; the face art is not here.
namespace Microsoft.Xna.Framework.GamerServices
{
    public struct AvatarExpression
    {
        public AvatarEye LeftEye;
        public AvatarEye RightEye;
        public AvatarEyebrow LeftEyebrow;
        public AvatarEyebrow RightEyebrow;
        public AvatarMouth Mouth;
    }

    public enum AvatarEye
    {
        Neutral,
        Blink,
        Happy
    }

    public enum AvatarEyebrow
    {
        Neutral,
        Raised
    }

    public enum AvatarMouth
    {
        Neutral,
        Happy,
        Open
    }
}
