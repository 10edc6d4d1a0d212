/*
 * Keeps a stack of screens and runs them each frame: Update walks from the topmost screen down,
 * giving input to at most the first active one and flagging lower screens as covered once a
 * non-popup screen is active, while Draw paints bottom up so later screens overlay earlier ones.
 * It owns shared resources: one SpriteBatch, a blank texture for fades, a bitmap font of one
 * texture per character, four music tracks and the high-score table. DrawString and GetWidth use
 * the same glyph mapping and size / 128 scale, so measured widths match drawn text. Signing out
 * clears the scores.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace MonsterWisp
{
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Created in LoadContent and handed to screens through the SpriteBatch property, so it is
        /// null before content loads.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// Stretched over the whole viewport and tinted by FadeBackBufferToBlack.
        /// </summary>
        Texture2D blankTexture;
        /// <summary>
        /// All four tracks are loaded in LoadContent; only song1 is started there, looping.
        /// </summary>
        public Song song1;
        public Song song2;
        public Song song3;
        public Song song4;
        /// <summary>
        /// Set to 4 in the constructor; this class only stores it.
        /// </summary>
        public int Song;

        public bool Effects;
        public bool EndLevelEarly;
        /// <summary>
        /// Created in Initialize; SignedInGamer_SignedOut zeroes every slot.
        /// </summary>
        public HighScores highScores;

        public StorageDevice device;
        /// <summary>
        /// When set, SignedInGamer_SignedOut removes it from Game.Components and then clears it.
        /// </summary>
        public EasyStorage.PlayerSaveDevice saveDevice;

        /// <summary>
        /// Ordered bottom to top: AddScreen appends, so the last screen is the topmost, updated
        /// first and drawn last.
        /// </summary>
        readonly List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Per-frame copy of screens that Update consumes from the end; RemoveScreen also removes
        /// from it, so a screen taken off mid-frame is not updated afterwards.
        /// </summary>
        readonly List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// One input state shared by all screens, refreshed at the start of each Update before any
        /// screen reads it.
        /// </summary>
        InputState input = new InputState();

        /// <summary>
        /// One glyph texture per supported character, filled in LoadContent from the Font assets
        /// and chosen by DrawString and GetWidth; any other character uses the space glyph.
        /// </summary>
        Texture2D zero;
        Texture2D one;
        Texture2D two;
        Texture2D three;
        Texture2D four;
        Texture2D five;
        Texture2D six;
        Texture2D seven;
        Texture2D eight;
        Texture2D nine;
        Texture2D a;
        Texture2D b;
        Texture2D c;
        Texture2D d;
        Texture2D e;
        Texture2D f;
        Texture2D g;
        Texture2D h;
        Texture2D i;
        Texture2D j;
        Texture2D k;
        Texture2D l;
        Texture2D m;
        Texture2D n;
        Texture2D o;
        Texture2D p;
        Texture2D q;
        Texture2D r;
        Texture2D s;
        Texture2D t;
        Texture2D u;
        Texture2D v;
        Texture2D w;
        Texture2D x;
        Texture2D y;
        Texture2D z;
        Texture2D comma;
        Texture2D exclamation;
        Texture2D period;
        Texture2D question;
        Texture2D quote;
        Texture2D apostrophe;
        Texture2D space;
        Texture2D plus;
        Texture2D minus;
        Texture2D colon;
        Texture2D greaterThan;
        Texture2D lessThan;
        Texture2D backslash;

        /// <summary>
        /// Set only after base.Initialize returns. Because a DrawableGameComponent's Initialize
        /// calls LoadContent, screens added before then get their content from LoadContent's loop
        /// and screens added later get it from AddScreen, so none loads twice.
        /// </summary>
        bool isInitialized;

        #endregion

        /// <summary>
        /// Sets the defaults and subscribes to sign-out before any content exists; device starts as
        /// null.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            Song = 4;
            Effects = true;
            EndLevelEarly = false;
            device = null;
            // The event is static on SignedInGamer, so a sign-out by any gamer runs the handler
            // and resets the shared scores and save device.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        public override void Initialize()
        {
            // base.Initialize triggers LoadContent, and isInitialized is still false while that
            // runs.
            base.Initialize();

            highScores = new HighScores();
            // Both arrays have Count entries, so one index addresses the score and the star count
            // of the same slot.
            for (int i = 0; i < highScores.Count; ++i)
            {
                highScores.highScores[i] = 0;
                highScores.stars[i] = 0;
            }

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            // Assets come from the game's shared ContentManager, so loading the same name again
            // returns the cached asset.
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Used only as a fill texture, stretched over the viewport when fading.
            blankTexture = content.Load<Texture2D>("blank");

            // Each glyph is drawn at a scale of size / 128, so its pixel width sets its advance; a
            // 96-pixel-wide glyph at size 32 advances 24 pixels.
            zero = content.Load<Texture2D>("Font/0");
            one = content.Load<Texture2D>("Font/1");
            two = content.Load<Texture2D>("Font/2");
            three = content.Load<Texture2D>("Font/3");
            four = content.Load<Texture2D>("Font/4");
            five = content.Load<Texture2D>("Font/5");
            six = content.Load<Texture2D>("Font/6");
            seven = content.Load<Texture2D>("Font/7");
            eight = content.Load<Texture2D>("Font/8");
            nine = content.Load<Texture2D>("Font/9");
            a = content.Load<Texture2D>("Font/A");
            b = content.Load<Texture2D>("Font/B");
            // The texture loaded here is the one DrawString draws for "/".
            backslash = content.Load<Texture2D>("Font/BackSlash");
            c = content.Load<Texture2D>("Font/C");
            colon = content.Load<Texture2D>("Font/Colon");
            comma = content.Load<Texture2D>("Font/comma");
            d = content.Load<Texture2D>("Font/D");
            e = content.Load<Texture2D>("Font/E");
            exclamation = content.Load<Texture2D>("Font/exclamationPoint");
            f = content.Load<Texture2D>("Font/F");
            g = content.Load<Texture2D>("Font/G");
            greaterThan = content.Load<Texture2D>("Font/GreaterThan");
            h = content.Load<Texture2D>("Font/H");
            i = content.Load<Texture2D>("Font/I");
            j = content.Load<Texture2D>("Font/J");
            k = content.Load<Texture2D>("Font/K");
            l = content.Load<Texture2D>("Font/L");
            lessThan = content.Load<Texture2D>("Font/LessThan");
            m = content.Load<Texture2D>("Font/M");
            minus = content.Load<Texture2D>("Font/Minus");
            n = content.Load<Texture2D>("Font/N");
            o = content.Load<Texture2D>("Font/O");
            p = content.Load<Texture2D>("Font/P");
            period = content.Load<Texture2D>("Font/Period");
            plus = content.Load<Texture2D>("Font/Plus");
            q = content.Load<Texture2D>("Font/Q");
            question = content.Load<Texture2D>("Font/QuestionMark");
            quote = content.Load<Texture2D>("Font/QuoteMarks");
            apostrophe = content.Load<Texture2D>("Font/QuoteSingle");
            r = content.Load<Texture2D>("Font/R");
            s = content.Load<Texture2D>("Font/S");
            space = content.Load<Texture2D>("Font/Space");
            t = content.Load<Texture2D>("Font/T");
            u = content.Load<Texture2D>("Font/U");
            v = content.Load<Texture2D>("Font/V");
            w = content.Load<Texture2D>("Font/W");
            x = content.Load<Texture2D>("Font/X");
            y = content.Load<Texture2D>("Font/Y");
            z = content.Load<Texture2D>("Font/Z");

            // Only song1 is played here; the other tracks are kept in public fields for other
            // code.
            song1 = content.Load<Song>("Sounds/MonsterWispTrack1");
            song2 = content.Load<Song>("Sounds/MonsterWispTrack2");
            song3 = content.Load<Song>("Sounds/MonsterWispTrack3");
            song4 = content.Load<Song>("Sounds/MonsterWispTrack4");

            // Half of full volume, set before playback starts.
            MediaPlayer.Volume = .5f;
            // If starting playback throws, the empty catch discards the exception, so loading
            // continues without music.
            try
            {
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(song1);
            }
            catch { }


            // Loads screens added before initialization, which AddScreen skipped because
            // isInitialized was still false.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Releases each screen's content; the screens themselves stay in the list.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public override void Update(GameTime gameTime)
        {
            // Reading input once here gives every screen the same snapshot for this frame.
            input.Update();
            // Walking a separate copy lets screens add or remove screens during their Update
            // without breaking the loop; screens added now are not in the copy and first update
            // next frame.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            // If the game window is not active, this starts true, so no screen gets HandleInput
            // this frame, though every screen still updates.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Ends once every screen in the copy has been visited exactly once.
            while (screensToUpdate.Count > 0)
            {
                // Taking from the end visits the topmost screen first.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Each screen receives the flags as left by the screens above it; the topmost gets
                // the starting values.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only active screens take focus or cover others; a screen in any other state
                // leaves both flags unchanged for the screens below.
                if (screen.ScreenState == ScreenState.Active)
                {
                    // Only the first active screen found while focus is free handles input, and
                    // setting the flag hides input from every screen below it.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input, gameTime);
                        otherScreenHasFocus = true;
                    }

                    // A popup leaves lower screens uncovered. For example, with a popup menu over
                    // gameplay, the menu gets the input and the gameplay screen is told it lacks
                    // focus but is not covered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // List order paints the bottom screen first. Screens must not be added or removed from
            // inside a screen's Draw, because changing a List during foreach throws.
            foreach (GameScreen screen in screens)
            {
                // Only the Hidden state is skipped; screens in every other state draw.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Resets all score slots, clears Global.SaveDevice and drops the save-device component, so
        /// the next gamer starts from empty scores; highScores must already exist, so Initialize
        /// has to have run.
        /// </summary>
        public void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            for (int i = 0; i < highScores.Count; ++i)
            {
                highScores.highScores[i] = 0;
                highScores.stars[i] = 0;
            }
            Global.SaveDevice = null;
            // The null check lets a sign-out pass when no save device was created.
            if (saveDevice != null) Game.Components.Remove(saveDevice);
            saveDevice = null;
        }

        /// <summary>
        /// Draws the text as one row of glyph textures starting at position, each scaled by size /
        /// 128 and placed right after the previous one. There is no wrapping; characters without a
        /// case below, such as newlines or accented letters, draw as the space glyph.
        /// </summary>
        public void DrawString(SpriteBatch spriteBatch, string message, Vector2 position, float size, Color color)
        {
            // Only x advances; y stays fixed for the whole string.
            float x = position.X;
            float y = position.Y;
            // Uppercasing lets lowercase input reuse the capital glyphs, since only capitals have
            // cases.
            message = message.ToUpper();
            Texture2D letter;

            for(int i = 0; i < message.Length; ++i)
            {
                // Each character is matched as a one-character string.
                switch (message.Substring(i,1))
                {
                    case "0":
                        {
                            letter = zero;
                            break;
                        }
                    case "1":
                        {
                            letter = one;
                            break;
                        }
                    case "2":
                        {
                            letter = two;
                            break;
                        }
                    case "3":
                        {
                            letter = three;
                            break;
                        }
                    case "4":
                        {
                            letter = four;
                            break;
                        }
                    case "5":
                        {
                            letter = five;
                            break;
                        }
                    case "6":
                        {
                            letter = six;
                            break;
                        }
                    case "7":
                        {
                            letter = seven;
                            break;
                        }
                    case "8":
                        {
                            letter = eight;
                            break;
                        }
                    case "9":
                        {
                            letter = nine;
                            break;
                        }
                    case "A":
                        {
                            letter = a;
                            break;
                        }
                    case "B":
                        {
                            letter = b;
                            break;
                        }
                    // "/" maps to the texture held in the backslash field.
                    case "/":
                        {
                            letter = backslash;
                            break;
                        }
                    case "C":
                        {
                            letter = c;
                            break;
                        }
                    case ",":
                        {
                            letter = comma;
                            break;
                        }
                    case "D":
                        {
                            letter = d;
                            break;
                        }
                    case "E":
                        {
                            letter = e;
                            break;
                        }
                    case "!":
                        {
                            letter = exclamation;
                            break;
                        }
                    case "F":
                        {
                            letter = f;
                            break;
                        }
                    case "G":
                        {
                            letter = g;
                            break;
                        }
                    case "H":
                        {
                            letter = h;
                            break;
                        }
                    case "I":
                        {
                            // this.i is needed because the loop counter i hides the glyph field of
                            // the same name.
                            letter = this.i;
                            break;
                        }
                    case "J":
                        {
                            letter = j;
                            break;
                        }
                    case "K":
                        {
                            letter = k;
                            break;
                        }
                    case "L":
                        {
                            letter = l;
                            break;
                        }
                    case "M":
                        {
                            letter = m;
                            break;
                        }
                    case "N":
                        {
                            letter = n;
                            break;
                        }
                    case "O":
                        {
                            letter = o;
                            break;
                        }
                    case "P":
                        {
                            letter = p;
                            break;
                        }
                    case ".":
                        {
                            letter = period;
                            break;
                        }
                    case "Q":
                        {
                            letter = q;
                            break;
                        }
                    case "?":
                        {
                            letter = question;
                            break;
                        }
                    case "\"":
                        {
                            letter = quote;
                            break;
                        }
                    case "'":
                        {
                            letter = apostrophe;
                            break;
                        }
                    case "R":
                        {
                            letter = r;
                            break;
                        }
                    case "S":
                        {
                            letter = s;
                            break;
                        }
                    case "T":
                        {
                            letter = t;
                            break;
                        }
                    case "U":
                        {
                            letter = u;
                            break;
                        }
                    case "V":
                        {
                            letter = v;
                            break;
                        }
                    case "W":
                        {
                            letter = w;
                            break;
                        }
                    case "X":
                        {
                            // this.x and this.y refer to the glyph fields, because the locals x
                            // and y hold the pen position.
                            letter = this.x;
                            break;
                        }
                    case "Y":
                        {
                            letter = this.y;
                            break;
                        }
                    case "Z":
                        {
                            letter = z;
                            break;
                        }
                    case "+":
                        {
                            letter = plus;
                            break;
                        }
                    case "-":
                        {
                            letter = minus;
                            break;
                        }
                    case ":":
                        {
                            letter = colon;
                            break;
                        }
                    case ">":
                        {
                            letter = greaterThan;
                            break;
                        }
                    case "<":
                        {
                            letter = lessThan;
                            break;
                        }
                    default:
                        {
                            // Unmatched characters still take up the space glyph's width, which
                            // keeps GetWidth in step.
                            letter = space;
                            break;
                        }
                }

                // Scaling by size / 128 turns 128 texture pixels into size screen pixels; color
                // tints the glyph.
                spriteBatch.Draw(letter, new Vector2(x, y), null, color, 0, Vector2.Zero, size / 128, SpriteEffects.None, 0);
                // Advances by the scaled width; a 64-pixel-wide glyph at size 40 moves x by 20.
                x +=  letter.Width * size / 128;
            }
            
        }

        /// <summary>
        /// Returns the pixel width of the text at the given size, with the same size / 128 scale as
        /// DrawString, so callers can center it. Characters without a glyph count as the space
        /// glyph, as DrawString draws them.
        /// </summary>
        public int GetWidth(string message, float size)
        {
            // Accumulates in float and truncates once at the end, so per-character fractions are
            // not lost.
            float x = 0;

            for (int i = 0; i < message.Length; ++i)
            {
                Texture2D letter;

                // Uppercasing keeps the lookup in line with DrawString's capital-only cases.
                message = message.ToUpper();

                // Must map characters exactly as DrawString does, or centered text will drift; a
                // case added there needs the same case here.
                switch (message.Substring(i, 1))
                {
                    case "0":
                        {
                            letter = zero;
                            break;
                        }
                    case "1":
                        {
                            letter = one;
                            break;
                        }
                    case "2":
                        {
                            letter = two;
                            break;
                        }
                    case "3":
                        {
                            letter = three;
                            break;
                        }
                    case "4":
                        {
                            letter = four;
                            break;
                        }
                    case "5":
                        {
                            letter = five;
                            break;
                        }
                    case "6":
                        {
                            letter = six;
                            break;
                        }
                    case "7":
                        {
                            letter = seven;
                            break;
                        }
                    case "8":
                        {
                            letter = eight;
                            break;
                        }
                    case "9":
                        {
                            letter = nine;
                            break;
                        }
                    case "A":
                        {
                            letter = a;
                            break;
                        }
                    case "B":
                        {
                            letter = b;
                            break;
                        }
                    case "/":
                        {
                            letter = backslash;
                            break;
                        }
                    case "C":
                        {
                            letter = c;
                            break;
                        }
                    case ",":
                        {
                            letter = comma;
                            break;
                        }
                    case "D":
                        {
                            letter = d;
                            break;
                        }
                    case "E":
                        {
                            letter = e;
                            break;
                        }
                    case "!":
                        {
                            letter = exclamation;
                            break;
                        }
                    case "F":
                        {
                            letter = f;
                            break;
                        }
                    case "G":
                        {
                            letter = g;
                            break;
                        }
                    case "H":
                        {
                            letter = h;
                            break;
                        }
                    case "I":
                        {
                            letter = this.i;
                            break;
                        }
                    case "J":
                        {
                            letter = j;
                            break;
                        }
                    case "K":
                        {
                            letter = k;
                            break;
                        }
                    case "L":
                        {
                            letter = l;
                            break;
                        }
                    case "M":
                        {
                            letter = m;
                            break;
                        }
                    case "N":
                        {
                            letter = n;
                            break;
                        }
                    case "O":
                        {
                            letter = o;
                            break;
                        }
                    case "P":
                        {
                            letter = p;
                            break;
                        }
                    case ".":
                        {
                            letter = period;
                            break;
                        }
                    case "Q":
                        {
                            letter = q;
                            break;
                        }
                    case "?":
                        {
                            letter = question;
                            break;
                        }
                    case "\"":
                        {
                            letter = quote;
                            break;
                        }
                    case "'":
                        {
                            letter = apostrophe;
                            break;
                        }
                    case "R":
                        {
                            letter = r;
                            break;
                        }
                    case "S":
                        {
                            letter = s;
                            break;
                        }
                    case "T":
                        {
                            letter = t;
                            break;
                        }
                    case "U":
                        {
                            letter = u;
                            break;
                        }
                    case "V":
                        {
                            letter = v;
                            break;
                        }
                    case "W":
                        {
                            letter = w;
                            break;
                        }
                    case "X":
                        {
                            letter = this.x;
                            break;
                        }
                    // No local y exists in this method, so plain y is the glyph field.
                    case "Y":
                        {
                            letter = y;
                            break;
                        }
                    case "Z":
                        {
                            letter = z;
                            break;
                        }
                    case "+":
                        {
                            letter = plus;
                            break;
                        }
                    case "-":
                        {
                            letter = minus;
                            break;
                        }
                    case ":":
                        {
                            letter = colon;
                            break;
                        }
                    case ">":
                        {
                            letter = greaterThan;
                            break;
                        }
                    case "<":
                        {
                            letter = lessThan;
                            break;
                        }
                    default:
                        {
                            letter = space;
                            break;
                        }
                }

                // Same scale as DrawString's advance, written as Width / 128f * size; for example,
                // widths 100 and 60 at size 32 add 25 and 15, for 40.
                x += letter.Width / 128f * size;
                
            }

            // The cast truncates, so 40.9 becomes 40 and a line centered with it can be off by
            // under a pixel.
            return (int) x;
        }

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Stored on the screen before its content loads; how a null value is treated is up to
            // the screen.
            screen.ControllingPlayer = controllingPlayer;
            // Back-reference through which the screen reaches the shared batch, DrawString and the
            // other screens.
            screen.ScreenManager = this;
            // Clears the flag in case the same screen object is added again after it has exited.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // Before initialization, loading waits for the loop in LoadContent instead.
                screen.LoadContent();
            }

            // Appending puts the new screen on top, so it is updated first and drawn last.
            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                // Unloads only when the content could have been loaded.
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropping it from the pending update list stops Update from visiting a screen
            // removed mid-frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            // Covers the whole viewport, whichever screen calls it.
            Viewport viewport = GraphicsDevice.Viewport;

            // Runs its own Begin and End, so callers must call it outside their own Begin/End on
            // the shared batch, since SpriteBatch rejects a nested Begin.
            spriteBatch.Begin();
            

            // Multiplying a color by alpha scales all four channels, giving a premultiplied dark
            // overlay; alpha 2/3 gives an opacity of about 170 of 255, and alpha 1 gives an opaque
            // fill.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(2, 13, 5) * alpha);

            spriteBatch.End();
        }

        #endregion
    }
}
