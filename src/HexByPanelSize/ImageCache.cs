using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Rhino.Geometry;

namespace JalviRex.HexByPanelSize
{
    /// <summary>
    /// Copies the pixels once so that brightness lookups during the parallel panel build don't
    /// touch the Bitmap.
    /// </summary>
    public class ImageCache
    {
        private readonly byte[] pixelValues; //буфер пиксельных значений
        private readonly int stride;

        public int Width { get; }
        public int Height { get; }

        public ImageCache(Bitmap bmp)
        {
            Width = bmp.Width; //установка ширины из Bitmap
            Height = bmp.Height; //и высоты

            //Создаем прямоугольник, описывающий изображение
            var rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);

            //Блокируем Bitmap для постоянного использования,гарантируем формат.
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // Stride may include padding, so row addressing must use it, not Width*4.
            stride = bmpData.Stride;

            int numBytes = Math.Abs(bmpData.Stride) * bmp.Height;
            pixelValues = new byte[numBytes]; //выделяем магазин

            //Копируем пиксели из закриепленной BitmapData в managed буфер
            Marshal.Copy(bmpData.Scan0, pixelValues, 0, numBytes);
            bmp.UnlockBits(bmpData);
        }

        /// <summary>
        /// No bounds check; callers clamp x and y to the image size.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            //вычисляем индекс первого бита пикселя в буфере
            //так как 4 цвета на пиксель (RGBA), нам нужно умножить на 4
            int index = y * stride + x * 4;
            //GDI+ хранит цвета в порядке BGRA, поэтому будем учитывать порядок
            byte b = pixelValues[index];
            byte g = pixelValues[index + 1];
            byte r = pixelValues[index + 2];
            byte a = pixelValues[index + 3];
            return Color.FromArgb(a, r, g, b);
        }

        public float GetBrightnessAt(int x, int y)
        {
            return GetPixel(x, y).GetBrightness();
        }
    }
}
