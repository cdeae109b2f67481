/*
 * Exercises the rendering helpers with xUnit facts: scaling and watermarking in-memory bitmaps,
 * checking filters against columns, and page, row and slide arithmetic. Each test builds its own
 * inputs and asserts on sizes, sampled pixel colours or returned counts, so the tests share no
 * state and can run in any order.
 */
using System.Collections.Generic;
using System.Drawing;
using Melletra.DotNetCore.Rendering.Utility;
using SellaLor.Model.Resource;
using Xunit;

namespace UI.Tests
{
    public class ImageUtilityTests
    {
        /// <summary>
        /// Builds a solid bitmap so that every sampled pixel has a known colour; the returned
        /// bitmap belongs to the caller.
        /// </summary>
        private static Bitmap Filled(int width, int height, Color color)
        {
            var bitmap = new Bitmap(width, height);
            // The graphics and brush are disposed before returning, while the bitmap itself stays
            // open for the caller.
            using (var graphics = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, 0, 0, width, height);
            }
            return bitmap;
        }

        [Fact]
        public void ScaleImage_LetterboxesIntoTheTargetBox()
        {
            // 400x200 into 200x200: ratio 0.5, drawn 200x100 centred at y = 50.
            Bitmap scaled = ImageUtility.ScaleImage(Filled(400, 200, Color.Red), 200, 200);
            Assert.Equal(new Size(200, 200), scaled.Size);
            // Row 20 lies in the top band above y = 50, so it must be the white fill, and row 180
            // lies in the bottom band below y = 150.
            Assert.Equal(Color.White.ToArgb(), scaled.GetPixel(100, 20).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), scaled.GetPixel(100, 100).ToArgb());
            Assert.Equal(Color.White.ToArgb(), scaled.GetPixel(100, 180).ToArgb());

            Bitmap unfilled = ImageUtility.ScaleImage(Filled(400, 200, Color.Red), 200, 200, false);
            // Passing false leaves the bands unfilled, so the sampled band pixel is expected to
            // have zero alpha.
            Assert.Equal(0, unfilled.GetPixel(100, 20).A);

            Bitmap same = Filled(50, 50, Color.Red);
            // A target equal to the source size is expected to return the very same instance, and
            // a zero width is expected to return null.
            Assert.Same(same, ImageUtility.ScaleImage(same, 50, 50));
            Assert.Null(ImageUtility.ScaleImage(same, 0, 50));
        }

        [Fact]
        public void ScaleToHeight_KeepsTheAspectRatio()
        {
            // Scaling 200x40 to height 20 halves both sides, which gives 100x20.
            Assert.Equal(new Size(100, 20), ImageUtility.ScaleToHeight(Filled(200, 40, Color.Red), 20).Size);
        }

        [Fact]
        public void AddMelletraWatermark_AddsABandOfFivePercentOfTheHeight()
        {
            Bitmap card = Filled(300, 1000, Color.Red);
            Bitmap marked = ImageUtility.AddMelletraWatermark(card, "Page 1 of 2");

            // Five percent of 1000 is 50 rows added below, so the height becomes 1050 and the
            // width stays 300; row 999 keeps the original red, and the band's last pixel is white.
            Assert.Equal(new Size(300, 1050), marked.Size);
            Assert.Equal(Color.Red.ToArgb(), marked.GetPixel(150, 999).ToArgb());
            Assert.Equal(Color.White.ToArgb(), marked.GetPixel(299, 1049).ToArgb());
        }
    }

    public class FilterUtilityTests
    {
        /// <summary>
        /// Pairs a filter and a column that are both named Amount, so each call isolates the
        /// operand, type and value checks.
        /// </summary>
        private static bool Matches(string operand, string columnType, params string[] values)
        {
            var filter = new Filter { Column = "Amount", Operand = operand, Values = new List<string>(values) };
            return FilterUtility.FilterMatchesColumn(filter, new Column { Name = "Amount", Type = columnType });
        }

        [Fact]
        public void FilterMatchesColumn_ChecksNameOperandAndValues()
        {
            Assert.False(FilterUtility.FilterMatchesColumn(
                new Filter { Column = "Other", Operand = "IN", Values = new List<string> { "a" } },
                new Column { Name = "Amount", Type = "STRING" }));
            // A name mismatch is refused, and so is a value list holding only an empty string and
            // null.
            Assert.False(Matches("IN", "STRING", "", null));

            Assert.True(Matches("IN", "STRING", "anything", ""));
            Assert.False(Matches("BETWEEN", "STRING", "a"));

            Assert.True(Matches("GREATER_THAN", "LONG", "12"));
            // Every value must suit the column type: one non-numeric entry on a LONG column fails
            // the whole filter.
            Assert.False(Matches("GREATER_THAN", "LONG", "12", "x"));
            // LIKE is expected to fail on LONG and BETWEEN on STRING, so the accepted operands
            // depend on the column type.
            Assert.False(Matches("LIKE", "LONG", "12"));
            Assert.True(Matches("BETWEEN", "DATE", "2020-01-01", "2020-12-31"));
            Assert.False(Matches("BETWEEN", "DATE", "not a date"));
            Assert.True(Matches("LESS_THAN", "DECIMAL", "1.5"));
            // A column of type NONE refuses even a plain numeric EQUALS.
            Assert.False(Matches("EQUALS", "NONE", "1"));
        }
    }

    public class DataUtilityArithmeticTests
    {
        [Fact]
        public void RowsPerImage_UseTwiceTheHeight()
        {
            Assert.Equal(6, DataUtility.GetNumberOfRowsPerImage(100));
            // Passing true raises the expected count from 6 to 8, while 105 still yields 6, so the
            // extra 5 pixels add no row.
            Assert.Equal(8, DataUtility.GetNumberOfRowsPerImage(100, true));
            Assert.Equal(6, DataUtility.GetNumberOfRowsPerImage(105));
        }

        [Fact]
        public void PageAndSlideCounts_RoundUpAndCap()
        {
            // 25 rows at 6 per page round up to 5 pages; 200 rows would need 34 pages but are
            // capped at 10, and a third argument of 0 lifts the cap.
            Assert.Equal(5, DataUtility.GetTotalPages(25, 6));
            Assert.Equal(0, DataUtility.GetTotalPages(0, 6));
            Assert.Equal(10, DataUtility.GetTotalPages(200, 6));
            Assert.Equal(34, DataUtility.GetTotalPages(200, 6, 0));
            // A page size of zero is expected to return the row count, 5, without throwing.
            Assert.Equal(5, DataUtility.GetTotalPages(5, 0));

            // 7 items at 3 per slide round up to 3 slides, an exact 6 gives 2, and 0 per slide
            // yields the item count, 7.
            Assert.Equal(3, DataUtility.DetermineNumberOfSlides(7, 3));
            Assert.Equal(2, DataUtility.DetermineNumberOfSlides(6, 3));
            Assert.Equal(7, DataUtility.DetermineNumberOfSlides(7, 0));
        }
    }
}
