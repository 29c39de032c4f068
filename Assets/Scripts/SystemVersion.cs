/*
 * Runs the title screen's version label, maintenance and alert panel, language panel and server
 * picker. Start builds one ServerURLInfo slot and one click listener per server button, all
 * hidden. Once the stage is a stable StageSystemCheck, Update registers this object and starts its
 * log-clearing coroutine. That stage fills the list with SetServerList. A selection, by ID or by
 * button, then pushes the chosen domain to the patch manager and records the server ID.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Text;

/// <summary>
/// One server entry parsed from the server list text. The rates are percentages, and a rate above
/// 100 shows an event badge.
/// </summary>
public class ServerURLInfo
{
	public int nServerID = 0;
	public string szName = string.Empty;
	public string szServerDomain = string.Empty;

	public int nExpRate = 100;
	public int nGoldRate = 100;
}

public class SystemVersion : MonoBehaviour
{
	public Text AppVersion;
	public Image MaintenanceBG;
	public Text MaintenanceText;
	public GameObject LangSetArea;

	public GameObject ServerArea;
	public Button[] ServerList;
	public GameObject[] ServerEvent;
	public Text[] EventText;

	ServerURLInfo[] kServerURLInfo;
	int nServerCount = 0;
	int nMaxServerID = 0;
	int nSelectedServerID = 0;

	bool bSetStage = false;

	void Start()
	{
		TSingleton<PrivaRa.GkUIManager>.Instance.SetUICamera(this.gameObject);
		if (AppVersion != null)
		{
			AppVersion.text = "loading version..";
		}

		if (MaintenanceBG != null)
		{
			MaintenanceBG.gameObject.SetActive(false);
		}

		// 지원되지 않는 언어가 선택되어 있으면 숨기자
		int nLanguage = PlayerPrefs.GetInt("GOpLanguage", (int)Language.Template.Eng);
		// A stored language below the Eng value hides the language panel.
		if (nLanguage < (int)Language.Template.Eng)
		{
			HideLangSet();
		}

		kServerURLInfo = new ServerURLInfo[ServerList.Length];
		for (int i = 0; i < ServerList.Length; ++i)
		{
			// Copies i so each listener captures its own button index rather than the shared loop
			// variable.
			int nIndex = i;
			ServerList[i].onClick.AddListener(() => { OnClickSelectServer(nIndex); });
			ServerList[i].gameObject.SetActive(false);

			kServerURLInfo[i] = new ServerURLInfo();
		}
		ServerArea.SetActive(false);

		nServerCount = 0;
		nMaxServerID = 0;
		nSelectedServerID = 0;

		bSetStage = false;
	}

	void Update()
	{
		if(!bSetStage && TSingleton<StageManager>.Instance.IsStageStable())
		{
			StageSystemCheck system_check = TSingleton<StageManager>.Instance.GetProcStage() as StageSystemCheck;
			if (system_check != null)
			{
				system_check.SetSystemVersion(this);
				StartCoroutine(system_check._ClearFileLog());
				bSetStage = true;
			}
		}
	}

	public void SetAppInfo()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(string.Format("Version {0}",
					GkSystemInformation.szAppVersion));

		if(GkPlatform.IsEditor)
		{
			// 에디터에선 DEBUG 정보도 출력할 수 있게
			sb.AppendLine(string.Format("Language : {0}",
						GkSystemInformation.szLanguage));
			sb.AppendLine(string.Format("Data Version : {0}",
						TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion()));
		}
		AppVersion.text = sb.ToString();
	}

	public void ShowMaintenance(int needtime)
	{
		if (MaintenanceBG != null)
		{
			if(MaintenanceText != null && needtime > 0)
			{
				string szMaintance = MaintenanceText.text;
				// Appends to the text the panel already holds, so each call adds another line.
				// needtime is printed as the hour, so 9 reads as 9:00.
				szMaintance += string.Format("\r\nServer may be opened at {0}:00 (UTC).", needtime);
				MaintenanceText.text = szMaintance;
			}
			MaintenanceBG.gameObject.SetActive(true);
		}
	}

	public void ShowAlert(string alert)
	{
		if (MaintenanceText != null)
		{
			MaintenanceText.text = alert;
		}

		if (MaintenanceBG != null)
		{
			MaintenanceBG.gameObject.SetActive(true);
		}
	}

	public void HideAlert()
	{
		if (MaintenanceBG != null && MaintenanceBG.gameObject.activeInHierarchy)
		{
			MaintenanceBG.gameObject.SetActive(false);
		}
	}

	public void ChangeLanguage(int lang)
	{
		PlayerPrefs.SetInt("GOpLanguage", lang);
	}

	public void HideLangSet()
	{
		if (LangSetArea != null)
		{
			LangSetArea.SetActive(false);
		}
	}

	public bool IsShowLangSet()
	{
		if(LangSetArea == null)
		{
			// With no language panel assigned, the panel is reported as shown.
			return true;
		}
		return LangSetArea.activeInHierarchy;
	}

	public void SetServerList(string serverinfo)
	{
		if(serverinfo == null || serverinfo.Length <= 0)
		{
			return;
		}

		// Each entry is expected to hold a name, server ID, domain, EXP rate, gold rate and active
		// flag. Entries with fewer than six fields, or a flag other than 1, are skipped. int.Parse
		// throws on a non-numeric field.
		string[] serverList = serverinfo.Split(GAME.CharDefine.ServerInfoSeperator, System.StringSplitOptions.RemoveEmptyEntries);
		if (serverList.Length <= 0)
		{
			return;
		}

		nServerCount = 0;
		for (int i = 0; i < serverList.Length; ++i)
		{
			string[] row = serverList[i].Split(GAME.CharDefine.ServerDataSeperator, System.StringSplitOptions.RemoveEmptyEntries);
			if (row.Length < 6)
			{
				continue;
			}

			// 서버목록은 데이터가 활성화 되어 있어야만 등록한다
			if (int.Parse(row[5]) != 1)
			{
				continue;
			}

			// Active entries are packed into the first slots in order, so slot indexes differ from
			// list positions when entries are skipped. The number of active entries must not
			// exceed the button count.
			ServerURLInfo serverinfoElem = kServerURLInfo[nServerCount];
			serverinfoElem.szName = row[0];
			serverinfoElem.nServerID = int.Parse(row[1]);
			serverinfoElem.szServerDomain = row[2];
			serverinfoElem.nExpRate = int.Parse(row[3]);
			serverinfoElem.nGoldRate = int.Parse(row[4]);

			Text btnName = ServerList[nServerCount].GetComponentInChildren<Text>(true);
			if (btnName != null)
			{
				btnName.text = serverinfoElem.szName;
			}

			// E.g. EXP 150 with gold 100 shows the badge with both percentages; 100 with 100 hides
			// it.
			if (serverinfoElem.nExpRate > 100 || serverinfoElem.nGoldRate > 100)
			{
				string szEvent = string.Format("Battle EXP {0}%\r\nGold Reward {1}%", serverinfoElem.nExpRate, serverinfoElem.nGoldRate);
				EventText[nServerCount].text = szEvent;
				ServerEvent[nServerCount].gameObject.SetActive(true);
			}
			else
			{
				ServerEvent[nServerCount].gameObject.SetActive(false);
			}

			ServerList[nServerCount].gameObject.SetActive(true);
			nServerCount++;

			// nMaxServerID is not reset in this method, so it keeps the largest ID seen across
			// calls.
			if (nMaxServerID < serverinfoElem.nServerID)
			{
				nMaxServerID = serverinfoElem.nServerID;
			}
		}
	}

	public int GetMaxServerID()
	{
		return nMaxServerID;
	}

	public int GetSelectedServerID()
	{
		return nSelectedServerID;
	}

	/// <summary>
	/// Matches by server ID among registered entries; an unknown ID changes neither the domain nor
	/// the selection.
	/// </summary>
	public void SetServerID(int serverid)
	{
		for (int i = 0; i < nServerCount; ++i)
		{
			ServerURLInfo serverinfoElem = kServerURLInfo[i];
			if (serverinfoElem.nServerID != serverid)
			{
				continue;
			}

			// 서버 도메인 저장
			TSingleton<RalviLia.GkPatchManager>.Instance.SetServerIP(serverinfoElem.szServerDomain);
			nSelectedServerID = serverinfoElem.nServerID;
			break;
		}
	}

	public void ShowServerList()
	{
		for (int i = 0; i < nServerCount; ++i)
		{
			ServerList[i].gameObject.SetActive(true);
		}
		ServerArea.SetActive(true);
		LangSetArea.SetActive(false);
	}

	/// <summary>
	/// index is a button slot, not a server ID.
	/// </summary>
	public void OnClickSelectServer(int index)
	{
		if (index < 0 || index >= nServerCount)
		{
			return;
		}

		Debug.Log("Selected Server : " + kServerURLInfo[index].szName);
		TSingleton<RalviLia.GkPatchManager>.Instance.SetServerIP(kServerURLInfo[index].szServerDomain);
		// 실제 서버 접속 스테이지에서 이 정보를 체크할 수 있게 저장한다
		PlayerPrefs.SetString("LastServerName", kServerURLInfo[index].szName);
		nSelectedServerID = kServerURLInfo[index].nServerID;

		ServerArea.SetActive(false);
	}
}
