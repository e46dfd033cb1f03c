// Stand-in for XNA's Gamer and SignedInGamer (signed-in profiles): one local profile, signed in as PlayerIndex.One.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Gamer
    {
        public static ReadOnlyCollection<SignedInGamer> SignedInGamers { get; } =
            new ReadOnlyCollection<SignedInGamer>(new[] { new SignedInGamer(PlayerIndex.One) });
    }

    public class SignedInGamer
    {
        internal SignedInGamer(PlayerIndex playerIndex) { PlayerIndex = playerIndex; }

        public PlayerIndex PlayerIndex { get; }
    }
}
