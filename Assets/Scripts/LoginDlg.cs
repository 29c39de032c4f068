using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using ObvaTec;
using SPPacket;

/// <summary>
/// Login dialog of the login scene: an id and a password, a register button and a login button.
/// Registering sends HTTP_REGIST_USER_REQ and then logs in with the same account; logging in sends
/// HTTP_LOGIN_USER_REQ. ReceivePacketProc hands the answers back (SetRegistUser, LoginSuccess,
/// LoginFailed, BlockedUser).
/// </summary>
public class LoginDlg : UIBaseDialog
{
	public InputField pkInputID;
	public InputField pkInputPassword;
	public Button pkRegistButton;
	public Button pkLoginButton;

	/// <summary>
	/// Account kinds of the login server; this dialog logs in with plain accounts.
	/// </summary>
	const int IDTYPE_NORMAL = 1;
	/// <summary>
	/// Platform code of this game agreed with the server.
	/// </summary>
	const int PLATFORM_CODE = 1001;

	private void Start()
	{
		SetDialog(eUIDialogID.UID_LOGIN_DLG);

		if (pkRegistButton != null)
		{
			pkRegistButton.onClick.AddListener(OnClickRegist);
		}
		if (pkLoginButton != null)
		{
			pkLoginButton.onClick.AddListener(OnClickLogin);
		}

		// A reconnect keeps the character (GameClient.Reconnection): the account is in already, so
		// the socket connects to the new channel without asking again.
		if (TSingleton<GkCharManager>.Instance.GetMyChar() != null)
		{
			TSingleton<GameProtocol>.Instance.SetSocketConnectInfo();
			LoginSuccess();
		}
	}

	#region button

	public void OnClickRegist()
	{
		string szID, szPassword;
		if (!GetAccount(out szID, out szPassword))
			return;

		HTTP_REGIST_USER_REQ kPacket = new HTTP_REGIST_USER_REQ();
		kPacket.platform = PLATFORM_CODE;
		kPacket.idtype = IDTYPE_NORMAL;
		kPacket.id = szID;
		kPacket.pw = MakePasswordHash(szPassword);
		kPacket.country = GkSystemInformation.szLanguage;
		kPacket.name = szID;
		kPacket.deviceid = SystemInfo.deviceUniqueIdentifier;
		kPacket.devicetype = SystemInfo.deviceType.ToString();
		kPacket.modelname = SystemInfo.deviceModel;
		kPacket.osver = SystemInfo.operatingSystem;
		kPacket.location = System.TimeZoneInfo.Local.Id;

		TSingleton<GameProtocol>.Instance.SendPacket(PID.eHTTP_PacketID.HTTP_REGIST_USER_REQ, kPacket);
	}

	public void OnClickLogin()
	{
		string szID, szPassword;
		if (!GetAccount(out szID, out szPassword))
			return;

		SendLogin(szID, szPassword);
	}

	#endregion

	#region answers

	/// <summary>
	/// The register answer, whatever it was: the account is there now (made, or made before),
	/// so the login follows with the same id and password; a wrong password fails there.
	/// </summary>
	public void SetRegistUser()
	{
		string szID, szPassword;
		if (!GetAccount(out szID, out szPassword))
			return;

		SendLogin(szID, szPassword);
	}

	/// <summary>
	/// The account is in; the socket connects and the character is loaded next, so the dialog
	/// steps aside.
	/// </summary>
	public void LoginSuccess()
	{
		SetShow(false);
	}

	public void LoginFailed()
	{
		string szText = TSingleton<GkTextManager>.Instance.GetTextFromUI("loginfail");
		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szText);
	}

	/// <summary>
	/// The account is blocked: the text tells for how long (restTime in seconds) and the kind of
	/// block.
	/// </summary>
	public void BlockedUser(int restTime, long blockType)
	{
		string szText = string.Format("{0}\r\n{1} (Type {2})",
			TSingleton<GkTextManager>.Instance.GetTextFromUI("blockuser"),
			SPUtil.GetTimeStringForDate(restTime), blockType);
		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(szText);
	}

	#endregion

	#region inner

	private void SendLogin(string szID, string szPassword)
	{
		HTTP_LOGIN_USER_REQ kPacket = new HTTP_LOGIN_USER_REQ();
		kPacket.patchver = TSingleton<GkSystemInformation>.Instance.GetLastPatchedVersion();
		kPacket.idtype = IDTYPE_NORMAL;
		kPacket.id = szID;
		kPacket.pw = MakePasswordHash(szPassword);
		kPacket.deviceid = SystemInfo.deviceUniqueIdentifier;
		kPacket.appver = GkSystemInformation.szAppVersion;

		TSingleton<GameProtocol>.Instance.SendPacket(PID.eHTTP_PacketID.HTTP_LOGIN_USER_REQ, kPacket);
	}

	/// <summary>
	/// Both fields must be filled; nothing is sent otherwise.
	/// </summary>
	private bool GetAccount(out string szID, out string szPassword)
	{
		szID = (pkInputID != null) ? pkInputID.text.Trim() : string.Empty;
		szPassword = (pkInputPassword != null) ? pkInputPassword.text : string.Empty;

		return szID.Length > 0 && szPassword.Length > 0;
	}

	/// <summary>
	/// The request carries the password as its md5, in lowercase hex.
	/// </summary>
	private static string MakePasswordHash(string szPassword)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(szPassword));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	#endregion
}
