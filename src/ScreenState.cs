using System;

namespace MonsterWisp
{
    /// <summary>
    /// Enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Only two transition states are defined: Active and Hidden.
        /// </summary>
        Active,
        Hidden,
    }
}
