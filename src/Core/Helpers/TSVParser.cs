using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Core.Helpers
{
    /// <summary>
    /// Reads tab-separated text resources line by line.
    /// </summary>
    public class TSVParser
    {
        public static readonly TSVParser parser = new TSVParser();

        public class Line
        {
            private readonly string resource;
            private readonly int number;
            private readonly string[] cells;

            public Line(string resource, int number, string[] cells)
            {
                this.resource = resource;
                this.number = number;
                this.cells = cells;
            }

            /// <summary>
            /// The cell at the column, or what the fallback gives for that column when it is missing or empty.
            /// </summary>
            public string asString(int column, Func<int, string> fallback)
            {
                return column < cells.Length && cells[column] != string.Empty ? cells[column] : fallback(column);
            }

            public float asFloat(int column, Func<int, float> fallback)
            {
                float value;
                return column < cells.Length && float.TryParse(cells[column], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback(column);
            }

            /// <summary>
            /// A fallback that fails, naming the resource, line and column.
            /// </summary>
            public Func<int, T> toError<T>()
            {
                return column => throw new FormatException(resource + " line " + number + ": column " + column + " is missing or malformed");
            }
        }

        public IEnumerable<Line> parseResource(string path)
        {
            var asset = Resources.Load(path) as TextAsset;
            return asset.text.Split('\n')
                .Select(text => text.TrimEnd('\r'))
                .Select((text, i) => new Line(path, i + 1, text.Split('\t')))
                .Where(line => line.asString(0, _ => null) != null);
        }
    }
}
