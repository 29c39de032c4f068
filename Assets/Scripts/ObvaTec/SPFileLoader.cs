/*
 * Reads and writes text files through one in-memory buffer. LoadFileInfoByText appends each
 * trimmed line of a file, ending it with CRLF, which is the separator SPTextParser splits on.
 * GetFileData and SetFileData read or replace the buffer, and SaveFileInfoByText writes it out,
 * while SaveAppendDataByText writes its own argument. Every file call reports failure through an
 * eERRORFILE value instead of throwing.
 */
using UnityEngine;
using System.IO;
using System.Text;

namespace ObvaTec
{
    public class SPFileLoader : System.IDisposable
    {
        int nLimitFileSize;
        StringBuilder sbFileData;

        public SPFileLoader(int pSize)
        {
            nLimitFileSize = pSize;

            // The size is used only as the StringBuilder's initial capacity; it does not cap how
            // much text the buffer can hold.
            if (nLimitFileSize == 0)
            {
                nLimitFileSize = 256;
            }

            sbFileData = new StringBuilder(nLimitFileSize);
        }

        public void Dispose()
        {
            _clear();
        }

        void _clear()
        {
            // After Dispose the buffer is null, so later calls that use it fail; loads and saves
            // catch this and return ERR_ETCERROR.
            sbFileData = null;
        }

        public eERRORFILE LoadFileInfoByText(string filepath, string filename)
        {
            try
            {
                if (Directory.Exists(filepath) == false)
                {
                    return eERRORFILE.ERR_DIRECTORY;
                }

                string fullFilePath = Path.Combine(filepath, filename);
                if (File.Exists(fullFilePath) == false)
                {
                    return eERRORFILE.ERR_FILENOTFOUND;
                }

                // FileShare.ReadWrite lets the file be read while another writer still has it
                // open. Encoding.Default is used unless a byte order mark says otherwise.
                using(FileStream file = new FileStream(fullFilePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(file, System.Text.Encoding.Default, true))
                {
                    string data = string.Empty;
                    while ((data = reader.ReadLine()) != null)
                    {
                        // Lines are appended without clearing the buffer first, so two loads in a
                        // row join both files. Leading and trailing spaces are lost and every
                        // line, the last included, ends in CRLF.
                        sbFileData.Append(data.Trim());
                        sbFileData.Append("\r\n");
                    }

                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (System.Exception e)
            {
                // Any IO or access error is logged and mapped to ERR_ETCERROR, so callers cannot
                // tell which one it was.
                Debug.LogWarning(e);
                return eERRORFILE.ERR_ETCERROR;
            }

            return eERRORFILE.SUCCESS;
        }

        public string GetFileData()
        {
            return sbFileData.ToString();
        }

        public void SetFileData(string filedata)
        {
            int nCurLength = sbFileData.Length;
            // Empties the buffer and then refills it, so the given text replaces what was there.
            sbFileData.Remove(0, nCurLength);
            sbFileData.Append(filedata);
        }

        public eERRORFILE SaveFileInfoByText(string filepath, string filename)
        {
            try
            {
                if (Directory.Exists(filepath) == false)
                {
                    Directory.CreateDirectory(filepath);
                }
                string fullFilePath = Path.Combine(filepath, filename);
                // The false flag overwrites any existing file with the buffer content.
                var streamWriter = new StreamWriter(fullFilePath, false);
                streamWriter.Write(sbFileData.ToString());
                streamWriter.Close();
                streamWriter.Dispose();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e);
                return eERRORFILE.ERR_ETCERROR;
            }

            return eERRORFILE.SUCCESS;
        }

        public eERRORFILE SaveAppendDataByText(string filepath, string filename, string filedata)
        {
            try
            {
                if (Directory.Exists(filepath) == false)
                {
                    Directory.CreateDirectory(filepath);
                }
                string fullFilePath = Path.Combine(filepath, filename);
                // Appends the passed text, not the buffer, to the end of the file, creating the
                // file when it does not exist.
                var streamWriter = new StreamWriter(fullFilePath, true);
                streamWriter.Write(filedata);
                streamWriter.Close();
                streamWriter.Dispose();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e);
                return eERRORFILE.ERR_ETCERROR;
            }

            return eERRORFILE.SUCCESS;
        }

    };

}
