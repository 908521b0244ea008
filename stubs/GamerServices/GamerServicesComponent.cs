// Stand-in for XNA's sign-in service. On its first update it signs in one local gamer at
// PlayerIndex.One, as a console does for a profile already signed in when a game starts.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        private bool signedIn;

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!signedIn)
            {
                signedIn = true;
                SignedInGamer.SignIn(new SignedInGamer(PlayerIndex.One, AvatarDescription.CreateRandom()));
            }
            base.Update(gameTime);
        }
    }
}
