// Stand-in for the called members of the Luxand FaceSDK, which is not available here. Not the SDK's own code.
// The camera reads its frames, in name order and round again, from the image files in the folder that the
// environment variable FSDK_CAMERA_DIR names (default: camera). The tracker reports one face where a frame
// is not blank; a face template is the frame's 16x16 grey levels less their mean, and MatchFaces gives the
// cosine similarity of two templates (0 where they point apart). ActivateLibrary always refuses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Luxand
{
    public static class FSDK
    {
        public const int FSDKE_OK = 0;
        private const int FSDKE_FAILED = -1;
        private const int FSDKE_NOT_ACTIVATED = -2;
        private const int TemplateSide = 16;

        private static readonly Dictionary<int, Bitmap> s_images = new Dictionary<int, Bitmap>();
        private static int s_lastHandle = 0;
        private static readonly Dictionary<int, Size> s_trackers = new Dictionary<int, Size>();

        public struct TPoint
        {
            public int x, y;
        }

        public struct TFacePosition
        {
            public int xc, yc, w;
        }

        internal static int AddImage(Bitmap bitmap)
        {
            lock (s_images)
            {
                s_images[++s_lastHandle] = bitmap;
                return s_lastHandle;
            }
        }

        internal static Bitmap GetImage(int handle)
        {
            lock (s_images) return s_images[handle];
        }

        /// <summary>A licence check: no licence server is here, so it always refuses.</summary>
        public static int ActivateLibrary(string licenseKey)
        {
            return FSDKE_NOT_ACTIVATED;
        }

        public static int InitializeLibrary()
        {
            return FSDKE_OK;
        }

        public static int CreateTracker(ref int tracker)
        {
            lock (s_trackers)
            {
                tracker = s_trackers.Count == 0 ? 1 : s_trackers.Keys.Max() + 1;
                s_trackers[tracker] = Size.Empty;
            }
            return FSDKE_OK;
        }

        public static int SetTrackerMultipleParameters(int tracker, string parameters, ref int errorPosition)
        {
            // The parameter string is ignored and errorPosition is always 0, unlike FaceSDK, which
            // applies the parameters and reports where parsing failed.
            errorPosition = 0;
            return FSDKE_OK;
        }

        public static int FreeTracker(int tracker)
        {
            lock (s_trackers) s_trackers.Remove(tracker);
            return FSDKE_OK;
        }

        /// <summary>One face, with ID 1, where the frame's grey levels are not all alike.</summary>
        public static int FeedFrame(int tracker, long cameraIndex, int image, ref long faceCount, out long[] IDs, long sizeOfIDs)
        {
            float[] grey = greyLevels(GetImage(image));
            float mean = grey.Average();
            bool hasFace = grey.Sum(g => (g - mean) * (g - mean)) / grey.Length > 25f;
            lock (s_trackers) s_trackers[tracker] = GetImage(image).Size;
            faceCount = hasFace ? 1 : 0;
            // The face ID is always 1, and cameraIndex and sizeOfIDs go unused; FaceSDK's tracker
            // gives each tracked person an ID of its own.
            IDs = hasFace ? new long[] { 1 } : new long[0];
            return FSDKE_OK;
        }

        public static int GetTrackerFacePosition(int tracker, long cameraIndex, long ID, ref TFacePosition facePosition)
        {
            Size size;
            lock (s_trackers) size = s_trackers[tracker];
            // The position is always the frame's centre, with a width of half the shorter side,
            // whatever the ID; FaceSDK returns where the tracked face actually is.
            facePosition.xc = size.Width / 2;
            facePosition.yc = size.Height / 2;
            facePosition.w = Math.Min(size.Width, size.Height) / 2;
            return FSDKE_OK;
        }

        public static int MatchFaces(ref byte[] faceTemplate1, ref byte[] faceTemplate2, ref float similarity)
        {
            if (faceTemplate1.Length != faceTemplate2.Length) return FSDKE_FAILED;
            double dot = 0, norm1 = 0, norm2 = 0;
            for (int i = 0; i < faceTemplate1.Length; i += 4)
            {
                double a = BitConverter.ToSingle(faceTemplate1, i), b = BitConverter.ToSingle(faceTemplate2, i);
                dot += a * b;
                norm1 += a * a;
                norm2 += b * b;
            }
            similarity = norm1 == 0 || norm2 == 0 ? 0f : (float)Math.Max(0, dot / Math.Sqrt(norm1 * norm2));
            return FSDKE_OK;
        }

        /// <summary>The grey levels of the image scaled to TemplateSide x TemplateSide.</summary>
        private static float[] greyLevels(Bitmap bitmap)
        {
            float[] grey = new float[TemplateSide * TemplateSide];
            lock (bitmap)
                using (Bitmap small = new Bitmap(bitmap, TemplateSide, TemplateSide))
                    for (int y = 0; y < TemplateSide; y++)
                        for (int x = 0; x < TemplateSide; x++)
                        {
                            Color c = small.GetPixel(x, y);
                            grey[y * TemplateSide + x] = 0.299f * c.R + 0.587f * c.G + 0.114f * c.B;
                        }
            return grey;
        }

        public class CImage : IDisposable
        {
            public CImage(int imageHandle)
            {
                GetImage(imageHandle);
                ImageHandle = imageHandle;
            }

            public int ImageHandle { get; private set; }

            public CImage Resize(double ratio)
            {
                Bitmap bitmap = GetImage(ImageHandle);
                lock (bitmap)
                    return new CImage(AddImage(new Bitmap(bitmap, Math.Max(1, (int)(bitmap.Width * ratio)), Math.Max(1, (int)(bitmap.Height * ratio)))));
            }

            public Image ToCLRImage()
            {
                Bitmap bitmap = GetImage(ImageHandle);
                lock (bitmap) return new Bitmap(bitmap);
            }

            public TPoint[] DetectEyes()
            {
                Bitmap bitmap = GetImage(ImageHandle);
                // The eyes are placed at fixed thirds of the width and two fifths of the height,
                // whether or not a face is present; FaceSDK locates them in the image.
                return new TPoint[]
                {
                    new TPoint { x = bitmap.Width / 3, y = bitmap.Height * 2 / 5 },
                    new TPoint { x = bitmap.Width * 2 / 3, y = bitmap.Height * 2 / 5 }
                };
            }

            public byte[] GetFaceTemplateUsingEyes(ref TPoint[] eyeCoords)
            {
                // eyeCoords is ignored and the template comes from the whole image, unlike
                // FaceSDK, which builds it from the face at the given eye positions.
                float[] grey = greyLevels(GetImage(ImageHandle));
                float mean = grey.Average();
                byte[] template = new byte[grey.Length * 4];
                for (int i = 0; i < grey.Length; i++)
                    BitConverter.GetBytes(grey[i] - mean).CopyTo(template, i * 4);
                return template;
            }

            public void Dispose()
            {
                lock (s_images)
                {
                    Bitmap bitmap;
                    if (s_images.TryGetValue(ImageHandle, out bitmap)) bitmap.Dispose();
                    s_images.Remove(ImageHandle);
                }
            }
        }
    }

    public static class FSDKCam
    {
        private static readonly Dictionary<int, int> s_nextFrame = new Dictionary<int, int>();

        public struct VideoFormatInfo
        {
            public int Width, Height, BPP;
        }

        private static string frameFolder
        {
            get { return Environment.GetEnvironmentVariable("FSDK_CAMERA_DIR") ?? "camera"; }
        }

        private static string[] frameFiles()
        {
            return Directory.GetFiles(frameFolder)
                .Where(f => new[] { ".png", ".jpg", ".jpeg", ".bmp" }.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        public static int InitializeCapturing()
        {
            return FSDK.FSDKE_OK;
        }

        public static int FinalizeCapturing()
        {
            return FSDK.FSDKE_OK;
        }

        public static int GetCameraList(out string[] cameraList, out int cameraCount)
        {
            cameraList = Directory.Exists(frameFolder) ? new[] { Path.GetFullPath(frameFolder) } : new string[0];
            cameraCount = cameraList.Length;
            return FSDK.FSDKE_OK;
        }

        public static int GetVideoFormatList(ref string cameraName, out VideoFormatInfo[] videoFormatList, out int videoFormatCount)
        {
            string[] files = Directory.Exists(cameraName) ? frameFiles() : new string[0];
            videoFormatList = new VideoFormatInfo[files.Length == 0 ? 0 : 1];
            if (files.Length > 0)
                using (Image first = Image.FromFile(files[0]))
                    videoFormatList[0] = new VideoFormatInfo { Width = first.Width, Height = first.Height, BPP = 24 };
            videoFormatCount = videoFormatList.Length;
            return FSDK.FSDKE_OK;
        }

        public static int OpenVideoCamera(ref string cameraName, ref int cameraHandle)
        {
            if (!Directory.Exists(frameFolder)) return -1;
            lock (s_nextFrame)
            {
                cameraHandle = s_nextFrame.Count == 0 ? 1 : s_nextFrame.Keys.Max() + 1;
                s_nextFrame[cameraHandle] = 0;
            }
            return FSDK.FSDKE_OK;
        }

        public static int CloseVideoCamera(int cameraHandle)
        {
            lock (s_nextFrame) s_nextFrame.Remove(cameraHandle);
            return FSDK.FSDKE_OK;
        }

        public static int GrabFrame(int cameraHandle, ref int imageHandle)
        {
            string[] files = frameFiles();
            if (files.Length == 0) return -1;
            int frame;
            lock (s_nextFrame)
            {
                if (!s_nextFrame.TryGetValue(cameraHandle, out frame)) return -1;
                s_nextFrame[cameraHandle] = frame + 1;
            }
            try
            {
                using (Image image = Image.FromFile(files[frame % files.Length]))
                    imageHandle = FSDK.AddImage(new Bitmap(image));
                return FSDK.FSDKE_OK;
            }
            catch (Exception)
            {
                return -1; // a frame that is gone or not written whole yet
            }
        }
    }
}
