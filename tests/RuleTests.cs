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
            Assert.Equal(0.5, attackDecay[1599], 6);
            Assert.Equal(0.4, attackDecay[3199], 6);
            Assert.Equal(0.4, adsr.sustainValue, 6);

            // Synth calls DoRelease before every release sample; only the first one counts.
            double[] release = Enumerable.Range(0, 1600).Select(i => { adsr.DoRelease(); return adsr.GetNextValue(); }).ToArray();
            Assert.True(release[0] < 0.4 && release[0] > 0.399);
            Assert.Equal(0, release[1599], 6);
            Assert.Equal(0, adsr.GetNextValue());
        }

        [Fact]
        public void FilterKeepsItsCutoffInRange()
        {
            Filter filter = new Filter(4, 9);
            Assert.Equal(4f / 30f, filter.cutoff, 6);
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
            Assert.Contains(values.Take(100), v => Math.Abs(v) > 0.5);
            Assert.All(values.Skip(101).Take(101), v => Assert.Equal(0, v));
            Assert.Contains(values.Skip(202).Take(101), v => Math.Abs(v) > 0.5);

            tremolo.gapRatio = 0;
            Assert.Contains(Enumerable.Range(0, 202).Select(i => tremolo.GetNextValue()), v => Math.Abs(v) > 0.5);
        }
    }
}
