/*
 * Runs a free-roaming 3D game on XNA. The player moves an avatar or a vehicle around a scene and
 * finds eight avatars placed at fixed points, which unlocks scene segments one by one. Five
 * delivery missions follow, ending in a fireworks loop. Update reads the gamepad, moves the player
 * through HandleAvatarInput and UpdateAvatarMovement, places the orbit camera in HandleCameraInput
 * and advances the current animation. Draw renders the scene and then calls DrawText, which draws
 * text but also runs the progress logic: proximity tests, counters, delayed content loading, music
 * and mission steps. That progress lives in float flag fields that DrawText reads and rewrites
 * every frame, so the game advances only while Draw keeps calling DrawText inside an open
 * SpriteBatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework.Media;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// This sample explains how the CustomAvatarAnimation content pipeline extension type works.
    /// </summary>
    public class CustomAvatarAnimationSampleGame : Microsoft.Xna.Framework.Game
    {
        #region Constants

        /// <summary>
        /// Starting orbit of the camera, restored whenever the right thumbstick is clicked: an arc
        /// of Pi/10 (18 degrees), a rotation of Pi around Y, and a distance of 3 that
        /// HandleCameraInput applies to both the up and back axes.
        /// </summary>
        private const float CameraDefaultArc = MathHelper.Pi / 10;
        private const float CameraDefaultRotation = MathHelper.Pi;
        private const float CameraDefaultDistance = 3;

        #endregion

        #region Fields

        // Grahpics Device
        private GraphicsDeviceManager graphics;

        /// <summary>
        /// Added to Components in the constructor with two screens, so it is updated with the game
        /// and draws its screens when base.Draw runs the registered components.
        /// </summary>
        private ScreenManager screenManager;

        // for modey choice
        private Model grassModel;

        // for MAIN GAME
        private Model groundModel;
        // for avatar loaded
        private Model groundModel2r;
        /// <summary>
        /// Segments 2 to 9 each have an r and an f model. Draw shows the r model while segNred is 0
        /// and the f model once segNfin is 1, so unlocking a segment swaps one model for the other.
        /// </summary>
        private Model groundModel2f;
        private Model groundModel3r;
        private Model groundModel3f;
        private Model groundModel4r;
        private Model groundModel4f;
        private Model groundModel5r;
        private Model groundModel5f;
        private Model groundModel6r;
        private Model groundModel6f;
        private Model groundModel7r;
        private Model groundModel7f;
        private Model groundModel8r;
        private Model groundModel8f;
        private Model groundModel9r;
        private Model groundModel9f;
        // for targets
        private Model CruiseShipModel;
        /// <summary>
        /// Mission models are drawn only after their missNtarg flag becomes 1. Flag1BModel is drawn
        /// once miss1fin is 1.
        /// </summary>
        private Model Flag1BModel;
        private Model zebra;
        private Model monorail;
        private Model CoastGuardBoat;
        private Model OilTanker;
        // for modes
        private Model avaCar;
        /// <summary>
        /// Vehicle models; Draw picks one by avamode (2 car, 3 heli, 4 jet, 5 boat) and places it
        /// at the camera position through modelPosition and modelRotation.
        /// </summary>
        private Model avaHeli;
        private Model avaJet;
        private Model avaBoat;

        // camera setup
        private Matrix world;
        /// <summary>
        /// view is rebuilt every Update by HandleCameraInput; projection is built once in
        /// LoadContent. Both are shared by every model, renderer and the placed avatars.
        /// </summary>
        private Matrix view;
        private Matrix projection;

        // text setup
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Loaded from "myFont" in LoadContent and used by every DrawString in DrawText.
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// Screen state: 0 shows the full-screen mode choice overlay and accepts B, X or Y; 1 is
        /// normal play after B; 2 skips the search and starts missions after X; 3 unlocks
        /// everything after Y and hides mission icons and the all-found message.
        /// </summary>
        private float modey = 0f;
        private float cameraArc = CameraDefaultArc;
        private float cameraRotation = CameraDefaultRotation;
        private float cameraDistance = CameraDefaultDistance;

        /// <summary>
        /// Speed factor in UpdateAvatarMovement: displacement per frame is elapsed milliseconds ×
        /// 0.0033 × travmode. At 16.67 ms a travmode of 15 moves 0.825 units, 1 moves 0.055 and 55
        /// moves about 3.03.
        /// </summary>
        private float travmode = 15f; // movement speed multiplier
        /// <summary>
        /// Starts at 3, so the helicopter is drawn until a button picks another mode. Only mode 1
        /// draws avatarRenderer.
        /// </summary>
        private float avamode = 3f; // 1 = custom avatar, 2 = car, 3 = heli, 4 = jet, 5 = boat

        private float zoomspeed = 1f;  // 0 = none , 1 = slow, 2 = fast (end result)
        private float xx = 1f;       // x axis scale
        private float yy = 1f;
        private float zz = 1f;

        /// <summary>
        /// Each of these eight points gets one avatar in LoadContent. DrawText tests both the
        /// camera and the player against a ±222 box around each point for the nearby hint, and
        /// against a ±21 box to count a find.
        /// </summary>
        Vector3 position1 = new Vector3( 656f, -200.12f, 1390f );    // target 1
        Vector3 position2 = new Vector3( 852f, -200.12f, -1412f );   // target 2
        Vector3 position3 = new Vector3( -770f, -200.12f, -1293f );  // target 3
        Vector3 position4 = new Vector3( -360f, -196.25f, 915f );    // target 4
        Vector3 position5 = new Vector3( 36f, -51f, 893f );    // target 5
        Vector3 position6 = new Vector3( -476f, -200.12f, -856f );   // target 6
        Vector3 position7 = new Vector3( -37f, -200.12f, -90f );     // target 7
        Vector3 position8 = new Vector3( 94f, -200.12f, 129f );      // target 8
        
        /// <summary>
        /// Mission goals. Each mission shows a "nearby" hint inside a wide box around its point and
        /// completes inside a smaller box; missions 1, 3 and 5 use different half-sizes per axis.
        /// </summary>
        Vector3 positionM1 = new Vector3( 0, -180, -1450f );   // mission 1 target
        Vector3 positionM2 = new Vector3( -365f, -195f, 915f );  // mission 2 target 
        Vector3 positionM3 = new Vector3( 170f, -205, -300f );  // mission 3 target 
        Vector3 positionM4 = new Vector3( 922f, -200f, -1215f );  // mission 4 target 
        Vector3 positionM5 = new Vector3( 220f, -190f, 1750f );  // mission 5 target 
        
        /// <summary>
        /// Coordinate readout in DrawText is drawn only when this is 1.
        /// </summary>
        private float showcoord = 0f;
        /// <summary>
        /// Set to 1 by DrawText while the camera or the player is inside a ±222 box of any search
        /// point. It keeps its last value while nocheck is 1, because the test is skipped then.
        /// </summary>
        private float nearby = 0f;
        /// <summary>
        /// Central progress counter. It is 0 to 8 while searching, and reaching exactly 8 triggers
        /// mission 1 and sets it to 9. The X and Y shortcuts and countup overflow force 99, and
        /// each finished mission sets 11, 21, 31, 41 or 51. Any value above 7 hides the search
        /// texts, and the exact values 1 to 8 unlock segments.
        /// </summary>
        private float foundme = 0f;
        /// <summary>
        /// When 1, both proximity passes for the search points are skipped; set once all eight are
        /// found or by the X and Y shortcuts.
        /// </summary>
        private float nocheck = 0f;
        /// <summary>
        /// Per-point latch so that standing inside a find box on many frames increments foundme
        /// only once per point.
        /// </summary>
        private float found1 = 0f;
        private float found2 = 0f;
        private float found3 = 0f;
        private float found4 = 0f;
        private float found5 = 0f;
        private float found6 = 0f;
        private float found7 = 0f;
        private float found8 = 0f;

        /// <summary>
        /// 9 marks segment N as unlocked, which hides its r model and allows its one-time sound.
        /// </summary>
        private float seg2red = 0f;
        private float seg3red = 0f;
        private float seg4red = 0f;
        private float seg5red = 0f;
        private float seg6red = 0f;
        private float seg7red = 0f;
        private float seg8red = 0f;
        private float seg9red = 0f;
        /// <summary>
        /// 1 makes Draw show the f model of segment N.
        /// </summary>
        private float seg2fin = 0f;
        private float seg3fin = 0f;
        private float seg4fin = 0f;
        private float seg5fin = 0f;
        private float seg6fin = 0f;
        private float seg7fin = 0f;
        private float seg8fin = 0f;
        private float seg9fin = 0f;
        /// <summary>
        /// Latch that goes to 9 after the unlock sound of segment N plays; the shortcuts preset it
        /// to 9 so the eight segment sounds are not played at once.
        /// </summary>
        private float seg2snd = 0f;
        private float seg3snd = 0f;
        private float seg4snd = 0f;
        private float seg5snd = 0f;
        private float seg6snd = 0f;
        private float seg7snd = 0f;
        private float seg8snd = 0f;
        private float seg9snd = 0f;

        /// <summary>
        /// Frame counter for the "found all" message, which is shown while this is below 777. The
        /// shortcuts set 9998, which trips the &gt;999 clamp and forces foundme to 99 in the same
        /// pass.
        /// </summary>
        private float countup = 0f;
        /// <summary>
        /// countfw cycles 1 to 100 to alternate the two firework images every 50 frames;
        /// countfwfade keeps counting and ends the show after 1111.
        /// </summary>
        private float countfw = 0f;
        private float countfwfade = 0f;

        /// <summary>
        /// missnum selects which mission block in DrawText runs (1 to 5 missions, 6 a one-frame
        /// message, 7 fireworks, 8 done, 99 after unlock-all). missgo is the matching trigger that
        /// the B button and the start logic test.
        /// </summary>
        private float missgo = 0f;
        private float missnum = 0f;
        /// <summary>
        /// Set to 1 when mission N is completed. It limits the completion sound to the first visit,
        /// and miss1fin also makes Draw show the flag model.
        /// </summary>
        private float miss1fin = 0f;
        private float miss2fin = 0f;
        private float miss3fin = 0f;
        private float miss4fin = 0f;
        private float miss5fin = 0f;
        /// <summary>
        /// Set to 1 when mission N begins and never cleared, so its target model stays visible in
        /// Draw from then on.
        /// </summary>
        private float miss1targ = 0f;
        private float miss2targ = 0f;
        private float miss3targ = 0f;
        private float miss4targ = 0f;
        private float miss5targ = 0f;
        
        /// <summary>
        /// Rewritten every DrawText call from Guide.IsTrialMode: 1 for the full version, 0 for
        /// trial. It selects the mode choice overlay and enables the X and Y shortcuts.
        /// </summary>
        private float purchy = 0f;       // for videogame version purchase

        /// <summary>
        /// Content loading stage: 0 waiting, 1 loading models, 2 starting music, 3 ready. Draw
        /// renders the scene only at 3.
        /// </summary>
        private float loady = 0f;
        /// <summary>
        /// Counts DrawText calls while loady is 0; at 28 the delayed load begins.
        /// </summary>
        private float loadyctr = 0f;

        /// <summary>
        /// Full-screen mode choice overlays, trial and full; mission icons and the flag icon
        /// follow.
        /// </summary>
        private Texture2D ModeChoiceTRY;
        private Texture2D ModeChoice;
        private Texture2D FlagTxtr;
        private Texture2D pizza;
        private Texture2D magnet;
        private Texture2D lifesaver;
        private Texture2D gascan;
        
        private Texture2D firework;
        private Texture2D firework2;
        /// <summary>
        /// Which firework image Draw overlays this frame; at most one is 1 at a time, because
        /// DrawText always sets both together.
        /// </summary>
        private float fw1 = 0f;
        private float fw2 = 0f;
        /// <summary>
        /// Single sound reused for mode choice, segment unlocks, mission completion and ending the
        /// fireworks.
        /// </summary>
        private SoundEffect soundEffect;

        /// <summary>
        /// Renderer for the player's own avatar, either the signed-in gamer's or a random one. It
        /// is null until one is loaded and after UnloadAvatar, and Draw shows it only when avamode
        /// is 1.
        /// </summary>
        private AvatarRenderer avatarRenderer;
        private AvatarDescription avatarDescription;
        /// <summary>
        /// Indexed by casting AnimationType to int. LoadContent fills slots 0 to 3 with presets and
        /// the Walk slot with the custom walk player.
        /// </summary>
        private IAvatarAnimation[] animations;
        /// <summary>
        /// Animation that Update advances and that Draw passes to avatarRenderer; set by
        /// PlayAnimation and by UpdateAvatarMovement.
        /// </summary>
        private AnimationType currentType;

        private GamePadState currentGamePadState;
        /// <summary>
        /// Previous frame's pad state. Comparing it with currentGamePadState turns held buttons
        /// into single presses.
        /// </summary>
        private GamePadState lastGamePadState;       // for random avatars

        /// <summary>
        /// Copied from the camera every Update, so vehicle models are drawn at the camera's
        /// position and yaw, and DrawText treats modelPosition as the camera position.
        /// </summary>
        private Vector3 modelPosition = Vector3.Zero;
        private float modelRotation = 0.0f;

        /// <summary>
        /// Placed avatars drawn every frame; filled with eight entries in LoadContent. random feeds
        /// PlayRandomIdle.
        /// </summary>
        List<Avatar> avatars = new List<Avatar>();
        Random random = new Random();
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomAvatarAnimationSampleGame()
        {
            // Create a new graphics device manager which will control
            // the graphics hardware.

            graphics = new GraphicsDeviceManager(this);

            // Set game content location.
            Content.RootDirectory = "Content";

            // 1280×720 back buffer, matching the pixel positions hard-coded for text and textures
            // in DrawText and Draw.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // Create an Avatar renderer. The renderer will take care
            // of positioning, animating, and drawing the Avatar model.

            // The SignedInGamer.SignedIn event is raised when a player
            // signs in to the game. Add an event handler that
            // loads an Avatar for this signed in player.
            Components.Add(new GamerServicesComponent(this));


            // Registered after GamerServicesComponent is added, which provides the gamer services
            // the SignedIn event and the Guide calls rely on.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            
            // Screens are added in order: background first, then the main menu.
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new LMainMenuScreen(), null); 

            // FULLSCREEN
            graphics.IsFullScreen = true;

        }

        /// <summary>
        /// Multisampling is asked for here, once the graphics device exists.
        /// </summary>
        protected override void Initialize()
        {
            // Multisampling is applied before base.Initialize, which goes on to call LoadContent.
            graphics.PreferMultiSampling = true;
            graphics.ApplyChanges();
            base.Initialize();
        }

        #endregion

        #region AvatarRenderer and Gamer Services event handlers

        /// <summary>
        /// The SignedIn event handler is called when the player
        /// signs in. We listen for signed in events so that when a
        /// player signs into the game, we can initialize an Avatar
        /// for that player.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // We are initializing the Avatar for the PlayerIndex one
            // user only so other players signing in will be ignored.
            if (e.Gamer.PlayerIndex == LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One))
            {
                // Load an Avatar for the player.
                LoadAvatar(e.Gamer);
            }
        }

        /// <summary>
        /// Helper method used to load the avatar for a gamer.
        /// </summary>
        private void LoadAvatar(Gamer gamer)
        {
            // Unload the fallback Avatar if it is loaded since we
            // are going to load the Avatar for the player.

            UnloadAvatar();
            // Asynchronous request; LoadAvatarDescription runs later with the result. Until then
            // avatarRenderer is null, because UnloadAvatar has just cleared it.
            AvatarDescription.BeginGetFromGamer(gamer,
                LoadAvatarDescription, null);
        }

        /// <summary>
        /// Callback method used to actually load the Avatar description.
        /// </summary>
        private void LoadAvatarDescription(IAsyncResult result)
        {
            // Must be paired with the BeginGetFromGamer call that produced this result.
            avatarDescription = AvatarDescription.EndGetFromGamer(result);
            if (avatarDescription.IsValid)
            {
                // Any avatar loaded while this description was pending is replaced, so unload it first.
                UnloadAvatar();
                // The renderer takes the projection as it stands when the callback runs. View and
                // World are set later, each Update, by HandleCameraInput and UpdateAvatarMovement.
                avatarRenderer = new AvatarRenderer(avatarDescription);
                avatarRenderer.Projection = projection;
            }
            else
            {
                // If the avatar description is not valid, don't try to load
                // it further.
                LoadRandomAvatar();
            }
        }

        /// <summary>
        /// Helper method used to create a random fallback avatar.
        /// </summary>
        private void LoadRandomAvatar()
        {
            // The old renderer is disposed first so that only one renderer exists at a time.
            UnloadAvatar();
            avatarDescription = AvatarDescription.CreateRandom();
            avatarRenderer = new AvatarRenderer(avatarDescription);
            avatarRenderer.Projection = projection;
        }

        /// <summary>
        /// Helper method that unloads an already loaded avatar.
        /// </summary>
        private void UnloadAvatar()
        {
            // Safe to call repeatedly: it does nothing when no renderer is loaded, and leaves the
            // field null so later null checks skip drawing.
            if (avatarRenderer != null)
            {
                avatarRenderer.Dispose();
                avatarRenderer = null;
            }
        }

        #endregion

        #region LoadContent

        /// <summary>
        /// Loads your graphic content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Fonts, overlays, icons, firework frames and the sound load here at start-up. The
            // scene models and music load later, from DrawText once loadyctr reaches 28.
            font = Content.Load<SpriteFont>("myFont");

            // load gamemode textures
            ModeChoiceTRY = Content.Load<Texture2D>("ModeChoiceTRY");
            ModeChoice = Content.Load<Texture2D>("ModeChoice");

            // load flag texture
            FlagTxtr = Content.Load<Texture2D>("FlagIMG");

            // load firework texture
            firework = Content.Load<Texture2D>("fireworks");
            firework2 = Content.Load<Texture2D>("fireworks2");

            // load sound effect
            soundEffect = Content.Load<SoundEffect>("appear");
            
            // load missions
            pizza = Content.Load<Texture2D>("pizza");
            magnet = Content.Load<Texture2D>("magnet");
            lifesaver = Content.Load<Texture2D>("lifesaver");
            gascan = Content.Load<Texture2D>("gascan");
            
            
            // When not provided with a specific Avatar animation,
            // assume the player isn't logged in and load some
            // fallback animations from XNA
            animations = new IAvatarAnimation[9];
            for (int i = 0; i < 4; i++)
            {
                // Each loop index is cast directly to a preset, so slots 0 to 3 hold the first
                // four AvatarAnimationPreset values.
                animations[i] = new AvatarAnimation((AvatarAnimationPreset)i);
            }

            // load a custom animation
            CustomAvatarAnimationData customAvatarAnimationData = 
                   Content.Load<CustomAvatarAnimationData>("Walk");
            
            // The custom walk from the content pipeline is wrapped in CustomAvatarAnimationPlayer
            // and stored at the Walk slot, which Update loops while walking.
            animations[(int)AnimationType.Walk] = new CustomAvatarAnimationPlayer(customAvatarAnimationData.Name,customAvatarAnimationData.Length,
                   customAvatarAnimationData.Keyframes, customAvatarAnimationData.ExpressionKeyframes);

            // Gives currentType a valid, reset animation before the first Update reads it.
            PlayRandomIdle();

            // Set up project matrix
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                GraphicsDevice.Viewport.AspectRatio, 0.01f, 99999.9f);

            // create a world matrix
            world = Matrix.Identity;

            // Here i create 8 avatars at fixed positions and give them a random rotation
            Random rnd1 = new Random();
            // Angle in [0, 2π) for a random facing.
            float randAngle1 = (float)rnd1.NextDouble() * MathHelper.TwoPi;
            Avatar avatar1 = new Avatar();
            // Rotation is applied before translation, so each avatar turns around its own origin
            // and then moves to its point; reversing the order would swing it around the world
            // origin.
            avatar1.World = Matrix.CreateRotationY(randAngle1) * Matrix.CreateTranslation(position1);
            avatars.Add(avatar1);

            // Avatars 2 to 8 repeat the same steps at position2 to position8, giving one avatar
            // per search point.
            Random rnd2 = new Random();
            float randAngle2 = (float)rnd2.NextDouble() * MathHelper.TwoPi;
            Avatar avatar2 = new Avatar();
            avatar2.World = Matrix.CreateRotationY(randAngle2) * Matrix.CreateTranslation(position2);
            avatars.Add(avatar2);

            Random rnd3 = new Random();
            float randAngle3 = (float)rnd3.NextDouble() * MathHelper.TwoPi;
            Avatar avatar3 = new Avatar();
            avatar3.World = Matrix.CreateRotationY(randAngle3) * Matrix.CreateTranslation(position3);
            avatars.Add(avatar3);

            Random rnd4 = new Random();
            float randAngle4 = (float)rnd4.NextDouble() * MathHelper.TwoPi;
            Avatar avatar4 = new Avatar();
            avatar4.World = Matrix.CreateRotationY(randAngle4) * Matrix.CreateTranslation(position4);
            avatars.Add(avatar4);

            Random rnd5 = new Random();
            float randAngle5 = (float)rnd5.NextDouble() * MathHelper.TwoPi;
            Avatar avatar5 = new Avatar();
            avatar5.World = Matrix.CreateRotationY(randAngle5) * Matrix.CreateTranslation(position5);
            avatars.Add(avatar5);

            Random rnd6 = new Random();
            float randAngle6 = (float)rnd6.NextDouble() * MathHelper.TwoPi;
            Avatar avatar6 = new Avatar();
            avatar6.World = Matrix.CreateRotationY(randAngle6) * Matrix.CreateTranslation(position6);
            avatars.Add(avatar6);

            Random rnd7 = new Random();
            float randAngle7 = (float)rnd7.NextDouble() * MathHelper.TwoPi;
            Avatar avatar7 = new Avatar();
            avatar7.World = Matrix.CreateRotationY(randAngle7) * Matrix.CreateTranslation(position7);
            avatars.Add(avatar7);

            Random rnd8 = new Random();
            float randAngle8 = (float)rnd8.NextDouble() * MathHelper.TwoPi;
            Avatar avatar8 = new Avatar();
            avatar8.World = Matrix.CreateRotationY(randAngle8) * Matrix.CreateTranslation(position8);
            avatars.Add(avatar8);
        }

        #endregion

        #region Update

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Handle gamer input.
            lastGamePadState = currentGamePadState;
            // Shifts the current state into lastGamePadState first, so each press is seen for
            // exactly one Update.
            currentGamePadState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            // Player movement runs before the camera, so HandleCameraInput centres on the position
            // moved this frame.
            HandleAvatarInput(gameTime);
            // Also refreshes modelPosition and modelRotation, which Draw and DrawText read.
            HandleCameraInput();

            // Update animation players.
            bool isWalking = (currentType == AnimationType.Walk);
            // The second argument is the loop flag: the walk loops while moving, and idles play
            // once.
            animations[(int)currentType].Update(gameTime.ElapsedGameTime, isWalking);

            // When a non-looping idle reaches its end, another random idle starts, so the avatar
            // never freezes on a last frame.
            if (!isWalking && (animations[(int)currentType].CurrentPosition ==
                animations[(int)currentType].Length))
            {
                PlayRandomIdle();
            }
            // Lets registered components, including the screen manager, update.
            base.Update(gameTime);
        }

        /// <summary>
        /// Called from Draw between spriteBatch.Begin and End. Beyond drawing text, it holds the
        /// game's progress logic: mode choice input, proximity tests, find counting, segment
        /// unlocks, delayed loading and music, mission steps and fireworks timing. Its steps run in
        /// order and later steps read values that earlier steps changed in the same call.
        /// </summary>
        private void DrawText()
        {
            // Player position taken from the world matrix that UpdateAvatarMovement moves.
            Vector3 avaPos = world.Translation;
            // Position copied from the camera in HandleCameraInput; every proximity test below
            // accepts either this or avaPos.
            Vector3 camPos = modelPosition;
            if (showcoord == 1f)
            {
                spriteBatch.DrawString(font, "AvaPos X = " + avaPos.X.ToString(), new Vector2(135, 5), Color.Yellow);
                spriteBatch.DrawString(font, "AvaPos Y = " + avaPos.Y.ToString(), new Vector2(135, 25), Color.Yellow);
                spriteBatch.DrawString(font, "AvaPos Z = " + avaPos.Z.ToString(), new Vector2(135, 45), Color.Yellow);

                spriteBatch.DrawString(font, "CamPos X = " + camPos.X.ToString(), new Vector2(135, 65), Color.Yellow);
                spriteBatch.DrawString(font, "CamPos Y = " + camPos.Y.ToString(), new Vector2(135, 85), Color.Yellow);
                spriteBatch.DrawString(font, "CamPos Z = " + camPos.Z.ToString(), new Vector2(135, 105), Color.Yellow);
            }

            // purchy is refreshed every call, so a change of trial state takes effect on the next
            // frame.
            if (Guide.IsTrialMode == false)
                { purchy = 1f; }
            if (Guide.IsTrialMode == true)
                { purchy = 0f; }


            // CHOOSE MODE FIRST--------------
            if (modey == 0)
            {
                
                // B leaves the mode choice screen into normal play.
                if (currentGamePadState.Buttons.B == ButtonState.Pressed &&
                   lastGamePadState.Buttons.B != ButtonState.Pressed)
                {
                    soundEffect.Play();
                    modey = 1f;
                }

                // for videogame version
                if (purchy == 1)
                {
                    // X, full version only: marks all eight points found and all segments
                    // unlocked, then starts the missions (modey 2).
                    if (currentGamePadState.Buttons.X == ButtonState.Pressed &&
                       lastGamePadState.Buttons.X != ButtonState.Pressed)
                    {
                        // Every segment is switched to its f model at once.
                        seg2red = 9f;
                        seg2fin = 1f;
                        seg3red = 9f;
                        seg3fin = 1f;
                        seg4red = 9f;
                        seg4fin = 1f;
                        seg5red = 9f;
                        seg5fin = 1f;
                        seg6red = 9f;
                        seg6fin = 1f;
                        seg7red = 9f;
                        seg7fin = 1f;
                        seg8red = 9f;
                        seg8fin = 1f;
                        seg9red = 9f;
                        seg9fin = 1f;

                        soundEffect.Play();

                        found1 = 1f;
                        found2 = 1f;
                        found3 = 1f;
                        found4 = 1f;
                        found5 = 1f;
                        found6 = 1f;
                        found7 = 1f;
                        found8 = 1f;

                        // Sound latches are preset to 9 so the eight unlock sounds do not play
                        // together; the single Play above replaces them.
                        seg2snd = 9f;
                        seg3snd = 9f;
                        seg4snd = 9f;
                        seg5snd = 9f;
                        seg6snd = 9f;
                        seg7snd = 9f;
                        seg8snd = 9f;
                        seg9snd = 9f;

                        // Adds 8 to any finds made so far, e.g. 3 becomes 11. Later in this same
                        // call the countup clamp forces 99 anyway.
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;

                        // Picked up by the missgo == 1 step further down this same call, which
                        // starts mission 1.
                        missgo = 1;
                        // 9998 hides the count and the all-found message and trips the >999 clamp
                        // below, which sets foundme to 99.
                        countup = 9998f;   // avatar found condition reset
                        nocheck = 1;    // stops checking
                        modey = 2f;
                    }
                }

                // unlock all for videogame version
                if (purchy == 1)
                {
                    // Y, full version only: the same unlock as X, but every mission target is
                    // shown at once and no mission runs (modey 3).
                    if (currentGamePadState.Buttons.Y == ButtonState.Pressed &&
                       lastGamePadState.Buttons.Y != ButtonState.Pressed)
                    {
                        seg2red = 9f;
                        seg2fin = 1f;
                        seg3red = 9f;
                        seg3fin = 1f;
                        seg4red = 9f;
                        seg4fin = 1f;
                        seg5red = 9f;
                        seg5fin = 1f;
                        seg6red = 9f;
                        seg6fin = 1f;
                        seg7red = 9f;
                        seg7fin = 1f;
                        seg8red = 9f;
                        seg8fin = 1f;
                        seg9red = 9f;
                        seg9fin = 1f;

                        soundEffect.Play();

                        found1 = 1f;
                        found2 = 1f;
                        found3 = 1f;
                        found4 = 1f;
                        found5 = 1f;
                        found6 = 1f;
                        found7 = 1f;
                        found8 = 1f;

                        seg2snd = 9f;
                        seg3snd = 9f;
                        seg4snd = 9f;
                        seg5snd = 9f;
                        seg6snd = 9f;
                        seg7snd = 9f;
                        seg8snd = 9f;
                        seg9snd = 9f;

                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;
                        foundme = foundme + 1;

                        // missnum 99 matches no mission block, so no mission text or icon appears,
                        // while every missNtarg being 1 makes Draw show all targets.
                        missgo = 99f;
                        missnum = 99f;
                        miss1targ = 1;
                        miss2targ = 1;
                        miss3targ = 1;
                        miss4targ = 1;
                        miss5targ = 1;

                        countup = 9998f;   // avatar found condition reset
                        nocheck = 1;    // stops checking
                        modey = 3f;
                    }
                }

 
            }

            // Skipped once nocheck is 1, so nearby then keeps whatever value it last had.
            if (nocheck == 0)  // nocheck = 1 when choose
            {

            // Axis-aligned box test with open bounds: e.g. around position1 (656, -200.12, 1390)
            // the camera counts only for X in (434, 878), Y in (-422.12, 22.88) and Z in (1168,
            // 1612). The else-if chain stops at the first point that matches.
            if (camPos.X < position1.X + 222 && camPos.X > position1.X - 222 &&
              camPos.Y < position1.Y + 222 && camPos.Y > position1.Y - 222 &&
              camPos.Z < position1.Z + 222 && camPos.Z > position1.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position1.X + 222 && avaPos.X > position1.X - 222 &&
              avaPos.Y < position1.Y + 222 && avaPos.Y > position1.Y - 222 &&
              avaPos.Z < position1.Z + 222 && avaPos.Z > position1.Z - 222)
            {
                nearby = 1f;
            }
            else if (camPos.X < position2.X + 222 && camPos.X > position2.X - 222 &&
              camPos.Y < position2.Y + 222 && camPos.Y > position2.Y - 222 &&
              camPos.Z < position2.Z + 222 && camPos.Z > position2.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position2.X + 222 && avaPos.X > position2.X - 222 &&
              avaPos.Y < position2.Y + 222 && avaPos.Y > position2.Y - 222 &&
              avaPos.Z < position2.Z + 222 && avaPos.Z > position2.Z - 222)
            {
                nearby = 1f;
            }
            else if (camPos.X < position3.X + 222 && camPos.X > position3.X - 222 &&
              camPos.Y < position3.Y + 222 && camPos.Y > position3.Y - 222 &&
              camPos.Z < position3.Z + 222 && camPos.Z > position3.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position3.X + 222 && avaPos.X > position3.X - 222 &&
              avaPos.Y < position3.Y + 222 && avaPos.Y > position3.Y - 222 &&
              avaPos.Z < position3.Z + 222 && avaPos.Z > position3.Z - 222)
            {
                nearby = 1f;
            }
            else if (camPos.X < position4.X + 222 && camPos.X > position4.X - 222 &&
              camPos.Y < position4.Y + 222 && camPos.Y > position4.Y - 222 &&
              camPos.Z < position4.Z + 222 && camPos.Z > position4.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position4.X + 222 && avaPos.X > position4.X - 222 &&
              avaPos.Y < position4.Y + 222 && avaPos.Y > position4.Y - 222 &&
              avaPos.Z < position4.Z + 222 && avaPos.Z > position4.Z - 222)
            {
                nearby = 1f;
            }
            else if (camPos.X < position5.X + 222 && camPos.X > position5.X - 222 &&
              camPos.Y < position5.Y + 222 && camPos.Y > position5.Y - 222 &&
              camPos.Z < position5.Z + 222 && camPos.Z > position5.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position5.X + 222 && avaPos.X > position5.X - 222 &&
              avaPos.Y < position5.Y + 222 && avaPos.Y > position5.Y - 222 &&
              avaPos.Z < position5.Z + 222 && avaPos.Z > position5.Z - 222)
            {
                nearby = 1f;
            }
             else if (camPos.X < position6.X + 222 && camPos.X > position6.X - 222 &&
              camPos.Y < position6.Y + 222 && camPos.Y > position6.Y - 222 &&
              camPos.Z < position6.Z + 222 && camPos.Z > position6.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position6.X + 222 && avaPos.X > position6.X - 222 &&
              avaPos.Y < position6.Y + 222 && avaPos.Y > position6.Y - 222 &&
              avaPos.Z < position6.Z + 222 && avaPos.Z > position6.Z - 222)
            {
                nearby = 1f;
            }
            else if (camPos.X < position7.X + 222 && camPos.X > position7.X - 222 &&
              camPos.Y < position7.Y + 222 && camPos.Y > position7.Y - 222 &&
              camPos.Z < position7.Z + 222 && camPos.Z > position7.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position7.X + 222 && avaPos.X > position7.X - 222 &&
              avaPos.Y < position7.Y + 222 && avaPos.Y > position7.Y - 222 &&
              avaPos.Z < position7.Z + 222 && avaPos.Z > position7.Z - 222)
            {
                nearby = 1f;
            }
             else if (camPos.X < position8.X + 222 && camPos.X > position8.X - 222 &&
              camPos.Y < position8.Y + 222 && camPos.Y > position8.Y - 222 &&
              camPos.Z < position8.Z + 222 && camPos.Z > position8.Z - 222)
            {
                nearby = 1f;
            }
            else if (avaPos.X < position8.X + 222 && avaPos.X > position8.X - 222 &&
              avaPos.Y < position8.Y + 222 && avaPos.Y > position8.Y - 222 &&
              avaPos.Z < position8.Z + 222 && avaPos.Z > position8.Z - 222)
            {
                nearby = 1f;
            }
            else
            {
                // Reached only when neither the camera nor the player is inside any of the eight
                // boxes.
                nearby = 0f;
            }
            }

            if (nearby == 1f)
            {
                // The hint is suppressed once all eight are found, and also while countup is 77 or
                // more.
                if (foundme < 8f)
                {
                    if (countup < 77f) 
                    {
                        // Drawn three times: two black copies offset by (-2,-2) and (+2,+2), then
                        // white on top, for a shadowed outline. The other messages use the same
                        // pattern.
                        spriteBatch.DrawString(font, "AN  AVATAR  IS  NEARBY  .  .  .", new Vector2(133, 128), Color.Black);
                        spriteBatch.DrawString(font, "AN  AVATAR  IS  NEARBY  .  .  .", new Vector2(137, 132), Color.Black);
                        spriteBatch.DrawString(font, "AN  AVATAR  IS  NEARBY  .  .  .", new Vector2(135, 130), Color.White);
                    }
                }     
            }

            if (nocheck == 0f)
            {

                // A find needs the camera or the player within ±21 on every axis of the point.
                // Each point is tested independently, so standing where two boxes overlap counts
                // both in one frame.
                if ((camPos.X < position1.X + 21 && camPos.X > position1.X - 21 &&
                   camPos.Y < position1.Y + 21 && camPos.Y > position1.Y - 21 &&
                   camPos.Z < position1.Z + 21 && camPos.Z > position1.Z - 21) ||
                     (avaPos.X < position1.X + 21 && avaPos.X > position1.X - 21 &&
                   avaPos.Y < position1.Y + 21 && avaPos.Y > position1.Y - 21 &&
                   avaPos.Z < position1.Z + 21 && avaPos.Z > position1.Z - 21))
            {
                // The found latch makes a point count once even if the player stays in its box for
                // many frames.
                if (found1 == 0)
                {
                    foundme = foundme + 1;
                    found1 = 1f;
                }
            }

                if ((camPos.X < position2.X + 21 && camPos.X > position2.X - 21 &&
                   camPos.Y < position2.Y + 21 && camPos.Y > position2.Y - 21 &&
                   camPos.Z < position2.Z + 21 && camPos.Z > position2.Z - 21) ||
                     (avaPos.X < position2.X + 21 && avaPos.X > position2.X - 21 &&
                   avaPos.Y < position2.Y + 21 && avaPos.Y > position2.Y - 21 &&
                   avaPos.Z < position2.Z + 21 && avaPos.Z > position2.Z - 21))
                {
                    if (found2 == 0)
                    {
                        foundme = foundme + 1;
                        found2 = 1f;
                    }
                }

                if ((camPos.X < position3.X + 21 && camPos.X > position3.X - 21 &&
                   camPos.Y < position3.Y + 21 && camPos.Y > position3.Y - 21 &&
                   camPos.Z < position3.Z + 21 && camPos.Z > position3.Z - 21) ||
                     (avaPos.X < position3.X + 21 && avaPos.X > position3.X - 21 &&
                   avaPos.Y < position3.Y + 21 && avaPos.Y > position3.Y - 21 &&
                   avaPos.Z < position3.Z + 21 && avaPos.Z > position3.Z - 21))
                {
                    if (found3 == 0)
                    {
                        foundme = foundme + 1;
                        found3 = 1f;
                    }
                }

                if ((camPos.X < position4.X + 21 && camPos.X > position4.X - 21 &&
                   camPos.Y < position4.Y + 21 && camPos.Y > position4.Y - 21 &&
                   camPos.Z < position4.Z + 21 && camPos.Z > position4.Z - 21) ||
                     (avaPos.X < position4.X + 21 && avaPos.X > position4.X - 21 &&
                   avaPos.Y < position4.Y + 21 && avaPos.Y > position4.Y - 21 &&
                   avaPos.Z < position4.Z + 21 && avaPos.Z > position4.Z - 21))
                {
                    if (found4 == 0)
                    {
                        foundme = foundme + 1;
                        found4 = 1f;
                    }
                }

                if ((camPos.X < position5.X + 21 && camPos.X > position5.X - 21 &&
                   camPos.Y < position5.Y + 21 && camPos.Y > position5.Y - 21 &&
                   camPos.Z < position5.Z + 21 && camPos.Z > position5.Z - 21) ||
                     (avaPos.X < position5.X + 21 && avaPos.X > position5.X - 21 &&
                   avaPos.Y < position5.Y + 21 && avaPos.Y > position5.Y - 21 &&
                   avaPos.Z < position5.Z + 21 && avaPos.Z > position5.Z - 21))
                {
                    if (found5 == 0)
                    {
                        foundme = foundme + 1;
                        found5 = 1f;
                    }
                }

                if ((camPos.X < position6.X + 21 && camPos.X > position6.X - 21 &&
                   camPos.Y < position6.Y + 21 && camPos.Y > position6.Y - 21 &&
                   camPos.Z < position6.Z + 21 && camPos.Z > position6.Z - 21) ||
                     (avaPos.X < position6.X + 21 && avaPos.X > position6.X - 21 &&
                   avaPos.Y < position6.Y + 21 && avaPos.Y > position6.Y - 21 &&
                   avaPos.Z < position6.Z + 21 && avaPos.Z > position6.Z - 21))
                {
                    if (found6 == 0)
                    {
                        foundme = foundme + 1;
                        found6 = 1f;
                    }
                }

                if ((camPos.X < position7.X + 21 && camPos.X > position7.X - 21 &&
                   camPos.Y < position7.Y + 21 && camPos.Y > position7.Y - 21 &&
                   camPos.Z < position7.Z + 21 && camPos.Z > position7.Z - 21) ||
                     (avaPos.X < position7.X + 21 && avaPos.X > position7.X - 21 &&
                   avaPos.Y < position7.Y + 21 && avaPos.Y > position7.Y - 21 &&
                   avaPos.Z < position7.Z + 21 && avaPos.Z > position7.Z - 21))
                {
                    if (found7 == 0)
                    {
                        foundme = foundme + 1;
                        found7 = 1f;
                    }
                }

                if ((camPos.X < position8.X + 21 && camPos.X > position8.X - 21 &&
                   camPos.Y < position8.Y + 21 && camPos.Y > position8.Y - 21 &&
                   camPos.Z < position8.Z + 21 && camPos.Z > position8.Z - 21) ||
                     (avaPos.X < position8.X + 21 && avaPos.X > position8.X - 21 &&
                   avaPos.Y < position8.Y + 21 && avaPos.Y > position8.Y - 21 &&
                   avaPos.Z < position8.Z + 21 && avaPos.Z > position8.Z - 21))
                {
                    if (found8 == 0)
                    {
                        foundme = foundme + 1;
                        found8 = 1f;
                    }
                }
            }


            // load the scene content after a short delay
            if (loady == 0f)
            {
               // Counts DrawText calls, not elapsed time, so the delay depends on how often Draw
               // runs.
               loadyctr = loadyctr + 1;
            }
            if (loadyctr == 28)
            {
                loady = 1f;
                // Moving the counter past 28 stops this equality from matching again; loady also
                // leaves 0 here, which stops the counting.
                loadyctr = 38;
            }
            if (loady == 1f)
            {
                // Every scene, target and vehicle model loads in this single call. Draw skips all
                // of them until loady reaches 3, which happens two steps later in this same call.
                grassModel = Content.Load<Model>("BlueGrassy4");
                groundModel = Content.Load<Model>("scene");
                groundModel2r = Content.Load<Model>("scene2red");
                groundModel2f = Content.Load<Model>("scene2fin");
                groundModel3r = Content.Load<Model>("scene3red");
                groundModel3f = Content.Load<Model>("scene3fin");
                groundModel4r = Content.Load<Model>("scene4red");
                groundModel4f = Content.Load<Model>("scene4fin");
                groundModel5r = Content.Load<Model>("scene5red");
                groundModel5f = Content.Load<Model>("scene5fin");
                groundModel6r = Content.Load<Model>("scene6red");
                groundModel6f = Content.Load<Model>("scene6fin");
                groundModel7r = Content.Load<Model>("scene7red");
                groundModel7f = Content.Load<Model>("scene7fin");
                groundModel8r = Content.Load<Model>("scene8red");
                groundModel8f = Content.Load<Model>("scene8fin");
                groundModel9r = Content.Load<Model>("scene9red");
                groundModel9f = Content.Load<Model>("scene9fin");

                CruiseShipModel = Content.Load<Model>("CruiseShip");
                Flag1BModel = Content.Load<Model>("Flag1B");
                zebra = Content.Load<Model>("zebra");
                monorail = Content.Load<Model>("monorail");
                CoastGuardBoat = Content.Load<Model>("CoastGuardBoat");
                OilTanker = Content.Load<Model>("OilTanker");

                avaCar = Content.Load<Model>("AvaCar1");
                avaHeli = Content.Load<Model>("AvaHeli1");
                avaJet = Content.Load<Model>("AvaJet1");
                avaBoat = Content.Load<Model>("AvaBoat1");

                // Moving to 2 means the loads above never repeat.
                loady = 2f;
            }

            // start the background music
            if (loady == 2f)
            {
                // Music starts in the same call as the load, right after it, and loops.
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(Content.Load<Song>("music"));

                // Stage 3 is final; Draw tests for it before touching any scene model.
                loady = 3f;  // content loaded and music started
            }


            // found all my friends!
            if (countup < 99)
            {
                // The running count is shown only while fewer than 8 are found and countup is
                // below 99.
                if (foundme < 8)
                {
                    spriteBatch.DrawString(font, "AVATARS  FOUND  =  " + foundme.ToString(), new Vector2(133, 153), Color.Black);
                    spriteBatch.DrawString(font, "AVATARS  FOUND  =  " + foundme.ToString(), new Vector2(137, 157), Color.Black);
                    spriteBatch.DrawString(font, "AVATARS  FOUND  =  " + foundme.ToString(), new Vector2(135, 155), Color.Yellow);
                }    
            }

            if (foundme > 7f)
            {
                if (modey != 3f)  // modey = 3f is unlock all
                {
                    // countup increases only while this message shows, so it stays visible for 777
                    // frames and then stops. The shortcuts set countup to 9998, which skips it.
                    if (countup < 777)
                    {
                        spriteBatch.DrawString(font, "YOU  FOUND  ALL  AVATARS !", new Vector2(133, 178), Color.Black);
                        spriteBatch.DrawString(font, "YOU  FOUND  ALL  AVATARS !", new Vector2(137, 182), Color.Black);
                        spriteBatch.DrawString(font, "YOU  FOUND  ALL  AVATARS !", new Vector2(135, 180), Color.Yellow);

                        spriteBatch.DrawString(font, "GOOD  JOB  !", new Vector2(133, 203), Color.Black);
                        spriteBatch.DrawString(font, "GOOD  JOB  !", new Vector2(137, 207), Color.Black);
                        spriteBatch.DrawString(font, "GOOD  JOB  !", new Vector2(135, 205), Color.Yellow);

                        countup = countup + 1;

                    }
                }
            }

            // Reached only through the shortcuts' 9998; the clamp keeps countup at 999 and sets
            // foundme to 99, which keeps the search texts hidden.
            if (countup > 999)
            {
                countup = 999;
                foundme = 99;  // stop checks with 99
            }

            // Shown for as long as the search is incomplete.
            if (foundme < 8f)
            {
                spriteBatch.DrawString(font, "FIND MORE AVATARS TO UNLOCK MORE OF THE MAP", new Vector2(133, 43), Color.Black);
                spriteBatch.DrawString(font, "FIND MORE AVATARS TO UNLOCK MORE OF THE MAP", new Vector2(137, 47), Color.Black);
                spriteBatch.DrawString(font, "FIND MORE AVATARS TO UNLOCK MORE OF THE MAP", new Vector2(135, 45), Color.Yellow);
            }

            // Each find count unlocks the next segment: 1 unlocks segment 2, 2 unlocks segment 3,
            // and so on, so segment N opens at N−1 finds. The flags are never cleared, so earlier
            // segments stay open as the count rises.
            if (foundme == 1f)
            {
                seg2red = 9f;
                seg2fin = 1f;
            }
            if (foundme == 2f)
            {
                seg3red = 9f;
                seg3fin = 1f;
            }
            if (foundme == 3f)
            {
                seg4red = 9f;
                seg4fin = 1f;
            }
            if (foundme == 4f)
            {
                seg5red = 9f;
                seg5fin = 1f;
            }
            if (foundme == 5f)
            {
                seg6red = 9f;
                seg6fin = 1f;
            }
            if (foundme == 6f)
            {
                seg7red = 9f;
                seg7fin = 1f;
            }
            if (foundme == 7f)
            {
                seg8red = 9f;
                seg8fin = 1f;
            }
            if (foundme == 8f)
            {
                seg9red = 9f;
                seg9fin = 1f;
            }

            // NEW SEGMENT FOUND soundEffect
            if (seg2red == 9)
            {
                // The snd latch makes each unlock sound play once, on the first frame its segment
                // is marked 9.
                if (seg2snd == 0)
                {
                    soundEffect.Play();
                    seg2snd = 9f;
                }
            }
            if (seg3red == 9)
            {
                if (seg3snd == 0)
                {
                    soundEffect.Play();
                    seg3snd = 9f;
                }
            }
            if (seg4red == 9)
            {
                if (seg4snd == 0)
                {
                    soundEffect.Play();
                    seg4snd = 9f;
                }
            }
            if (seg5red == 9)
            {
                if (seg5snd == 0)
                {
                    soundEffect.Play();
                    seg5snd = 9f;
                }
            }
            if (seg6red == 9)
            {
                if (seg6snd == 0)
                {
                    soundEffect.Play();
                    seg6snd = 9f;
                }
            }
            if (seg7red == 9)
            {
                if (seg7snd == 0)
                {
                    soundEffect.Play();
                    seg7snd = 9f;
                }
            }
            if (seg8red == 9)
            {
                if (seg8snd == 0)
                {
                    soundEffect.Play();
                    seg8snd = 9f;
                }
            }
            if (seg9red == 9)
            {
                if (seg9snd == 0)
                {
                    soundEffect.Play();
                    seg9snd = 9f;
                }
            }

            // unlocked everything - trigger 1st mission start
            if (foundme == 8f)
            {
                // Mission 1 is started only outside unlock-all mode; foundme 9 stops this block
                // from running again, since it tests for exactly 8.
                if (modey != 3f)  // modey = 3f is unlock all
                {
                    missgo = 1f;
                    foundme = 9f;  // stops this from happening again
                }
                // Set even in unlock-all mode, so the proximity passes stop once all points are
                // found.
                nocheck = 1f;
            }

            // shows the first mission text  (always nocheck)
            if (missgo == 1)
            {
                // Moving missgo to 9 makes this one-time step; missnum now drives the mission
                // blocks below.
                missnum = 1;
                missgo = 9;
            }

            // Mission blocks are plain ifs in sequence, so when one sets missnum to the next
            // value, the next block also runs in this same call and draws its text at once.
            if (missnum == 1)
            {
                // The target is lit as soon as the mission begins, so Draw shows the cruise ship
                // while the player searches for it.
                miss1targ = 1;
                spriteBatch.DrawString(font, "MISSION 1 : TAKE THE FLAG TO THE CRUISE SHIP", new Vector2(233, 603), Color.Black);
                spriteBatch.DrawString(font, "MISSION 1 : TAKE THE FLAG TO THE CRUISE SHIP", new Vector2(237, 607), Color.Black);
                spriteBatch.DrawString(font, "MISSION 1 : TAKE THE FLAG TO THE CRUISE SHIP", new Vector2(235, 605), Color.Yellow);

                // Indicator - Mission 1
                if ((camPos.X < positionM1.X + 250 && camPos.X > positionM1.X - 250 &&
                   camPos.Y < positionM1.Y + 250 && camPos.Y > positionM1.Y - 250 &&
                   camPos.Z < positionM1.Z + 250 && camPos.Z > positionM1.Z - 250) ||
                     (avaPos.X < positionM1.X + 250 && avaPos.X > positionM1.X - 250 &&
                   avaPos.Y < positionM1.Y + 250 && avaPos.Y > positionM1.Y - 250 &&
                   avaPos.Z < positionM1.Z + 250 && avaPos.Z > positionM1.Z - 250))
                {
                    spriteBatch.DrawString(font, "( CRUISE SHIP IS NEARBY )", new Vector2(233, 578), Color.Black);
                    spriteBatch.DrawString(font, "( CRUISE SHIP IS NEARBY )", new Vector2(237, 582), Color.Black);
                    spriteBatch.DrawString(font, "( CRUISE SHIP IS NEARBY )", new Vector2(235, 580), Color.LightGreen);
                }

                // Completion box is narrower on Y and Z: X in (-100, 100), Y in (-205, -155) and Z
                // in (-1475, -1425) around positionM1.
                if ((camPos.X < positionM1.X + 100 && camPos.X > positionM1.X - 100 &&
                   camPos.Y < positionM1.Y + 25 && camPos.Y > positionM1.Y - 25 &&
                   camPos.Z < positionM1.Z + 25 && camPos.Z > positionM1.Z - 25) ||
                     (avaPos.X < positionM1.X + 100 && avaPos.X > positionM1.X - 100 &&
                   avaPos.Y < positionM1.Y + 25 && avaPos.Y > positionM1.Y - 25 &&
                   avaPos.Z < positionM1.Z + 25 && avaPos.Z > positionM1.Z - 25))
                {
                     // Completion sound, gated on first completion.
                     if (miss1fin == 0)
                     {
                            soundEffect.Play();
                     }

                     // Advancing missnum means this block stops running from the next comparison
                     // onward.
                     missgo = 2;  // start next mission
                     missnum = 2;

                     miss1targ = 1; //now finished so it remains lit
                     // Keeps foundme above 7 so the search texts stay hidden; the value records
                     // which mission finished last.
                     foundme = 11; // stops indicator for visit
                     miss1fin = 1; // was there once
                }
            }

            if (missnum == 2)
            {
                miss2targ = 1;
                spriteBatch.DrawString(font, "MISSION 2 : TAKE THE PIZZA TO THE ZEBRA", new Vector2(233, 603), Color.Black);
                spriteBatch.DrawString(font, "MISSION 2 : TAKE THE PIZZA TO THE ZEBRA", new Vector2(237, 607), Color.Black);
                spriteBatch.DrawString(font, "MISSION 2 : TAKE THE PIZZA TO THE ZEBRA", new Vector2(235, 605), Color.Yellow);

                // Indicator - Mission 2
                if ((camPos.X < positionM2.X + 220 && camPos.X > positionM2.X - 220 &&
                   camPos.Y < positionM2.Y + 220 && camPos.Y > positionM2.Y - 220 &&
                   camPos.Z < positionM2.Z + 220 && camPos.Z > positionM2.Z - 220) ||
                     (avaPos.X < positionM2.X + 220 && avaPos.X > positionM2.X - 220 &&
                   avaPos.Y < positionM2.Y + 220 && avaPos.Y > positionM2.Y - 220 &&
                   avaPos.Z < positionM2.Z + 220 && avaPos.Z > positionM2.Z - 220))
                {
                    spriteBatch.DrawString(font, "   ZEBRA IS NEARBY   ", new Vector2(233, 578), Color.Black);
                    spriteBatch.DrawString(font, "   ZEBRA IS NEARBY   ", new Vector2(237, 582), Color.Black);
                    spriteBatch.DrawString(font, "   ZEBRA IS NEARBY   ", new Vector2(235, 580), Color.LightGreen);
                }

                // Mission 2 completes within ±20 on every axis of positionM2.
                if ((camPos.X < positionM2.X + 20 && camPos.X > positionM2.X - 20 &&
                   camPos.Y < positionM2.Y + 20 && camPos.Y > positionM2.Y - 20 &&
                   camPos.Z < positionM2.Z + 20 && camPos.Z > positionM2.Z - 20) ||
                     (avaPos.X < positionM2.X + 20 && avaPos.X > positionM2.X - 20 &&
                   avaPos.Y < positionM2.Y + 20 && avaPos.Y > positionM2.Y - 20 &&
                   avaPos.Z < positionM2.Z + 20 && avaPos.Z > positionM2.Z - 20))
                {
                    if (miss2fin == 0)
                    {
                        soundEffect.Play();
                    }

                    missgo = 3;  // start next mission
                    missnum = 3;

                    miss2targ = 1; //now finished so it remains lit
                    // Same role as 11 above: foundme stays above 7 after mission 2.
                    foundme = 21; // stops indicator for visit
                    miss2fin = 1; // was there once
                }
            }

            if (missnum == 3)
            {
                miss3targ = 1;
                spriteBatch.DrawString(font, "MISSION 3 : TAKE MAGNET TO UNDERGROUND MONORAIL", new Vector2(233, 603), Color.Black);
                spriteBatch.DrawString(font, "MISSION 3 : TAKE MAGNET TO UNDERGROUND MONORAIL", new Vector2(237, 607), Color.Black);
                spriteBatch.DrawString(font, "MISSION 3 : TAKE MAGNET TO UNDERGROUND MONORAIL", new Vector2(235, 605), Color.Yellow);

                // Indicator - Mission 3
                if ((camPos.X < positionM3.X + 225 && camPos.X > positionM3.X - 225 &&
                   camPos.Y < positionM3.Y + 225 && camPos.Y > positionM3.Y - 225 &&
                   camPos.Z < positionM3.Z + 225 && camPos.Z > positionM3.Z - 225) ||
                     (avaPos.X < positionM3.X + 225 && avaPos.X > positionM3.X - 225 &&
                   avaPos.Y < positionM3.Y + 225 && avaPos.Y > positionM3.Y - 225 &&
                   avaPos.Z < positionM3.Z + 225 && avaPos.Z > positionM3.Z - 225))
                {
                    spriteBatch.DrawString(font, "   MONORAIL IS NEARBY   ", new Vector2(233, 578), Color.Black);
                    spriteBatch.DrawString(font, "   MONORAIL IS NEARBY   ", new Vector2(237, 582), Color.Black);
                    spriteBatch.DrawString(font, "   MONORAIL IS NEARBY   ", new Vector2(235, 580), Color.LightGreen);
                }

                // Mission 3's completion box is longer along Z: ±20 on X and Y, ±40 on Z around
                // positionM3.
                if ((camPos.X < positionM3.X + 20 && camPos.X > positionM3.X - 20 &&
                   camPos.Y < positionM3.Y + 20 && camPos.Y > positionM3.Y - 20 &&
                   camPos.Z < positionM3.Z + 40 && camPos.Z > positionM3.Z - 40) ||
                     (avaPos.X < positionM3.X + 20 && avaPos.X > positionM3.X - 20 &&
                   avaPos.Y < positionM3.Y + 20 && avaPos.Y > positionM3.Y - 20 &&
                   avaPos.Z < positionM3.Z + 40 && avaPos.Z > positionM3.Z - 40))
                {
                    if (miss3fin == 0)
                    {
                        soundEffect.Play();
                    }

                    missgo = 4;  // start next mission
                    missnum = 4;

                    miss3targ = 1; //now finished so it remains lit
                    foundme = 31; // stops indicator for visit
                    miss3fin = 1; // was there once
                }
            }

            if (missnum == 4)
            {
                miss4targ = 1;
                spriteBatch.DrawString(font, "MISSION 4 : TAKE LIFESAVER TO COAST GUARD BOAT", new Vector2(233, 603), Color.Black);
                spriteBatch.DrawString(font, "MISSION 4 : TAKE LIFESAVER TO COAST GUARD BOAT", new Vector2(237, 607), Color.Black);
                spriteBatch.DrawString(font, "MISSION 4 : TAKE LIFESAVER TO COAST GUARD BOAT", new Vector2(235, 605), Color.Yellow);

                // Indicator - Mission 4
                if ((camPos.X < positionM4.X + 220 && camPos.X > positionM4.X - 220 &&
                   camPos.Y < positionM4.Y + 220 && camPos.Y > positionM4.Y - 220 &&
                   camPos.Z < positionM4.Z + 220 && camPos.Z > positionM4.Z - 220) ||
                     (avaPos.X < positionM4.X + 220 && avaPos.X > positionM4.X - 220 &&
                   avaPos.Y < positionM4.Y + 220 && avaPos.Y > positionM4.Y - 220 &&
                   avaPos.Z < positionM4.Z + 220 && avaPos.Z > positionM4.Z - 220))
                {
                    spriteBatch.DrawString(font, "     COAST GUARD IS NEARBY     ", new Vector2(233, 578), Color.Black);
                    spriteBatch.DrawString(font, "     COAST GUARD IS NEARBY     ", new Vector2(237, 582), Color.Black);
                    spriteBatch.DrawString(font, "     COAST GUARD IS NEARBY     ", new Vector2(235, 580), Color.LightGreen);
                }

                // Mission 4 completes within ±20 on every axis of positionM4.
                if ((camPos.X < positionM4.X + 20 && camPos.X > positionM4.X - 20 &&
                   camPos.Y < positionM4.Y + 20 && camPos.Y > positionM4.Y - 20 &&
                   camPos.Z < positionM4.Z + 20 && camPos.Z > positionM4.Z - 20) ||
                     (avaPos.X < positionM4.X + 20 && avaPos.X > positionM4.X - 20 &&
                   avaPos.Y < positionM4.Y + 20 && avaPos.Y > positionM4.Y - 20 &&
                   avaPos.Z < positionM4.Z + 20 && avaPos.Z > positionM4.Z - 20))
                {
                    if (miss4fin == 0)
                    {
                        soundEffect.Play();
                    }

                    missgo = 5;  // start next mission
                    missnum = 5;

                    miss4targ = 1; //now finished so it remains lit
                    foundme = 41; // stops indicator for visit
                    miss4fin = 1; // was there once
                }
            }

            if (missnum == 5)
            {
                miss5targ = 1;
                spriteBatch.DrawString(font, "MISSION 5 : TAKE GASCAN TO OILTANKER BOAT", new Vector2(233, 603), Color.Black);
                spriteBatch.DrawString(font, "MISSION 5 : TAKE GASCAN TO OILTANKER BOAT", new Vector2(237, 607), Color.Black);
                spriteBatch.DrawString(font, "MISSION 5 : TAKE GASCAN TO OILTANKER BOAT", new Vector2(235, 605), Color.Yellow);

                // Indicator - Mission 5
                if ((camPos.X < positionM5.X + 360 && camPos.X > positionM5.X - 360 &&
                   camPos.Y < positionM5.Y + 360 && camPos.Y > positionM5.Y - 360 &&
                   camPos.Z < positionM5.Z + 360 && camPos.Z > positionM5.Z - 360) ||
                     (avaPos.X < positionM5.X + 360 && avaPos.X > positionM5.X - 360 &&
                   avaPos.Y < positionM5.Y + 360 && avaPos.Y > positionM5.Y - 360 &&
                   avaPos.Z < positionM5.Z + 360 && avaPos.Z > positionM5.Z - 360))
                {
                    spriteBatch.DrawString(font, "     OILTANKER IS NEARBY     ", new Vector2(233, 578), Color.Black);
                    spriteBatch.DrawString(font, "     OILTANKER IS NEARBY     ", new Vector2(237, 582), Color.Black);
                    spriteBatch.DrawString(font, "     OILTANKER IS NEARBY     ", new Vector2(235, 580), Color.LightGreen);
                }

                // Mission 5 completion box: ±120 on X, ±25 on Y, ±30 on Z around positionM5.
                if ((camPos.X < positionM5.X + 120 && camPos.X > positionM5.X - 120 &&
                   camPos.Y < positionM5.Y + 25 && camPos.Y > positionM5.Y - 25 &&
                   camPos.Z < positionM5.Z + 30 && camPos.Z > positionM5.Z - 30) ||
                     (avaPos.X < positionM5.X + 120 && avaPos.X > positionM5.X - 120 &&
                   avaPos.Y < positionM5.Y + 25 && avaPos.Y > positionM5.Y - 25 &&
                   avaPos.Z < positionM5.Z + 30 && avaPos.Z > positionM5.Z - 30))
                {
                    if (miss5fin == 0)
                    {
                        soundEffect.Play();
                    }

                    missgo = 6;  // start next mission
                    missnum = 6;

                    miss5targ = 1; //now finished so it remains lit
                    foundme = 51; // stops indicator for visit
                    miss5fin = 1; // was there once
                }
            }

            // Shown for one frame only, because missnum moves to 7 in the same step.
            if (missnum == 6)
            {
                spriteBatch.DrawString(font, " GOOD  WORK  ! ", new Vector2(233, 603), Color.Black);
                spriteBatch.DrawString(font, " GOOD  WORK  ! ", new Vector2(237, 607), Color.Black);
                spriteBatch.DrawString(font, " GOOD  WORK  ! ", new Vector2(235, 605), Color.LightGreen);

				// missgo 7 lets B end the fireworks; missnum 7 starts them in the next block of
				// this same call.
				missgo = 7;
                missnum = 7;
            }


            if (missnum == 7)  // found all my friends!
            {
               
               // LOOP FIREWORKS
               countfw = countfw + 1;
               countfwfade = countfwfade + 1;
               // One cycle is 100 calls: countfw 1 to 49 shows the first image, 50 to 99 the
               // second, and at 100 it resets to 0 with the first image back on.
               if (countfw < 50)
               {
                   fw1 = 1f;
                   fw2 = 0;
               }
               if (countfw > 49)
               {
                   fw1 = 0;
                   fw2 = 1f;
               }
               if (countfw > 99)
               {
                   countfw = 0;
                   fw1 = 1f;
                   fw2 = 0;
               }
            }


            // continue through quest or press B to finish firework show
            if (missgo == 7)
            {
                // B ends the show early; the counters and both images are cleared so nothing
                // flickers afterwards.
                if (currentGamePadState.Buttons.B == ButtonState.Pressed &&
                    lastGamePadState.Buttons.B != ButtonState.Pressed)
                {
                    soundEffect.Play();

                    countfw = 0f;
                    countfwfade = 0f;
                    fw1 = 0f;
                    fw2 = 0f;

                    // State 8 matches no block, leaving the player free to roam with every target
                    // still shown.
                    missgo = 8;  // continue mission
                    missnum = 8;
                 }
            }

            // firework end
            if (countfwfade > 1111)
            {
                // After 1112 calls, about eleven firework cycles, the show ends on its own with
                // the same reset as B.
                countfw = 0f;
                countfwfade = 0f;
                fw1 = 0f;
                fw2 = 0f;

                missgo = 8;  // continue mission
                missnum = 8;
            }

         }


        #endregion

        #region Draw

        /// <summary>
        /// XNA calls Draw when the game needs to draw a frame.
        /// In this sample that means we draw an Avatar on top
        /// of a textured background.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // SpriteBatch calls leave their own blend, depth and sampler states on the device, so
            // these are reset at the start of every frame before any 3D model is drawn.
            GraphicsDevice.BlendState = BlendState.Opaque; 
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // The sky colour is also all that shows until loady reaches 3.
            GraphicsDevice.Clear(Color.SkyBlue);

            // Draw the scene once its content is loaded.
            if (loady == 3f)
            {
                // Every scene model uses the identity world matrix, so their placement comes from
                // the models themselves.
                grassModel.Draw(Matrix.Identity, view, projection);

                groundModel.Draw(Matrix.Identity, view, projection);

                // avatars loaded 
                if (seg2red == 0)
                {
                    // The r model of a segment is drawn until its segNred becomes 9; the f model
                    // appears once segNfin is 1.
                    groundModel2r.Draw(Matrix.Identity, view, projection);
                }
                if (seg2fin == 1)
                {
                    groundModel2f.Draw(Matrix.Identity, view, projection);
                }

                if (seg3red == 0)
                {
                    groundModel3r.Draw(Matrix.Identity, view, projection);
                }
                if (seg3fin == 1)
                {
                    groundModel3f.Draw(Matrix.Identity, view, projection);
                }

                if (seg4red == 0)
                {
                    groundModel4r.Draw(Matrix.Identity, view, projection);
                }
                if (seg4fin == 1)
                {
                    groundModel4f.Draw(Matrix.Identity, view, projection);
                }

                if (seg5red == 0)
                {
                    groundModel5r.Draw(Matrix.Identity, view, projection);
                }
                if (seg5fin == 1)
                {
                    groundModel5f.Draw(Matrix.Identity, view, projection);
                }

                if (seg6red == 0)
                {
                    groundModel6r.Draw(Matrix.Identity, view, projection);
                }
                if (seg6fin == 1)
                {
                    groundModel6f.Draw(Matrix.Identity, view, projection);
                }

                if (seg7red == 0)
                {
                    groundModel7r.Draw(Matrix.Identity, view, projection);
                }
                if (seg7fin == 1)
                {
                    groundModel7f.Draw(Matrix.Identity, view, projection);
                }

                if (seg8red == 0)
                {
                    groundModel8r.Draw(Matrix.Identity, view, projection);
                }
                if (seg8fin == 1)
                {
                    groundModel8f.Draw(Matrix.Identity, view, projection);
                }

                if (seg9red == 0)
                {
                    groundModel9r.Draw(Matrix.Identity, view, projection);
                }
                if (seg9fin == 1)
                {
                    groundModel9f.Draw(Matrix.Identity, view, projection);
                }

                // Target models show from the moment their mission starts and remain visible
                // afterwards.
                if (miss1targ == 1)
                {
                    CruiseShipModel.Draw(Matrix.Identity, view, projection);
                }
                // The flag model appears only once mission 1 is completed.
                if (miss1fin == 1)
                {
                    Flag1BModel.Draw(Matrix.Identity, view, projection);
                }

                if (miss2targ == 1)
                {
                    zebra.Draw(Matrix.Identity, view, projection);
                }

                if (miss3targ == 1)
                {
                    monorail.Draw(Matrix.Identity, view, projection);
                }

                if (miss4targ == 1)
                {
                    CoastGuardBoat.Draw(Matrix.Identity, view, projection);
                }

                if (miss5targ == 1)
                {
                    OilTanker.Draw(Matrix.Identity, view, projection);
                }
                
                // Only the model for the current avamode is drawn; in mode 1 none is drawn here
                // and the avatar renderer below is used instead.
                if (avamode == 2)
                {
                    DrawModel(avaCar);
                }
                if (avamode == 3)
                {
                    DrawModel2(avaHeli);
                }
                if (avamode == 4)
                {
                    DrawModel3(avaJet);
                }
                if (avamode == 5)
                {
                    DrawModel4(avaBoat);
                }


                // modey = 3f is unlock all
                if (modey != 3f)
                {
                    // The icon of the item to deliver is shown for the current mission, except in
                    // unlock-all mode.
                    if (missnum == 1)
                    {
                         spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                         spriteBatch.Draw(FlagTxtr, new Vector2(200, 515), Color.White);
                         spriteBatch.End();
                    }
                }
                if (modey != 3f)
                {
                    if (missnum == 2)
                    {
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                        spriteBatch.Draw(pizza, new Vector2(170, 500), Color.White);
                        spriteBatch.End();
                    }
                }
                if (modey != 3f)
                {
                    if (missnum == 3)
                    {
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                        spriteBatch.Draw(magnet, new Vector2(150, 485), Color.White);
                        spriteBatch.End();
                    }
                }
                if (modey != 3f)
                {
                    if (missnum == 4)
                    {
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                        spriteBatch.Draw(lifesaver, new Vector2(150, 485), Color.White);
                        spriteBatch.End();
                    }
                }
                if (modey != 3f)
                {
                    if (missnum == 5)
                    {
                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                        spriteBatch.Draw(gascan, new Vector2(145, 485), Color.White);
                        spriteBatch.End();
                    }
                }

                // FIREWORKS for end of game
                if (fw1 == 1f)
                {
                    // Firework frames cover the whole screen from (0,0) with alpha blending;
                    // DrawText never sets fw1 and fw2 to 1 together.
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                    spriteBatch.Draw(firework, new Vector2(0, 0), Color.White);  // fireworks frame
                    spriteBatch.End();
                }
                if (fw2 == 1f)
                {
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                    spriteBatch.Draw(firework2, new Vector2(0, 0), Color.White);
                    spriteBatch.End();
                }
                
            }

            // Draw normal avatar.
            if (avatarRenderer != null)
            {
              // The player's own avatar shows only in mode 1, even when a renderer is loaded.
              if (avamode == 1)  // custom
              {
               avatarRenderer.Draw(animations[(int)currentType]);
              }
            }

            // Each placed avatar's renderer gets its world matrix and the shared camera matrices
            // just before drawing.
            foreach (Avatar a in avatars)
            {
                a.Renderer.World = a.World;
                a.Renderer.View = view;
                a.Renderer.Projection = projection;
                a.Renderer.Draw(a.Animation);
            }

            foreach (Avatar a in avatars)
            {
                a.Renderer.World = a.World;
                a.Renderer.View = view;
                a.Renderer.Projection = projection;
                a.Renderer.Draw(a.Animation);
            }

            // DrawText needs this open batch, because its DrawString calls run between Begin and
            // End.
            spriteBatch.Begin();
            DrawText();
            spriteBatch.End();

            // modey = 0 decides trialmode      
            if (modey == 0)
            {
                // Drawn last and opaque, so while modey is 0 the mode choice image hides the
                // scene; purchy has just been refreshed by DrawText.
                if (purchy == 0) // trial
                {
                   spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                   spriteBatch.Draw(ModeChoiceTRY, new Vector2(0, 0), Color.White);
                   spriteBatch.End();
               }

                if (purchy == 1) // full
                {
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                    spriteBatch.Draw(ModeChoice, new Vector2(0, 0), Color.White);
                    spriteBatch.End();
                }
            }


            // Lets registered drawable components, including the screen manager, draw over
            // everything above.
            base.Draw(gameTime);
        }


        /// <summary>
        /// Draws one vehicle model at the camera's position and yaw. DrawModel2, DrawModel3 and
        /// DrawModel4 repeat these steps for the helicopter, jet and boat.
        /// </summary>
        private void DrawModel(Model avaCar)
        {
            // Use the custom projection and view matrices in all models,
            // overwriting whatever values were set in the BasicEffect.
            Matrix[] transforms = new Matrix[avaCar.Bones.Count];
            // Absolute bone transforms place each mesh relative to the model root, which matters
            // for multi-part models.
            avaCar.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in avaCar.Meshes)
            {
                // Every mesh effect must be a BasicEffect, or the foreach cast throws.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Enable default lighting.
                    effect.EnableDefaultLighting();

                    // View and projection are rewritten every frame, overriding the values stored
                    // in the effect at load time.
                    effect.View = view;
                    effect.Projection = projection;

                    // Rotate and translate the vehicle to the model position
                    effect.World = transforms[mesh.ParentBone.Index] *
                     Matrix.CreateRotationY(modelRotation) *
                     Matrix.CreateTranslation(modelPosition);
                }

                // Now draw the mesh, using the effects set above.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same steps as DrawModel, used for the helicopter.
        /// </summary>
        private void DrawModel2(Model avaHeli)
        {
            // Use the custom projection and view matrices in all models,
            // overwriting whatever values were set in the BasicEffect.
            Matrix[] transforms = new Matrix[avaHeli.Bones.Count];
            avaHeli.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in avaHeli.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Enable default lighting.
                    effect.EnableDefaultLighting();

                    effect.View = view;
                    effect.Projection = projection;

                    // Rotate and translate the vehicle to the model position
                    effect.World = transforms[mesh.ParentBone.Index] *
                     Matrix.CreateRotationY(modelRotation) *
                     Matrix.CreateTranslation(modelPosition);
                }

                // Now draw the mesh, using the effects set above.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same steps as DrawModel, used for the jet.
        /// </summary>
        private void DrawModel3(Model avaJet)
        {
            // Use the custom projection and view matrices in all models,
            // overwriting whatever values were set in the BasicEffect.
            Matrix[] transforms = new Matrix[avaJet.Bones.Count];
            avaJet.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in avaJet.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Enable default lighting.
                    effect.EnableDefaultLighting();

                    effect.View = view;
                    effect.Projection = projection;

                    // Rotate and translate the vehicle to the model position
                    effect.World = transforms[mesh.ParentBone.Index] *
                     Matrix.CreateRotationY(modelRotation) *
                     Matrix.CreateTranslation(modelPosition);
                }

                // Now draw the mesh, using the effects set above.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same steps as DrawModel, used for the boat.
        /// </summary>
        private void DrawModel4(Model avaBoat)
        {
            // Use the custom projection and view matrices in all models,
            // overwriting whatever values were set in the BasicEffect.
            Matrix[] transforms = new Matrix[avaBoat.Bones.Count];
            avaBoat.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in avaBoat.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Enable default lighting.
                    effect.EnableDefaultLighting();

                    effect.View = view;
                    effect.Projection = projection;

                    // Rotate and translate the vehicle to the model position
                    effect.World = transforms[mesh.ParentBone.Index] *
                     Matrix.CreateRotationY(modelRotation) *
                     Matrix.CreateTranslation(modelPosition);
                }

                // Now draw the mesh, using the effects set above.
                mesh.Draw();
            }
        }

        // Modes
        private void HandleAvatarInput(GameTime gameTime)
        {
            // Mode keys share one rule: in trial mode every press falls back to the helicopter at
            // speed 15.
            if (currentGamePadState.Buttons.RightShoulder == ButtonState.Pressed &&
             lastGamePadState.Buttons.RightShoulder != ButtonState.Pressed)
            {
                if (Guide.IsTrialMode == false)
                {
                    travmode = 1f;
                    avamode = 1f;
                    // The right shoulder switches to walking at speed 1 with a new random avatar
                    // replacing any current one.
                    LoadRandomAvatar();
                }

                if (Guide.IsTrialMode == true)
                {
                   travmode = 15f;
                   avamode = 3f;
                }
            }

            else if (currentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed &&
                lastGamePadState.Buttons.LeftShoulder != ButtonState.Pressed)
            {
                // The left shoulder acts only when player one is signed in; it then requests that
                // gamer's own avatar, which is loaded asynchronously.
                if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)] != null)
                {
                    if (Guide.IsTrialMode == false)
                    {
                        travmode = 1f;
                        avamode = 1f;
                        LoadAvatar(Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)]);
                    }

                    if (Guide.IsTrialMode == true)
                    {
                        travmode = 15f;
                        avamode = 3f;
                    }
                }
            }

            if (currentGamePadState.DPad.Left == ButtonState.Pressed &&
                lastGamePadState.DPad.Left != ButtonState.Pressed)
            {
                if (Guide.IsTrialMode == false)
                {
                    // D-pad left selects the car at speed 5.
                    travmode = 5f;
                    avamode = 2f;
                }

                if (Guide.IsTrialMode == true)
                {
                    travmode = 15f;
                    avamode = 3f;
                }
            }

            if (currentGamePadState.DPad.Right == ButtonState.Pressed &&
                lastGamePadState.DPad.Right != ButtonState.Pressed)
            {
                if (Guide.IsTrialMode == false)
                {
                    // D-pad right selects the helicopter at speed 15, whatever the trial state.
                    travmode = 15f;
                    avamode = 3f;
                }

                if (Guide.IsTrialMode == true)
                {
                    travmode = 15f;
                    avamode = 3f;
                }
            }

            if (currentGamePadState.DPad.Up == ButtonState.Pressed &&
                lastGamePadState.DPad.Up != ButtonState.Pressed)
            {
                if (Guide.IsTrialMode == false)
                {
                    // D-pad up selects the jet at speed 55, the fastest mode.
                    travmode = 55f;
                    avamode = 4f;
                }

                if (Guide.IsTrialMode == true)
                {
                    travmode = 15f;
                    avamode = 3f;
                }
            }

            if (currentGamePadState.DPad.Down == ButtonState.Pressed &&
                lastGamePadState.DPad.Down != ButtonState.Pressed)
            {
                if (Guide.IsTrialMode == false)
                {
                    // D-pad down selects the boat at speed 10.
                    travmode = 10f;
                    avamode = 5f;
                }

                if (Guide.IsTrialMode == true)
                {
                    travmode = 15f;
                    avamode = 3f;
                }
            }


            // Update animations.
            UpdateAvatarMovement(gameTime);
        }

        private void UpdateAvatarMovement(GameTime gameTime)
        {
            // Handle avatar movement.
            Vector2 movement = currentGamePadState.ThumbSticks.Left;
            // Starts from the current facing, so with the stick idle the orientation is kept and
            // only the world basis is rebuilt.
            Vector3 forward = world.Forward;
            Vector3 displacement = Vector3.Zero;

            // Dead zone: stick deflection of 0.2 or less counts as no input.
            if (movement.Length() > 0.2f)  
            {
                // Normalizing makes speed independent of how far the stick is pushed beyond the
                // dead zone.
                movement.Normalize();

                if (currentGamePadState.Buttons.Y == ButtonState.Pressed)
                {
                    // Holding Y points motion straight up. The tiny X and Z values keep forward
                    // from being exactly parallel to Vector3.Up, so the cross product below is not
                    // a zero vector that could not be normalized.
                    forward.X = 0.00000001f;
                    forward.Y = 1;
                    forward.Z = -0.00000001f;
                }

                // Holding A points motion straight down with the same tiny offsets; if Y and A are
                // both held, A wins because it is applied second.
                if (currentGamePadState.Buttons.A == ButtonState.Pressed)
                {
                    forward.X = -0.00000001f;
                    forward.Y = -1;
                    forward.Z = 0.00000001f;
                }

                // Otherwise the stick maps to the ground plane: stick up (Y = 1) gives forward Z =
                // -1 before the camera rotation.
                if (currentGamePadState.Buttons.Y != ButtonState.Pressed &&
                    currentGamePadState.Buttons.A != ButtonState.Pressed) 
                {
                    forward.X = movement.X;
                    forward.Y = 0;
                    forward.Z = -movement.Y;
                }

                // Makes movement camera-relative. At the default rotation Pi, stick (0,1) gives
                // (0,0,-1), which rotates to about (0,0,1), away from the camera that sits at
                // negative Z.
                forward = Vector3.Transform(forward,
                    Matrix.CreateRotationY(cameraRotation));
                forward.Normalize();
                // Time-scaled step: at 16.67 ms and travmode 5, 16.67 × 0.0033 × 5 ≈ 0.275 units
                // this frame.
                displacement = forward * ((float)gameTime.ElapsedGameTime.TotalMilliseconds *
                    (0.0033f * travmode));
                // The walk animation is used in every mode while moving.
                currentType = AnimationType.Walk;
            }
            else
            {
                // On release, a walk is replaced by a random idle; an idle already playing is left
                // alone.
                if (currentType == AnimationType.Walk)
                {
                    PlayRandomIdle();
                }
            }

            // Update world.
            world.Forward = forward;
            // Rebuilds an orthonormal basis from the new forward: right is forward × up, then up
            // is right × forward, each normalized.
            world.Right = Vector3.Cross(world.Forward, Vector3.Up);
            world.Right = Vector3.Normalize(world.Right);
            world.Up = Vector3.Cross(world.Right, world.Forward);
            world.Up = Vector3.Normalize(world.Up);
            // Displacement is zero when the stick is idle, so the position changes only while
            // moving.
            world.Translation += displacement;

            // Update Avatar renderer.
            if (avatarRenderer != null)
            {
                 // The player's renderer follows the world matrix only while one is loaded.
                 avatarRenderer.World = world;
            }
        }

        /// <summary>
        /// Builds an orbit camera around the player from right-stick and trigger input, then copies
        /// the camera position and yaw into modelPosition and modelRotation for the vehicle models
        /// and the proximity tests.
        /// </summary>
        private void HandleCameraInput()
        {
            Vector3 cameraPosition;

            // Calculate the camera's current position.
            GamePadButtons buttons = currentGamePadState.Buttons;
            // The reset is applied before this frame's input, so stick movement while clicking
            // still shifts the camera slightly.
            if (buttons.RightStick == ButtonState.Pressed)
            {
                // Reset camera if the right thumbstick is clicked.
                cameraArc = CameraDefaultArc;
                cameraDistance = CameraDefaultDistance;
                cameraRotation = CameraDefaultRotation;
            }

            // Per-Update increments, not time-scaled: full right-stick deflection changes the arc
            // by 0.05 and the rotation by 0.1 radians per frame.
            cameraArc += currentGamePadState.ThumbSticks.Right.Y * 0.05f;
            cameraRotation -= currentGamePadState.ThumbSticks.Right.X * 0.1f;

            // zoom with the triggers
            cameraDistance += currentGamePadState.Triggers.Left * 0.1f;
            // The left trigger moves the camera away and the right trigger moves it closer, by up
            // to 0.1 per frame each.
            cameraDistance -= currentGamePadState.Triggers.Right * 0.1f;

            // Distance is kept within [1.5, 175.5].
            if (cameraDistance > 175.5)
               cameraDistance = 175.5f;

            else if (cameraDistance < 1.5)
               cameraDistance = 1.5f;

            // Arc is kept within ±Pi/5 (36 degrees).
            if (cameraArc > MathHelper.Pi / 5)
               cameraArc = MathHelper.Pi / 5;

            else if (cameraArc < -MathHelper.Pi / 5)
               cameraArc = -MathHelper.Pi / 5;

            // Start point is up and back by the same amount, so the true distance from the target
            // is cameraDistance × √2: about 4.24 at the default 3.
            cameraPosition = new Vector3(0.0f, cameraDistance,
                cameraDistance);
            // At the default arc Pi/10, (0,3,3) becomes about (0,1.93,3.78); the rotation about Y
            // by Pi then gives about (0,1.93,-3.78).
            cameraPosition = Vector3.Transform(cameraPosition,
                Matrix.CreateRotationX(cameraArc));
            // Rotations are applied in the origin's frame before the offset is added, so the orbit
            // stays centred on the player.
            cameraPosition = Vector3.Transform(cameraPosition,
                Matrix.CreateRotationY(cameraRotation));
            // *** to make a zoom move 'cameraPosition' above the translated 'world' position WITHOUT the likes
            // of PushMatrix/ PopMatrix in XNA it had been necessary do do this ***
            cameraPosition += world.Translation;

            // Set up camera matrix.
            view = Matrix.CreateLookAt(cameraPosition, world.Translation + new Vector3(0.0f, 1.2f, 0.0f),
                Vector3.Up);

            // Update Avatar renderer.
            if (avatarRenderer != null)
            {
                 // The renderer's view is updated only while one is loaded; the placed avatars get
                 // view in Draw instead.
                 avatarRenderer.View = view;
            }

            // Set up model matrix.
            modelRotation = cameraRotation;
            // Vehicle models and the camPos proximity tests use this camera position, not the
            // player's world translation.
            modelPosition = cameraPosition;
        }

        private void PlayRandomIdle()
        {
            // Next(3) yields 0, 1 or 2, all slots the preset loop in LoadContent filled, so the
            // cast always selects a loaded animation.
            PlayAnimation((AnimationType)random.Next(3));
        }

        private void PlayAnimation(AnimationType animation)
        {
            // Rewinding to zero makes the chosen animation start from its beginning; Update then
            // advances it from there.
            animations[(int)animation].CurrentPosition = TimeSpan.Zero;
            currentType = animation;
        }
        #endregion

#region Entry Point

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
        static void Main(string[] args)
        {
           // The using block disposes the game once Run returns.
           using (CustomAvatarAnimationSampleGame game = 
                  new CustomAvatarAnimationSampleGame())
           {
               game.Run();
           }
        }
    #endregion
    }
}
