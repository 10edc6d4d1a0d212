/*
 * Event data that carries one PlayerIndex, fixed in the constructor and read through a getter-only
 * property.
 */
using System;
using Microsoft.Xna.Framework;

namespace MonsterWisp
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
