// Stand-in for XNA's gamer types: the local gamers signed in by GamerServicesComponent.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        /// <summary>
        /// The gamers signed in on this machine, by controller.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        internal AvatarDescription Avatar { get; }

        internal Gamer(AvatarDescription avatar)
        {
            Avatar = avatar;
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        public PlayerIndex PlayerIndex { get; }

        internal SignedInGamer(PlayerIndex playerIndex, AvatarDescription avatar)
            : base(avatar)
        {
            PlayerIndex = playerIndex;
        }

        internal static void SignIn(SignedInGamer gamer)
        {
            SignedInGamers.Set(gamer);
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>
        /// The gamer signed in at that controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index] => gamers[(int)index];

        internal void Set(SignedInGamer gamer)
        {
            gamers[(int)gamer.PlayerIndex] = gamer;
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public enum LogicalGamerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public static class LogicalGamer
    {
        /// <summary>
        /// Each logical gamer plays on the controller of the same number.
        /// </summary>
        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            return (PlayerIndex)index;
        }
    }
}
