/*
 * Drives timed status effects on a fighter. Engage starts a countdown and the fighter's status-up
 * effect. Update shrinks the countdown each frame, refreshes the fighter's AddColor through
 * ColorUpdate, and calls Disengage once time runs out, which clears the colour and ends the
 * effect. Of the two subclasses, one shifts a palette row and never times out, and the other fades
 * the fighter's alpha out and back in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CydeVex.Characters.Individual
{
    public class BHStatusComponent
    {
        protected BHFighterBase _player;
        public bool active = false;
        public FighterModifiers modifer;
        public float[] timer = new float[3];
        /// <summary>
        /// Peak colour added to the fighter; ColorUpdate blends between zero and this.
        /// </summary>
        public Vector4 AddColor;

        public BHStatusComponent(BHFighterBase player, FighterModifiers modifer, Vector4 color)
        {
            this.modifer = modifer;
            _player = player;
            AddColor = color;
        }

        public virtual void Engage(float time)
        {
            timer[0] = time; // current timer
            timer[1] = time; // max timer
            timer[2] = 1f; // normalized timer
            active = true;
            _player.StartStatusUpEffect();
        }
        public virtual void Disengage()
        {
            active = false;
            _player.AddColor = Vector4.Zero;
            _player.EndStatusUpEffect();
        }
        public virtual void Update(GameTime gameTime)
        {
            if (!active) return;
            timer[0] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            timer[2] = timer[0] / timer[1];

            ColorUpdate(gameTime);

            if (timer[0] < 0)
            {
                Disengage();
            }
        }
        protected virtual void ColorUpdate(GameTime gameTime)
        {
            // The sine of 16 times the seconds left, mapped to 0..1, pulses the tint about 2.5
            // times per second.
            _player.AddColor = Vector4.Lerp( Vector4.Zero, AddColor, 0.5f * (float)Math.Sin( timer[0] * 16 ) + 0.5f );
        }
    }
    public class BHMichelleStatusCom : BHStatusComponent
    {
        private BHMichelle michelle;
        public BHMichelleStatusCom(BHMichelle michelle)
            : base(michelle, new FighterModifiers()
            {
                defMultiplier = 1f,
                defChipMultiplier = 1f, 
                superArmorOn = false, 
                pullStrength = 0f, 
                canBlock = true, 
                atkMultiplier = 1f, 
                atkChipMultiplier = 1f,
                speed = new Vector2(1.05f, 1.05f),
                animSpeed = 1.05f,
                chargeLevel = 2
            }, new Vector4(0f, 0f, 0f, 0f))
        {
            this.michelle = michelle;
        }

        /// <summary>
        /// Repeat engages are ignored so the palette row shifts only once; the given time is
        /// discarded and the effect lasts until Disengage.
        /// </summary>
        public override void Engage(float time)
        {
            if (active) return;
            michelle.paletteRow += 16;
            base.Engage(float.PositiveInfinity);
        }
        public override void Disengage()
        {
            // The palette row is restored only when active, undoing the single shift made in
            // Engage.
            if (active)
            {
                michelle.paletteRow -= 16;
            }
            base.Disengage();
        }
        /// <summary>
        /// Left empty, so no tint pulse is applied.
        /// </summary>
        protected override void ColorUpdate(GameTime gameTime)
        {
        }
    }
    public class BHShinjiStatusCom : BHStatusComponent{

        Curve invisibleCurve;

        public BHShinjiStatusCom(BHShinji shinji)
            : base(shinji, FighterModifiers.Default, new Vector4( 0f, 0f, 0f, -1f ))
        {
            // The curve is keyed on the normalized timer, which falls from 1 to 0. Its weight
            // climbs from 0 to 1 in the first tenth of the effect, holds, and drops back to 0 over
            // the last 2.5%. Constant loops hold the end values for inputs outside [0, 1].
            invisibleCurve = new Curve();

            invisibleCurve.Keys.Add(new CurveKey(1f, 0f));
            invisibleCurve.Keys.Add(new CurveKey(0.9f, 1f));
            invisibleCurve.Keys.Add(new CurveKey(0.025f, 1f));
            invisibleCurve.Keys.Add(new CurveKey(0f, 0f));

            invisibleCurve.PreLoop = CurveLoopType.Constant;
            invisibleCurve.PostLoop = CurveLoopType.Constant;

            // The end keys get smooth tangents and the two inner keys linear ones, so the fade
            // ramps are straight.
            invisibleCurve.ComputeTangent(0, CurveTangent.Smooth);
            invisibleCurve.ComputeTangent(1, CurveTangent.Linear);
            invisibleCurve.ComputeTangent(2, CurveTangent.Linear);
            invisibleCurve.ComputeTangent(3, CurveTangent.Smooth);
            
        }

        protected override void ColorUpdate(GameTime gameTime)
        {
            // With AddColor's alpha at -1, full weight subtracts 1 from the fighter's added alpha,
            // fading the fighter out while the curve is high.
            _player.AddColor = Vector4.Lerp(Vector4.Zero, AddColor, invisibleCurve.Evaluate(timer[2]));
        }
        
    }
}
