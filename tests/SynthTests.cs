/*
 * Drives a real Synth through its DynamicSoundEffectInstance and checks what it queues. Private
 * fields such as sound, adBuf, sBuf0 and rBuf are read by reflection, and Pump stands in for the
 * phone's timer by calling FrameworkDispatcher.Update so queued buffers are played and refilled.
 * Attack relies on PlaySound filling adBuf before it returns, so buffers for different settings
 * can be compared without waiting for playback.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

// The sound tests share one OpenAL device and the preset tests one isolated store.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wobbulator.Tests
{
    public class SynthTests
    {
        public SynthTests()
        {
            // As XNAAsyncDispatcher's constructor does before any page builds a Synth.
            FrameworkDispatcher.Update();
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a renamed Synth field fails here with a
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(Synth synth, string name)
        {
            return (T)typeof(Synth).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(synth);
        }

        private static short[] Samples(byte[] buffer)
        {
            // Reads each pair of bytes as one 16-bit sample in the machine's byte order; an odd
            // trailing byte is dropped.
            return Enumerable.Range(0, buffer.Length / 2).Select(i => BitConverter.ToInt16(buffer, 2 * i)).ToArray();
        }

        private static double Rms(short[] samples)
        {
            return Math.Sqrt(samples.Average(x => (double)x * x));
        }

        /// <summary>Pumps the dispatcher every 25 ms, as the phone's timer does, until done or timed out.</summary>
        private static void Pump(int milliseconds, Func<bool> done)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // done is checked before each sleep, so a condition that is already true returns at
            // once without pumping.
            while (DateTime.Now < end && !done())
            {
                Thread.Sleep(25);
                FrameworkDispatcher.Update();
            }
        }

        /// <summary>The attack and decay samples of a grid note played with these settings.</summary>
        private static short[] Attack(SynthSettings settings)
        {
            Synth synth = new Synth();
            synth.ApplySettings(settings);
            synth.PlaySound(12.98f, 3f);
            return Samples(Field<byte[]>(synth, "adBuf"));
        }

        [Fact]
        public void NoteSoundsUntilReleasedThenGoesSilent()
        {
            SynthSettings settings = new SynthSettings();
            // Each phase set to 1 gives a 1600-sample release, which the length check below relies
            // on; tremolo is off so the sustain buffer keeps a steady level.
            settings.a = settings.d = settings.s = settings.r = 1;
            settings.doTremolo = false;
            Synth synth = new Synth();
            synth.ApplySettings(settings);
            synth.PlaySound(12.98f, 3f);
            DynamicSoundEffectInstance sound = Field<DynamicSoundEffectInstance>(synth, "sound");

            Pump(400, () => false);
            Assert.Equal(SoundState.Playing, sound.State);
            Assert.True(sound.PendingBufferCount > 0);
            // An RMS above 1000 shows the sustain buffer carries a real signal rather than
            // silence.
            Assert.True(Rms(Samples(Field<byte[]>(synth, "sBuf0"))) > 1000);

            synth.DoRelease();
            Pump(3000, () => sound.PendingBufferCount == 0);
            Assert.Equal(0, sound.PendingBufferCount);
            short[] release = Samples(Field<byte[]>(synth, "rBuf"));
            Assert.Equal(1600, release.Length);
            // The release must have faded to within 100 of zero by its last ten samples.
            Assert.True(release.Skip(1590).All(x => Math.Abs(x) < 100));
            // Once the release has played no further sustain is queued.
            Pump(300, () => false);
            Assert.Equal(0, sound.PendingBufferCount);
        }

        [Fact]
        public void NoteWithoutSustainOrReleasePlaysAndEnds()
        {
            SynthSettings settings = new SynthSettings();
            // With no sustain or release the note still has to finish, leaving the queue empty
            // after DoRelease.
            settings.s = settings.r = 0;
            Synth synth = new Synth();
            synth.ApplySettings(settings);
            synth.PlaySound(12.98f, 3f);
            DynamicSoundEffectInstance sound = Field<DynamicSoundEffectInstance>(synth, "sound");
            Pump(300, () => false);
            synth.DoRelease();
            Pump(3000, () => sound.PendingBufferCount == 0);
            Assert.Equal(0, sound.PendingBufferCount);
        }

        [Fact]
        public void AppliedVolumeAndOscillatorsReachTheSound()
        {
            SynthSettings full = new SynthSettings();
            full.volume = 10;
            SynthSettings half = new SynthSettings(full);
            half.volume = 5;
            short[] fullSamples = Attack(full);
            Assert.True(Rms(fullSamples) > 1000);
            // Halving the volume halves every sample exactly, with the cast truncating toward
            // zero, so volume scales the output linearly.
            Assert.Equal(fullSamples.Select(x => (short)(x / 2)), Attack(half));

            SynthSettings sineOnly = new SynthSettings(full);
            sineOnly.doSquare = false;
            Assert.NotEqual(fullSamples, Attack(sineOnly));

            SynthSettings none = new SynthSettings(sineOnly);
            none.doSine = false;
            // With both oscillators off every sample is zero.
            Assert.All(Attack(none), x => Assert.Equal(0, x));
        }

        [Fact]
        public void AppliedTremoloDepthReachesTheSound()
        {
            SynthSettings shallow = new SynthSettings();
            shallow.tremDepth = 0;
            // Depth 0 must make the note less than a tenth as loud, by RMS, as the default depth.
            Assert.True(Rms(Attack(shallow)) < Rms(Attack(new SynthSettings())) / 10);
        }
    }
}
