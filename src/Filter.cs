/*
 * Applies a four-stage resonant low-pass filter to float samples one at a time, keeping the stage
 * state between calls so each audio stream needs its own instance.
 */
using System;
namespace Wobbulator
{
    public class Filter
    {
        private readonly float SAMPLE_RATE = 44100;
        private float myCutoff;
        public float cutoff
        {
            get
            {
                return myCutoff;
            }
            set
            {
                // Values outside 0 to 14 are ignored, so a constructor argument of 420 or more
                // leaves cutoff at 0.
                if (value >= 0 && value < 14)
                {
                    myCutoff = value;
                }
            }
        }
        public float res { get; set; }
        float y1, y2, y3, y4;
        float oldy1, oldy2, oldy3, oldy4;
        float r, p, k;
        public Filter(Double newCutoff, Double newRes)
        {
            // For arguments 4 and 9 this gives cutoff about 0.133 and res 1.9.
            cutoff = (float)newCutoff / 30f;
            res = 1.3f + (float)newRes / 15f;
            float f = cutoff / SAMPLE_RATE;
            p = f * (1.8f - 0.8f * f);
            k = p + p - 1;
            float t = ((1 - p) * 1.386249f);
            float t2 = 12 + t * t;
            r = res * (t2 + 6 * t) / (t2 - 6 * t);
        }
        public float process(float input)
        {
            float f = cutoff * 1.16f;
            float fb = res * (1.0f - 0.15f * f * f);
            input -= oldy4 * fb;
            // The input gain is 0.35 times f to the fourth: for cutoff 0.133, f is about 0.155 and
            // the gain about 0.0002.
            input *= 0.35f * (f * f) * (f * f);
            // Each stage adds the new stage input, 0.3 of the previous input and (1 - f) of its
            // own previous output.
            oldy1 = input + 0.3f * y1 + (1 - f) * oldy1;
            y1 = input;
            oldy2 = oldy1 + 0.3f * y2 + (1 - f) * oldy2;
            y2 = oldy1;
            oldy3 = oldy2 + 0.3f * y3 + (1 - f) * oldy3;
            y3 = oldy2;
            oldy4 = oldy3 + 0.3f * y4 + (1 - f) * oldy4;
            y4 = oldy3;
            return oldy4*1.1f;
        }
    }
}
