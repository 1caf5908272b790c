/*
 * Checks the sample-by-sample rules of the envelope, saw LFO, filter and tremolo with no audio
 * device, by calling GetNextValue repeatedly and inspecting the values at phase boundaries.
 */
using System;
using System.Linq;
using Xunit;

namespace Wobbulator.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EnvelopeRisesDecaysHoldsAndReleasesToSilence()
        {
            ADSR adsr = new ADSR(1, 1, 1, 1);
            double[] attackDecay = Enumerable.Range(0, 3200).Select(i => adsr.GetNextValue()).ToArray();
            // With every phase set to 1, each phase lasts 1600 samples: the attack ends at 0.5 on
            // sample 1599 and the decay reaches the 0.4 sustain level on sample 3199.
            Assert.Equal(0.5, attackDecay[1599], 6);
            Assert.Equal(0.4, attackDecay[3199], 6);
            Assert.Equal(0.4, adsr.sustainValue, 6);

            // Synth calls DoRelease before every release sample; only the first one counts.
            double[] release = Enumerable.Range(0, 1600).Select(i => { adsr.DoRelease(); return adsr.GetNextValue(); }).ToArray();
            // The first release sample starts just below the sustain level and the 1600th reaches
            // 0; any later call stays at exactly 0.
            Assert.True(release[0] < 0.4 && release[0] > 0.399);
            Assert.Equal(0, release[1599], 6);
            Assert.Equal(0, adsr.GetNextValue());

            // Held through the sustain phase without a release, the level stays, then falls to 0.
            ADSR held = new ADSR(1, 1, 1, 1);
            double[] values = Enumerable.Range(0, 6400).Select(i => held.GetNextValue()).ToArray();
            Assert.All(values.Skip(3200).Take(1600), v => Assert.Equal(0.4, v, 6));
            Assert.Equal(0, values[6399], 6);
            // A release time of 0 holds 0.4 through sample 4799 and drops straight to 0 on the
            // next call, with no ramp.
            ADSR noRelease = new ADSR(1, 1, 1, 0);
            Assert.Equal(0.4, Enumerable.Range(0, 4800).Select(i => noRelease.GetNextValue()).ToArray()[4799], 6);
            Assert.Equal(0, noRelease.GetNextValue());
        }

        [Fact]
        public void SawRampsWithoutWrapping()
        {
            SawLFO saw = new SawLFO();
            // 44.1 Hz: each ramp runs 1001 samples, from -0.3 to 0.7 of 65025 before the cast.
            saw.freq = 44.1f;
            short[] values = Enumerable.Range(0, 2002).Select(i => saw.GetNextValue()).ToArray();
            // -0.3 of 65025 is -19507.5, so a value below -19508 would mean a high value wrapped
            // around the short range instead of stopping at short.MaxValue.
            Assert.All(values, v => Assert.True(v >= -19508));
            Assert.Equal(short.MaxValue, values.Max());
        }

        [Fact]
        public void FilterKeepsItsCutoffInRange()
        {
            Filter filter = new Filter(4, 9);
            Assert.Equal(4f / 30f, filter.cutoff, 6);
            // Out-of-range writes of 14 and -1 are ignored and the cutoff keeps 4/30, while the
            // constructor given 420 yields 0.
            filter.cutoff = 14;
            filter.cutoff = -1;
            Assert.Equal(4f / 30f, filter.cutoff, 6);
            Assert.Equal(0, new Filter(420, 9).cutoff);
        }

        [Fact]
        public void TremoloSilencesAllButEveryGapRatioCycle()
        {
            Tremolo tremolo = new Tremolo();
            tremolo.gapRatio = 2;
            // 441 Hz: each cycle runs 101 samples, counter 0 to 100.
            tremolo.freq = 441;
            float[] values = Enumerable.Range(0, 404).Select(i => tremolo.GetNextValue()).ToArray();
            // With gapRatio 2 the first cycle sounds, the second (samples 101 to 201) is all zeros
            // and the third sounds again; with gapRatio 0 the next two cycles still hold sound.
            Assert.Contains(values.Take(100), v => Math.Abs(v) > 0.5);
            Assert.All(values.Skip(101).Take(101), v => Assert.Equal(0, v));
            Assert.Contains(values.Skip(202).Take(101), v => Math.Abs(v) > 0.5);

            tremolo.gapRatio = 0;
            Assert.Contains(Enumerable.Range(0, 202).Select(i => tremolo.GetNextValue()), v => Math.Abs(v) > 0.5);
        }
    }
}
