/*
 * Draws on System.Drawing bitmaps for rendered cards. It can append a white watermark strip with
 * an optional footer, add a title and summary header, pad an image onto a white canvas, scale with
 * the aspect ratio kept, and overlay a filter icon. Methods paint onto a new Bitmap rather than
 * the input. The exceptions: ScaleImage returns the input when the size already matches, and
 * CreateEntireCard returns it when there is no title. OverlayPosition subclasses compute where an
 * icon's top-left corner goes and clamp it so the icon stays inside the background whenever it
 * fits.
 */
using System;
using System.Drawing;
using Melletra.DotNetCore.Utility;
using SellaLor.Model.Resource;

namespace Melletra.DotNetCore.Rendering.Utility
{
    public static class ImageUtility
    {
        /// <summary>
        /// The watermark is resized to 5% of the image height, and the result is that much taller.
        /// A 400-high image gets a 20-high strip, 420 in all. The strip is white, with the
        /// watermark aligned right. A footer is drawn at the strip's left in the font from
        /// GetDefaultFont and is skipped if no font could be made.
        /// </summary>
        public static Bitmap AddMelletraWatermark(Bitmap bitmap, string footer = null)
        {
            Image watermark = (Image)Properties.Resources.ResourceManager.GetObject("watermark");
            watermark = ResizeWatermark(watermark, bitmap.Size);
            Bitmap newBitmap = new Bitmap(bitmap.Width, bitmap.Height + watermark.Height);
            using (Graphics graphics = Graphics.FromImage(newBitmap))
            using (Brush backgroundBrush = new SolidBrush(Color.White))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
                graphics.FillRectangle(backgroundBrush, 0, bitmap.Height, bitmap.Width, watermark.Height);
                graphics.DrawImage(watermark, bitmap.Width - watermark.Width, bitmap.Height, watermark.Size.Width, watermark.Size.Height);

                if(footer != null)
                {
                    using (Font font = GetDefaultFont())
                    {
                        if (font != null) { 
                            graphics.DrawString(footer, font, Brushes.Black, 0, Convert.ToSingle(bitmap.Height));
                        }
                    }
                }
            }
            return newBitmap;
        }

        /// <summary>
        /// Returns 0 when there is no title. With a non-empty summary value it returns
        /// RenderedSummaryHeaderHeight alone. Otherwise it returns RenderedTitleHeaderHeight plus
        /// RenderedTitleOnlyBuffer.
        /// </summary>
        public static float GetExtraHeight(string title, Summary summary)
        {
            if (String.IsNullOrEmpty(title))
            {
                return 0;
            }

            float heightPadding = Constants.RenderedTitleHeaderHeight;
            bool writeSummary = summary != null && !String.IsNullOrEmpty(summary.Value);
            if (writeSummary)
            {
                heightPadding = Constants.RenderedSummaryHeaderHeight;
            }
            else
            {
                heightPadding += Constants.RenderedTitleOnlyBuffer;
            }
            return heightPadding;
        }

        /// <summary>
        /// Same test as writeSummary in GetExtraHeight; the two must agree so that a summary is
        /// drawn only when its header height was reserved.
        /// </summary>
        public static bool WriteSummaryNumber(Summary summary)
        {
            return (summary != null && !String.IsNullOrEmpty(summary.Value));
        }

