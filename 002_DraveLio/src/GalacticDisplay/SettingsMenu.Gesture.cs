/*
 * Tells a tap from a drag for one pointer press and turns a drag into a clamped scroll offset, and
 * also supplies the platform checks, colors and IMGUI styles the settings menu draws with. A
 * gesture runs as Begin, then any Move calls, then End; TapPending is set only by End and is
 * cleared by ConsumeTap, SuppressTap or Cancel. Tab and RowBox create their textures on first use
 * and keep them.
 */
using UnityEngine;

namespace GalacticDisplay
{
    /// <summary>Classifies one primary-pointer gesture independently of IMGUI events.</summary>
	public sealed class SettingsPointerGesture
	{
		/// <summary>
		/// Set once the pointer strays past the tap radius or by SuppressTap; it both blocks the
		/// tap and makes ScrollY follow the drag.
		/// </summary>
		private bool suppress;
		public float StartX, StartY, X, Y;
		public bool Held, TapPending;
		public void Begin(float x,float y){StartX=X=x;StartY=Y=y;Held=true;TapPending=false;suppress=false;}
		/// <summary>
		/// 400 is a squared distance, so the radius is 20 units: a move of (12,16) gives exactly
		/// 400 and stays a tap, while (12,17) gives 433 and becomes a drag.
		/// </summary>
		public void Move(float x,float y){X=x;Y=y;float dx=x-StartX,dy=y-StartY;if(dx*dx+dy*dy>400)suppress=true;}
		/// <summary>
		/// A release with no active hold is ignored; the final point still goes through Move, so a
		/// fast flick with no earlier Move counts as a drag.
		/// </summary>
		public void End(float x,float y){if(!Held)return;Move(x,y);Held=false;TapPending=!suppress;}
		internal float ScrollY(float initialOffset,float menuScale,float maxOffset)
		{
			if(!suppress)return initialOffset;
			// The drag is divided by menuScale to get menu units: offset 50, a 60-unit drag and
			// scale 2 give 80, then clamped to 0..maxOffset.
			return Mathf.Clamp(initialOffset+(Y-StartY)/menuScale,0f,maxOffset);
		}
        public void SuppressTap(){suppress=true;TapPending=false;}
        public void ConsumeTap(){TapPending=false;}
        public void Cancel(){Held=false;TapPending=false;suppress=false;}
    }

	/// <summary>Runtime platform classification.</summary>
	public static class DisplayPlatform
	{
		/// <summary>
		/// True only for the Windows player and the Windows editor.
		/// </summary>
		public static bool SupportsWindowControls{get{return Application.platform==RuntimePlatform.WindowsPlayer||Application.platform==RuntimePlatform.WindowsEditor;}}
		public static bool IsPhone{get{return Application.platform==RuntimePlatform.IPhonePlayer||Application.platform==RuntimePlatform.Android;}}
	}

