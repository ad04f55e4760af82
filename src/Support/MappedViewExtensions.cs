/*
 * Treats a memory-mapped view as one fixed-size text buffer of lines. Every method reads or writes
 * the whole region from offset 0 and decodes with Encoding.Default. NUL bytes are dropped, so
 * zero-filled space counts as empty.
 */
#nullable disable
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO.MemoryMappedFiles;

namespace Support
{
    internal static class MappedViewExtensions
    {
        private const long _size = 1098304;
        /// <summary>
        /// Reading consumes the content: the buffer is zeroed right after it is copied, and the
        /// result is true only if some text remained.
        /// </summary>
        internal static bool TryReadBuffer(this MemoryMappedViewAccessor accessor, out string output)
        {
            byte[] buffer = new byte[_size];
            accessor.ReadArray(0, buffer, 0, buffer.Length);
            accessor.ClearBuffer();
            output = Encoding.Default.GetString(buffer).Replace("\0", string.Empty);
            return !String.IsNullOrEmpty(output);
        }

        internal static void AppendLine(this MemoryMappedViewAccessor accessor)
        {
            // The new text always starts with the old content and is longer, so writing just its
            // bytes from offset 0 fully overwrites what was there.
            string data = accessor.GetData();
            if (!String.IsNullOrEmpty(data))
                data += Environment.NewLine;
            data += "Run UI stop SelreVio";

            byte[] writeData = Encoding.Default.GetBytes(data);
            accessor.WriteArray(0, writeData, 0, writeData.Length);
        }

        internal static void ResetBuffer(this MemoryMappedViewAccessor accessor, int n)
        {
        }

        internal static void AppendFormattedLine(this MemoryMappedViewAccessor accessor, int n, string captionName, bool teklaSelected)
        {
            string data = accessor.GetData();
            if (!String.IsNullOrEmpty(data))
                data += Environment.NewLine;
            // Example: n 3, caption A and teklaSelected true add the line Object 3 |A| selected as
            // first (edge : second (edge.
            data += teklaSelected ? $"Object {n} |{captionName}| selected as first (edge : second (edge" : $"Object {n} |{captionName}| saved as first (edge : second (edge";

            byte[] writeData = Encoding.Default.GetBytes(data);
            accessor.WriteArray(0, writeData, 0, writeData.Length);
        }

        private static string GetData(this MemoryMappedViewAccessor accessor)
        {
            byte[] bufferData = new byte[_size];
            accessor.ReadArray(0, bufferData, 0, bufferData.Length);
            return Encoding.Default.GetString(bufferData).Replace("\0", string.Empty);
        }

        internal static void FilterLines(this MemoryMappedViewAccessor accessor, string match)
        {
            byte[] bufferData = new byte[_size];
            accessor.ReadArray(0, bufferData, 0, bufferData.Length);

            var data = Encoding.Default.GetString(bufferData).Replace("\0", string.Empty);

            var lines = Regex.Split(data, "\r\n|\r|\n");
            // Lines ending with match are dropped; an empty match removes every line and so clears
            // the buffer.
            data = String.Join(Environment.NewLine, lines.Where(i => !i.EndsWith(match)));

            if (String.IsNullOrEmpty(data))
                accessor.ClearBuffer();
            else
            {
                byte[] writeData = Encoding.Default.GetBytes(data);
                // Padding to the full size zeroes the tail, since the filtered text may be shorter
                // than the text it replaces.
                Array.Resize(ref writeData, bufferData.Length);
                accessor.WriteArray(0, writeData, 0, writeData.Length);
            }
        }

        internal static void ClearBuffer(this MemoryMappedViewAccessor accessor)
        {
            byte[] writeData = new byte[_size];
            accessor.WriteArray(0, writeData, 0, writeData.Length);
        }
    }
}