        /// <summary>
        /// With a bitmap and a title, returns a taller copy. The header of GetExtraHeight height is
        /// on top and the original image is drawn beneath it at y equal to that height. Otherwise
        /// it returns the input unchanged, including null.
        /// </summary>
        public static Bitmap CreateEntireCard(Bitmap bitmap, string title, Summary summary)
        {
            if (bitmap != null && !String.IsNullOrEmpty(title))
            {
                float heightPadding = GetExtraHeight(title, summary);

                // Convert.ToInt32 rounds the float sum to the nearest integer rather than
                // truncating.
                Bitmap newScaledBitmap = new Bitmap(bitmap.Width, Convert.ToInt32(bitmap.Height + heightPadding));
                using (Graphics graphics = Graphics.FromImage(newScaledBitmap))
                using (Brush backgroundBrush = new SolidBrush(Color.White))
                {
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.DrawImage(bitmap, 0f, heightPadding, bitmap.Width, bitmap.Height);
                    graphics.FillRectangle(backgroundBrush, 0f, 0f, bitmap.Width, heightPadding);

                    using (Font font = new Font("Open Sans Light", Constants.RenderedTitleFontSize))
                    {
                        graphics.DrawString(title, font, Brushes.Black, 0, 0);
                    }

                    if (WriteSummaryNumber(summary))
                    {
                        SizeF valueSize = new SizeF();
                        using (Font font = new Font("Open Sans", Constants.RenderedSummaryNumberFontSize, FontStyle.Bold))
                        {
                            // The value goes directly below the title area, at
                            // RenderedTitleHeaderHeight.
                            graphics.DrawString(summary.Value, font, Brushes.Black, 0, Constants.RenderedTitleHeaderHeight);
                            // A trailing space is measured so that the label starts a space's
                            // width after the value.
                            valueSize = graphics.MeasureString(summary.Value + " ", font);
                        }

                        if (!String.IsNullOrEmpty(summary.Label) && valueSize != default(SizeF))
                        {
                            using (Font font = new Font("Open Sans", Constants.RenderedSummaryNumberLabelFontSize))
                            {
                                SizeF labelSize = graphics.MeasureString(summary.Label, font);
                                // The label sits right of the value at y = header height + value
                                // height - label height - 7. Its box therefore ends 7 pixels above
                                // the bottom of the value's box.
                                graphics.DrawString(summary.Label, font, Brushes.Black, 0 + valueSize.Width, Constants.RenderedTitleHeaderHeight - (labelSize.Height) + valueSize.Height - 7);
                            }
                        }
                    }

                    return newScaledBitmap;
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Creates a canvas of bitmapSize filled white and draws the image at its own size from the
        /// top-left, without scaling. Any part beyond the canvas is cut off.
        /// </summary>
        public static Image AddWhiteBackgroundToFit(Image bitmap, Size bitmapSize)
        {
            Bitmap whiteScaledBitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            using (Graphics graphics = Graphics.FromImage(whiteScaledBitmap))
            using (Brush backgroundBrush = new SolidBrush(Color.White))
            {
                graphics.FillRectangle(backgroundBrush, 0, 0, bitmapSize.Width, bitmapSize.Height);
                graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            }
            return whiteScaledBitmap;
        }

        /// <summary>
        /// Scales the icon to the given height with its aspect kept. The position is computed
        /// against the original bitmap and the scaled icon, on a copy of the bitmap.
        /// </summary>
        public static Bitmap AddFilterIcon(Bitmap bitmap, OverlayPosition position, int height)
        {
            Bitmap filterIcon = ScaleToHeight((Image)Properties.Resources.ResourceManager.GetObject("FilterIcon"), height);
            Bitmap imageWithIcon = new Bitmap(bitmap);
            using (Graphics graphics = Graphics.FromImage(imageWithIcon))
            {
                graphics.DrawImage(filterIcon, position.GetPoint(bitmap, filterIcon));
            }

            return imageWithIcon;
        }

        public static Bitmap AddFilterIcon(Bitmap bitmap)
        {
            // The icon sits flush with the bottom, 125 pixels in from the right edge, at height
            // 30.
            OffsetPosition position = new OffsetPosition();
            position.Bottom(0);
            position.Right(125);
            int height = 30;

            return AddFilterIcon(bitmap, position, height);
        }

        public static Bitmap AddCardFilterIcon(Bitmap bitmap)
        {
            int height = 20;
            // The icon is 20 high, in the top-right corner.
            NaturalPosition position = new NaturalPosition(HorizontalPosition.Right, VerticalPosition.Top);

            return AddFilterIcon(bitmap, position, height);
        }

        public static Bitmap ScaleImage(Bitmap bitmap, int width, int height, bool fillBackground = true)
        {
            return ScaleImage(bitmap, new Size(width, height), fillBackground);
        }

        /// <summary>
        /// Returns null for a non-positive target size, and the input itself when the size already
        /// matches. Otherwise the whole image is fitted by the smaller ratio and centred, leaving
        /// white margins, or transparent ones when fillBackground is false. Example: 200x100 into
        /// 100x100 gives ratioX 0.5 and ratioY 1, so ratio 0.5 and a 100x50 image drawn at (0,25).
        /// </summary>
        public static Bitmap ScaleImage(Bitmap bitmap, Size newSize, bool fillBackground = true)
        {
            if (newSize.Width <= 0 || newSize.Height <= 0)
            {
                return null;
            }

            if (bitmap.Width == newSize.Width && bitmap.Height == newSize.Height)
            {
                return bitmap;
            }

            var ratioX = Convert.ToSingle(newSize.Width) / bitmap.Width;
            var ratioY = Convert.ToSingle(newSize.Height) / bitmap.Height;
            var ratio = Math.Min(ratioX, ratioY);

            // The casts truncate, so the drawn size can fall a pixel short of the target.
            var newWidth = (int)(bitmap.Width * ratio);
            var newHeight = (int)(bitmap.Height * ratio);

            Bitmap newScaledBitmap = new Bitmap(newSize.Width, newSize.Height);
            using (Graphics graphics = Graphics.FromImage(newScaledBitmap))
            using (Brush backgroundBrush = new SolidBrush(Color.White))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                if (fillBackground)
                {
                    graphics.FillRectangle(backgroundBrush, new RectangleF(0, 0, newSize.Width, newSize.Height));
                }

                graphics.DrawImage(bitmap, new Rectangle((newSize.Width - newWidth) / 2, (newSize.Height - newHeight) / 2, newWidth, newHeight));
            }
            return newScaledBitmap;
        }

        public static Bitmap ScaleToHeight(Image image, int height)
        {
            // Width follows the height ratio and is truncated; e.g. 64x32 scaled to height 20
            // gives 40x20. The background is left unfilled, so any margin stays transparent.
            var ratio = (float)height / image.Height;
            return ScaleImage((Bitmap)image, (int)(image.Width * ratio), height, false);
        }

        private static Image ResizeWatermark(Image watermark, Size bitmapSize)
        {
            // Scales so the watermark's height is 5% of the image's. A 40-high watermark on a
            // 400-high image gives 20/40 = 0.5, which halves both sides after rounding.
            double ratio = (bitmapSize.Height * 0.05) / watermark.Height;

            int newWidth = Convert.ToInt32(watermark.Width * ratio);
            int newHeight = Convert.ToInt32(watermark.Height * ratio);

            return new Bitmap(watermark, newWidth, newHeight);
        }

        /// <summary>
        /// Tries Open Sans Light, then Arial, both at 10 points. Exceptions are swallowed, and it
        /// returns null when neither font could be created. The caller disposes the returned font.
        /// </summary>
        private static Font GetDefaultFont()
        {
            try
            {
                if(new FontFamily("Open Sans Light") != null) { 
                    return new Font("Open Sans Light", 10);
                }
            }
            catch (Exception) { }
            try
            {
                if(new FontFamily("Arial") != null) { 
                    return new Font("Arial", 10);
                }
            }
            catch (Exception) { }

            return null;
        }
    }

    public abstract class OverlayPosition
    {
        public abstract Point GetPoint(Image bg, Image overlay);

        /// <summary>
        /// Clamps each coordinate to 0..bound. The upper test runs first, so when the overlay is
        /// larger than the background the bound is negative and that negative bound is returned.
        /// </summary>
        public Point EnforceBounds(Point point, Point bounds)
        {
            point.X = (point.X > bounds.X) ? bounds.X : ((point.X < 0) ? 0 : point.X);
            point.Y = (point.Y > bounds.Y) ? bounds.Y : ((point.Y < 0) ? 0 : point.Y);
            return point;
        }
    }

    /// <summary>
    /// Places the overlay at a fixed point, clamped to the background.
    /// </summary>
    public class PointPosition : OverlayPosition
    {
        private Point _position;

        public PointPosition(int x, int y)
        {
            _position = new Point(x, y);
        }
        public PointPosition(Point point) 
        {
            _position = point;
        }

        public override Point GetPoint(Image bg, Image overlay)
        {
            Point bounds = new Point(bg.Width - overlay.Width, bg.Height - overlay.Height);
            return EnforceBounds(_position, bounds);
        }
    }

    public class NaturalPosition : OverlayPosition
    {
        private HorizontalPosition _horizontal;
        private VerticalPosition _vertical;

        public NaturalPosition(HorizontalPosition hp, VerticalPosition vp)
        {
            _horizontal = hp;
            _vertical = vp;
        }

        /// <summary>
        /// Right puts the overlay's right edge on the background's. Center and Middle split the
        /// spare space, with integer division rounding down.
        /// </summary>
        public override Point GetPoint(Image bg, Image overlay)
        {
            int x = MatchCase.For(_horizontal)
                .Case(HorizontalPosition.Left, () => 0)
                .Case(HorizontalPosition.Center, () => (bg.Width - overlay.Width) / 2)
                .Case(HorizontalPosition.Right, () => (bg.Width - overlay.Width))
                .Match<int>();

            int y = MatchCase.For(_vertical)
                .Case(VerticalPosition.Top, () => 0)
                .Case(VerticalPosition.Middle, () => (bg.Height - overlay.Height) / 2)
                .Case(VerticalPosition.Bottom, () => (bg.Height - overlay.Height))
                .Match<int>();

            Point bounds = new Point(bg.Width - overlay.Width, bg.Height - overlay.Height);
            return EnforceBounds(new Point(x, y), bounds);
        }
    }

    /// <summary>
    /// Measures offsets from either the leading or the trailing edge on each axis. It starts at the
    /// top-left with zero offsets, and the last of Top/Bottom or Left/Right called wins.
    /// </summary>
    public class OffsetPosition : OverlayPosition
    {
        private enum StartPosition
        {
            begin,
            end
        }

        private int _horizontalOffset;
        private StartPosition _horizontalStart;

        private int _verticalOffset;
        private StartPosition _verticalStart;

        public OffsetPosition()
        {
            _horizontalOffset = 0;
            _horizontalStart = StartPosition.begin;

            _verticalOffset = 0;
            _verticalStart = StartPosition.begin;
        }

        public void Top(int offset)
        {
            _verticalStart = StartPosition.begin;
            _verticalOffset = offset;
        }

        public void Bottom(int offset)
        {
            _verticalStart = StartPosition.end;
            _verticalOffset = offset;
        }

        public void Left(int offset)
        {
            _horizontalStart = StartPosition.begin;
            _horizontalOffset = offset;
        }

        public void Right(int offset)
        {
            _horizontalStart = StartPosition.end;
            _horizontalOffset = offset;
        }

        /// <summary>
        /// A trailing-edge offset is the gap between the far edges. A background 800 wide with a
        /// 60-wide icon and Right(125) gives x = 800 - 125 - 60 = 615.
        /// </summary>
        public override Point GetPoint(Image bg, Image overlay)
        {
            int x = MatchCase.For(_horizontalStart)
                .Case(StartPosition.begin, _horizontalOffset)
                .Case(StartPosition.end, bg.Width - _horizontalOffset - overlay.Width)
                .Match<int>();

            int y = MatchCase.For(_verticalStart)
                .Case(StartPosition.begin, _verticalOffset)
                .Case(StartPosition.end, bg.Height - _verticalOffset - overlay.Height)
                .Match<int>();
            
            Point bounds = new Point(bg.Width - overlay.Width, bg.Height - overlay.Height);
            return EnforceBounds(new Point(x, y), bounds);
        }
    }
}
