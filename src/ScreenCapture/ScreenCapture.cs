using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace ScreenCapture
{
    public static class ScreenCapture
    {
        /// <summary>
        /// Saves what the screen shows of the control with this handle, child controls included.
        /// A format without an encoder (e.g. new ImageFormat(Guid.Empty)) is taken from the file
        /// extension: .png, .bmp, .gif, else JPEG.
        /// </summary>
        public static void CaptureWindowToFile(int _Handle, string _FileName, ImageFormat _Format)
        {
            Control control = Control.FromHandle(new IntPtr(_Handle));
            Rectangle area = control.RectangleToScreen(control.ClientRectangle);
            if (_Format.Guid == Guid.Empty)
            {
                string extension = Path.GetExtension(_FileName).ToLowerInvariant();
                _Format = extension == ".png" ? ImageFormat.Png
                    : extension == ".bmp" ? ImageFormat.Bmp
                    : extension == ".gif" ? ImageFormat.Gif
                    : ImageFormat.Jpeg;
            }
            using (Bitmap bitmap = new Bitmap(area.Width, area.Height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                }
                // Written through a stream so the file goes where the program's other files go.
                using (FileStream stream = new FileStream(_FileName, FileMode.Create))
                {
                    bitmap.Save(stream, _Format);
                }
            }
        }
    }
}
