/*
 * Shows a message and hands button presses to a callback supplied by the caller. SetMessage stores
 * the text, an event code for OK and one for Cancel, the callback and a string parameter, then
 * shows the dialog. OnOK and OnCancel pass the dialog's game object, the matching event code and
 * that parameter to the callback. The shorter overload uses UIBTNEVENT_OK for OK and
 * UIBTNEVENT_CLOSE for Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

public class MessageBoxDlg : UIBaseDialog
{
	public Text pkMessageText;
	public Button pkMessageOK;			// OK버튼(Off를 위해)
	public Button pkMessageCancel;		// Cancel버튼
	public Button pkCloseButton;		// 닫기 버튼

	private eUIButtonEvent eReturnOKEvent;
	private eUIButtonEvent eReturnCancelEvent;
	private ButtonActionEvent deActionButton;	//버튼 이벤트
	private string szParam = string.Empty;

	#region system

	private void Start()
	{
		SetDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

		if (null != pkCloseButton)
		{
			pkCloseButton.onClick.AddListener(onClickCloseDialog);
		}

		SetNeedBackground(true);
		SetShow(false);
	}
	#endregion

	#region public func

	/// <summary>
	/// 메세지 설정
	/// </summary>
	/// <param name="msg">메세지</param>
	/// <param name="onBtnFunc">버튼 이벤트 함수</param>
	/// <param name="param">문자열 파라메터</param>
	public void SetMessage(string msg, ButtonActionEvent onBtnFunc, string param)
	{
		SetMessage(msg, eUIButtonEvent.UIBTNEVENT_OK, eUIButtonEvent.UIBTNEVENT_CLOSE, onBtnFunc, param);
	}

	public void SetMessage(string msg, eUIButtonEvent eOKEvent, eUIButtonEvent eCancelEvent, ButtonActionEvent onBtnFunc, string param)
	{
		if (null != pkMessageText)
		{
			pkMessageText.text = msg;
		}
		eReturnOKEvent = eOKEvent;
		eReturnCancelEvent = eCancelEvent;

		deActionButton = onBtnFunc;
		szParam = param;

		SetShow(true);
	}

	/// <summary>
	/// Does not hide the dialog itself, and does nothing when no callback was set.
	/// </summary>
	public void OnOK()
	{
		if (null != deActionButton)
		{
			deActionButton(gameObject, eReturnOKEvent, szParam);
		}
	}

	public void OnCancel()
	{
		if (null != deActionButton)
		{
			deActionButton(gameObject, eReturnCancelEvent, szParam);
		}
	}
	#endregion
}
