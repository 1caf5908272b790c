/*
 * Produces a sine modulation signal either as 16-bit samples or as raw floats between minus and
 * plus depth. All three stepping methods share one counter that wraps after one period of freq at
 * 44100 samples per second, so mixing calls advances the same phase.
 */
using System;
namespace Wobbulator
{
    public class SineLFO : LFO
    {
        private readonly double SAMPLE_RATE = 44100;
        private readonly double SAMPLE_MAX = 33150;
        private float m_freq;
        private float m_depth;
        private int counter;

        public float freq
        {
            get { return m_freq; }
            // Setting freq leaves counter as is; the next step compares it against the new period
            // length.
            set { m_freq = value; }
        }
        public float depth
        {
            get
            {
                return m_depth;
            }
            set
            {
                m_depth = value;
            }
        }

        public SineLFO()
        {
            freq = 440f;
            depth = 0.5f;
        }
        public void UpdateCounter()
        {
            // At 2 Hz the period is 22050 samples, so counter runs 0 to 22050 before wrapping.
            if (counter < (1.0 / freq) * SAMPLE_RATE)
            {
                counter++;
            }
            else
            {
                counter = 0;
            }
        }
        public short GetNextValue()
        {
            if (counter < (1.0 / freq) * SAMPLE_RATE)
            {
                counter++;
            }
            else
            {
                counter = 0;
            }
            double output = depth * Math.Sin(25.12 * freq * (counter / SAMPLE_RATE));
            // At the default depth of 0.5 the peak is 16575; a depth above about 0.988 would overflow
            // the cast.
            return (short)(output * SAMPLE_MAX);
        }
        public float GetNextValueFloat()
        {
            if (counter < (1.0 / freq) * SAMPLE_RATE)
            {
                counter++;
            }
            else
            {
                counter = 0;
            }
            double output = depth * Math.Sin(25.12 * freq * (counter / SAMPLE_RATE));
            // Unscaled, so the result stays between -depth and depth.
            return (float)(output);
        }
    }
}
