using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Wobbulator;

namespace Wobbulator.Example
{
    /// <summary>
    /// Does the phone's part for the sound engine: plays one grid note with the default settings,
    /// pumping FrameworkDispatcher.Update every 25 ms as XNAAsyncDispatcher does, and releases it
    /// after about two seconds, as lifting the finger does.
    /// Usage: Example PITCH TREMOLO_RATE, the two values the grid passes to PlaySound.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example PITCH TREMOLO_RATE   (e.g. 12.98 3)");
                return 2;
            }
            float freq = float.Parse(args[0], CultureInfo.InvariantCulture);
            float tremRate = float.Parse(args[1], CultureInfo.InvariantCulture);

            FrameworkDispatcher.Update();
            Synth synth = new Synth();
            synth.ApplySettings(new SynthSettings());
            // The phone never asks when a note is over; here the queue is read to know when to exit.
            DynamicSoundEffectInstance sound = (DynamicSoundEffectInstance)typeof(Synth)
                .GetField("sound", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(synth);

            synth.PlaySound(freq, tremRate);
            Console.WriteLine("note on: PlaySound(" + freq + ", " + tremRate + ")");
            Stopwatch clock = Stopwatch.StartNew();
            bool released = false;
            while (!released || sound.PendingBufferCount > 0)
            {
                if (!released && clock.Elapsed.TotalSeconds >= 2)
                {
                    synth.DoRelease();
                    released = true;
                    Console.WriteLine("note released");
                }
                Thread.Sleep(25);
                FrameworkDispatcher.Update();
            }
            Console.WriteLine("release played after " + clock.Elapsed.TotalSeconds.ToString("0.00") + " s");
            return 0;
        }
    }
}
