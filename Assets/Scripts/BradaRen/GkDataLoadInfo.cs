/*
 * Holds one data table plus a flag recording whether its load finished; parsing goes to the table
 * and returns false while no table is set.
 */
namespace BradaRen
{
	public class GkDataLoadInfo
	{
		GkBaseTable kDataTable;
		/// <summary>
		/// Set only by SetLoadDone, and nothing here clears it after construction.
		/// </summary>
		bool bLoadDone;

		public GkDataLoadInfo()
		{
			Init();
		}

		void Init()
		{
			kDataTable = null;
			bLoadDone = false;
		}

		public string GetPath()
		{
			return kDataTable.GetPath();
		}

		public void SetDataTable(GkBaseTable pkDataTable)
		{
			kDataTable = pkDataTable;
		}

		public bool ParseDataTable(GkDataPaser row)
		{
			if(kDataTable == null)
			{
				return false;
			}
			return kDataTable.ParseData(row);
		}

		public void SetLoadDone()
		{
			bLoadDone = true;
		}

		public bool IsLoadDone()
		{
			return bLoadDone;
		}
	}

}
