/*
 * Turns each decoded server reply or notification into client state changes. There is one static
 * Recv_ method per packet type and no fields of its own, so everything read or written lives in
 * the TSingleton managers and in PlayerPrefs. Several handlers form chains. The HTTP login stores
 * LastLoginKey and MemberID, and the socket-id and character-create replies send
 * SOCKET_LOAD_CHAR_REQ with them. The load-character reply then fills GameClient.CharID and
 * CharUnique, which the position, login, kill and ping handlers compare against to filter messages
 * by character. Other handlers send a rank, level-reward, postal-list, friend-skill or stage-rank
 * update request whose answer arrives in another method here.
 */
using System;
using System.Text;
using UnityEngine;
using PrivaRa;

namespace SPPacket
{
	/// <summary>
	/// Static handlers, one per server message. Each takes the parsed packet, updates the client
	/// singletons (characters, items, maps, battle), refreshes any dialog it finds, and may send a
	/// follow-up request. Nothing is returned. A handler exits early when the dialog or character
	/// it needs is absent.
	/// </summary>
	class ReceivePacketProc 
	{
		/// <summary>
		/// Every member is static, so an instance holds nothing and the handlers are called without
		/// one.
		/// </summary>
		public ReceivePacketProc()
		{
		}
        #region system package

        /// <summary>
        /// Stores the dungeon attribute and battle seed for whatever map is current. Then, only on
        /// a map carrying attribute 98304, it tells the player whether a boss is up and sets the
        /// boss state to match. The local character is required even off those maps; without it
        /// nothing at all is stored.
        /// </summary>
        public static void Recv_SOCKET_DUNGEON_RESULT(SOCKET_DUNGEON_RESULT packet)
        {
            GkCharUser kCharInfo = TSingleton<GkCharManager>.Instance.GetMyChar();
            // Returns before anything is stored, so a missing local character also drops the
            // result and the seed.
            if (kCharInfo == null)
                return;

            // Both values are stored before the map attribute check, so maps without attribute
            // 98304 still receive the result and the seed.
            TSingleton<GkCharManager>.Instance.SetDungeonATB(packet.result);
            TSingleton<GkBattleManager>.Instance.SetBattleSeed(packet.seed);

            // 레이드던전인 경우 결과를 표시하고 UI 사운드 플레이 
            if (TSingleton<GkMapManager>.Instance.IsCurrentMapATB(98304L))
            {
                // rtime > 0 means no boss is present, and rtime is the seconds until it spawns. 0
                // or less means a boss is already up.
                if (packet.rtime > 0)
                {
                    // The notice dialog is optional. When it is absent the message is skipped, but
                    // the boss regen flag below is still set.
                    NotifyResultDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_NOTIFYRESULT_DLG) as NotifyResultDlg;
                    if (dlg != null)
                    {
                        // Minutes are rounded down, but at least 1 is shown. Example: rtime 45
                        // shows 1, rtime 150 shows 2.
                        int minutes = Math.Max(1, packet.rtime / 60);
                        string msg = string.Empty;

                        // When map attribute 32768 is set, the local character's name is used and
                        // the boss cooldown timer is restarted. Otherwise the name comes from the
                        // packet.
                        if (TSingleton<GkMapManager>.Instance.IsCurrentMapATB(32768L) == true)
                        {
                            // The nobossmon template takes the name as {0} and the minute count as
                            // {1}; here {0} is the local character's name.
                            msg = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("nobossmon"), kCharInfo.GetCharName(), minutes);

                            // 보스 미출현으로 입장했을 경우 다음 보스 시간을 체크 
                            TSingleton<GkMapManager>.Instance.InitBossBattleCoolTime();
                        }
                        else
                        {
                            // Same template, filled with the name sent by the server instead of
                            // the local character's name.
                            msg = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("nobossmon"), packet.cname, minutes);
                        }
					
                        dlg.SetNotifyMessage(msg);
                    }

                    // Runs whether or not the dialog was found, so the battle manager always
                    // learns that the boss must respawn when rtime is positive.
                    TSingleton<GkBattleManager>.Instance.SetBossRegen(true);
                }
                else
                {
                    NotifyResultDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_NOTIFYRESULT_DLG) as NotifyResultDlg;
                    if (dlg != null)
                    {
                        // The yesbossmon text is used as it is, with no format arguments.
                        string msg = TSingleton<GkTextManager>.Instance.GetTextFromUI("yesbossmon");
                        dlg.SetNotifyMessage(msg);
                    }

