/*
 * Shared constants: a delimiter, float sizes and int font sizes for rendered title and summary
 * headers, and enums for date pickers, date kinds, dialog actions, products and where-filter
 * sources.
 */
namespace Melletra.DotNetCore.Utility
{
    public class Constants
    {
        public const string FromExcelDelimiter = "þ";
        public const float RenderedTitleHeaderHeight = 30f;
        public const float RenderedTitleOnlyBuffer = 20f;
        public const float RenderedSummaryHeaderHeight = 80f;
        public const float RenderedHeaderLeftPadding = 0f;
        public const float RenderedHeaderTopPadding = 0f;
        public const int RenderedTitleFontSize = 16;
        public const int RenderedSummaryNumberFontSize = 22;
        public const int RenderedSummaryNumberLabelFontSize = 10;

        public enum DatePickerType
        {
            Specific,
            Dynamic,
            Excel
        }
        public enum DateType
        {
            Date,
            DateTime
        }
        public enum DialogAction
        {
            New,
            Edit,
            Refresh
        }
        /// <summary>
        /// The numeric values follow the declaration order. Inserting or reordering members changes
        /// the int behind each member, and with it any value stored or cast as a number.
        /// </summary>
        public enum Product
        {
            Excel,
            Word,
            PowerPoint,
            Admin,
            AllProducts,
            None,
            SellaLor,
            Domopedia,
            Workbench,
            Writer,
            MelletraSdk
        }
        public enum WhereFilterType
        {
            Static,
            FromExcel
        }
    }
}
