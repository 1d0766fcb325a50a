/*
 * Declares RTSPDecoder, whose constructor and private main method both have empty bodies.
 */
using AForge.Video.DirectShow;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Timers;

namespace cctv7.codes
{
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
