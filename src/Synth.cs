/*
 * Renders a mono 44.1 kHz voice into 16-bit byte buffers for a DynamicSoundEffectInstance.
 * PlaySound either retunes a note already playing or starts a new one: it builds a fresh envelope,
 * submits an attack-plus-decay buffer and starts playback. Each BufferNeeded event then submits
 * another sustain buffer until DoRelease sets envelopeState to release. The next event submits one
 * release buffer and sets hasReleased, and later events submit nothing. FillSoundBuf does all
 * rendering, passing the enabled oscillators through filter, tremolo, envelope and volume.
 */
using System;
using Microsoft.Xna.Framework.Audio;

namespace Wobbulator
{
    public class Synth
    {
        private int NUMBER_OF_SMOOTHING_SAMPLES = 50;
        private DynamicSoundEffectInstance sound;
        private byte[] adBuf;
        private byte[] sBuf0;
        private byte[] rBuf;

        private SineLFO sineLFO;
        private SquareLFO squareLFO;
        private SawLFO sawLFO;
        private BounceLFO bounceLFO;

        private float currentFreq;

        private ADSR adsr;
        private EnvelopeState envelopeState;
        private bool isPlaying;
        private bool hasReleased;
        private Filter filter, filter2;
        private Tremolo tremolo;

        private SynthSettings currentSetting { get; set; }
        private SynthSettingsList settingsList { get; set; }

        private readonly int SAMPLE_RATE = 44100;
        private readonly double SAMPLE_MAX = 65024;

        private float sweepIncrement, SWEEP_SPEED, sweepEnd;
        public Synth()
        {
            sound = new DynamicSoundEffectInstance(SAMPLE_RATE, AudioChannels.Mono);
            sound.BufferNeeded += new EventHandler<EventArgs>(sound_BufferNeeded);

            sineLFO = new SineLFO();
            squareLFO = new SquareLFO();
            sawLFO = new SawLFO();
            bounceLFO = new BounceLFO();

            currentSetting = new SynthSettings();

            adsr = new ADSR(currentSetting.a,
                            currentSetting.d,
                            currentSetting.s,
                            currentSetting.r);

            tremolo = new Tremolo();
            // Depth is 0.1 plus a tenth of the setting, e.g. tremDepth 5 gives 0.6.
            tremolo.depth = 0.1f + ((float)currentSetting.tremDepth / 10.0f);
            tremolo.freq = ((float)currentSetting.tremRate * 1.5f);

            sweepIncrement = (sweepEnd - ((float)currentSetting.cutoff / 120f)) / SWEEP_SPEED;

            filter = new Filter((float)currentSetting.cutoff, (float)currentSetting.res);
             
            sweepEnd = ((float)currentSetting.sweep +3.0f) / 30.0f;
            SWEEP_SPEED = 20000.0f;
        }

        void sound_BufferNeeded(object sender, EventArgs e)
        {
            // Once the single release buffer has gone out, later requests neither submit audio nor
            // call Play.
            if (!hasReleased)
            {
                if (envelopeState == EnvelopeState.release)
                {
                    // Uses the same 1600-samples-per-unit scale as ADSR, so with an unchanged
                    // setting the buffer spans the envelope's whole release stage; an r of 0 gives
                    // an empty buffer, which is not submitted.
                    int numberOfSamples = (int)(currentSetting.r * 1600.0f);
                    FillSoundBuf(currentFreq, out rBuf, numberOfSamples, false, true);
                    hasReleased = true;
                    if (rBuf.Length > 0)
                    {
                        sound.SubmitBuffer(rBuf);
                    }
                }
                else
                {
                    // Sustain has no fixed end: each request renders another block at the held
                    // envelope level, sized from s, until DoRelease.
                    int numberOfSamples = RoundToNearestCycle(currentFreq, (float)(currentSetting.s * 1600.0f));
                    FillSoundBuf(currentFreq, out sBuf0, numberOfSamples, true, false);
                    if (sBuf0.Length > 0)
                    {
                        sound.SubmitBuffer(sBuf0);
                    }
                    
                }

                sound.Play();
            }
        }

        /// <summary>
        /// Only flags the change; the release audio is rendered on the next BufferNeeded event, and
        /// clearing isPlaying makes the next PlaySound start a new note.
        /// </summary>
        public void DoRelease()
        {
            if (adsr == null)
            {
                return;
            }
            adsr.DoRelease();
            envelopeState = EnvelopeState.release;
            isPlaying = false;
        }

