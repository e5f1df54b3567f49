/*
 * Base for drawable UI elements: adds visibility, an opacity that defers to the owning layer or
 * screen, and effect handling through the game's EffectsManager. The owner calls InternalDraw,
 * which skips removed or hidden controls and otherwise calls the virtual Draw that subclasses
 * override. The effect methods all reach the manager by casting Context to AEGame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System.Runtime.Serialization;
using MelraRel.Android.GameFramework.Interface;
using IDrawable = MelraRel.Android.GameFramework.Interface.IDrawable;
using MelraRel.Android.GameFramework.XNA.Graphics;
using MelraRel.Android.GameFramework.XNA.Effects;

namespace MelraRel.Android.GameFramework.UI.Control
{
    [DataContract]
    public abstract class Control : Element, IDrawable
    {
        bool visible = true;
        float opacity = 1f;

        public event EventHandler<EventArgs> VisibleChanged;

        [DataMember]
        public bool ParentMatrixDisabled { get; set; }

        [DataMember]
        public bool AutoResize { get; set; }

        [DataMember]
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;

                    if (VisibleChanged != null)
                        VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        [DataMember]
        public float Opacity
        {
            // A layer opacity other than 1 wins, then a screen opacity other than 1, then the
            // control's own value. For example, a layer at 0.5 and an own value of 0.8 yield 0.5,
            // and the own value shows only while both layer and screen are at 1.
            get
            {
                if (Layer != null && Layer.Opacity != 1)
                    return Layer.Opacity;
                else if (Screen != null && Screen.Opacity != 1)
                    return Screen.Opacity;
                else
                    return opacity;
            }

            set
            {
                opacity = value;
            }
        }

        public void InternalDraw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (beRemoved)
                return;

            if (Visible)
                Draw(spriteBatch, elapsedTime, totalTime);
        }

        /// <summary>
        /// Empty by default, so a control with nothing to paint needs no override.
        /// </summary>
        public virtual void Draw(AESpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            
        }

        public void ApplyEffects(params AEBaseEffect[] effects)
        {
            foreach (AEBaseEffect effect in effects)
            {
                (Context as AEGame).EffectsManager.AddEffect(effect, this);
            }
        }

        public void RemoveEffects(params AEBaseEffect[] effects)
        {
            foreach (AEBaseEffect effect in effects)
            {
                // Only effects whose target is this control are removed; effects on other controls
                // passed in are ignored.
                if (effect.Target == this)
                    (Context as AEGame).EffectsManager.RemoveEffect(effect);
            }
        }

        public void RemoveAllEffects()
        {
            // Asks the manager for this control's effects, then removes each of them in turn.
            foreach (AEBaseEffect effect in GetEffects())
            {
                (Context as AEGame).EffectsManager.RemoveEffect(effect);
            }
        }

        public AEBaseEffect[] GetEffects()
        {
            return (Context as AEGame).EffectsManager.GetEffects(this);
        }
    }
}
