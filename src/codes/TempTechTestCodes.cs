/*
 * Declares the internal TempTechTestCodes class, holding only an empty parameterless constructor.
 */
using AForge.Vision.Motion;
using FFmpeg.AutoGen;
using System.Runtime.CompilerServices;

namespace cctv7.codes
{
    internal class TempTechTestCodes
    {
        public TempTechTestCodes() { }
    }
}
