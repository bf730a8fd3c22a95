using System;
using System.Collections.Generic;
using Egypt.Logic;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Widgets;
using SpriteSheetRuntime;

namespace Egypt.Reels
{
	/// <summary>
	/// Loads the frames of the animations a win needs and runs the frame clock
	/// </summary>
	public class AnimationPlayer : Widget
	{
		private const int FrameTime = 100;

		private Dictionary<SlotAnimationType, string> assets = new Dictionary<SlotAnimationType, string>();
		private List<SlotAnimationType> needed = new List<SlotAnimationType>();
		private Dictionary<SlotAnimationType, SpriteSheet> animations = new Dictionary<SlotAnimationType, SpriteSheet>();
		private TimeSpan time;

		public AnimationPlayer( IWidgetManager manager, IWidget parent ) : base( manager, parent )
		{
		}

		public int Frame { get { return (int)( time.TotalMilliseconds / FrameTime ); } }

		/// <summary>
		/// Names the asset of every animation type
		/// </summary>
		public void LoadAll()
		{
			foreach ( SlotAnimationType type in Enum.GetValues<SlotAnimationType>() )
				if ( type != SlotAnimationType.None )
					assets[type] = "Games/Egypt/Animations/" + type.ToString().ToLower();
		}

		/// <summary>
		/// Notes the animations of every winning symbol
		/// </summary>
		public void AddFromPayLines( PayLines payLines, Slotmachine slotmachine )
		{
			int[,] map = null;
			payLines.ToAnimationMap( ref map, true );

			for ( int reel = 0; reel < 5; reel++ )
				for ( int row = 0; row < 3; row++ )
				{
					SlotAnimationType type = AnimationHelper.WinPatternToType( slotmachine.StopValues.GetValues( reel, row ), true );
					if ( map[reel, row] != 0 && !needed.Contains( type ) )
						needed.Add( type );
				}
		}

		/// <summary>
		/// Loads the noted animations through the "winanimation" content
		/// </summary>
		public void StartLoading()
		{
			foreach ( SlotAnimationType type in needed )
				animations[type] = manager.ContentByName( "winanimation" ).Load<SpriteSheet>( assets[type] );
		}

		public SpriteSheet Animation( SlotAnimationType type )
		{
			return animations[type];
		}

		public void UnloadAnimations()
		{
			needed.Clear();
			animations.Clear();
		}

		public override void UnLoadContent()
		{
			UnloadAnimations();
			assets.Clear();
		}

		public override void Update( GameTime gameTime )
		{
			time += gameTime.ElapsedGameTime;
		}
	}
}
