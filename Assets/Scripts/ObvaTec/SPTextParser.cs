/*
 * Reads key=value lines from one section of INI-like text, taken from a string, a file path or a
 * Unity Resources asset. Each load clears the earlier result, keeps only the text between the
 * section name and the next '[' and splits it into lines on CRLF. Keys and values are then read
 * back as strings or integers. Dispose only clears the parsed data, so the same parser can be used
 * again.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;


namespace ObvaTec
{
    public class SPTextParser : System.IDisposable
    {
        int nLimitSize;
        int nParseSize;
        Dictionary<string, string> kParseData;

        public SPTextParser(int pSize)
        {
            nLimitSize = pSize;

            // A size of 0 falls back to 256 entries per section.
            if (nLimitSize == 0)
            {
                nLimitSize = 256;
            }

            kParseData = new Dictionary<string, string>();
        }

        public void Dispose()
        {
            _clear();
        }

        void _clear()
        {
            kParseData.Clear();
            nParseSize = 0;
        }

        protected static string[] LineSeperators = new string[] { "\r\n" };

        void _addParseData(string lineData)
        {
            // Only the first two parts are kept, so "a=b=c" stores key "a" with value "b". Keys
            // and values are not trimmed, so "a = 1" stores key "a " and value " 1".
            string[] sKeyValue = lineData.Split(new char[1] { '=' });
            if (2 > sKeyValue.GetLength(0))
            {
                return;
            }
            // Dictionary.Add throws ArgumentException when a key appears twice in a section, and
            // nothing here catches it.
            kParseData.Add(sKeyValue[0], sKeyValue[1]);
            nParseSize++;
        }

        bool _parseData(string textData, string section)
        {
            _clear();

            textData = textData.Trim();

            //현재 섹션 위치를 구한다.
            int sec_pos = textData.IndexOf(section);

            // The first plain substring match wins, so a name that also occurs earlier inside
            // another name or value is found there.
            if (sec_pos >= 0)
            {
                sec_pos += section.Length;
            }
            else
            {
                return false;
            }

            //다음 섹션 위치를 구한다.
            int next_pos = textData.IndexOf("[", sec_pos);
            // Without a later '[', the section runs to the end of the text.
            if (next_pos > 0)
            {
                textData = textData.Substring(sec_pos, next_pos - sec_pos);
            }
            else
            {
                textData = textData.Substring(sec_pos);
            }

            //각 줄별로 분리
            string[] lineData = textData.Split(LineSeperators, StringSplitOptions.RemoveEmptyEntries);

            // Text must use CRLF line ends; with LF alone, a whole section stays one line and its
            // pairs merge.
            foreach (var line in lineData)
            {
                if (line.Length == 0)
                {
                    continue;
                }
                _addParseData(line);

                //최대 크기 이상은 파싱하지 않는다.
                if (nParseSize > nLimitSize)
                {
                    // The check comes after the add, so one entry beyond the limit is stored: with
                    // 256, parsing stops after 257.
                    break;
                }
            }

            // A section that is found but holds no key=value lines still counts as a failure.
            if (nParseSize == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 텍스트 정보를 파싱하여 설정한다.
        /// </summary>
        /// <param name="filedata">
        /// 파일 데이터</param>
        /// <param name="section">
        /// 데이터 설정에 사용할 섹션 명</param>
        /// <returns>
        /// 데이터 설정 성공/실패
        /// </returns>
        public bool SetParseDataFromString(string filedata, string section)
        {
            if (filedata == null || filedata.Length <= 0)
            {
                return false;
            }

            return _parseData(filedata, section);
        }

        /// <summary>
        /// 텍스트 정보(파일)를 파싱하여 설정한다.
        /// </summary>
        /// <param name="filepath">파일의 경로</param>
        /// <param name="section">데이터 설정에 사용할 섹션 명</param>
        /// <returns>
        /// 데이터 설정 성공/실패
        /// </returns>
        public bool SetParseData(string filepath, string section)
        {
            // A relative path is resolved against the process's current directory.
            if (!Path.IsPathRooted(filepath))
            {
                filepath = Path.GetFullPath(filepath);
            }

            if (!File.Exists(filepath))
            {
                // This goes to Console, not the Unity log.
                Console.WriteLine("{0} does not exist.", filepath);
                return false;
            }

            // The text is parsed as read, so line ends are not changed to CRLF here.
            string sData = File.ReadAllText(filepath);

            return _parseData(sData, section);
        }

        public bool SetParseDataFromResources(string filepath, string section)
        {
            // Resources.Load takes a path relative to a Resources folder without a file extension;
            // a missing asset or one that is not text gives null.
            TextAsset fileData = Resources.Load(filepath) as TextAsset;
            if(fileData == null)
            {
                return false;
            }

            return _parseData(fileData.text, section);
        }

        public string GetPropertyValue(string property)
        {
            // 검색된 데이터가 없다.
            if (!kParseData.ContainsKey(property))
            {
                // A missing key gives an empty string, the same as a key present with an empty
                // value.
                return string.Empty;
            }

            string str_Data = string.Empty;

            if (!kParseData.TryGetValue(property, out str_Data))
            {
                return string.Empty;
            }

            return str_Data;
        }

        public int GetValueToInt(string property)
        {
            string sValue = GetPropertyValue(property);
            if (sValue.Length == 0)
            {
                return 0;
            }

            // Non-numeric text throws FormatException, and values outside the Int32 range throw
            // OverflowException.
            return Int32.Parse(sValue);
        }
    }
}
