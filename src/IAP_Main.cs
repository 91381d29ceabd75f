/*
 * Runs a shop panel that sells quartz packs and shows VIP levels. In() clears the pooled slots,
 * loads assets and, after preload, requests the VIP pack and the quartz pack list. The list
 * callback queries store product info, and only on success are the pack pages and VIP slots built,
 * the VIP bar filled, the talk loop started and the panel shown. A pack click asks the game server
 * for an order, starts the store purchase, then polls the server for the result every two seconds.
 * pageType, nowPage, buyingState and the temp fields carry state between these callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using ElneRo;

public class IAP_Main : GamePanel {
	public GameObject iap_Obj;
    public GameObject vip_Obj;
    public GameObject vipContent_Obj;
    public GameObject iapLayout_Obj;
    public GameObject iapContent_Obj;
    public GameObject dialog_Obj;
	public GameObject iapRightArrow_Obj;
	public GameObject iapLeftArrow_Obj;
	public GameObject vipRightArrow_Obj;
	public GameObject vipLeftArrow_Obj;
	public GameObject typeButton_Obj;
    public GameObject recharge_Obj;
    public GameObject upgrade_Obj;
    public GameObject pigs_Obj;
    public GameObject vipArrow_Obj;
    public GameObject iapArrow_Obj;

    public Text vipLevel_Text;
    public Text exp_Text;
	public Image expFill_Image;
	public RawImage char_RawImage;
    public RawImage background_RawImage;

    public ScrollSnap iap_Snap;
    public ScrollSnap vip_Snap;
    public Animation pigs_Animation;

    /// <summary>
    /// Chooses which tab is shown; set from SetInfo and flipped by the type button.
    /// </summary>
    private Type pageType;
    /// <summary>
    /// Picks the next dialog line; CheckDialog sets it back to Normal after every cycle.
    /// </summary>
    public State buyingState;

    private readonly string VIP_OBJ_NAME = "IAP_MAIN_VIP_OBJ";
    private readonly string IAP_OBJ_NAME = "IAP_MAIN_IAP_OBJ";
    private readonly string IAPLAYOUT_OBJ_NAME = "IAP_MAIN_IAPLAYOUT_OBJ";
    private readonly string PUBLICKEY = "YOUR_STORE_PUBLIC_KEY";

	private List<GameObject> m_VipObjList = new List<GameObject>();
	private List<GameObject> m_IapObjList = new List<GameObject>();
    private List<GameObject> m_IapLayoutObjList = new List<GameObject>();

	private Sequence m_Sequence;
	private Sequence m_DialogSequence;

    /// <summary>
    /// Idle talk lines; they stay null until the pack list arrives.
    /// </summary>
    private string[] normalTalk = new string[3];

    /// <summary>
    /// Last page reported by either snap; SetTopInfo treats it as a VIP level.
    /// </summary>
    private int nowPage;
    private int talkIndex;
    /// <summary>
    /// Pack key and list position from the last clicked slot, read by ResultCheck when it logs a
    /// completed purchase.
    /// </summary>
    private string tempkeepkey;
    private int tempIndex;

	private void Update() {}

    public override void SetInfo(params object[] data) {
        // The unboxing cast throws if data is empty or data[0] is not a Type.
        pageType = (Type)data[0];
    }

    /// <summary>
    /// Shown again while in (the top bar's quartz button), it reloads on the page SetInfo chose.
    /// </summary>
    public override void OnUpdated() {
        In();
    }

    public override void In() {
		// Returning pooled objects first keeps a second In(), such as from OnUpdated, from
		// stacking duplicate slots.
		Reset();
        // Only the load is started here; the portrait is assigned to char_RawImage once the pack
        // list arrives.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter("156", null);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", background_RawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
            MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
            // SetStart and Execute bracket the two requests. The pack list callback starts the
            // chain that ends in base.In(), so the panel stays hidden until product info succeeds.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Vip_Pack();
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_List(OnPlayer_Buy_Quartz_List);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true, false);
            MonoBehaviourSingleton<GameAPI>.Instance.Execute();
        }, true);
    }

    public override void Out(UnityEngine.Events.UnityAction action = null) {
        RectTransform _rect = dialog_Obj.GetComponent<RectTransform>();
        // Collapsing the bubble and resetting talkIndex lets the next In() begin the talk cycle
        // from the start.
        _rect.localScale = Vector3.zero;
		talkIndex = 0;
        base.Out(action);
    }

    private void Awake() {
        // Both snaps share one handler, so nowPage follows whichever snap moved last.
        iap_Snap.onPageChange += OnPageChange;
        vip_Snap.onPageChange += OnPageChange;

        EventListener.Get(typeButton_Obj).onClick = OnClick;
        EventListener.Get(vipLeftArrow_Obj).onClick = OnClick;
        EventListener.Get(vipRightArrow_Obj).onClick = OnClick;
    }

	protected override void OnOut() {
		// Killing without completing skips pending callbacks, which stops the self-restarting
		// dialog loop.
		if (m_Sequence != null) {
			m_Sequence.Kill();
		}
		if (m_DialogSequence != null) {
			m_DialogSequence.Kill();
		}
        Reset();
	}

	private void  SetTopInfo() {
		int _vipLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
		int _vipExp =  MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_exp;
		exp_Text.text = string.Empty;
		expFill_Image.fillAmount = 0;
        vipLevel_Text.text = Localization.GetString("001000026") + " " + _vipLv.ToString("00");
		// The last VIP key, parsed as an int, is used as the top level.
		string l_KeyByIndexLast = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.GetKeyByIndex(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.Count - 1);
        int l_vipLvLimit = Utility.LoadInt(l_KeyByIndexLast);
        int _nextVipExp = 0;
        int _vipNextLv = 0;
        // On the pack tab, or on a VIP page at or below the player's level, the bar shows progress
        // to the next level. Otherwise it shows the cost of the viewed level.
        if (pageType == Type.IAP || (pageType == Type.Vip && nowPage <= _vipLv)) {
            _nextVipExp = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(_vipLv).next_exp;
			if (_vipLv < l_vipLvLimit) {
            	_nextVipExp = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(_vipLv+1).next_exp;
			}
			// Example: level 3 with a top level of 10 gives next level 4 and next_exp from level
			// 4's data. At level 10, next_exp comes from level 10 itself and the label stays 10.
			_vipNextLv = (_vipLv+1 >= l_vipLvLimit)? l_vipLvLimit : _vipLv+1;
        } else {
            _nextVipExp = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(nowPage).next_exp;
            _vipNextLv = nowPage;
        }

        // Example: vip_exp 500 and next_exp 800 show 300 needed, text "500  /  800" and a fill of
        // 0.625.
        int needExp = _nextVipExp-_vipExp;
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(recharge_Obj, Localization.GetString("001000014"), needExp.ToString());
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(upgrade_Obj, Localization.GetString("001000015"), Localization.GetString("001000025") + " " + _vipNextLv.ToString("00"));

        exp_Text.text = string.Format("{0}  /  {1}", _vipExp, _nextVipExp);
        expFill_Image.fillAmount = _vipExp/(float)_nextVipExp;
    }

	/// <summary>
	/// Animates the bar from 0 to current against max over half a second while the pig animation
	/// plays, then shows the VIP-up popup and runs action.
	/// </summary>
	public void SetExp(int current, int max, UnityEngine.Events.UnityAction action = null) {
		int delta = 0;
		pigs_Animation.Play();
        m_Sequence = DOTween.Sequence();
		m_Sequence.Append(DOTween.To(()=>delta, x=> delta = x, current, 0.5f)
			.OnUpdate(delegate {
				exp_Text.text = string.Format("{0}  /  {1}", delta, max);
				expFill_Image.fillAmount = delta / (float)max;

				// Reaching a full bar counts as a level up, even mid-tween.
				if (expFill_Image.fillAmount >= 1f) {
				 	// The compound assignment raises the cached player level and returns the new
				 	// value.
				 	int lvResult = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level += 1;
                    CharTalk(State.VipLevelUp);
					m_Sequence.Kill();
					// Restarts the count toward the new level's next_exp, tweening from 0 to the
					// value delta had reached. The killed sequence never reaches its closing
					// callback.
					SetExp(delta, MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(lvResult).next_exp);
				}
			}
		)).AppendCallback(()=> {
			// Runs only when a tween finishes without being killed.
			pigs_Animation.Stop();
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.VipUp, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.VipUp);

			if (action != null) {
				action();
			}
		});
	}

    /// <summary>
    /// Interrupts the running bubble cycle so the chosen line shows on the next pop-in.
    /// </summary>
    public void CharTalk(State _state) {
        buyingState = _state;
        CheckDialog();
    }

    /// <summary>
    /// Pops the bubble in, sets its text, holds it for 3 seconds, pops it out, then restarts itself
    /// in the Normal state. The loop runs until OnOut kills m_DialogSequence.
    /// </summary>
    private void CheckDialog() {
        if (m_DialogSequence != null) {
			m_DialogSequence.Kill();
		}
        m_DialogSequence = DOTween.Sequence();
        m_DialogSequence.Append(dialog_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.OutBack))
		.AppendCallback(()=> {
            string _str = string.Empty;
            switch(buyingState) {
                case State.Normal:
                    // talkIndex advances before the read, so the first idle line is the second
                    // entry. From 0 the cycle shows entries 1, 2, 0 and repeats.
                    _str = normalTalk[talkIndex = (talkIndex + 1) % normalTalk.Length];
                    break;
                case State.VipLevelUp:
                    _str = Localization.GetString("001000052");
                    break;
                case State.BuyIAPSuccess:
                    _str = Localization.GetString("001000051");
                    break;
                case State.BuyVipSuccess:
                    _str = Localization.GetString("001000053");
                    break;
            }
            Utility.GetComponent<Text>(dialog_Obj, "Message_Text").text = _str;
        }).AppendInterval(3).Append(dialog_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0,0,0), 0.5f).SetEase(Ease.OutBack))
        .AppendCallback(()=> {
            buyingState = State.Normal;
            CheckDialog();
        });
    }

	private void SetTabInfo() {
		// Exactly one tab root and its arrow group are active, matching pageType.
		vip_Obj.SetActive(pageType == Type.Vip);
		iap_Obj.SetActive(pageType == Type.IAP);
        vipArrow_Obj.SetActive(pageType == Type.Vip);
        iapArrow_Obj.SetActive(pageType == Type.IAP);

		string _str = (pageType == Type.IAP)? Localization.GetString("001000025"): Localization.GetString("001000016");
		string _sprite = (pageType == Type.Vip)? "vip_button02": "vip_button01";
		Utility.GetComponent<Text>(typeButton_Obj, "Button_Text").text = _str;
		Utility.GetComponent<Image>(typeButton_Obj, "Background_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(_sprite);
        // Each tab switch sends the visible snap back to its first page.
        if (vip_Obj.activeSelf) {
            vip_Snap.ChangePage(0);
        }
        if (iap_Obj.activeSelf) {
            iap_Snap.ChangePage(0);
        }
	}

    private void PopulateInfo() {
		// VIP slots are built before SetTabInfo so the page reset sees the filled snap.
		PopulateIAP();
        PopulateVIP();
		SetTabInfo();
	}

	/// <summary>
	/// Lays out the packs on pooled pages of six, parented beside the layout template.
	/// </summary>
	private void PopulateIAP() {
		APIClass.Player_Buy_Quartz_List _player_Buy_Quartz_List = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List();
		int l_temp = 0;
		GameObject _itemPage = null;
        for (int i = 0; i < _player_Buy_Quartz_List.buy_quartz_list.Count; i++) {
			string l_key = _player_Buy_Quartz_List.buy_quartz_list.GetKeyByIndex(i);
			// A page is spawned lazily when the first pack after a full page is reached.
			if (_itemPage == null) {
				_itemPage = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(IAPLAYOUT_OBJ_NAME, iapLayout_Obj, m_IapLayoutObjList);
				_itemPage.transform.SetParent(iapLayout_Obj.transform.parent);
				_itemPage.SetActive(true);
			}

			System.DateTime _endtime = Utility.ReturnTimestamp(_player_Buy_Quartz_List.buy_quartz_list.GetData(l_key).end_time);
            // Packs are filtered against local time once, at populate time (an end time of 0 has no
            // limit). A pack that expires while the panel is open stays listed.
            if (_player_Buy_Quartz_List.buy_quartz_list.GetData(l_key).end_time == 0 || System.DateTime.Compare(_endtime, System.DateTime.Now) > 0) {
                GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(IAP_OBJ_NAME, iapContent_Obj, m_IapObjList);
				_obj.transform.SetParent(_itemPage.transform);
				_obj.name = _player_Buy_Quartz_List.buy_quartz_list.GetData(l_key).product_id;
				EventListenerScroll.Get(_obj).onClick = OnClick;
                IAP_OneSlot _oneSlot = _obj.GetComponent<IAP_OneSlot>();
                // i is the pack's position in buy_quartz_list, counting filtered packs too. This
                // is the same order in which product IDs are sent to QueryProductInfo.
                _oneSlot.SetInfo(l_key, i, _player_Buy_Quartz_List.buy_quartz_list.GetData(l_key));
				_obj.SetActive(true);
                l_temp++;
				// Example: 13 listed packs fill pages of 6, 6 and 1.
				if (l_temp == 6) {
					_itemPage = null;
					l_temp = 0;
				}
            }
        }
    }

	private void PopulateVIP() {
        int l_VipLength = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.Count;
        for (int i = 0; i < l_VipLength; i++) {
			// Builds one slot per vip_data entry in order, so page i holds the slot for index i.
			GameObject _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(VIP_OBJ_NAME, vipContent_Obj, m_VipObjList);
			_obj.transform.SetParent(vipContent_Obj.transform.parent);
			_obj.name = Utility.LoadString(i, string.Empty);
            VIP_OneSlot _oneSlot = _obj.GetComponent<VIP_OneSlot>();
            // Gives each slot this panel so it can reach methods such as CharTalk or SetExp.
            _oneSlot.SetInfo(i, GetComponent<IAP_Main>());
            _obj.SetActive(true);
        }
	}

	/// <summary>
	/// Hides both tabs and returns every pooled slot and page, leaving the lists empty for the next
	/// populate.
	/// </summary>
	private void Reset(){
		iap_Obj.SetActive(false);
		vip_Obj.SetActive(false);
        vipArrow_Obj.SetActive(false);
        iapArrow_Obj.SetActive(false);
		char_RawImage.texture = null;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(VIP_OBJ_NAME, m_VipObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(IAP_OBJ_NAME, m_IapObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(IAPLAYOUT_OBJ_NAME, m_IapLayoutObjList);
	}

	private void ResultCheck(int retry) {
		// Uses the order number from the most recent order response.
		string _gameorder = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_Result(_gameorder, delegate(bool isSuccess, int errorCode, object userData)
        {
			if (isSuccess) {
                // First top-up gets an extra log event with quartz amount, currency and price
                // taken from the clicked pack.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Result().is_first_topup){
                    API.EventLog("FIRST_PAY", new string[] { 
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list.GetData(tempkeepkey).quartz.ToString(), 
                        MonoBehaviourSingleton<API>.Instance.GetProductInfo().products[tempIndex].currencyCode, 
                        Utility.LoadFloat(MonoBehaviourSingleton<API>.Instance.GetProductInfo().products[tempIndex].price, 0f).ToString() });
                }
                string _paymentType = string.Empty;
                // Only Android sets a payment type; other platforms log an empty string.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                    _paymentType = "1";
                    break;
                }
                API.EventLog("STORE_COIN", new string[] { 
                    _paymentType,   
                    MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list.GetData(tempkeepkey).quartz.ToString(), 
                    MonoBehaviourSingleton<API>.Instance.GetProductInfo().products[tempIndex].currencyCode, 
                    Utility.LoadFloat(MonoBehaviourSingleton<API>.Instance.GetProductInfo().products[tempIndex].price, 0f).ToString() });

				// Refetches the player record so the VIP bar reflects the credited experience.
				MonoBehaviourSingleton<GameManager>.Instance.Player_Me(() => {
					SetTopInfo();
				});
                // Releases the lock taken when the purchase was confirmed.
                MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
                CharTalk(State.BuyIAPSuccess);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000063"), MessageType.Confirm);
			} else {
				// A failed or pending result schedules another check instead of failing at once.
				retry++;
				CheckOrder(retry);
			}
        });
	}

    /// <summary>
    /// Waits 2 seconds before each new result check. The first call is ResultCheck(0), so at most
    /// 15 checks run, about 28 seconds apart in total, before the error message.
    /// </summary>
    private void CheckOrder(int retry) {
		if (retry < 15) {
	        Sequence _seq = DOTween.Sequence();
	        _seq.AppendInterval(2).AppendCallback(()=> {
	            ResultCheck(retry);
	        });
	    } else {
			// After the last retry the lock is released so the player is not stuck.
			MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
	    }
    }

	private void OnPageChange(int page) {
        int _maxpage = 0;
        nowPage = page;
        switch (pageType) {
            case Type.IAP:
                _maxpage = iap_Snap.MaxPage;
                break;
            case Type.Vip:
                _maxpage = vip_Snap.MaxPage;
                break;
        }

        // With one page or none, all four arrows are hidden.
        if (_maxpage <= 1) {
			iapLeftArrow_Obj.SetActive(false);
			iapRightArrow_Obj.SetActive(false);
			vipLeftArrow_Obj.SetActive(false);
			vipRightArrow_Obj.SetActive(false);
			return;
		}

		// Example: with MaxPage 3, page 0 shows only right arrows, page 1 both, and page 2 only
		// left.
		iapLeftArrow_Obj.SetActive(page != 0);
		iapRightArrow_Obj.SetActive(page < _maxpage - 1);
		vipLeftArrow_Obj.SetActive(page != 0);
		vipRightArrow_Obj.SetActive(page < _maxpage - 1);
	}

	public enum Type {
		IAP,
		Vip,
	}

    public enum Product {
        Normal = 1,
        Discount,
        Subscription,
    }

	public enum State {
		Normal,
		BuyIAPSuccess,
		VipLevelUp,
		BuyVipSuccess,
	}

	private void OnPlayer_Buy_Quartz_List(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			//Get picture
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter("156", char_RawImage);

			//Get Talk
			normalTalk[0] = Localization.GetString("001000048");
			normalTalk[1] = Localization.GetString("001000049");
			normalTalk[2] = Localization.GetString("001000050");

			//Get Qurey
			APIClass.Player_Buy_Quartz_List _player_Buy_Quartz_List = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List();
			// Product IDs are collected in buy_quartz_list order; ResultCheck later indexes the
			// store's product list by that same position.
			string[] _productList = new string[_player_Buy_Quartz_List.buy_quartz_list.Count];

			for (int i = 0; i < _player_Buy_Quartz_List.buy_quartz_list.Count; i++) {
				_productList[i] = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list.GetData(_player_Buy_Quartz_List.buy_quartz_list.GetKeyByIndex(i)).product_id;
				Utility.DebugLog("productList[" + i + "]:" + _productList[i]);
			}
			
			// The same key is passed to Purchase.
			MonoBehaviourSingleton<API>.Instance.QueryProductInfo(_productList, PUBLICKEY, new API.OnCallback(OnQueryProductInfo));
		}
	}

	private void OnQueryProductInfo(bool isSuccess, object userData) {
		if (isSuccess) {
            Debug.Log("Get QueryProductInfo Success!");
			// The panel is only built and shown once store prices are known. Failure returns
			// through the BackPanel message.
			PopulateInfo();
			SetTopInfo();
            CheckDialog();
			base.In();
		} else {
            Debug.Log("Get QueryProductInfo Fail!");
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.BackPanel);
		}
	}

	private void OnClick(GameObject go) {
		if (go == typeButton_Obj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// Toggles the tab, then refreshes the bar for the new tab.
			pageType = (pageType == Type.Vip)? Type.IAP: Type.Vip;
			SetTabInfo();
			SetTopInfo();
		} else if (go == vipLeftArrow_Obj || go == vipRightArrow_Obj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			SetTopInfo();
		} else if (go.GetComponent<IAP_OneSlot>() != null) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            IAP_OneSlot _iap_oneSlot = go.GetComponent<IAP_OneSlot>();

			string _id = _iap_oneSlot.ID;
            string _productid = _iap_oneSlot.ProductID;
            // Kept for ResultCheck, because the callbacks below run after this method returns.
            tempIndex = _iap_oneSlot.Index;
            tempkeepkey =_iap_oneSlot.ID;

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000029"), delegate() {
				// Buttons stay locked through ordering, purchase and result polling. Each failure
				// path here unlocks them.
				MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
                Debug.Log(_id);
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_Order(_id, delegate(bool isSuccess, int errorCode, object userData) {
                    if (isSuccess) {
                        // The store purchase starts only when the server's order is for the same
                        // product as the clicked slot.
                        if (_productid == MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.product_id) {
							string _serverNumber = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.server_number;
							string _gameorder = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;

							MonoBehaviourSingleton<API>.Instance.Purchase(_productid, _gameorder, _serverNumber, 
								MonoBehaviourSingleton<GameAPI>.Instance.PlatformID, 
								PUBLICKEY, new API.OnCallback(OnPurchase));
                        }
                    } else {
						MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
						MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
					}
                });
            }, null);
		}
	}

	/// <summary>
	/// A successful store purchase is then confirmed with the game server by polling, starting from
	/// retry 0.
	/// </summary>
	private void OnPurchase(bool isSuccess, object userData) {
		if (isSuccess) {
			ResultCheck(0);
		} else {
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000074"), MessageType.Confirm);
			MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
		}
	}
}