        public float GetADSRScale()
        {
            return 0;
        }

        /// <summary>
        /// Only tremolo depth is applied at once; other values are read on the next PlaySound or,
        /// for the oscillator switches and volume, on each rendered sample.
        /// </summary>
        public void ApplySettings(SynthSettings settings)
        {
            currentSetting = settings;
            tremolo.depth = 0.1f + ((float)currentSetting.tremDepth / 10.0f);
        }

        private float ApplyMinFreq(float freq)
        {
            // Shifts by minFreq octaves: with minFreq 2, 110 Hz becomes 440 Hz.
            return freq * (float)Math.Pow(2, currentSetting.minFreq);
        }

        private float ApplyMinTremRate(float freq)
        {
            return freq * (float)Math.Pow(2, currentSetting.tremRate);
        }


        public void PlaySound(float freq, float tremRate)
        {
            freq = ApplyMinFreq(freq);
            tremRate = ApplyMinTremRate(tremRate);
            currentFreq = freq;
            // A held note is retuned without restarting the envelope or submitting audio, so new
            // values are heard from the next buffer BufferNeeded renders. Setting freq on SawLFO
            // and Tremolo also resets their counters.
            if (isPlaying)
            {
                sineLFO.freq = freq;
                squareLFO.freq = freq;
                sawLFO.freq = freq;
                bounceLFO.freq = freq;
                tremolo.freq = tremRate;
                tremolo.gapRatio = currentSetting.tremGap;
                squareLFO.vibDepth = currentSetting.vibDepth;
                squareLFO.vibRate = currentSetting.vibRate;
                // A new Filter is built from the settings, replacing the one whose cutoff
                // FillSoundBuf has been nudging.
                filter = new Filter((float)currentSetting.cutoff, (float)currentSetting.res);
                return;
            }
            // A new envelope starts from its first sample, and hasReleased is cleared so
            // BufferNeeded renders again.
            adsr = new ADSR(currentSetting.a,
                            currentSetting.d,
                            currentSetting.s,
                            currentSetting.r);
            hasReleased = false;  

            sound.Stop();

            sineLFO.freq = freq;
            squareLFO.freq = freq;
            sawLFO.freq = freq;
            bounceLFO.freq = freq;
            tremolo.freq = tremRate;
            tremolo.gapRatio = currentSetting.tremGap;
            squareLFO.vibDepth = currentSetting.vibDepth;
            squareLFO.vibRate = currentSetting.vibRate;
            filter = new Filter((float)currentSetting.cutoff, (float)currentSetting.res);

            // Spans the attack and decay stages at 1600 samples per unit, so rendering it steps
            // the envelope up to its sustain level.
            int numberOfSamples = (int)(currentSetting.a * 1600.0 + currentSetting.d * 1600.0);
            FillSoundBuf(freq, out adBuf, numberOfSamples, false, false);
            if (adBuf.Length > 0)
            {
                sound.SubmitBuffer(adBuf);
            }

            int numberOfSustainSamples = RoundToNearestCycle(freq, (float)(currentSetting.s * 1600.0f));
            FillSoundBuf(freq, out sBuf0, numberOfSustainSamples, true, false);
            
            // Any state other than release makes BufferNeeded render sustain.
            envelopeState = EnvelopeState.attack;
            sound.Play();
            isPlaying = true;
        }

