// Stand-in for a face detector: no package served here detects faces on net48 under Mono, so this
// one reports no faces.
using System.Drawing;

namespace FaceDetection
{
    public static class FaceDetector
    {
        public static Rectangle[] DetectFaces(Bitmap image)
        {
            return new Rectangle[0];
        }
    }
}
