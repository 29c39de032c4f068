using System.IO;
using System.Text;
using UnityEngine;

namespace BradaRen
{
    /// <summary>
    /// Reads one game data table: the file at the load info's path, one GkDataPaser a line. Data
    /// lines go to the table through ParseDataTable; comment ("#", "//"), section and blank lines
    /// are skipped. The tables are plain tab-separated text: the KEY and IV handed in are kept
    /// as they are and nothing is decoded with them.
    /// </summary>
    public class GkDataLoader
    {
        public GkDataLoader()
        {
        }

        // The loader keeps no state between tables.
        public void Init()
        {
        }

        public void LoadData(GkDataLoadInfo kLoadInfo, byte[] KEY, byte[] IV)
        {
            string szPath = kLoadInfo.GetPath();

            // A missing table stays not done, so the load manager reports the failure.
            if (!File.Exists(szPath))
            {
                Debug.LogWarning("GameData file not found : " + szPath);
                return;
            }

            string[] szLines = File.ReadAllLines(szPath, Encoding.UTF8);
            for (int i = 0; i < szLines.Length; i++)
            {
                GkDataPaser row = new GkDataPaser();
                row.__parse_from(szLines[i]);

                if (row.LineType == GkDataPaser.LINETYPE.LINE_DATA)
                {
                    kLoadInfo.ParseDataTable(row);
                }
            }

            kLoadInfo.SetLoadDone();
        }
    }
}
