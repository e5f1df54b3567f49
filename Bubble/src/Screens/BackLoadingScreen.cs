/*
 * Acts as a pass-through screen that draws nothing of its own. On Update it reads the shared
 * "FocusScreen" string and navigates to where the game should resume. Most cases build a home page
 * and pop the named dialog over it. A game over or tips focus instead goes to a game over screen,
 * a level screen or the home page. The back key exits the whole game rather than returning
 * anywhere.
 */
namespace Bubble.Screens
{
    using System;
    using System.ComponentModel;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Input;

    using Android.Content;

    using MelraRel.Android.GameFramework;
    using MelraRel.Android.GameFramework.Input;
    using MelraRel.Android.GameFramework.UI;
    using MelraRel.Android.GameFramework.UI.Control;
    using MelraRel.Android.GameFramework.XNA.Graphics;

    using Bubble.Class;

    public class BackLoadingScreen : GameScreenObj
    {
        public BackLoadingScreen()
            : base()
        {
            this.Orientation = DisplayOrientation.LandscapeLeft;
        }

        protected override void LoadContent()
        {
            this.BackKeyPressed += new EventHandler<CancelEventArgs>(SplashScreen_BackKeyPressed);
            base.LoadContent();
        }

        void SplashScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            (Context as BubbleGame).Exit();
        }

        /// <summary>
        /// Chooses the target only from shared state and keeps no state of its own, so the same
        /// "FocusScreen" value always leads to the same screen.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            switch (StateManager.Shared.Get<string>("FocusScreen"))
            {
                // Each popup case builds a fresh home page, navigates to it and then calls Popup
                // on it, so the dialog opens over the home page rather than over this screen.
                case "QuitConfirmScreen":
                    {
                        HomePageScreen homepageScreen = new HomePageScreen();
                        Navigate(homepageScreen);
                        homepageScreen.Popup(new QuitConfirmScreen());
                    } break;
                case "SettingScreen":
                    {
                        HomePageScreen homepageScreen = new HomePageScreen();
                        Navigate(homepageScreen);
                        homepageScreen.Popup(new SettingScreen());
                    } break;
                case "HelpScreen":
                    {
                        HomePageScreen homepageScreen = new HomePageScreen();
                        Navigate(homepageScreen);
                        homepageScreen.Popup(new HelpScreen());
                    } break;
                case "IAPPaymentScreen":
                    {
                        HomePageScreen homepageScreen = new HomePageScreen();
                        Navigate(homepageScreen);
                        homepageScreen.Popup(new IAPPaymentScreen());
                    } break;
                case "RatingScreen":
                    {
                        HomePageScreen newScreen = new HomePageScreen();
                        Navigate(newScreen);
                        // The rating popup is the only one built with an argument, here 1.
                        newScreen.Popup(new RatingScreen(1));
                    } break;
                case "GameOverScreen":
                    {
                        // The outcome flag and the game mode are both read from shared state at
                        // this moment, so they must already be stored when this screen updates.
                        Navigate(new GameOverScreen(StateManager.Shared.Get<bool>("GameOverResult"), StateManager.Shared.Get<int>("GameModel")));
                    } break;
                case "TipsScreen":
                    {
                        // Only a TipsIndex of exactly -5 sets the bank's failedBack flag and opens
                        // a level screen; any other index goes to the home page.
                        if (StateManager.Shared.Get<int>("TipsIndex") == -5)
                        {
                            (Context as BubbleGame).variableBank.failedBack = true;
                            Navigate(new LevelGameScreen());
                        }
                        else
                        {
                            Navigate(new HomePageScreen());
                        }
                    } break;
                // Any other or unrecognised focus value falls back to a plain home page.
                default:
                    {
                        Navigate(new HomePageScreen());
                    } break;

            }
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }
    }
}
