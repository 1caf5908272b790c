/*
 * Produces a sine-shaped modulation signal as 16-bit samples, using a counter that wraps once per
 * period of freq at 44100 samples per second.
 */
using System;
namespace Wobbulator
{
    public class BounceLFO : LFO
    {
        private readonly double SAMPLE_RATE = 44100;
        private readonly double SAMPLE_MAX = 65024;
        private float m_freq;
        private int counter;
        public float freq
        {
            get { return m_freq; }
            // Changing the frequency restarts the waveform from counter 0.
            set { counter = 0; m_freq = value; }
        }
        public float depth { get; set; }
        public BounceLFO()
        {
            freq = 440f;
            depth = 0.4f;
        }

        public void UpdateCounter()
        {
            // At 440 Hz the limit is about 100.2, so counter runs 0 to 101 and then wraps to 0.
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
            double output = Math.Sin(25.13272 * freq * (counter / SAMPLE_RATE));
            output = depth * output;

            // At the default depth of 0.4 the peak is about 26010, within the short range.
            return (short)(output * SAMPLE_MAX);
        }
    }
}
