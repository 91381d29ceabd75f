/*
 * Reward popup that plays a chained reveal of obtained items. In snapshots the item list, queues
 * icon loads and opens the base panel only from the preload callback; OnIn optionally credits Item
 * entries to the player and starts the chain. Each step builds a DOTween sequence whose final
 * callback starts the next: fan blades and flowers, then title text and light, the panel moving
 * up, the middle bar widening, items appearing one by one and finally the confirm button. Skip
 * completes the registered sequences at once, and Reset and OnOut kill them and return pooled
 * objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElneRo;

public class Popup_CommonObtain : GamePanel
{

	#region UI constant
	private const string FAN_OBJ_NAME = "Popup_CommonObtain_Fan_Obj";
	private const string LIGHT_OBJ_NAME = "Popup_CommonObtain_Light_Obj";
	private const string ITEM_OBJ_NAME = "Popup_CommonObtain_Item_Obj";
	/// <summary>
	/// Full width of the middle bar and the distance the two light strips travel across it.
	/// </summary>
	private const float LENTH = 2500f;

	#endregion

	#region UI member

	public GameObject fan_Obj;
	public GameObject light_Obj;
	public GameObject item_grid_layout_obj;
	public GameObject item_Obj;
	public GameObject skip_Obj;
	public GameObject confirm_Obj;
	public UnityEngine.UI.ScrollRect scroll_rect;
	public GameObject main_Obj;
	public Transform light_Transform;
	public RectTransform middle_Rect;
	public RectTransform topLight_Rect;
	public RectTransform botLight_Rect;
	public UnityEngine.UI.Text congrat_Text;
	public UnityEngine.UI.Text description_Text;
	public ParticleSystem particle;

	#endregion

	#region member

	List<GameObject> m_FanObjList = new List<GameObject>();
	List<GameObject> m_LightObjList = new List<GameObject>();
	List<GameObject> m_ItemObjList = new List<GameObject>();
	List<Transform> m_FlowerTransList = new List<Transform>();
	/// <summary>
	/// Sequences built by NewSequence, kept so Reset can kill them and Skip can complete them.
	/// </summary>
	List<Sequence> m_SequenceList = new List<Sequence>();
	Sequence m_LightSequence;
	Sequence m_ItemSequence;
	bool m_CanSkip;
	/// <summary>
	/// True only while Skip runs; new sequences are then finished at once by CheckSequence instead
	/// of being registered.
	/// </summary>
	bool m_IsSkip;
	bool m_CanConfirm;
	CLASS.ItemInfo[] itemInfoArray;
	private bool refreshLocalPlayerItemData;

	#endregion

	void Awake()
	{
		confirm_Obj.GetComponent<UnityEngine.UI.Text>("Confirm_Text").text = ElneRo.Localization.GetString("016000005");
		description_Text.text = ElneRo.Localization.GetString("016000019");
	}

	public override void SetInfo(params object[] _data)
	{
		// The first argument decides whether CheckRefreshLocalPlayerItemData adds the shown Item
		// entries to the local player items.
		refreshLocalPlayerItemData = _data[0].LoadBool();
	}

    public override void In()
	{
		// commonObtainItemInfoArray may change, so get its value before this panel starts
		itemInfoArray = MonoBehaviourSingleton<DataManager>.Instance.commonObtainItemInfoArray;

		PreloadResources();
	}

	protected override void OnIn()
	{
		CheckRefreshLocalPlayerItemData();

		PopulateFan();

		RearrangeFlower("Flowers", m_FlowerTransList);
	}

	protected override void OnOut()
	{
		if (m_LightSequence != null)
		{
			m_LightSequence.Kill(false);
		}
		Reset();
	}

	void Start()
	{
		EventListener.Get(skip_Obj).onClick = OnClick;
		EventListener.Get(confirm_Obj).onClick = OnClick;
		
	}

	void Update()
	{
		// Spins the light half a degree per frame, so its speed follows the frame rate.
		light_Transform.Rotate(new Vector3(0, 0, -1), 0.5f);
	}

	void PreloadResources()
	{
		foreach (CLASS.ItemInfo tempItemInfo in itemInfoArray)
		{
			if (tempItemInfo.type == ENUM.ItemOneSlotType.Item)
			{
				var itemMasterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(tempItemInfo.id);

				// Item types 3 and 4 show a character head, loaded by the icon name with
				// "icon_frag_" removed; other items load their UI icon. Entries that are not Item
				// load nothing.
				if (itemMasterData.type == 3 || itemMasterData.type == 4)
				{
					string tmpStr = itemMasterData.icon_resource.Replace ("icon_frag_", string.Empty);
					MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(tmpStr);
				}
				else
				{
					MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(itemMasterData.icon_resource);
				}
			}
		}

		// base.In runs only in the preload callback, so opening the panel waits until the queued
		// icons are loaded.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
		{
			base.In();
		});
	}

	void RearrangeFlower(string type, List<Transform> targetList)
	{
		targetList.Clear();
		GameObject flower = main_Obj.GetGameObject(type);
		// Draws random children until six distinct ones are picked; duplicates are drawn again, so
		// the Flowers object needs at least six children for the loop to end.
		while (targetList.Count < 6)
		{
			int index = UnityEngine.Random.Range(0, flower.transform.childCount);
			Transform transform = flower.transform.GetChild(index);
			if (!targetList.Contains(transform))
			{
				targetList.Add(transform);
			}
		}
	}

	Sequence NewSequence()
	{
		Sequence tempSequence = DOTween.Sequence();
		// While skipping, new sequences are not added, which also keeps CompleteSequence's foreach
		// from seeing the list change when completed callbacks start the next steps.
		if (!m_SequenceList.Contains(tempSequence) && !m_IsSkip)
		{
			m_SequenceList.Add(tempSequence);
		}
		return tempSequence;
	}

	void PopulateFan()
	{
		Reset();
		PopulateLight();
		Sequence tempSequence = NewSequence();
		// After half a second skipping is allowed and the fan, flower and first main-scale chains
		// start together.
		tempSequence.AppendInterval(0.5f).AppendCallback(() =>
		{
			m_CanSkip = true;
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_re");
			MainAnimation();
			FlowerAnimation(0, m_FlowerTransList);
			FanAnimation(0);
		});
	}

	void PopulateLight()
	{
		for (int i = 0; i < 12; ++i)
		{
			GameObject lightObj = PoolManager.Instance.SpawnInList(LIGHT_OBJ_NAME, light_Obj, m_LightObjList);
			lightObj.transform.localPosition = Vector3.zero;
			lightObj.transform.localScale = new Vector3(1, 1, 1);
			// Twelve rays 30 degrees apart make a full circle.
			lightObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, i * 30));
			lightObj.SetActive(true);
		}

		light_Transform.SetAlpha(0);
	}

	void PopulateItem(int index, int max, float duration)
	{
		Sequence tempSequence = NewSequence();
		// From index 7 on, the interval drops to 0 and that 0 is passed down the chain, so the
		// first seven items appear 0.25 seconds apart and the rest appear at once.
		if (index > 6)
		{
			duration = 0;
		}
		tempSequence.AppendInterval(duration).AppendCallback(() =>
		{
			GameObject tempObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_NAME, item_Obj, m_ItemObjList);
			if (index == 0)
			{
				item_grid_layout_obj.SetActive(true);
			}
			// Only the first seven slots are parented into the grid; later slots keep their
			// current parent.
			if (index <= 6)
			{
				tempObj.transform.parent = item_grid_layout_obj.transform;
			}
			Item_OneSlot2 tempSlot = tempObj.GetComponent<Item_OneSlot2>();
			CLASS.ItemInfo itemInfo = itemInfoArray[index];
			if (itemInfo.type == ENUM.ItemOneSlotType.Item)
			{
				// Item types 6 and 4 also pass the level to SetInfo.
				if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType (itemInfo.id) == 6 ||
				    MonoBehaviourSingleton<DataManager>.Instance.GetItemType (itemInfo.id) == 4)
				{
					tempSlot.SetInfo (itemInfo.id, itemInfo.count, itemInfo.lv, itemInfo.type).EnableLongPressShowItemDetail();
				} 
				else
				{
					tempSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type).EnableLongPressShowItemDetail();
				}
			}
			else if (itemInfo.type == ENUM.ItemOneSlotType.Currency)
			{
				tempSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
			}
			else if (itemInfo.type == ENUM.ItemOneSlotType.Exp)
			{
				tempSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
			}
			tempObj.SetActive(true);
			// Past the first seven items, the view scrolls fully right a frame after each new
			// slot, keeping the newest one visible.
			if (index > 6)
			{
				StartCoroutine(MoveScrollRect());
			}
			// Each item's callback starts the next; the last one starts BottomAnimation.
			if (index + 1 < max)
			{
				++index;
				PopulateItem(index,max,duration);
			}
			else
			{
				BottomAnimation();
			}
		});

		CheckSequence(tempSequence);
	}

	public IEnumerator MoveScrollRect()
	{
		yield return 0;
		scroll_rect.horizontalNormalizedPosition = 1;
	}

	/// <summary>
	/// Returns the panel to its pre-animation state: kills registered sequences, returns pooled
	/// fans, rays and item slots, and hides or zero-scales each animated element. It does not touch
	/// m_LightSequence, which OnOut kills separately.
	/// </summary>
	void Reset()
	{
		m_CanConfirm = false;
		skip_Obj.SetActive(true);
		confirm_Obj.SetActive(false);
		foreach (var sequence in m_SequenceList)
		{
			if (sequence != null)
			{
				sequence.Kill(false);
			}
		}
		m_SequenceList.Clear();
		PoolManager.Instance.DespawnList(FAN_OBJ_NAME, m_FanObjList);
		PoolManager.Instance.DespawnList(LIGHT_OBJ_NAME, m_LightObjList);
		PoolManager.Instance.DespawnList(ITEM_OBJ_NAME, m_ItemObjList);
		item_grid_layout_obj.SetActive(false);
		congrat_Text.transform.SetAlpha(0);
		congrat_Text.transform.localScale = Vector3.zero;
		light_Transform.gameObject.SetActive(false);
		light_Transform.transform.localScale = Vector3.zero;
		light_Transform.SetAlpha(0);
		middle_Rect.sizeDelta = new Vector2(0, 433);
		topLight_Rect.transform.SetAlpha(0);
		botLight_Rect.transform.SetAlpha(0);
		topLight_Rect.anchoredPosition = new Vector2(0, 10);
		// The bottom light strip starts at the right end (x = LENTH) and the top one at 0, ready
		// for the sweep in MiddleLightAnimation.
		botLight_Rect.anchoredPosition = new Vector2(LENTH, -10);
		main_Obj.transform.localPosition = Vector3.zero;
		confirm_Obj.transform.localScale = Vector3.zero;
		description_Text.transform.SetAlpha(0);
		DOTween.Kill(light_Transform, false);
	}

	void CompleteSequence()
	{
		foreach (var sequence in m_SequenceList)
		{
			if (sequence != null)
			{
				if (sequence.IsPlaying())
				{
					sequence.Complete(true);
				}
			}
		}
		m_SequenceList.Clear();
	}

	/// <summary>
	/// During a skip each new sequence is completed with callbacks on the spot, so its follow-up
	/// step runs immediately and the chain reaches its end within the Skip call.
	/// </summary>
	void CheckSequence(Sequence targetSequence)
	{
		if (m_IsSkip)
		{
			if (targetSequence.IsPlaying())
			{
				targetSequence.Complete(true);
			}
		}
	}

	void Skip()
	{
		CompleteSequence();
		m_IsSkip = false;
	}

	void FanAnimation(int index)
	{
		// Blade i starts where blade i-1 ended and turns to 70 - 10i degrees, e.g. blade 3 goes
		// from 50 to 40; with 15 blades the last ends at -70, and blade 0 starts and ends at 70.
		float startRotationZ = index == 0? 70 : 70 - (index - 1) * 10;
		float endRotationZ = 70 - index * 10;
		float duration = index == 0? 0 : 0.1f;
		GameObject tempObj = PoolManager.Instance.SpawnInList(FAN_OBJ_NAME, fan_Obj, m_FanObjList);
		tempObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, startRotationZ));
		tempObj.transform.localPosition = Vector3.zero;
		tempObj.transform.localScale = new Vector3(1, 1, 1);
		tempObj.SetActive(true);
		Sequence tempSequence = NewSequence();
		tempSequence.Append(m_FanObjList[index].transform.DORotate(new Vector3(0, 0, endRotationZ), 0.01f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			if (index + 1 < 15)
			{
				++index;
				FanAnimation(index);
			}
			else
			{
				TextAnimation();
				LightScaleAnimation();
			}
		});
		CheckSequence(tempSequence);
	}

	void MainAnimation()
	{
		Sequence tempSequence = NewSequence();
		tempSequence.Append(main_Obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f)).AppendCallback(() =>
		{
			particle.gameObject.SetActive(true);
			particle.Play();
		}).Append(main_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack));
		CheckSequence(tempSequence);
	}

	void TextAnimation()
	{
		float alpha = 0;
		Sequence tempSequence = NewSequence();
		// Scales the title to 1.5 while fading it in, settles it at 1, then starts TopAnimation
		// and a second MainAnimation pulse.
		tempSequence.Append(congrat_Text.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.25f)).Join(DOTween.To(() =>
		{
			return alpha;
		}, x => alpha = x, 1, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
		{
			congrat_Text.transform.SetAlpha(alpha);
		})).Append(congrat_Text.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			TopAnimation();
			MainAnimation();
		});
		CheckSequence(tempSequence);
	}

	void FlowerAnimation(int index, List<Transform> targetList)
	{
		float alpha = 0;
		float duration = UnityEngine.Random.Range(0.01f, 0.05f);
		Sequence tempSequence = NewSequence();
		// Alpha rises from 0 to 1.5, driving both transparency and scale, then the second tween
		// starts from that 1.5 and eases scale back to 1; the six flowers run one after another.
		tempSequence.Append(DOTween.To(() =>
		{
			return alpha;
		}, x => alpha = x, 1.5f, duration).OnUpdate(() =>
		{
			targetList[index].transform.SetAlpha(alpha);
			targetList[index].localScale = new Vector3(alpha, alpha, 1);
		})).Append(DOTween.To(() =>
		{
			return alpha;
		}, x => alpha = x, 1, duration).OnUpdate(() =>
		{
			targetList[index].localScale = new Vector3(alpha, alpha, 1);
		}).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			if (index + 1 < 6)
			{
				++index;
				FlowerAnimation(index, targetList);
			}
		});
		CheckSequence(tempSequence);
	}

	void LightScaleAnimation()
	{
		light_Transform.gameObject.SetActive(true);
		float alpha = 0;
		Sequence tempSequence = NewSequence();
		tempSequence.Append(light_Transform.transform.DOScale(new Vector3(2, 2, 1), 0.25f)).Join(DOTween.To(() =>
		{
			return alpha;
		}, x => alpha = x, 1, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
		{
			light_Transform.transform.SetAlpha(alpha);
		})).Append(light_Transform.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.25f).SetEase(Ease.OutBack));
		CheckSequence(tempSequence);
	}

	void TopAnimation()
	{
		RectTransform rect = main_Obj.GetComponent<RectTransform>();
		Sequence tempSequence = NewSequence();
		// After a quarter second the main object moves up to y = 355, then MiddleAnimation widens
		// the bar and only then starts the items.
		tempSequence.AppendInterval(0.25f).Append(rect.DOAnchorPosY(355, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			MiddleAnimation();
		});
		CheckSequence(tempSequence);
	}

	void MiddleAnimation()
	{
		Sequence tempSequence = NewSequence();
		tempSequence.Append(middle_Rect.DOSizeDelta(new Vector2(LENTH, 433), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
		{
			MiddleLightAnimation();
			PopulateItem(0, itemInfoArray.Length, 0.25f);
		});
		CheckSequence(tempSequence);
	}

	void MiddleLightAnimation()
	{
		topLight_Rect.transform.SetAlpha(1);
		botLight_Rect.transform.SetAlpha(1);
		// Not built through NewSequence, so Reset and Skip leave it alone; each cycle (1 second
		// sweep, snap back, 3 seconds wait) calls this again and reassigns m_LightSequence, which
		// OnOut kills.
		m_LightSequence = DOTween.Sequence();
		m_LightSequence.Append(topLight_Rect.DOAnchorPosX(LENTH, 1)).Join(botLight_Rect.DOAnchorPosX(-LENTH, 1)).Append(topLight_Rect.DOAnchorPosX(0, 0)).Join(botLight_Rect.DOAnchorPosX(LENTH, 0)).AppendCallback(() =>
		{
			botLight_Rect.transform.SetAlpha(0);
			topLight_Rect.transform.SetAlpha(0);
		}).AppendInterval(3).AppendCallback(() =>
		{
			MiddleLightAnimation();
		});
	}

	void BottomAnimation()
	{
		confirm_Obj.SetActive(true);
		float alpha = 0;
		Sequence tempSequence = NewSequence();
		tempSequence.Append(confirm_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack)).Join(DOTween.To(() =>
		{
			return alpha;
		}, x => alpha = x, 1, 0.25f).OnUpdate(() =>
		{
			description_Text.transform.SetAlpha(alpha);
		})).AppendCallback(() =>
		{
			// Confirm is accepted only after the button has scaled in, and skip is hidden at that
			// point.
			m_CanConfirm = true;
			skip_Obj.SetActive(false);
		});
		CheckSequence(tempSequence);
	}

	void OnClick(GameObject obj)
	{
		if (obj == skip_Obj)
		{
			// m_CanSkip is cleared so the skip runs once per opening until PopulateFan sets it
			// again.
			if (m_CanSkip)
			{
				m_IsSkip = true;
				m_CanSkip = false;
				Skip();
			}
		}
		else if (obj == confirm_Obj)
		{
			//check eventManger is playing event currently
			if (m_CanConfirm || MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
			{
				// Cleared at once so further clicks close nothing more unless an event is playing.
				m_CanConfirm = false;
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
				MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonObtain);
			}
		}
	}

	private void CheckRefreshLocalPlayerItemData()
	{
		if (refreshLocalPlayerItemData)
		{
			// Only Item entries are added to the player's items; Currency and Exp entries are not
			// touched here.
			for (int i = 0; i < itemInfoArray.Length; ++i)
			{
				if (itemInfoArray[i].type == ENUM.ItemOneSlotType.Item)
				{
					MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(itemInfoArray[i].id, itemInfoArray[i].count);
				}
			}
		}
	}

}
