/*
 * Tests whether two circles overlap by comparing the squared distance between centers with the
 * squared sum of radii, which avoids a square root.
 */
namespace MonsterWisp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    class BoundingCircle
    {
        public Vector2 Center;
        public float Radius;
        public bool Collides(BoundingCircle circle)
        {
            // Less-than is strict, so circles that only touch do not collide: centers 10 apart
            // with radii 4 and 6 give 100 against 100.
            if ((Center - circle.Center).LengthSquared() < (Radius + circle.Radius) * (Radius + circle.Radius))
                return true;

            return false;
        }
    }
}
