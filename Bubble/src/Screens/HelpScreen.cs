/*
 * Shows a portrait help screen with a localized background image, a version label and a contact
 * button that opens an email compose intent. LoadContent builds two layers, wires back-key and
 * touch-release handlers, registers the layers, and only then calls the base LoadContent and
 * intInitScreen. The contact button appears only when the shared state flag says the help screen
 * was shown before. Pressing back, or tapping outside the button's widened hit area, exits the
 * screen; UnloadContent resets a shared flag and frees this screen's textures.
 */
using System;
using System.ComponentModel;

using Android.Content;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MelraRel.Android.GameFramework;
using MelraRel.Android.GameFramework.UI;
using MelraRel.Android.GameFramework.UI.Control;

namespace Bubble.Screens
{
	/// <summary>
	/// 游戏帮助界面
	/// </summary>
	public class HelpScreen: GameScreenObj
	{
		#region Variables

		Background background;
		Layer BackgroundLayer;
		Layer LabelLayer;
		Button btn_contactUs;
		Label versionLabel;

		/// <summary>
		/// Owned by this screen alone, so UnloadContent can free its textures without affecting
		/// other screens.
		/// </summary>
		ContentManager contentManager;

		#endregion

		/// <summary>
		/// constructor.
		/// </summary>
		public HelpScreen ()
		{
			Name = "HelpScreen";
			
			Orientation = Microsoft.Xna.Framework.DisplayOrientation.Portrait;
		}
		
		protected override void LoadContent ()
		{
			// The label layer (ZIndex 2) draws over the background layer (ZIndex 1).
			BackgroundLayer = new Layer{ ZIndex = 1 };
			LabelLayer = new Layer{ ZIndex = 2 };
			
			contentManager = new ContentManager ((Context as BubbleGame).Services, "Content");

			this.BackKeyPressed += new EventHandler<CancelEventArgs> (HelpScreen_BackKeyPressed);
			this.Released += HelpScreen_Released;
			
			// 背景
			background = new Background ();
			background.Image = Config.needChinese ? contentManager.Load<Texture2D> ("Textures\\help_chn") : contentManager.Load<Texture2D> ("Textures\\help");
			BackgroundLayer.AddChild (background);

			btn_contactUs = new Button ();
			btn_contactUs.Background = contentManager.Load<Texture2D> ("Textures\\Homepage\\btn_contact");
			btn_contactUs.Position = new Vector2 (width - btn_contactUs.Width - 10, 20);
			// The hit area is wider than the button. With width 480 and a 100-wide button, the
			// button spans x 370–470 while the hit area spans x 330–480, with y from 0 to 70.
			btn_contactUs.ClickBounds = new Rectangle (width - btn_contactUs.Width - 50, 0, btn_contactUs.Width + 50, 70);
			btn_contactUs.Released += new EventHandler<TouchEventArgs> (btn_contactUs_Released);

			// When the flag is false the button is hidden, but its hit area still blocks exit in
			// HelpScreen_Released.
			if (StateManager.Shared.Get<Boolean> ("HasShowHelpScreen")) {
				LabelLayer.AddChild (btn_contactUs);
			}

			versionLabel = new Label ();
			versionLabel.Text = "V " + GetVersionNumber ();
			versionLabel.Font = Get<SpriteFont> ("Shared", "SmallMoneyFont");
			versionLabel.Color = Color.White;
			versionLabel.Position = new Vector2 (360, 760);
			LabelLayer.AddChild (versionLabel);

			AddLayer (BackgroundLayer);
			AddLayer (LabelLayer);
			base.LoadContent ();
			
			// 初始化Screen数据
			intInitScreen ();		
		}

		private void btn_contactUs_Released (object sender, TouchEventArgs e)
		{
			AudioManager.Current.PlaySoundEffect ("Button_Click");
			Intent email = new Intent (Intent.ActionSend);
			email.SetType ("plain/text");
			email.PutExtra (Intent.ExtraEmail, new String[] { "support@bubble-support.example" });
			// The subject carries OS, device and app details so each support mail identifies its
			// source.
			email.PutExtra (Intent.ExtraSubject, "Bubble " + EnvironmentInformation.OSVersion + " support-" + EnvironmentInformation.DeviceId + "-" + EnvironmentInformation.AppVersion + "-" + EnvironmentInformation.DeviceName);   
			Game.Activity.StartActivity (email);
		}

		private string GetVersionNumber ()
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly ();
			string[] p1 = assembly.FullName.Split (',');
			return p1 [1].Split ('=') [1];
		}

		private void HelpScreen_Released (object sender, TouchEventArgs e)
		{
			// This matches the button's ClickBounds, so a tap meant for the contact button does
			// not also close the screen.
			if (new Rectangle (width - btn_contactUs.Width - 50, 0, btn_contactUs.Width + 50, 70).Contains (e.Position.ToPoint ()))
			{
				return;
			}
			
			ExitScreen ();
		}
		
		private void HelpScreen_BackKeyPressed (object sender, CancelEventArgs e)
		{
			ExitScreen ();		
		}

		/// <summary>
		/// 卸载Content.
		/// </summary>
		public override void UnloadContent ()
		{
			StateManager.Shared.Set ("ShowHelpScreen", false);
			contentManager.Unload ();
			base.UnloadContent ();
		}
	}
}
