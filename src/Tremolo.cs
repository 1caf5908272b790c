using System;

namespace Wobbulator
{
    /// <summary>
    /// Sine amplitude modulator; with a gapRatio of n, only every nth cycle is heard and the rest
    /// are silent.
    /// </summary>
    public class Tremolo 
    {
        public float freq { 
            get 
            {
                return m_freq;
            }
            // Setting the frequency restarts the phase and also counts a cycle, which changes
            // which cycles the gap rule silences.
            set
            {
                counter = 0;
                numberOfCycles++; 
                m_freq = value;
            }
        }
        public float depth { get; set; }
        public int gapRatio { get; set; }

        private readonly double SAMPLE_RATE = 44100;

        private int counter;
        private int numberOfCycles;

        private float m_freq;

        public Tremolo()
        {
            freq = 40.0f;
            depth = 1.0f;
            gapRatio = 1;
        }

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
                numberOfCycles++;
                counter = 0;
            }
        }

        public float GetNextValue()
        {
            if (counter < (1.0 / freq) * SAMPLE_RATE)
            {
                counter++;
            }
            else
            {
                numberOfCycles++;
                counter = 0;
            }

            float value = 0;
            // A gapRatio of 0 means no gaps, and the check also avoids a modulo by zero.
            if (gapRatio != 0 && (numberOfCycles % gapRatio) != 0)
            {
                value = 0;
            }
            else
            {
                // 6.28 is about 2*pi, so one sine cycle covers each counter period.
                value = (float)(depth * Math.Sin(6.28 * freq * (counter / SAMPLE_RATE)));
            }

            return value;
        }

        private bool IsOdd(int val)
        {
            return (val % 2) == 1;
        }
    }
}
