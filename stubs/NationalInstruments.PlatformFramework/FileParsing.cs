// Stand-in for the host platform's file input helpers: a CSV parser for files and text, its column-major strategy, data item parsing, the invalid-file error and file-name helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NationalInstruments.Core.IO
{
    public delegate bool TryParseDataItem<T>(string text, out T value);

    public interface IFileParser<T>
    {
        IEnumerable<T[]> Parse(Uri fileUri);
    }

    public interface IStringParser<T>
    {
        IEnumerable<T[]> Parse(string text);
    }

    public interface ICsvParsingStrategy<T>
    {
        IEnumerable<T[]> Parse(TextReader reader);
    }

    public sealed class CsvParser<T> : IFileParser<T>, IStringParser<T>
    {
        private readonly ICsvParsingStrategy<T> _parsingStrategy;

        public CsvParser(ICsvParsingStrategy<T> parsingStrategy)
        {
            _parsingStrategy = parsingStrategy;
        }

        public IEnumerable<T[]> Parse(Uri fileUri)
        {
            string path = fileUri.IsFile ? fileUri.LocalPath : fileUri.OriginalString;
            try
            {
                using (var reader = new StreamReader(path))
                {
                    return _parsingStrategy.Parse(reader);
                }
            }
            catch (IOException exception)
            {
                throw new InvalidFileException(exception.Message, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new InvalidFileException(exception.Message, exception);
            }
        }

        public IEnumerable<T[]> Parse(string text)
        {
            using (var reader = new StringReader(text ?? string.Empty))
            {
                return _parsingStrategy.Parse(reader);
            }
        }
    }

    // Each returned array is one column of the text: the items at that position of every line that has one.
    public sealed class CsvColumnMajorParsingStrategy<T> : ICsvParsingStrategy<T>
    {
        private readonly TryParseDataItem<T> _tryParseDataItem;
        private readonly string[] _delimiters;

        public CsvColumnMajorParsingStrategy(TryParseDataItem<T> tryParseDataItem, string[] additionalDelimiters)
        {
            _tryParseDataItem = tryParseDataItem;
            _delimiters = new[] { "," }.Concat(additionalDelimiters ?? Array.Empty<string>()).ToArray();
        }

        public IEnumerable<T[]> Parse(TextReader reader)
        {
            var columns = new List<List<T>>();
            int lineNumber = 0;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                string[] items = line.Split(_delimiters, StringSplitOptions.None);
                for (int columnIndex = 0; columnIndex < items.Length; columnIndex++)
                {
                    string item = items[columnIndex].Trim();
                    if (item.Length == 0)
                    {
                        continue;
                    }

                    if (!_tryParseDataItem(item, out T value))
                    {
                        throw new InvalidFileException(string.Format(CultureInfo.CurrentCulture, "Line {0}, column {1}: '{2}' is not a valid value.", lineNumber, columnIndex + 1, item));
                    }

                    while (columns.Count <= columnIndex)
                    {
                        columns.Add(new List<T>());
                    }

                    columns[columnIndex].Add(value);
                }
            }

            return columns.Select(column => column.ToArray()).ToList();
        }
    }

    public static class DataItemParserUtility
    {
        public static bool TryParseDoubleDataItem(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    public class InvalidFileException : Exception
    {
        public InvalidFileException(string message)
            : base(message)
        {
        }

        public InvalidFileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public static class LongPath
    {
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
