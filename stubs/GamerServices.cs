// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox sign-in and purchase), which no
// served package holds. Signing in gives a local profile on PlayerIndex.One at once; no guide is
// ever shown; the game always runs as a trial.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// No guide is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Starts true, so the game is unpaid; nothing in the game sets it, only a test may.
        /// </summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// Signs a local profile in on PlayerIndex.One at once.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Gamer.SignedInGamers.SignIn(new SignedInGamer(PlayerIndex.One));
        }
    }

    public abstract class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public readonly PlayerIndex PlayerIndex;

        public SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// The profile leaves; the stand-in never calls this by itself.
        /// </summary>
        public void SignOut()
        {
            SignedInGamers.SignOut(PlayerIndex);
            if (SignedOut != null)
                SignedOut(this, new SignedOutEventArgs(this));
        }
    }

    /// <summary>
    /// The signed-in gamer on each of the four controllers, or null.
    /// </summary>
    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        internal void SignIn(SignedInGamer gamer)
        {
            gamers[(int)gamer.PlayerIndex] = gamer;
        }

        internal void SignOut(PlayerIndex index)
        {
            gamers[(int)index] = null;
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public readonly SignedInGamer Gamer;

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }
}
