using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using SPSound;
using TelviNex;

/// <summary>
/// Game options opened from the main menu, kept in PlayerPrefs under the keys the game reads:
/// GOpBGMSound and GOpSFXSound (1 = off, checked by GkSoundManager before it makes a sound),
/// GOpInvFriend (1 = friend invitations are refused) and GOpLanguage (an eLANGUAGE_TYPE, read
/// when the texts are loaded at the system check, so a new language shows from the next start).
/// </summary>
public class GameSettingsDlg : UIBaseDialog
{
	public Toggle pkBGMSound;
	public Toggle pkSFXSound;
	public Toggle pkInviteFriend;
	public Text pkLanguageText;

	/// <summary>
	/// Set while the toggles are filled from the saved options, so filling them saves nothing.
	/// </summary>
	private bool bRefreshing = false;

	private void Start()
	{
		SetDialog(eUIDialogID.UID_GAMESETTINGS_DLG);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		if (pkBGMSound != null)
		{
			pkBGMSound.onValueChanged.AddListener(OnChangeBGMSound);
		}
		if (pkSFXSound != null)
		{
			pkSFXSound.onValueChanged.AddListener(OnChangeSFXSound);
		}
		if (pkInviteFriend != null)
		{
			pkInviteFriend.onValueChanged.AddListener(OnChangeInviteFriend);
		}
		AddCloseButton();

		SetShow(false);
	}

	/// <summary>
	/// Shows the options as saved; a toggle is on when the thing it stands for is allowed.
	/// </summary>
	public void ShowSettings()
	{
		bRefreshing = true;
		if (pkBGMSound != null)
		{
			pkBGMSound.isOn = PlayerPrefs.GetInt("GOpBGMSound") == 0;
		}
		if (pkSFXSound != null)
		{
			pkSFXSound.isOn = PlayerPrefs.GetInt("GOpSFXSound") == 0;
		}
		if (pkInviteFriend != null)
		{
			pkInviteFriend.isOn = PlayerPrefs.GetInt("GOpInvFriend") == 0;
		}
		bRefreshing = false;

		ShowLanguage(PlayerPrefs.GetInt("GOpLanguage", 0));

		SetShow(true);
	}

	/// <summary>
	/// Background music, ambient and environment sounds. Sounds already playing fall silent or
	/// come back at once; new ones follow the saved option.
	/// </summary>
	public void OnChangeBGMSound(bool bOn)
	{
		if (bRefreshing)
			return;

		PlayerPrefs.SetInt("GOpBGMSound", bOn ? 0 : 1);
		ApplyVolume(eAudioType.BGM, bOn);
		ApplyVolume(eAudioType.AMBIENT, bOn);
		ApplyVolume(eAudioType.ENVIRONMENT, bOn);
	}

	/// <summary>
	/// Effects, UI sounds, voices and system sounds.
	/// </summary>
	public void OnChangeSFXSound(bool bOn)
	{
		if (bRefreshing)
			return;

		PlayerPrefs.SetInt("GOpSFXSound", bOn ? 0 : 1);
		ApplyVolume(eAudioType.SFX, bOn);
		ApplyVolume(eAudioType.UI, bOn);
		ApplyVolume(eAudioType.VOICE, bOn);
		ApplyVolume(eAudioType.SYSTEM, bOn);
	}

	public void OnChangeInviteFriend(bool bOn)
	{
		if (bRefreshing)
			return;

		PlayerPrefs.SetInt("GOpInvFriend", bOn ? 0 : 1);
	}

	/// <summary>
	/// Saves the language (an eLANGUAGE_TYPE value). The texts in use stay until they are
	/// loaded again, so the player is told that it takes a restart.
	/// </summary>
	public void ChangeLanguage(int lang)
	{
		if (PlayerPrefs.GetInt("GOpLanguage", 0) == lang)
			return;

		PlayerPrefs.SetInt("GOpLanguage", lang);
		TSingleton<GameClient>.Instance.SetNeedChangeLanguage(true);
		ShowLanguage(lang);

		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(TSingleton<GkTextManager>.Instance.GetTextFromUI("inforestart"));
	}

	private void ShowLanguage(int lang)
	{
		if (pkLanguageText != null)
		{
			pkLanguageText.text = ((eLANGUAGE_TYPE)lang).ToString();
		}
	}

	private void ApplyVolume(eAudioType eType, bool bOn)
	{
		TSingleton<GkSoundManager>.Instance.SetVolumeByAudioType(eType, bOn ? GkAudioBase.GetVolumeAudio(eType) : 0.0f);
	}
}
