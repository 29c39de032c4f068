/*
 * Holds one line of a tab-separated data file as a list of string columns plus a line type, and
 * converts columns to typed values on request. __parse_from classifies the line by its first
 * non-space character and appends its columns. The GetColumn overloads then read by index and
 * report success with a bool, falling back to "(null)", zero or false. Values accumulate across
 * parses, so Clear (or Dispose) must run before a reused instance takes the next line.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace BradaRen
{
    using NUMBERFORMATS = System.Globalization.NumberStyles;
    public class GkDataPaser : IDisposable
    {
        protected List<string> values = new List<string>();

        public GkDataPaser()
        {
        }

        public LINETYPE LineType { get; set; }

        #region    
        public List<string> Values { get { return values; } }
        public int ColumnCount { get { return values.Count; } }

        public string GetToken(int index) { return GetColumn(index); }

        public bool GetColumn(int index, out string output) { return GetColumn(index, out output, true); }
        public bool GetColumn(int index, out string output, bool bAutoReplace)
        {
            // A failed read leaves the literal text "(null)", not an empty string. This includes
            // an index past the end, and a negative index, which throws inside the try and also
            // ends here as false.
            output = "(null)";
            try {
                if (null != values && index < values.Count) {

                    if (bAutoReplace) {
                        // Turns the literal cell text {\r\n} and {\t} into a real CRLF and tab.
                        // The two-argument string overload used by the record classes takes this
                        // path.
                        output = values[index].Replace("{\\r\\n}", "\r\n").Replace("{\\t}", "\t");
                    }
                    else {
                        output = values[index];
                    }
                    return true;
                }
            }
            catch (Exception e) {
                _OutputDebug(e);
            }
            return false;
        }

        /// <summary>
        /// This overload, and GetToken through it, skip escape replacement.
        /// </summary>
        public string GetColumn(int index) { string output; GetColumn(index, out output, false); return output; }
        public string GetColumn(int index, bool bAutoReplace) { string output; GetColumn(index, out output, bAutoReplace); return output; }
        /// <summary>
        /// Reads the cell as an integer: 1 or more gives true, and anything else gives false. That
        /// includes non-numeric text such as "true", which still returns true because the column
        /// exists.
        /// </summary>
        public bool GetColumn(int index, out bool output) { try { if (null != values && index < values.Count) { int nValue = 0; Int32.TryParse(values[index], out nValue); output = ((nValue < 1) ? false : true); return true; } }catch (Exception e) { _OutputDebug(e); } output = false; return false; }
        /// <summary>
        /// Numeric overloads output 0 and return false when the column is missing or TryParse
        /// rejects the text. Examples are "12a", an empty cell, or an out-of-range value such as
        /// 300 for byte.
        /// </summary>
        public bool GetColumn(int index, out int output) { try { if (null != values && index < values.Count) { if (true == Int32.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out uint output) { try { if (null != values && index < values.Count) { if (true == UInt32.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out long output) { try { if (null != values && index < values.Count) { if (true == Int64.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out ulong output) { try { if (null != values && index < values.Count) { if (true == UInt64.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out short output) { try { if (null != values && index < values.Count) { if (true == Int16.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out ushort output) { try { if (null != values && index < values.Count) { if (true == UInt16.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out double output) { try { if (null != values && index < values.Count) { if (true == Double.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out float output) { try { if (null != values && index < values.Count) { if (true == Single.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out byte output) { try { if (null != values && index < values.Count) { if (true == Byte.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }
        public bool GetColumn(int index, out sbyte output) { try { if (null != values && index < values.Count) { if (true == SByte.TryParse(values[index], out output)) { return true; } } }catch (Exception e) { _OutputDebug(e); } output = 0; return false; }

        /// <summary>
        /// Converts columns 0 to args.Length-1 in place, choosing the parser by the runtime type of
        /// each existing element; a null element or an unlisted type returns false. Unlike the out
        /// bool overload, Boolean.Parse needs the text True or False. On a parse error or too few
        /// columns, false is returned, and earlier elements stay converted.
        /// </summary>
        public bool GetColumn(ref object[] args)
        {
            try {
                for (int i = 0; i < args.Length; ++i) {
                    var szCell = values[i];
                    if (args[i] is string) args[i] = szCell;
                    else if (args[i] is Int32) args[i] = Int32.Parse(szCell);
                    else if (args[i] is Double) args[i] = Double.Parse(szCell);
                    else if (args[i] is Single) args[i] = Single.Parse(szCell);
                    else if (args[i] is UInt32) args[i] = UInt32.Parse(szCell);
                    else if (args[i] is Int64) args[i] = Int64.Parse(szCell);
                    else if (args[i] is UInt64) args[i] = UInt64.Parse(szCell);
                    else if (args[i] is Int16) args[i] = Int16.Parse(szCell);
                    else if (args[i] is UInt16) args[i] = UInt16.Parse(szCell);
                    else if (args[i] is Boolean) args[i] = Boolean.Parse(szCell);
                    else return false;
                }
                return true;
            }
            catch (Exception e) { _OutputDebug(e); return false; }
        }
        #endregion

        public void Dispose()
        {
            Clear();
        }
        public void Clear()
        {
            LineType = LINETYPE.LINE_NONE;
            values.Clear();
        }

        void _OutputDebug(object o)
        {

        }


        /// <summary>
        /// With several columns it prints the type, then each value followed by |. For example,
        /// LINE_DATA with a and b gives "LINE_DATA:\ta|b|". The builder is sized to the total value
        /// length plus slack.
        /// </summary>
        public override string ToString()
        {
            if (1 < Values.Count) {
                int nTokenLength = 0;
                foreach (string str in Values) { nTokenLength += str.Length; }
                StringBuilder sb = new StringBuilder(nTokenLength + 100);
                sb.AppendFormat("{0}:\t", LineType);
                foreach (string str in Values) { sb.AppendFormat("{0}|", str); }
                return sb.ToString();
            }
            if (Values.Count == 1)
                return string.Format("{0}:\t{1}", LineType, values[0]);

            return string.Format("{0}: X", LineType);
        }





        public void __parse_from(string line)
        {
            __parse_from(line, 0, 0, '\t');
        }
        public void __parse_from(string line, int nStartLine, int nLineLength, char seperator)
        {
            // Zero start and zero length together mean the whole string. A nonzero start with zero
            // length parses nothing and is typed blank.
            if (nLineLength == 0 && nStartLine == 0) nLineLength = line.Length;
            int nFirst = nStartLine;
            char ch = '\0';
            int nEnd = nStartLine + nLineLength;
            // Only spaces are skipped. A leading tab ends the scan and produces an empty first
            // column.
            for (; nFirst < nEnd; ++nFirst) {
                ch = line[nFirst];
                if (ch != ' ') break;
            }

            // Blank is chosen when the range is empty, so ch was never read; a blank line still
            // gets one empty column. A line made only of spaces leaves ch as a space and is typed
            // as data.
            if (ch == '\0') { LineType = LINETYPE.LINE_BLANK; Values.Add(string.Empty); return; }

            // && binds before ||, so this tests for "//" or "#". The line type is only a tag, and
            // the columns are still split below.
            if (ch == '/' && line[nFirst + 1] == '/' || ch == '#') {
                LineType = LINETYPE.LINE_COMMENT;
            }
            else if (ch == '[') {
                LineType = LINETYPE.LINE_SECTION;
            }
            else if (ch == '<') {
                LineType = LINETYPE.LINE_SUBSECTION;
            }
            else {
                LineType = LINETYPE.LINE_DATA;
            }

            int nColumnLength = 0;
            int nColumnStart = nFirst;
            // nColumnLength counts characters since the start of the current column, including
            // the separator just reached, so one is dropped when the column is taken. For example,
            // "ab\tc" adds "ab" when the tab at i = 2 gives nColumnLength = 3.
            for (int i = nFirst; i < nEnd; ++i) {
                ++nColumnLength;
                if (seperator == line[i]) {
                    Values.Add(line.Substring(nColumnStart, nColumnLength - 1));
                    nColumnStart = i + 1;
                    nColumnLength = 0;
                }
            }
            // The text after the last separator becomes the final column, so "a\tb\t" yields a, b
            // and an empty string. The whole-line branch covers a line with no separator and no
            // leading spaces.
            if (nColumnStart == 0 && line.Length == nLineLength)
                Values.Add(line);
            else
                Values.Add(line.Substring(nColumnStart, nColumnLength));

            // Only the first column of a section line is lowercased, and the brackets stay:
            // "[Wave]" becomes "[wave]".
            if (LineType == LINETYPE.LINE_SECTION || LineType == LINETYPE.LINE_SUBSECTION) {
                Values[0] = Values[0].ToLower();
            }
        }

        public enum LINETYPE
        {
            LINE_NONE = 0,
            LINE_COMMENT,
            LINE_SECTION,
            LINE_SUBSECTION,
            LINE_BLANK,
            LINE_DATA
        }
    }
}