	/// <summary>Navigation surfaces and retained GUI style objects.</summary>
	internal static class DisplayTheme
	{
		internal static readonly Color Surface=new Color(.12f,.17f,.23f,.99f);
		internal static readonly Color Inset=new Color(.14f,.20f,.28f,.97f);
		internal static readonly Color Gold=new Color(1f,.87f,.37f,1);
		internal static readonly Color PaleGold=new Color(1f,.95f,.68f,1);
		internal static readonly Color Blue=new Color(.54f,.71f,.94f,1);
		internal static readonly Color Button=new Color(.62f,.76f,.98f,1);
		internal static readonly Color Footer=new Color(.92f,.95f,1,1);
		internal static readonly Color Body=Color.white;
		internal static readonly Color Nav=new Color(.12f,.17f,.23f,1);
		private static Texture2D _rowTexture,_tabSelected,_tabIdle,_tabHover;
		private static GUIStyle _tabOn,_tabOff;
		internal static void FillSolid(Rect r,Color color){Fill(r,color);}
		/// <summary>
		/// Apply(false,true) uploads the pixel and makes the texture non-readable.
		/// </summary>
		private static Texture2D Solid(Color c){var t=new Texture2D(1,1,TextureFormat.RGBA32,false);t.SetPixel(0,0,c);t.Apply(false,true);return t;}
		internal static GUIStyle Tab(bool selected)
		{
			if(_tabOn==null)
			{
				// The three textures and both styles are built once, guarded by _tabOn, and reused
				// by every later call.
				_tabSelected=Solid(new Color(.22f,.32f,.44f,1));_tabIdle=Solid(new Color(.16f,.23f,.32f,1));_tabHover=Solid(new Color(.29f,.40f,.52f,1));
				_tabOn=new GUIStyle(GUI.skin.button){fontSize=12,fontStyle=FontStyle.Bold,alignment=TextAnchor.MiddleCenter};
				_tabOn.normal.background=_tabSelected;_tabOn.hover.background=_tabHover;_tabOn.active.background=_tabSelected;_tabOn.onNormal.background=_tabSelected;
				_tabOn.normal.textColor=PaleGold;_tabOn.hover.textColor=Color.white;_tabOn.active.textColor=PaleGold;_tabOn.onNormal.textColor=PaleGold;
				// The idle style copies the selected one, then swaps its normal background, uses
				// the hover shade when pressed, and changes its normal and hover text colors.
				_tabOff=new GUIStyle(_tabOn);_tabOff.normal.background=_tabIdle;_tabOff.active.background=_tabHover;
				_tabOff.normal.textColor=Footer;_tabOff.hover.textColor=Color.white;
			}
			return selected?_tabOn:_tabOff;
		}
		internal static void NavigationBackground(Rect host)
		{
			Fill(new Rect(2,22,host.width-4,63),Nav);
			Fill(new Rect(18,76,host.width-36,3),Gold);
			Fill(new Rect(18,81,host.width-36,2),Blue);
		}
		private static void Fill(Rect r,Color color)
		{
			// GUI.color is restored so the tint does not carry into later drawing.
			Color old=GUI.color;GUI.color=color;GUI.DrawTexture(r,Texture2D.whiteTexture);GUI.color=old;
		}
		/// <summary>Opaque host and separate header surfaces.</summary>
		internal static void Backdrop(Rect host)
		{
			// Unlike NavigationBackground, this fills the whole host below y 22; both draw the
			// same gold and blue rules.
			Fill(new Rect(2,22,host.width-4,host.height-24),Surface);
			Fill(new Rect(18,76,host.width-36,3),Gold);Fill(new Rect(18,81,host.width-36,2),Blue);
		}
		/// <summary>Primary content card.</summary>
		internal static void ContentCard(Rect r)
		{
			Fill(r,Inset);
			Fill(new Rect(r.x,r.y,r.width,1),new Color(.36f,.52f,.71f,1));
			// This edge sits one unit above yMax, leaving one row of inset below it.
			Fill(new Rect(r.x,r.yMax-2,r.width,1),new Color(.37f,.53f,.72f));
		}
		internal static GUIStyle Label(int size,Color color,bool bold,TextAnchor alignment,bool wrap)
		{
			return new GUIStyle(GUI.skin.label){fontSize=size,fontStyle=bold?FontStyle.Bold:FontStyle.Normal,
				alignment=alignment,wordWrap=wrap,normal={textColor=color}};
		}
		internal static GUIStyle ActionButton(int height)
		{
			return new GUIStyle(GUI.skin.button){fontSize=12,fontStyle=FontStyle.Bold,fixedHeight=height,
				normal={textColor=new Color(1,.99f,.94f,1)},hover={textColor=Color.white},active={textColor=Color.white}};
		}
		/// <summary>Low-weight row surface for grouped display lists.</summary>
		internal static GUIStyle RowBox()
		{
			if(_rowTexture==null)
			{
				_rowTexture=new Texture2D(1,1,TextureFormat.RGBA32,false);
				_rowTexture.SetPixel(0,0,Inset);_rowTexture.Apply(false,true);
			}
			// Only the texture is cached; a new GUIStyle is built on each call.
			return new GUIStyle(GUI.skin.box){normal={background=_rowTexture},padding=new RectOffset(7,7,4,4),margin=new RectOffset(1,1,2,2)};
		}
	}
}
