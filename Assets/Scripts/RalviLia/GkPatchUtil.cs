using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace RalviLia
{
    /// <summary>
    /// File helpers of the patch download: folders, checksums, version zips.
    /// </summary>
    public static class GkPatchUtil
    {
        // Makes the folder that the file at this path goes into.
        public static void MakeDirectory(string szDestPath)
        {
            string szDir = Path.GetDirectoryName(szDestPath);
            if (!string.IsNullOrEmpty(szDir) && !Directory.Exists(szDir))
            {
                Directory.CreateDirectory(szDir);
            }
        }

        /// <summary>
        /// True when the file's MD5, as 32 hex digits, equals szMD5 (either case). An empty szMD5
        /// is not checked (the version zips come without one); a missing file is never equal.
        /// </summary>
        public static bool CheckMD5(string szMD5, string szFilePath)
        {
            if (string.IsNullOrEmpty(szMD5))
                return true;

            if (!File.Exists(szFilePath))
                return false;

            byte[] hash;
            using (FileStream fs = new FileStream(szFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(fs);
            }

            StringBuilder sb = new StringBuilder(32);
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return string.Equals(sb.ToString(), szMD5.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unpacks a .zip into the folder of szDestPath, overwriting what is there. Every
        /// downloaded file passes through here, so a file that is not a zip is left as it is.
        /// </summary>
        public static bool UnZipFile(string szZipPath, string szDestPath)
        {
            if (!Path.GetExtension(szZipPath).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                return true;

            try
            {
                string szDir = Path.GetDirectoryName(szDestPath);
                ZipFile.ExtractToDirectory(szZipPath, szDir, true);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("UnZipFile Error : " + ex.Message);
                return false;
            }
            return true;
        }

        public static void DeleteFile(string szDestPath)
        {
            if (File.Exists(szDestPath))
            {
                File.Delete(szDestPath);
            }
        }
    }
}
