namespace Wobbulator
{
    /// <summary>
    /// Rising sawtooth, reset to its start whenever freq is set.
    /// </summary>
    public class SawLFO : LFO
    {
        public float freq { 
            get 
            {
                return m_freq;
            }
            set
            {
                counter = 0;
                m_freq = value; 
            } 
        }
        public float depth { get; set; }

        private readonly double SAMPLE_RATE = 44100;
        private readonly double SAMPLE_MAX = 65025.0;

        private int counter;
        private float m_freq;

        public SawLFO()
        {
            freq = 440.0f;
            depth = 0.3f;

        }

        public void UpdateCounter()
        {
            //Here we update the counter that keeps track of which part of our wave we're on.
            //As we pack the buffer we have to keep track of each frequency, so when we
            //advance to the next one, we use this to count how far through we are.
            if (counter < (1.0/freq) * SAMPLE_RATE)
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
            if (counter < (1.0/freq) * SAMPLE_RATE)
            {
                counter++;
            }
            else
            {
                counter = 0;
            }

            // The ramp goes from -depth to 1 - depth across one period, e.g. -0.3 to 0.7 with the
            // default depth; what lies beyond the short range is held at its end instead of wrapping.
            double value = -1.0 * depth + (counter / ( (1.0/freq) * SAMPLE_RATE));
            return (short)System.Math.Max(short.MinValue, System.Math.Min(short.MaxValue, value * SAMPLE_MAX));
        }
    }
}
