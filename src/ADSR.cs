/*
 * Produces one envelope level per sample. The constructor turns the stage lengths into sample
 * counts. Each GetNextValue call then moves a counter through attack (rising to 0.5), decay
 * (falling to 0.4), sustain (holding) and release (falling toward zero). After the last stage it
 * returns 0 without advancing. DoRelease cuts this short by jumping to release, restarting from
 * the last attack or decay level.
 */
namespace Wobbulator
{
    public class ADSR
    {
        public int a { get; set; }
        
        public int d { get;  set; }
        public int s { get; set; }

        public int r { get; set; }

        private int counter;
        private double releaseMin;
        private double attackMax = 0.5;
        private double decayMin = 0.4;
        int numberOfSamples;
        private double currentValue;

        public ADSR(double a, double d, double s, double r)
        {
            // Each length becomes 1600 samples per unit, truncated: 0.5 gives 800.
            this.a = (int)(a*1600.0);
            this.d = (int)(d*1600.0);
            this.s = (int)(s*1600.0);
            this.r = (int)(r*1600.0);
            numberOfSamples = this.a + this.d + this.s + this.r;
        }

        public double sustainValue { get; private set; }

        public void DoRelease()
        {
            // Acts only before release begins, so repeated calls change nothing.
            if (counter < (a + d + s))
            {
                currentValue = sustainValue;
                counter = a + d + s;
            }
        }

        public double GetNextValue()
        {
            if (counter < a)
            {
                // Linear ramp: with a = 800 each step adds 0.5 / 800 = 0.000625, reaching 0.5 when
                // the stage ends.
                double attackStep = attackMax / a;
                currentValue += attackStep;
                sustainValue = currentValue;
            }
            else if (counter < (a + d))
            {
                double decayStep = (attackMax - decayMin) / d;
                currentValue -= decayStep;
                sustainValue = currentValue;
            }
            else if (counter < (a + d + s))
            {
                // Holds the level reached at the end of decay.
            }
            else if (counter < (a + d + s + r))
            {
                //do release
                double releaseStep = (decayMin - releaseMin) / r;
                currentValue -= releaseStep;
            }
            else
            {
                return 0;
            }
            counter++;
            return currentValue;
        }
    }
}
