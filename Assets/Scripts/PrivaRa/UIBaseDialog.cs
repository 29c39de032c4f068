/*
 * Base component for dialogs. It registers a dialog with the UI manager under an ID, shows and
 * hides it, and plays a scale animation. The animation runs on a step counter that SetShow sets
 * and Update advances each frame. Showing can also raise a screen mask, play an open sound and
 * bring the dialog in front of its siblings. Subclasses call SetDialog first so the ID used by the
 * mask and close handling is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaRa
{
	public class UIBaseDialog : MonoBehaviour
	{
		private eUIDialogID m_eUID;
		private bool bShowDialog;
		private Button pkCloneCloseButton;
		
		private bool bChangeOrder;
		private bool bNeedBackground;

		/// <summary>
		/// Starts unregistered (UID_INIT), hidden, with no close button, no reordering and no
		/// background mask.
		/// </summary>
		public UIBaseDialog()
		{
			m_eUID = eUIDialogID.UID_INIT;
			bShowDialog = false;
			pkCloneCloseButton = null;

			bChangeOrder = false;
			bNeedBackground = false;
		}

		private void SetUID( eUIDialogID uid )
		{
			m_eUID = uid;
		}

        public eUIDialogID GetUID()
		{
			return m_eUID;
		}

		/// <summary>
		/// Unlike the two-argument overload, this also marks the dialog as shown and turns on
		/// bring-to-front for every SetShow.
		/// </summary>
		protected void SetDialog( eUIDialogID uid )
		{
			SetUID(uid);
			TSingleton<GkUIManager>.Instance.AddDialog( uid, this, false );
			bShowDialog = true;
			bChangeOrder = true;
		}

		protected void SetDialog( eUIDialogID uid, bool bRemoveOption )
		{
			SetUID(uid);
			TSingleton<GkUIManager>.Instance.AddDialog( uid, this, bRemoveOption);
		}

		protected void SetChangeOrder(bool bOrder)
		{
			bChangeOrder = bOrder;
		}

		protected void SetNeedBackground(bool bNeed)
		{
			bNeedBackground = bNeed;
		}
        
		protected void SetZeroDepth()
		{
			transform.SetAsFirstSibling();
		}

		public void SetLastDepth()
		{
			transform.SetAsLastSibling();
		}

		/// <summary>
		/// Animation step: 10 means never shown, -1 means animation off and 0 means at rest. Step 1
		/// grows past full size, step 2 settles back to 1 and step 3 shrinks before hiding.
		/// </summary>
		private int		nShowAniStep = 10;
		public void	SetShowAni( bool bPlay )
		{
			if(bPlay == false)
				nShowAniStep = -1;
			else
				nShowAniStep = 1;
		}

		public bool IsStableShowAni()
		{
			if (nShowAniStep == 0)
				return true;

			return false;
		}

		public void SetShow( bool bShow )
		{ 
			bShowDialog = bShow;
            if (bShow)
			{
				gameObject.SetActive( bShowDialog );
				
				if( bNeedBackground )
					TSingleton<GkUIManager>.Instance.ShowScreenMask( true , m_eUID );
						
				if( TSingleton<GameClient>.Instance.IsEventOnUI() == true )
					TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_OPEN" );
				
				// Only a first show starts step 1 here. After a shrink-out, step 3 has already
				// left the counter at 1, and Update does not run while the object is inactive, so
				// growth resumes from scale 0.3.
				if(nShowAniStep == 10)
					nShowAniStep = 1;
			}
			else
			{
				// With animation on, a dialog that has been shown shrinks first and Update
				// deactivates it. A dialog never shown skips the shrink but is still set to 0.3 so
				// its first show grows from there.
				if(nShowAniStep >= 0)
				{
					if(nShowAniStep < 10)
					{
						nShowAniStep = 3;
					}
					else
					{
						transform.localScale = Vector3.one * 0.3f;
						
						gameObject.SetActive( bShowDialog );
					}
				}
				else
				{
					gameObject.SetActive( bShowDialog );
				}
			}
            
            // The last sibling is drawn over the other children of the same parent.
            if ( bChangeOrder )
				SetLastDepth();
        }

		public bool IsShow()
		{
			return bShowDialog;
		}		
		
		protected virtual void Update()
		{
			if(nShowAniStep > 0)
			{
				switch(nShowAniStep)
				{
				// Example: from scale 1.0 with deltaTime 0.016, the factor is 0.192, giving
				// 1.0192. Once the scale passes 1.04, step 2 pulls it toward 0.9 and clamps it at
				// exactly 1.0.
				case 1:
				{
					float fZoom = transform.localScale.x;
					
					fZoom = Mathf.Lerp(fZoom, 1.1f, Time.deltaTime * 12.0f);
					if (fZoom > 1.04f)
						nShowAniStep = 2;
					
					transform.localScale = Vector3.one * fZoom;
				}
					break;
					
				case 2:
				{
					float fZoom = transform.localScale.x;
					
					fZoom = Mathf.Lerp (fZoom, 0.9f, Time.deltaTime * 6.0f);
					if (fZoom <= 1.0f) {
						fZoom = 1.0f;
						nShowAniStep = 0;
					}					
					transform.localScale = Vector3.one * fZoom;
				}
					break;
					
				// The target of 0.2 lies below the 0.3 cutoff, so the Lerp reaches the cutoff; the
				// dialog is then deactivated with the step primed for the next show.
				case 3:
				{
					float fZoom = transform.localScale.x;
					
					fZoom = Mathf.Lerp(fZoom, 0.2f, Time.deltaTime * 15.0f);
					if (fZoom <= 0.3f) {
						fZoom = 0.3f;
						nShowAniStep = 1;

						gameObject.SetActive( bShowDialog );
					}					
					transform.localScale = Vector3.one * fZoom;
				}
					break;
				
				default:
					break;
				}
			}
		}

		protected void AddCloseButton()
		{
			// This keeps a second call from adding another button and listener.
			if( pkCloneCloseButton != null )
				return;

			pkCloneCloseButton = TSingleton<GkUIManager>.Instance.CreateCloseButton( this );
			if( pkCloneCloseButton != null )
				pkCloneCloseButton.onClick.AddListener( onClickCloseDialog );
		}

		protected virtual void onClickCloseDialog()
		{
			SetShow(false);
			
			// For these dialogs, closing also unloads unused assets and forces garbage collection.
			switch(m_eUID)
			{
			case eUIDialogID.UID_MONSTERINFO_DLG:
			case eUIDialogID.UID_SKILLINFO_DLG:
			case eUIDialogID.UID_MAPCLEAR_DLG:
			case eUIDialogID.UID_INVENTORY_DLG:
			case eUIDialogID.UID_ITEMSHOP_DLG:
			case eUIDialogID.UID_WEAPONSHOP_DLG:
			case eUIDialogID.UID_CASHSHOP_DLG:
			case eUIDialogID.UID_FRIENDINFO_DLG:
			case eUIDialogID.UID_POSTAL_DLG:
			case eUIDialogID.UID_ITEMTRADE_DLG:
			case eUIDialogID.UID_VSRANKING_DLG:
			case eUIDialogID.UID_MYRANKING_DLG:
			case eUIDialogID.UID_PVPINFO_DLG:
			case eUIDialogID.UID_CHATMAIN_DLG:
			case eUIDialogID.UID_NATIONAL_DLG:
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				System.GC.Collect();
				break;
			default:
				break;
			}

			TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_CLOSE" );
		}
	}
}
