/*
 * Queues data tables for loading, then drains the queue in one pass, passing each entry with the
 * shared key and IV to the loader and counting entries whose load-done flag is set. AddLoadInfo
 * registers tables and counts them, LoadGameData runs afterward, and IsFailedLoad compares the two
 * counts. Dispose resets the queue and counters.
 */
using System;
using System.Collections.Generic;

namespace BradaRen
{
	public class GkDataLoadManager : IDisposable
	{
		LinkedList<GkDataLoadInfo> m_kDataLoadList;
		private GkDataLoader m_kDataLoader;

		private int nGameDataCount;
		private int nLoadedDataCount;
		private byte[] KEY;
		private byte[] IV;
		private string szOriginalkey = "00000000000000000000000000000000";
		private string szOriginaliv = "0000000000000000";

		public GkDataLoadManager()
		{
			m_kDataLoadList = new LinkedList<GkDataLoadInfo>();
			m_kDataLoader = new GkDataLoader();
			Init();
		}

		private void Init()
		{
			m_kDataLoadList.Clear();
			m_kDataLoader.Init();
			nGameDataCount = 0;
			nLoadedDataCount = 0;
			MakeEncryptKey();
		}

		public void Dispose()
		{
			Init();
		}

		private void MakeEncryptKey()
		{
			KEY = StringToByteArray(szOriginalkey);
			IV = StringToByteArray(szOriginaliv);
		}
		/// <summary>
		/// Reads two hex characters per byte, so "0a1b" gives {0x0a, 0x1b}; an odd-length string
		/// makes the last Substring throw.
		/// </summary>
		private static byte[] StringToByteArray(string hex)
		{
			int hexLength = hex.Length;
			byte[] result = new byte[hexLength / 2];

			for(int i = 0; i < hexLength; i += 2)
			{
				result[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}

			return result;
		}

		public void AddLoadInfo<T>() where T : GkBaseTable, new()
		{
			GkDataLoadInfo kNewDataLoadInfo = new GkDataLoadInfo();

			T kNewDataTable = new T();
			kNewDataLoadInfo.SetDataTable(kNewDataTable);

			AddLoadData(kNewDataLoadInfo);
			// Loading does not lower this count, so IsFailedLoad compares against the full
			// registered total.
			nGameDataCount += 1;
		}

		public void AddLoadInfo<T>(GkTextManager.eTextType eType, string filename) where T : GkBaseTable, new()
		{
			GkDataLoadInfo kNewDataLoadInfo = new GkDataLoadInfo();

			T kNewDataTable = new T();
			kNewDataTable.SetTextType(eType);
			kNewDataTable.SetPath(filename);
			kNewDataLoadInfo.SetDataTable(kNewDataTable);

			AddLoadData(kNewDataLoadInfo);
			nGameDataCount += 1;
		}

		void AddLoadData(GkDataLoadInfo pkNewData)
		{
			m_kDataLoadList.AddLast(pkNewData);
		}

		/// <summary>
		/// Always drops the head, so each entry leaves the queue after one attempt, loaded or not;
		/// returns null once the list is empty.
		/// </summary>
		LinkedListNode<GkDataLoadInfo> RefreshFirstData()
		{
			m_kDataLoadList.RemoveFirst();
			if (IsLoadCompleted())
			{
				return null;
			}
			return m_kDataLoadList.First;
		}

		public bool IsLoadCompleted()
		{
			if(m_kDataLoadList.Count > 0)
			{
				return false;
			}
			return true;
		}

		public void LoadGameData()
		{
			nLoadedDataCount = 0;
			LinkedListNode<GkDataLoadInfo> kCurDataLoadInfoNode = m_kDataLoadList.First;

			// The count is captured first because RefreshFirstData shrinks the list on every pass;
			// with two entries both passes run and the list ends empty.
			for(int i = 0, nCount = m_kDataLoadList.Count; i < nCount; i++)
			{
				GkDataLoadInfo kCurDataLoadInfo = kCurDataLoadInfoNode.Value;

				if(kCurDataLoadInfo == null)
				{
					break;
				}
				m_kDataLoader.LoadData(kCurDataLoadInfo, KEY, IV);
				
				if (kCurDataLoadInfo.IsLoadDone())
				{
					nLoadedDataCount += 1;
				}

				kCurDataLoadInfoNode = RefreshFirstData();
			}
		}

		public bool IsFailedLoad()
		{
			// With three registered and two loaded, 2 < 3, so the counts are logged and true is
			// returned.
			if(nLoadedDataCount >= nGameDataCount)
			{
				return false;
			}
			string szErrorMessage = string.Format("GameData Load Result DataCount={0}, LoadedCount={1}", nGameDataCount, nLoadedDataCount);
			GkPlatform.FileLog(szErrorMessage);
			return true;
		}
	}
}
