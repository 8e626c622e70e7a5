// Key names of the string table (Resources/embedded/SharedStrings.csv), as their callers name them.
namespace SelveVia
{
    /// <summary>
    /// Each constant's value is its own name, so a caller passing Resource.X gets a compile error
    /// for a misspelt key where a string literal would not.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// Kept sorted by name; a key added here needs a row under the same name in the string
        /// table.
        /// </summary>
        public const string T_CopiesToPrint_Printing = "T_CopiesToPrint_Printing";
        public const string T_NoPrinterDetected_Printing = "T_NoPrinterDetected_Printing";
        public const string T_PickDocumentsToPrint_Printing = "T_PickDocumentsToPrint_Printing";
        public const string T_PrintButtonText_Printing = "T_PrintButtonText_Printing";
        public const string T_PrintLayout_Printing = "T_PrintLayout_Printing";
        public const string T_PrintSettingsTitle_Printing = "T_PrintSettingsTitle_Printing";
        public const string T_PrinterSizeInches_Printing = "T_PrinterSizeInches_Printing";
        public const string T_PrinterSizeLabel_Printing = "T_PrinterSizeLabel_Printing";
        public const string T_SelectDeviceType_Printing = "T_SelectDeviceType_Printing";
        public const string T_SelectDocuments_Printing = "T_SelectDocuments_Printing";
        public const string T_SelectPrinter_Printing = "T_SelectPrinter_Printing";
    }
}
