/*
 * Queues notice strings and shows them one at a time, normally for 3.6 seconds each.
 * SetMessageText adds to the queue and shows the dialog. Once the current notice has expired,
 * Update shows the next one, or hides the dialog when the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PrivaRa;

public class GeneralNoticeDlg : UIBaseDialog
{
	public Text pkNoticeText;

	Animator pkNoticeAnimator=null;
	List<string> kMessageList=null;

	float		fNoticeTimer=0f;
	float		fShowTime=3.6f;
	
	#region Initialize
	
	void Start()
	{
		SetDialog(eUIDialogID.UID_GENERALNOTICE_DLG);
		
		pkNoticeAnimator=this.gameObject.GetComponent<Animator>();
		kMessageList=new List<string>();
		
		SetShowAni(false);
		SetShow(false);
	}

	protected override void Update()
	{
		base.Update();
		
		if(!this.gameObject.activeInHierarchy) return;

		if(Time.time-fNoticeTimer<=fShowTime) return;
		if(kMessageList.Count>0)
		{
			ShowMessage();
		}
		else
		{
			kMessageList.Clear();
			SetShow(false);
		}
	}

	public void SetMessageText(string info)
	{
		kMessageList.Add(info);
		SetShow(true);

		// Skips the wait when three or more notices are pending, so a backlog drains faster than
		// one per 3.6 seconds.
		if(kMessageList.Count>2 || Time.time-fNoticeTimer>fShowTime)
		{
			ShowMessage();
		}
	}
	
	void ShowMessage()
	{
		if(kMessageList.Count>0)
		{
			if(pkNoticeText!=null) pkNoticeText.text=kMessageList[0];
			if(pkNoticeAnimator!=null) pkNoticeAnimator.Play("GeneralNotice_Show",-1,0f);
			fNoticeTimer=Time.time;
			
			kMessageList.RemoveAt(0);
		}
	}
	#endregion
}
