/*
 * Wave source contract: frequency, depth, and one 16-bit sample per call.
 */
namespace Wobbulator
{
    interface LFO
    {
        float freq { get; set; }

        float depth { get; set; }

        short GetNextValue();
    }
}
