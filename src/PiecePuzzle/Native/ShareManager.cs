/*
 * Captures a screen rectangle as a PNG in the temporary cache folder, then opens the native share
 * sheet with that file and a fixed subject and text.
 */
using UnityEngine;
using RenneVio.Patterns;

namespace PiecePuzzle.Native
{
    public class ShareManager:Singleton<ShareManager>
    {
        public void TakeScreenShotAndShare(Rect rect)
        {
            StartCoroutine(TakeScreenShotAndShareCoroutine(rect));
        }

        private System.Collections.IEnumerator TakeScreenShotAndShareCoroutine(Rect rect)
        {
            // ReadPixels must run after rendering completes, which waiting for the end of the
            // frame ensures.
            yield return new WaitForEndOfFrame();

            // The rect's width and height are truncated to whole pixels.
            Texture2D ss = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

            ss.ReadPixels(rect, 0, 0);
            ss.Apply();

            // Reuses the same file name, so each share overwrites the previous image.
            string filePath = System.IO.Path.Combine(Application.temporaryCachePath, "shareImage.png");
            System.IO.File.WriteAllBytes(filePath, ss.EncodeToPNG());

            // To avoid memory leaks
            Destroy(ss);
            
            new NativeShare()
                .AddFile(filePath)
                .SetSubject("ThePiece")
                .SetText("The Piece - Art Block Puzzle!")
                .Share();
        }
    }
}
