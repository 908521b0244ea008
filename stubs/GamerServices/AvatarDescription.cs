// Stand-in for XNA's avatar description: an opaque block of bytes that names how an avatar
// looks. There is no avatar service here, so a description is random bytes.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        private const int DescriptionSize = 1021;
        private static readonly Random random = new Random();

        private readonly byte[] description;

        internal AvatarDescription(byte[] description)
        {
            this.description = description;
        }

        /// <summary>
        /// False for a description that holds no avatar.
        /// </summary>
        public bool IsValid => description != null && description.Length == DescriptionSize;

        public static AvatarDescription CreateRandom()
        {
            byte[] bytes = new byte[DescriptionSize];
            lock (random)
            {
                random.NextBytes(bytes);
            }
            return new AvatarDescription(bytes);
        }

        /// <summary>
        /// Completes at once: the callback runs before this returns.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            TaskCompletionSource<AvatarDescription> source = new TaskCompletionSource<AvatarDescription>(state);
            source.SetResult(gamer.Avatar);
            callback?.Invoke(source.Task);
            return source.Task;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }
    }
}
