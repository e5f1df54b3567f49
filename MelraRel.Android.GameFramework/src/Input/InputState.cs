/*
 * Gathers one frame of input into a single shared instance reached through Current. Each Update
 * moves the previous gamepad state aside, polls player one's gamepad and the touch panel, and
 * reads every queued gesture into Gestures. The accelerometer is created on first use and started
 * on each Update while enabled, and stopped when it is disabled. Its readings arrive through an
 * event handler, so Accelerometer holds the latest value the sensor reported. Clear resets every
 * captured value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace MelraRel.Android.GameFramework.Input
{
    public sealed class InputState
    {
        public readonly List<GestureSample> Gestures = new List<GestureSample>();

        public TouchCollection TouchState { get; private set; }

        public AccelerometerReading Accelerometer { get; private set; }

        private static InputState current = new InputState();
        public static InputState Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Once a start attempt throws, this stays false and no later Update touches the sensor
        /// again.
        /// </summary>
        bool isAccelerometerSupported = true;

        GamePadState currentGamePadState;
        GamePadState lastGamePadState;

        Accelerometer accelerometer;

        
        public void Update(GestureType enabledGestures, bool accelerometerEnabled)
        {
            // Set before reading gestures so the panel recognizes only the requested gesture
            // types.
            TouchPanel.EnabledGestures = enabledGestures;

            // Keeping the old state is what lets IsNewButtonPress detect the frame a button went
            // down.
            lastGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState(PlayerIndex.One);

            TouchState = TouchPanel.GetState();

            // Gestures holds only this frame's samples, and the loop empties the panel's gesture
            // queue.
            Gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
            {
                Gestures.Add(TouchPanel.ReadGesture());
            }

            if (isAccelerometerSupported)
            {
                if (accelerometerEnabled)
                {
                    if (accelerometer == null)
                    {
                        accelerometer = new Accelerometer();
                        accelerometer.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(accelerometer_CurrentValueChanged);
                    }                    

                    try
                    {
                        accelerometer.Start();
                    }
                    catch (AccelerometerFailedException)
                    {
                        isAccelerometerSupported = false;
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        isAccelerometerSupported = false;
                    }
                }
                else
                {
                    if (accelerometer != null)
                    {
                        try
                        {
                            accelerometer.Stop();
                        }
                        catch (AccelerometerFailedException)
                        {
                        }
                    }
                }
            }
        }

        void accelerometer_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            // Runs whenever the sensor reports, so the value can change between Update calls.
            Accelerometer = e.SensorReading;
        }

        /// <summary>
        /// True only on the first Update where the button is down after being up; holding it gives
        /// false afterwards.
        /// </summary>
        public bool IsNewButtonPress(Buttons button)
        {
                return currentGamePadState.IsButtonDown(button) &&
                       lastGamePadState.IsButtonUp(button);
        }

        /// <summary>
        /// After Clear both gamepad states are default, so a button still held at the next Update
        /// counts as a new press.
        /// </summary>
        public void Clear()
        {
            TouchState = new TouchCollection();
            Gestures.Clear();
            Accelerometer = new AccelerometerReading();
            lastGamePadState = new GamePadState();
            currentGamePadState = new GamePadState();
        }
    }
}
