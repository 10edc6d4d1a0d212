/*
 * Runs one level of a game in which the player leads wisps back to a home point. LoadContent loads
 * every sprite and sound once, then LoadLevel reads a packed digit string for the time limit, the
 * wisp targets and the start point, and MazeCreate turns the rest of that string into rocks,
 * trees, flowers, wisps, butterflies, bugs and traps. Each frame, Update advances the animation
 * clocks and creature drift. HandleInput then moves the player, extends the trail the chain of
 * wisps walks along, and resolves pickups, colour mixing, drops, snatches, trap bites and arrivals
 * home, finishing with LevelEnds to decide a win or a loss. The follower Direction value is state
 * shared by all of these: positive values are chain slots, zero means resting, and negative codes
 * name the creature carrying the wisp, while Draw renders everything relative to the player
 * through ScaleVector.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace MonsterWisp
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created on the first LoadContent and owned by this screen; UnloadContent releases
        /// everything loaded through it, including the level backgrounds and layout strings that
        /// LoadLevel loads later through the same manager.
        /// </summary>
        ContentManager content;
        Texture2D leaves;
        /// <summary>
        /// Four background tiles laid out as a 2x2 grid whose top-left corner is world (0, 0); Draw
        /// places tiles 1 to 3 using the width and height of tile 0, and the zoom-out limit in
        /// HandleInput uses the heights of tiles 0 and 2.
        /// </summary>
        Texture2D[] background;

        Texture2D[] treeTextures;

        /// <summary>
        /// Multiplies the left thumbstick vector; the -1 on Y turns the stick's up-is-positive axis
        /// into screen coordinates, where Y grows downward.
        /// </summary>
        Vector2 playerMovement;
        /// <summary>
        /// Units moved per HandleInput call, used both for the stick at full tilt and for each held
        /// D-pad direction or arrow key, so holding right on both moves 16 units in X.
        /// </summary>
        float playerSpeed;
        /// <summary>
        /// Holds the raw level string, then is cut down in LoadLevel to the part after the header
        /// and start point before being handed to MazeCreate.
        /// </summary>
        string currentLevel;

        /// <summary>
        /// Its Boundary is the collision circle, shrunk by 10 on load, and Boundary2 is a wide
        /// sensing circle, grown by 200, that bugs react to.
        /// </summary>
        CircleObject player;
        /// <summary>
        /// Selection ring for the chain: isActive holds the selected slot number, 0 meaning none,
        /// and Frame alternates between 0 and 1 every 250 ms.
        /// </summary>
        CircleObject wispSelect;
        List<CircleObject> rocks;
        List<CircleObject> trees;
        /// <summary>
        /// Wisps lying on the map, either from the level file or dropped by the player; they bob
        /// around their Destination until they are picked up or reach home and are removed.
        /// </summary>
        List<CircleObject> rescuees;
        /// <summary>
        /// Wisps taken off the map. Direction is a code: 1 to 6 is the slot in the chain behind the
        /// player, -(k + 1) means butterfly k is carrying it and -(k + 100) means bug k is.
        /// Removing a slot or a creature shifts these codes so they keep matching list positions.
        /// </summary>
        List<CircleObject> followers;
        List<CircleObject> butterflies;
        List<CircleObject> bugs;
        /// <summary>
        /// Goal point at the level start position; its Boundary is grown by 10, and Frame 1 to 4
        /// plays a ripple after a wisp arrives.
        /// </summary>
        CircleObject home;
        /// <summary>
        /// Water spout drawn at home; isActive marks a spout in progress, Direction 0 to 3 picks
        /// one of four 14-frame sprite runs, and Frame indexes within that run.
        /// </summary>
        CircleObject homeSpray;
        /// <summary>
        /// Each trap stays within 150 units of its Destination, which is also where its vine is
        /// drawn from. Boundary, radius 200, senses the head of the chain, and Boundary2, radius 88
        /// and recentred 34 units below the trap, is the mouth that eats wisps.
        /// </summary>
        List<CircleObject> wispTraps;
        /// <summary>
        /// Each flower entry in the level produces four Flower objects sharing one flowerNumber,
        /// and opening, recolouring and closing are applied to all four together.
        /// </summary>
        List<Flower> flowers;

        Texture2D[] wispSelectTextures;
        Texture2D[] homeTextures;
        Texture2D[] rockTextures;
        Texture2D[] flowerTextures;
        Texture2D[] wispTextures;
        Texture2D[] butterflyTextures;
        Texture2D[] bugTextures;
        Texture2D[] playerTextures;
        Texture2D[] homeSprayTextures;
        Texture2D[] wispTrapTextures;
        /// <summary>
        /// Five spore frames drawn over closed flowers whose Frame is between 3 and 7.
        /// </summary>
        Texture2D[] sporeTextures;
        Texture2D wispTrapVineTexture;
        Texture2D tipBugs;
        Texture2D tipButterflys;
        Texture2D tipMission;
        Texture2D tipVines;
        Texture2D tipWisps;
        Texture2D tipDrop;
        Texture2D tipEnd;

        SoundEffect treeCollision;
        SoundEffect vineOpen;
        SoundEffect wispCollect;
        SoundEffect wispSnatch;
        SoundEffect wispTrapEat;
        SoundEffect wispHome;
        SoundEffect levelWin;

        Random random;

        /// <summary>
        /// Player positions appended whenever the player moves, starting with the start point. The
        /// entry 14 from the end is where the first chain wisp stands, so butterflies, bugs and
        /// traps aim there, and later slots sit further back on the same list.
        /// </summary>
        List<Vector2> playerTrail;

        /// <summary>
        /// Millisecond accumulators for separate animation clocks; each is reset to 0 in Update
        /// once it passes its threshold: 250 for sprite frames, 100 for the spout, 200 for the home
        /// ripple and 1000 for traps.
        /// </summary>
        int frameElapsedTime;
        int sprayElapsedTime;
        int rippleElapsedTime;
        int trapElapsedTime;
        /// <summary>
        /// Drives the bobbing of resting wisps and is wrapped to 0 after 8000 ms, the longer of the
        /// two bob periods.
        /// </summary>
        int bobElapsedTime;
        /// <summary>
        /// World-to-screen zoom used by ScaleVector and every Draw call; HandleInput keeps it
        /// between 1.25 and half the scale at which background tiles 0 and 2 stacked would fill the
        /// viewport height.
        /// </summary>
        float scale;
        /// <summary>
        /// Chooses the level assets loaded in LoadLevel; level 1 also shows the one-time tip boxes,
        /// and the pause and score screens receive this number.
        /// </summary>
        public int level;
        bool mixButtonPressed;
        Texture2D WispIndicator;
        Texture2D WispIndicatorFill;

        /// <summary>
        /// Wisps delivered home this level, compared with minWisps and allWisps in LevelEnds and
        /// shown in the HUD.
        /// </summary>
        int wispsRescued;
        /// <summary>
        /// Play time for this level; it only grows in Update while the screen is active, so pauses
        /// do not count, and LoadLevel resets it.
        /// </summary>
        TimeSpan time;
        /// <summary>
        /// Seconds, from the first three header digits; the timer turns red past this, but the
        /// level only runs out at timeLimit + 30 seconds.
        /// </summary>
        int timeLimit;
        /// <summary>
        /// Whole seconds of play at the moment wispsRescued first reached minWisps, passed to the
        /// score screen; 0 means not reached yet.
        /// </summary>
        int timeMinWisps;
        /// <summary>
        /// Two-digit counts from the header: minWisps is the number needed to win, and reaching
        /// allWisps wins at once.
        /// </summary>
        int minWisps;
        int allWisps;

        /// <summary>
        /// Sounds still counted as playing; SoundEffectManager prunes and checks it so only one
        /// copy of each sound name plays at a time, and LevelEnds holds off exiting while the win
        /// sound is listed here.
        /// </summary>
        List<SoundFX> SoundEffects;
        /// <summary>
        /// Keys of the tip boxes already shown, plus "goals"; cleared in LoadLevel, so each is
        /// shown at most once per level.
        /// </summary>
        List<string> TipBoxes;

        /// <summary>
        /// True while some wisp is still sliding into home during this HandleInput call; it blocks
        /// colour mixing and holds off every win and loss check in LevelEnds.
        /// </summary>
        bool WispGoingHome;
        /// <summary>
        /// Set when the level is won or ended early; LevelEnds turns it into IsExiting once the win
        /// sound is no longer listed.
        /// </summary>
        bool ShouldExit;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(int level)
        {
            // Only allocation and defaults happen here; textures, sounds and level objects are
            // filled in later by LoadContent and LoadLevel, which need the ScreenManager.
            player = new CircleObject();
            wispSelect = new CircleObject();

            playerMovement = new Vector2(1, -1);
            playerSpeed = 8.0f;

            random = new Random();

            playerTrail = new List<Vector2>();

            rocks = new List<CircleObject>();
            trees = new List<CircleObject>();
            rescuees = new List<CircleObject>();
            followers = new List<CircleObject>();
            butterflies = new List<CircleObject>();
            bugs = new List<CircleObject>();
            flowers = new List<Flower>();

            // Array sizes match the number of frames LoadContent assigns, and Draw and MazeCreate
            // index them by fixed offsets, so a size has to change together with those loads.
            wispTextures = new Texture2D[1];
            butterflyTextures = new Texture2D[16];
            bugTextures = new Texture2D[33];
            playerTextures = new Texture2D[4];
            rockTextures = new Texture2D[5];
            treeTextures = new Texture2D[3];
            flowerTextures = new Texture2D[9];
            homeTextures = new Texture2D[5];
            // 56 is four spout directions times 14 frames, indexed as Direction * 14 + Frame in
            // Draw.
            homeSprayTextures = new Texture2D[56];
            // 11 trap frames: one neutral, two opening and eight chewing.
            wispTrapTextures = new Texture2D[11];

            wispSelectTextures = new Texture2D[2];

            background = new Texture2D[4];
            sporeTextures = new Texture2D[5];

            home = new CircleObject();
            homeSpray = new CircleObject();

            wispTraps = new List<CircleObject>();

            scale = 1f;

            this.level = level;

            mixButtonPressed = false;

            SoundEffects = new List<SoundFX>();

            TipBoxes = new List<string>();

            ShouldExit = false;
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only once and reused if LoadContent runs again, so repeated
            // loads come from the same instance.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Ring and fill drawn around the player while a chain wisp is selected, the ring
            // tinted with that wisp's colour.
            WispIndicator = content.Load<Texture2D>("ActiveWispRing");
            WispIndicatorFill = content.Load<Texture2D>("ActiveWispFill");
            
            playerTextures[0] = content.Load<Texture2D>("Player/Player1");
            playerTextures[1] = content.Load<Texture2D>("Player/Player2");
            playerTextures[2] = content.Load<Texture2D>("Player/Player3");
            playerTextures[3] = content.Load<Texture2D>("Player/Player4");

            rockTextures[0] = content.Load<Texture2D>("Rocks/Rock1");
            rockTextures[1] = content.Load<Texture2D>("Rocks/Rock2");
            rockTextures[2] = content.Load<Texture2D>("Rocks/Rock3");
            rockTextures[3] = content.Load<Texture2D>("Rocks/Rock4");
            rockTextures[4] = content.Load<Texture2D>("Rocks/Rock5");

            // Flower frames 0 to 8; frame 8 loads the same asset as frame 6, and frames 3 to 7 are
            // the ones that get spores drawn on them.
            flowerTextures[0] = content.Load<Texture2D>("FlowerWhite/FlowerWhite1");
            flowerTextures[1] = content.Load<Texture2D>("FlowerWhite/FlowerWhite2");
            flowerTextures[2] = content.Load<Texture2D>("FlowerWhite/FlowerWhite3");
            flowerTextures[3] = content.Load<Texture2D>("FlowerWhite/FlowerWhite4");
            flowerTextures[4] = content.Load<Texture2D>("FlowerWhite/FlowerWhite5");
            flowerTextures[5] = content.Load<Texture2D>("FlowerWhite/FlowerWhite6");
            flowerTextures[6] = content.Load<Texture2D>("FlowerWhite/FlowerWhite7");
            flowerTextures[7] = content.Load<Texture2D>("FlowerWhite/FlowerWhite8");
            flowerTextures[8] = content.Load<Texture2D>("FlowerWhite/FlowerWhite7");

            wispTextures[0] = content.Load<Texture2D>("RescueWisp");

            // Each butterfly colour takes four consecutive slots in the order plain, wings down,
            // plain, wings up, so cycling Frame 0 to 3 flaps the wings; MazeCreate copies the
            // block starting at colour * 4.
            butterflyTextures[0] = content.Load<Texture2D>("Butterflies/ButterFlyBlue");
            butterflyTextures[1] = content.Load<Texture2D>("Butterflies/ButterFlyBlueWingsDown");
            butterflyTextures[2] = content.Load<Texture2D>("Butterflies/ButterFlyBlue");
            butterflyTextures[3] = content.Load<Texture2D>("Butterflies/ButterFlyBlueWingsUp");

            butterflyTextures[4] = content.Load<Texture2D>("Butterflies/ButterFlyGold");
            butterflyTextures[5] = content.Load<Texture2D>("Butterflies/ButterFlyGoldWingsDown");
            butterflyTextures[6] = content.Load<Texture2D>("Butterflies/ButterFlyGold");
            butterflyTextures[7] = content.Load<Texture2D>("Butterflies/ButterFlyGoldWingsUp");

            butterflyTextures[8] = content.Load<Texture2D>("Butterflies/ButterFlyGreen");
            butterflyTextures[9] = content.Load<Texture2D>("Butterflies/ButterFlyGreenWingsDown");
            butterflyTextures[10] = content.Load<Texture2D>("Butterflies/ButterFlyGreen");
            butterflyTextures[11] = content.Load<Texture2D>("Butterflies/ButterFlyGreenWingsUp");

            butterflyTextures[12] = content.Load<Texture2D>("Butterflies/ButterFlyPink");
            butterflyTextures[13] = content.Load<Texture2D>("Butterflies/ButterFlyPinkWingsDown");
            butterflyTextures[14] = content.Load<Texture2D>("Butterflies/ButterFlyPink");
            butterflyTextures[15] = content.Load<Texture2D>("Butterflies/ButterFlyPinkWingsUp");

            // Each bug colour takes 11 slots: 0 to 7 standing, with some assets repeated, and 8 to
            // 10 walking. MazeCreate copies the block starting at colour * 11, which Update's
            // frame cycling relies on.
            bugTextures[0] = content.Load<Texture2D>("Bugs/BugBlueStand1");
            bugTextures[1] = content.Load<Texture2D>("Bugs/BugBlueStand2");
            bugTextures[2] = content.Load<Texture2D>("Bugs/BugBlueStand3");
            bugTextures[3] = content.Load<Texture2D>("Bugs/BugBlueStand2");
            bugTextures[4] = content.Load<Texture2D>("Bugs/BugBlueStand1");
            bugTextures[5] = content.Load<Texture2D>("Bugs/BugBlueStand6");
            bugTextures[6] = content.Load<Texture2D>("Bugs/BugBlueStand1");
            bugTextures[7] = content.Load<Texture2D>("Bugs/BugBlueStand8");
            bugTextures[8] = content.Load<Texture2D>("Bugs/BugBlueWalk1");
            bugTextures[9] = content.Load<Texture2D>("Bugs/BugBlueWalk2");
            bugTextures[10] = content.Load<Texture2D>("Bugs/BugBlueWalk3");

            bugTextures[11] = content.Load<Texture2D>("Bugs/BugRedStand1");
            bugTextures[12] = content.Load<Texture2D>("Bugs/BugRedStand2");
            bugTextures[13] = content.Load<Texture2D>("Bugs/BugRedStand3");
            bugTextures[14] = content.Load<Texture2D>("Bugs/BugRedStand2");
            bugTextures[15] = content.Load<Texture2D>("Bugs/BugRedStand1");
            bugTextures[16] = content.Load<Texture2D>("Bugs/BugRedStand6");
            bugTextures[17] = content.Load<Texture2D>("Bugs/BugRedStand1");
            bugTextures[18] = content.Load<Texture2D>("Bugs/BugRedStand8");
            bugTextures[19] = content.Load<Texture2D>("Bugs/BugRedWalk1");
            bugTextures[20] = content.Load<Texture2D>("Bugs/BugRedWalk2");
            bugTextures[21] = content.Load<Texture2D>("Bugs/BugRedWalk3");

            bugTextures[22] = content.Load<Texture2D>("Bugs/BugTanStand1");
            bugTextures[23] = content.Load<Texture2D>("Bugs/BugTanStand2");
            bugTextures[24] = content.Load<Texture2D>("Bugs/BugTanStand3");
            bugTextures[25] = content.Load<Texture2D>("Bugs/BugTanStand2");
            bugTextures[26] = content.Load<Texture2D>("Bugs/BugTanStand1");
            bugTextures[27] = content.Load<Texture2D>("Bugs/BugTanStand6");
            bugTextures[28] = content.Load<Texture2D>("Bugs/BugTanStand1");
            bugTextures[29] = content.Load<Texture2D>("Bugs/BugTanStand8");
            bugTextures[30] = content.Load<Texture2D>("Bugs/BugTanWalk");
            bugTextures[31] = content.Load<Texture2D>("Bugs/BugTanWalk1");
            bugTextures[32] = content.Load<Texture2D>("Bugs/BugTanWalk3");

            // Frame 0 is the still pool and frames 1 to 4 the ripple played after a wisp arrives.
            homeTextures[0] = content.Load<Texture2D>("Home/HomeBlue");
            homeTextures[1] = content.Load<Texture2D>("Home/HomeBlueRipple1");
            homeTextures[2] = content.Load<Texture2D>("Home/HomeBlueRipple2");
            homeTextures[3] = content.Load<Texture2D>("Home/HomeBlueRipple3");
            homeTextures[4] = content.Load<Texture2D>("Home/HomeBlueRipple4");

            // Four blocks of 14 from the B2T, L2R, R2L and T2B folders, in that order, matching
            // homeSpray.Direction 0 to 3.
            homeSprayTextures[0] = content.Load<Texture2D>("Home/B2T/WaterSpout1BtoT");
            homeSprayTextures[1] = content.Load<Texture2D>("Home/B2T/WaterSpout2BtoT");
            homeSprayTextures[2] = content.Load<Texture2D>("Home/B2T/WaterSpout3BtoT");
            homeSprayTextures[3] = content.Load<Texture2D>("Home/B2T/WaterSpout4BtoT");
            homeSprayTextures[4] = content.Load<Texture2D>("Home/B2T/WaterSpout5BtoT");
            homeSprayTextures[5] = content.Load<Texture2D>("Home/B2T/WaterSpout6BtoT");
            homeSprayTextures[6] = content.Load<Texture2D>("Home/B2T/WaterSpout7BtoT");
            homeSprayTextures[7] = content.Load<Texture2D>("Home/B2T/WaterSpout8BtoT");
            homeSprayTextures[8] = content.Load<Texture2D>("Home/B2T/WaterSpout9BtoT");
            homeSprayTextures[9] = content.Load<Texture2D>("Home/B2T/WaterSpout10BtoT");
            homeSprayTextures[10] = content.Load<Texture2D>("Home/B2T/WaterSpout11BtoT");
            homeSprayTextures[11] = content.Load<Texture2D>("Home/B2T/WaterSpout12BtoT");
            homeSprayTextures[12] = content.Load<Texture2D>("Home/B2T/WaterSpout13BtoT");
            homeSprayTextures[13] = content.Load<Texture2D>("Home/B2T/WaterSpout14BtoT");

            homeSprayTextures[14] = content.Load<Texture2D>("Home/L2R/WaterSpout1");
            homeSprayTextures[15] = content.Load<Texture2D>("Home/L2R/WaterSpout2");
            homeSprayTextures[16] = content.Load<Texture2D>("Home/L2R/WaterSpout3");
            homeSprayTextures[17] = content.Load<Texture2D>("Home/L2R/WaterSpout4");
            homeSprayTextures[18] = content.Load<Texture2D>("Home/L2R/WaterSpout5");
            homeSprayTextures[19] = content.Load<Texture2D>("Home/L2R/WaterSpout6");
            homeSprayTextures[20] = content.Load<Texture2D>("Home/L2R/WaterSpout7");
            homeSprayTextures[21] = content.Load<Texture2D>("Home/L2R/WaterSpout8");
            homeSprayTextures[22] = content.Load<Texture2D>("Home/L2R/WaterSpout9");
            homeSprayTextures[23] = content.Load<Texture2D>("Home/L2R/WaterSpout10");
            homeSprayTextures[24] = content.Load<Texture2D>("Home/L2R/WaterSpout11");
            homeSprayTextures[25] = content.Load<Texture2D>("Home/L2R/WaterSpout12");
            homeSprayTextures[26] = content.Load<Texture2D>("Home/L2R/WaterSpout13");
            homeSprayTextures[27] = content.Load<Texture2D>("Home/L2R/WaterSpout14");

            homeSprayTextures[28] = content.Load<Texture2D>("Home/R2L/WaterSpout1RtoL");
            homeSprayTextures[29] = content.Load<Texture2D>("Home/R2L/WaterSpout2RtoL");
            homeSprayTextures[30] = content.Load<Texture2D>("Home/R2L/WaterSpout3RtoL");
            homeSprayTextures[31] = content.Load<Texture2D>("Home/R2L/WaterSpout4RtoL");
            homeSprayTextures[32] = content.Load<Texture2D>("Home/R2L/WaterSpout5RtoL");
            homeSprayTextures[33] = content.Load<Texture2D>("Home/R2L/WaterSpout6RtoL");
            homeSprayTextures[34] = content.Load<Texture2D>("Home/R2L/WaterSpout7RtoL");
            homeSprayTextures[35] = content.Load<Texture2D>("Home/R2L/WaterSpout8RtoL");
            homeSprayTextures[36] = content.Load<Texture2D>("Home/R2L/WaterSpout9RtoL");
            homeSprayTextures[37] = content.Load<Texture2D>("Home/R2L/WaterSpout10RtoL");
            homeSprayTextures[38] = content.Load<Texture2D>("Home/R2L/WaterSpout11RtoL");
            homeSprayTextures[39] = content.Load<Texture2D>("Home/R2L/WaterSpout12RtoL");
            homeSprayTextures[40] = content.Load<Texture2D>("Home/R2L/WaterSpout13RtoL");
            homeSprayTextures[41] = content.Load<Texture2D>("Home/R2L/WaterSpout14RtoL");

            homeSprayTextures[42] = content.Load<Texture2D>("Home/T2B/WaterSpout1TtoB");
            homeSprayTextures[43] = content.Load<Texture2D>("Home/T2B/WaterSpout2TtoB");
            homeSprayTextures[44] = content.Load<Texture2D>("Home/T2B/WaterSpout3TtoB");
            homeSprayTextures[45] = content.Load<Texture2D>("Home/T2B/WaterSpout4TtoB");
            homeSprayTextures[46] = content.Load<Texture2D>("Home/T2B/WaterSpout5TtoB");
            homeSprayTextures[47] = content.Load<Texture2D>("Home/T2B/WaterSpout6TtoB");
            homeSprayTextures[48] = content.Load<Texture2D>("Home/T2B/WaterSpout7TtoB");
            homeSprayTextures[49] = content.Load<Texture2D>("Home/T2B/WaterSpout8TtoB");
            homeSprayTextures[50] = content.Load<Texture2D>("Home/T2B/WaterSpout9TtoB");
            homeSprayTextures[51] = content.Load<Texture2D>("Home/T2B/WaterSpout10TtoB");
            homeSprayTextures[52] = content.Load<Texture2D>("Home/T2B/WaterSpout11TtoB");
            homeSprayTextures[53] = content.Load<Texture2D>("Home/T2B/WaterSpout12TtoB");
            homeSprayTextures[54] = content.Load<Texture2D>("Home/T2B/WaterSpout13TtoB");
            homeSprayTextures[55] = content.Load<Texture2D>("Home/T2B/WaterSpout14TtoB");

            // Frame 0 is neutral, 1 and 2 opening, and 3 to 10 two passes of the chew animation;
            // Update steps through 3 to 10 once a second and wraps to 0 at 11.
            wispTrapTextures[0] = content.Load<Texture2D>("WispTrap/FlyTrapNeutral");
            wispTrapTextures[1] = content.Load<Texture2D>("WispTrap/FlyTrapOpen1");
            wispTrapTextures[2] = content.Load<Texture2D>("WispTrap/FlyTrapOpen2");
            wispTrapTextures[3] = content.Load<Texture2D>("WispTrap/FlyTrapChew1");
            wispTrapTextures[4] = content.Load<Texture2D>("WispTrap/FlyTrapChew2");
            wispTrapTextures[5] = content.Load<Texture2D>("WispTrap/FlyTrapChew3");
            wispTrapTextures[6] = content.Load<Texture2D>("WispTrap/FlyTrapChew4");
            wispTrapTextures[7] = content.Load<Texture2D>("WispTrap/FlyTrapChew1");
            wispTrapTextures[8] = content.Load<Texture2D>("WispTrap/FlyTrapChew2");
            wispTrapTextures[9] = content.Load<Texture2D>("WispTrap/FlyTrapChew3");
            wispTrapTextures[10] = content.Load<Texture2D>("WispTrap/FlyTrapChew4");

            // Drawn as sporeTextures[F.Frame - 3] for flower frames 3 to 7.
            sporeTextures[0] = content.Load<Texture2D>("FlowerWhite/SporesFrame1");
            sporeTextures[1] = content.Load<Texture2D>("FlowerWhite/SporesFrame2");
            sporeTextures[2] = content.Load<Texture2D>("FlowerWhite/SporesFrame3");
            sporeTextures[3] = content.Load<Texture2D>("FlowerWhite/SporesFrame4");
            sporeTextures[4] = content.Load<Texture2D>("FlowerWhite/SporesFrame5");

            wispTrapVineTexture = content.Load<Texture2D>("WispTrap/WispTrapVine");

            // Two frames that Update alternates every 250 ms to make the selection ring pulse.
            wispSelectTextures[0] = content.Load<Texture2D>("WispSelect1");
            wispSelectTextures[1] = content.Load<Texture2D>("WispSelect2");

            treeTextures[0] = content.Load<Texture2D>("Trees/tree1");
            treeTextures[1] = content.Load<Texture2D>("Trees/tree2");
            treeTextures[2] = content.Load<Texture2D>("Trees/tree3");

            // Drawn under every rock before the rocks themselves.
            leaves = content.Load<Texture2D>("LeavesUnderRock");

            // Each sound gets a Name because SoundEffectManager compares names to avoid
            // overlapping copies, and LevelEnds looks for "levelWin" by name.
            treeCollision = content.Load<SoundEffect>("Sounds/TreeCollision");
            treeCollision.Name = "treeCollision";
            vineOpen = content.Load<SoundEffect>("Sounds/VineOpen");
            vineOpen.Name = "vineOpen";
            wispCollect = content.Load<SoundEffect>("Sounds/WispCollect");
            wispCollect.Name = "wispCollect";
            wispSnatch = content.Load<SoundEffect>("Sounds/WispSnatch");
            wispSnatch.Name = "wispSnatch";
            wispTrapEat = content.Load<SoundEffect>("Sounds/WispTrapEat");
            wispTrapEat.Name = "wispTrapEat";
            wispHome = content.Load<SoundEffect>("Sounds/WispHome");
            wispHome.Name = "wispHome";
            levelWin = content.Load<SoundEffect>("Sounds/Win");
            levelWin.Name = "levelWin";

            // Tip textures for level 1; HandleInput stamps each with a key name at the moment it
            // is shown and records that key in TipBoxes.
            tipBugs = content.Load<Texture2D>("TipBoxes/TextBoxBugs");
            tipButterflys = content.Load<Texture2D>("TipBoxes/TextBoxButterflys");
            tipMission = content.Load<Texture2D>("TipBoxes/TextBoxMission");
            tipVines = content.Load<Texture2D>("TipBoxes/TextBoxVines");
            tipWisps = content.Load<Texture2D>("TipBoxes/TextBoxWisps");
            tipDrop = content.Load<Texture2D>("TipBoxes/TextBoxDropWisp");
            tipEnd = content.Load<Texture2D>("TipBoxes/TextBoxEnd");

            // Computed only while FontSize is still 0: the floor of the title-safe height divided
            // by 14, so a 700-pixel safe area gives 50.
            if (FontSize == 0)
                FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 14f);

            // Level loading comes last because it picks textures out of the arrays filled above.
            LoadLevel(level);

        }
        /// <summary>
        /// Resets per-level state and builds the level from a string asset. The string starts with
        /// a seven-digit header (three digits for timeLimit, two for minWisps, two for allWisps)
        /// and eight digits for the start point; the rest goes to MazeCreate. For example 1200508
        /// followed by 05120384 gives a 120 second limit, 5 wisps needed, 8 in total and a start at
        /// (512, 384).
        /// </summary>
        private void LoadLevel(int Level)
        {
            // Clearing every counter and list first lets the same screen load another level
            // without leftovers from the last one.
            time = TimeSpan.Zero;
            wispsRescued = 0;

            rocks.Clear();
            trees.Clear();
            rescuees.Clear();
            followers.Clear();
            butterflies.Clear();
            bugs.Clear();
            flowers.Clear();
            wispTraps.Clear();

            playerTrail.Clear();

            TipBoxes.Clear();

            // Each level starts at full zoom.
            scale = 1.0f;

            // Background for maze layout "Level#"
            string basename = string.Format("Levels/Level{0}", Level);

            // If any of the four tiles for this level fails to load, all four fall back to level
            // 1's tiles, so the 2x2 grid never mixes tiles from two levels.
            try
            {
                background[0] = content.Load<Texture2D>(basename + "B1");
                background[1] = content.Load<Texture2D>(basename + "B2");
                background[2] = content.Load<Texture2D>(basename + "B3");
                background[3] = content.Load<Texture2D>(basename + "B4");
            }
            catch
            {
                background[0] = content.Load<Texture2D>("Levels/Level1B1");
                background[1] = content.Load<Texture2D>("Levels/Level1B2");
                background[2] = content.Load<Texture2D>("Levels/Level1B3");
                background[3] = content.Load<Texture2D>("Levels/Level1B4");
            }

            // Maze layout "Level#"
            try
            {
                // A missing layout falls back to level 1's layout; this is decided separately from
                // the backgrounds above.
                currentLevel = content.Load<string>(basename);

            }
            catch
            {
                currentLevel = content.Load<string>("Levels/Level1");
            }

            // Cleared so LevelEnds and the score screen see the minimum as not yet reached.
            timeMinWisps = 0;
            // The header fields must be digits; Convert throws on anything else, and nothing here
            // catches it.
            timeLimit = Convert.ToInt16(currentLevel.Substring(0, 3));
            minWisps = Convert.ToInt16(currentLevel.Substring(3, 2));
            allWisps = Convert.ToInt16(currentLevel.Substring(5, 2));
            // Each Substring call drops the part just read, so the following offsets start again
            // at 0.
            currentLevel = currentLevel.Substring(7);

            Vector2 Start = new Vector2();
            Start.X = Convert.ToSingle(currentLevel.Substring(0, 4));
            Start.Y = Convert.ToSingle(currentLevel.Substring(4, 4));
            currentLevel = currentLevel.Substring(8);

            // Home, spout, player and selection ring all start at the same point; the home and
            // player circles are then adjusted from the radius Initialize gave them.
            home.Initialize(homeTextures, Start, Color.White);
            home.Boundary.Radius += 10;
            homeSpray.Initialize(homeSprayTextures, Start, Color.White);
            player.Initialize(playerTextures, Start, Color.White);
            player.Boundary.Radius -= 10;
            player.Boundary2.Radius += 200;
            wispSelect.Initialize(wispSelectTextures, Start, Color.White);

            // Seeding the trail with the start point means lookups such as Count - 14 clamp to a
            // real position before the player has moved at all.
            playerTrail.Add(player.Position);

            MazeCreate(currentLevel);

            try
            {
                // Only when ScreenManager.Song is 4 a random track is started on repeat;
                // random.Next(0, 4) gives 0 to 3, and 0 keeps song1. Errors from the media player
                // are swallowed so the level still starts.
                if (ScreenManager.Song == 4)
                {
                    MediaPlayer.Stop();
                    MediaPlayer.IsRepeating = true;
                    int song = random.Next(0, 4);
                    Song name = ScreenManager.song1;
                    if (song == 1)
                        name = ScreenManager.song2;
                    if (song == 2)
                        name = ScreenManager.song3;
                    if (song == 3)
                        name = ScreenManager.song4;
                    MediaPlayer.Play(name);
                }
            }
            catch
            { }
            finally
            {
                // Runs even when starting music fails, so the time spent loading is not reported
                // as one long first frame.
                ScreenManager.Game.ResetElapsedTime();
            }
        }
        private void MazeCreate(string maze)
        {
            Vector2 Start = new Vector2();
            Start.X = Convert.ToSingle(maze.Substring(0, 4));
            Start.Y = Convert.ToSingle(maze.Substring(4, 4));
            maze = maze.Substring(8);

            // Scans to the first T; i ends one past it, so Substring(0, i - 1) is the section
            // without the letter and Substring(i) drops it. For "0123T..." i stops at 5 and
            // rockMaze is "0123". A missing letter makes Substring run past the end and throw.
            bool noTerminatingCharacterFound = true;
            int i = 0;
            while (noTerminatingCharacterFound)
            {
                if (maze.Substring(i, 1) == "T")
                    noTerminatingCharacterFound = false;
                i += 1;
            }
            string rockMaze = maze.Substring(0, i - 1);
            maze = maze.Substring(i);

            noTerminatingCharacterFound = true;
            i = 0;
            while (noTerminatingCharacterFound)
            {
                if (maze.Substring(i, 1) == "F")
                    noTerminatingCharacterFound = false;
                i += 1;
            }
            string treeMaze = maze.Substring(0, i - 1);
            maze = maze.Substring(i);

            noTerminatingCharacterFound = true;
            i = 0;
            while (noTerminatingCharacterFound)
            {
                if (maze.Substring(i, 1) == "W")
                    noTerminatingCharacterFound = false;
                i += 1;
            }
            string flowerMaze = maze.Substring(0, i - 1);
            maze = maze.Substring(i);

            noTerminatingCharacterFound = true;
            i = 0;
            while (noTerminatingCharacterFound)
            {
                if (maze.Substring(i, 1) == "B")
                    noTerminatingCharacterFound = false;
                i += 1;
            }
            string wispMaze = maze.Substring(0, i - 1);
            maze = maze.Substring(i);

            noTerminatingCharacterFound = true;
            i = 0;
            while (noTerminatingCharacterFound)
            {
                if (maze.Substring(i, 1) == "I")
                    noTerminatingCharacterFound = false;
                i += 1;
            }
            string butterflyMaze = maze.Substring(0, i - 1);
            maze = maze.Substring(i);

            // Defaults used when there is no V: the whole remainder is bugs and there are no
            // traps. The exception from the scan running off the end is what selects this case,
            // leaving both defaults untouched.
            string insectMaze = maze;
            string wispTrapMaze = "";
            try
            {
                noTerminatingCharacterFound = true;
                i = 0;
                while (noTerminatingCharacterFound)
                {
                    if (maze.Substring(i, 1) == "V")
                        noTerminatingCharacterFound = false;
                    i += 1;
                }
                insectMaze = maze.Substring(0, i - 1);
                wispTrapMaze = maze.Substring(i);
            }
            catch
            {
            }

            // for rocks
            int number;
            Texture2D[] Texture = new Texture2D[1];
            Matrix rotation;
            // Rock path: each character other than R is a direction digit d; the position steps by
            // the width of rockTextures[0] rotated 45 * d degrees from straight up, and a rock is
            // placed at the new point, so the first rock sits one step from the start. With this
            // rotation 0 steps up, 2 right, 4 down and 6 left. R followed by eight digits jumps to
            // a new X, Y without placing a rock.
            for (int i1 = 0; i1 < rockMaze.Length; i1++)
            {
                if (rockMaze.Substring(i1, 1) != "R")
                {
                    CircleObject Rock = new CircleObject();

                    // random.Next(0, 5) picks one of the five rock sprites, while the step length
                    // always uses the width of rock sprite 0.
                    number = random.Next(0, 5);
                    Texture[0] = rockTextures[number];

                    rotation = Matrix.CreateRotationZ(MathHelper.ToRadians(45 * Convert.ToSingle(rockMaze.Substring(i1, 1))));
                    Start += Vector2.Transform(new Vector2(0, -rockTextures[0].Width), rotation);

                    Rock.Initialize(Texture, Start, Color.White);
                    rocks.Add(Rock);
                }
                else
                {
                    Start.X = Convert.ToSingle(rockMaze.Substring(i1 + 1, 4));
                    Start.Y = Convert.ToSingle(rockMaze.Substring(i1 + 5, 4));
                    // Skips the eight coordinate digits; the loop's own increment then moves past
                    // the last one, nine characters in all.
                    i1 += 8;
                }
            }

            // for trees
            Vector2 TreeStart = new Vector2();
            Texture2D[] Texture_tree;
            // Trees are eight digits each, four for X and four for Y.
            for (int i2 = 0; i2 < treeMaze.Length; i2 += 8)
            {
                Texture_tree = new Texture2D[1];

                int treeIndex = random.Next(0, 3);
                Texture_tree[0] = treeTextures[treeIndex];

                TreeStart.X = Convert.ToSingle(treeMaze.Substring(i2, 4));
                TreeStart.Y = Convert.ToSingle(treeMaze.Substring(i2 + 4, 4));
                CircleObject Tree = new CircleObject();

                Tree.Initialize(Texture_tree, TreeStart, Color.White);
                // The tree's circle ends up 50 smaller than Initialize made it, so the player has
                // to be that much closer before the tree fades and sways.
                Tree.Boundary.Radius -= 50;

                trees.Add(Tree);


            }

            //for wisps to be rescued
            Vector2 WispStart = new Vector2();
            // Wisps take 11 characters: four for X, four for Y and a three-bit colour code in red,
            // yellow, blue order. Codes not in the switch, including 000 and 111, give white.
            for (int i3 = 0; i3 < wispMaze.Length; i3 += 11)
            {
                WispStart.X = Convert.ToSingle(wispMaze.Substring(i3, 4));
                WispStart.Y = Convert.ToSingle(wispMaze.Substring(i3 + 4, 4));
                string color = wispMaze.Substring(i3 + 8, 3);
                Color followercolor;
                switch (color)
                {
                    case "100":
                        followercolor = Color.Red;
                        break;
                    case "010":
                        followercolor = Color.Yellow;
                        break;
                    case "001":
                        followercolor = Color.Blue;
                        break;
                    case "110":
                        followercolor = Color.Orange;
                        break;
                    case "101":
                        followercolor = Color.Purple;
                        break;
                    case "011":
                        followercolor = Color.SpringGreen;
                        break;
                    default:
                        followercolor = Color.White;
                        break;
                }
                CircleObject Rescuee = new CircleObject();

                // The colour code is kept on the wisp because colour mixing and flower matching
                // compare these strings, not the Color.
                Rescuee.Initialize(wispTextures, WispStart, followercolor, color);
                // The pickup circle is widened by 10 so the player can collect a wisp without
                // landing exactly on it.
                Rescuee.Boundary.Radius += 10;

                rescuees.Add(Rescuee);
            }

            //for butterflies
            Vector2 ButterflyStart = new Vector2();
            // Butterflies are eight digits; each gets a random colour whose four frames are copied
            // from butterflyTextures at colour * 4, so colour 2, green, takes slots 8 to 11.
            for (int i4 = 0; i4 < butterflyMaze.Length; i4 += 8)
            {
                ButterflyStart.X = Convert.ToSingle(butterflyMaze.Substring(i4, 4));
                ButterflyStart.Y = Convert.ToSingle(butterflyMaze.Substring(i4 + 4, 4));

                int butterflyColor = random.Next(0, 4);

                Texture2D[] butterflyFrames = new Texture2D[4];
                butterflyFrames[0] = butterflyTextures[butterflyColor * 4];
                butterflyFrames[1] = butterflyTextures[butterflyColor * 4 + 1];
                butterflyFrames[2] = butterflyTextures[butterflyColor * 4 + 2];
                butterflyFrames[3] = butterflyTextures[butterflyColor * 4 + 3];
                CircleObject Butterfly = new CircleObject();

                Butterfly.Initialize(butterflyFrames, ButterflyStart, Color.White);
                // Growing Boundary by 150 makes it the range in which the butterfly notices the
                // player and can hold a wisp; Boundary2 keeps the radius Initialize gave it and is
                // the circle used for snatching.
                Butterfly.Boundary.Radius += 150;

                butterflies.Add(Butterfly);
            }

            //for bugs
            Vector2 BugStart = new Vector2();
            // Bugs are eight digits; the 11-frame colour block starts at colour * 11, so colour 2,
            // tan, uses slots 22 to 32.
            for (int i5 = 0; i5 < insectMaze.Length; i5 += 8)
            {
                BugStart.X = Convert.ToSingle(insectMaze.Substring(i5, 4));
                BugStart.Y = Convert.ToSingle(insectMaze.Substring(i5 + 4, 4));

                int bugColor = random.Next(0, 3);

                Texture2D[] bugFrames = new Texture2D[11];
                bugFrames[0] = bugTextures[bugColor * 11];
                bugFrames[1] = bugTextures[bugColor * 11 + 1];
                bugFrames[2] = bugTextures[bugColor * 11 + 2];
                bugFrames[3] = bugTextures[bugColor * 11 + 3];
                bugFrames[4] = bugTextures[bugColor * 11 + 4];
                bugFrames[5] = bugTextures[bugColor * 11 + 5];
                bugFrames[6] = bugTextures[bugColor * 11 + 6];
                bugFrames[7] = bugTextures[bugColor * 11 + 7];
                bugFrames[8] = bugTextures[bugColor * 11 + 8];
                bugFrames[9] = bugTextures[bugColor * 11 + 9];
                bugFrames[10] = bugTextures[bugColor * 11 + 10];
                CircleObject Bug = new CircleObject();

                Bug.Initialize(bugFrames, BugStart, Color.White);
                // Boundary, grown by 30, is what the player's sensing circle and carried wisps
                // test against; Boundary2, grown by 10, is used for rock push-back and for
                // snatching.
                Bug.Boundary.Radius += 30;
                Bug.Boundary2.Radius += 10;

                bugs.Add(Bug);
            }

            //for wisp traps
            Vector2 WispTrapStart = new Vector2();
            // Traps are eight digits. The random shift of -100 to 99 units on each axis is applied
            // after Initialize, so it only moves Position.
            for (int i6 = 0; i6 < wispTrapMaze.Length; i6 += 8)
            {
                WispTrapStart.X = Convert.ToSingle(wispTrapMaze.Substring(i6, 4));
                WispTrapStart.Y = Convert.ToSingle(wispTrapMaze.Substring(i6 + 4, 4));

                CircleObject WispTrap = new CircleObject();

                WispTrap.Initialize(wispTrapTextures, WispTrapStart, Color.White);
                // Radii are set outright rather than adjusted, so they do not depend on the trap
                // sprite size.
                WispTrap.Boundary.Radius = 200;
                WispTrap.Boundary2.Radius = 88;
                WispTrap.Position += new Vector2(random.Next(-100, 100), random.Next(-100, 100));
                wispTraps.Add(WispTrap);
            }

            //for flowers
            Vector2 FlowerStart = new Vector2();
            // Flowers take 16 characters: X(4), Y(4), angle in degrees(3), reflect flag(1), colour
            // code(3), closed flag(1). The offset i7 into flowerMaze becomes flowerNumber, so each
            // entry gets a distinct number shared by its four parts.
            for (int i7 = 0; i7 < flowerMaze.Length; i7 += 16)
            {
                float angle = Convert.ToSingle(flowerMaze.Substring(i7 + 8, 3));
                FlowerStart.X = Convert.ToSingle(flowerMaze.Substring(i7, 4));
                FlowerStart.Y = Convert.ToSingle(flowerMaze.Substring(i7 + 4, 4));
                // Only a reflect digit of 1 mirrors the sprite; the closed digit goes through an
                // integer, so any nonzero digit counts as true.
                bool reflect = Convert.ToSingle(flowerMaze.Substring(i7 + 11, 1)) == 1;
                Color flowercolor;
                string colorCode = flowerMaze.Substring(i7 + 12, 3);
                bool closed = Convert.ToBoolean(Convert.ToInt16(flowerMaze.Substring(i7 + 15, 1)));

                switch (colorCode)
                {
                    case "100":
                        flowercolor = Color.Red;
                        break;
                    case "010":
                        flowercolor = Color.Yellow;
                        break;
                    case "001":
                        flowercolor = Color.Blue;
                        break;
                    case "110":
                        flowercolor = Color.Orange;
                        break;
                    case "101":
                        flowercolor = Color.Purple;
                        break;
                    case "011":
                        flowercolor = Color.SpringGreen;
                        break;
                    default:
                        flowercolor = Color.White;
                        break;
                }

                // Four parts at -45, -15, 15 and 45 degrees from the entry's angle, on a circle of
                // half the rock width around the point; Y is negated, so angle 0 fans them out
                // above the point. If the rock sprite is 64 wide, the -45 part at angle 0 sits at
                // about (-22.6, -22.6) from the start.
                for (int fnum = -45; fnum < 46; fnum += 30)
                {
                    Flower FlowerObj = new Flower();
                    FlowerObj.Initialize(FlowerStart + new Vector2((float)(rockTextures[0].Width / 2 * Math.Sin(MathHelper.ToRadians(angle + fnum))), (float)(-rockTextures[0].Width / 2 * Math.Cos(MathHelper.ToRadians(angle + fnum)))), MathHelper.ToRadians(angle), closed, flowercolor, reflect, i7, colorCode);
                    flowers.Add(FlowerObj);
                }
            }
        }
        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // coveredByOtherScreen is not forwarded, so the base class is always told this screen
            // is uncovered.
            base.Update(gameTime, otherScreenHasFocus, false);

            // If the controlling profile has signed out, the game returns to the press-start
            // screen and closes this one.
            if (ControllingPlayer != null)
            {
                if (Gamer.SignedInGamers[ControllingPlayer.Value] == null)
                {
                    ScreenManager.AddScreen(new PressStartScreen(), null);
                    ExitScreen();
                }
            }

            // Only run the gameplay if we are active.
            if (IsActive)
            {
                #region Collect Gametime Data
                // Each clock adds the frame's elapsed milliseconds truncated to an int, and only
                // while active, so pausing freezes both play time and animation.
                time += gameTime.ElapsedGameTime;
                frameElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                sprayElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                rippleElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                trapElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                bobElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                #endregion

                #region Update Frames and Activity Levels
                // Every 250 ms: tree sway, player frame, butterfly and bug frames and countdowns,
                // and the selection ring pulse.
                if (frameElapsedTime > 250f)
                {
                    foreach (CircleObject Tree in trees)
                    {
                        // Tree Direction is a sway in degrees: each tick flips its sign and drops
                        // its size by 0 or 1, so 5 may go to -4, then 4, then -3, until
                        // Math.Sign(0) holds it at 0.
                        Tree.Direction = (Math.Abs(Tree.Direction) - random.Next(2)) * -Math.Sign(Tree.Direction);
                    }

                    player.Frame = (player.Frame + 1) % player.numberFrames;

                    foreach (CircleObject butterfly in butterflies)
                    {
                        // Butterfly isActive counts these ticks down with no floor and may go
                        // negative; the behaviour code treats any value above 0 as active.
                        butterfly.Frame += 1;
                        butterfly.Frame %= 4;
                        butterfly.isActive--;
                    }

                    foreach (CircleObject bug in bugs)
                    {
                        // Bug frames 0 to 7 are standing and 8 to 10 walking. Standing cycles
                        // through all eight, and walking cycles within 8..10.
                        if (bug.Frame < 8)
                        {
                            bug.Frame++;
                            bug.Frame %= 8;
                        }
                        else
                        {
                            bug.Frame++;
                            bug.Frame = (bug.Frame - 8) % 3 + 8;
                        }
                        // Bugs count down only to 0; at 0 a walking bug drops back to standing
                        // frame 0.
                        if (bug.isActive > 0)
                            bug.isActive--;
                        if (bug.isActive == 0)
                            if (bug.Frame > 7)
                                bug.Frame = 0;
                    }
                    wispSelect.Frame = (wispSelect.Frame + 1) % 2;
                    frameElapsedTime = 0;
                }

                // Every 100 ms the spout advances while active and stops after frame 13. When
                // idle, a 1-in-20 roll starts a new spout and adds 1 to 3 to Direction mod 4, so
                // the new direction always differs from the last; Direction 3 plus 2 gives 1.
                if (sprayElapsedTime > 100f)
                {
                    if (homeSpray.isActive > 0)
                        homeSpray.Frame += 1;
                    if (homeSpray.Frame > 13)
                    {
                        homeSpray.Frame = 0;
                        homeSpray.isActive = 0;
                    }
                    if (homeSpray.isActive == 0)
                    {
                        if (random.Next(20) == 1)
                        {
                            homeSpray.Direction += random.Next(1, 4);
                            homeSpray.Direction %= 4;
                            homeSpray.isActive = 1;
                        }
                    }
                    sprayElapsedTime = 0;
                }

                // home.Frame stays 0 until a wisp's arrival sets it to 1; from there it steps
                // every 200 ms through 4 and back to 0.
                if (rippleElapsedTime > 200f)
                {
                    if (home.Frame > 0)
                        home.Frame += 1;
                    if (home.Frame > 4)
                        home.Frame = 0;
                    rippleElapsedTime = 0;
                }

                // Once a second: an active trap at frame 1 opens to 2 and holds there; frames 3 to
                // 10 advance as chewing and wrap to 0 at 11; a trap at 1 or 2 that is no longer
                // active steps back toward 0.
                if (trapElapsedTime > 1000f)
                {
                    foreach (CircleObject trap in wispTraps)
                    {
                        if (trap.Frame == 1 && trap.isActive == 1)
                            trap.Frame = 2;
                        if (trap.Frame > 2)
                            trap.Frame += 1;
                        if (trap.Frame == 11)
                            trap.Frame = 0;
                        if (trap.Frame > 0 && trap.Frame < 3 && trap.isActive == 0)
                            trap.Frame--;
                    }
                    trapElapsedTime = 0;
                }
                // Resting wisps are placed relative to Destination rather than moved, so X swings
                // 6 units on an 8 s cycle and Y 3 units on a 4 s cycle, tracing a figure eight.
                // Wisps whose Destination is home are left alone so HandleInput can slide them in.
                foreach (CircleObject rescue in rescuees)
                {
                    if (rescue.Destination != home.Position)
                    {
                        rescue.Position.X = rescue.Destination.X - 6f * (float)Math.Cos(bobElapsedTime * 2 * Math.PI / 8000);
                        rescue.Position.Y = rescue.Destination.Y + 3f * (float)Math.Sin(bobElapsedTime * 2 * Math.PI / 4000);
                        rescue.Boundary.Center = rescue.Position;
                        rescue.Boundary2.Center = rescue.Position;
                    }
                }
                if (bobElapsedTime > 8000)
                {
                    bobElapsedTime = 0;
                }
                #endregion


                #region Bug Behavior
                // Bug motion itself happens in CircleObject.Update; the steering is set in
                // HandleInput.
                foreach (CircleObject bug in bugs)
                {
                    bug.Update(gameTime);
                }
                #endregion
                #region Butterfly Behavior

                // Butterfly k marks its carried wisp with -(k + 1), so a CapturedWisp result below
                // 100 means it is carrying one and it turns to head straight away from the player.
                for (int numbutter = 0; numbutter < butterflies.Count; numbutter++)
                {
                    float dir;
                    dir = butterflies[numbutter].Direction;
                    if (CapturedWisp(-(numbutter + 1), butterflies[numbutter]) < 100)
                    {
                        butterflies[numbutter].isActive = 2;
                        // atan2(-dx, dy) on player minus butterfly is the heading of the line from
                        // the player to the butterfly, in the convention used throughout, where 0
                        // is up and angles grow clockwise on screen.
                        butterflies[numbutter].Direction = (float)(Math.Atan2(-(player.Position - butterflies[numbutter].Position).X, (player.Position - butterflies[numbutter].Position).Y));
                    }
                    else
                    {
                        // A butterfly carrying nothing that has the player inside its notice
                        // circle while the player leads wisps turns toward the trail point 14
                        // back, where slot 1 stands, and becomes active for at least two ticks.
                        if (player.Boundary.Collides(butterflies[numbutter].Boundary))
                            if (CapturedWisp(-(numbutter + 1), butterflies[numbutter]) == 100)
                                if (IsLeadingWisp())
                                {
                                    butterflies[numbutter].Direction = (float)Math.Atan2((playerTrail[Math.Max(playerTrail.Count - 14, 0)] - butterflies[numbutter].Position).X, -(playerTrail[Math.Max(playerTrail.Count - 14, 0)] - butterflies[numbutter].Position).Y);
                                    if (butterflies[numbutter].isActive <= 0)
                                        butterflies[numbutter].isActive = 2;
                                }
                    }


                    // If nothing turned it this frame, an active butterfly drifts by up to 0.1
                    // radian either way, which gives its path a wander.
                    if (butterflies[numbutter].isActive > 0)
                        if (dir == butterflies[numbutter].Direction)
                            butterflies[numbutter].Direction += (random.Next(-100, 100)) / 1000f;

                    butterflies[numbutter].Update(gameTime);
                }
                #endregion
                #region Flower Behavior
                foreach (Flower F in flowers)
                {
                    F.Update(gameTime);
                }
                #endregion

                #region WispTrap Behavior
                // An idle trap moves one unit per frame away from its anchor, turned 30 degrees;
                // once the 150-unit clamp below holds it on that circle, the sideways part makes
                // it circle the anchor. An active trap moves one unit toward the chain head's
                // trail point instead.
                foreach (CircleObject trap in wispTraps)
                {
                    if (trap.isActive == 0)
                    {
                        Vector2 vect = -trap.Destination + trap.Position;
                        if (vect != Vector2.Zero) vect.Normalize();


                        Matrix rotation = Matrix.CreateRotationZ(MathHelper.ToRadians(30));
                        trap.Position += Vector2.Transform(vect, rotation);
                    }
                    else
                    {
                        Vector2 vector = playerTrail[Math.Max(playerTrail.Count - 14, 0)] - trap.Position;
                        if (vector != Vector2.Zero) vector.Normalize();
                        trap.Position += vector;
                    }
                    // One unit of random jitter on each axis, then Position is pulled back to at
                    // most 150 units from Destination along the same line.
                    trap.Position += new Vector2(random.Next(-1, 2), random.Next(-1, 2));
                    if ((trap.Position - trap.Destination).Length() > 150)
                    {
                        Vector2 vector = trap.Position - trap.Destination;
                        vector.Normalize();
                        trap.Position = trap.Destination + 150 * vector;
                    }
                }
                #endregion

            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            int controllerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[controllerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[controllerIndex];

            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                        input.GamePadWasConnected[controllerIndex];

            PlayerIndex playerIndex;

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                // The pause menu is given the level number; nothing else in the game is updated on
                // this call.
                ScreenManager.AddScreen(new PauseMenuScreen(level), ControllingPlayer);
            }
            else
            {
                // Otherwise move the player position.
                Vector2 movement = player.Position;

                // Held controls (stick, shoulders, D-pad, arrows, zoom keys) are read straight
                // from the devices each call, while one-shot presses go through InputState's
                // new-press checks. movement keeps the position from before this call so motion
                // and heading can be worked out.
                GamePadState s = GamePad.GetState(ControllingPlayer.Value);
                KeyboardState k = Keyboard.GetState();

                // Right trigger or right Shift steps the selection to the next slot. Position is
                // zeroed and copied to Destination as a marker: if no follower holds the new slot,
                // Position stays equal to it and the selection resets to 0. With three followers
                // the ring goes 1, 2, 3 and then back to 0.
                if (input.IsNewButtonPress(Buttons.RightTrigger, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.RightShift, ControllingPlayer, out playerIndex))
                {
                    wispSelect.isActive++;
                    wispSelect.Position = Vector2.Zero;
                    wispSelect.Destination = wispSelect.Position;
                    foreach (CircleObject wisp in followers)
                    {
                        if (wisp.Direction == wispSelect.isActive)
                        {
                            wispSelect.Position = wisp.Position;
                        }
                    }
                    if (wispSelect.Position == wispSelect.Destination) wispSelect.isActive = 0;
                }
                // Left trigger or left Shift steps back; from 0 it tries slot 6 and falls back to
                // 0 if that slot is empty, so with fewer than six followers it stays at 0.
                if (input.IsNewButtonPress(Buttons.LeftTrigger, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.LeftShift, ControllingPlayer, out playerIndex))
                {
                    wispSelect.isActive--;
                    if (wispSelect.isActive == -1) wispSelect.isActive = 6;
                    wispSelect.Position = Vector2.Zero;
                    wispSelect.Destination = wispSelect.Position;
                    foreach (CircleObject wisp in followers)
                    {
                        if (wisp.Direction == wispSelect.isActive)
                        {
                            wispSelect.Position = wisp.Position;
                        }
                    }
                    if (wispSelect.Position == wispSelect.Destination) wispSelect.isActive = 0;
                }

                // While a slot is selected the ring follows that wisp and takes its colour on
                // every call, so it stays on the wisp as the chain moves.
                if (wispSelect.isActive > 0)
                {
                    foreach (CircleObject wisp in followers)
                    {
                        if (wisp.Direction == wispSelect.isActive)
                        {
                            wispSelect.Position = wisp.Position;
                            wispSelect.Color = wisp.Color;
                        }
                    }
                }

                // The stick is scaled by speed, so full tilt right moves 8 units in X and full
                // tilt up moves -8 in Y.
                player.Position += s.ThumbSticks.Left * playerMovement * playerSpeed;

                // Zoom changes by 0.01 per call while held. The lower bound is viewport height /
                // (height of tiles 0 and 2) / 2, so a 720-high viewport with two 1024-high tiles
                // gives about 0.176.
                if (k.IsKeyDown(Keys.Tab) || s.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    scale -= 0.01f;
                    if (scale < viewport.Height / (float)(background[0].Height + background[2].Height) / 2)
                        scale = viewport.Height / (float)(background[0].Height + background[2].Height) / 2;
                }
                if (k.IsKeyDown(Keys.CapsLock) || s.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    scale += 0.01f;
                    if (scale > 1.25) scale = 1.25f;
                }
                // Both shoulder buttons together reset the zoom to 1, overriding the two changes
                // made above in the same call.
                if (s.Buttons.RightShoulder == ButtonState.Pressed && s.Buttons.LeftShoulder == ButtonState.Pressed) scale = 1f;

                if (k.IsKeyDown(Keys.Left) || s.DPad.Left == ButtonState.Pressed)
                    player.Position.X -= playerSpeed;
                if (k.IsKeyDown(Keys.Right) || s.DPad.Right == ButtonState.Pressed)
                    player.Position.X += playerSpeed;
                if (k.IsKeyDown(Keys.Up) || s.DPad.Up == ButtonState.Pressed)
                    player.Position.Y -= playerSpeed;
                if (k.IsKeyDown(Keys.Down) || s.DPad.Down == ButtonState.Pressed)
                    player.Position.Y += playerSpeed;
                // Heading is atan2(dx, -dy) of this call's motion: 0 when moving up and pi/2 when
                // moving right. Only a call with motion extends the trail, so the chain stops
                // whenever the player stops.
                if (player.Position != movement)
                {
                    player.Boundary.Center = player.Position;
                    player.Boundary2.Center = player.Position;
                    player.Direction = (float)Math.Atan2((player.Position - movement).X, -(player.Position - movement).Y);
                    playerTrail.Add(player.Position);
                }

                // Rocks are solid: the player is pushed out along the line between centres by the
                // overlap, so radii 30 and 40 with centres 60 apart push the player 10 units away.
                // Both circles are moved with the position so later checks see the corrected spot.
                foreach (CircleObject rock in rocks)
                {
                    if (player.Boundary.Collides(rock.Boundary))
                    {
                        Vector2 overlap = -rock.Boundary.Center + player.Boundary.Center;
                        float difference = player.Boundary.Radius + rock.Boundary.Radius - overlap.Length();
                        overlap.Normalize();
                        overlap = difference * overlap;
                        player.Position += overlap;
                        player.Boundary.Center = player.Position;
                        player.Boundary2.Center = player.Position;
                    }
                }
                // Trees do not block. A touching tree is drawn at alpha 96 so the player shows
                // through, and moving against it starts a new sway of 2 to 5 degrees, with the
                // collision sound, once the old sway has fallen below 3.
                Color treetransparency = new Color(255, 255, 255, 96);
                foreach (CircleObject tree in trees)
                {
                    if (player.Boundary.Collides(tree.Boundary))
                    {
                        tree.Color = treetransparency;
                        if (movement != player.Position)
                        {
                            if (Math.Abs(tree.Direction) < 3)
                            {
                                tree.Direction = random.Next(2, 6);
                                SoundEffectManager(treeCollision, gameTime);
                            }
                        }
                    }
                    else
                    {
                        tree.Color = Color.White;
                    }
                }
                foreach (Flower F in flowers)
                {
                    // Flower tips block the player in the same way rocks do, using the tip circle.
                    if (player.Boundary.Collides(F.tipBoundingCircle))
                    {
                        Vector2 overlap = -F.tipBoundingCircle.Center + player.Boundary.Center;
                        float difference = player.Boundary.Radius + F.tipBoundingCircle.Radius - overlap.Length();
                        overlap.Normalize();
                        overlap = difference * overlap;
                        player.Position += overlap;
                        player.Boundary.Center = player.Position;
                        player.Boundary2.Center = player.Position;
                    }
                    // Touching a flower base while its Frame is 0 sets IsClosed on all four parts
                    // sharing that flowerNumber and plays the vine sound.
                    if (player.Boundary.Collides(F.baseBoundingCircle))
                        if (F.Frame == 0)
                        {
                            foreach (Flower F1 in flowers)
                            {
                                if (F1.flowerNumber == F.flowerNumber)
                                    F1.IsClosed = true;
                            }
                            SoundEffectManager(vineOpen, gameTime);
                        }
                }

                for (int i = rescuees.Count - 1; i >= 0; i--)
                {
                    // Only resting wisps (Direction 0) can be picked up. !mixButtonPressed stops
                    // the same press that just mixed a colour from also grabbing a wisp.
                    if (player.Boundary.Collides(rescuees[i].Boundary) && rescuees[i].Direction == 0)
                        if ((input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex)) && !mixButtonPressed)
                        {
                            // New wisps join at the end of the chain: the next slot is one above
                            // the highest in use, so slots 1, 2 and 3 give 4, and slot 6 is the
                            // limit. The loop runs backwards because the wisp is removed from
                            // rescuees inside it.
                            int maxNumber = 0;
                            foreach (CircleObject follower in followers)
                            {
                                if (follower.Direction > maxNumber) maxNumber = (int)follower.Direction;
                            }

                            if (maxNumber < 6)
                            {
                                rescuees[i].Direction = maxNumber + 1;
                                followers.Add(rescuees[i]);
                                rescuees.RemoveAt(i);
                                SoundEffectManager(wispCollect, gameTime);
                            }
                        }
                }
                foreach (CircleObject wisp in followers)
                {
                    if (wisp.Direction > 0)
                    {
                        // Follower slot n sits 14 + 8*(n - 1) entries back on the trail. With 100
                        // entries, slot 1 uses entry 86 and slot 3 uses entry 70. The trail only
                        // grows when the player moves, so the followers keep their spacing and
                        // stop when the player stops. A trail shorter than that gives its first
                        // entry.
                        int number = playerTrail.Count - 14 - 8 * ((int)wisp.Direction - 1);
                        wisp.Position = playerTrail[Math.Max(0, number)];
                        wisp.Boundary.Center = wisp.Position;
                        wisp.Boundary2.Center = wisp.Position;
                    }
                }
                // mixButtonPressed stays true for as long as presses keep arriving and is cleared
                // on the first frame without one.
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex))
                    {
                        // Mixing needs a selected wisp, no wisp moving into home, and a press that
                        // has not already produced a mix.
                        if (wispSelect.isActive > 0 && !WispGoingHome)
                        {
                            if (!mixButtonPressed)
                            {
                                // number becomes the list index of the selected wisp and numWisps
                                // the chain length; if no follower matches, number stays at 0.
                                int number = 0;
                                int numWisps = 0;
                                for (int c = 0; c < followers.Count; c++)
                                {
                                    if (followers[c].Direction == wispSelect.isActive) number = c;
                                    if (followers[c].Direction > 0) numWisps++;
                                }

                                // A 200-radius circle at each flower tip finds closed flowers near
                                // the player. Flowers of the wisp's own colour code come first,
                                // and the nearest within 200 units of the player wins.
                                // collider.startPoint staying zero means nothing was found.
                                BoundingCircle bc = new BoundingCircle();
                                bc.Radius = 200f;

                                // These are the objects we are checking for collisions
                                Flower collider = new Flower();
                                collider.startPoint = Vector2.Zero;

                                float minDistance = 200;
                                foreach (Flower f in flowers)
                                {
                                    bc.Center = f.tipBoundingCircle.Center;
                                    if (bc.Collides(player.Boundary) && f.IsClosed)
                                    {
                                        if (f.colorCode == followers[number].colorCode)
                                        {
                                            if ((player.Position - f.tipBoundingCircle.Center).Length() < minDistance)
                                            {
                                                collider = f;
                                                minDistance = (player.Position - f.tipBoundingCircle.Center).Length();
                                            }
                                        }
                                    }

                                }
                                // Fallback: with no flower of the same colour in reach, the
                                // nearest closed flower of any colour is used; minDistance is
                                // still 200 here because the first pass found nothing.
                                if (collider.startPoint == Vector2.Zero)
                                {

                                    // Now we check if we hit anything
                                    foreach (Flower f in flowers)
                                    {

                                        bc.Center = f.tipBoundingCircle.Center;
                                        if (bc.Collides(player.Boundary) && f.IsClosed)
                                        {
                                            if ((player.Position - f.tipBoundingCircle.Center).Length() < minDistance)
                                            {
                                                collider = f;
                                                minDistance = (player.Position - f.tipBoundingCircle.Center).Length();
                                            }
                                        }
                                    }
                                }
                                // If we hit anything, mix the colours of the wisp and the flower
                                if (followers[number].colorCode != "000" && collider.startPoint != Vector2.Zero)
                                {
                                    // Each colour is three bits, red, yellow and blue, and mixing
                                    // adds them mod 2. A red 100 wisp on an orange 110 flower
                                    // gives 010, yellow; equal colours cancel to 000, which opens
                                    // the flower. A wisp already at 000 cannot mix.
                                    int flowerRed = 0;
                                    int flowerYellow = 0;
                                    int flowerBlue = 0;

                                    int wispRed = 0;
                                    int wispYellow = 0;
                                    int wispBlue = 0;
                                    flowerRed = Convert.ToInt16(collider.colorCode.Substring(0, 1));
                                    flowerYellow = Convert.ToInt16(collider.colorCode.Substring(1, 1));
                                    flowerBlue = Convert.ToInt16(collider.colorCode.Substring(2, 1));


                                    wispRed = Convert.ToInt16(followers[number].colorCode.Substring(0, 1));
                                    wispYellow = Convert.ToInt16(followers[number].colorCode.Substring(1, 1));
                                    wispBlue = Convert.ToInt16(followers[number].colorCode.Substring(2, 1));

                                    // The wisp spends its colour: it turns white, the slots above
                                    // it shift down by one and it moves to the last slot,
                                    // numWisps. In a chain of four, mixing slot 2 moves slots 3
                                    // and 4 to 2 and 3 and puts this wisp at 4.
                                    followers[number].Color = Color.White;
                                    followers[number].colorCode = "000";
                                    foreach (CircleObject wisp in followers)
                                    {
                                        if (wisp.Direction > followers[number].Direction)
                                            wisp.Direction--;
                                    }
                                    followers[number].Direction = numWisps;
                                    // The selection is cleared because the selected wisp has just
                                    // changed slot.
                                    wispSelect.isActive = 0;

                                    int flowRed = (wispRed + flowerRed) % 2;
                                    int flowYellow = (wispYellow + flowerYellow) % 2;
                                    int flowBlue = (wispBlue + flowerBlue) % 2;

                                    string flowcolor = flowRed.ToString() + flowYellow.ToString() + flowBlue.ToString();

                                    // The result is applied to all four parts of the flower: 000
                                    // opens them and plays the vine sound, while any other result
                                    // recolours them and stores the new code, so a later mix
                                    // starts from it.
                                    foreach (Flower f in flowers)
                                    {
                                        if (f.flowerNumber == collider.flowerNumber)
                                        {
                                            switch (flowcolor)
                                            {
                                                case "100":
                                                    f.Color = Color.Red;
                                                    break;
                                                case "010":
                                                    f.Color = Color.Yellow;
                                                    break;
                                                case "001":
                                                    f.Color = Color.Blue;
                                                    break;
                                                case "110":
                                                    f.Color = Color.Orange;
                                                    break;
                                                case "101":
                                                    f.Color = Color.Purple;
                                                    break;
                                                case "011":
                                                    f.Color = Color.SpringGreen;
                                                    break;
                                                case "111":
                                                    f.Color = Color.White;
                                                    break;
                                                default:
                                                    f.IsClosed = false;
                                                    SoundEffectManager(vineOpen, gameTime);
                                                    break;
                                            }
                                            if (f.IsClosed)
                                                f.colorCode = flowcolor;
                                        }
                                    }
                                }
                                mixButtonPressed = true;
                            }
                        }
                    }
                    else
                        mixButtonPressed = false;

                    // B or Enter drops wisps. With nothing selected, every chain wisp is laid in a
                    // ring of radius 45 at slot * 60 degrees clockwise from up, so slot 3 lands 45
                    // units below the player and slot 6 directly above. With a slot selected, only
                    // that wisp is dropped, at the player's position, and the slots above it close
                    // up.
                    if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) || input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex))
                    {
                        for (int k1 = followers.Count - 1; k1 >= 0; k1--)
                        {
                            if (wispSelect.isActive == 0)
                            {
                                if (followers[k1].Direction > 0)
                                {
                                    followers[k1].Position = player.Position + 45 * new Vector2((float)Math.Sin(followers[k1].Direction * Math.PI / 3), -(float)Math.Cos(followers[k1].Direction * Math.PI / 3));
                                    // Setting Destination to the drop point makes Update bob the
                                    // wisp around it, and Direction 0 lets the pickup loop take it
                                    // again.
                                    followers[k1].Destination = followers[k1].Position;
                                    followers[k1].Direction = 0;
                                    followers[k1].Boundary.Center = followers[k1].Position;
                                    followers[k1].Boundary2.Center = followers[k1].Position;
                                    rescuees.Add(followers[k1]);

                                    followers.RemoveAt(k1);
                                }
                            }
                            else
                            {
                                if (followers[k1].Direction == wispSelect.isActive)
                                {
                                    foreach (CircleObject wisp in followers)
                                    {
                                        if (wisp.Direction > followers[k1].Direction)
                                            wisp.Direction--;
                                    }
                                    followers[k1].Position = player.Position;
                                    followers[k1].Destination = followers[k1].Position;
                                    followers[k1].Direction = 0;
                                    followers[k1].Boundary.Center = followers[k1].Position;
                                    followers[k1].Boundary2.Center = followers[k1].Position;
                                    rescuees.Add(followers[k1]);

                                    followers.RemoveAt(k1);
                                    break;
                                }
                            }
                        }
                        // Dropping always clears the selection, whether one wisp or all of them
                        // were dropped.
                        wispSelect.isActive = 0;
                    }

                    //Butterfly AI
                    for (int numbutter = 0; numbutter < butterflies.Count; numbutter++)
                    {
                        // A butterfly touched while the player leads no wisp heads away from the
                        // player and, if idle, stays active for 24 frame ticks, about 6 s at 250
                        // ms each.
                        if (player.Boundary.Collides(butterflies[numbutter].Boundary))
                            if (!IsLeadingWisp())
                            {
                                butterflies[numbutter].Direction = (float)(Math.Atan2(-(player.Position - butterflies[numbutter].Position).X, (player.Position - butterflies[numbutter].Position).Y));
                                if (butterflies[numbutter].isActive <= 0)
                                    butterflies[numbutter].isActive = 24;
                            }
                        // Not carrying: the first chain wisp, scanning from the end, whose
                        // Boundary touches the butterfly's Boundary2 is taken. The slots above it
                        // close up, the butterfly's Destination becomes home and the wisp's code
                        // becomes -(numbutter + 1).
                        int number = CapturedWisp(-(numbutter + 1), butterflies[numbutter]);
                        if (number == 100)
                        {
                            for (int k1 = followers.Count - 1; k1 >= 0; k1--)
                            {
                                if (followers[k1].Boundary.Collides(butterflies[numbutter].Boundary2) && followers[k1].Direction > 0)
                                {
                                    foreach (CircleObject wisp in followers)
                                    {
                                        if (wisp.Direction > followers[k1].Direction)
                                            wisp.Direction--;
                                    }
                                    butterflies[numbutter].Destination = home.Position;
                                    followers[k1].Direction = -(numbutter + 1);
                                    SoundEffectManager(wispSnatch, gameTime);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Carrying: the wisp is held 48 units ahead of the butterfly along its
                            // heading, rotating the up vector (0, -48) by Direction.
                            Matrix rotation = Matrix.CreateRotationZ(butterflies[numbutter].Direction);
                            followers[number].Position = butterflies[numbutter].Position + Vector2.Transform(new Vector2(0, -48), rotation);
                            followers[number].Boundary.Center = followers[number].Position;
                            followers[number].Boundary2.Center = followers[number].Position;
                        }
                    }
                    //Bug AI
                    for (int bugnum = bugs.Count - 1; bugnum >= 0; bugnum--)
                    {
                        // A bug that has snatched a wisp, which sets its Destination to home, and
                        // touches a rock is removed together with the wisp it carries. Follower
                        // codes below -(bugnum + 100) are raised by one first, so wisps held by
                        // later bugs match their new indices.
                        foreach (CircleObject rock in rocks)
                        {
                            if (rock.Boundary.Collides(bugs[bugnum].Boundary2) && bugs[bugnum].Destination == home.Position)
                            {
                                foreach (CircleObject follower in followers)
                                {
                                    if (follower.Direction < -(bugnum + 100))
                                        follower.Direction++;
                                }
                                followers.RemoveAt(CapturedWisp(-(bugnum + 100), bugs[bugnum]));
                                bugs.RemoveAt(bugnum);
                                break;
                            }
                        }
                    }
                    // Second pass: rocks push bugs out along the line between centres using
                    // Boundary2, the same way they push the player.
                    for (int bugnum = bugs.Count - 1; bugnum >= 0; bugnum--)
                    {
                        foreach (CircleObject rock in rocks)
                        {
                            if (rock.Boundary.Collides(bugs[bugnum].Boundary2))
                            {
                                Vector2 overlap = -rock.Boundary.Center + bugs[bugnum].Boundary2.Center;
                                float difference = bugs[bugnum].Boundary2.Radius + rock.Boundary.Radius - overlap.Length();
                                overlap.Normalize();
                                overlap = difference * overlap;
                                bugs[bugnum].Position += overlap;
                            }
                        }
                        // A bug carrying nothing whose circle is in the player's sensing range
                        // turns away from the player only when the player's heading is within 90
                        // degrees of the direction from the player to the bug. If the player leads
                        // wisps, it instead heads for the chain head's trail point. Either way it
                        // becomes active and starts walking.
                        if (player.Boundary2.Collides(bugs[bugnum].Boundary) && bugs[bugnum].Destination != home.Position)
                        {
                            if (player.Direction < (float)(Math.PI / 2) + (float)(Math.Atan2(-(player.Position - bugs[bugnum].Position).X, (player.Position - bugs[bugnum].Position).Y)) && player.Direction > -(float)(Math.PI / 2) + (float)(Math.Atan2(-(player.Position - bugs[bugnum].Position).X, (player.Position - bugs[bugnum].Position).Y)))
                                bugs[bugnum].Direction = (float)(Math.Atan2(-(player.Position - bugs[bugnum].Position).X, (player.Position - bugs[bugnum].Position).Y));
                            if (IsLeadingWisp() && CapturedWisp(-(bugnum + 100), bugs[bugnum]) == 100)
                                bugs[bugnum].Direction = (float)Math.Atan2((playerTrail[Math.Max(0, playerTrail.Count - 14)] - bugs[bugnum].Position).X, -(playerTrail[Math.Max(0, playerTrail.Count - 14)] - bugs[bugnum].Position).Y);
                            bugs[bugnum].isActive = 2;
                            if (bugs[bugnum].Frame < 8) bugs[bugnum].Frame = 8;
                        }
                        // Bug k marks a carried wisp with -(k + 100). An empty bug takes the first
                        // chain wisp whose Boundary2 meets its own Boundary2; a carrying bug faces
                        // away from the player and holds the wisp 48 units ahead.
                        int number = CapturedWisp(-(bugnum + 100), bugs[bugnum]);

                        if (number == 100)
                        {

                            foreach (CircleObject follower in followers)
                            {
                                if (follower.Boundary2.Collides(bugs[bugnum].Boundary2) && follower.Direction > 0)
                                {
                                    foreach (CircleObject wisp in followers)
                                    {
                                        if (wisp.Direction > follower.Direction)
                                            wisp.Direction--;
                                    }
                                    bugs[bugnum].Destination = home.Position;
                                    follower.Direction = -(bugnum + 100);
                                    bugs[bugnum].isActive = 2;
                                    SoundEffectManager(wispSnatch, gameTime);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bugs[bugnum].Direction = (float)Math.Atan2(-(player.Position - bugs[bugnum].Position).X, (player.Position - bugs[bugnum].Position).Y);
                            Matrix rotation = Matrix.CreateRotationZ(bugs[bugnum].Direction);
                            followers[number].Position = bugs[bugnum].Position + Vector2.Transform(new Vector2(0, -48), rotation);
                            followers[number].Boundary.Center = followers[number].Position;
                            followers[number].Boundary2.Center = followers[number].Position;
                            bugs[bugnum].isActive = 2;
                        }
                    }

                    //Wisp Trap AI
                    foreach (CircleObject trap in wispTraps)
                    {
                        // A trap is active while a 50-radius circle at the chain head's trail
                        // point overlaps its 200-radius Boundary, and activation from frame 0
                        // starts it opening. It is faded to alpha 192 while the player overlaps
                        // it.
                        BoundingCircle bc = new BoundingCircle();
                        bc.Center = playerTrail[Math.Max(0, playerTrail.Count - 14)];
                        bc.Radius = 50;
                        if (bc.Collides(trap.Boundary))
                        {
                            trap.isActive = 1;
                            if (trap.Frame == 0)
                                trap.Frame = 1;
                        }
                        else
                        {
                            trap.isActive = 0;
                        }
                        if (player.Boundary.Collides(trap.Boundary))
                            trap.Color = new Color(255, 255, 255, 192);
                        else
                            trap.Color = Color.White;
                        // The mouth circle is recentred 34 units below the trap on every call,
                        // because the trap moves each frame.
                        trap.Boundary2.Center = trap.Position;
                        trap.Boundary2.Center.Y += 34;
                        // A chain wisp touching the mouth before the chew frames is eaten: it
                        // leaves followers, higher slots close up and chewing starts at frame 3,
                        // which blocks further bites until the trap is back below frame 3.
                        for (int k1 = followers.Count - 1; k1 >= 0; k1--)
                        {
                            if (followers[k1].Boundary2.Collides(trap.Boundary2) && trap.Frame < 3 && followers[k1].Direction > 0)
                            {
                                if (trap.Frame < 3)
                                    trap.Frame = 3;
                                foreach (CircleObject wisp in followers)
                                {
                                    if (wisp.Direction > followers[k1].Direction)
                                        wisp.Direction--;
                                }
                                followers.RemoveAt(k1);
                                SoundEffectManager(wispTrapEat, gameTime);
                            }
                        }
                    }
                    // Resting wisps touching home are pulled in 4 units per call, and
                    // WispGoingHome stays true while any is still on the way. Within 4 units a
                    // wisp snaps to home and counts as rescued; the first time the count reaches
                    // minWisps, the whole seconds of play are recorded.
                    WispGoingHome = false;
                    foreach (CircleObject rescuee in rescuees)
                    {
                        if (rescuee.Boundary2.Collides(home.Boundary) && rescuee.Direction >= 0)
                        {
                            rescuee.Direction = 0;
                            rescuee.Destination = home.Position;
                            Vector2 toHome = rescuee.Destination - rescuee.Position;
                            if (toHome.Length() > 4)
                            {
                                toHome.Normalize();
                                rescuee.Position += 4 * toHome;
                                WispGoingHome = true;
                            }
                            else
                            {
                                rescuee.Position = rescuee.Destination;
                                wispsRescued++;
                                SoundEffectManager(wispHome, gameTime);
                                if (wispsRescued >= minWisps && timeMinWisps == 0)
                                    timeMinWisps = (int)time.TotalSeconds;
                            }
                        }
                    }

                    // removes wisp from list  of rescuees
                    for (int k1 = rescuees.Count - 1; k1 >= 0; k1--)
                    {
                        // Wisps sitting exactly on home are removed in the same call they arrive,
                        // so each is counted once, and the ripple starts if it is not already
                        // playing.
                        if (rescuees[k1].Position == home.Position)
                        {
                            rescuees.RemoveAt(k1);
                            if (home.Frame == 0)
                                home.Frame += 1;
                        }
                    }

                    // Butterflies outside -1000 to 5000 on either axis are removed. Follower codes
                    // below -(k1 + 1) are raised by one, so a wisp held by butterfly k1 + 1, which
                    // now sits at index k1, reads -(k1 + 1).
                    for (int k1 = butterflies.Count - 1; k1 >= 0; k1--)
                    {
                        if (butterflies[k1].Position.X < -1000 || butterflies[k1].Position.X > 5000 || butterflies[k1].Position.Y < -1000 || butterflies[k1].Position.Y > 5000)
                        {
                            foreach (CircleObject follower in followers)
                            {
                                if (follower.Direction < -(k1 + 1))
                                    follower.Direction++;
                            }
                            butterflies.RemoveAt(k1);
                        }
                    }
                    // Followers carried outside the same area are removed as lost.
                    for (int k1 = followers.Count - 1; k1 >= 0; k1--)
                    {
                        if (followers[k1].Position.X < -1000 || followers[k1].Position.X > 5000 || followers[k1].Position.Y < -1000 || followers[k1].Position.Y > 5000)
                            followers.RemoveAt(k1);
                    }

                    // Level 1 tips: at most one is queued per call, and because each later check
                    // overwrites textBox, priority runs mission, vines, wisps, drop, bugs,
                    // butterflies, end. tipWisps and tipDrop share a condition, so the wisps tip
                    // shows first and the drop tip on a later touch.
                    if (level == 1)
                    {
                        Texture2D textBox = null;

                        if (!(TipBoxes.Contains("tipEnd")))
                            foreach (CircleObject rescue in rescuees)
                            {
                                if (home.Boundary.Collides(rescue.Boundary))
                                {
                                    textBox = tipEnd;
                                    textBox.Name = "tipEnd";
                                    break;
                                }
                            }

                        // An empty butterfly or bug list throws on index 0, and the catch simply
                        // skips that tip.
                        if (!(TipBoxes.Contains("tipButterflys")))
                            try
                            {
                                if (player.Boundary.Collides(butterflies[0].Boundary))
                                {
                                    textBox = tipButterflys;
                                    textBox.Name = "tipButterflys";
                                }
                            }
                            catch
                            { }

                        if (!(TipBoxes.Contains("tipBugs")))
                            try
                            {
                                if (player.Boundary.Collides(bugs[0].Boundary))
                                {
                                    textBox = tipBugs;
                                    textBox.Name = "tipBugs";
                                }
                            }
                            catch
                            { }

                        if (!(TipBoxes.Contains("tipDrop")))
                            foreach (CircleObject rescue in rescuees)
                            {
                                if (player.Boundary.Collides(rescue.Boundary))
                                {
                                    textBox = tipDrop;
                                    textBox.Name = "tipDrop";
                                    break;
                                }
                            }

                        if (!(TipBoxes.Contains("tipWisps")))
                            foreach (CircleObject rescue in rescuees)
                            {
                                if (player.Boundary.Collides(rescue.Boundary))
                                {
                                    textBox = tipWisps;
                                    textBox.Name = "tipWisps";
                                    break;
                                }
                            }

                        if (!(TipBoxes.Contains("tipVines")))
                            foreach (Flower f in flowers)
                            {
                                if (player.Boundary.Collides(f.baseBoundingCircle))
                                {
                                    textBox = tipVines;
                                    textBox.Name = "tipVines";
                                    break;
                                }
                            }

                        if (!(TipBoxes.Contains("tipMission")))
                        {
                            textBox = tipMission;
                            textBox.Name = "tipMission";
                        }

                        if (textBox != null)
                        {
                            // The key is recorded before the screen is added, so the same tip is
                            // never queued again this level.
                            TipBoxes.Add(textBox.Name.Trim());
                            ScreenManager.AddScreen(new TipBoxScreen(textBox), ControllingPlayer);
                        }
                    }

                    // The goals screen is added once per level, on the first HandleInput call,
                    // after any level 1 tip added in the same call.
                    if (!(TipBoxes.Contains("goals")))
                    {
                        TipBoxes.Add("goals");
                        ScreenManager.AddScreen(new GoalsScreen(minWisps, allWisps, timeLimit), ControllingPlayer);
                    }

                    // Win and loss are checked after all of this call's captures, bites and
                    // arrivals have been applied.
                    LevelEnds(gameTime);
                }
            
            
            
            
            
        }
        #endregion


        /// <summary>
        /// Decides how the level ends from the counts HandleInput has just updated. Several checks
        /// can fire in one call, and each adds its own score screen.
        /// </summary>
        public void LevelEnds(GameTime gameTime)
        {
            // Exit waits while a "levelWin" entry is still listed in SoundEffects. Entries are
            // only pruned inside SoundEffectManager, and with effects turned off none are ever
            // added, so the exit then follows at once.
            bool shouldWin = true;
            foreach (SoundFX SFX in SoundEffects)
            {
                if (SFX.soundEffect.Name == "levelWin") shouldWin = false;
            }
            if (ShouldExit && shouldWin)
                IsExiting = true;

            // During the first second of play any pending request to end early is cleared.
            if (time.TotalSeconds < 1)
                ScreenManager.EndLevelEarly = false;
            int numofwisps = 0;
            foreach (CircleObject follower in followers)
            {
                if (follower.Direction > 0) numofwisps++;
            }
            // Win when all wisps are home, or when the 30-second grace after timeLimit has passed
            // with the minimum met, or when the minimum is met with no chain wisps and no resting
            // wisps left. && binds tighter than ||, so the empty rescuees test applies only to
            // that last case. With timeLimit 120 and minWisps 5, five rescued at 150 s wins.
            if (((wispsRescued >= allWisps) || (((time.TotalSeconds >= (timeLimit + 30)) && wispsRescued >= minWisps) || ((wispsRescued >= minWisps) && (numofwisps == 0)) && (rescuees.Count == 0))) && !WispGoingHome)
            {
                SoundEffectManager(levelWin, gameTime);
                ShouldExit = true;
                ScreenManager.AddScreen(new ScoreScreen(level, time, wispsRescued, timeLimit, minWisps, allWisps, "You Win!",timeMinWisps), ControllingPlayer);
            }
            // Loss when rescued, chained and resting wisps together can no longer reach the
            // minimum; wisps held by creatures are not counted. Minimum 5 with 2 rescued, 1 in the
            // chain and 1 resting gives 4, which ends the level.
            if ((wispsRescued + numofwisps + rescuees.Count) < minWisps && !WispGoingHome)
            {
                IsExiting = true;
                ScreenManager.AddScreen(new ScoreScreen(level, time, wispsRescued, timeLimit, minWisps, allWisps, "Too Many Wisps Lost.",timeMinWisps), ControllingPlayer);
            }
            // Running out of time means the grace period is over and the minimum has not been
            // reached.
            if ((time.TotalSeconds >= (timeLimit + 30)) && wispsRescued < minWisps && !WispGoingHome)
            {
                IsExiting = true;
                ScreenManager.AddScreen(new ScoreScreen(level, time, wispsRescued, timeLimit, minWisps, allWisps, "Out of Time.",timeMinWisps), ControllingPlayer);
            }
            // Ending early plays the win sound only if the minimum was met, then exits the same
            // way a win does.
            if (ScreenManager.EndLevelEarly)
            {
                if (wispsRescued >= minWisps) SoundEffectManager(levelWin, gameTime);
                ShouldExit = true;
                ScreenManager.AddScreen(new ScoreScreen(level, time, wispsRescued, timeLimit, minWisps, allWisps, "Level Ended Early",timeMinWisps), ControllingPlayer);
            }

        }
        /// <summary>
        /// Checks if a creature has captured a wisp from the followers list, returns that
        /// index or a default of 100
        /// </summary>
        public int CapturedWisp(int Direction, CircleObject Collider)
        {
            // 100 is the "none" result, and it can only collide with a real index once followers
            // holds 101 entries. The loop does not stop on a match, so if several wisps match, the
            // last index is returned.
            int index = 100;
            for (int k1 = 0; k1 < followers.Count; k1++)
            {
                if (followers[k1].Direction == Direction && followers[k1].Boundary.Collides(Collider.Boundary))
                    index = k1;
            }
            return index;
        }
        /// <summary>
        /// Checks if the player is leading any wisp
        /// </summary>
        public bool IsLeadingWisp()
        {
            // True if any follower holds a chain slot; wisps carried by creatures do not count.
            bool isLeading = false;
            for (int k1 = 0; k1 < followers.Count; k1++)
            {
                if (followers[k1].Direction > 0)
                    isLeading = true;
            }
            return isLeading;
        }

        #region Draw

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 shadow = new Vector2(5, 5);

            // A dark green fills any area the background tiles do not cover.
            ScreenManager.GraphicsDevice.Clear(new Color(2, 13, 5));

            // Begin with default settings draws sprites in call order and ignores the layer depth
            // arguments, so this batch draws background, rocks, home, bugs, wisps, flowers and the
            // player in that order.
            spriteBatch.Begin();
            // Tiles form a 2x2 grid from world (0, 0): tile 1 to the right of tile 0, tile 2 below
            // it, tile 3 diagonally, each placed through ScaleVector so it pans and zooms with the
            // player.
            spriteBatch.Draw(background[0], ScaleVector(Vector2.Zero), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
            spriteBatch.Draw(background[1], ScaleVector(new Vector2(background[0].Width,0)), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
            spriteBatch.Draw(background[2], ScaleVector(new Vector2(0,background[0].Height)), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
            spriteBatch.Draw(background[3], ScaleVector(new Vector2(background[0].Width, background[0].Height)), null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
            #region Draw Rock Shadows
            // Leaves go in their own loop first so no rock is covered by another rock's leaves.
            foreach (CircleObject rock in rocks)
            {
                //Rock shadows first

                spriteBatch.Draw(leaves, ScaleVector(rock.Position), null, Color.White, 0,
                    new Vector2(leaves.Width / 2, leaves.Height / 2), scale, SpriteEffects.None, 0f);
            }
            #endregion
            #region Draw Rock Objects
            foreach (CircleObject rock in rocks)
            {
                //Then the rocks themselves
                spriteBatch.Draw(rock.objectTexture[0], ScaleVector(rock.Position), null, rock.Color, 0,
                new Vector2(rock.Radius, rock.Radius), scale, SpriteEffects.None, 0f);
            }
            #endregion
            spriteBatch.Draw(home.objectTexture[home.Frame], ScaleVector(home.Position), null, home.Color, 0, new Vector2(home.Radius, home.Radius), scale, SpriteEffects.None, 1f);
            #region Draw Insect Objects
            foreach (CircleObject insect in bugs)
            {
                // Bugs are rotated by their heading around the sprite centre, taken as (32, 32).
                spriteBatch.Draw(insect.objectTexture[insect.Frame], ScaleVector(insect.Position), null, insect.Color, insect.Direction, new Vector2(32, 32), scale, SpriteEffects.None, 0f);
            }
            #endregion
            #region Draw Rescuee and Follower Shadows
            foreach (CircleObject rescue in rescuees)
            {
                // Rescuee shadows 
                spriteBatch.Draw(rescue.objectTexture[0], ScaleVector(rescue.Position + shadow), null, Color.Black, 0,
                new Vector2(32, 32), scale, SpriteEffects.None, 0f);
                // A wisp the player is touching, and could therefore pick up, gets a white copy at
                // 1.4 times size drawn under it as a highlight.
                if (rescue.Boundary.Collides(player.Boundary))
                    spriteBatch.Draw(rescue.objectTexture[0], ScaleVector(rescue.Position), null, Color.White, 0, new Vector2(32, 32), scale * 1.4f, SpriteEffects.None, 0f);

                spriteBatch.Draw(rescue.objectTexture[0], ScaleVector(rescue.Position), null, rescue.Color, 0,
                new Vector2(32, 32), scale, SpriteEffects.None, 0f);
            }
            foreach (CircleObject follower in followers)
            {
                // Follower Shadows
                spriteBatch.Draw(follower.objectTexture[0], ScaleVector(follower.Position + shadow), null, Color.Black, 0,
                new Vector2(32, 32), scale, SpriteEffects.None, 0f);

                spriteBatch.Draw(follower.objectTexture[0], ScaleVector(follower.Position), null, follower.Color, 0,
                new Vector2(32, 32), scale, SpriteEffects.None, 0f);
            }
            #endregion
            #region Draw Flowers
            // Flowers use origin (64, 115) and their own angle; a reflected flower is flipped
            // horizontally, and its shadow is the same sprite in black, offset by 5 units.
            foreach (Flower F in flowers)
            {
                if (F.IsReflect)
                {
                    spriteBatch.Draw(flowerTextures[F.Frame], ScaleVector(F.startPoint + shadow), null, Color.Black, F.Angle, new Vector2(64, 115), scale, SpriteEffects.FlipHorizontally, 0f);
                    spriteBatch.Draw(flowerTextures[F.Frame], ScaleVector(F.startPoint), null, F.Color, F.Angle, new Vector2(64, 115), scale, SpriteEffects.FlipHorizontally, 0f);
                }
                else
                {
                    spriteBatch.Draw(flowerTextures[F.Frame], ScaleVector(F.startPoint + shadow), null, Color.Black, F.Angle, new Vector2(64, 115), scale, SpriteEffects.None, 0f);
                    spriteBatch.Draw(flowerTextures[F.Frame], ScaleVector(F.startPoint), null, F.Color, F.Angle, new Vector2(64, 115), scale, SpriteEffects.None, 0f);
                }
                // Spores sit on the flower tip and use the flower's colour, so they show the
                // colour a wisp would be mixed with.
                if (F.IsClosed && F.Frame >= 3 && F.Frame < 8)
                    spriteBatch.Draw(sporeTextures[F.Frame - 3], ScaleVector(F.tipBoundingCircle.Center), null, F.Color, 0, new Vector2(32, 32), scale, SpriteEffects.None, 0f);
            }
            #endregion
            player.Draw(spriteBatch, ScreenManager.GraphicsDevice.Viewport, scale);
            spriteBatch.End();
            // Trees get their own batch with non-premultiplied blending, so the straight alpha in
            // their shadow colour and in the faded tree colour blends as transparency; drawn after
            // the player, they cover it. Their sway Direction is in degrees.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            #region Draw Trees
            foreach (CircleObject tree in trees)
            {
                spriteBatch.Draw(tree.objectTexture[0], ScaleVector(tree.Position + 2 * shadow), null, new Color(0,0,0,96),
                    MathHelper.ToRadians(tree.Direction),
                    new Vector2(tree.Radius, tree.Radius), scale, SpriteEffects.None, 1f);
                spriteBatch.Draw(tree.objectTexture[0], ScaleVector(tree.Position), null, tree.Color,
                    MathHelper.ToRadians(tree.Direction),
                    new Vector2(tree.Radius, tree.Radius), scale, SpriteEffects.None, 1f);
            }
            #endregion
            spriteBatch.End();
            // Third batch, drawn above the trees: traps with their vines, butterflies, the spout,
            // the selection ring and the HUD.
            spriteBatch.Begin();
            #region Draw WispTrap Objects
            foreach (CircleObject wispTrap in wispTraps)
            {
                // The vine starts at the anchor, rotated by the heading from trap to anchor, and
                // is stretched by the on-screen distance divided by 64, so it follows both zoom
                // and trap movement.
                float a = (float)Math.Atan2(-wispTrap.Position.X + wispTrap.Destination.X, wispTrap.Position.Y - wispTrap.Destination.Y);
                Vector2 difference;
                difference = ScaleVector(wispTrap.Destination) - ScaleVector(wispTrap.Position);
                float multiplyer = difference.Length() / 64;
                spriteBatch.Draw(wispTrapVineTexture, ScaleVector(wispTrap.Destination), null, Color.White, a, new Vector2(120, 30), multiplyer, SpriteEffects.None, 0f);
                spriteBatch.Draw(wispTrap.objectTexture[wispTrap.Frame], ScaleVector(wispTrap.Position + 2 * shadow), null, new Color(0,0,0,192), 0, new Vector2(128, 128), scale, SpriteEffects.None, 0f);
                spriteBatch.Draw(wispTrap.objectTexture[wispTrap.Frame], ScaleVector(wispTrap.Position), null, wispTrap.Color, 0, new Vector2(128, 128), scale, SpriteEffects.None, 0f);
            }
            #endregion
            #region Draw Butterflies
            foreach (CircleObject butterfly in butterflies)
            {
                // Butterfly shadows are offset three times as far as ground shadows, 15 units.
                spriteBatch.Draw(butterfly.objectTexture[butterfly.Frame], ScaleVector(butterfly.Position + 3 * shadow), null, Color.Black, butterfly.Direction, new Vector2(64, 64), scale, SpriteEffects.None, 0f);
                spriteBatch.Draw(butterfly.objectTexture[butterfly.Frame], ScaleVector(butterfly.Position), null, butterfly.Color, butterfly.Direction, new Vector2(64, 64), scale, SpriteEffects.None, 0f);
            }
            #endregion
                    // The spout frame index is Direction * 14 + Frame; Direction 2 at Frame 5
                    // picks slot 33, the sixth right-to-left frame.
                    if (homeSpray.isActive > 0)
            spriteBatch.Draw(homeSpray.objectTexture[(int)(homeSpray.Direction) * 14 + homeSpray.Frame], ScaleVector(homeSpray.Position), null, homeSpray.Color, 0,
                new Vector2(homeSpray.Radius, homeSpray.Radius), scale, SpriteEffects.None, 1f);
            if (wispSelect.isActive > 0)
            {
                spriteBatch.Draw(wispSelect.objectTexture[wispSelect.Frame], ScaleVector(wispSelect.Position), null, wispSelect.Color, 0,
                    new Vector2(wispSelect.Radius, wispSelect.Radius), scale, SpriteEffects.None, 1f);
                // The ring around the player is drawn at 0.8 scale in the selected wisp's colour,
                // with a white fill on top.
                spriteBatch.Draw(WispIndicator, ScaleVector(player.Position), null, wispSelect.Color, 0,
                    new Vector2(WispIndicator.Width / 2, WispIndicator.Width / 2), 0.8f * scale, SpriteEffects.None, 1f);
                spriteBatch.Draw(WispIndicatorFill, ScaleVector(player.Position), null, Color.White, 0,
                    new Vector2(WispIndicatorFill.Width / 2, WispIndicatorFill.Width / 2), 0.8f * scale, SpriteEffects.None, 1f);
            }
            Color timecolor;
            // The clock flashes red on even seconds once timeLimit has passed; the level itself
            // only runs out 30 seconds later.
            if (time.TotalSeconds > timeLimit && (int)time.TotalSeconds % 2 == 0)
                timecolor = Color.Red;
            else
                timecolor = Color.White;
            string timer = "Time: " + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            string wispnum = "Wisps: " + wispsRescued.ToString() + " / " + minWisps.ToString();
            // The timer ends 25 pixels left of centre and is placed by the width of a fixed sample
            // string, so it does not shift as the digits change; the wisp count starts 25 pixels
            // right of centre.
            ScreenManager.DrawString(spriteBatch, timer, new Vector2(viewport.Width / 2 - (ScreenManager.GetWidth(@"TIME: 00:00", FontSize) + 25), viewport.TitleSafeArea.Y + 5), FontSize, timecolor);
            ScreenManager.DrawString(spriteBatch, wispnum, new Vector2(viewport.Width / 2 + 25, viewport.TitleSafeArea.Y + 5), FontSize, Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion

        #region Sound
        public void SoundEffectManager(SoundEffect sound, GameTime gameTime)
        {
            // Nothing is played or tracked when sound effects are turned off in ScreenManager.
            if (ScreenManager.Effects)
            {
                int num;

                // Drops sounds whose start plus duration has passed, running backwards because of
                // RemoveAt.
                for (num = SoundEffects.Count - 1; num >= 0; num--)
                {
                    if (gameTime.TotalGameTime >= SoundEffects[num].start + SoundEffects[num].duration)
                    {
                        SoundEffects.RemoveAt(num);
                    }
                }

                
                // A sound is skipped if one with the same Name is still listed, so bumping two
                // trees in the same frame plays the collision sound once.
                bool noSimilarSound = true;
                foreach (SoundFX SFX in SoundEffects)
                    if (SFX.soundEffect.Name == sound.Name)
                        noSimilarSound = false;

                if (noSimilarSound)
                {
                    SoundFX soundFX = new SoundFX();
                    soundFX.Initialize(sound, gameTime);
                    SoundEffects.Add(soundFX);
                    soundFX.Play(gameTime);
                }
            }
        }
        #endregion

        #region Helper Functions
        public Vector2 ScaleVector(Vector2 old)
        {
            // Camera centred on the player: screen = viewport centre - scale * (player - point).
            // With a 1280x720 viewport, scale 0.5, the player at (1000, 1000) and a point at
            // (1200, 1000), the point is drawn at (740, 360).
            return new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2) - scale * (player.Position - old);
        }
        #endregion
    }
}