					// 보스가 나와있는 상태에서 입장한 경우
                    GkMapBase pkMapBase = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
                    // If the current map info is missing, the message still shows but no boss
                    // monster is prepared.
                    if (pkMapBase != null)
                        pkMapBase.PrepareBossMonster();
				}

                // Plays in both the boss-present and the boss-absent case, but never on maps
                // without attribute 98304.
                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_TUTORIAL");
            }
        }

        #endregion system package

        #region skill package

        /// <summary>
        /// Applies a saved battle reward to the user character with the packet's char id. On
        /// failure only the skill dialog reset at the end runs. A level rise refills HP and MP,
        /// plays an effect, recalculates stats in battle and sends SOCKET_LEVELUP_ITEMGIVE_REQ,
        /// whose answer is handled by Recv_SOCKET_LEVELUP_ITEMGIVE_ACK.
        /// </summary>
        public static void Recv_SOCKET_BATTLEREWARD_SAVE_ACK(SOCKET_BATTLEREWARD_SAVE_ACK packet)
		{
			// Only result 0 touches the character; any other result skips straight to the dialog
			// reset.
			if( packet.result == 0 )
			{
				// The as-cast yields null for a character that is not a GkCharUser, which skips
				// the whole reward update.
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharID( packet.charid ) as GkCharUser ;
				if( kChar != null )
				{
					// The level is captured before SetRewardResult overwrites it, so that a
					// level-up can be detected.
					int charLevel = kChar.GetCharLevel() ;

					// Overwrites level, EXP, HP, MP and gold in one call; skill EXP follows from
					// the packet's skill string.
					kChar.SetRewardResult( packet.charlevel, packet.charexp, packet.charhp, packet.charmp, packet.goldcoin ) ;
					kChar.UpdateSkillExp( packet.skillinfo ) ;

                    // On level-up, HP and MP are refilled to the new maxima, battle stats are
                    // recalculated, and the level-reward request is sent.
                    if (packet.charlevel > charLevel )
					{
						// GetMaxHP and GetMaxMP are read after SetRewardResult has applied the new
						// values, so the refill uses whatever maxima those values produce.
						kChar.SetChangeHP( kChar.GetMaxHP() );
						kChar.SetChangeMP( kChar.GetMaxMP() ); 

						// Refreshes the character's name object after the new level is in place.
						kChar.UpdateCharNameObject() ;

						// The level-up effect spawns at the character's current position.
						TSingleton<GkEffectManager>.Instance.AddEffect( GAME.eEffectType.EFFECT_LEVELUP, kChar.GetCharPos() ) ;
						
						// The battle stat recalculation runs only when the current scene is a
						// battle scene.
						if( GkScene.IsBattleScene() == true )
							TSingleton<GkBattleManager>.Instance.ProcessCalcStat( false ) ;

                        // 자동 지급의 경우 레벨업 패킷 전송 
                        SOCKET_LEVELUP_ITEMGIVE_REQ sendpkt = new SOCKET_LEVELUP_ITEMGIVE_REQ();
                        // The level is read back from the character after the update, so the
                        // request carries the level just applied.
                        sendpkt.charlevel = kChar.GetCharLevel();
                        // Sent once per reply, even when several levels were gained at once.
                        // Example: level 9 to 12 sends a single request carrying 12.
                        TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_LEVELUP_ITEMGIVE_REQ, sendpkt);
                    }
				}
			}

			// The skill dialog resets whether or not the save succeeded.
			SkillInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg ;
			if( dlg != null )
			{
				dlg.ResetData() ;
			}
		}
		
		/// <summary>
		/// Applies the server-confirmed battle shortcut settings, the item-use value and the auto
		/// skill, to the user character in slot 1.
		/// </summary>
		public static void Recv_SOCKET_BATTLESHORTCUT_SET_ACK( SOCKET_BATTLESHORTCUT_SET_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				// Slot 1 is the one that handlers such as Recv_SOCKET_CHAR_VOCENHANCE_ACK test
				// with GetID() == 1 to tell the local character from others.
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
				if( kChar != null )
				{
                    kChar.SetBattleShortCut(packet.itemuse, packet.autoskill);

                    SkillInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
                    // Only a visible skill dialog redraws its shortcuts; a hidden one is left as
                    // it is.
                    if (dlg != null && dlg.IsShow() == true)
                        dlg.SetBattleShortCut(); 
				}
			}
		}
		
		/// <summary>
		/// Records a finished versus battle: EXP and keys for the local character, two reward items
		/// into the inventory, then a fresh request for this week's ranking.
		/// </summary>
		public static void Recv_SOCKET_BATTLEVS_RESULT_ACK( SOCKET_BATTLEVS_RESULT_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				// The inventory update and the rank request below run even when the local
				// character is missing.
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar != null )
				{
					// EXP goes straight into the stat info, so no change amount is computed or
					// shown here.
					kChar.GetStatInfo().SetExp( packet.charexp );
                    kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 );
				}
				
				// 영웅의 증표 
                TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item1, true);
                // Both item strings pass true, as every single-item update in this class does;
                // only the full load in Recv_SOCKET_ITEMINFO_GET_ACK passes false.
                TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item2, true);

                // 랭커 리스트 갱신 
			    SOCKET_BATTLEVS_RANK_REQ sendpkt = new SOCKET_BATTLEVS_RANK_REQ();
                // Only this week's ranking is refreshed here. The previous week is filled from its
                // own list.
                sendpkt.lastweek = 0 ;	// 금주랭킹만 갱신 - 지난주는 perfield 리스트에서 갱신   
			    // The group id comes from the current map, so the ranking is requested for the
			    // current map group.
			    sendpkt.groupnum = TSingleton<GkMapManager>.Instance.GetCurrentGroupMapID();
                // The reply arrives in Recv_SOCKET_BATTLEVS_RANK_ACK, which stores the personal
                // rank with SetMyRankInfo because lastweek is 0.
                TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_RANK_REQ, sendpkt ) ;
			}
		}
		
		/// <summary>
		/// Announces that another character cast a collectable skill. Only the village scene
		/// reacts; in any other scene the packet is dropped.
		/// </summary>
		public static void Recv_SOCKET_SKILL_COLLECTHELP_ACK( SOCKET_SKILL_COLLECTHELP_ACK packet ) 
		{
            if (GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE) == false)
                return;

            // 대화 리스트 
            MainSystemDlg dlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
            if (dlg != null)
            {
                // The main system dialog keeps a talk-list entry built from the caster's unique,
                // skill id, vocation and name.
                dlg.AddSkillCollect(packet.charunique, packet.skillid, packet.charvoc, packet.charname);
            }
			
            // 채팅창에도 표시 
			SKILL_INFO skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo( packet.skillid.ToString() ) ;
            // Skill data is keyed by the skill id as a string. An unknown skill keeps the
            // talk-list entry above but adds no chat line.
            if (skillinfo != null)
            {
                // The callspell template takes the caster's name as {0} and the skill name as {1}.
                string msgbuf = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("callspell"), packet.charname, skillinfo.SKILLNAME);
			    // Goes to the local chat view in SPELL mode with an empty sender, since the name
			    // is already inside the text.
			    TSingleton<GkUIManager>.Instance.ReceiveChatPacket( TelviNex.eChatMsgMode.SPELL, string.Empty, msgbuf ) ;
            }
		}
		
		/// <summary>
		/// Adds a joiner's skill-collect contribution to the battle character in slot 1. It runs
		/// only in a battle scene and only after that character's battle has started, so earlier
		/// joins are dropped.
		/// </summary>
		public static void Recv_SOCKET_SKILL_COLLECTJOIN_ACK( SOCKET_SKILL_COLLECTJOIN_ACK packet ) 
		{
			if( GkScene.IsBattleScene() == false )
				return ;

			GkBattleChar pkChar = TSingleton<GkBattleManager>.Instance.GetBattleChar( 1 ) ;
			if( pkChar != null && pkChar.IsBattleStarted() == true )
			{
				// Passes the joiner's unique, skill id, the packet's usersp value and the joiner's
				// name.
				pkChar.AddSkillCollect( packet.charunique, packet.skillid, packet.usersp, packet.charname );
			}
		}
		
		/// <summary>
		/// Applies a skill-collect reward to the user character with the packet's char id and
		/// reports it in chat. An unknown char id drops the whole packet, chat line included.
		/// </summary>
		public static void Recv_SOCKET_SKILL_COLLECTRESULT_ACK( SOCKET_SKILL_COLLECTRESULT_ACK packet ) 
		{
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharID( packet.charid ) as GkCharUser ;
            if (kChar != null)
            {
			    // A missing stat info skips only the EXP update; gold and the chat line still
			    // follow.
			    GkCharStatInfo statinfo = kChar.GetStatInfo();
			    if( statinfo != null )
			    {
				    statinfo.SetExp( packet.charexp );
			    }
				
				kChar.SetGoldcoin( packet.goldcoin ) ;
				
			    // The collecresult template gets the packet's addexp as {0}, addgold as {1} and
			    // fromname as {2}, not a difference computed locally.
			    string msg = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("collecresult"), packet.addexp, packet.addgold, packet.fromname );
			    TSingleton<GkUIManager>.Instance.ReceiveChatPacket( TelviNex.eChatMsgMode.SPELL, string.Empty, msg ) ;
            }
		}
		
		/// <summary>
		/// On success replaces the buff list of the user character in slot 1 and then recomputes
		/// its skill cooldowns.
		/// </summary>
		public static void Recv_SOCKET_SKILL_BUFF_ACK( SOCKET_SKILL_BUFF_ACK packet ) 
		{
			if( packet.result != 0 )
				return ;

			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if( kChar != null )
			{
				kChar.SetBuffInfo( packet.buffinfo ) ;
				// Must follow SetBuffInfo so the cooldowns are computed from the buffs just
				// stored.
				kChar.SetSkillCoolTimeByBuff() ;
			}
		}

        /// <summary>
        /// Stores map EXP info for the week chosen by lastweek and redraws the versus ranking
        /// dialog if it exists.
        /// </summary>
        public static void Recv_SOCKET_BATTLEVS_EXP_ACK( SOCKET_BATTLEVS_EXP_ACK packet ) 
		{
			if( packet.result != 0 )
				return ;

			// The same store also receives the packed mapid,savedexp string from
			// Recv_SOCKET_STAGERANK_GET_ACK, which always passes week 0.
			TSingleton<GkMapManager>.Instance.SetMapExpInfo( packet.mapexpinfo, packet.lastweek ) ;

			VSRankingDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_VSRANKING_DLG) as VSRankingDlg ;
			if( dlg != null )
			{
				dlg.SetMapRankInfo() ;
			}
		}
		
		/// <summary>
		/// Stores one ranking page for a map group. The personal rank goes to the current or the
		/// last-week slot depending on lastweek, the full list is stored with the same flag, and
		/// only then is the dialog redrawn.
		/// </summary>
		public static void Recv_SOCKET_BATTLEVS_RANK_ACK( SOCKET_BATTLEVS_RANK_ACK packet ) 
		{
			if( packet.result != 0 )
				return ;
				
			if( packet.lastweek == 0 )
			{
				// The trailing 0 is passed only for the current week; the last-week setter takes
				// no such argument.
				TSingleton<GkMapManager>.Instance.SetMyRankInfo( packet.groupnum, packet.myrank, packet.mypoint, 0 ) ;
			}
			else
			{
				TSingleton<GkMapManager>.Instance.SetMyLastRankInfo( packet.groupnum, packet.myrank, packet.mypoint ) ;
			}
			
			TSingleton<GkMapManager>.Instance.SetVSRankInfo( packet.groupnum, packet.rankinfo, packet.lastweek ) ;

			VSRankingDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_VSRANKING_DLG) as VSRankingDlg ;
			if( dlg != null )
			{
                // The week is selected on the dialog before the rank info is drawn, so the drawing
                // uses the matching week.
                dlg.SetWeeklyInfo(packet.lastweek);
				dlg.SetMapRankInfo() ;
			}
		}
		
		/// <summary>
		/// Stores the local player's current and last-week rank on success. The receive time is
		/// stamped and the dialog redrawn on failure too.
		/// </summary>
		public static void Recv_SOCKET_BATTLEVS_MYRANK_ACK( SOCKET_BATTLEVS_MYRANK_ACK packet ) 
		{
			if( packet.result == 0 )
			{
                TSingleton<GkMapManager>.Instance.SetMyLastRankInfo(packet.lastinfo);
                TSingleton<GkMapManager>.Instance.SetMyRankInfo(packet.nowinfo);
			}
			
			// Stamped on every reply, so a failed request still counts as received.
			TSingleton<GkMapManager>.Instance.SetMyRankReceiveTime() ;
			
			MyRankingDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MYRANKING_DLG) as MyRankingDlg ;
			if( dlg != null )
			{
				dlg.ShowMyRankInfo() ;
			}
		}
		
		/// <summary>
		/// Applies a new versus team choice: soulstones, the two team monster kinds with their
		/// times, and then dialog refreshes. A missing local character stops everything.
		/// </summary>
		public static void Recv_SOCKET_BATTLEVS_TEAM_ACK( SOCKET_BATTLEVS_TEAM_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar == null )
					return ;
					
				kChar.SetSoulstone( packet.soulstone ) ;
				
				// The same four values go to GameClient and to the character, so both copies hold
				// the same team.
				TSingleton<GameClient>.Instance.SetVSTeamMonKind( packet.team1, packet.team1time, packet.team2, packet.team2time ) ;
				kChar.SetVSTeam( packet.team1, packet.team1time, packet.team2, packet.team2time ) ;

                MonsterInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MONSTERINFO_DLG) as MonsterInfoDlg;
                if (dlg != null && dlg.IsShow() == true)
                {
                    dlg.SetShow(false);
                }

                // 새로운 조합에 맞춰서 랭킹에 표현 수정 
                MyRankingDlg mydlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MYRANKING_DLG) as MyRankingDlg;
                if (mydlg != null)
                {
                    // Only the display is redrawn for the new team; the stored rank data is not
                    // changed here.
                    mydlg.ShowMyRankInfo();
                }
				
				// 몬스터의 증표를 선택한 결과는 내 랭킹에는 반영되지 않는다.
			}
		}
		
		/// <summary>
		/// Pays out a last-week versus ranking reward: EXP, gold and one item, marks the reward as
		/// claimed, shows it in up to four dialogs and plays a sound.
		/// </summary>
		public static void Recv_SOCKET_BATTLEVS_REWARD_ACK( SOCKET_BATTLEVS_REWARD_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar == null )
					return ;
					
				// SetCurrentExp returns the EXP change as a long, which the reward dialog shows.
				long nChangeExp = kChar.SetCurrentExp( packet.charexp ) ;
				
				// The delta is taken before SetGoldcoin overwrites the total. Example: 500 held
				// and 800 received gives 300.
				int nChangeGoldcoin = packet.goldcoin - kChar.GetGoldcoin() ;
				kChar.SetGoldcoin( packet.goldcoin ) ;
				
				// 리워드 아이템 획득 업데이트 
				int nGetRewardItemID = 0 ;
                // The returned count is the number of that item gained; 0 or less skips both item
                // dialogs and leaves the item id at 0.
                int nGetRewardCount = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
                if (nGetRewardCount > 0)
				{
					// The item string is parsed a second time only to get the item unique for
					// display.
					GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.iteminfo ) ;
					if( pkItemData != null )
					{
						nGetRewardItemID = pkItemData.nItemUnique ;
					}

                    ItemGetDlg getDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                    if (getDlg != null)
                    {
                        getDlg.SetItemInfo(nGetRewardItemID, nGetRewardCount);
                    }

                    // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
                    RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                    if (noticeDlg != null)
                    {
                        noticeDlg.SetNoticeItem(nGetRewardItemID, nGetRewardCount);
                    }
                }
				
				// 내 랭킹 정보 업데이트  
				GkMyRankData lastmy = TSingleton<GkMapManager>.Instance.GetVSMyLastRankData( packet.mapid ) ;
				if( lastmy != null )
				{
					// Sets 1 on the cached last-week rank entry for this map, so the reward counts
					// as claimed without a new rank request.
					lastmy.nReward = 1 ;
					
					MyRankingDlg myDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MYRANKING_DLG) as MyRankingDlg ;
					if( myDlg != null )
					{
						myDlg.UpdateRankReward( packet.mapid, lastmy );
					}
				}

				// 리워드 결과를 표시 
				RankRewardDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_RANKREWARD_DLG) as RankRewardDlg ;
				if( dlg != null ) 
				{
					// false marks this as a versus reward; the stage-rank handler passes true.
					// Item id and count stay 0 when no item came.
					dlg.SetRewardData( nChangeExp, nChangeGoldcoin, false, nGetRewardItemID, nGetRewardCount ) ;
				}
				
				// 리워드 결과 사운드 플레이 
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX, "SFX_GOLD");
			}
		}
		
		/// <summary>
		/// Starts a stage-rank fight. On success it fills the reserved opponent, either a player
		/// from the packet or monsters from map data, sets sides and difficulty and moves to the
		/// dungeon scene. On failure it may show a notice and always asks for the rank slot again.
		/// </summary>
		public static void Recv_SOCKET_STAGERANK_BATTLE_ACK( SOCKET_STAGERANK_BATTLE_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				GkCharUser myInfo = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( myInfo == null )
					return ;

                // Keys are updated before the opponent checks, so they apply even if the handler
                // returns because the reserved user is missing.
                myInfo.SetKeyInfo( packet.key1, packet.key2, packet.key3 );

				// a == 10000 means the opponent is a player whose data is in this packet. Any
				// other value selects a monster taken from the map's drop info.
				if( packet.a == 10000 )
				{
					// The reserved PVP user object is reused. If the battle manager has none,
					// nothing else happens, not even the scene move.
					GkCharUser pkTarget = TSingleton<GkBattleManager>.Instance.GetReservedPVPUser() ;
					if( pkTarget == null )
						return ;
						
					// Falls back to "Human" when the character kind is unknown.
					string race = "Human" ;
					CHAR_KINDINFO pkKindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo( packet.e.ToString() ) ;
					if( pkKindInfo != null ) 
					{
						race = pkKindInfo.CHARRACE ;
					}

					// Init clears the reused object before each field is set again, so no value
					// from an earlier opponent survives.
					pkTarget.Init() ;
					// The first argument is 0 here, as in every SetIDInfo call in this class.
					pkTarget.SetIDInfo( 0, packet.a, packet.b ) ;
					// packet.e is both the kind passed on here and the key used above to look up
					// the race.
					pkTarget.SetBasicInfo( packet.c, packet.e, race, packet.g, packet.h, packet.d ) ; 
					// HP and MP are fixed at 100 for the stage-rank opponent.
					pkTarget.SetStatInfo( 0, packet.charstr, packet.chardex, packet.charphy, packet.charint, packet.charluc, 100, 100, packet.addhp, packet.addmp, packet.mvoc ) ;
					pkTarget.SetBuffInfo( packet.buffinfo ) ;
					pkTarget.SetSkillInfo( packet.skillinfo ) ;
					pkTarget.SetBattleAutoSkill( packet.autoskill ) ;
					pkTarget.SetEquipInfo( packet.weapon, 0 ) ;
					pkTarget.SetPlayAge( packet.age ) ;
					// Both team times are passed as 0 for the opponent.
					pkTarget.SetVSTeam( packet.team1, 0, packet.team2, 0 ) ;
				}
				else
				{
					MAP_INFO pkMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo( packet.mapid.ToString() ) ;
					if( pkMapInfo != null )
					{
						// A missing map entry skips this call, so whatever monster set was
						// reserved earlier stays in place.
						TSingleton<GkBattleManager>.Instance.SetReservedPVPMonster( pkMapInfo.DROPINFO ) ;
					}
				}
				
				// Sides are fixed here: the reserved opponent is ENEMY and the local player ALLY,
				// as in the host branch of Recv_SOCKET_PVP_MATCH_ACK.
				TSingleton<GkBattleManager>.Instance.SetReservedPVPCharType( GAME.eBattleCharType.ENEMY ) ;
				GkBattleManager.MyCharType = GAME.eBattleCharType.ALLY ;
				
				// Ranks 1 to 3 use difficulty 2, and rank 4 and above use 1. Rank 0 or below
				// leaves the previous difficulty in place.
				if( packet.rank  == 1 )
					GkBattleManager.Difficulty = 2 ;
				if( packet.rank == 2 )
					GkBattleManager.Difficulty = 2 ;
				if( packet.rank == 3 )
					GkBattleManager.Difficulty = 2 ;
				if( packet.rank >= 4 )
					GkBattleManager.Difficulty = 1 ;
				
				// Map index 8 is set for this fight; the PVP handlers set 7,
				// Recv_SOCKET_FIGHT_USER_ACK sets 6 and the wave join sets 9.
				TSingleton<GkMapManager>.Instance.SetTargetMapIndex( 8 ) ;
				// The target map index is always set before MoveStage, in this and every other
				// dungeon move in this class.
				TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;
			}
			else
			{
				// Only negative results show a notice. Every failure still asks the server for the
				// current list.
				if( packet.result < 0 )
				{
					// Example: result -2 shows srankfail2 and result -7 shows trylater. A positive
					// failure shows nothing but still sends the update request.
					string sBuffer = string.Empty ;
					switch( packet.result )
					{
						case -1: sBuffer = TSingleton<GkTextManager>.Instance.GetTextFromUI("srankfail1") ; break ;
						case -2: sBuffer = TSingleton<GkTextManager>.Instance.GetTextFromUI("srankfail2") ; break ;
						case -3: sBuffer = TSingleton<GkTextManager>.Instance.GetTextFromUI("srankfail3") ; break ;
						default: sBuffer = TSingleton<GkTextManager>.Instance.GetTextFromUI("trylater") ; break ;
					}
					
					TSingleton<GkUIManager>.Instance.SetGeneralNotice( sBuffer ) ;
				}
					
				// 목록을 다시 사용자에게 보낸다.
				SOCKET_STAGERANK_UPDATE_REQ sendpkt = new SOCKET_STAGERANK_UPDATE_REQ() ;
				// The same map and rank go back so that Recv_SOCKET_STAGERANK_UPDATE_ACK can
				// redraw that single slot.
				sendpkt.mapid = packet.mapid ;
				sendpkt.rank = packet.rank ;
				sendpkt.mode = "update" ;
				TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_STAGERANK_UPDATE_REQ, sendpkt ) ;
			}
		}
		
		/// <summary>
		/// Handles stage fight control messages by the code ft: 1001 starts the fight, 1002 updates
		/// army counts and 1003 ends it. Codes of 1000 or less return early, and codes above 1003
		/// match no case and do nothing.
		/// </summary>
		public static void Recv_SOCKET_STAGERANK_FIGHT_ACK( SOCKET_STAGERANK_FIGHT_ACK packet ) 
		{
			GkCharUser myInfo = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( myInfo == null )
				return ;
				
			// 1000 이하는 send packet irparm2 의 프로토콜과 동일하다.
			if( packet.ft <= 1000 )
			{
				return ;
			}
			
			switch( packet.ft )
			{
				case 1001 : 
					// Stays 0 unless a reserved opponent exists and reports itself valid.
					long reservedId = 0 ;
					GkCharUser reservedUser = TSingleton<GkBattleManager>.Instance.GetReservedPVPUser() ;
					if( reservedUser != null && reservedUser.IsValidChar() == true )
					{
						reservedId = reservedUser.GetCharID() ;
					}
					
					// Start is accepted only when pm1 is the reserved opponent and pm2 is the
					// local character. A missing or invalid opponent gives id 0, which a real pm1
					// does not match.
					if( packet.pm1 != reservedId )
						return ;
						
					if( packet.pm2 != myInfo.GetCharID() )
						return ;

                    BattleVSStatusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
                    if (dlg != null)
                    {
                        // pm3 is passed as the reserved battle time before the start is triggered
                        // on the same dialog.
                        dlg.SetReserveBattleTime(packet.pm3);
                        dlg.SetBattleVSStart();
                    }

                    // All characters are recovered before the battle status turns on, even when
                    // the status dialog is missing.
                    TSingleton<GkBattleManager>.Instance.RecoverAllChar();
					TSingleton<GkBattleManager>.Instance.SetBattleStatus( true ) ;
					break ;
					
				case 1002 :
					// A count update is ignored when pm3 is greater than 1.
					if( packet.pm3 > 1 )
						return ;

                    BattleVSStatusDlg adlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
                    // pm1 and pm2 arrive as longs and are narrowed to int for the dialog.
                    if (adlg != null)
                    {
                        // pm1 자신의 아군수, pm2 적의 아군 수, 둘다 총원인 4명에서 빼준 값이다.
                        adlg.AdjustArmyCount((int)packet.pm1, (int)packet.pm2);
                    }
					break ;

				case 1003 :
					// The status dialog is hidden only if it is visible, before the result dialog
					// is filled.
					BattleVSStatusDlg dlg3 = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
					if( dlg3 != null && dlg3.IsShow() == true )
						dlg3.SetShow( false ) ;

					FightResultDlg resultDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FIGHTRESULT_DLG) as FightResultDlg;
					if( resultDlg != null )
					{
						// pm1 holds the winner's char id. pm2 and pm3 are passed on as the result
						// values.
						int result = ( packet.pm1 == myInfo.GetCharID() )? 1:0 ;
						if( result > 0 )
							myInfo.SetAnimation( GAME.eCharAniType.Stay2) ;
						else
							myInfo.SetAnimation( GAME.eCharAniType.Tired1) ;
						
						resultDlg.SetStageResultInfo( result, (int)packet.pm2, (int)packet.pm3 ) ;
					}
					
					// Battle status is turned off even when the result dialog is missing.
					TSingleton<GkBattleManager>.Instance.SetBattleStatus( false ) ;
					break ;
			}
		}
		
		/// <summary>
		/// Gives the room list to the PVP dialog if it exists, and re-enables the main PVP button
		/// in every case.
		/// </summary>
		public static void Recv_SOCKET_PVP_LIST_ACK( SOCKET_PVP_LIST_ACK packet ) 
		{
			PVPInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_PVPINFO_DLG) as PVPInfoDlg;
			if( dlg != null )
			{
				dlg.SetPVPInfo( packet.roomlist ) ;
			}

            MainSystemDlg dlg2 = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
            if (dlg2 != null)
            {
                dlg2.SetPVPButtonEnable();
            }
		}
		
		/// <summary>
		/// Creates a PVP room. Failure shows failpvp; success moves to dungeon map 7 and then
		/// stores the room id.
		/// </summary>
		public static void Recv_SOCKET_PVP_MAKE_ACK( SOCKET_PVP_MAKE_ACK packet ) 
		{
			if( packet.result != 0 )
			{
				string msg = TSingleton<GkTextManager>.Instance.GetTextFromUI("failpvp") ;
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( msg ) ;
				return ;
			}
			
			TSingleton<GkMapManager>.Instance.SetTargetMapIndex( 7 ) ;
            TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;
			// The room id is stored after the scene move is requested, the same order the joiner
			// branch of Recv_SOCKET_PVP_MATCH_ACK uses.
			TSingleton<GkBattleManager>.Instance.SetPVPRoomID( packet.roomid ) ;
		}
		
		/// <summary>
		/// Fills the reserved PVP user from the matched opponent's data, then compares allyunique
		/// with the local character to decide whether this client hosts or joins.
		/// </summary>
		public static void Recv_SOCKET_PVP_MATCH_ACK( SOCKET_PVP_MATCH_ACK packet ) 
		{
			GkCharUser myInfo = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( myInfo == null )
				return ;

			GkCharUser pvpUser = TSingleton<GkBattleManager>.Instance.GetReservedPVPUser() ;
			if( pvpUser == null )
				return ;

			// Cleared first so no data from an earlier opponent remains.
			pvpUser.Init() ;
			pvpUser.SetIDInfo( 0, packet.a, packet.b ) ;
            // Unlike the stage-rank handler, the race comes straight from packet.f rather than
            // from a kind lookup.
            pvpUser.SetBasicInfo(packet.c, packet.e, packet.f, packet.g, packet.h, packet.d);
            // HP and MP come from the packet here, where the stage-rank opponent gets fixed
            // values.
            pvpUser.SetStatInfo(0, packet.charstr, packet.chardex, packet.charphy, packet.charint, packet.charluc, packet.charhp, packet.charmp, packet.addhp, packet.addmp, packet.mvoc);
			pvpUser.SetBuffInfo( packet.buffinfo ) ;
			pvpUser.SetSkillInfo( packet.skillinfo ) ;
			pvpUser.SetBattleAutoSkill( packet.autoskill ) ;
			pvpUser.SetEquipInfo( packet.weapon, 0 ) ;
			pvpUser.SetPlayAge( packet.age ) ;
				
			// The character whose unique is allyunique hosts the battle and starts at once. The
			// other side moves into the battle stage and joins the room.
			if( myInfo.GetCharUnique() == packet.allyunique )
			{
				TSingleton<GkBattleManager>.Instance.SetReservedPVPCharType( GAME.eBattleCharType.ENEMY ) ;
				GkBattleManager.MyCharType = GAME.eBattleCharType.ALLY ;
				// The host changes no scene and no room id here; it only prepares the fight user.
				TSingleton<GkBattleManager>.Instance.PrepareBattleFightUser() ;
			}
			else
			{
				TSingleton<GkBattleManager>.Instance.SetReservedPVPCharType( GAME.eBattleCharType.ALLY ) ;
				GkBattleManager.MyCharType = GAME.eBattleCharType.ENEMY ;
				TSingleton<GkMapManager>.Instance.SetTargetMapIndex( 7 ) ;
				TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;
				// The joiner stores the room id after requesting the scene move, as
				// Recv_SOCKET_PVP_MAKE_ACK does.
				TSingleton<GkBattleManager>.Instance.SetPVPRoomID( packet.roomid ) ;
			}
		}
		
		/// <summary>
		/// On success shows the PVP start dialog with both names, both country codes and the mode.
		/// In mode 2 an EXP charge notice comes first.
		/// </summary>
		public static void Recv_SOCKET_PVP_START_ACK( SOCKET_PVP_START_ACK packet ) 
		{
			if( packet.result != 0 )
				return ;

			GkCharUser myInfo = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( myInfo == null )
				return ;
				
			GkCharUser enemyUser = TSingleton<GkBattleManager>.Instance.GetReservedPVPUser() ;
			if( enemyUser == null )
				return ;
				
			// Mode 2 charges EXP to fight. The loss is shown as a positive number using Math.Abs.
			if( packet.mode == 2 )
			{
				long nChange = myInfo.SetCurrentExp( packet.charexp ) ;

				// The expused template takes the EXP amount as {0}. Example: a change of -300
				// shows 300.
				string sBuffer = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("expused"), Math.Abs(nChange) ) ;
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( sBuffer );
			}
				
			PVPStartDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_PVPSTART_DLG) as PVPStartDlg ;
			if( dlg != null )
			{
				dlg.SetPVPStartInfo(myInfo.GetCharName(), enemyUser.GetCharName(), myInfo.GetCharCountryCode(), enemyUser.GetCharCountryCode(), packet.mode ) ;
			}
		}
		
		/// <summary>
		/// Ends a PVP match. The reserved opponent is cleared in every case. A cancelled or failed
		/// match sends a battle scene back to the village, while a decided one applies EXP and keys
		/// and shows the result.
		/// </summary>
		public static void Recv_SOCKET_PVP_END_ACK( SOCKET_PVP_END_ACK packet ) 
		{
			GkCharUser myInfo = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( myInfo == null )
				return ;

			GkCharUser pvpUser = TSingleton<GkBattleManager>.Instance.GetReservedPVPUser() ;
			// Init runs before the result is checked, so the opponent data is gone in both
			// outcomes.
			if( pvpUser != null )
				pvpUser.Init() ;
				
			// winner 0 or any error cancels the match and sends a battle scene back to the
			// village.
			if( packet.winner == 0 || packet.result != 0)
			{
				if( GkScene.IsBattleScene() == true )
					TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_VILLAGE ) ;
			}
			else
			{
				// The EXP change returned here is passed to the result dialog below.
				long nChange = myInfo.SetCurrentExp( packet.charexp ) ;
                myInfo.SetKeyInfo( packet.key1, packet.key2, packet.key3 );
			
				BattleVSStatusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
				if( dlg != null )
				{
					dlg.SetShow( false ) ;
				}
				
				FightResultDlg resultDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FIGHTRESULT_DLG) as FightResultDlg;
				if( resultDlg != null )
				{
					// The winner is compared by char unique, not by char id.
					int result = ( packet.winner == myInfo.GetCharUnique() )? 1:0 ;
					// keyindex and keynum go to the dialog unchanged; the key totals were already
					// set above.
					resultDlg.SetPVPResultInfo( result, packet.keyindex, packet.keynum, nChange ) ;
					if( result > 0 )
						myInfo.SetAnimation( GAME.eCharAniType.Stay2) ;
					else
						myInfo.SetAnimation( GAME.eCharAniType.Tired1) ;
				}
				
				TSingleton<GkBattleManager>.Instance.SetBattleStatus( false ) ;
			}
		}
		
		/// <summary>
		/// Applies a PVP movement message to another battle character, then moves it between battle
		/// rooms if its area changed.
		/// </summary>
		public static void Recv_SOCKET_PVP_POS_ACK( SOCKET_PVP_POS_ACK packet ) 
		{
			// Echoes of the local character's own moves are dropped, because the local client
			// already applied them.
			if( packet.c == TSingleton<GameClient>.Instance.CharUnique )
				return ;
				
			// A unique with no battle character is ignored, area update included.
			GkBattleChar pkChangeChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.c );
			if( pkChangeChar != null )
			{
				// Same motion codes as wave positions, but here all three coordinates come from
				// the packet.
				switch( packet.s )
				{
					case 0:
						pkChangeChar.AICharMove( packet.x, packet.y, packet.z ) ;
						break ;

					case 1:
						pkChangeChar.SetCharPos( packet.x, packet.y, packet.z ) ;
						break ;

					case 2:
						pkChangeChar.AICharMoveStop( packet.x, packet.y, packet.z ) ;
						break ;

					case 3:
						pkChangeChar.PVPMoveDash( packet.x, packet.y, packet.z ) ;
						break ;

					case 4:
						pkChangeChar.SetDamageAction( packet.x, packet.y, packet.z ) ;
						break ;
				}
				
				// 캐릭터의 area가 변한 경우에 맞춰서 minimap을 업데이트 한다.
				if( pkChangeChar.GetAreaNum() != packet.a )
				{
					// The character leaves the room of its current area before joining the room of
					// packet.a.
					GkBattleRoom pkLeaveRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(pkChangeChar.GetAreaNum()) ; 
					if( pkLeaveRoom != null )
						pkLeaveRoom.LeaveBattleRoom( pkChangeChar ) ;
					
					GkBattleRoom pkJoinRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom( packet.a ) ;
					if( pkJoinRoom != null )
						pkJoinRoom.JoinBattleRoom( pkChangeChar ) ;
						
					// The minimap marker follows the new area even if either room was missing.
					pkChangeChar.SetMinimapPos(packet.a);
				}
			}
		}
		
		/// <summary>
		/// Replays an attack reported for the battle character with unique c: target, MP, stop
		/// position, then a basic attack or a skill decoded from ds.
		/// </summary>
		public static void Recv_SOCKET_PVP_BATTLE_ACK( SOCKET_PVP_BATTLE_ACK packet ) 
		{
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.c );
			if( pkBattleChar != null )
			{
				GkBattleChar pkTargetChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.t );
				if( pkTargetChar != null )
				{
					// Without a matching target, any earlier reserved target is left as it was.
					pkBattleChar.SetReserveBattleTarget( pkTargetChar ) ;
				}
				
				pkBattleChar.SetMP( packet.mp ) ;
				// The attacker is stopped at the reported point before the action plays.
				pkBattleChar.AICharMoveStop( packet.x, packet.y, packet.z ) ; 
				
				// ds packs the hit outcome. 1 means critical, 2 means miss, and any value above 2
				// is the damage itself. 0 means a plain hit with no damage amount sent.
				bool bCritical = ( packet.ds == 1 ) ;
				bool bMiss = ( packet.ds == 2 ) ;
				// Example: ds 1 gives a critical with damage 0, ds 2 a miss, and ds 150 a normal
				// hit of 150.
				int actualDamage = ( packet.ds > 2 )? packet.ds:0 ;
				
				if( packet.at == 0 )
				{
					// The trailing false is passed in every action call in this class.
					pkBattleChar.AttackAction( bCritical, actualDamage, bMiss, false ) ;
				}
				else
				{
					// at names the skill. A skill the character does not have falls back to a
					// basic attack with the same outcome flags.
					GkBattleCharSkill pkSkill = pkBattleChar.GetBattleSkill( packet.at ) ;
					if( pkSkill == null )
					{
						pkBattleChar.AttackAction( bCritical, actualDamage, bMiss, false ) ;
					}
					else
					{
						// SkillAction takes no miss flag, so a miss code on a skill only leaves
						// the damage at 0.
						pkBattleChar.SkillAction( bCritical, pkSkill, actualDamage, false ) ;
					}
				}
			}
		}
		
		/// <summary>
		/// Sets HP on another PVP character, plays its death at 0 or less, and for user characters
		/// updates the army count.
		/// </summary>
		public static void Recv_SOCKET_PVP_HPMP_ACK( SOCKET_PVP_HPMP_ACK packet ) 
		{
			if( packet.c == TSingleton<GameClient>.Instance.CharUnique )
				return ;
				
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.c );
			if( pkBattleChar != null )
			{
				pkBattleChar.SetHP( packet.hp ) ;
				// HP at or below 0 plays the death action with no attacker.
				if( pkBattleChar.GetHP() <= 0 ) 
				{
					pkBattleChar.DieActionAfterHit( null ) ;
				}

                // HPMP전송이 필요한 것은 내 캐릭터의 경우뿐이다.
                if (pkBattleChar.IsUserChar() == true)
                {
                    BattleVSStatusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
                    if (dlg != null)
                    {
                        // The HP value is passed as the count argument together with the
                        // character's side.
                        dlg.SetArmyCount(pkBattleChar.GetBattleCharType(), pkBattleChar.GetHP(), false);
                    }
                }
			}
		}

        /// <summary>
        /// On success asks the server to load the new character with the stored member id, login
        /// key and village; the answer arrives in Recv_SOCKET_LOAD_CHAR_ACK. On failure shows the
        /// mapped error and returns to character creation.
        /// </summary>
        public static void Recv_SOCKET_CHAR_CREATE_ACK( SOCKET_CHAR_CREATE_ACK packet )
        {
            if (packet.result == 0)
            {
                SOCKET_LOAD_CHAR_REQ sendpkt = new SOCKET_LOAD_CHAR_REQ() ;
                sendpkt.memid = TSingleton<GameClient>.Instance.MemberID ;
				// LastLoginKey is the key last written by Recv_HTTP_LOGIN_USER_ACK or
				// Recv_SOCKET_LOAD_CHAR_ACK.
				sendpkt.loginkey = PlayerPrefs.GetString( "LastLoginKey" ) ;
				sendpkt.village = TSingleton<GameClient>.Instance.Village;
                TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_LOAD_CHAR_REQ, sendpkt);
            }
            else
            {
                StringBuilder sb = new StringBuilder() ;

                // Negative charid values are error codes: -1, -2 and -10 have their own text, and
                // any other value is shown in the generic error.
                if (packet.charid == -1)
                    sb.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("alreadychar"));
                else if (packet.charid == -2)
                    sb.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("samename"));
                else if (packet.charid == -10)
                    sb.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("notrace"));
                else
                {
                    // The servererror template takes the raw code as {0}. Example: charid -4 is
                    // shown with -4.
                    string report = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("servererror"), packet.charid);
                    sb.AppendLine(report);
                }

                // The box text ends with the line break added by AppendLine.
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(sb.ToString());
                // The scene returns to character creation for every error code.
                TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_CREATE_CHAR);
            }
        }

        /// <summary>
        /// Reads the server's operation switches. op1, op2 and op6 turn features on when positive,
        /// and op3 to op5 set rates.
        /// </summary>
        public static void Recv_SOCKET_CHAR_OPMODE_ACK( SOCKET_CHAR_OPMODE_ACK packet )
        {
            // op3 to op5 are percentage rates. Zero or a negative value falls back to 100.
            if (packet.op1 > 0) {
                TSingleton<GameClient>.Instance.SetOPModeCashShop(true);
            }
            else {
                TSingleton<GameClient>.Instance.SetOPModeCashShop(false);
            }

            if (packet.op2 > 0) {
                TSingleton<GameClient>.Instance.SetOPModeBattleVS(true);
			}
			else {
                TSingleton<GameClient>.Instance.SetOPModeBattleVS(false);
			}
			
			if( packet.op3 > 0 ) {
				// Example: op3 of 150 sets 150, while 0 or -5 sets 100.
				TSingleton<GameClient>.Instance.SetOPModeDailyGoldRate(packet.op3) ;
			}
			else {
				TSingleton<GameClient>.Instance.SetOPModeDailyGoldRate(100) ;
			}
			
			if( packet.op4 > 0 ) {
				TSingleton<GameClient>.Instance.SetOPModeBattleExpRate(packet.op4) ;
			}
			else {
				TSingleton<GameClient>.Instance.SetOPModeBattleExpRate(100) ;
			}
			
			if( packet.op5 > 0 ) {
				TSingleton<GameClient>.Instance.SetOPModeMonStatRate(packet.op5) ;
			}
			else {
				TSingleton<GameClient>.Instance.SetOPModeMonStatRate(100) ;
			}
			
            if( packet.op6 > 0 ) {
                TSingleton<GameClient>.Instance.SetOPModeCashOpenAll(true);
            }
            else {
                TSingleton<GameClient>.Instance.SetOPModeCashOpenAll(false);
            }

			// The main dialog's gold buff display is redrawn after all six switches are stored.
			MainSystemDlg dlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg() ;
            if (dlg != null) {
                dlg.SetGoldBuffInfo();
            }
        }
        
        /// <summary>
        /// Replaces the whole daily state on success: the day id, all four bonus values and all
        /// twelve mission counters. Nothing happens without daily info or on a nonzero result.
        /// </summary>
        public static void Recv_SOCKET_DAILYBONUS_NFY( SOCKET_DAILYBONUS_NFY packet )
        {
            if (packet.result == 0)
            {
                DailyBonusInfo kDailyInfo = TSingleton<GameClient>.Instance.GetDailyInfo();
                if (kDailyInfo != null)
                {
                    kDailyInfo.DayID = packet.dayid;
                    kDailyInfo.SetDailyBonus(GAME.eDailyBonus.DAYBONUS_LOGIN, packet.lbonus, 0);
                    kDailyInfo.SetDailyBonus(GAME.eDailyBonus.DAYBONUS_TIME, packet.tbonus, 0);
                    // Only the stay bonus carries a date; the other three bonuses pass 0.
                    kDailyInfo.SetDailyBonus(GAME.eDailyBonus.DAYBONUS_STAY, packet.sbonus, packet.sdate);
                    kDailyInfo.SetDailyBonus(GAME.eDailyBonus.DAYBONUS_MISSION, packet.mbonus, 0);
					
                    kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_SELLITEM,	packet.m1 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_USEKEY, packet.m2 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_MONSTERKILL, packet.m3 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_STAGECLEAR,	packet.m4 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_JOINSPELL,packet.m5 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_INCSTAT,	packet.m6 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_MAKESOULSTONE,	packet.m7 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_SUMMONSOUL,		packet.m8 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_FRIENDSOUL,	packet.m9 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_WINBATTLEVS,	packet.m10 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_FIGHTUSER,	packet.m11 ) ;
	                kDailyInfo.SetDailyMission( GAME.eDailyMission.DAYMISSION_PVPJOIN,	packet.m12 ) ;
				}
            }
        }
        
        /// <summary>
        /// Pays a single daily bonus. Currencies and keys are updated with their changes captured,
        /// only the bonus named by bonustype is marked, an item may be added, and the reward notice
        /// shows each change.
        /// </summary>
        public static void Recv_SOCKET_DAILYBONUS_ACK( SOCKET_DAILYBONUS_ACK packet )
        {
            if (packet.result == 0)
            {
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar == null )
					return ;

                // charinfo
                int changeCrystal = kChar.SetCrystal(packet.crystal);
				// Each currency setter's return value is kept as the change shown in the reward
				// notice; changeCrystal above is taken the same way.
				int changeGold = kChar.SetGoldcoin( packet.goldcoin ) ; 
				// Key deltas are taken before SetKeyInfo overwrites the counts.
				int changeKey1 = packet.key1 - kChar.GetKeyCount(1) ;
				int changeKey2 = packet.key2 - kChar.GetKeyCount(2) ;
				int changeKey3 = packet.key3 - kChar.GetKeyCount(3) ;

                kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 ) ;
                
				// dailyinfo
				DailyBonusInfo kDailyInfo = TSingleton<GameClient>.Instance.GetDailyInfo();
				if( kDailyInfo != null )
				{
					kDailyInfo.DayID = packet.dayid;
					
					// Bonus types 1 to 4 map to login, time, stay and mission; any other value
					// changes only the day id.
					switch( packet.bonustype )
					{
						case 1 :
							kDailyInfo.SetDailyBonus( GAME.eDailyBonus.DAYBONUS_LOGIN, packet.lbonus, 0 ) ;
							break ;
							
						case 2 :
							kDailyInfo.SetDailyBonus( GAME.eDailyBonus.DAYBONUS_TIME, packet.tbonus, 0 ) ;
							break ;

						case 3 :
							kDailyInfo.SetDailyBonus( GAME.eDailyBonus.DAYBONUS_STAY, packet.sbonus, packet.sdate ) ;
							break ;
							
						case 4 :
							kDailyInfo.SetDailyBonus( GAME.eDailyBonus.DAYBONUS_MISSION, packet.mbonus, 0 ) ;
							break ;
					}
				}
				
				// 아이템 처리 
				int nGetRewardItem = 0 ;
                // A count of 0 or less leaves the item id at 0, and the notice then gets 0 for
                // both.
                int nGetRewardCount = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item, true);
                if (nGetRewardCount > 0)
				{
					GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.item ) ;
					if( pkItemData != null )
					{
						nGetRewardItem = pkItemData.nItemUnique ;
					}
				}

                // 사운드 출력 
                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_GETITEM");
                // The item sound plays for every bonus; the gold sound is added only when gold
                // went up.
                if (changeGold > 0 )
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_GOLD");

                RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                if (noticeDlg != null)
                {
                    // 보상 결과 표시 
                    noticeDlg.SetNoticeCrystal(changeCrystal);
                    noticeDlg.SetNoticeGold(changeGold);
                    noticeDlg.SetNoticeKey(1, changeKey1);
                    noticeDlg.SetNoticeKey(2, changeKey2);
                    noticeDlg.SetNoticeKey(3, changeKey3);
                    noticeDlg.SetNoticeItem(nGetRewardItem, nGetRewardCount);
                }
				
                // Monthly bonuses and iPhone builds skip the share prompt.
                if (packet.bonustype != (int)GAME.eDailyBonus.DAYBONUS_MISSION)
                {
                    // 모바일 버전이 아이폰이 아니고, 월보상이 아닌 경우 새로 끌어온 무료상품 
                    if (GkPlatform.IsIPhone == false)
                    {
                        // The prompt is shown at most once per clock hour. The stored hour is
                        // compared, not a full timestamp.
                        if (PlayerPrefs.GetInt("SaveSNSShare") != System.DateTime.Now.Hour)
                        {
                            // Reaching here means the stored SaveSNSShare hour differs from the
                            // current clock hour; this handler only reads that preference.
                            // Example: a stored 14 skips the prompt at 14:30 but not at 15:05.
                            string alertmsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("sharenotice");

                            // 메인에 무료 상품 표시 
                            TSingleton<GkUIManager>.Instance.SetGeneralNotice(alertmsg);
                            MainSystemDlg mainDlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
                            if (mainDlg != null)
                            {
                                mainDlg.SetShareGift(true);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Updates one daily mission counter and the day id on success.
        /// </summary>
        public static void Recv_SOCKET_DAILYMISSION_ACK( SOCKET_DAILYMISSION_ACK packet )
        {
            if (packet.result == 0)
            {
				DailyBonusInfo kDailyInfo = TSingleton<GameClient>.Instance.GetDailyInfo();
				if( kDailyInfo != null )
				{
					kDailyInfo.DayID = packet.dayid;
					// mid is cast straight to the mission enum. The server decides which values
					// are valid.
					kDailyInfo.SetDailyMission( ( GAME.eDailyMission )packet.mid, packet.mdata ) ;
				}
            }
        }
        
        /// <summary>
        /// Replaces buff, skill and shortcut data of the user character in slot 1 in one step.
        /// </summary>
        public static void Recv_SOCKET_SKILLBUFFINFO_ACK( SOCKET_SKILLBUFFINFO_ACK packet )
        {
            GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if( kChar != null )
			{
				kChar.SetBuffInfo( packet.buffinfo ) ;
                kChar.SetSkillInfo(packet.skillinfo);
                kChar.SetBattleShortCut(packet.itemuse, packet.autoskill);
			}
        }
        
		
		/// <summary>
		/// Fills the detailed data of another cached character found by unique and marks it as no
		/// longer needing full info.
		/// </summary>
		public static void Recv_SOCKET_OTHERUSER_BASICALL_ACK( SOCKET_OTHERUSER_BASICALL_ACK packet )
        {
            GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(packet.charunique) as GkCharUser;
            if (kChar != null)
            {
				kChar.SetBuffInfo( packet.buffinfo ) ;
                kChar.SetSkillInfo(packet.skillinfo);
                kChar.SetBattleShortCut(packet.itemuse, packet.autoskill);
                kChar.SetEquipInfo(packet.weapon, 0);
				kChar.SetPlayAge( packet.age ) ;
                kChar.SetOPLevel(packet.oplevel);
                // Set last, after every field above is in place.
                kChar.SetNeedTotalInfo(false);

				// Random Tutorial 추가
				if(UnityEngine.Random.value < 0.1f)
				{
					// Random.value lies between 0 and 1, so about one reply in ten sets the
					// TUTO_Mission3 tutorial.
					TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Mission3");
				}
            }
        }

        /// <summary>
        /// Checks a cached character against the server's char id for the same unique.
        /// </summary>
        public static void Recv_SOCKET_OTHERUSER_CHECKVALID_ACK( SOCKET_OTHERUSER_CHECKVALID_ACK packet )
        {
            GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(packet.charunique) as GkCharUser;
            if (kChar != null)
            {
                // A cached character whose id no longer matches the server is removed.
                if (kChar.GetCharID() != packet.charid )
                {
                    // The delete uses the character's slot id from GetID, not the char id.
                    TSingleton<GkCharManager>.Instance.DeleteChar(kChar.GetID()) ; 
                }
            }
        }
		#endregion skill package

		#region user package		

		/// <summary>
		/// Shows real-time notices from a packed string and remembers the highest notice id in the
		/// LastRealTimeNotice preference.
		/// </summary>
		public static void Recv_SOCKET_REALTIMENOTICE_ACK( SOCKET_REALTIMENOTICE_ACK packet )
		{
			//RESULT1|PARAM1|PARAM2|PARAM3|PARAM4#RESULT1|PARAM1|PARAM2|PARAM3|PARAM4#.....
			if( packet.rtmsg.Length == 0 )
				return ;
				
			// Records split on ServerInfoSeperator with empty entries dropped. Each record splits
			// on RewardSeperator with empties kept, so that fields stay at fixed positions. A
			// record needs at least five fields: type, three params, notice id.
			string[] Strings = packet.rtmsg.Split( GAME.CharDefine.ServerInfoSeperator, StringSplitOptions.RemoveEmptyEntries ) ;
			if( Strings.Length < 1 )
				return ;

			// 이전 realtimenotice ID를 얻어온다.
			long oldnoticeId = long.Parse( PlayerPrefs.GetString( "LastRealTimeNotice", "0" ) ) ;
			// An unset preference reads as 0 above; this local starts at 0 and keeps the largest
			// id among the shown records.
			long newnoticeId = 0 ;

			for( int i=0; i<Strings.Length; ++i )
			{
				string[] parms = Strings[i].Split( GAME.CharDefine.RewardSeperator, StringSplitOptions.None ) ;
				if(parms.Length < 5)
					continue ;
				
				// int.Parse and long.Parse below throw on a malformed field. That ends the whole
				// loop, so later records are lost and the pref is never updated.
				int mgtype = int.Parse(parms[0]); 
				string param1 = parms[1] ;
                string param2 = parms[2];
                string param3 = parms[3];

				long noticeid = long.Parse( parms[4] ) ;
				
				// Type 0 carries ready-made text in param1. Any other type looks up a template
				// named "realtimemsg" plus the type and fills its [P1]..[P3] slots.
				if( mgtype == 0 )
				{
                    // Every /am marker is removed from type 0 text before display.
                    param1 = param1.Replace("/am",string.Empty) ;
					TSingleton<GkUIManager>.Instance.SetRealtimeNotice( param1 ) ;
				}
				else
				{
                    string Buffer =  TSingleton<GkTextManager>.Instance.GetTextFromUI("realtimemsg" + mgtype.ToString());
					// If there is no template for this type, the record is skipped. Its notice id
					// then does not count toward the stored maximum.
					if( Buffer == null || Buffer.Length == 0 )
						continue ;

					Buffer = Buffer.Replace( "[P1]", param1 ) ;										
					// Type 2 looks P2 up as system text. Type 3 uses a map name for P2 and shows
					// P3 as No. plus the value, e.g. No.12. Type 4 uses a map name and an item
					// name. Other types insert the raw params.
					switch( mgtype )
					{
						case 2 : Buffer = Buffer.Replace( "[P2]", TSingleton<GkTextManager>.Instance.GetTextFromSystem( param2 ) ) ; break ;
						case 3 : Buffer = Buffer.Replace( "[P2]", TSingleton<GkTextManager>.Instance.GetTextFromMap( param2 ) ) ; Buffer = Buffer.Replace( "[P3]", "No."+ param3) ; break ;
						case 4 : Buffer = Buffer.Replace( "[P2]", TSingleton<GkTextManager>.Instance.GetTextFromMap( param2 ) ) ; Buffer = Buffer.Replace( "[P3]", TSingleton<GkTextManager>.Instance.GetTextFromItem( param3 ) );	break ;
						default	: Buffer = Buffer.Replace( "[P2]", param2 ) ; Buffer = Buffer.Replace( "[P3]", param3 ) ;	break ;
					}

					TSingleton<GkUIManager>.Instance.SetRealtimeNotice( Buffer ) ;
				}

                // 가장 추출 noticeid 가장 큰값으로 추출해 놓는다.
				if( newnoticeId < noticeid )
                    newnoticeId = noticeid;
			}
			
			// 이전 noticeid 보다 현재 notcieid가 큰경우 notice에 대한 prefs update를 한다.
			if( oldnoticeId < newnoticeId )
			{
				// Notices are shown whatever their id; the stored id only moves upward. Example:
				// ids 5, 9 and 7 with 8 stored write 9; with 10 stored nothing is written.
				PlayerPrefs.SetString( "LastRealTimeNotice", newnoticeId.ToString() ) ; // to update prefs
			}
		}

        /// <summary>
        /// Passes the chat mode, sender name and text to the UI unchanged.
        /// </summary>
        public static void Recv_SOCKET_CHAR_CHAT_ACK( SOCKET_CHAR_CHAT_ACK packet )
        {
            TSingleton<GkUIManager>.Instance.ReceiveChatPacket(packet.chatmode, packet.charname, packet.chatmsg);
        }
        
        /// <summary>
        /// Moves another character in the village toward the reported point; the local character's
        /// own move echo is dropped.
        /// </summary>
        public static void Recv_SOCKET_CHAR_MOVEPOS_ACK( SOCKET_CHAR_MOVEPOS_ACK packet )
        {
            if (packet.c == TSingleton<GameClient>.Instance.CharUnique )
                return ;

            // A unique not cached as a GkCharUser is ignored.
            GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharUnique( packet.c ) as GkCharUser ;
            if( kChar != null )
            {
                kChar.MoveChar(packet.x, packet.y, packet.z);
            }
        }

        /// <summary>
        /// Applies a learned vocation to the user character in slot 1. EXP and master vocation are
        /// set, a visible info dialog is redrawn with an effect and a sound, and the learnvoc
        /// notice shows in any case.
        /// </summary>
        public static void Recv_SOCKET_CHAR_VOCLEARN_ACK(SOCKET_CHAR_VOCLEARN_ACK packet)
        {
            if( packet.result != 0 )
                return ;
                
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
            if (kChar != null)
            {
                kChar.GetStatInfo().SetExp(packet.charexp);
                // Written straight into the stat field, with no setter.
                kChar.GetStatInfo().m_nMasterVocation = packet.mastervoc ;
				
                CharInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg;
                if (dlg != null && dlg.IsShow() == true)
                {
                    dlg.SetCharInfo();
                    dlg.ClearVocationList();
                    // The last two numbers differ from Recv_SOCKET_CHAR_VOCENHANCE_ACK, which
                    // passes 50 and 2.0.
                    dlg.PushCharEffect(GAME.eEffectType.EFFECT_LEVELUP, 50.0f, 1.0f);
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_CELEBRATE");
                }

                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("learnvoc");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
			}
        }
        
        /// <summary>
        /// Applies a vocation change to any cached character by unique. The local character gets
        /// the full dialog refresh and notice, while another character only gets the effect and
        /// sound.
        /// </summary>
        public static void Recv_SOCKET_CHAR_VOCENHANCE_ACK(SOCKET_CHAR_VOCENHANCE_ACK packet)
        {
            if( packet.result != 0 )
                return ;

			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharUnique( packet.charunique ) as GkCharUser ;
			if( kChar != null )
			{
				kChar.SetCharVocation( packet.vocation ) ;
				
				GkCharStatInfo kStatInfo = kChar.GetStatInfo();
				// The five base stats are overwritten directly from the packet values.
				kStatInfo.m_nSTR = packet.charstr;
				kStatInfo.m_nDEX = packet.chardex;
				kStatInfo.m_nPHY = packet.charphy;
				kStatInfo.m_nINT = packet.charint;
				kStatInfo.m_nLUC = packet.charluc;
				kStatInfo.m_nMasterVocation = packet.mastervoc ;
                kStatInfo.SetExp(packet.charexp);
				
				// Runs for every character, before the branch on ID.
				kChar.UpdateCharNameObject() ;
                if (kChar.GetID() == 1)
                {
				
                    CharInfoDlg charInfoDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg ;
					if( charInfoDlg != null && charInfoDlg.IsShow() == true )
					{
						charInfoDlg.SetCharInfo();
						charInfoDlg.ClearVocationList();
                        charInfoDlg.PushCharEffect(GAME.eEffectType.EFFECT_LEVELUP, 50.0f, 2.0f);
						TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_CELEBRATE" ) ; 
					}

                    string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("enhancevoc");
                    TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
                }
                else
                {
                    // 파티원이 전직한 경우 - 전직 연출과 간단한 공지만 출력한다.
                    TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_LEVELUP, kChar.GetCharPos()) ;
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_CELEBRATE");
                }
			}
        }

        /// <summary>
        /// Sets the stats, bonus HP and MP and EXP of the user character in slot 1 after a stat
        /// increase, then recomputes its maxima.
        /// </summary>
        public static void Recv_SOCKET_CHAR_INCSTAT_ACK(SOCKET_CHAR_INCSTAT_ACK packet)
        {
            if (packet.result != 0)
				return ;
				
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if( kChar != null )
			{
                GkCharStatInfo kStatInfo = kChar.GetStatInfo();
				kStatInfo.m_nSTR = packet.charstr;
				kStatInfo.m_nDEX = packet.chardex;
				kStatInfo.m_nPHY = packet.charphy;
				kStatInfo.m_nINT = packet.charint;
				kStatInfo.m_nLUC = packet.charluc;
				kStatInfo.m_nAddHP = packet.addhp ;
				kStatInfo.m_nAddMP = packet.addmp ;
				kStatInfo.SetExp(packet.charexp);

				// Called after every stat field is written, as Recv_SOCKET_LOAD_CHAR_ACK also does
				// after SetStatInfo.
				kChar.SetMaxHPMP() ;

				CharInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg ;
				if( dlg != null && dlg.IsShow() == true )
				{
					dlg.SetCharInfo() ;
				}
			}
        }

        /// <summary>
        /// Sets current HP and MP of a cached user character found by char id.
        /// </summary>
        public static void Recv_SOCKET_CHAR_HPMP_ACK(SOCKET_CHAR_HPMP_ACK packet)
        {
            if (packet.result == 0)
            {
                GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharID( packet.charid ) as GkCharUser ;
				if( kChar != null )
				{
					kChar.SetChangeHP( packet.charhp ) ;
					kChar.SetChangeMP( packet.charmp ) ;
				}
            }
        }

		/// <summary>
		/// Refreshes map clear data and the group's clear summary, then redraws the map clear
		/// dialog for the group.
		/// </summary>
		public static void Recv_SOCKET_MAPCLEAR_GET_ACK( SOCKET_MAPCLEAR_GET_ACK packet )
		{
			// 가장 최근 데이터로 맵클리어 정보를 갱신
			if( packet.result == 0 )
			{
				TSingleton<GkMapManager>.Instance.SetMapClearInfo( packet.clearinfo ) ;
			}
			
			// 스테이지 클리어 정보에 ntry를 전체 체크한 값을 넣어준다. 
			TSingleton<GkMapManager>.Instance.SetGroupClearInfo( packet.groupnum ) ;
			
			// 해당스테이지에 맞춰서 리스트를 갱신 (성공이든 실패든 마찬가지 전체맵정보를 다시 받은 이후로는 재계산)
			MapClearDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MAPCLEAR_DLG) as MapClearDlg;
			if( dlg != null )
			{
				// Drawn for packet.groupnum on both success and failure.
				dlg.SetMapInfo( packet.groupnum ) ;
			}
		}
		
		/// <summary>
		/// On success stores one map's clear counters, keys and up to two reward items, and shows
		/// any items in the item-get and reward-notice dialogs.
		/// </summary>
		public static void Recv_SOCKET_MAPCLEAR_UPDATE_ACK( SOCKET_MAPCLEAR_UPDATE_ACK packet )
		{
			// 맵클리어 정보 갱신 - 해당 맵클리어 보상으로 아이템을 획득한 경우 아이템 정보도 같이 갱신
			if( packet.result == 0 )
			{
				TSingleton<GkMapManager>.Instance.SetMapClearInfo( packet.mapindex, packet.ntry, 
											packet.nkill, packet.ndie, packet.nclear ) ;
				
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar != null )
				{
					kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 );
				}
				
				// 보상으로 획득한 아이템을 표시해준다.
				int drop1 = 0 ;
                int dropnum1 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item1, true);
                if (dropnum1 > 0)
				{
					GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.item1 ) ;
					if( pkData != null )
						drop1 = pkData.nItemUnique ;
				}
					
				int drop2 = 0 ;
                int dropnum2 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item2, true);
                if (dropnum2 > 0)
				{
					GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.item2 ) ;
					if( pkData != null )
						drop2 = pkData.nItemUnique ;
				}
					
				// The dialogs open if either slot has an item, and both slots are passed, so an
				// empty slot goes in with id 0.
				if( drop1 > 0 || drop2 > 0 )
				{
					ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
					if( dlg != null )
					{
						dlg.ClearItem() ;
						dlg.AddItemInfo( drop1, dropnum1 ) ;
						dlg.AddItemInfo( drop2, dropnum2 ) ;
						dlg.ShowItemGet() ;
					}
						
					// 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
					RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
					if( noticeDlg != null )
					{
						noticeDlg.SetNoticeItem(  drop1, dropnum1 ) ;
						noticeDlg.SetNoticeItem(  drop2, dropnum2 ) ;
					}
				}
			}
		}
		
		/// <summary>
		/// Result 0 spends keys and enters the packet's dungeon map with its difficulty. Result 5
		/// means a wrong map, and every other code a key problem; both play the error sound.
		/// </summary>
		public static void Recv_SOCKET_MAPENTER_KEY_ACK( SOCKET_MAPENTER_KEY_ACK packet )
		{
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if( kChar == null )
				return ;
				
			if( packet.result == 0 )
			{
				kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 ) ;
				
				TSingleton<GkMapManager>.Instance.SetTargetMapIndex( packet.mapindex ) ;
				TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;

				// Difficulty is the packet's ratio, assigned after the scene move is requested.
				GkBattleManager.Difficulty = packet.ratio ;

				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX, "SFX_WARP" ) ;
			}
			else if( packet.result == 5 )
			{
				string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("wrongmap");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_ERROR" ) ;
			}
			else
			{
				string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("keycheck");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_ERROR" ) ;
			}
		}
		
		/// <summary>
		/// Same flow as the key entry, but the cost is an inventory item. Difficulty is not set
		/// here, so the static value from the previous entry stays.
		/// </summary>
		public static void Recv_SOCKET_MAPENTER_BADGE_ACK( SOCKET_MAPENTER_BADGE_ACK packet )
		{
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if( kChar == null )
				return ;

			if( packet.result == 0 )
			{
                TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
				TSingleton<GkMapManager>.Instance.SetTargetMapIndex( packet.mapindex ) ;
				TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;

				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX, "SFX_WARP" ) ;
			}
			else if( packet.result == 5 )
			{
				string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("wrongmap");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_ERROR" ) ;
			}
			else
			{
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("itemcheck");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_ERROR" ) ;
			}
		}

        /// <summary>
        /// Applies a soul buff on success; results other than 0 are ignored.
        /// </summary>
        public static void Recv_SOCKET_SOULBUFF_SET_ACK(SOCKET_SOULBUFF_SET_ACK packet)
        {
			if( packet.result == 0 )
			{
				// Looked up by unique, so the buff can belong to any cached character.
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetCharByCharUnique( packet.charunique ) as GkCharUser;
				if( kChar == null )
					return ;
					
				// Only ID 1 gets the soulstone count. Other characters only take the buff.
				if( kChar.GetID() == 1 )
				{
					kChar.SetSoulstone( packet.soulstone );
					kChar.SetBuffInfo( packet.buffinfo ) ;
				}
				else
				{
					kChar.SetBuffInfo( packet.buffinfo ) ;
				}
			}
        }
		#endregion user package
		
		#region inventory package

        /// <summary>
        /// On success refreshes the skill list of the user character in slot 1, deducts the spent
        /// item and announces the skill.
        /// </summary>
        public static void Recv_SOCKET_SKILL_LEARN_ACK(SOCKET_SKILL_LEARN_ACK packet)
        {
            if (packet.result == 0)
            {
				// 스킬 정보 갱신 
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
				if( kChar != null )
				{
					kChar.SetSkillInfo( packet.skillinfo ) ;
				}
				
				// 아이템 차감 처리하기 
				string strItemInfo = string.Format( "{0},{1}", packet.itemunique, packet.itemnum ) ;
				// The item unique and count are packed as unique,count for SetInventoryData.
				// Example: unique 3001 and count 2 give 3001,2.
				TSingleton<GkItemManager>.Instance.SetInventoryData( strItemInfo, true ) ;

                SkillInfoDlg skillInfoDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
				if( skillInfoDlg != null && skillInfoDlg.IsShow() == true )
				{
					// Only a visible skill dialog rebuilds its list.
					skillInfoDlg.ResetSkillList() ;
				}
				
				// 획득한 스킬명
				SKILL_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo( packet.skillid.ToString() ) ;
				if( pkInfo != null )
				{
					// The learnskill template takes the skill name as {0}; an unknown skill id
					// shows no notice.
					string text = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("learnskill"), pkInfo.SKILLNAME ) ;
					TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
				}
            }
        }

        /// <summary>
        /// Sets a new grade on one skill and the remaining crystals of the user character in slot
        /// 1.
        /// </summary>
        public static void Recv_SOCKET_SKILL_ENHANCE_ACK(SOCKET_SKILL_ENHANCE_ACK packet)
        {
            if (packet.result == 0)
            {
				// 스킬 정보 갱신 
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
				if( kChar != null )
				{
					GkCharSkillInfo kSkill = kChar.GetSkillInfo( packet.skillid ) ;
					if( kSkill != null )
					{
						// The grade is written into the cached skill object directly. A skill the
						// character lacks is skipped, but the crystals still update.
						kSkill.m_nGrade = packet.skillgrade ;
					}
					
					kChar.SetCrystal( packet.crystal ) ;
				}

                SkillInfoDlg skillInfoDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
				if( skillInfoDlg != null && skillInfoDlg.IsShow() == true )
				{
					skillInfoDlg.ResetSkillList() ;
				}
            }
        }
		
		#endregion inventory package        


        #region stage ranking map info
        
        /// <summary>
        /// Stores the map top-ranker list and the player's own entry on success; no dialog is
        /// refreshed here.
        /// </summary>
        public static void Recv_SOCKET_MAP_RANKER_ACK(SOCKET_MAP_RANKER_ACK packet)
        {
            if (packet.result == 0)
            {
				// 정보 저장 
				TSingleton<GkMapManager>.Instance.SetTopRankerInfo( packet.rankinfo, packet.myinfo ) ;
            }
        }

        /// <summary>
        /// Stores the new top rankers and redraws their dialog on success.
        /// </summary>
        public static void Recv_SOCKET_MAP_RANKERNEW_ACK(SOCKET_MAP_RANKERNEW_ACK packet)
        {
            if (packet.result == 0)
            {
				// 정보 저장 
				TSingleton<GkMapManager>.Instance.SetTopRankerNewInfo( packet.rankinfo ) ;

                // 정보 갱신 
                NewRankerInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<NewRankerInfoDlg>(eUIDialogID.UID_NEWTOPRANKER_DLG);
                if (dlg != null)
                {
					dlg.SetNewRankerInfo() ;
                }
            }
        }
        #endregion stage ranking map info
		
        #region stage ranking package
		
		/// <summary>
		/// Stores a map's stage ranking and its saved EXP, then lets the stage battle dialog show
		/// the ranking.
		/// </summary>
		public static void Recv_SOCKET_STAGERANK_GET_ACK( SOCKET_STAGERANK_GET_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				TSingleton<GkMapManager>.Instance.SetStageRankInfo( packet.mapid, packet.rankinfo ) ;

				// The saved EXP is packed as mapid,savedexp so it goes through the same
				// SetMapExpInfo store as versus EXP, always with week 0.
				string mapinfo = string.Format( "{0},{1}", packet.mapid, packet.savedexp ) ;
				TSingleton<GkMapManager>.Instance.SetMapExpInfo( mapinfo, 0 ) ;
				
				StageBattleDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_STAGEBATTLE_DLG) as StageBattleDlg;
				if( dlg != null )
				{
					dlg.ShowStageRanking() ;
				}
			}
		}
		
		/// <summary>
		/// Replaces one rank slot of a map. The dialog slot is redrawn even on failure. This is
		/// also where the update request sent by Recv_SOCKET_STAGERANK_BATTLE_ACK is answered.
		/// </summary>
		public static void Recv_SOCKET_STAGERANK_UPDATE_ACK( SOCKET_STAGERANK_UPDATE_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				TSingleton<GkMapManager>.Instance.SetStageRankData( packet.mapid, packet.rank, packet.rankdata ) ;
			}

			StageBattleDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_STAGEBATTLE_DLG) as StageBattleDlg;
			if( dlg != null )
			{
				dlg.UpdateRankSlot( packet.mapid, packet.rank ) ; 
			}
		}

		/// <summary>
		/// Pays a stage-rank reward: EXP, gold, the player's own rank info and one item, then
		/// refreshes the rank slot and shows the reward.
		/// </summary>
		public static void Recv_SOCKET_STAGERANK_REWARD_ACK( SOCKET_STAGERANK_REWARD_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar == null )
					return ;
				
				long nChangeExp = kChar.SetCurrentExp( packet.charexp ) ;
				
				int nDropGold = kChar.SetGoldcoin( packet.goldcoin ) ;
				
				TSingleton<GkMapManager>.Instance.UpdateMyStageRank( packet.myinfo ) ;
				
				int nGetRewardItemID = 0 ;
                int nGetRewardCount = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
                if (nGetRewardCount > 0)
				{
					GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.iteminfo ) ;
					if( pkItemData != null )
					{
						nGetRewardItemID = pkItemData.nItemUnique ;
					}

                    ItemGetDlg getDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                    if (getDlg != null)
                    {
                        getDlg.SetItemInfo(nGetRewardItemID, nGetRewardCount);
                    }


                    // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
                    RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                    if (noticeDlg != null)
                    {
                        noticeDlg.SetNoticeItem( nGetRewardItemID, nGetRewardCount);
                    }
				}

				// 랭킹 정보 갱신 
				StageBattleDlg dlg2 = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_STAGEBATTLE_DLG) as StageBattleDlg;
				if( dlg2 != null )
				{
					// The map id comes from the dialog's current selection, paired with the
					// packet's rank.
					dlg2.UpdateRankSlot( dlg2.GetCurrentMapID(), packet.rank );
				}
				
				// 리워드 결과를 표시 
				RankRewardDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_RANKREWARD_DLG) as RankRewardDlg ;
				if( dlg != null ) 
				{
					// true marks a stage-rank reward, where the versus reward handler passes
					// false.
					dlg.SetRewardData( nChangeExp, nDropGold, true, nGetRewardItemID, nGetRewardCount ) ;
				}
				
				// 리워드 결과 사운드 플레이 
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX, "SFX_GOLD");
			}
		}
		
		#endregion stage ranking package
		
		#region chat package		

		/// <summary>
		/// Adds a join line to the private chat and shows the dialog if hidden; a failed join shows
		/// chatfail2 instead.
		/// </summary>
		public static void Recv_SOCKET_CHATJOIN_ACK( SOCKET_CHATJOIN_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				PrivateChatDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<PrivateChatDlg>(eUIDialogID.UID_PRIVATECHAT_DLG) ;
				if( dlg != null )
				{
					// An empty message with the join flag set; the leave handler sets the next
					// flag instead.
					dlg.AddChatLine( packet.charname, string.Empty, true, false, false ) ;
					if( dlg.IsShow() == false )
						dlg.SetShow( true ) ;
				}
			}
			else 
			{
				string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("chatfail2");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
			}				
		}
		
		/// <summary>
		/// Appends a private chat message in pieces, only while the chat dialog exists and is
		/// visible.
		/// </summary>
		public static void Recv_SOCKET_CHATMSG_ACK( SOCKET_CHATMSG_ACK packet ) 
		{
			PrivateChatDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<PrivateChatDlg>(eUIDialogID.UID_PRIVATECHAT_DLG) ;
			if( dlg != null && dlg.IsShow() == true )
			{
				// line length limitation check.
				if( packet.chatmsg.Length > 30 )
				{
					// Example: a 75-character message becomes 0-29, 30-59 and 60-74, and a
					// 45-character one becomes 0-29 and 30-44. Exactly 60 takes the two-line
					// branch. Everything past 60 goes into the third line whole, so a
					// 100-character message ends with a 40-character line.
					string msg = packet.chatmsg.Substring( 0, 30 ) ;
					dlg.AddChatLine( packet.charname,msg, false, false, false ); 
					
					if( packet.chatmsg.Length > 60 )
					{
						msg = packet.chatmsg.Substring( 30, 30 ) ;
						// The last flag is true for continuation lines and false for the first.
						dlg.AddChatLine( packet.charname,msg, false, false, true ); 
						
						msg = packet.chatmsg.Substring( 60, packet.chatmsg.Length-60 ) ;
						dlg.AddChatLine( packet.charname,msg, false, false, true );
					}
					else
					{
						msg = packet.chatmsg.Substring( 30, packet.chatmsg.Length-30 ) ;
						dlg.AddChatLine( packet.charname,msg, false, false, true );
					}
				}
				else
				{
					dlg.AddChatLine( packet.charname, packet.chatmsg, false, false, false ); 
				}
			}
		}

		/// <summary>
		/// Adds a leave line for the named character to a visible private chat.
		/// </summary>
		public static void Recv_SOCKET_CHATLEAVE_ACK( SOCKET_CHATLEAVE_ACK packet ) 
		{
			PrivateChatDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<PrivateChatDlg>(eUIDialogID.UID_PRIVATECHAT_DLG) ;
			if( dlg != null && dlg.IsShow() == true )
			{
				dlg.AddChatLine( packet.charname, string.Empty, false, true, false ) ;
			}
		}
		
		#endregion chat package	
		
		#region friend package

		/// <summary>
		/// Asks the player whether to accept a friend invitation, unless GOpInvFriend is positive.
		/// </summary>
		public static void Recv_SOCKET_FRIEND_ACCEPT_ACK( SOCKET_FRIEND_ACCEPT_ACK packet)
        {
            int nNoFriendInv = PlayerPrefs.GetInt("GOpInvFriend");

			// 친구 초대 차단 설정시 처리
            if( nNoFriendInv > 0)
            {
                return;
            }
			
            // UI
            string msgbuf = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("friendaccept"), packet.fromname);
            // The sender's unique goes with the box as a string, tied to the accept-friend button
            // event.
            TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg( 
				msgbuf, 
				packet.fromunique.ToString(), eUIButtonEvent.UIBTNEVENT_ACCEPTFRIEND ) ;
        }

		/// <summary>
		/// Adds a friend entry from finfo, refreshes that character's name info if it is cached,
		/// and redraws the friend dialog.
		/// </summary>
		public static void Recv_SOCKET_FRIEND_MAKE_ACK( SOCKET_FRIEND_MAKE_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
			TSingleton<GkCharManager>.Instance.SetFriendInfo( -1, packet.finfo ) ;

			GkCharUser enemyChar = TSingleton<GkCharManager>.Instance.GetCharByCharID( packet.fid ) as GkCharUser ;
			if( enemyChar != null )
			{
				// Only a character already cached by char id gets its name info refreshed.
				enemyChar.SetFriendNameInfo() ;
			}
			
			FriendInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FRIENDINFO_DLG ) as FriendInfoDlg;
			if( dlg != null )
			{
				dlg.SetFriendInfo() ;
			}
		}

		/// <summary>
		/// Removes a friend, then refreshes that character's name info and the friend dialog.
		/// </summary>
		public static void Recv_SOCKET_FRIEND_DEL_ACK( SOCKET_FRIEND_DEL_ACK packet )
		{
			if( packet.result != 0 )
				return ;

			// Removed before SetFriendNameInfo runs on the same char id.
			TSingleton<GkCharManager>.Instance.DeleteFriend( packet.fid ) ;

			GkCharUser enemyChar = TSingleton<GkCharManager>.Instance.GetCharByCharID( packet.fid ) as GkCharUser ;
			if( enemyChar != null )
			{
				enemyChar.SetFriendNameInfo() ;
			}
			
			FriendInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FRIENDINFO_DLG ) as FriendInfoDlg;
			if( dlg != null )
			{
				dlg.SetFriendInfo() ;
			}
		}		
		
		/// <summary>
		/// Stores the friend list. For characters at level 21 or above with a saved friend still on
		/// the list, it then asks for that friend's battle skills.
		/// </summary>
		public static void Recv_SOCKET_FRIEND_LIST_ACK( SOCKET_FRIEND_LIST_ACK packet )
		{
			TSingleton<GkCharManager>.Instance.SetFriendList( packet.flist ) ;
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			// Characters below level 21 clear the saved friend choice.
			if( kChar.GetCharLevel() < 21 )
			{
				// Writing 0 clears the saved choice before returning, and no friend-skill request
				// is sent.
				PlayerPrefs.SetString( "SaveUseFriend", "0" ) ;
				return ;
			}
			
			long nFriendId = TSingleton<GkCharManager>.Instance.GetUseFriendID() ;
			if( nFriendId > 0 )
			{	
				// A saved friend who is no longer on the list is cleared, so no friend-skill
				// request goes out for them.
				if( TSingleton<GkCharManager>.Instance.GetFriendInfo( nFriendId ) == null )
				{
					PlayerPrefs.SetString( "SaveUseFriend", "0" ) ;
					return ;
				}

				// 친구추가 실패시 친구스킬 요청 패킷을 보내지 않도록 예외처리
				SOCKET_FRIEND_SKILL_REQ pkSendPacket = new SOCKET_FRIEND_SKILL_REQ() ;
				pkSendPacket.fid = nFriendId ;
				// The reply is handled by Recv_SOCKET_FRIEND_SKILL_ACK.
				TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_FRIEND_SKILL_REQ, pkSendPacket ) ;
			}
		}

		public static void Recv_SOCKET_FRIEND_SKILL_ACK( SOCKET_FRIEND_SKILL_ACK packet )
		{
			// Friend stats apply only to the friend currently in use, so late replies for others
			// are ignored.
			if( TSingleton<GkCharManager>.Instance.GetUseFriendID() == packet.fid )
			{
				TSingleton<GkCharManager>.Instance.SetFriendBattleSkill( packet.skillinfo, packet.autoskill ) ;
				TSingleton<GkCharManager>.Instance.SetFriendStatInfo( packet.charstr, packet.chardex, packet.charphy, packet.charint, packet.charluc, packet.charhp, packet.charmp, packet.addhp, packet.addmp ) ;
			}
		}

		/// <summary>
		/// Credits friend EXP to the user character in slot 1 and announces the friend's stored EXP
		/// reward in chat and as a notice.
		/// </summary>
		public static void Recv_SOCKET_FRIEND_REWARD_ACK( SOCKET_FRIEND_REWARD_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser ;
			if( kChar != null )
			{
				kChar.GetStatInfo().SetExp( packet.charexp ) ;
				
				CharInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg ;
				if( dlg != null && dlg.IsShow() == true )
				{
					dlg.SetCharInfo() ; 
				}

				GkCharFriendInfo pkFriendInfo = TSingleton<GkCharManager>.Instance.GetFriendInfo( packet.fid ) ;
				if( pkFriendInfo != null )
				{
					// The gotexp template takes the reward as {0} and the friend's name as {1};
					// the amount comes from the cached friend info, not from the packet.
					string sBuffer = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("gotexp"), pkFriendInfo.m_nExpReward, pkFriendInfo.m_kMakeInfo.CharName ) ;
					// The mode is cast to int for this call, while other chat calls in this class
					// pass the enum or the packet's mode.
					TSingleton<GkUIManager>.Instance.ReceiveChatPacket( (int)TelviNex.eChatMsgMode.NOTICE, string.Empty, sBuffer ) ;
					TSingleton<GkUIManager>.Instance.SetGeneralNotice( sBuffer );
					// The EXP reward is reset after display, so it is shown once.
					pkFriendInfo.m_nExpReward = 0 ;
				}
			}
		}

		#endregion friend package

		#region fight user package		

		/// <summary>
		/// Gives the fight user dialog the target's unique, total fee and reward.
		/// </summary>
		public static void Recv_SOCKET_FIGHT_TOTALFEE_ACK( SOCKET_FIGHT_TOTALFEE_ACK packet ) 
		{
			FightUserDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FIGHTUSER_DLG) as FightUserDlg;
			if( dlg != null )
			{
				dlg.SetFightInfo( packet.charunique, packet.totalfee, packet.reward ) ;
			}
		}
		
		/// <summary>
		/// On success sets gold, stores the opponent's stats on the fight clone and enters dungeon
		/// map 6.
		/// </summary>
		public static void Recv_SOCKET_FIGHT_USER_ACK( SOCKET_FIGHT_USER_ACK packet ) 
		{
			if( packet.result != 0 )
				return ;

			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( kChar == null )
				return ;

            kChar.SetGoldcoin( packet.goldcoin ) ;
			
			GkCharCloneInfo pkCharInfo = TSingleton<GkCharManager>.Instance.GetFightUser() ;
			// The clone receives stats only; no name or skill data is set here.
			pkCharInfo.SetStatInfo( packet.charstr, packet.chardex, packet.charphy, packet.charint, packet.charluc, packet.charhp, packet.charmp, packet.addhp, packet.addmp ) ;
			
			TSingleton<GkMapManager>.Instance.SetTargetMapIndex( 6 ) ;
            TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;
		}

		/// <summary>
		/// Shows a fight result. On success it also updates gold and keys, plays a win or lose
		/// animation and sends a jackpot line when reward is positive. On failure the dialog gets
		/// reward 0.
		/// </summary>
		public static void Recv_SOCKET_FIGHT_RESULT_ACK( SOCKET_FIGHT_RESULT_ACK packet ) 
		{
			if( packet.result == 0 )
			{
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar != null )
				{
					kChar.SetGoldcoin( packet.goldcoin );
					kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 );
					
					if( packet.fight > 0 )
						kChar.SetAnimation( GAME.eCharAniType.Stay2 ) ;
					else
					{
						kChar.SetAnimation( GAME.eCharAniType.Tired1);
					}
					
					if( packet.reward > 0 )
					{
						string buf = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("fightjackpot"), kChar.GetCharName(), packet.reward );
						// This is the only chat line in this class passed to SendChatPacket; the
						// others go to ReceiveChatPacket.
						TSingleton<GkUIManager>.Instance.SendChatPacket( TelviNex.eChatMsgMode.NOTICE, buf ) ;
					}
				}
			
				FightResultDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FIGHTRESULT_DLG) as FightResultDlg;
				if( dlg != null )
				{
					dlg.SetFightResultInfo( packet.fight, packet.totalfee, packet.reward ) ;
				}
			}
			else
			{
				FightResultDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_FIGHTRESULT_DLG) as FightResultDlg;
				if( dlg != null )
				{
					dlg.SetFightResultInfo( packet.fight, packet.totalfee, 0 ) ;
				}
			}
		}
		
		#endregion fight user package

		#region game package		

		/// <summary>
		/// Applies a coupon, showing changes in crystal, soulstone, gold and keys in the reward
		/// notice. On failure, crystal -2 means the promotion was already used; every other failure
		/// shows couponfail.
		/// </summary>
		public static void Recv_SOCKET_COUPON_USE_ACK( SOCKET_COUPON_USE_ACK packet )
		{
			if( packet.result == 0 )
			{
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar != null )
				{
					int changeCrystal = kChar.SetCrystal( packet.crystal ) ;
					int changeSoulstone = kChar.SetSoulstone( packet.soulstone ) ;
					int changeGoldcoin = kChar.SetGoldcoin( packet.goldcoin ) ;
					
					// Key deltas are taken before SetKeyInfo overwrites the counts. Example: 3
					// held and 5 received shows 2.
					int changeKey1 = packet.key1 - kChar.GetKeyCount(1) ;
					int changeKey2 = packet.key2 - kChar.GetKeyCount(2) ;
					int changeKey3 = packet.key3 - kChar.GetKeyCount(3) ;
					
					kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 ) ;
					
                    // 보상 결과 표시 
					RewardNoticeDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
					if( dlg != null )
					{
						dlg.SetNoticeCrystal( changeCrystal ) ;
						dlg.SetNoticeSoulstone( changeSoulstone ) ;
						dlg.SetNoticeGold( changeGoldcoin ) ;
						dlg.SetNoticeKey( 1, changeKey1 ) ;
						dlg.SetNoticeKey( 2, changeKey2 ) ;
						dlg.SetNoticeKey( 3, changeKey3 ) ;
                    }
				}
				
                // The sound and the success notice play even without a local character.
                TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_GETITEM" ) ;
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("couponsuccess");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
            }
			else if( packet.crystal == -2 )
			{
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("couponsamepromo");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
			}
			else
			{
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("couponfail");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
			}
		}

        /// <summary>
        /// When the server reports waiting mail, requests the list from the last known post id, in
        /// the saved language option with default 0.
        /// </summary>
        public static void Recv_SOCKET_POSTAL_CHECK_ACK(SOCKET_POSTAL_CHECK_ACK packet)
        {
            if (packet.postnum > 0)
            {
                SOCKET_POSTAL_LIST_REQ sendpkt = new SOCKET_POSTAL_LIST_REQ();
                sendpkt.postid = TSingleton<GkCharManager>.Instance.GetLastPostID();
                sendpkt.langtype = PlayerPrefs.GetInt("GOpLanguage", 0);
                // Answered by Recv_SOCKET_POSTAL_LIST_ACK.
                TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_POSTAL_LIST_REQ, sendpkt);
            }
        }

        /// <summary>
        /// Stores the mail list and redraws a visible postal dialog.
        /// </summary>
        public static void Recv_SOCKET_POSTAL_LIST_ACK(SOCKET_POSTAL_LIST_ACK packet)
        {
            TSingleton<GkCharManager>.Instance.SetPostList(packet.postlist);

            PostalDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_POSTAL_DLG) as PostalDlg;
            if (dlg != null && dlg.IsShow() == true)
                dlg.SetPostInfo();
        }

        /// <summary>
        /// Marks a post as read and refreshes the new-mail notice, which runs even for a post not
        /// in the cache.
        /// </summary>
        public static void Recv_SOCKET_POSTAL_READ_ACK(SOCKET_POSTAL_READ_ACK packet)
        {
            GkCharPostInfo pkInfo = TSingleton<GkCharManager>.Instance.GetPostInfo(packet.postid);
            if (pkInfo != null)
            {
                // The read state only rises: 1 is read, 2 is item taken. A read event never clears
                // a taken item.
                if (pkInfo.m_nReadMsg < 1)
                    pkInfo.m_nReadMsg = 1;
            }

            TSingleton<GkCharManager>.Instance.SetNoticeNewPostal();
        }

        /// <summary>
        /// Takes the items and crystals of a post: state 2, up to three items, crystals, then
        /// dialogs for whatever was gained.
        /// </summary>
        public static void Recv_SOCKET_POSTAL_ITEM_ACK(SOCKET_POSTAL_ITEM_ACK packet)
        {
            GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar();
            if (kChar == null)
                return;

            GkCharPostInfo pkInfo = TSingleton<GkCharManager>.Instance.GetPostInfo(packet.postid);
            if (pkInfo != null)
            {
                // The state is raised to 2 only if lower, following the same rising rule as the
                // read handler.
                if (pkInfo.m_nReadMsg < 2)
                    pkInfo.m_nReadMsg = 2;
            }

            // 보상으로 획득한 아이템을 표시해준다.
            int drop1 = 0;
            int dropnum1 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item1, true);
            if (dropnum1 > 0)
            {
                GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item1);
                if (pkData != null)
                    drop1 = pkData.nItemUnique;
            }

            int drop2 = 0;
            int dropnum2 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item2, true);
            if (dropnum2 > 0)
            {
                GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item2);
                if (pkData != null)
                    drop2 = pkData.nItemUnique;
            }

            int drop3 = 0;
            int dropnum3 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item3, true);
            if (dropnum3 > 0)
            {
                GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item3);
                if (pkData != null)
                    drop3 = pkData.nItemUnique;
            }

            // Crystals are set after the items; the returned change helps decide whether any
            // dialog opens.
            int changeCrystal = kChar.SetCrystal(packet.crystal);
            bool bGetItem = drop1 > 0 || drop2 > 0 || drop3 > 0;
            if (bGetItem || changeCrystal > 0)
            {
                ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                // The item dialog opens only for items, so crystal-only mail goes to the reward
                // notice alone.
                if (dlg != null && bGetItem)
                {
                    dlg.ClearItem();
                    dlg.AddItemInfo(drop1, dropnum1);
                    dlg.AddItemInfo(drop2, dropnum2);
                    dlg.AddItemInfo(drop3, dropnum3);
                    dlg.ShowItemGet();
                }

                // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
                RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                if (noticeDlg != null)
                {
                    noticeDlg.SetNoticeItem(drop1, dropnum1);
                    noticeDlg.SetNoticeItem(drop2, dropnum2);
                    noticeDlg.SetNoticeItem(drop3, dropnum3);
                    noticeDlg.SetNoticeCrystal(changeCrystal);
                }

                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_GETITEM");
            }
        }
		
		#endregion game package

        #region Professional Itemtrade

        /// <summary>
        /// Fills the trade dialog's market list for the item type and weapon type in the packet.
        /// </summary>
        public static void Recv_SOCKET_ITEMTRADE_LIST_ACK(SOCKET_ITEMTRADE_LIST_ACK packet)
        {
            ItemTradeDlg tradeDlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
            if (tradeDlg != null)
            {
                tradeDlg.SetTradeList(packet.itemtype, packet.weapontype, packet.tradelist);
            }
        }

        /// <summary>
        /// Replaces the player's own trade list in the trade dialog.
        /// </summary>
        public static void Recv_SOCKET_ITEMTRADE_MYLIST_ACK(SOCKET_ITEMTRADE_MYLIST_ACK packet)
        {
            ItemTradeDlg tradeDlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
            if (tradeDlg != null)
            {
                tradeDlg.SetMyTradeList(packet.tradelist);
            }
        }
        
        /// <summary>
        /// On success applies the inventory change for the new listing and refreshes the player's
        /// own trade list.
        /// </summary>
        public static void Recv_SOCKET_ITEMTRADE_INSERT_ACK(SOCKET_ITEMTRADE_INSERT_ACK packet)
        {
            if (packet.result == 0)
            {
                TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);

                ItemTradeDlg tradeDlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
                if (tradeDlg != null)
                {
                    tradeDlg.SetMyTradeList(packet.tradelist);
                }
            }
        }
        
        /// <summary>
        /// Collects one of the player's listings. Gold and item go to the player on success, and
        /// the listing leaves the own list even on failure.
        /// </summary>
        public static void Recv_SOCKET_ITEMTRADE_TAKE_ACK(SOCKET_ITEMTRADE_TAKE_ACK packet)
        {
            if (packet.result == 0)
            {
                GkCharUser charInfo = TSingleton<GkCharManager>.Instance.GetMyChar();
                if (charInfo == null)
                    return;

				
                // 골드지급 
                int gold = charInfo.SetGoldcoin(packet.goldcoin);
                // The notice shows only a gain. Example: 1000 held and 1500 received shows
                // rewardgold with 500.
                if (gold > 0)
                {
                    string text = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("rewardgold"), gold);
                    TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
                }

                // 아이템지급
                int nDropItem = 0;
                int nDropCount = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
                if (nDropCount > 0)
                {
                    GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.iteminfo);
                    if (pkItemData != null)
                    {
                        nDropItem = pkItemData.nItemUnique;
                    }

                    ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                    if (dlg != null)
                    {
                        dlg.SetItemInfo(nDropItem, nDropCount);
                    }

                    // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
                    RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                    if (noticeDlg != null)
                    {
                        noticeDlg.SetNoticeItem(nDropItem, nDropCount);
                    }
                }
            }

            ItemTradeDlg tradeDlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
            if (tradeDlg != null)
            {
                // Runs on failure too, so the listing leaves the own list in every case.
                tradeDlg.RemoveMyTradeInfo(packet.tid);
            }
        }

        /// <summary>
        /// Buys a market listing. Gold and item update on success, and the listing leaves the
        /// market list in every case.
        /// </summary>
        public static void Recv_SOCKET_ITEMTRADE_BUY_ACK(SOCKET_ITEMTRADE_BUY_ACK packet)
        {
            if (packet.result == 0)
            {
                GkCharUser charInfo = TSingleton<GkCharManager>.Instance.GetMyChar();
                if (charInfo == null)
                    return;

				
                // 골드지급 
                int gold = charInfo.SetGoldcoin(packet.goldcoin);

                // 아이템지급
                int nDropItem = 0;
                int nDropCount = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
                if (nDropCount > 0)
                {
                    GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.iteminfo);
                    if (pkItemData != null)
                    {
                        nDropItem = pkItemData.nItemUnique;
                    }

                    ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                    if (dlg != null)
                    {
                        dlg.SetItemInfo(nDropItem, nDropCount);
                    }

                    // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
                    RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                    if (noticeDlg != null)
                    {
                        noticeDlg.SetNoticeItem(nDropItem, nDropCount);
                    }
                }
            }

            ItemTradeDlg tradeDlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>(eUIDialogID.UID_ITEMTRADE_DLG);
            if (tradeDlg != null)
            {
                tradeDlg.RemoveTradeInfo(packet.tid);
            }
        }

        #endregion Professional Itemtrade

        #region context package
        
        /// <summary>
        /// Gives the battle wave dialog the list of wave rooms.
        /// </summary>
        public static void Recv_SOCKET_WAVE_LIST_ACK( SOCKET_WAVE_LIST_ACK packet ) 
		{
			BattleWaveDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveDlg>(eUIDialogID.UID_BATTLEWAVE_DLG) ; 
			if( dlg != null )
			{
				dlg.SetWaveDataInfo( packet.battlelist ) ;
			}
        }
		
		/// <summary>
		/// Joins a wave room. On success it stores room, round and member list, and only the
		/// joining local character moves from outside battle to dungeon map 9 with difficulty 1.
		/// Negative results show one of five messages.
		/// </summary>
		public static void Recv_SOCKET_WAVE_JOIN_ACK( SOCKET_WAVE_JOIN_ACK packet ) 
		{
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( kChar == null )
				return ;
				
			// Zero or higher is a successful join. Only the joining local character leaves the
			// village for the wave map.
			if( packet.result >= 0 )
			{
				// Stored for every success, whichever character cuid names and whatever the scene.
				TSingleton<GkBattleManager>.Instance.SetWaveRound( packet.roomid, packet.round);
				TSingleton<GkBattleManager>.Instance.SetWaveCharInfo( packet.clist ) ;
				
				if( GkScene.IsBattleScene() == false && packet.cuid == kChar.GetCharUnique() )
				{
					// The room list dialog is closed before the scene move.
					TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_BATTLEWAVE_DLG ) ;
                    TSingleton<GkMapManager>.Instance.SetTargetMapIndex( 9 ) ;
                    TSingleton<StageManager>.Instance.MoveStage( GkScene.SceneType.SCENE_DUNGEON ) ;
					
					// Difficulty is a static on GkBattleManager, so 1 stays until the next entry
					// sets it.
					GkBattleManager.Difficulty = 1;
					
					TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX, "SFX_WARP" ) ;
                }
			}
			else
			{
				string text = string.Empty ;
				switch( packet.result )
				{
					case -1 : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("nowaveroom"); break ;
					case -2 : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("wavebegun") ; break ;
					case -3 : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("wavefull"); break ;
					case -4 : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("waveerror"); break ;
					case -5 : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("wavenoitem"); break ;
				}
				
				TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg( text ) ;
			}
		}
		
		/// <summary>
		/// Removes a character from the wave battle and the status dialog, then redraws the round
		/// info. Outside battle scenes nothing happens.
		/// </summary>
		public static void Recv_SOCKET_WAVE_LEAVE_ACK( SOCKET_WAVE_LEAVE_ACK packet ) 
		{
			if( GkScene.IsBattleScene() == false )
				return ;
				
			// 해당 캐릭터가 그 방에서 배틀하고 있었다면 배틀을 종료하고 각종 플래그와 객체를 해제한다.
			TSingleton<GkBattleManager>.Instance.DelWaveChar( packet.cuid, packet.a, packet.ca ) ;
			
            // 라운드 클리어 카운트 갱신 
			BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) ; 
			if( waveDlg != null )
			{
				waveDlg.DelWaveChar( packet.cuid ) ;
				waveDlg.ShowRoundInfo() ;
			}
		}
		
		/// <summary>
		/// Outside a battle scene, or without a local character, nothing is recorded.
		/// </summary>
		public static void Recv_SOCKET_WAVE_READY_ACK( SOCKET_WAVE_READY_ACK packet ) 
		{
			if( GkScene.IsBattleScene() == false )
				return ;
				
			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( kChar == null )
				return ;
				
			// Readiness is recorded for every character, the local one included, before the
			// branch.
			TSingleton<GkBattleManager>.Instance.ReadyWaveChar( packet.cuid, packet.rd, packet.a ) ;

			// For another player, a battle character is built from the cinfo/cstat strings. For
			// the local player, only the round display is refreshed.
			if( kChar.GetCharUnique() != packet.cuid )
			{
				// 이미 생성한 캐릭터인 경우 리턴 - 다른 캐릭터로 준비했다는 신호가 여러번온 경우에도 처리.
				if( TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.cuid ) != null )
					return ;
				
				// 유저의 경우 배틀캐릭터를 생성한다.
				GkCharUser pkUser = TSingleton<GkBattleManager>.Instance.GetWaveUser( packet.cuid ) ;
				if( pkUser == null )
					return ;
				
				// 캐릭터 준비가 되었다는 것은 이미 유저에는 스킬, 버프, 장비의 최신상태에 대한 패킷을 받은 경우이므로 itemuse, autoskill도 처리하지 않는다.cinfo, cstat 값만 추출
				string[] kCharInfo = packet.cinfo.Split( GAME.CharDefine.ServerDataSeperator, StringSplitOptions.RemoveEmptyEntries );
				// cinfo must split into exactly 7 fields and cstat into exactly 10. Anything else
				// is dropped silently, before Init wipes the wave user.
				if( kCharInfo == null || kCharInfo.Length != 7 )
					return ;
				
				string[] kStatInfo = packet.cstat.Split( GAME.CharDefine.ServerDataSeperator, StringSplitOptions.RemoveEmptyEntries );
				if( kStatInfo == null || kStatInfo.Length != 10 )
					return ;
			
				// Field 4 is the kind key. An unknown kind stops before Init, so the wave user
				// keeps its old data.
				CHAR_KINDINFO pkKindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(kCharInfo[4]) ;
				if( pkKindInfo == null )
					return ;
				
				pkUser.Init(); 
				// Field meanings by index: 1 is the char id, 2 the name, 3 the level, 4 the kind
				// key, and 5–6 the basic info strings. int.Parse throws on a non-numeric field.
				pkUser.SetIDInfo( 0, packet.cuid, long.Parse(kCharInfo[1]) );
           		pkUser.SetBasicInfo(kCharInfo[2], pkKindInfo.CHARKIND, pkKindInfo.CHARRACE, kCharInfo[5], kCharInfo[6], int.Parse(kCharInfo[3]));
				pkUser.SetStatInfo(0, int.Parse(kStatInfo[0]), int.Parse(kStatInfo[1]), 
						int.Parse(kStatInfo[2]), int.Parse(kStatInfo[3]), int.Parse(kStatInfo[4]), 
						int.Parse(kStatInfo[5]), int.Parse(kStatInfo[6]),
						int.Parse(kStatInfo[7]), int.Parse(kStatInfo[8]), int.Parse(kStatInfo[9]) );
				pkUser.SetBuffInfo( packet.binfo ) ;
				pkUser.SetSkillInfo( packet.sinfo ) ;
				pkUser.SetBattleAutoSkill( packet.askill ) ;
				pkUser.SetEquipInfo( packet.wp, 0 );
				pkUser.SetPlayAge( packet.age ) ;

				// The battle character is built only after the wave user is fully filled.
				TSingleton<GkBattleManager>.Instance.PrepareBattleWaveUser( packet.cuid, packet.a ) ;

                Debug.Log("Wave BattleChar = " + pkUser.GetCharName());
            }
			else
			{
				// 라운드 클리어 카운트 갱신 
				BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) ; 
				if( waveDlg != null )
				{
					waveDlg.ShowRoundInfo() ;
				}

				// The readywave notice is shown only when the ready signal is the local player's.
				string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("readywave");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
            }
		}
		
		/// <summary>
		/// Walks an AI-driven battle character toward the reported ground point; other characters
		/// are not moved.
		/// </summary>
		public static void Recv_SOCKET_WAVE_CHAR_ACK( SOCKET_WAVE_CHAR_ACK packet ) 
		{
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.cuid );
			if( pkBattleChar != null && pkBattleChar.IsAIChar() == true )
			{
				UnityEngine.Vector3 vPrevPos = pkBattleChar.GetCharPos() ;
				// Packet y maps to world z. The current height is kept, so the server never moves
				// the character vertically.
				pkBattleChar.AICharMove( packet.x, vPrevPos.y, packet.y );
			}
		}
		
		/// <summary>
		/// Starts the next wave round: round number, the dialog's round and close time, new
		/// monsters, then follower recovery for the battle character in slot 1.
		/// </summary>
		public static void Recv_SOCKET_WAVE_ROUND_ACK( SOCKET_WAVE_ROUND_ACK packet ) 
		{
			// 라운드 클리어 카운트 갱신 
			TSingleton<GkBattleManager>.Instance.SetWaveRound( 0, packet.round );

			BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) ; 
			if( waveDlg != null )
			{
				// closetime is only passed to the dialog.
				waveDlg.SetRound(packet.round, packet.closetime ) ;
			}

			// Monsters are prepared after the round number is stored.
			TSingleton<GkBattleManager>.Instance.PrepareBattleWaveMonster() ;
            
			// 진영회복
			GkBattleChar mainChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
			if( mainChar!= null )
			{
				mainChar.FollowerRecovery();
			}
		}
		
		public static void Recv_SOCKET_WAVE_KILL_NFY( SOCKET_WAVE_KILL_NFY packet ) 
		{
			// 자신의 캐릭터의 경우 무시함 
			if( packet.cuid == TSingleton<GameClient>.Instance.CharUnique )
				return ;

			// kill count는 네트웍상의 한 캐릭터의 값이므로 그대로 동기화하면된다.
			TSingleton<GkBattleManager>.Instance.SyncWaveCharKillCount( packet.cuid, packet.knum ) ;
		}
		
		/// <summary>
		/// Starts a wave round. Result 0 also consumes the start item and announces it.
		/// </summary>
		public static void Recv_SOCKET_WAVE_START_NFY( SOCKET_WAVE_START_NFY packet ) 
		{
			// 성공 패킷이 아니면 표시를 하지 않는다.
			if( packet.result == 0 ) 
			{
				GkCharUser charInfo = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
				if( charInfo == null )
					return ;
					
				// The returned count is the change in that item, shown below as the x count.
				int nChangeItem = TSingleton<GkItemManager>.Instance.SetInventoryData( packet.iteminfo, true ) ;
				
				string itemName = TSingleton<GkItemManager>.Instance.GetItemName( packet.itemunique ) ;
				// nChangeItem is negative when an item is consumed, so its absolute value is
				// shown. Example: -1 is shown as "x1".
				string text = string.Format( "{0} ({1} x{2})", TSingleton<GkTextManager>.Instance.GetTextFromUI("itemused"), itemName, Math.Abs(nChangeItem) ) ;
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( text );
			}
			
			// Result 11 still starts the round. Only result 0 also consumes the item and shows a
			// notice.
			if( packet.result == 0 || packet.result == 11 )
			{
				// A round request time of 0 is set here, while the result handler later sets a
				// time 10 seconds ahead.
				TSingleton<GkBattleManager>.Instance.SetWaveRoundRequest( packet.round, 0.0f );
				
				MoveControlDlg ctrlDlg = TSingleton<GkUIManager>.Instance.GetDialog<MoveControlDlg>(eUIDialogID.UID_MOVECONTROL_DLG ) ;
				if( ctrlDlg != null )
				{
					ctrlDlg.SetAvailableMove() ;
				}
				
				// 라운드 클리어 카운트 갱신 
				BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) ; 
				if( waveDlg != null )
				{
					waveDlg.SetRoundWait(false);
                }

                // Battle status turns on after movement is re-enabled and the round wait is
                // cleared.
                TSingleton<GkBattleManager>.Instance.SetBattleStatus(true);
				TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.VOICE, "VOI_FIGHT");
			}
		}

        /// <summary>
        /// Updates wave area control for the current and the previous area, then moves an AI
        /// character into the room of its new area.
        /// </summary>
        public static void Recv_SOCKET_WAVE_AREA_ACK(SOCKET_WAVE_AREA_ACK packet)
        {
            // 목표 캐릭터가 존재하지 않으면 스킵 
			GkBattleChar pkTargetChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.cuid );
			if( pkTargetChar == null )
				return ;
			
			// Called for the new area a/ca and again for the previous area pa/pca, each with the
			// character's user flag.
			TSingleton<GkBattleManager>.Instance.SetWaveControl( packet.a, packet.ca, pkTargetChar.IsUserChar() ) ;
			TSingleton<GkBattleManager>.Instance.SetWaveControl( packet.pa, packet.pca, pkTargetChar.IsUserChar() ) ;
			if( pkTargetChar.IsAIChar() == true )
			{
				// 캐릭터의 구역이 변한 경우 기존 Area에서 Leave하고 변경된 Area에서 Join
				if( pkTargetChar.GetAreaNum() != packet.a ) 
				{
					GkBattleRoom pkLeaveRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(pkTargetChar.GetAreaNum()) ; 
					if( pkLeaveRoom != null )
						pkLeaveRoom.LeaveBattleRoom( pkTargetChar ) ;

					GkBattleRoom pkJoinRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom( packet.a ) ;
					if( pkJoinRoom != null )
					{
						pkJoinRoom.JoinBattleRoom( pkTargetChar ) ;

						UnityEngine.Vector3 joinPoint = pkJoinRoom.GetCenterPos();
						// The AI character walks to the center of the room it joined; no walk
						// happens if that room is missing.
						pkTargetChar.AICharMove(joinPoint.x, joinPoint.y, joinPoint.z);
					}

					// Minimap도 같이 이동시킨다 								
					pkTargetChar.SetMinimapPos(packet.a); 
				}
			}
        }

		public static void Recv_SOCKET_WAVE_POS_ACK( SOCKET_WAVE_POS_ACK packet ) 
		{
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.cuid ) ;
			if( pkBattleChar != null && pkBattleChar.IsAIChar() == true )
			{
				// Height is taken from the character's current position, since the packet only
				// carries x and the ground-plane y.
				UnityEngine.Vector3 vPrevPos = pkBattleChar.GetCharPos() ;
				// Motion code s means: 0 walk, 1 snap to position, 2 stop, 3 dash, 4 damage
				// reaction. Any other value is ignored.
				switch( packet.s )
				{
					case 0:
						pkBattleChar.AICharMove( packet.x, vPrevPos.y, packet.y ) ;
						break ;

					case 1:
						// Case 1 uses AICharPos here, where the PVP position handler uses
						// SetCharPos.
						pkBattleChar.AICharPos( packet.x, vPrevPos.y, packet.y ) ;
						break ;

					case 2:
						pkBattleChar.AICharMoveStop( packet.x, vPrevPos.y ,packet.y ) ;
						break ;

					case 3:
						pkBattleChar.PVPMoveDash( packet.x, vPrevPos.y ,packet.y ) ;
						break ;
						
					case 4:
						pkBattleChar.SetDamageAction( packet.x, vPrevPos.y ,packet.y ) ;
						break ;
				}
			}
		}
		
		
		/// <summary>
		/// Sets HP on an AI-driven wave character and, at 0 or less, credits the kill and plays its
		/// death.
		/// </summary>
		public static void Recv_SOCKET_WAVE_HP_ACK( SOCKET_WAVE_HP_ACK packet ) 
		{
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.cuid ) ;
			if( pkBattleChar != null && pkBattleChar.IsAIChar() == true )
			{
                // HP 갱신 
				pkBattleChar.SetHP( packet.hp ) ;
				// Only AI-driven characters are updated here. The local player's HP is driven
				// elsewhere.
				if( pkBattleChar.GetHP() <= 0 ) 
				{
					// Stays null for dying non-enemies and for unknown attackers, so the death
					// action then gets no attacker.
					GkBattleChar pkAttacker = null ;
					
					// 몬스터가 죽은 경우의 처리  
					if( pkBattleChar.GetBattleCharType() == GAME.eBattleCharType.ENEMY ) 
					{
						// 유저가 처치한 경우 Kill Count 갱신  - 몬스터 처치의 기여를 추가 
						int nAttackCharUnique = packet.auid ;
						// auid names the attacker.
						pkAttacker = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(nAttackCharUnique);
						if( pkAttacker != null )
						{
							// attd > 0 means the attacker gets credit. Otherwise the kill only
							// moves the shared count.
							if( packet.attd > 0 )
							{
								// A user attacker gets the kill credited to its own unique.
								if( pkAttacker.IsUserChar() == true )
								{
									// 유저 몬스터 처치 정보 갱신 
									TSingleton<GkBattleManager>.Instance.AddWaveCharKillCount( nAttackCharUnique, 1 ) ;
								}
								else if( pkAttacker.GetBattleCharType() == GAME.eBattleCharType.ALLY )
								{
									// Ally kills are credited to the character whose unique is
									// 120001 lower. Example: an ally with unique 120042 credits
									// unique 41. If no such character exists, the kill counts
									// toward the shared monster total.
									int nNewAttackCharUnique = nAttackCharUnique - 120001 ; 
									
									GkBattleChar pkNewAttacker = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique( nNewAttackCharUnique) ; 
									if( pkNewAttacker != null )
									{
										TSingleton<GkBattleManager>.Instance.AddWaveCharKillCount( nNewAttackCharUnique, 1 ) ;
									}
									else
									{
										// 주변에 살아있는 유저가 없으므로 전체 킬 카운트에 포함 
										TSingleton<GkBattleManager>.Instance.UpdateWaveMonsterCount( 1 ) ; 
									}
								}
							}
							else
							{
								TSingleton<GkBattleManager>.Instance.UpdateWaveMonsterCount( 1 ) ; 
							}
						}
						else
						{
							// 트랩 등으로 White 로 인한 removeChild인 경우엔 몬스터가 0인경우도 있음 
							TSingleton<GkBattleManager>.Instance.UpdateWaveMonsterCount( 1 ) ; 
						}
					}
					
					// 캐릭터 Hit후 사망 연출 
					pkBattleChar.DieActionAfterHit( pkAttacker ) ;
				}
			}
		}
		
		/// <summary>
		/// Replays a wave attack: target or a target search, MP, stop position, then a basic
		/// attack, a skill collect or a skill action.
		/// </summary>
		public static void Recv_SOCKET_WAVE_BATTLE_ACK( SOCKET_WAVE_BATTLE_ACK packet ) 
		{
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.cuid ) ;
			if( pkBattleChar != null )
			{
				// Without a target found by tuid, the battle manager searches one for the attacker
				// instead.
				GkBattleChar pkTargetChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(packet.tuid ) ;
				if( pkTargetChar != null )
				{
					pkBattleChar.SetReserveBattleTarget( pkTargetChar ) ;
				}
				else
				{
					// 타겟이 되는 캐릭터가 없으면 적 캐릭터 탐색
					TSingleton<GkBattleManager>.Instance.SearchAttackTarget( pkBattleChar ) ;
				}

				pkBattleChar.SetMP( packet.mp ) ;
				// Wave positions are 2D. The packet's y is used as world z, and world y is forced
				// to 0.
				pkBattleChar.AICharMoveStop( packet.x, 0.0f, packet.y ) ; 
				
				// Same ds encoding as in PVP: 1 is critical, 2 is miss, and values above 2 are
				// damage.
				bool bCritical = ( packet.ds == 1 ) ;
				bool bMiss = ( packet.ds == 2 ) ;
				int actualDamage = ( packet.ds > 2 )? packet.ds:0 ;
					
				if( packet.at == 0 ) // 기본공격 
				{
					pkBattleChar.AttackAction( bCritical, actualDamage, bMiss, false ) ;
				}
				else
				{
					GkBattleCharSkill pkSkill = pkBattleChar.GetBattleSkill( packet.at ) ;
					if( pkSkill == null )
					{
						// 기본공격의 경우 damage는 캐릭터의 hp 수신으로 이미 처리완료된 값임.
						pkBattleChar.AttackAction( bCritical, actualDamage, bMiss, false ) ;
					}
					else
					{
						// 스킬 수집인 경우 - 스킬 정보 모두 보내진다.
						if( pkSkill.IsATB(256L) == true )
						{
							// A skill with attribute 256 adds a collect entry for the attacker
							// itself, with its own skill power and name.
							pkBattleChar.AddSkillCollect( pkBattleChar.GetCharUnique(), pkSkill.GetSkillID(), pkBattleChar.GetSkillPower(), pkBattleChar.GetCharName() );
							if(pkBattleChar.IsAIChar() == true ) {
								// Only AI-driven attackers also fire the collect attack, with a
								// random value between 0 and 1.
								pkBattleChar.CollectSkillAttack( UnityEngine.Random.value );
							}
                        }
                        else
                        {
                            // 스킬의 경우 데미지는 Area 단위로 수신하는 몬스터 HP에서 처리한다.
                            pkBattleChar.SkillAction( bCritical, pkSkill, actualDamage, false ) ;
                        }
					}
				}
			}
		}
		
		public static void Recv_SOCKET_WAVE_CLEAR_ACK( SOCKET_WAVE_CLEAR_ACK packet ) 
		{
			if( GkScene.IsBattleScene() == false )
				return ;
	
            // 몬스터 구역 클리어 시간을 갱신한다.
			int groupMonFalg = TSingleton<GkBattleManager>.Instance.AddWaveMonster( packet.monlist ) ;
			// AddWaveMonster returns how many monsters were added. The count is subtracted here,
			// so each new group raises the remaining-monster total.
			TSingleton<GkBattleManager>.Instance.UpdateWaveMonsterCount( groupMonFalg * (-1) ) ; 
		}

		/// <summary>
		/// Shows a wave chat line in battle and flags a visible battle item dialog to show a chat
		/// notice.
		/// </summary>
		public static void Recv_SOCKET_WAVE_CHAT_ACK( SOCKET_WAVE_CHAT_ACK packet )
		{
			if( GkScene.IsBattleScene() == false )
				return ;
				
			TSingleton<GkUIManager>.Instance.ReceiveChatPacket( packet.chatmode, packet.charname, packet.chatmsg ) ;
			BattleItemUseDlg itemUseDlg = (TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG) as BattleItemUseDlg);
			if( itemUseDlg != null && itemUseDlg.IsShow() == true )
			{
				itemUseDlg.SetShowChatNotice( true ) ;
			}	
		}
		
		/// <summary>
		/// Handles a wave round result: 0 pays rewards and sets the next round wait or the final
		/// clear, 1 closes the wave display in battle, and 2 needs nothing here.
		/// </summary>
		public static void Recv_SOCKET_WAVE_RESULT_NFY( SOCKET_WAVE_RESULT_NFY packet ) 
		{
			// 라운드 결과를 수신하면 소울스톤 갱신과 리워드 아이템을 표시해준다 - 버프/경험치 표시는 battlecharmanager에서 처리 
			if( packet.result == 0 ) // all success
			{
				// Rewards need the local character, but the status dialog below updates without
				// it.
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ; 
				if( kChar != null )
				{
					int nChangeCrystal = kChar.SetCrystal( packet.crystal ) ;
					int nChangeGoldcoin = kChar.SetGoldcoin( packet.goldcoin ) ;
					// The EXP change is shown in the notice together with the crystal and gold
					// changes.
					long nChangeExp = kChar.SetCurrentExp( packet.charexp ) ;
				
					// 보상으로 획득한 아이템을 표시해준다.
					int drop1 = 0 ;
                    int dropnum1 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item1, true);
                    if (dropnum1 > 0)
					{
                        GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item1);
                        if (pkData != null)
							drop1 = pkData.nItemUnique;
					}
						
					int drop2 = 0 ;
                    int dropnum2 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item2, true);
                    if (dropnum2 > 0)
					{
                        GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item2);
                        if (pkData != null)
							drop2 = pkData.nItemUnique;
					}

                    // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
                    RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                    if (noticeDlg != null)
                    {
                        noticeDlg.SetNoticeCrystal(nChangeCrystal);
                        noticeDlg.SetNoticeGold(nChangeGoldcoin);
                        noticeDlg.SetNoticeExp(nChangeExp);
                        noticeDlg.SetNoticeItem(drop1, dropnum1);
                        noticeDlg.SetNoticeItem(drop2, dropnum2);
                    }

					// wave 의 경우 다음 라운드 요청시간을 재갱신한다.
					TSingleton<GkBattleManager>.Instance.SetWaveRoundRequest( 0, UnityEngine.Time.time + 10.0f ) ;
                }
                
                // 라운드 대기 설정 및 전체 라운드 클리어 여부 설정 
				BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) ; 
				if( waveDlg != null )
				{
					// Round 20 is treated as the final round: the clear state is shown instead of
					// waiting for a next round.
					if( TSingleton<GkBattleManager>.Instance.GetWaveRound() == 20 )
					{
						waveDlg.SetRoundWait(false) ;
						waveDlg.SetRoundClear() ; 
					}
					else
					{
						waveDlg.SetRoundWait(true) ;	// 상태만 변경하고 전체 라운드 갱신은 Round_ACK을 수신해서 처리한다.
						waveDlg.ShowRoundInfo() ;
					}
				}
            }
			else if( packet.result == 1 ) // fail
			{
				if( GkScene.IsBattleScene() == false )
					return ;

				// 모든 결과 표시 - 대기시간 이후에 battlecharmanager가 release-battle을 하여 지워지도록 수정
				BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG) ; 
				if( waveDlg != null )
				{
					waveDlg.SetBattleWaveClose() ;
				}
			}
			else if( packet.result == 2 ) // clear
			{
				// 필요 없음 - annt로 처리됨 
			}
		}

		/// <summary>
		/// Loads the full inventory from a record list, sorts it once and lets the local character
		/// recheck its battle items.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_GET_ACK( SOCKET_ITEMINFO_GET_ACK packet )
		{
            string[] kItemInfo = packet.iteminfo.Split( GAME.CharDefine.ServerInfoSeperator, StringSplitOptions.RemoveEmptyEntries ) ;
            if (kItemInfo != null || kItemInfo.Length > 0)
			{
                for (int i = 0; i < kItemInfo.Length; i++)
				{
                    // false is passed for each record of this full load, where single updates pass
                    // true.
                    TSingleton<GkItemManager>.Instance.SetInventoryData(kItemInfo[i], false);
				}
			}

			// Sorted once after all records instead of once per record.
			TSingleton<GkItemManager>.Instance.SetInvenSort() ;
			
			GkCharUser pkChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( pkChar != null )
			{
				pkChar.CheckBattleUseItem() ;
			}
		}
		
		/// <summary>
		/// Applies a single item update and shows it; updatetype picks the notice, with 1 to 3 as
		/// reward, 4 as purchase and 5 as share reward.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_UPDATE_ACK( SOCKET_ITEMINFO_UPDATE_ACK packet )
		{
			GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
			if( kChar == null )
				return ;
	
            int nDropCount = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);

            ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
            if (dlg != null)
            {
                // The item-get dialog gets the packet's item unique and the returned count for
                // every update type.
                dlg.SetItemInfo(packet.itemunique, nDropCount);
            }

            switch( packet.updatetype )
            {
				// Types 1–3 show a reward notice. Inside battle the item slot is refreshed if the
				// item is usable in battle.
				case 1 : // 플필, 횡분 등 획득 
				case 2 : // level up 보상 
				case 3 : // dungeon, toilet 보상 
					// 메인에 획득 표시
					RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
					if( noticeDlg != null ) 
					{
						noticeDlg.SetNoticeItem( packet.itemunique, nDropCount ) ;
					}
                	
					// 전투중 메뉴 표시를 갱신한다.
					if( GkScene.IsBattleScene() == true )
					{
						if( kChar.IsBattleUseItem( packet.itemunique ) == true )
						{
							BattleItemUseDlg battleItemDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG) as BattleItemUseDlg;
							if( battleItemDlg != null && battleItemDlg.IsShow() == true )
							{
								battleItemDlg.UpdateItemSlot( packet.itemunique ) ;
							}
						}
					}

					// tutorial
					if( kChar.GetCharLevel() <= 20 ) {
						// Characters at level 20 or below get the TUTO_Mission5 tutorial on each
						// reward of types 1 to 3.
						TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Mission5") ;
					}
					break ;
					
				case 4 : // 아이템 구매 
					string itemName = TSingleton<GkItemManager>.Instance.GetItemName( packet.itemunique ) ;
					// The itembuy template takes the item name as {0} and the count as {1}.
					string text = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("itembuy"), itemName, nDropCount ) ;
					TSingleton<GkUIManager>.Instance.SetGeneralNotice( text );
					break ;

				case 5 : // ios app store를 통한 app 인스톨 sns 포스팅 보상 획득
					RewardNoticeDlg noticeDlg2 = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
					if( noticeDlg2 != null ) 
					{
						noticeDlg2.SetNoticeItem( packet.itemunique, nDropCount ) ;
					}
					
					GkItemInfo pkInfo = TSingleton<GkItemManager>.Instance.GetItemInfo( packet.itemunique ) ;
					if( pkInfo != null )
					{
						// The item name goes through item text lookup before filling sharereward.
						string sBuffer = string.Format( TSingleton<GkTextManager>.Instance.GetTextFromUI("sharereward"), TSingleton<GkTextManager>.Instance.GetTextFromItem(pkInfo.GetItemName()) ) ;
						TSingleton<GkUIManager>.Instance.SetGeneralNotice(sBuffer);
					}
                    break;
            }
		}
		
		/// <summary>
		/// Refreshes the inventory after an item use. Types 0 and 1 also deduct the used count
		/// locally and update the battle slot or show a notice.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_USE_ACK( SOCKET_ITEMINFO_USE_ACK packet )
		{
			GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
			if( kChar == null )
				return ;

            // 현재 갖고 있는 인벤토리 정보를 새로고침한다.
            TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);

            switch( packet.usetype )
            {
                case 0 : // 포션, 음식류의 소비형 아이템(버프아이템도 여기에 연관) 
				// Usage is deducted locally, on top of the inventory refresh above.
				case 1 : // 랜덤(랜덤 0~29의 인덱스 사용) 
                    // db 적용이 필요하지 않은 소비아이템을 사용했으므로 사용개수를 하락시키는 기능을 실행한다.
					TSingleton<GkItemManager>.Instance.ItemUse(packet.itemunique, packet.usenum) ;
					if( GkScene.IsBattleScene() == true )
					{
						if( kChar.IsBattleUseItem( packet.itemunique ) == true )
						{
							BattleItemUseDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG) as BattleItemUseDlg;
							if( dlg != null && dlg.IsShow() == true )
							{
								dlg.UpdateItemSlot( packet.itemunique ) ;
							}
						}
					}
					else
					{

                        string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("itemused");
                        TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);

					}
					break;
				case 2 : // 지불 아이템을 이용하여 실제로 하는 아이템, 버프 권한 묶음 계정이 적용된 것 - 상품권같은 것이 버프로 적용되는 것 
					break ;
            }

			// Runs for every use type, 2 and unknown types included.
			TSingleton<GkUIManager>.Instance.CheckItemTooltip() ;
		}
		
		/// <summary>
		/// On success applies the sold item, sets gold, shows the gain with getgold, checks
		/// tooltips and plays the gold sound.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_SELL_ACK( SOCKET_ITEMINFO_SELL_ACK packet )
		{
            if (packet.result != 0)
                return;

            GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
            if (kChar == null)
                return;

            TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);

            // 골드 변화가 수신된다.
            int change = kChar.SetGoldcoin(packet.goldcoin);

            // Example: 200 held and 350 received shows 150.
            string text = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("getgold"), change);
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
			
			// tooltip check
			TSingleton<GkUIManager>.Instance.CheckItemTooltip();
			
			// 골드획득 사운드 제작
			TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX, "SFX_GOLD");
		}
		
		/// <summary>
		/// Applies a buff set from an item. Result 6 shows the same-buff alert; result 0 sets buffs
		/// on the character and, for the local one, updates the used item.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_BUFFSET_ACK( SOCKET_ITEMINFO_BUFFSET_ACK packet )
		{
			if( packet.result == 6 )
			{
				string strAlert = TSingleton<GkTextManager>.Instance.GetTextFromUI("samebuffalert");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice( strAlert ) ;
				return ;
			}
			else if( packet.result == 0 )
			{
				GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetCharByCharUnique(packet.charunique) as GkCharUser) ;
				if( kChar == null )
					return ;
					
				kChar.SetBuffInfo( packet.buffinfo ) ;
				if( kChar.GetID() == 1 )
				{
					TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
                }
            }
        }

		/// <summary>
		/// Equips a weapon on a cached character by unique; only the local character's inventory
		/// and tooltips change.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_EQUIP_ACK( SOCKET_ITEMINFO_EQUIP_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
			GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetCharByCharUnique(packet.charunique) as GkCharUser) ;
			if( kChar == null )
				return ;
				
			if( kChar.GetID() == 1 )
			{
				TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item1, true ) ;
				TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item2, true ) ;
				TSingleton<GkUIManager>.Instance.CheckItemTooltip() ;
			}
			
			// Equip info is set for any character, local or not, before the sound.
			kChar.SetEquipInfo( packet.weapon, 0 ) ;
			TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_EQUIP" ) ;
		}
		
		public static void Recv_SOCKET_ITEMINFO_UNEQUIP_ACK( SOCKET_ITEMINFO_UNEQUIP_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
			GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetCharByCharUnique(packet.charunique) as GkCharUser) ;
			if( kChar == null )
				return ;
				
			if( kChar.GetID() == 1 )
			{
				TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item1, true ) ;
				TSingleton<GkUIManager>.Instance.CheckItemTooltip() ;
			}
			
			// The three-argument form is used for unequip, where equip uses the two-argument one.
			kChar.SetEquipInfo( 0, packet.weapon, 0 ) ;

			CharInfoDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg;
			if( dlg != null )
			{
				// The character info dialog is given the updated equip info even if it is hidden.
				dlg.UpdateWeapon( kChar.GetEquipInfo() ) ;
			}

			TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_EQUIP" ) ;
		}
		
		/// <summary>
		/// Buys an item from the shop: gold, inventory, then the item-get and reward-notice
		/// dialogs, which are called even when no item was counted.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_BUY_ACK( SOCKET_ITEMINFO_BUY_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
            GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
            if (kChar == null)
                return;
				
			// 골드 변화 
			kChar.SetGoldcoin( packet.goldcoin ) ; ;
			
			int nDropItem = 0 ;
			int nDropCount = TSingleton<GkItemManager>.Instance.SetInventoryData( packet.iteminfo, true ) ;
			if( nDropCount > 0 )
			{	
                GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.iteminfo ) ;
                if( pkData != null )
                    nDropItem = pkData.nItemUnique ;
			}

			ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_ITEMGET_DLG ) as ItemGetDlg;
			if( dlg != null )
			{
				dlg.SetItemInfo( nDropItem, nDropCount ) ;
			}

            // 획득 아이템을 WORLDMAP과 VILLAGE에서 표시해주도록 수정
            RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
            if (noticeDlg != null)
            {
                noticeDlg.SetNoticeItem(nDropItem, nDropCount);
            }
		}

		/// <summary>
		/// Exchanges soulstones for items, updating two item strings and the tooltip.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_EXCHANGE_ACK( SOCKET_ITEMINFO_EXCHANGE_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
			GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
			if( kChar == null )
				return ;
					
			kChar.SetSoulstone( packet.soulstone ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item1, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item2, true ) ;
			TSingleton<GkUIManager>.Instance.CheckItemTooltip() ;
		}

		/// <summary>
		/// Removes up to five item entries from the inventory and checks the tooltip.
		/// </summary>
		public static void Recv_SOCKET_ITEMINFO_REMOVE_ACK( SOCKET_ITEMINFO_REMOVE_ACK packet )
		{
			if( packet.result != 0 )
				return ;
				
			GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
			if( kChar == null )
				return ;
					
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item1, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item2, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item3, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item4, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item5, true ) ;
			TSingleton<GkUIManager>.Instance.CheckItemTooltip() ;
		}

        /// <summary>
        /// Delivers level-up rewards: six item slots, a sort, a reward dialog, battle slot
        /// refreshes and tutorials.
        /// </summary>
        public static void Recv_SOCKET_LEVELUP_ITEMGIVE_ACK(SOCKET_LEVELUP_ITEMGIVE_ACK packet)
        {
            GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser);
            if (kChar == null)
                return;

            if (packet.result == 0)
            {
                // Six reward slots run in parallel: the counts here, the ids below. A slot with a
                // zero id or count is skipped.
                int[] arDropCount = new int[6];
                arDropCount[0] = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item1, true);
                arDropCount[1] = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item2, true);
                arDropCount[2] = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item3, true);
                arDropCount[3] = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item4, true);
                arDropCount[4] = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item5, true);
                arDropCount[5] = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item6, true);
                // Sorted once after all six slots are applied.
                TSingleton<GkItemManager>.Instance.SetInvenSort();

                int[] arDropId = new int[6];
                // Item ids are parsed through the inventory object; a missing inventory leaves all
                // ids at 0 and hides every slot.
                GkInventory pkInven = TSingleton<GkItemManager>.Instance.GetInventory();
                if (pkInven != null)
                {
                    GAME.ItemData pkData = pkInven.GetParseItemData(packet.item1);
                    if (pkData != null)
                    {
                        arDropId[0] = pkData.nItemUnique;
                    }

                    pkData = pkInven.GetParseItemData(packet.item2);
                    if (pkData != null)
                    {
                        arDropId[1] = pkData.nItemUnique;
                    }

                    pkData = pkInven.GetParseItemData(packet.item3);
                    if (pkData != null)
                    {
                        arDropId[2] = pkData.nItemUnique;
                    }

                    pkData = pkInven.GetParseItemData(packet.item4);
                    if (pkData != null)
                    {
                        arDropId[3] = pkData.nItemUnique;
                    }

                    pkData = pkInven.GetParseItemData(packet.item5);
                    if (pkData != null)
                    {
                        arDropId[4] = pkData.nItemUnique;
                    }

                    pkData = pkInven.GetParseItemData(packet.item6);
                    if (pkData != null)
                    {
                        arDropId[5] = pkData.nItemUnique;
                    }
                }

                // 레벨업 보상 수여 UI 갱신 
                RewardSuccessDlg RewardSuccessDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDSUCCESS_DLG) as RewardSuccessDlg;
                if( RewardSuccessDlg != null )
                {
                    // The levelreward text heads the dialog before the items are added.
                    RewardSuccessDlg.SetRewardInfo( TSingleton<GkTextManager>.Instance.GetTextFromUI("levelreward") ) ;
                    for (int i = 0; i < arDropId.Length; i++)
                    {
                        if (arDropId[i] <= 0 || arDropCount[i] <= 0)
                            continue;

                        RewardSuccessDlg.SetAddItem(arDropId[i], arDropCount[i]);
                    }

                    // 레벨업 표현 
                    string buf = "MAX" ;
                    // Level 127 and above shows "MAX".
                    if( kChar.GetCharLevel() < 127 )
					    buf = string.Format( "{0}", kChar.GetCharLevel() ) ;
                        
                    RewardSuccessDlg.SetEffectText(buf);
                }
				
                if (GkScene.IsBattleScene() == true )
                {
                    BattleItemUseDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG) as BattleItemUseDlg;
                    if (dlg != null && dlg.IsShow() == true)
                    {
                        for (int i = 0; i < arDropId.Length; i++)
                        {
                            if (arDropId[i] <= 0 || arDropCount[i] <= 0)
                                continue;

                            if (kChar.IsBattleUseItem(arDropId[i]) == true)
                            {
                                dlg.UpdateItemSlot(arDropId[i]);
                            }
                        }
                    }

                    BattleAutoSkillDlg skillDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEAUTOSKILL_DLG) as BattleAutoSkillDlg;
                    if (skillDlg != null)
                    {
                        // The auto-skill dialog redraws character info in battle, with or without
                        // new items.
                        skillDlg.SetCharInfo();
                    }
                }

                // 레벨업 보상 수여 연출
                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_CELEBRATE");

                // tutorial
                if (kChar.GetCharLevel() == 20)
                {
                    TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_Mission6");
                }

                // TUTO_LevelUp is set on every successful reward, TUTO_Mission6 only at level 20.
                TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_LevelUp");
            }
        }
        
        /// <summary>
        /// Exchanges crystals for gold or keys. Crystal and key gains are shown, the shop updates
        /// its crystal count, and cashtype picks the notice.
        /// </summary>
        public static void Recv_SOCKET_CASH_EXCHANGE_ACK( SOCKET_CASH_EXCHANGE_ACK packet )
		{
			if( packet.result == 0 )
			{
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				if( kChar != null )
				{
					// The crystal and key deltas are taken before the setters overwrite them. Only
					// gains are shown.
					int changeCrystal = packet.crystal - kChar.GetCrystal() ;
					int changeKey1 = packet.key1 - kChar.GetKeyCount(1);
					int changeKey2 = packet.key2 - kChar.GetKeyCount(2);
					int changeKey3 = packet.key3 - kChar.GetKeyCount(3) ;
					
					kChar.SetCrystal( packet.crystal ) ;
					// Gold is set, but no gold change is computed or shown here.
					kChar.SetGoldcoin( packet.goldcoin ) ;
					kChar.SetKeyInfo( packet.key1, packet.key2, packet.key3 ) ;
					
                    ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
					if( dlg != null )
					{
						dlg.ClearItem() ;
						if( changeCrystal > 0 )	{
							dlg.AddCrystalInfo( changeCrystal ) ;
						}
						
						if( changeKey1 > 0 ){
							dlg.AddKeyInfo( 1, changeKey1 ) ;
						}
						
						if( changeKey2 > 0 ){
							dlg.AddKeyInfo( 2, changeKey2 ) ;
						}
						
						if( changeKey3 > 0 ){
							dlg.AddKeyInfo( 3, changeKey3 ) ;
						}
                        
						dlg.ShowItemGet() ;
					}
				}
				
                CashShopDlg shopdlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>(eUIDialogID.UID_CASHSHOP_DLG);
                if (shopdlg != null)
                {
                    shopdlg.UpdateCrystalNum() ;
				}

				string text = string.Empty ;
				// Types 1, 4, 5 and 6 have a notice, and type 1 also plays the gold sound; other
				// types show nothing.
				switch( packet.cashtype )
				{
					case 1 : 
						text = TSingleton<GkTextManager>.Instance.GetTextFromUI("exchangegold");
                        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_GOLD");
                        break ;
						
					case 4 : 
						text = TSingleton<GkTextManager>.Instance.GetTextFromUI("buykey1"); 
						break ;
						
					case 5 : 
						text = TSingleton<GkTextManager>.Instance.GetTextFromUI("buykey2"); 
						break ;
						
					case 6 : 
						text = TSingleton<GkTextManager>.Instance.GetTextFromUI("buykey3"); 
						break ;
					default : break ;
				}
				
                if (text.Length > 0)
                {
				    TSingleton<GkUIManager>.Instance.SetGeneralNotice( text ) ;
                }
			}
		}

        public static void Recv_SOCKET_CASH_CHECK_ACK(SOCKET_CASH_CHECK_ACK packet)
        {
            // An empty cash key means the server refused the purchase. A non-empty key is kept for
            // the buy step.
            if (packet.cashkey.Length == 0)
            {
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("wrongcash");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
            }
            else
            {
                TSingleton<GameClient>.Instance.CashBuyKey = packet.cashkey;
                CashShopDlg shopdlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>(eUIDialogID.UID_CASHSHOP_DLG);
                if (shopdlg != null)
                {
                    // The key is stored on GameClient before the shop proceeds with this cash id.
                    shopdlg.OnProcessBuyCash(packet.cashid);
                }
            }
        }
        /// <summary>
        /// Completes a cash purchase: totals, up to three items, notice dialogs, a type notice and
        /// the daily bonus cash info. Result 6 shows fakereceipt and other failures receiptfail.
        /// </summary>
        public static void Recv_SOCKET_CASH_BUY_ACK(SOCKET_CASH_BUY_ACK packet)
        {
            string text = string.Empty;
            if (packet.result == 0)
            {
                // These stay 0 when no local character is cached, so the notice then shows no
                // currency change.
                int changeCrystal = 0;
                int changeSoulstone = 0;
                int changeGoldcoin = 0;

                GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar();
                if (kChar != null)
                {
                    changeCrystal = kChar.SetCrystal(packet.crystal);
                    changeSoulstone = kChar.SetSoulstone(packet.soulstone);
                    changeGoldcoin = kChar.SetGoldcoin(packet.goldcoin);
                    if (changeGoldcoin > 0)
                    {
                        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_GOLD");
                    }
                }

                int drop1 = 0;
                int dropnum1 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item1, true);
                if (dropnum1 > 0)
                {
                    GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item1);
                    if (pkData != null)
                        drop1 = pkData.nItemUnique;
                }

                int drop2 = 0;
                int dropnum2 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item2, true);
                if (dropnum2 > 0)
                {
                    GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item2);
                    if (pkData != null)
                        drop2 = pkData.nItemUnique;
                }

                int drop3 = 0;
                int dropnum3 = TSingleton<GkItemManager>.Instance.SetInventoryData(packet.item3, true);
                if (dropnum3 > 0)
                {
                    GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData(packet.item3);
                    if (pkData != null)
                        drop3 = pkData.nItemUnique;
                }

                // 보상 결과 표시 
                RewardNoticeDlg noticeDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_REWARDNOTICE_DLG) as RewardNoticeDlg;
                if (noticeDlg != null)
                {
                    noticeDlg.SetNoticeCrystal(changeCrystal);
                    noticeDlg.SetNoticeSoulstone(changeSoulstone);
                    noticeDlg.SetNoticeGold(changeGoldcoin);
                    noticeDlg.SetNoticeItem(drop1, dropnum1);
                    noticeDlg.SetNoticeItem(drop2, dropnum2);
                    noticeDlg.SetNoticeItem(drop3, dropnum3);
                }

                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_GETITEM");

                // Cash types 1 to 3 pick a notice; other types leave the text empty, so no notice
                // shows.
                switch (packet.cashtype)
                {
                    case 1: text = TSingleton<GkTextManager>.Instance.GetTextFromUI("buycrystal"); break;
                    case 2: text = TSingleton<GkTextManager>.Instance.GetTextFromUI("buysoul"); break;
                    case 3: text = TSingleton<GkTextManager>.Instance.GetTextFromUI("buygold"); break;
                    default: break;
                }

                DailyBonusDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_DAILYBONUS_DLG) as DailyBonusDlg;
                if (dlg != null)
                {
                    dlg.SetCashInfo(packet.cashid);
                }
            }
            else if (packet.result == 6)
            {
                text = TSingleton<GkTextManager>.Instance.GetTextFromUI("fakereceipt");
            }
            else
            {
                text = TSingleton<GkTextManager>.Instance.GetTextFromUI("receiptfail");
            }

            if (text.Length > 0)
            {
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(text);
            }
		
			CashShopDlg shopdlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>(eUIDialogID.UID_CASHSHOP_DLG);
			if( shopdlg != null )
			{
				// The shop is always told the purchase ended, even on failure, so it can leave its
				// busy state.
				shopdlg.OnFinishBuyCash( packet.cashid, true ) ;
			}
		}
		
		/// <summary>
		/// On failure the history list is cleared by passing an empty string.
		/// </summary>
		public static void Recv_SOCKET_CASH_HISTORY_ACK( SOCKET_CASH_HISTORY_ACK packet )
		{
			if( packet.result == 0 )
			{
				CashShopDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>(eUIDialogID.UID_CASHSHOP_DLG);
				if( dlg != null )
				{
					dlg.SetHistoryList( packet.history ) ;
				}
			}
			else
			{
				CashShopDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>(eUIDialogID.UID_CASHSHOP_DLG);
				if( dlg != null )
				{
					dlg.SetHistoryList( string.Empty ) ;
				}
			}
		}
		
		/// <summary>
		/// Removes one buff from the local character and applies the item change.
		/// </summary>
		public static void Recv_SOCKET_ITEMBUFF_REMOVE_ACK( SOCKET_ITEMBUFF_REMOVE_ACK packet )
		{
            if (packet.result != 0)
                return;

            GkCharUser charInfo = TSingleton<GkCharManager>.Instance.GetMyChar();
            if (charInfo == null)
                return;

            charInfo.DelBuffInfo(packet.buffid);
            TSingleton<GkItemManager>.Instance.SetInventoryData(packet.iteminfo, true);
        }
        #endregion context package
        
        #region item proc package
		
        /// <summary>
        /// Applies five item strings after crafting and shows item5 as the crafted item with count
        /// 1.
        /// </summary>
        public static void Recv_SOCKET_WEAPON_CRAFT_ACK(SOCKET_WEAPON_CRAFT_ACK packet)
        {
            if( packet.result != 0 )
				return ;

			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item1, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item2, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item3, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item4, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item5, true ) ;
			
			// Only item5 is parsed for display; items 1 to 4 are only applied.
			GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.item5 ) ;
			if( pkData != null )
			{
                ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                if (dlg != null)
                {
                    dlg.SetItemInfo(pkData.nItemUnique, 1);
                }
			}
        }

        /// <summary>
        /// Sets crystals and four item strings, and shows item4 as the result.
        /// </summary>
        public static void Recv_SOCKET_WEAPON_ENCHANT_ACK(SOCKET_WEAPON_ENCHANT_ACK packet)
        {
            if( packet.result != 0 )
				return ;

			GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
			if( kChar != null )
			{
				kChar.SetCrystal( packet.crystal ) ;
			}
			
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item1, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item2, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item3, true ) ;
			TSingleton<GkItemManager>.Instance.SetInventoryData( packet.item4, true ) ;
			
			GAME.ItemData pkData = TSingleton<GkItemManager>.Instance.GetParseItemData( packet.item4 ) ;
			if( pkData != null )
			{
                ItemGetDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
                if (dlg != null)
                {
                    dlg.SetItemInfo(pkData.nItemUnique, 1);
                }
			}
        }

        /// <summary>
        /// Checks the connection reply. Result 0 marks the server connected with its auth key;
        /// otherwise an alert text is put on the system check stage.
        /// </summary>
        public static void Recv_HTTP_CHECKCONN_ACK(HTTP_CHECKCONN_ACK packet) 
		{
			if( packet.result == 0 )	// DB에 VersionInfo의 체크값이 일치함
			{
				TSingleton<GameProtocol>.Instance.SetServerConnection( true, packet.authkey ) ; 
			}
			else 
            {
                string text = string.Empty;
				// Result 1 carries a named check that failed. Any other result is shown raw with
				// its code.
				if( packet.result == 1 )
				{
					// Result 1 with an unknown errormsg leaves the text empty.
					switch (packet.errormsg )
					{
						case "svcode"  : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("servererror1"); break ;
                        case "appver"  : text = TSingleton<GkTextManager>.Instance.GetTextFromUI("servererror2"); break ; 
                        case "patchver": text = TSingleton<GkTextManager>.Instance.GetTextFromUI("servererror3"); break ;
					}
				}
				else
				{
					// Example: errormsg db with result 3 gives Error : db (3).
					text = string.Format( "Error : {0} ({1})", packet.errormsg, packet.result.ToString() ) ;
				}

                // The alert appears only while the running stage is a StageSystemCheck.
                StageSystemCheck dlg = TSingleton<StageManager>.Instance.GetProcStage() as StageSystemCheck;
                if(dlg != null)
				{
                    dlg.SetAlertText(text);
                }
			}
		}

        /// <summary>
        /// Both outcomes call SetRegistUser on the login dialog; the result code is not passed on.
        /// </summary>
        public static void Recv_HTTP_REGIST_USER_ACK(HTTP_REGIST_USER_ACK packet)
        {
            if (packet.result == 0)
            {
                LoginDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_LOGIN_DLG) as LoginDlg;
                if (dlg != null)
                {
                    dlg.SetRegistUser();
                }
            }
            else
            {
                LoginDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_LOGIN_DLG) as LoginDlg;
                if (dlg != null)
                {
                    dlg.SetRegistUser();
                }
            }
        }

        /// <summary>
        /// Logs in over HTTP. Result 0 stores the key and member data and prepares the socket, 9 is
        /// a blocked account, and any other code fails the login and restores the intro music.
        /// </summary>
        public static void Recv_HTTP_LOGIN_USER_ACK(HTTP_LOGIN_USER_ACK packet)
        {
            //받은 패킷확인
            if (packet.result == 0)
            {
                // The saved key is sent later in SOCKET_LOAD_CHAR_REQ.
                PlayerPrefs.SetString("LastLoginKey", packet.loginkey);
                TSingleton<GameClient>.Instance.MemberID = packet.memid;
                TSingleton<GameClient>.Instance.CountryCode = packet.country;
                // Called after MemberID and CountryCode are set.
                TSingleton<GameProtocol>.Instance.SetSocketConnectInfo();

                LoginDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_LOGIN_DLG) as LoginDlg;
                if (dlg != null)
                {
                    dlg.LoginSuccess();
                }
            }
            else if (packet.result == 9)
            {
                // On result 9 the country and loginkey fields hold the remaining block time and
                // the block type. Parse throws if they are not numeric.
                int restTime = int.Parse(packet.country);
                long blockType = long.Parse(packet.loginkey);
                
                LoginDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_LOGIN_DLG) as LoginDlg;
                if (dlg != null)
                {
                    dlg.BlockedUser(restTime, blockType);
                }
            }
            else
            {
                LoginDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_LOGIN_DLG) as LoginDlg;
                if (dlg != null)
                {
                    dlg.LoginFailed();
                }

                TSingleton<GkSoundManager>.Instance.ChangePreloadAudio("bgm_intro");
            }
        }

        /// <summary>
        /// Parses up to five server entries; the prepared server info is set only if at least one
        /// was counted.
        /// </summary>
        public static void Recv_HTTP_GET_SERVERINFO_ACK(HTTP_GET_SERVERINFO_ACK packet) 
		{
			TSingleton<GameClient>.Instance.ParseServerInfo( packet.conn1 ) ;
			TSingleton<GameClient>.Instance.ParseServerInfo( packet.conn2 ) ;
			TSingleton<GameClient>.Instance.ParseServerInfo( packet.conn3 ) ;
			TSingleton<GameClient>.Instance.ParseServerInfo( packet.conn4 ) ;
			TSingleton<GameClient>.Instance.ParseServerInfo( packet.conn5 ) ;
			// The prepared server list is only used when at least one server entry was parsed.
			if( TSingleton<GameClient>.Instance.GetServerCount() > 0 ) {
				TSingleton<GameProtocol>.Instance.SetPreparedServerInfo() ;
			}
		}
        /// <summary>
        /// After the socket id reply, loads the character if none is cached, re-enters the village
        /// if the login stage is running, or shows connproblem on failure.
        /// </summary>
        public static void Recv_SOCKET_GET_SOCKETID_ACK(SOCKET_GET_SOCKETID_ACK packet)
        {
            if (packet.result == 0)
            {
				GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetMyChar() ;
				// The character is loaded only if none is loaded yet, so a reconnect keeps the
				// current character.
				if( kChar == null )
				{
					SOCKET_LOAD_CHAR_REQ sendpkt = new SOCKET_LOAD_CHAR_REQ() ;
					sendpkt.memid = TSingleton<GameClient>.Instance.MemberID ;
					sendpkt.loginkey = PlayerPrefs.GetString("LastLoginKey") ;
					sendpkt.village = TSingleton<GameClient>.Instance.Village;
					TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_LOAD_CHAR_REQ, sendpkt);
				}
				// After a reconnect's login, the village is entered again with the current character.
				else if( TSingleton<StageManager>.Instance.GetProcStage() is StageLogin )
				{
					TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
				}
			}
			else
			{
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("connproblem");
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(text, eUIButtonEvent.UIBTNEVENT_OK);
			}
        }
		
        public static void Recv_SOCKET_PING_TIMER_ACK(SOCKET_PING_TIMER_ACK packet)
        {
			// Pings for another character id are ignored.
			if( packet.charid != TSingleton<GameClient>.Instance.CharID )
				return ;

			// The server's current time is handed to the protocol's ping tracking.
			TSingleton<GameProtocol>.Instance.SetReceivedPingTimer( packet.curtime ) ;

			// 매 PING_TIMER_ACK 수신시 DayID에 대한 처리를 수행한다. dayid 가 서버의 0시와 클라이언트 0시시가 timezone 차이로 하루차이가 발생할 수 있으므로 이에 대한 방어 처리
			TSingleton<GameClient>.Instance.RefreshDailyInfo( packet.dayid ) ;
        }

        /// <summary>
        /// Loads the player's character after login or creation, or handles no-character,
        /// reconnect, duplicate login, maintenance and other failures.
        /// </summary>
        public static void Recv_SOCKET_LOAD_CHAR_ACK(SOCKET_LOAD_CHAR_ACK packet)
        {
			// The login key is saved before the result is checked, so a reconnect uses the newest
			// key.
			PlayerPrefs.SetString("LastLoginKey", packet.loginkey);

            // All characters are cleared before any result is handled, so the failure paths also
            // leave no characters.
            TSingleton<GkCharManager>.Instance.InitAll();
			
			if (packet.result == 0)
            {
                // Stored only on success.
                PlayerPrefs.SetInt("LastServerID", packet.usid);

                string kind_race = string.Empty;
                // An unknown kind leaves the race empty.
                CHAR_KINDINFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(packet.kind.ToString()) ;
                if( pkInfo != null )
                {
                    kind_race = pkInfo.CHARRACE;
                }

                NEW_MAKECHAR_INFO makechar = new NEW_MAKECHAR_INFO();
                makechar.CharUnique = packet.unique;
                makechar.CharID = packet.cid;
                makechar.CharName = packet.name;
                makechar.CharLevel = packet.clevel;
                makechar.CharKind = packet.kind;
                makechar.CharRace = kind_race;
                makechar.CharVocation = packet.voc;
                makechar.CharCountry = packet.ctry ;
                
				// The country code on GameClient is replaced by the character's.
				TSingleton<GameClient>.Instance.CountryCode = packet.ctry;

                // 기존의 VS 변신 몬스터 종류에 대한 정보를 정리한다.
				TSingleton<GameClient>.Instance.SetVSTeamMonKind( packet.vsteam1, packet.team1time, packet.vsteam2, packet.team2time ) ;
					
				// SetChar returns the slot index of the new character. That index is used to fetch
				// it.
				int charcnt = TSingleton<GkCharManager>.Instance.SetChar(makechar, false);
                GkCharUser kChar = TSingleton<GkCharManager>.Instance.GetChar(charcnt) as GkCharUser;
                if ( kChar != null )
                {
					kChar.SetPlayAge( packet.age ) ;
					kChar.SetOPLevel(packet.oplevel);
                    // Stats are set before SetMaxHPMP below.
                    kChar.SetStatInfo(packet.cexp, packet.cstr, packet.cdex, packet.cphy, packet.cint, packet.cluc, packet.chp, packet.cmp, packet.ahp, packet.amp, packet.mvoc);
                    kChar.SetCashInfo(packet.crystal, packet.soul, packet.gold, packet.key1, packet.key2, packet.key3);
                    kChar.SetEquipInfo(packet.weapon, 0);
					kChar.SetMaxHPMP();
					kChar.SetVSTeam( packet.vsteam1, packet.team1time, packet.vsteam2, packet.team2time ) ;
                    
					// These two ids are what the position, login, kill and ping handlers compare
					// against.
					TSingleton<GameClient>.Instance.CharID = packet.cid;
                    TSingleton<GameClient>.Instance.CharUnique = packet.unique;
                }

                // Whichever stage is running, login or character creation, is told to move on.
                StageLogin dlg = TSingleton<StageManager>.Instance.GetProcStage() as StageLogin;
                if (dlg != null) 
				{
					// 캐릭터 로드 성공한 경우 
					dlg.SetChangeStageTime() ;
                }
                else
                {
                    StageCreateChar cdlg = TSingleton<StageManager>.Instance.GetProcStage() as StageCreateChar;
                    if (cdlg != null)
                    {
						// 캐릭터 로드 성공한 경우 
						cdlg.SetChangeStageTime() ;
                    }
                }

				// The auth key is replaced again later by Recv_SOCKET_USER_RELOGIN_ACK.
				TSingleton<GameClient>.Instance.CharAuthKey = packet.cakey ;
            }
			else if (packet.result == 5) // 캐릭터가 없는 경우
			{
                // Result 5 sends the player to character creation with the intro music.
                TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_CREATE_CHAR);
				
				TSingleton<GkSoundManager>.Instance.ChangePreloadAudio( "bgm_intro" ) ;
			}
			else if (packet.result == 7) // 재접속 가능 
			{
				TSingleton<GameClient>.Instance.Reconnection() ; 
			}
			else if (packet.result == 8) // 중복 로그인 
			{
				// The duplicate login disconnects before showing the logout box.
				TSingleton<GameClient>.Instance.SendDisconnect();
				
				string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("duplogin");
				TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(text, eUIButtonEvent.UIBTNEVENT_LOGOUT);
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_ERROR" ) ;
			}
			else if (packet.result == 10) // 점검중 
			{
                string text = TSingleton<GkTextManager>.Instance.GetTextFromUI("serverclose");
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(text, eUIButtonEvent.UIBTNEVENT_APPQUIT);
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_ERROR" ) ;
            }
            else
            {
                // Every result not handled above goes to the tree of life scene.
                TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_TREE_OF_LIFE);
            }
        }

        /// <summary>
        /// Adds another character that logged in, with its race looked up from its kind, and
        /// reserves its position.
        /// </summary>
        public static void Recv_SOCKET_USER_LOGIN_ACK(SOCKET_USER_LOGIN_ACK packet)
        {
            // The local character's own login echo is ignored.
            if (packet.b == TSingleton<GameClient>.Instance.CharID)
                return;

            string kind_race = string.Empty;
            CHAR_KINDINFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(packet.e.ToString()) ;
            if( pkInfo != null ) {
                kind_race = pkInfo.CHARRACE;
            }

            NEW_MAKECHAR_INFO makechar = new NEW_MAKECHAR_INFO();
            makechar.CharUnique = packet.a;
            makechar.CharID = packet.b;
            makechar.CharName = packet.c;
            makechar.CharLevel = packet.d;
            makechar.CharKind = packet.e;
            makechar.CharRace = kind_race;
            makechar.CharVocation = packet.g;
            makechar.CharCountry = packet.h;

            // SetChar returns the slot of the stored character, which is used to fetch it for the
            // position.
            int changeidx = TSingleton<GkCharManager>.Instance.SetChar(makechar, false);
            GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(changeidx) as GkCharUser);
            if (kChar != null)
            {
                kChar.SetReservePos(packet.x, packet.y, packet.z);
            }
        }
				
        /// <summary>
        /// Same steps as Recv_SOCKET_USER_LOGIN_ACK, for the notify form of the message.
        /// </summary>
        public static void Recv_SOCKET_USER_LOGIN_NFY(SOCKET_USER_LOGIN_NFY packet)
        {
            if (packet.b == TSingleton<GameClient>.Instance.CharID)
                return;

            string kind_race = string.Empty;
            CHAR_KINDINFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(packet.e.ToString());
			if( pkInfo != null ) {
				kind_race = pkInfo.CHARRACE;
			}

            NEW_MAKECHAR_INFO makechar = new NEW_MAKECHAR_INFO();
            makechar.CharUnique = packet.a;
            makechar.CharID = packet.b;
            makechar.CharName = packet.c;
            makechar.CharLevel = packet.d;
            makechar.CharKind = packet.e;
            makechar.CharRace = kind_race;
            makechar.CharVocation = packet.g;
            makechar.CharCountry = packet.h;

            int changeidx = TSingleton<GkCharManager>.Instance.SetChar(makechar, false);
            GkCharUser kChar = (TSingleton<GkCharManager>.Instance.GetChar(changeidx) as GkCharUser);
            if (kChar != null)
            {
                kChar.SetReservePos(packet.x, packet.y, packet.z);
            }
        }

        /// <summary>
        /// Removes a character by unique; the notify form below does the same.
        /// </summary>
        public static void Recv_SOCKET_USER_LOGOUT_ACK(SOCKET_USER_LOGOUT_ACK packet)
        {
            TSingleton<GkCharManager>.Instance.LogOutChar( packet.charunique );
        }

        public static void Recv_SOCKET_USER_LOGOUT_NFY(SOCKET_USER_LOGOUT_NFY packet)
        {
            TSingleton<GkCharManager>.Instance.LogOutChar( packet.charunique ) ;
        }

		public static void Recv_SOCKET_USER_RELOGIN_ACK( SOCKET_USER_RELOGIN_ACK packet )
		{
			TSingleton<GameClient>.Instance.CharAuthKey = packet.cakey ;
		}

        /// <summary>
        /// Disconnects before signing out.
        /// </summary>
        public static void Recv_SOCKET_ACCOUNT_DELETE_ACK(SOCKET_ACCOUNT_DELETE_ACK packet)
        {
			TSingleton<GameClient>.Instance.SendDisconnect();
            TSingleton<GameClient>.Instance.SignOut();
        }
		
		/// <summary>
		/// Switches village on success. The new village is stored on GameClient, which
		/// SOCKET_LOAD_CHAR_REQ sends, saved to LastChannelVillage and then entered.
		/// </summary>
		public static void Recv_SOCKET_VILLAGE_MOVE_ACK( SOCKET_VILLAGE_MOVE_ACK packet )
		{
			if( packet.result == 0 )
			{
				TSingleton<GameClient>.Instance.Village = packet.village;
				PlayerPrefs.SetString( "LastChannelVillage", packet.village ) ;
				TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
			}
		}

        /// <summary>
        /// After a flag change, asks the player to restart and counts the change.
        /// </summary>
        public static void Recv_SOCKET_CHANGEFLAG_ACK(SOCKET_CHANGEFLAG_ACK packet)
        {
            if (packet.result == 0)
            {
                string msg = TSingleton<GkTextManager>.Instance.GetTextFromUI("inforestart");
                TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg, eUIButtonEvent.UIBTNEVENT_APPQUIT);
                // Counts how many times the flag has changed. The first change stores 1.
                int cnt = PlayerPrefs.GetInt("NationalFlagChange", 0);
                PlayerPrefs.SetInt("NationalFlagChange", cnt + 1);
            }
        }

		#endregion user package
	}
}
