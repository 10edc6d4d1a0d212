using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace MonsterWisp
{
    /// <summary>
    /// Implements a per-level sound - easily extended to a set of sound, like animations/entities
    /// </summary>
    class SoundFX
    {
        public TimeSpan start;
        public TimeSpan duration;
        public SoundEffect soundEffect;
        public Random random;

        /// <summary>
        /// Marks the start at the current game time and keeps the sound's length in duration.
        /// </summary>
        public void Initialize(SoundEffect soundEffect, GameTime gameTime)
        {
            start = gameTime.TotalGameTime;
            this.soundEffect = soundEffect;
            duration = soundEffect.Duration;
            random = new Random();

        }

        /// <summary>
        /// Plays the appropriate sound at the appropriate time
        /// </summary>
        /// <param name="gameTime"></param>
        public void Play(GameTime gameTime)
        {
            float variable=0f;
            // Only "treeCollision" varies in pitch. Next(-6, 7) gives -6..6, so pitch is -0.3 to
            // 0.3 in steps of 0.05.
            if (soundEffect.Name == "treeCollision")
                variable += random.Next(-6, 7) / 20f;

            // Effect volume follows the music volume.
            soundEffect.Play(MediaPlayer.Volume, variable, 0.0f);
            start = gameTime.TotalGameTime;
        } 
    }
}
