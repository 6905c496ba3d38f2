/*
 * Plain data holder for call quality figures: packet loss, delay and jitter as integers.
 */
using Lib;
namespace Lib.Common {
    public class CallQualityResponse
    {
        public int Packetloss
        {
            get; set;
        }

        public int Delay
        {
            get; set;
        }

        public int Jitter
        {
            get; set;
        }

    }

}
