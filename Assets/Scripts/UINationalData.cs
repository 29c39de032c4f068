/*
 * Shows one country's flag and name and, on click, passes the stored country record to the
 * national dialog so it can change the country code.
 */
using PrivaRa;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 국가 정보
/// </summary>
public class UINationalData : MonoBehaviour
{
    public Image pkCountryFlag;     // 국가 국기
    public Text pkCountryName;      // 국가 이름

    private NATIONAL_INFO pkNationalInfo;

    public UINationalData()
    {
        pkNationalInfo = null;
    }

    public void SetNationalData(NATIONAL_INFO nationalinfo)
    {
        if (nationalinfo == null)
            return;

        // 국기 아이콘
        string szIconName = string.Format("NationalFlag_{0}", nationalinfo.NATIONALINDEX - 1);
        // The sprite name uses NATIONALINDEX minus one, so index 3 loads "NationalFlag_2".
        pkCountryFlag.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(szIconName);

        // 국가명
        pkCountryName.text = nationalinfo.COUNTRYNAME;
        // Stored only after a non-null record is applied; until then the click passes null.
        pkNationalInfo = nationalinfo;
    }

    // 국가 선택
    public void OnClickSelectCountry()
    {
        NationalDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog<NationalDlg>(eUIDialogID.UID_NATIONAL_DLG);
        if (pkDlg != null)
        {
            // The whole record is handed over, not just the index.
            pkDlg.ChangeCountryCode(pkNationalInfo);
        }
    }
}
