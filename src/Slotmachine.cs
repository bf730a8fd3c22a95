/*
 * A five-reel slot machine widget that runs one spin as a state machine advanced from Update.
 * Start generates stop values, computes winnings and sets Starting. Update then spins the reels
 * and waits until all of them stop. It loads win animations on a thread-pool worker and, in
 * feature mode, runs reel transforms. After a timed pause it plays the win animations, and the
 * win-lines finished handler returns the state to Ready. Volatile loading flags are the only state
 * shared with the worker thread. Draw clips reel content to the reel windows with a two-pass
 * stencil mask.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Egypt.Core.Particles;
using Egypt.Logic;
using Egypt.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using RENNONEX.Core.Logic;
using RENNONEX.Core.RNG;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;
using RENNONEX.Objects;
using SpriteSheetRuntime;

namespace Egypt.Reels
{
	/// <summary>
	/// The slotmachine widget has all the game functionality
	/// </summary>
	public class Slotmachine : Widget
	{
		#region fields

		/// <summary>
		/// Music asset started when reels spin outside the feature, and stopped once all reels stop
		/// or when Stop is called.
		/// </summary>
		private string reelrunAsset = "reelrun";

		private Texture2D	gameBoard;
        private TextureWidget gameBoardFeature;

        internal SpriteSheet sheetSymbols; 

		private List<SlotLine> slotLines;

		/// <summary>
		/// Result of the current spin; in base games its previous contents are copied into
		/// oldStopValues before a new matrix is generated.
		/// </summary>
		private SlotMatrix	stopValues;
		private SlotMatrix	oldStopValues;

		private PayLines	payLines;

		/// <summary>
		/// Filled by payLines.ToSlotMap in Start; SwitchLightByMap and SwitchLightByLine declare
		/// locals of the same name that shadow this field.
		/// </summary>
		private int[,]		animationMap;

		private SlotMachineState	slotState;

		private WinLines	winLines;
		private bool		winalert;

		private AnimationPlayer		aniPlayer;
		private SlotAnimations		slotAnimations;
		private SlotAnimationsOverlay slotAnimationsOverlay;

		/// <summary>
		/// Ensures the win animation sequence starts only once per spin; cleared by Start and
		/// Rewin.
		/// </summary>
		private volatile bool		animationStarted;

		private bool		stopped;

		private bool		feature;

		/// <summary>
		/// These three flags are written by ThreadLoadContent on a pool thread and read by Update,
		/// hence volatile. While animationLoading is true, Update skips the animation components.
		/// animationLoadingStarted marks that LoadSlotAnimations ran for this spin, even when there
		/// was nothing to load.
		/// </summary>
		private volatile bool		animationLoading;
		private volatile bool		animationLoadingStarted;
		private volatile bool		animationLoaded;
		private bool		winLineAnimation;

		private Texture2D	textureBlank;

		/// <summary>
		/// Frames Update waits after every reel has stopped before loading animations; Start sets
		/// it to 3.
		/// </summary>
		private int			waitframes;

		/// <summary>
		/// Makes StopReelRunSound run once per spin in Update, however many frames the reels stay
		/// stopped.
		/// </summary>
		private bool		reelrunstopped;

		private bool		animationEnabled;

		private PARS	parSheet = new PARS();

		/// <summary>
		/// False from Start until the win animation has started in Update.
		/// </summary>
		private bool		canstop;

		private int			totalWin;

		private int			scatterCount;

		/// <summary>
		/// True while any reel still reports Transforming after a feature spin with scatters.
		/// </summary>
		private bool		transforming;

		/// <summary>
		/// Countdown consumed by FeatureNeeded; zero means a new countdown is drawn on the next
		/// read.
		/// </summary>
		private int spins;

		private CoinParticles coins;
		private GlowParticles glows;
		private ParticleFireWorks fireworks;

		private WinFieldAnimation winfieldAnimation;

		/// <summary>
		/// stencilMask writes 1 under each reel rectangle, and stencilTexture draws only where the
		/// stencil equals 1, so reel symbols are clipped to the reel windows.
		/// </summary>
		private DepthStencilState stencilMask;
		private DepthStencilState stencilTexture;

		/// <summary>
		/// Per-reel lock counters: a reel counts as locked while its value is above 0.
		/// CheckScatterLocks raises them and UpdateLocked lowers them once per feature spin.
		/// </summary>
		private int[] locked = new int[5] { 0, 0, 0, 0, 0 };

	    #endregion

		#region properties

		/// <summary>
		/// Autostart: starts the next game automatic
		/// </summary>
		public bool AutoStart;

		/// <summary>
		/// The remaining free games
		/// </summary>
		public int FreeGames;

		/// <summary>
		/// True if the next run is a respin
		/// </summary>
		public bool Respin;

		/// <summary>
		/// True while the reels are shaking
		/// </summary>
		public bool Shaking;

		/// <summary>
		/// The current shaking offset
		/// </summary>
		public Vector2 ShakingValue;

		/// <summary>
		/// returns the slotlines of the slotmachine
		/// </summary>
		public List<SlotLine> SlotLines 
		{ 
			get 
			{ 
				return slotLines; 
			} 
		}

		/// <summary>
		/// Access to the paylines
		/// </summary>
		public PayLines			PayLines	{ get { return payLines; } }

		/// <summary>
		/// Access to the Player
		/// </summary>
		public Player			Player		{ get; set; }

		/// <summary>
		/// Returns true if the reels has been stopped
		/// </summary>
		public bool				Stopped		{ get { return stopped; } }

		/// <summary>
		/// Access to the slotmachines state
		/// </summary>
		public SlotMachineState	SlotState	{ get { return slotState; } }

		/// <summary>
		/// Access to the slotanimations
		/// </summary>
		public SlotAnimations	SlotAnimations		{ get { return slotAnimations; } }

		/// <summary>
		/// Access to the animationplayer
		/// </summary>
		public AnimationPlayer	AnimationPlayer		{ get { return aniPlayer; } }

		/// <summary>
		/// Returns the stopvalues of the lastr run
		/// </summary>
		public SlotMatrix		StopValues	{ get { return stopValues; } }

		/// <summary>
		/// Access the PARS
		/// </summary>
		public PARS		PARSheet	{ get { return parSheet; } }

		/// <summary>
		/// Returns true id the WinLineAnimation is playing
		/// </summary>
		public bool				WinlineAnimation	{ get { return winLineAnimation; } }

		/// <summary>
		/// Returns true if the reels can be stopped
		/// </summary>
		public bool				CanStop				{ get { return canstop; } }

		/// <summary>
		/// Returns the amount of won coins
		/// </summary>
		public int				TotalWin			{ get { return totalWin; } }

		/// <summary>
		/// Getter/Setter for the feature mode
		/// </summary>
		public bool				Feature
		{
			get
			{
				return feature;
			}

			set
			{
				feature = value;
				// PayLines keeps its own feature flag, so both must change together.
				payLines.Feature = value;
				// Leaving the feature drops the scatter count of the last free game.
				if (!value)
					scatterCount = 0;
				// Entering the feature resets the forced-trigger countdown, so it starts fresh
				// when the next base game reads FeatureNeeded, and the total, so it holds only
				// free-game wins.
				if (value)
				{
					spins = 0;
					totalWin = 0;
				}
			}
		}

		/// <summary>
		/// Access to the coin particle system
		/// </summary>
		public CoinParticles	Coins	{ get { return coins; } }

		/// <summary>
		/// Access to the glow particle system
		/// </summary>
		public GlowParticles	Glows	{ get { return glows; } }

		/// <summary>
		/// Access to the fireworks particle system
		/// </summary>
		public ParticleFireWorks Fireworks { get { return fireworks; } }

		/// <summary>
		/// The amount of scatters
		/// </summary>
		public int				ScatterCount { get { return scatterCount; } }

		/// <summary>
		/// Access to the animation abort flag
		/// </summary>
		public bool AnimationAborted
		{
			get { return winLines.Aborted; }
		}

        public SpriteSheet SheetSymbols { get { return sheetSymbols; } }

		public bool LineIsLocked( int line )
		{
			// line must be 0 to 4, the size of the locked array; otherwise indexing throws.
			return locked[line] > 0;
		}

		public bool Locked
		{
			get
			{
				// True if any reel counter is positive. Update uses this to set Respin during the
				// feature.
				for ( int i = 0; i < 5; i++ )
                {
					if ( locked[i] > 0 )
						return true;
                }
				return false;
			}
		}

		#endregion

		#region events

		/// <summary>
		/// An event hanlder
		/// </summary>
		public event EventHandler<WinLineEventArgs> OnLineWin;
		/// <summary>
		/// An event handler  
		/// </summary>
		public event EventHandler OnFinished;
		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler OnWin;
		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler OnStartWinning;
		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler AfterWin;
		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler OnWinAlert;
		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler OnAnimation;

		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler OnStopAnimation;

		/// <summary>
		/// An event handler
		/// </summary>
		public event EventHandler OnStopWinAnimation;

		#endregion

		#region Constructor

		/// <summary>
		/// The main slotmachine widget constructor
		/// </summary>
		public Slotmachine( RENNONEX.Core.Interfaces.IWidgetManager manager, RENNONEX.Core.Interfaces.IWidget parent ) : base( manager, parent )
		{
			// The list is filled before SlotAnimations receives it, so the animations see all five
			// reels.
			slotLines = new List<SlotLine>();
			InitLines();

			stopValues = new SlotMatrix();
			oldStopValues = new SlotMatrix();
			payLines = new PayLines();

			animationMap = new int[5, 3];

			aniPlayer = new AnimationPlayer( manager, this );
			aniPlayer.Visible = true;
			slotAnimations = new SlotAnimations( manager, this, aniPlayer, slotLines, this );
			slotAnimations.Visible = true;
			slotAnimationsOverlay = new SlotAnimationsOverlay( manager, this, slotAnimations );
			slotAnimationsOverlay.Visible = true;
			// WinLines depends on payLines and slotAnimations, so both must exist before it is
			// built.
			winLines = new WinLines( manager, this, payLines, slotAnimations, this );
			winLines.Visible = false;
			// These handlers end a spin: a line animation raises OnLineWin, a loop start raises
			// AfterWin, and the finished event returns the state to Ready.
			winLines.OnWinLineAnimation +=new EventHandler<WinLineEventArgs>( DoOnWinLineAnimation );
			winLines.OnAnimationFinished += new EventHandler( DoOnWinLinesAnimationFinished );
			winLines.OnAnimationStartLoop += new EventHandler( DoOnWinLinesAnimationLoopStart );

			coins = new CoinParticles( manager, this );
			coins.Visible = false;
			glows = new GlowParticles( manager, this );
			glows.Visible = false;
			fireworks = new ParticleFireWorks(manager, this);

			winfieldAnimation = new WinFieldAnimation( manager, this, manager.GraphicsDevice );
			winfieldAnimation.Visible = false;

		    // Loaded only through LoadFeatureContent and shown or hidden by ShowFeatureBackground.
		    gameBoardFeature = new TextureWidget(manager, this)
		    {
		        TextureName = "Games/Egypt/Backgrounds/background_feature",
		        ManualLoading = true,
		        Visible = false
		    };
		}

		public override void Initialize()
		{
			// PAR sheet sized for 5 reels by 3 rows, matching the 5 by 3 maps used below.
			parSheet.Initialize( 5, 3 );

			// Timers are registered once by name; Update restarts them with durations that depend
			// on the result.
			manager.Timer.AddTimer( "finished_wait", TimeSpan.FromMilliseconds( 320 ) );
			manager.Timer.AddTimer( "animation_wait", TimeSpan.FromSeconds( 2 ) );
			manager.Timer.AddTimer( "animation_delay", TimeSpan.FromMilliseconds( 500 ) );

			foreach ( SlotLine slotLine in slotLines )
				slotLine.Initialize();

			base.Initialize();
		}

		#endregion

		#region Load/Unload Content

		public override void LoadContent( ContentManager content )
		{
			sheetSymbols = content.Load<SpriteSheet>( "Games/Egypt/Symbols/symbols" );

			foreach ( SlotLine slotLine in slotLines )
				slotLine.LoadContent( content );

			aniPlayer.LoadAll();
			
			textureBlank = content.Load<Texture2D>( "Core/Textures/blank" );
			
			gameBoard = content.Load<Texture2D>( "Games/Egypt/Backgrounds/background" );

			// Stencil states are created here and disposed in UnLoadContent through
			// ReleaseRenderStateObjects.
			InitRenderStateObjects();

			base.LoadContent( content );
		}

		public override void UnLoadContent()
		{
			gameBoard = null;
			textureBlank = null;

			sheetSymbols = null;

			foreach ( SlotLine slotLine in slotLines )
				slotLine.UnLoadContent();
			slotAnimations.UnLoadContent();
			aniPlayer.UnLoadContent();

			ReleaseRenderStateObjects();
		}

        public void ShowFeatureBackground(bool value)
        {
            if (value)
            {
                gameBoardFeature.FadeInTransition(TimeSpan.FromMilliseconds(400));
            }
            else
            {
                gameBoardFeature.FadeOutTransition(TimeSpan.FromMilliseconds(400));
            }
        }

		#endregion

		#region Update and Draw

		public override void Update( GameTime gameTime )
		{
            gameBoardFeature.Update(gameTime);

			foreach ( SlotLine slotLine in slotLines )
				slotLine.Update( gameTime );

			// While the worker thread loads content, the animation components are not updated, so
			// the UI thread does not touch them mid-load.
			if ( !animationLoading )
			{
				aniPlayer.Update( gameTime );
				winLines.Update( gameTime );
				winfieldAnimation.Update( gameTime );
			}

			if ( Shaking )
				ShakingValue = new Vector2( CasinoRNG.GetNumberRange( -6, 6 ), CasinoRNG.GetNumberRange( -6, 6 ) );

			// Start only sets Starting; the reels begin spinning on the next Update.
			if ( slotState == SlotMachineState.Starting )
			{
				StartSlotsSpinning();
			}

			// This waits until every reel reports Stopped. reelMoving is true while any reel is
			// still moving.
			if ( slotState == SlotMachineState.Spinning )
			{
				bool reelMoving = false;

				foreach ( SlotLine slotLine in slotLines )
				{
					if ( !slotLine.Stopped )
					{
						reelMoving = true;
						break;
					}
				}

				if ( !reelMoving )
				{
					if ( !reelrunstopped )
					{
						StopReelRunSound();
						reelrunstopped = true;
					}

					if ( !animationLoadingStarted )
					{
						// With waitframes at 3, Update returns on three frames after the stop and
						// loads animations on the fourth.
						if ( waitframes > 0 )
						{
							waitframes--;
							return;
						}

						// LoadSlotAnimations sets animationLoadingStarted, so later frames take
						// the else branch.
						LoadSlotAnimations();
						return;
					}
					else
					{
						// Hold here until the worker thread has cleared animationLoading.
						if ( animationLoading )
							return;

						// In the feature with scatters, each reel's transform is started once. The
						// spin does not finish until no reel reports Transforming.
						if ( feature && scatterCount > 0 )
						{
							if ( !transforming )
							{
								foreach ( SlotLine slotline in slotLines )
									slotline.StartTransform();

								transforming = true;
							}
						}

						if ( transforming )
						{
						    bool trans = false;
							foreach ( SlotLine slotline in slotLines )
							{
								if ( slotline.Transforming )
								{
									trans = true;
								}
							}

							transforming = trans;

							if ( transforming )
							    return;
						}

						// Finished waits on finished_wait: 620 ms for a win with 3 or more
						// scatters, 420 ms for other wins, 520 ms for a feature spin without win,
						// 320 ms otherwise.
						slotState = SlotMachineState.Finished;

						// Cleared so the next spin, or a Rewin, loads its animations again.
						animationLoadingStarted = false;

						if ( payLines.WinCount > 0 )
						{
							if ( scatterCount >= 3 )
								manager.Timer.StartTimer( "finished_wait", TimeSpan.FromMilliseconds( 620 ) );
							else
								manager.Timer.StartTimer( "finished_wait", TimeSpan.FromMilliseconds( 420 ) );
						}
						else if ( Feature )
							manager.Timer.StartTimer( "finished_wait", TimeSpan.FromMilliseconds( 520 ) );
						else
							manager.Timer.StartTimer( "finished_wait", TimeSpan.FromMilliseconds( 320 ) );
					}
				}
			}

			if ( slotState == SlotMachineState.Finished )
			{
				// Recomputed every Finished frame and read by the next Start to decide whether to
				// skip locked reels.
				Respin = ( Feature && Locked );

				if ( manager.Timer.CheckTimerState( "finished_wait" ) )
				{
					// Without a win, the finished handler runs at once and the machine goes back
					// to Ready.
					if ( payLines.WinCount != 0 )
					{
						DoWin();
                        // With force false, symbols animate here only when there are two or more
                        // wins and no win alert; alert wins wait for the forced call after
                        // animation_wait.
                        StartSlotAnimationByMap(false);

						slotState = SlotMachineState.Animation;

						// An alert shakes the reels unless more than 2 scatters landed, plays the
						// alert sound and delays the animation state by 1800 ms.
						winalert = payLines.WinAlert || payLines.ScatterWin ;
						if ( winalert )
						{
							Shaking = true;

							if ( scatterCount > 2 )
								Shaking = false;

							manager.SoundManager.PlaySound( "winalert", false );
							manager.Timer.StartTimer( "animation_wait", TimeSpan.FromMilliseconds( 1800 ) );

							DoWinAlert();
						}

						if ( OnAnimation != null )
							OnAnimation( this, EventArgs.Empty );
                    }
                    else
                    {
                        DoOnWinLinesAnimationFinished(this, EventArgs.Empty);
                    }
				}
			}

			if ( slotState == SlotMachineState.Animation )
			{
				// Without an alert the animation starts on the next frame; with one it waits for
				// the animation_wait timer.
				if ( !winalert || manager.Timer.CheckTimerState( "animation_wait" ) )
				{
					if ( !animationStarted )
					{
						Shaking = false;

						// Particles and the win-field counter run only for alert wins that are not
						// scatter wins. The counter lasts WinCount * 1000 ms, so 3 wins count for
						// 3000 ms.
						if ( winalert && !payLines.ScatterWin )
						{
							coins.Start();
							glows.Start();
							fireworks.StartWin();
							winfieldAnimation.Start( Player.Logic.PunkteGewinn, payLines.CalcTotalWin(), TimeSpan.FromMilliseconds( WinLinesHelper.WinAnimationDuration( PayLines ) ) );
						}

						if ( payLines.WinAlert && payLines.WinCount > 1 )
                        {
							StartSlotAnimationByMap( true );
                        }

						// Second argument tells the win lines whether more than one win is shown.
						winLines.PlayAnimation( feature, ( payLines.WinCount > 1 ) );
						animationStarted = true;
						DoOnStartWinning();

						// Stopping is only allowed once the win presentation has begun.
						canstop = true;
					}
				}
			}

			base.Update( gameTime );
		}

		public override void Draw( SpriteBatch spriteBatch )
		{

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
			    // The base board is drawn first, in its own batch, so everything else lies on top.
			    spriteBatch.Draw( gameBoard, Vector2.Zero, FadeColor );
            }
            finally
            {
                spriteBatch.End();
            }

            if (gameBoardFeature.Visible)
            {
                gameBoardFeature.Draw(spriteBatch);
            }

            // While shaking, each 222 by 564 reel area is painted black behind the reels.
            if (Shaking)
            {
                SpriteBatchExtension.Begin(spriteBatch);
                try
                {
				    for (int reelIndex = 0; reelIndex < slotLines.Count; reelIndex++)
				    {
					    Rectangle reelBorderRectangle = new Rectangle( slotLines[reelIndex].SlotX, slotLines[reelIndex].SlotY(0), 222, 564 );
					    spriteBatch.Draw(textureBlank, reelBorderRectangle, Color.Black);
				    }
                }
                finally
                {
                    spriteBatch.End();
                }
            }

            // First stencil pass: a transparent quad over each reel rectangle sets the stencil to
            // 1 there without adding visible colour.
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, null, null, stencilMask, null);
            try
            {
			    for ( int reelIndex = 0; reelIndex < slotLines.Count; reelIndex++ )
                {
				    Rectangle reelBorderRectangle = new Rectangle( slotLines[reelIndex].SlotX, slotLines[reelIndex].SlotY(0), 222, 564 );
				    spriteBatch.Draw( textureBlank, reelBorderRectangle, Color.Transparent );
			    }
            }
            finally
            {
                spriteBatch.End();
            }

            // Second pass: reels and slot animations are drawn only where the stencil is 1, so
            // symbols scrolling outside a reel window are cut off.
            SpriteBatchExtension.Begin(spriteBatch, SpriteSortMode.Deferred, null, null, stencilTexture, null);
            try
            {
			    foreach ( SlotLine slotLine in slotLines )
				    slotLine.Draw( spriteBatch );

			    slotAnimations.Draw( spriteBatch );
            }
            finally
            {
                spriteBatch.End();
            }

			// Win lines, overlay and win field are drawn after the stencil batch, so they are not
			// clipped to the reels.
			if ( winLines.Visible )
				winLines.Draw( spriteBatch );

			slotAnimations.DrawOverlay( spriteBatch );

			winfieldAnimation.Draw( spriteBatch );
		}

		#endregion

		#region HandleInput

		public override void HandleInput( TouchCollection touchState, List<GestureSample> gestures )
		{
			base.HandleInput( touchState, gestures );
		}
		#endregion

		#region Fading

		/// <summary>
		/// Starts the fadein transition for the slotmachine
		/// </summary>
		public override void FadeInTransition( TimeSpan time )
		{
			foreach ( SlotLine slotLine in slotLines )
				slotLine.FadeInTransition( time );

			base.FadeInTransition( time );
		}

		/// <summary>
		/// Starts the fadeout transition for the slotmachine
		/// </summary>
		public override void FadeOutTransition( TimeSpan time )
		{
			foreach ( SlotLine slotLine in slotLines )
				slotLine.FadeOutTransition( time );

			base.FadeOutTransition( time );
		}

		#endregion
		
		#region Slotmachine-methods

		protected override void DoInitWidget()
		{
			base.DoInitWidget();
		}

		/// <summary>
		/// Initializes the slotlines with sprites and positions
		/// </summary>
		protected void InitLines()
		{
			// Reels are placed left to right from x 49, y 44, each shifted by ReelInfo.ReelOffset
			// and spaced ReelInfo.Width + 18 apart; reel 2 starts at 49 + 2 * (Width + 18).
			int positionX = 49;
			
			for ( int line = 0; line < 5; line++ )
			{
				int positionY = 44;
				
				SlotLine slotLine = new SlotLine( manager, this, line );				
				slotLine.Position = new Vector2( positionX, positionY ) + ReelInfo.ReelOffset;
				slotLine.Visible = false;
				slotLine.OnStop += new EventHandler( DoOnSlotStop );				
				
				slotLines.Add( slotLine );

				positionX += ( ReelInfo.Width + 18 );
			}
		}

		protected void UnloadWinAnimations()
		{
			// Only acts after ThreadLoadContent has finished. It stops every animation before
			// unloading the shared winanimation content manager, then forces a garbage collection.
			if ( animationLoaded )
			{
			    winLines.StopAnimation();

				StopSlotAnimation();
				winfieldAnimation.UnLoadContent();

				manager.ContentByName( "winanimation" ).Unload();

				System.GC.Collect();
			}
		}

		#endregion

		#region Game methods

		/// <summary>
		/// Has to be called before the machine starts spinning in order to calculate the stoplines
		/// </summary>
		public void Start()
		{
			// Cleared even when the state is not Ready; in that case nothing else changes.
			canstop = false;

			if ( slotState == SlotMachineState.Ready )
			{
				payLines.Einsatz = Player.Logic.Einsatz;

				waitframes = 3;

				// In the feature the previous base-game result is kept rather than overwritten.
				if ( !feature )
					stopValues.CopyTo( oldStopValues );

				payLines.Einsatz = Player.Logic.Einsatz;

				// Three generation paths. In base play without PlayerAccount.CheckRTP, generation
				// repeats while payLines.CheckWin returns true. In base play with it,
				// FeatureNeeded is read, and when it answers true generation repeats until at
				// least 3 scatters land. In every other case one matrix is generated.
				if ( !feature && !PlayerAccount.CheckRTP )
				{
					do
					{
						stopValues.Generate( parSheet, feature, locked, Respin );
					}
					while ( payLines.CheckWin( stopValues ) );
				}
				else if ( !feature && FeatureNeeded )
				{
					do
					{
						stopValues.Generate( parSheet, feature, locked, Respin );
					}
					while ( stopValues.ScatterCount < 3 );
				}
				else
					stopValues.Generate( parSheet, feature, locked, Respin );

				scatterCount = stopValues.ScatterCount;

				// In the feature, winnings come from a wild-transformed copy; stopValues itself is
				// wild-transformed later in StartSlotsSpinning, after the reels have received
				// their stops.
				if ( Feature )
				{
					SlotMatrix temp = new SlotMatrix();
					stopValues.CopyTo( temp );
					temp.WildTransform();
					payLines.CalculateWinning( temp );
				}
				else
					payLines.CalculateWinning( stopValues );

				// Free-game wins add up across the whole feature. Base play replaces the total
				// each spin; entering the feature resets it.
				if ( feature )
					totalWin += payLines.CalcTotalWin();
				else
					totalWin = payLines.CalcTotalWin();

				// Builds the slot map from the same calculated paylines, so it matches this spin's
				// wins.
				payLines.ToSlotMap( ref animationMap, feature );

				slotState = SlotMachineState.Starting;
				animationStarted = false;
				stopped = false;
				reelrunstopped = false;
				// A respin costs no free game and does not update the free-game display.
				if ( feature && !Respin )
					FreeGames--;
				if ( !Respin )
					Player.ActionUpdateFreispiele();
			}
		}

		/// <summary>
		/// Will stop the reels if they are spinning
		/// </summary>
		public void Stop()
		{
			// Ignored unless the reels are spinning and not already stopped, so a second tap plays
			// no second stop sound.
			if ( slotState == SlotMachineState.Spinning && !stopped )
			{
				foreach ( SlotLine slotLine in slotLines )
					slotLine.Stop();
				
				stopped = true;
				StopReelRunSound();
				manager.SoundManager.PlaySound( "reelstop", false );
			}
		}

		/// <summary>
		/// Starts the slotlines
		/// </summary>
		protected void StartSlotsSpinning()
		{
			// stopSteps staggers the reels so they stop in sequence. Without a respin, the reels
			// get 1, 3, 5, 7, 9. If the first four reels already show two or more scatters, 8 is
			// added after reel index 3, so the last reel gets 17 to build suspense. On a respin,
			// locked reels are skipped and each unlocked reel first adds 7.
			int stopSteps = 1;

			for ( int i = 0; i < SlotLines.Count; i++ )
			{
				if ( Respin )
				{
					if ( locked[i] > 0 )
						continue;

					stopSteps += 7;
				}

				slotLines[i].Spin( stopValues, stopSteps );

				// No step is added after the last reel, and the scatter delay applies only to base
				// games.
				if ( i < slotLines.Count - 1 )
					stopSteps += 2;

				if ( !feature && i == 3 && stopValues.ScatterCountToLine( i ) >= 2 )
					stopSteps += 8;
			}

			slotState = SlotMachineState.Spinning;

			// Feature lock order: CheckScatterLocks adds, the stops are wild-transformed, then
			// UpdateLocked subtracts one. A reel that just got a scatter goes 0 to 2 to 1, so it
			// is locked for the next spin. A plain respin then takes it from 1 to 0.
			if ( feature )
			{
				CheckScatterLocks();
				stopValues.WildTransform();
				UpdateLocked();
			}

			PlaySoundReelRun();
		}

		/// <summary>
		/// Starts the animation threads
		/// </summary>
		public void LoadSlotAnimations()
		{
			// Set even without a win, so Update moves on instead of calling this again.
			animationLoadingStarted = true;

			// Content is loaded on a pool thread only when there is a win; otherwise the flags
			// stay as they are.
			if ( payLines.WinCount > 0 )
			{
				animationLoaded = false;
				animationLoading = true;

				manager.InGameLoading = true;

				ThreadPool.QueueUserWorkItem( ThreadLoadContent );
			}
		}

		/// <summary>
		/// The thread method
		/// </summary>
		protected void ThreadLoadContent( object stateInfo )
		{
			// Particles and the win field are needed only for win-alert presentations. All come
			// from the winanimation content manager that UnloadWinAnimations unloads.
			if ( payLines.WinAlert )
			{
				coins.ManualLoadContent( manager.ContentByName( "winanimation" ) );
				glows.ManualLoadContent( manager.ContentByName( "winanimation" ) );
				fireworks.ManualLoadContent( manager.ContentByName( "winanimation" ) );
				winfieldAnimation.LoadContent( manager.ContentByName( "winanimation" ) );
			}

			aniPlayer.AddFromPayLines( payLines, this );
			aniPlayer.StartLoading();

			winLines.StartLoading();

			// Flags are set after all loading, so Update resumes the animation components only
			// once everything is ready.
			animationLoaded = true;
			animationLoading = false;
			manager.InGameLoading = false;
		}

		/// <summary>
		/// Starts the slot animations with an animation map ( content load )
		/// </summary>
		public void StartSlotAnimationByMap( bool force )
		{
			int[,] winlinesReelPosition = new int[5, 3];
			// Scatter positions are included in the map when more than 2 scatters landed or in the
			// feature.
			payLines.ToAnimationMap( ref winlinesReelPosition, scatterCount > 2 || feature );

			bool winAlert = PayLines.WinAlert;

			for ( int reelIndex = winlinesReelPosition.GetLowerBound( 0 ); reelIndex <= winlinesReelPosition.GetUpperBound( 0 ); reelIndex++ )
				for ( int reelPosition = winlinesReelPosition.GetLowerBound( 1 ); reelPosition <= winlinesReelPosition.GetUpperBound( 1 ); reelPosition++ )
					if ( winlinesReelPosition[reelIndex, reelPosition] != 0 )
					{
						SlotAnimationType value = AnimationHelper.WinPatternToType( stopValues.GetValues( reelIndex, reelPosition ), false );
						
						// A cell is animated only if its type is not None, there are at least two
						// wins, and either there is no win alert or force is true. For example, 2
						// wins without alert animate at once; 2 alert wins animate only on the
						// forced call; a single win never animates here.
						if ( value == SlotAnimationType.None || ( payLines.WinCount > 1 && ( !winAlert || force ) ) )
                        {
							if ( value != SlotAnimationType.None )
							{
								// The last argument is whether the map value for this cell is
								// above 1.
								slotAnimations.Animate( reelIndex, reelPosition, value, false, ( winlinesReelPosition[reelIndex, reelPosition] > 1 ) );
								slotLines[reelIndex].SetAnimation( reelPosition, true );
							}
						}
					}

			// Set even when no cell was animated, so StopSlotAnimation still runs its cleanup.
			slotAnimations.Enabled = true;
			animationEnabled = true;
		}

		/// <summary>
		/// Switches the light for non winning lines off
		/// </summary>
		public void SwitchLightByMap()
		{
			int[,] animationMap = new int[5, 3];
			payLines.ToAnimationMap( ref animationMap, feature );

			// Lights each cell that belongs to any win and darkens the rest.
			for ( int i = animationMap.GetLowerBound( 0 ); i <= animationMap.GetUpperBound( 0 ); i++ )
				for ( int j = animationMap.GetLowerBound( 1 ); j <= animationMap.GetUpperBound( 1 ); j++ )
					slotLines[i].SwitchLight( j, animationMap[i, j] != 0 );
		}

		/// <summary>
		/// Switches the light for non winning lines off
		/// </summary>
		public void SwitchLightByLine( PayLine line, bool feature )
		{
			int[,] animationMap = new int[5, 3];
			// Lights only the cells of the given line.
			line.ToAnimationMap( ref animationMap, true, feature );

			for ( int i = animationMap.GetLowerBound( 0 ); i <= animationMap.GetUpperBound( 0 ); i++ )
				for ( int j = animationMap.GetLowerBound( 1 ); j <= animationMap.GetUpperBound( 1 ); j++ )
					slotLines[i].SwitchLight( j, animationMap[i, j] != 0 );
		}

		/// <summary>
		/// Will stop the winline animation
		/// </summary>
		public void StopWinLineAnimation()
		{
			winLines.StopAnimation();
		}

		/// <summary>
		/// Wins the animation card
		/// </summary>
		public void StartWinning()
		{
			// Same as the Finished branch in Update, but without the win-alert handling.
			if ( payLines.WinCount != 0 )
			{
				DoWin();
				StartSlotAnimationByMap( false );
				slotState = SlotMachineState.Animation;
			}
			else 
				DoOnWinLinesAnimationFinished( this, EventArgs.Empty );
		}

		/// <summary>
		/// Stops the animation
		/// </summary>
		public void StopSlotAnimation()
		{
		    // Cleanup runs only after StartSlotAnimationByMap enabled animations. It resets every
		    // cell to lit and not animated, then stops and unloads the players, win lines and
		    // particles.
		    if (animationEnabled)
		    {
		        foreach (SlotLine slotLine in slotLines)
		        {
		            for (int i = 0; i < 3; i++)
		            {
		                slotLine.SetAnimation(i, false);
		                slotLine.SwitchLight(i, true);
		            }
		        }

		        slotAnimations.Enabled = false;
		        slotAnimations.Reset();
		        aniPlayer.UnloadAnimations();
		        winLines.UnLoadContent();

		        coins.Stop();
		        glows.Stop();
		        fireworks.Stop();

		        coins.UnLoadContent();
		        glows.UnLoadContent();
		        fireworks.UnLoadContent();

		        winfieldAnimation.Stop();

		        if (OnStopAnimation != null)
		            OnStopAnimation(this, EventArgs.Empty);

		        animationEnabled = false;
		    }

			// Raised on every call, whether or not any animation was running.
			if ( OnStopWinAnimation != null )
				OnStopWinAnimation( this, EventArgs.Empty );
		}

		/// <summary>
		/// Switches the windows overlay
		/// </summary>
		public void SwitchLight( bool value )
		{
			foreach ( SlotLine slotLine in slotLines )
				for ( int i = 0; i < 3; i++ )
					slotLine.SwitchLight( i, value );
		}

        public void StopWinAnimation()
        {
            UnloadWinAnimations();
        }

		/// <summary>
		/// Aborts the animation sequence
		/// </summary>
		public void AbortWinAnimation( bool autostart )
		{
			// In the Finished state the win lines have not started yet, so only the win field is
			// aborted.
			if ( slotState != SlotMachineState.Finished )
				winLines.AbortAnimation( autostart );
			winfieldAnimation.Abort();
		}

		/// <summary>
		/// Rewin of last game ( only for testing )
		/// </summary>
		public void Rewin()
		{
			canstop = false;
			// Adds the last win again and returns to Spinning, so Update reruns the stopped-reel
			// path. waitframes is already 0, so animations reload at once.
			totalWin += payLines.CalcTotalWin();

			animationStarted = false;
			slotState = SlotMachineState.Spinning;
		}

		/// <summary>
		/// Loads the neccessary content for the feature background
		/// </summary>
		public void LoadFeatureContent( ContentManager content )
		{
			foreach ( SlotLine slotLine in slotLines )
			{
				slotLine.LoadFeatureContent( content );
			}
            gameBoardFeature.ManualLoadContent(content);
		}

		/// <summary>
		/// Unloads the neccessary content for the feature background
		/// </summary>
		public void UnloadFeatureContent()
		{
			foreach ( SlotLine slotLine in slotLines )
				slotLine.UnloadFeatureContent();
            gameBoardFeature.UnLoadContent();
		}

		protected bool IntersectWith( Vector2 position, Rectangle bounds )
		{
			// A 4 by 4 square starting one pixel up and left of the point: position (10, 20) gives
			// the rectangle (9, 19, 4, 4).
			Rectangle rect = new Rectangle( (int)position.X - 1, (int)position.Y - 1, 4, 4 );

			return bounds.Intersects( rect );
		}

		#endregion

		#region Sound Methods

		protected void PlaySoundReelRun()
		{
			// Reel-run music plays only in base games.
			if ( !feature )
				manager.SoundManager.PlayMusic( reelrunAsset, false );
		}

		internal void StopReelRunSound()
		{
			manager.SoundManager.StopMusic( reelrunAsset );
		}

		#endregion

		#region FeatureStuff

		protected bool FeatureNeeded
		{
			get
			{
				// This getter changes state. At 0 it draws a new countdown from
				// CasinoRNG.GetNumberRange(70, 200) and returns false. Otherwise it decrements and
				// returns true when the count reaches 0. For example, spins 1 becomes 0 and
				// returns true, and the next read draws a fresh count.
				if ( spins > 0 )
				{
					spins--;
					if ( spins <= 0 )
						return true;
				}
				else
				{
					spins = CasinoRNG.GetNumberRange( 70, 200 );
				}
				return false;
			}
		}

		protected void CheckScatterLocks()
		{
			// If any reel shows a scatter, each already locked reel gets one more spin. Each reel
			// with a scatter then gets 2, and UpdateLocked removes 1 after the transform.
			bool hasscatter = false;
			for ( int i = 0; i < 5; i++ )
				if ( stopValues.HasScatter( i ) )
				{
					hasscatter = true;
					break;
				}

			if ( hasscatter )
			{
				for ( int i = 0; i < 5; i++ )
					if ( locked[i] > 0 )
						locked[i]++;
			}

			for ( int i = 0; i < 5; i++ )
				if ( stopValues.HasScatter( i ) )
					locked[i] += 2;
		}

		protected void UpdateLocked()
		{
			// Counts down locks without going below zero.
			for ( int i = 0; i < 5; i++ )
				if ( locked[i] > 0 )
					locked[i]--;
		}

		protected void ResetLocked()
		{
			for ( int i = 0; i < 5; i++ )
				locked[i] = 0;
		}

		#endregion

        #region EventHandlers

        protected void DoOnWinLineAnimation( object sender, WinLineEventArgs args )
		{
			DoLineWin( args );
		}

		protected void DoOnWinLinesAnimationFinished( object sender, EventArgs args )
		{
			// Listeners run before the state becomes Ready, so a Start called from OnFinished does
			// nothing except clear canstop.
			if ( OnFinished != null )
			{
                OnFinished( this, EventArgs.Empty );
            }
			slotState = SlotMachineState.Ready;
		}

		protected void DoOnWinLinesAnimationLoopStart( object sender, EventArgs args )
		{
			if ( AfterWin != null )
			{
				AfterWin( this, EventArgs.Empty );
			}
		}

		protected void DoWin()
		{
			if ( OnWin != null )
			{
				OnWin( this, EventArgs.Empty );
			}
		}

		protected void DoOnStartWinning()
		{
			if ( OnStartWinning != null )
			{
				OnStartWinning( this, EventArgs.Empty );
			}
		}

		protected void DoOnSlotStop( object sender, EventArgs args )
		{
		}

		protected void DoLineWin( WinLineEventArgs args )
		{
			if ( OnLineWin != null )
			{
				OnLineWin( this, args );
			}
		}

		protected void DoWinAlert()
		{
			if ( OnWinAlert != null )
			{
				OnWinAlert( this, EventArgs.Empty );
			}
		}

		#endregion

		#region MaskingStuff

		/// <summary>
		/// Initialize renderstate objects
		/// </summary>
		protected void InitRenderStateObjects()
		{
			stencilMask = new DepthStencilState();

			// Always passes and replaces the stencil with 1 wherever something is drawn.
			stencilMask.StencilEnable			= true;
			stencilMask.StencilFunction			= CompareFunction.Always;
			stencilMask.StencilPass				= StencilOperation.Replace;
			stencilMask.ReferenceStencil		= 1;

			// Passes only where the stencil already equals 1 and keeps the stencil unchanged.
			stencilTexture = new DepthStencilState
			{
			    StencilEnable = true,
			    StencilPass = StencilOperation.Keep,
			    StencilFunction = CompareFunction.Equal,
			    ReferenceStencil = 1
			};
		}

		/// <summary>
		/// releases the renderstate objects
		/// </summary>
		protected void ReleaseRenderStateObjects()
		{
			// Disposes each state only if it is not already disposed, then clears the reference so
			// LoadContent can create new ones.
			if ( stencilMask != null && !stencilMask.IsDisposed )
				stencilMask.Dispose();
			stencilMask = null;

			if ( stencilTexture != null && !stencilTexture.IsDisposed )
				stencilTexture.Dispose();
			stencilTexture = null;
		}

		#endregion
	}
}
