/*
 * Holds one patch file's record as public fields: its path, patch version, size and MD5 string. A
 * new instance starts with empty strings and zeros until one of the two SetData overloads fills
 * it.
 */
namespace RalviLia
{
    public class GkPatchFileInfo
    {
        public string                       szFilePath;
        public int                          nPatchVer;
        public int                          nFileSize;
        public string                       szMD5;

        public GkPatchFileInfo()
        {
            szFilePath                      = string.Empty;
            nPatchVer                       = 0;
            nFileSize                       = 0;
            szMD5                           = string.Empty;
        }

        public void SetData(string filepath, int patchver, int filesize, string md5)
        {
            szFilePath                      = filepath;
            nPatchVer                       = patchver;
            nFileSize                       = filesize;
            szMD5                           = md5;
        }

        /// <summary>
        /// Copies all four fields from another record, so the two instances hold the same strings
        /// and numbers afterwards. A null argument throws NullReferenceException.
        /// </summary>
        public void SetData(GkPatchFileInfo pkinfo)
        {
            szFilePath                      = pkinfo.szFilePath;
            nPatchVer                       = pkinfo.nPatchVer;
            nFileSize                       = pkinfo.nFileSize;
            szMD5                           = pkinfo.szMD5;
        }

    }
}
