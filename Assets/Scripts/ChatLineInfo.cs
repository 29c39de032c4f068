/*
 * Stores one chat line's mode, header and message and maps the mode to a display color and a
 * bracketed label; modes 1 and 2 share both.
 */
using UnityEngine;
using ObvaTec;

public class ChatLineInfo {

	public int nChatMode; //system: 0 notice: 1,2 help: 3 getitem: 4 gm: 5
	public string szChatHeader;
	public string szChatMessage; //실제 남기는 메시지

	public ChatLineInfo(){
		Init();
	}
	
	public void Init(){
		nChatMode = 0;
		szChatHeader = string.Empty;
		szChatMessage = string.Empty;
	}
	
	public void SetLineInfo(int chatmode, string chatheader, string chatmsg){
		nChatMode = chatmode;
		szChatHeader = chatheader;
		szChatMessage = chatmsg;
	}
	
	public Color GetModeColor(){
		switch (nChatMode)
		{
		case 0:
			return SPUtil.GetColorFromName("halfred");
		case 1:
		case 2:
			return SPUtil.GetColorFromName("halfblue");
        case 3:
            return SPUtil.GetColorFromName("halfmagenta");
        case 4:
            return SPUtil.GetColorFromName("halfgreen");
		case 5:
            return SPUtil.GetColorFromName("halfyellow");
		}
		
		// Modes outside 0 to 5 are drawn in white.
		return Color.white;
	}
	
	string GetModeName(){
		switch (nChatMode)
		{
		case 0:
			return "System";
		case 1:
		case 2:
			return "Notice";
		case 3:
			return "Help";
		case 4:
            return "GetItem";
		case 5:
			return "GM";
		}
		
		// Only modes outside 0 to 5 show the stored header as their label.
		return szChatHeader;
	}
	
	public string GetLineText(int limitnum){
		string showchatmsg = szChatMessage;
		
		
		// A message as long as the limit or longer keeps limitnum-1 characters plus "...", so a
		// limit of 10 on 12 characters gives 9 characters plus "...".
		if(showchatmsg.Length >= limitnum){
			showchatmsg = showchatmsg.Substring(0, limitnum-1) + "...";
		}
		
		return string.Format("[{0}] : {1}", GetModeName(), showchatmsg );
	}
}
