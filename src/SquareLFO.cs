using System;

namespace Wobbulator
{
    /// <summary>
    /// Square wave from the sign of a sine, with its pitch modulated by its own sine vibrato LFO.
    /// </summary>
    public class SquareLFO : LFO
    {
        public float freq { 
            get 
            {
                return m_freq;
            }
            set 
            {
                m_freq = value;
            }
        }
        public float depth { get; set; }

        private readonly double SAMPLE_RATE = 44100;
        private readonly double SAMPLE_MAX = 65024.0;

        private double m_vibRate;
        private double m_vibDepth;

        private SineLFO vibLFO;
        int counter;

        private float m_freq;

        /// <summary>
        /// The vibrato rate and depth are forwarded straight to the inner sine LFO.
        /// </summary>
        public double vibRate
        {
            get { return m_vibRate; }
            set 
            {
                m_vibRate = value;
                vibLFO.freq = (float)value;
            }
        }
        public double vibDepth
        {
            get { return m_vibDepth; }
            set 
            {
                m_vibDepth = value;
                vibLFO.depth = (float)value;
            }
        }

        public SquareLFO()
        {
            freq = 20.0f;
            depth = 40.0f;
            vibLFO = new SineLFO();

        }

        /// <summary>
        /// Advances the phase without producing a sample, so a muted oscillator stays aligned.
        /// </summary>
        public void UpdateCounter()
        {
            //Here we update the counter that keeps track of which part of our wave we're on.
            //As we pack the buffer we have to keep track of each frequency, so when we
            //advance to the next one, we use this to count how far through we are.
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
            float oldFreq = freq;
            float vibValue = vibLFO.GetNextValueFloat();
            // The vibrato offset applies only to this sample; the base frequency is restored
            // before returning.
            freq += vibValue;

            if (counter < (1.0 / freq)* SAMPLE_RATE)
            {
                counter++;
            }
            else
            {
                counter = 0;
            }

            double value = 0;
            // 12.56 is about 4*pi, so each counted period holds two sine cycles, giving two square
            // cycles for each counter wrap.
            double mathValue = depth * Math.Sin(12.56 * freq* (counter/SAMPLE_RATE));
            
            if (mathValue > 0)
            {
                value = depth;
            }
            else
            {
                value = (-1.0f) * depth;
            }
            
            // With the default depth of 40 this overflows the short range; the cast wraps rather
            // than clamps.
            short result = (short)(value * SAMPLE_MAX);
            freq = oldFreq;
            return result;
        }
    }
}
