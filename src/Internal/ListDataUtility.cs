/*
 * Reads lists of doubles from CSV files or from clipboard text, parsed column by column, and
 * returns one chosen column. Both parse paths end in GetAttributeValueFromParsedData. It turns a
 * missing column into InvalidFileException, with a message for either file or clipboard input, and
 * a column longer than the limit into InstrumentFrameworkException. BrowseFileForImportingListData
 * supplies the path for the file path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core.IO;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class ListDataUtility
    {
        /// <summary>
        /// With the column-major strategy, each parsed array is one column; the clipboard parser
        /// differs only in handing "\t" to the strategy instead of an empty array.
        /// </summary>
        private static readonly IFileParser<double> _csvFileParser =
            new CsvParser<double>(new CsvColumnMajorParsingStrategy<double>(DataItemParserUtility.TryParseDoubleDataItem, Array.Empty<string>()));

        private static readonly IStringParser<double> _csvStringParser =
            new CsvParser<double>(new CsvColumnMajorParsingStrategy<double>(DataItemParserUtility.TryParseDoubleDataItem, new string[] { "\t" }));

        public static double[] ParseCsvFileData(string filePath, int columnIndex, int maximumListLength)
        {
            // Uri requires an absolute path, so a relative path throws before any parsing starts.
            var uri = new Uri(filePath);
            var parsedData = _csvFileParser.Parse(uri);
            return GetAttributeValueFromParsedData(parsedData, columnIndex, maximumListLength, filePath);
        }

        public static double[] ParseCsvClipBoardData(string clipBoardData, int columnIndex, int maximumListLength)
        {
            // The empty default is always either replaced by the parse result or abandoned by the
            // throw below.
            IEnumerable<double[]> parsedData = new List<double[]>();
            try
            {
                parsedData = _csvStringParser.Parse(clipBoardData);
            }
            catch (Exception)
            {
                // Any parser failure is reported with the same clipboard error text, and the
                // original exception is dropped.
                throw new InvalidFileException(Strings.PasteFromClipBoardErrorDescription);
            }

            return GetAttributeValueFromParsedData(parsedData, columnIndex, maximumListLength);
        }

        public static string BrowseFileForImportingListData()
        {
            var loadListDataFromFileFilterDictionary = new Dictionary<string, string>() { { Strings.CSV, "*.csv;*.txt" } };
            return DialogUtilities.BrowseForFile(Strings.ChooseFile, null, loadListDataFromFileFilterDictionary, "*.csv;*.txt");
        }

        public static double[] GetAttributeValueFromParsedData(IEnumerable<double[]> parsedData, int columnIndex, int maximumListLength, string filePath = null)
        {
            double[] values;
            try
            {
                // ElementAt throws for a columnIndex outside the parsed columns, for example index
                // 1 when only one column was parsed; the bare catch then rethrows it as
                // InvalidFileException.
                values = parsedData.ElementAt(columnIndex);
            }
            catch
            {
                throw new InvalidFileException(filePath is null
                    ? Strings.PasteFromClipBoardErrorDescription
                    : string.Format(NationalInstruments.InstrumentFramework.Resources.Strings.LoadFileErrorDescription, LongPath.GetFileName(filePath)) + NationalInstruments.InstrumentFramework.Resources.Strings.InvalidDataFormatErrorDescription);
            }

            // A column exactly at the limit passes; for example, 5000 values against a maximum of
            // 4000 raises the sequence-length error, formatted with both numbers.
            if (values.Length > maximumListLength)
            {
                throw new InstrumentFrameworkException(string.Format(Strings.SequenceLengthError, values.Length, maximumListLength));
            }

            return values;
        }
    }
}
