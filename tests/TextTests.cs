/*
 * Checks text measurement and drawing against placeholder glyphs. Widths come from the screen
 * manager, and the goals screen is drawn with a chosen timer before the lowest lit row of the 1280
 * by 720 back buffer is compared with the expected glyph height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonsterWisp;
using Xunit;

public class TextTests
{
    [Fact]
    public void WidthMeasuresSignsWithTheirOwnGlyphs()
    {
        GameHost.Run(game =>
        {
            // Every placeholder glyph is 64 pixels wide, the space 32.
            Assert.Equal(5 * 64, game.Manager().GetWidth("+-:><", 128));
            // The space counts as half a glyph, so 64 + 32 + 64 gives 160.
            Assert.Equal(64 + 32 + 64, game.Manager().GetWidth("a b", 128));
        });
    }

    [Fact]
    public void GoalsShrinkSmoothly()
    {
        GameHost.Run(game =>
        {
            GoalsScreen goals = new GoalsScreen(4, 6, 180);
            game.Start(PlayerIndex.One, goals);
            game.Frames(1);
            goals.Set("timer", 44);
            game.GraphicsDevice.Clear(Color.Black);
            goals.Draw(new GameTime());
            Color[] pixels = new Color[1280 * 720];
            game.GraphicsDevice.GetBackBufferData(pixels);
            int bottom = Enumerable.Range(0, 720).Last(y => Enumerable.Range(0, 1280).Any(x => pixels[y * 1280 + x].R > 128));

            // Timer 45 draws the first goal at 5.5 x FontSize; a glyph is lit down to row 120 of 128.
            float size = (int)(goals.FontSize * 5.5f);
            // The glyph's top sits 100 pixels above centre, at row 260, so a size of 64 would
            // expect row 320 and accept rows 318 to 321.
            Assert.InRange(bottom, 720 / 2 - 100 + size * 120 / 128 - 2, 720 / 2 - 100 + size * 120 / 128 + 1);
        });
    }
}