        public void FillSoundBuf(float freq, out byte[] outBuf, int numberOfSamples, bool isSustain, bool isRelease)
        {
            // Two bytes per sample.
            outBuf = new byte[numberOfSamples * 2];

            for (int i = 0; i < numberOfSamples * 2; i += 2)
            {
                short result = 0;
                // The sine sample is held aside so it skips the filter and is added after it.
                short firstLFO = 0;
                if (currentSetting.doSine == true)
                {
                    firstLFO = sineLFO.GetNextValue();
                }
                else
                {
                    // Disabled oscillators still advance their counters, so their phase keeps
                    // moving with time.
                    sineLFO.UpdateCounter();
                }
                if (currentSetting.doSquare == true)
                {
                    result += squareLFO.GetNextValue();
                }
                else
                {
                    squareLFO.UpdateCounter();
                }
                if (currentSetting.doSaw == true)
                {
                    result += sawLFO.GetNextValue();
                }
                else
                {
                    sawLFO.UpdateCounter();
                }
                if (currentSetting.doBounce == true)
                {
                    result += bounceLFO.GetNextValue();
                }
                else
                {
                    bounceLFO.UpdateCounter();
                }
                // Read every sample, whether or not tremolo is enabled, since it also moves the
                // filter cutoff.
                float tremoloValue = tremolo.GetNextValue();

                if (currentSetting.doFilter == true)
                {
                    result = floatToShort(filter.process(shortToFloat(result)));
                    // The cutoff drifts with the tremolo, e.g. a value of 0.6 adds 0.00003 per
                    // sample.
                    filter.cutoff += tremoloValue/20000.0f;
                }
                if (currentSetting.doSine == true)
                {
                    result += firstLFO;
                }
                if (currentSetting.doTremolo == true)
                {
                    // Squaring keeps the gain non-negative: tremolo 0.5 gives 0.25 × 0.4 = 0.1.
                    // Gap cycles, where tremolo returns 0, mute the sample.
                    result = (short)((result * tremoloValue) * (tremoloValue) * 0.4f);
                }
                // Sustain uses the level the envelope last reached without advancing it. Other
                // buffers step the envelope once per sample, and release buffers first force it
                // into its release stage.
                double envelopeScale = adsr.sustainValue;
                if (!isSustain)
                {
                    if (isRelease)
                    {
                        adsr.DoRelease();
                    }
                    envelopeScale = adsr.GetNextValue();
                }
                result = (short)(result * envelopeScale);
                // Volume 10 leaves the sample unchanged and 5 halves it.
                result = (short)(result * currentSetting.volume / 10.0);
                // Little-endian 16-bit: high byte second, low byte first.
                outBuf[i + 1] = (byte)(result >> 8);
                outBuf[i + 0] = (byte)(result & 0xFF);
            }
        }
        private enum EnvelopeState
        {
            attack,
            decay,
            sustain,
            release
        }

        public void PlaySoundHelper(float freq, double numberOfSamples)
        {

        }

        private void SmoothBeginningAndEnd(ref byte[] outBuf)
        {
            int soundBufferLength = outBuf.Length;
            // Counts bytes, so the 50 covers 25 samples. Each early sample is paired with its
            // mirror from the end, and both get the pair's sum divided by i + 1. The first pair is
            // summed undivided, and the pair at byte 4 is divided by 5. The buffer needs at least
            // 50 bytes.
            for (int i = 0; i < NUMBER_OF_SMOOTHING_SAMPLES; i += 2)
            {
                byte byte2 = outBuf[i + 1];
                byte byte1 = outBuf[i + 0];
                short firstSample = (short)((byte2 << 8) | byte1);

                byte byteEnd2 = outBuf[soundBufferLength - i - 1];
                byte byteEnd1 = outBuf[soundBufferLength - i - 2];
                short endSample = (short)((byteEnd2 << 8) | byteEnd1);
                short result = (short)(((double)(firstSample + endSample) / (double)(i + 1)));
                outBuf[i + 1] = (byte)(result >> 8);
                outBuf[i + 0] = (byte)(result & 0xFF);
                outBuf[soundBufferLength - i - 1] = (byte)(result >> 8);
                outBuf[soundBufferLength - i - 2] = (byte)(result & 0xFF);
            }
        }

        private int RoundToNearestCycle(float freq, float numberOfSamplesCurrent)
        {
            // One period in samples times about 12.566, truncated: at 441 Hz, 100 × 12.566 gives
            // 1256.
            int wavelength = (int)((1.0 / freq) * SAMPLE_RATE * 3.14159 * 4.0);

            // Returns the count plus its remainder modulo that length: 1600 samples at 441 Hz give
            // 1600 + 344 = 1944, and any count below the length is doubled.
            return ((int)(numberOfSamplesCurrent) + (int)(numberOfSamplesCurrent) % wavelength);
        }

        private float shortToFloat(short input)
        {
            // Dividing by 65024 maps the short range to about ±0.504, and floatToShort multiplies
            // back, truncating.
            return (float)(input/SAMPLE_MAX);
        }

        private short floatToShort(float input)
        {
            return (short)(input * SAMPLE_MAX);
        }


        private void GainBuffer(byte[] inBuf, double gain)
        {
            for (int i = 0; i < inBuf.Length; i += 2)
            {
                byte byte2 = inBuf[i + 1];
                byte byte1 = inBuf[i + 0];
                short output = (short)((byte2 << 8) | byte1);
                output = (short)(output * gain);
                inBuf[i + 1] = (byte)(output >> 8);
                inBuf[i + 0] = (byte)(output & 0xFF);
            }
        }
    }
}
