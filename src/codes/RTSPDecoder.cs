using AForge.Video.DirectShow;
using LibreHardwareMonitor.Hardware;
using OpenCL.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.Intrinsics.X86;
using System.Timers;

namespace cctv7.codes
{
    /// <summary>
    /// Empty placeholder type; it holds no state and its constructor does nothing.
    /// </summary>
    public class RTSPDecoder
    {
        private void main()
        {
        }

        public RTSPDecoder()
        {

        }
    }
}
