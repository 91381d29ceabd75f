/*
 * Plays the animated reveal of a gacha draw and then lets the player open the resulting eggs one
 * at a time. SetInfo stores the draw results, and In or SetInfo loads the needed assets. Once
 * preloading finishes, AnimationInit resets every object and rolls the portent flags, and
 * AnimationStep1 starts a chain in which each DOTween sequence's final callback starts the next
 * step: push-in, rope tip, drag-triggered lights, optional portent scenes, then egg layout.
 * One-shot step sequences are tracked in animationList so the skip button can complete them, while
 * endless loops live in loopAnimationList and are killed on reset or exit. After an open click,
 * Update advances openIndex each time the current egg reports itself open, and after the last egg
 * it requests the gacha list so the re-draw buttons can be shown.
 */
using DG.Tweening;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GachaShow_Main : GamePanel
{
	public GameObject gachaEgg_obj;

	public RectTransform cloudRoot_obj;

	public RectTransform temple_obj;

	public GameObject templeWave_obj;

	public GameObject templeNormal_obj;

	public RectTransform torii_obj;

	public GameObject toriiWave_obj;

	public GameObject toriiNormal_obj;

	public GameObject shakeTip_obj;

	public GameObject finger_root;

	public GameObject ropeRoot_obj;

	/// <summary>
	/// Rope segments returned by GenerateRope; the bells are hung from the fourth segment from the
	/// end.
	/// </summary>
	private GameObject[] _ropeList;

	/// <summary>
	/// Three bells, each paired by index with bellsNewPos; AnimationInit gives each one a fixed
	/// rest position under ropeRoot_obj.
	/// </summary>
	public GameObject[] bells_obj = new GameObject[3];

	/// <summary>
	/// Flowers 0 to 4 drift and spin in Flower2Animation, and flowers 5 to 9 spin in place in
	/// Flower1Animation.
	/// </summary>
	public RectTransform[] portentFlowers_obj = new RectTransform[10];

	public RectTransform Portent1_obj;

	public RectTransform[] Units1_obj = new RectTransform[8];

	public RectTransform[] Units2_obj = new RectTransform[8];

	public RectTransform mark_obj;

	public GameObject talk1_obj;

	public RectTransform Unit1_root;

	public RectTransform Unit2_root;

	public GameObject tap_obj;

	public GameObject additional_obj;

	public GameObject finishUI_obj;

	public GameObject skip_btn;

	public GameObject oneGacha_btn;

	public GameObject tenGacha_btn;

	public GameObject close_btn;

	public GameObject open_btn;

	/// <summary>
	/// Draw results with one egg per entry; the array length becomes gachaCount.
	/// </summary>
	private APIClass.Gacha_Draw.Draw_List[] rewardList;

	private APIClass.Gacha_List.Gacha_List_Data gachaListData;

	private List<GameObject> gachaEggList = new List<GameObject>();

	/// <summary>
	/// Egg slots: indices 0 to 9 form a ring that starts at the top and runs clockwise (0 at
	/// (0,390), 1 at the upper right, 5 at the bottom), and index 10 is the centre. In a multi
	/// draw, egg i ends at slot i.
	/// </summary>
	private readonly Vector3[] eggPosList = new Vector3[11]
	{
		new Vector3(0f, 390f, 0f),
		new Vector3(275.5f, 315.5f, 0f),
		new Vector3(435.5f, 120.5f, 0f),
		new Vector3(435.5f, -120.5f, 0f),
		new Vector3(275.5f, -315.5f, 0f),
		new Vector3(0f, -390f, 0f),
		new Vector3(-275.5f, -315.5f, 0f),
		new Vector3(-435.5f, -120.5f, 0f),
		new Vector3(-435.5f, 120.5f, 0f),
		new Vector3(-275.5f, 315.5f, 0f),
		new Vector3(0f, 0f, 0f)
	};

	/// <summary>
	/// Local offsets for the bells once they are reparented onto the rope, matched to bells_obj by
	/// index.
	/// </summary>
	private readonly Vector3[] bellsNewPos = new Vector3[3]
	{
		new Vector3(25f, 40f, 0f),
		new Vector3(-32f, 9f, 0f),
		new Vector3(13f, -9f, 0f)
	};

	/// <summary>
	/// One-shot step sequences keyed by name; CompleteSequence fast-forwards them all on skip and
	/// then clears the map.
	/// </summary>
	private Dictionary<string, Sequence> animationList = new Dictionary<string, Sequence>();

	/// <summary>
	/// Endless looping sequences (finger, arrows, lights, flowers, jumps, tap). Skip does not
	/// finish these; they stop only through RemoveSequence, AnimationInit or OnOut.
	/// </summary>
	private Dictionary<string, Sequence> loopAnimationList = new Dictionary<string, Sequence>();

	public Image tipBg_image;

	public Text tip_text;

	public Text additional_text;

	public RawImage light1_rawImage;

	public RawImage light2_rawImage;

	public RawImage portent_rawImage;

	public Image arrowLeft_image;

	public Image arrowRight_image;

	public Image portentText1_image;

	public Image portentText2_image;

	/// <summary>
	/// Pool tag under which egg objects are spawned into and despawned from gachaEggList.
	/// </summary>
	private readonly string GACHAEGG_ITEM_TAG = "gachaEggItem";

	public RopeSystem _rope;

	public RopeDrag _drag;

	private Color lightAlphaMax = new Color(1f, 1f, 1f, 1f);

	private Color lightAlphaMin = new Color(1f, 1f, 1f, 0f);

	private int gachaIndex;

	/// <summary>
	/// Index of the egg currently being opened; Update moves it forward one egg at a time.
	/// </summary>
	public int openIndex;

	/// <summary>
	/// Threshold for the random first portent; see CheckShowOnePortent for the resulting odds.
	/// </summary>
	private int onePortentPercent = 35;

	private float m_Duration = 3f;

	private float tip_Duration = 1f;

	private float light_duration = 1f;

	/// <summary>
	/// Static gate read by Update, which advances to the next egg only while this is true; this
	/// class only ever sets it to true.
	/// </summary>
	public static bool isNewUnitShowEnd = true;

	/// <summary>
	/// Static skip flag. The skip button sets it; AnimationInit and an open click clear it. While
	/// set, CheckNewSequence stops tracking sequences and each step completes itself at once.
	/// </summary>
	public static bool isSkip;

	/// <summary>
	/// True from the open click until the last egg is open. It blocks a second open click and turns
	/// the skip button from finishing animations into opening the current egg.
	/// </summary>
	private bool isOpen;

	/// <summary>
	/// Portent flags rolled in AnimationInit: oneportent by chance or by the draw flag, twoportent
	/// when any unit has talent 12 or more, threeportent at 13 or more.
	/// </summary>
	public bool oneportent;

	public bool twoportent;

	public bool threeportent;

	/// <summary>
	/// Number of drawn items; 1 selects the single-egg layout and more than 9 selects the ring
	/// layout.
	/// </summary>
	public int gachaCount = 1;

	private void Start()
	{
		// All four clickable objects share one handler, which tells them apart by the sender.
		EventListener.Get(skip_btn).onClick = OnClickFunction;
		EventListener.Get(close_btn).onClick = OnClickFunction;
		EventListener.Get(open_btn).onClick = OnClickFunction;
		EventListener.Get(tap_obj).onClick = OnClickFunction;
	}

	private void Update()
	{
		// Hides the swipe hint as soon as the rope is dragged, even before AnimationStep2 runs.
		if (_drag.dragging)
		{
			shakeTip_obj.SetActive(false);
			arrowLeft_image.gameObject.SetActive(false);
			arrowRight_image.gameObject.SetActive(false);
		}
		// Advances only while opening, when the current egg's Egg_Slot reports open and the static
		// gate allows it. For example, with 10 eggs openIndex runs from 0 to 9, and reaching index
		// 9 ends the run.
		if (isOpen && gachaEggList[openIndex].GetComponent<Egg_Slot>().isOpen && isNewUnitShowEnd)
		{
			if (openIndex == gachaEggList.Count - 1)
			{
				// After the last egg, opening stops and CheckReGacha fetches the gacha list so the
				// finish UI with re-draw buttons can appear.
				isOpen = false;
				skip_btn.SetActive(false);
				CheckReGacha();
			}
			else
			{
				openIndex++;
				OpenGacha(openIndex);
			}
		}
	}

	public override void In()
	{
		Utility.GetComponent<Text>(oneGacha_btn, "Btn_Text").text = Localization.GetString("023000010");
		Utility.GetComponent<Text>(tenGacha_btn, "Btn_Text").text = Localization.GetString("023000011");
		Utility.GetComponent<Text>(skip_btn, "Text").text = Localization.GetString("009000030");
		Utility.GetComponent<Text>(talk1_obj, "TalkBg_Image/Talk_Text").text = Localization.GetString("023000026");
		tip_text.text = Localization.GetString("023000027");
		// LoadAssetData reads rewardList, so SetInfo with the draw data must already have run.
		LoadAssetData();
	}

	protected override void OnOut()
	{
		openIndex = 0;
		// Pooled eggs are returned first. Each loop is killed with complete set to true, so it
		// jumps to its end state; the dictionary itself is cleared by the next AnimationInit.
		PoolManager.Instance.DespawnList(GACHAEGG_ITEM_TAG, gachaEggList);
		foreach (string key in loopAnimationList.Keys)
		{
			loopAnimationList[key].Kill(true);
		}
	}

	public override void SetInfo(params object[] _data)
	{
		// A single argument is an egg index to open. Otherwise the arguments are the draw list,
		// the gacha list entry, the gacha index and a flag that reloads assets and restarts the
		// show.
		if (_data.Length == 1)
		{
			OpenGacha(Utility.LoadInt(_data[0]));
		}
		else
		{
			rewardList = (APIClass.Gacha_Draw.Draw_List[])_data[0];
			gachaListData = (APIClass.Gacha_List.Gacha_List_Data)_data[1];
			gachaCount = rewardList.Length;
			Utility.GetComponent<Text>(tap_obj, "Tap_Text").text = Localization.GetString("023000028");
			tap_obj.SetActive(false);
			gachaIndex = Utility.LoadInt(_data[2]);
			if (Utility.LoadBool(_data[3]))
			{
				LoadAssetData();
			}
		}
		// The literal string "null" marks that there is no extra text, and the extra panel is
		// hidden. The one-argument path reuses gachaListData stored by an earlier full call.
		if (gachaListData.additional_text == "null")
		{
			additional_obj.gameObject.SetActive(false);
			return;
		}
		additional_obj.gameObject.SetActive(true);
		additional_text.text = Localization.GetString(gachaListData.additional_text);
	}

	private void LoadAssetData()
	{
		AssetBundleManager.Instance.LoadCharacter("116", portent_rawImage, checkBaseAsset: true);
		// The light images are hidden as soon as they load, so they first appear in
		// AnimationStep2.
		AssetBundleManager.Instance.LoadUI("gachaEffect_bg", light1_rawImage, checkBaseAsset: true, delegate
		{
			light1_rawImage.gameObject.SetActive(false);
		});
		AssetBundleManager.Instance.LoadUI("gachaEffect_bg", light2_rawImage, checkBaseAsset: true, delegate
		{
			light2_rawImage.gameObject.SetActive(false);
		});
		for (int i = 0; i < rewardList.Length; i++)
		{
			// Only unit rewards queue character, head, spine and name assets; other reward types
			// load nothing here.
			if (DataManager.Instance.GetRewardType((int)rewardList[i].reward_type) == ENUM.GACHA_REWARD_TYPE.Unit)
			{
				AssetBundleManager.Instance.LoadCharacter((string)rewardList[i].reward_id);
				AssetBundleManager.Instance.LoadCharacterHead((string)rewardList[i].reward_id);
				AssetBundleManager.Instance.LoadCharacterSpine((string)rewardList[i].reward_id);
				AssetBundleManager.Instance.LoadCharacterName((string)rewardList[i].reward_id);
			}
		}
		// The reset, the first step and the panel's base In all wait until every queued load has
		// finished.
		AssetBundleManager.Instance.Preload(delegate
		{
			AnimationInit();
			AnimationStep1();
			base.In();
		}, true);
	}

	private void CheckReGacha()
	{
		// The overload that takes a list entry is reached through OnGachaList once the request
		// succeeds.
		GameAPI.Instance.Gacha_List(OnGachaList);
	}

	private Sequence CheckNewSequence(string key)
	{
		// Always returns a fresh sequence, but registers it only while not skipping and only if
		// the key is free. During a skip, CompleteSequence is iterating animationList and its
		// completed callbacks start later steps; skipping the Add keeps the map unchanged
		// mid-iteration, and CheckSkipSequence finishes those later steps instead.
		Sequence sequence = DOTween.Sequence();
		if (!animationList.ContainsKey(key) && !isSkip)
		{
			animationList.Add(key, sequence);
		}
		return sequence;
	}

	private void AnimationStep1()
	{
		AudioManager.Instance.PlayEffect("sys_sh_ga02");
		Sequence targetSequence = CheckNewSequence("Animation1Sequence");
		// Over m_Duration (3 s), clouds, temple and torii ease out together. The temple grows to
		// 2.5x and the torii to 10x as they rise, which pushes the view in toward the shrine. The
		// wave art then replaces the normal art, and the tip appears 0.25 s later.
		targetSequence.Append(cloudRoot_obj.DOAnchorPosY(-27f, m_Duration).SetEase(Ease.OutQuint)).Join(temple_obj.DOAnchorPosY(1027.8f, m_Duration).SetEase(Ease.OutQuint)).Join(temple_obj.DOScale(new Vector3(2.5f, 2.5f, 1f), m_Duration)
			.SetEase(Ease.OutQuint))
			.Join(torii_obj.DOAnchorPosY(3500f, m_Duration).SetEase(Ease.OutQuint))
			.Join(torii_obj.DOScale(10f, m_Duration).SetEase(Ease.OutQuint))
			.AppendCallback(delegate
			{
				templeWave_obj.SetActive(true);
				templeNormal_obj.SetActive(false);
				toriiWave_obj.SetActive(true);
				toriiNormal_obj.SetActive(false);
			})
			.AppendInterval(0.25f)
			.AppendCallback(delegate
			{
				ShowTip();
			});
	}

	private void ShowTip()
	{
		Sequence key = CheckNewSequence("tipSequence");
		key.PrependCallback(delegate
		{
			// The chain does not continue from here on its own: AnimationStep2 is handed to
			// _drag.RegisterListener and runs only when that component calls it.
			_drag.RegisterListener(AnimationStep2);
			SetRope();
			shakeTip_obj.SetActive(true);
			arrowLeft_image.gameObject.SetActive(true);
			arrowRight_image.gameObject.SetActive(true);
		}).Append(tipBg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(751f, 129f), tip_Duration).SetEase(Ease.OutQuart));
		TipAnimation();
		// When skipping, the tip sequence is completed at once; the finger and arrow loops keep
		// running until the drag hides them.
		CheckSkipSequence(key);
	}

	private void SetRope()
	{
		// The rope is rebuilt on every run, so the bells move from ropeRoot_obj onto a new
		// segment; AnimationInit moves them back. The rope needs at least four segments.
		_ropeList = _rope.GenerateRope();
		for (int i = 0; i < bells_obj.Length; i++)
		{
			bells_obj[i].transform.SetParent(_ropeList[_ropeList.Length - 4].transform);
			bells_obj[i].transform.localPosition = bellsNewPos[i];
		}
	}

	private void TipAnimation()
	{
		Sequence sequence = DOTween.Sequence();
		// The finger rocks between +42 and -42 degrees with 1 s per swing, and the arrows fade to
		// 0.2 alpha and back; both loop forever.
		sequence.Append(finger_root.transform.DOLocalRotate(new Vector3(0f, 0f, 42f), tip_Duration).SetEase(Ease.InQuart)).Append(finger_root.transform.DOLocalRotate(new Vector3(0f, 0f, -42f), tip_Duration).SetEase(Ease.InQuart)).SetLoops(-1);
		Sequence sequence2 = DOTween.Sequence();
		sequence2.Append(arrowLeft_image.DOColor(new Color(1f, 1f, 1f, 0.2f), tip_Duration)).Join(arrowRight_image.DOColor(new Color(1f, 1f, 1f, 0.2f), tip_Duration)).Append(arrowLeft_image.DOColor(new Color(1f, 1f, 1f, 1f), tip_Duration)).Join(arrowRight_image.DOColor(new Color(1f, 1f, 1f, 1f), tip_Duration)).SetLoops(-1);
		// These Adds have no key check, so they rely on AnimationInit having emptied
		// loopAnimationList; a second call in the same run would throw for the duplicate key.
		loopAnimationList.Add("fingerSequence", sequence);
		loopAnimationList.Add("arrowSequence", sequence2);
	}

	public void AnimationStep2()
	{
		Sequence targetSequence = CheckNewSequence("Animation2Sequence");
		targetSequence.PrependCallback(delegate
		{
			// The skip button appears only for multi draws.
			if (gachaCount != 1)
			{
				skip_btn.SetActive(true);
			}
			shakeTip_obj.SetActive(false);
			arrowLeft_image.gameObject.SetActive(false);
			arrowRight_image.gameObject.SetActive(false);
			light1_rawImage.gameObject.SetActive(true);
			light2_rawImage.gameObject.SetActive(true);
			LightAnimation();
			AudioManager.Instance.PlayEffect("bat_ma_li03");
		}).AppendInterval(0.5f).AppendCallback(delegate
		{
			// After 0.5 s the drag component is told to start recovering the rope; the guard sets
			// the flag only once.
			if (!_drag.startRecover)
			{
				_drag.startRecover = true;
			}
		})
			.AppendInterval(0.2f)
			.AppendCallback(delegate
			{
				// AnimationStep3 starts 0.7 s after this step began.
				AnimationStep3();
			});
		CheckSkipSequence(targetSequence);
	}

	private void LightAnimation()
	{
		Sequence sequence = DOTween.Sequence();
		// The two light images cross-fade: one rises to full alpha while the other drops to zero
		// over light_duration, then they swap, and Yoyo reverses each loop. The loop is stored
		// only if its key is free.
		sequence.Append(light1_rawImage.DOColor(lightAlphaMax, light_duration)).Join(light2_rawImage.DOColor(lightAlphaMin, light_duration)).Append(light1_rawImage.DOColor(lightAlphaMin, light_duration))
			.Join(light2_rawImage.DOColor(lightAlphaMax, light_duration))
			.SetLoops(-1, LoopType.Yoyo);
		if (!loopAnimationList.ContainsKey("lightEffectSequence"))
		{
			loopAnimationList.Add("lightEffectSequence", sequence);
		}
	}

	private void AnimationStep3()
	{
		// The first match wins: the random portent first, then the unit portent if any unit has
		// talent 12 or more (the same test that sets twoportent), otherwise the eggs directly.
		if (oneportent)
		{
			PortentOne();
		}
		else if (CheckRewardTalent(12))
		{
			PortentTwo();
		}
		else
		{
			ShowGachaEggAnimaiton();
		}
	}

	private void PortentOne()
	{
		// The local alpha values are captured by the tween closures, and each fade applies them
		// through Utility.SetAlpha in OnUpdate.
		float alpha = 0f;
		float alpha2 = 1f;
		Portent1_obj.gameObject.SetActive(true);
		Sequence key = CheckNewSequence("PortentOneSequence");
		// The banner slides from x -1977 (set in AnimationInit) to 0 while fading in over 0.25 s,
		// and the flowers start. A speech bubble pops in for 1 s, then the banner slides out to
		// 1977 and fades.
		key.PrependCallback(delegate
		{
			AudioManager.Instance.PlayEffect("sys_sh_ga05");
			Flower1Animation();
		}).Append(Portent1_obj.DOAnchorPosX(0f, 1f).SetEase(Ease.OutExpo)).Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 1f, 0.25f).SetEase(Ease.OutBack)
			.OnUpdate(delegate
			{
				Utility.SetAlpha(Portent1_obj, alpha);
			})).AppendCallback(delegate
			{
				Flower2Animation();
			})
			.Append(talk1_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack))
			.AppendInterval(1f)
			.Append(talk1_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.25f).SetEase(Ease.InBack))
			.Append(Portent1_obj.DOAnchorPosX(1977f, 1f).SetEase(Ease.OutExpo))
			.Join(DOTween.To(() => alpha2, delegate(float x)
			{
				alpha2 = x;
			}, 0f, 0.25f).SetEase(Ease.OutBack)
			.OnUpdate(delegate
			{
				Utility.SetAlpha(Portent1_obj, alpha2);
			}))
			.AppendCallback(delegate
			{
				Portent1_obj.gameObject.SetActive(false);
				// Once the banner is hidden, the chain continues with the unit portent when
				// twoportent is set, otherwise with the eggs.
				if (twoportent)
				{
					PortentTwo();
				}
				else
				{
					ShowGachaEggAnimaiton();
				}
			});
		CheckSkipSequence(key);
	}

	private void Flower1Animation()
	{
		Sequence sequence = DOTween.Sequence();
		// Flowers 5 to 9 each make one full clockwise turn (-360 degrees in z) per second,
		// forever; FastBeyond360 keeps the full turn instead of reducing it to zero.
		sequence.Append(portentFlowers_obj[5].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[6].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[7].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[8].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[9].DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.SetLoops(-1);
		loopAnimationList.Add("flowerRot1Sequence", sequence);
	}

	private void Flower2Animation()
	{
		Sequence sequence = DOTween.Sequence();
		Sequence sequence2 = DOTween.Sequence();
		// Flowers 0 to 4 move to x -1200 over 1, 4, 1, 3 and 2 s, and Restart sends them back to
		// their start. Joined tweens make each loop last as long as the slowest (4 s), so faster
		// flowers wait at -1200 until the loop restarts.
		sequence.Append(portentFlowers_obj[0].DOAnchorPosX(-1200f, 1f)).Join(portentFlowers_obj[1].DOAnchorPosX(-1200f, 4f)).Join(portentFlowers_obj[2].DOAnchorPosX(-1200f, 1f))
			.Join(portentFlowers_obj[3].DOAnchorPosX(-1200f, 3f))
			.Join(portentFlowers_obj[4].DOAnchorPosX(-1200f, 2f))
			.SetLoops(-1, LoopType.Restart);
		// Flowers 0 to 4 also spin one counter-clockwise turn per second while drifting.
		sequence2.Append(portentFlowers_obj[0].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[1].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).Join(portentFlowers_obj[2].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[3].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Join(portentFlowers_obj[4].DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.SetLoops(-1);
		loopAnimationList.Add("flowerMoveSequence", sequence);
		loopAnimationList.Add("flowerRot2Sequence", sequence2);
	}

	private void PortentTwo()
	{
		float alpha = 0f;
		Sequence key = CheckNewSequence("PortentTwoSequence");
		AudioManager.Instance.PlayEffect("sys_sh_ga05");
		// Unit1_root rises from y 200 to 454 and fades in over 0.5 s, then starts a looping jump.
		// After 0.8 s, either the mark scene (threeportent) or the move-out follows.
		key.Append(Unit1_root.DOAnchorPosY(454f, 0.5f)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.5f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Utility.SetAlpha(Unit1_root.transform, alpha);
		})).AppendCallback(delegate
		{
			Units1JumpAnimation(30f, 0.6f);
		})
			.AppendInterval(0.8f)
			.AppendCallback(delegate
			{
				if (!threeportent)
				{
					Units1MoveOutAnimation();
				}
				else
				{
					SR_To_SSR_Animation();
				}
			});
		CheckSkipSequence(key);
	}

	private void Units1MoveOutAnimation()
	{
		float alpha = 1f;
		Sequence key = CheckNewSequence("Units1MoveOutSequence");
		// The text fades in and bounces from the 1.5 scale set in AnimationInit down to 1. After
		// 0.2 s the units are mirrored, and the group slides to x -1385 over 3 s while fading over
		// 2 s; the eggs start when the slide ends.
		key.Append(portentText1_image.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f)).Join(portentText1_image.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutBounce))
			.AppendInterval(0.2f)
			.AppendCallback(delegate
			{
				ChangeUnitsDir(Units1_obj);
			})
			.Append(Unit1_root.DOAnchorPosX(-1385f, 3f).SetEase(Ease.OutQuint))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 0f, 2f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				Utility.SetAlpha(Unit1_root.transform, alpha);
			}))
			.Join(portentText1_image.DOColor(new Color(1f, 1f, 1f, 0f), 2f))
			.AppendCallback(delegate
			{
				ShowGachaEggAnimaiton();
			});
		CheckSkipSequence(key);
	}

	private void SR_To_SSR_Animation()
	{
		float alpha = 0f;
		Sequence key = CheckNewSequence("markSequence");
		key.PrependCallback(delegate
		{
			// The Unit1 jump loop is removed so the group stays still under the mark; PortentThree
			// starts it again.
			RemoveSequence("Jump1Sequence");
			mark_obj.gameObject.SetActive(true);
		}).Append(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.25f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Utility.SetAlpha(mark_obj.transform, alpha);
		})).Join(mark_obj.DOScaleY(1f, 0.2f).SetEase(Ease.OutElastic))
			.AppendInterval(1f)
			.AppendCallback(delegate
			{
				PortentThree();
			});
		CheckSkipSequence(key);
	}

	private void PortentThree()
	{
		float alpha = 0f;
		Sequence key = CheckNewSequence("PortentThreeSequence");
		key.PrependCallback(delegate
		{
			AudioManager.Instance.PlayEffect("sys_sh_ga05");
			mark_obj.gameObject.SetActive(false);
		}).Append(Unit2_root.DOAnchorPosX(0f, 0.5f).SetEase(Ease.OutQuint)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.5f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Utility.SetAlpha(Unit2_root.transform, alpha);
		}))
			.Join(portentText2_image.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f))
			.Join(portentText2_image.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBounce))
			.AppendCallback(delegate
			{
				Units2JumpAnimation(30f, 0.6f);
			})
			.AppendInterval(0.3f)
			.AppendCallback(delegate
			{
				Units1JumpAnimation(30f, 0.6f);
			})
			.AppendInterval(1.5f)
			.AppendCallback(delegate
			{
				Units2MoveOutAnimation();
			});
		CheckSkipSequence(key);
	}

	private void Units1JumpAnimation(float jump_power, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		// Each loop is one jump of height jump_power to a point 10 px above the local position
		// captured at call time, lasting duration, then Restart. The loop is stored only if
		// Jump1Sequence is free.
		sequence.Append(Unit1_root.DOLocalJump(new Vector3(Unit1_root.localPosition.x, Unit1_root.localPosition.y + 10f, Unit1_root.localPosition.z), jump_power, 1, duration).SetEase(Ease.Linear)).SetLoops(-1);
		if (!loopAnimationList.ContainsKey("Jump1Sequence"))
		{
			loopAnimationList.Add("Jump1Sequence", sequence);
		}
	}

	private void Units2JumpAnimation(float jump_power, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		// Same jump loop for Unit2_root, tracked under Jump2Sequence.
		sequence.Append(Unit2_root.DOLocalJump(new Vector3(Unit2_root.localPosition.x, Unit2_root.localPosition.y + 10f, Unit2_root.localPosition.z), jump_power, 1, duration).SetEase(Ease.Linear)).SetLoops(-1);
		if (!loopAnimationList.ContainsKey("Jump2Sequence"))
		{
			loopAnimationList.Add("Jump2Sequence", sequence);
		}
	}

	private void Units2MoveOutAnimation()
	{
		float alpha = 1f;
		Sequence key = CheckNewSequence("Units2MoveOutSequence");
		key.PrependCallback(delegate
		{
			ChangeUnitsDir(Units1_obj);
			ChangeUnitsDir(Units2_obj);
		}).Append(Unit1_root.DOAnchorPosX(-1385f, 3f)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 0f, 2f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Utility.SetAlpha(Unit1_root.transform, alpha);
		}))
			.Join(Unit2_root.DOAnchorPosX(-1385f, 3f))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 0f, 2f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				Utility.SetAlpha(Unit2_root.transform, alpha);
			}))
			.Join(portentText2_image.DOColor(new Color(1f, 1f, 1f, 0f), 2f))
			.AppendCallback(delegate
			{
				// The jump loops are stopped only after both groups have left the screen.
				RemoveSequence("Jump1Sequence");
				RemoveSequence("Jump2Sequence");
				ShowGachaEggAnimaiton();
			});
		CheckSkipSequence(key);
	}

	private void ShowTapAnimation()
	{
		AudioManager.Instance.PlayEffect("sys_sh_ga04");
		float alpha = 0f;
		tap_obj.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		// The tap prompt pulses between 0 and full alpha every tip_Duration through Yoyo. Several
		// paths call this, and the key check keeps only the first loop tracked.
		sequence.Append(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, tip_Duration).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Utility.SetAlpha(tap_obj.transform, alpha);
		})).SetLoops(-1, LoopType.Yoyo);
		if (!loopAnimationList.ContainsKey("tapSequence"))
		{
			loopAnimationList.Add("tapSequence", sequence);
		}
	}

	public void EggMoveIn(int index)
	{
		float alpha = 0f;
		// Each link of the egg chain checks isSkip first and jumps to the final layout instead.
		if (isSkip)
		{
			skipEggAnimation();
			return;
		}
		// Eggs enter one after another. Each one appears, moves to y 390 (ring slot 0 at the top),
		// settles to scale 1 and fades in within 0.4 s, then the next index starts. After egg 9,
		// all ten eggs begin walking the ring together.
		DOTween.Sequence().PrependCallback(delegate
		{
			gachaEggList[index].SetActive(true);
		}).Append(gachaEggList[index].GetComponent<RectTransform>().DOLocalMoveY(390f, 0.4f).SetEase(Ease.OutExpo)).Join(gachaEggList[index].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.4f))
			.Join(DOTween.To(() => alpha, delegate(float x)
			{
				alpha = x;
			}, 1f, 0.3f).SetEase(Ease.OutBack).OnUpdate(delegate
			{
				Utility.SetAlpha(gachaEggList[index].transform, alpha);
			}))
			.AppendCallback(delegate
			{
				if (index == 9)
				{
					for (int i = 0; i < 10; i++)
					{
						MoveToPos(i, 0);
					}
				}
				else
				{
					int index2 = index + 1;
					EggMoveIn(index2);
				}
			});
	}

	public void MoveToPos(int obj_index, int index)
	{
		if (isSkip)
		{
			skipEggAnimation();
			return;
		}
		// Moves one egg along the ring by one slot every 0.1 s until the slot index equals the egg
		// index. For example, egg 3 visits slots 0, 1, 2 and 3 and stops after 0.4 s, and egg 9
		// stops after 1 s, so the eggs fan out clockwise.
		DOTween.Sequence().Append(gachaEggList[obj_index].GetComponent<RectTransform>().DOLocalMove(eggPosList[index], 0.1f).SetEase(Ease.OutExpo)).AppendCallback(delegate
		{
			if (obj_index == index)
			{
				// When egg 9 arrives, the centre egg at index 10 is brought in. When egg 8
				// arrives, the open button and tap prompt appear unless opening has started.
				if (gachaEggList.Count > 9 && index == 9)
				{
					ShowOneGachaAnimation(10);
				}
				else if (index == 8 && !isOpen)
				{
					open_btn.SetActive(true);
					ShowTapAnimation();
					skip_btn.SetActive(false);
				}
			}
			else
			{
				int index2 = index + 1;
				MoveToPos(obj_index, index2);
			}
		});
	}

	public void ShowOneGachaAnimation(int index)
	{
		float alpha = 0f;
		if (isSkip)
		{
			skipEggAnimation();
			return;
		}
		DOTween.Sequence().PrependCallback(delegate
		{
			gachaEggList[index].SetActive(true);
		}).Append(gachaEggList[index].transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutBounce)).Join(DOTween.To(() => alpha, delegate(float x)
		{
			alpha = x;
		}, 1f, 1f).SetEase(Ease.OutBack).OnUpdate(delegate
		{
			Utility.SetAlpha(gachaEggList[index].transform, alpha);
		}))
			.AppendCallback(delegate
			{
				// Only the single egg (index 0) or the centre egg (index 10) enables opening.
				if ((index == 0 || index == 10) && !isOpen)
				{
					open_btn.SetActive(true);
					ShowTapAnimation();
					skip_btn.SetActive(false);
				}
			});
	}

	public void skipEggAnimation()
	{
		if (gachaCount == 1)
		{
			ShowOneGachaAnimation(0);
		}
		else if (gachaCount >= 9)
		{
			// With 9 or more eggs, each egg i is snapped to slot i at scale 1 without walking the
			// ring; this needs no more eggs than the 11 entries of eggPosList.
			for (int i = 0; i < gachaEggList.Count; i++)
			{
				gachaEggList[i].transform.localPosition = eggPosList[i];
				gachaEggList[i].transform.localScale = new Vector3(1f, 1f, 1f);
				gachaEggList[i].SetActive(true);
			}
		}
		// The opening controls are shown unless opening has already begun.
		if (!isOpen)
		{
			ShowTapAnimation();
			skip_btn.SetActive(false);
			open_btn.SetActive(true);
		}
	}

	private void ShowGachaEggAnimaiton()
	{
		light1_rawImage.gameObject.SetActive(false);
		light2_rawImage.gameObject.SetActive(false);
		// Eggs left from a previous run return to the pool. Then one egg is spawned per reward in
		// order, so egg i holds rewardList[i].
		PoolManager.Instance.DespawnList(GACHAEGG_ITEM_TAG, gachaEggList);
		for (int i = 0; i < gachaCount; i++)
		{
			GameObject gameObject = PoolManager.Instance.SpawnInList(GACHAEGG_ITEM_TAG, gachaEgg_obj, gachaEggList);
			// The centre egg (index 10) and the single egg spawn at 3x, so ShowOneGachaAnimation
			// can bounce them down to 1x.
			if (i == 10 || gachaCount == 1)
			{
				gameObject.transform.localScale = new Vector3(3f, 3f, 3f);
			}
			gameObject.GetComponent<Egg_Slot>().SetInfo(rewardList[i]);
		}
		// Draws of 2 to 9 items also go through ShowOneGachaAnimation(0), which animates only egg
		// 0.
		if (isSkip)
		{
			skipEggAnimation();
		}
		else if (gachaCount > 9)
		{
			EggMoveIn(0);
		}
		else
		{
			ShowOneGachaAnimation(0);
		}
	}

	private void ChangeUnitsDir(RectTransform[] units)
	{
		for (int i = 0; i < units.Length; i++)
		{
			// Setting x scale to -1 mirrors each unit horizontally. The value is assigned rather
			// than toggled, so a second call leaves the units mirrored.
			units[i].localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	private bool CheckShowOnePortent()
	{
		System.Random random = new System.Random();
		// The draw response's is_wards flag forces the portent.
		if ((bool)GameAPI.Instance.GetGacha_Draw().is_wards)
		{
			return true;
		}
		// random.Next(0, 100) returns 0 to 99, and the test accepts 36 of those values, a 36%
		// chance.
		if (random.Next(0, 100) <= onePortentPercent)
		{
			return true;
		}
		return false;
	}

	private bool CheckRewardTalent(int talent)
	{
		APIClass.Gacha_Draw.Draw_List[] array = rewardList;
		foreach (APIClass.Gacha_Draw.Draw_List draw_List in array)
		{
			// Non-unit rewards are ignored, and one qualifying unit is enough.
			if (DataManager.Instance.GetRewardType((int)draw_List.reward_type) == ENUM.GACHA_REWARD_TYPE.Unit && (int)DataManager.Instance.GetCharacterData((string)draw_List.reward_id).talent >= talent)
			{
				return true;
			}
		}
		return false;
	}

	private void CompleteSequence()
	{
		foreach (Sequence value in animationList.Values)
		{
			if (value != null && value.IsPlaying())
			{
				// Completing with callbacks fires each step's end callbacks, which start the
				// following steps; with isSkip set, those start untracked and finish themselves
				// through CheckSkipSequence.
				value.Complete(withCallbacks: true);
			}
		}
		animationList.Clear();
	}

	private void CheckSkipSequence(Sequence targetSequence)
	{
		// Called after a step has built its sequence, so under skip the whole step, including its
		// next-step callback, runs at once.
		if (isSkip && targetSequence.IsPlaying())
		{
			targetSequence.Complete(withCallbacks: true);
		}
	}

	private void RemoveSequence(string key)
	{
		if (loopAnimationList.ContainsKey(key))
		{
			// Killing without completing leaves the object wherever the loop last put it.
			loopAnimationList[key].Kill();
			loopAnimationList.Remove(key);
		}
	}

	public void OpenGacha(int index)
	{
		// The opening itself is done by the egg's Egg_Slot; Update watches that component's isOpen
		// flag to move on.
		gachaEggList[index].GetComponent<Egg_Slot>().OpenGacha(index);
	}

	private void CheckReGacha(APIClass.Gacha_List.Gacha_List_Data data)
	{
		// The single-draw and ten-draw buttons take gachas entries 0 and 1, and a button is hidden
		// when its entry's state is Stop; the data needs at least two entries.
		oneGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(data, 0, gachaIndex, reGacha: true);
		tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(data, 1, gachaIndex, reGacha: true);
		oneGacha_btn.SetActive(!(DataManager.Instance.GetGahaState((int)data.gachas[0].state) == ENUM.GACHA_STATE.Stop));
		tenGacha_btn.SetActive(!(DataManager.Instance.GetGahaState((int)data.gachas[1].state) == ENUM.GACHA_STATE.Stop));
	}

	private void AnimationInit()
	{
		// Tracked steps are finished and all loops killed before the reset, so no leftover tween
		// moves objects after they are placed back.
		CompleteSequence();
		foreach (string key in loopAnimationList.Keys)
		{
			loopAnimationList[key].Kill();
		}
		loopAnimationList.Clear();
		templeWave_obj.SetActive(false);
		templeNormal_obj.SetActive(true);
		toriiWave_obj.SetActive(false);
		toriiNormal_obj.SetActive(true);
		skip_btn.SetActive(false);
		finishUI_obj.SetActive(false);
		shakeTip_obj.SetActive(false);
		arrowLeft_image.gameObject.SetActive(false);
		arrowRight_image.gameObject.SetActive(false);
		open_btn.SetActive(false);
		oneGacha_btn.SetActive(false);
		tenGacha_btn.SetActive(false);
		// The bells return to ropeRoot_obj before the rope is reset, because SetRope parented them
		// to a rope segment.
		bells_obj[0].transform.SetParent(ropeRoot_obj.transform);
		bells_obj[0].transform.localPosition = new Vector3(21.5f, 474f);
		bells_obj[1].transform.SetParent(ropeRoot_obj.transform);
		bells_obj[1].transform.localPosition = new Vector3(-13.5f, 506f);
		bells_obj[2].transform.SetParent(ropeRoot_obj.transform);
		bells_obj[2].transform.localPosition = new Vector3(18.5f, 498f);
		_rope.Reset();
		_rope.transform.localPosition = new Vector3(0f, 300f, 0f);
		// The rope's physics body is stopped and put to sleep so it does not swing before the
		// drag.
		_rope.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
		_rope.GetComponent<Rigidbody2D>().Sleep();
		cloudRoot_obj.transform.localPosition = new Vector3(0f, 131f, 0f);
		temple_obj.transform.localPosition = new Vector3(0f, 375f, 0f);
		temple_obj.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
		torii_obj.transform.localPosition = new Vector3(0f, 607f, 0f);
		torii_obj.transform.localScale = Vector3.one;
		tipBg_image.GetComponent<RectTransform>().sizeDelta = new Vector2(78f, 129f);
		arrowLeft_image.color = Color.white;
		arrowRight_image.color = Color.white;
		finger_root.transform.localRotation = new Quaternion(0f, 0f, -0.4f, 0.9f);
		light1_rawImage.color = new Color(1f, 1f, 1f, 1f);
		light2_rawImage.color = new Color(1f, 1f, 1f, 0f);
		light1_rawImage.gameObject.SetActive(false);
		light2_rawImage.gameObject.SetActive(false);
		// These are the start values the later tweens move from, such as the banner at -1977,
		// Unit2_root at -1385 and the texts at 1.5 scale.
		Portent1_obj.transform.localPosition = new Vector3(-1977f, 0f, 0f);
		portentFlowers_obj[0].transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		portentFlowers_obj[1].transform.localRotation = new Quaternion(0f, 0f, 0.2f, 1f);
		portentFlowers_obj[2].transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		portentFlowers_obj[3].transform.localRotation = new Quaternion(0f, 0f, 0.2f, 1f);
		portentFlowers_obj[4].transform.localRotation = new Quaternion(0f, 0f, 0.2f, 1f);
		portentFlowers_obj[5].transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		portentFlowers_obj[6].transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		portentFlowers_obj[7].transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		portentFlowers_obj[8].transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		portentFlowers_obj[9].transform.localRotation = new Quaternion(0f, 0f, 0.7f, 0.7f);
		portentFlowers_obj[0].transform.localPosition = new Vector3(1200f, 172f, 0f);
		portentFlowers_obj[1].transform.localPosition = new Vector3(1370f, -73f, 0f);
		portentFlowers_obj[2].transform.localPosition = new Vector3(1354f, 109f, 0f);
		portentFlowers_obj[3].transform.localPosition = new Vector3(1200f, 48.5f, 0f);
		portentFlowers_obj[4].transform.localPosition = new Vector3(1152f, -109f, 0f);
		Unit1_root.transform.localScale = Vector3.one;
		Unit1_root.transform.localPosition = new Vector3(0f, 200f, 0f);
		portentText1_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		Utility.SetAlpha(mark_obj.transform, 0f);
		mark_obj.transform.localScale = new Vector3(1f, 0.8f, 1f);
		mark_obj.gameObject.SetActive(false);
		Unit2_root.transform.localScale = Vector3.one;
		Unit2_root.transform.localPosition = new Vector3(-1385f, 0f, 0f);
		portentText2_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		PoolManager.Instance.DespawnList(GACHAEGG_ITEM_TAG, gachaEggList);
		gachaEggList.Clear();
		openIndex = 0;
		isNewUnitShowEnd = true;
		_drag.startRecover = false;
		_drag.dragging = false;
		isSkip = false;
		isOpen = false;
		// The flags are rolled last, from the rewardList that SetInfo stored; AnimationStep3 and
		// the later portent steps read them.
		oneportent = CheckShowOnePortent();
		twoportent = CheckRewardTalent(12);
		threeportent = CheckRewardTalent(13);
	}

	private void OnGachaList(bool isSuccess, int errorCode, object userData)
	{
		// On failure nothing happens, so the finish UI stays hidden.
		if (isSuccess)
		{
			CheckReGacha(GameAPI.Instance.GetGacha_List().gacha_list[gachaIndex]);
			finishUI_obj.SetActive(true);
		}
	}

	private void OnClickFunction(GameObject btn)
	{
		if (btn == skip_btn)
		{
			// Skip during opening opens the current egg immediately; before opening, it completes
			// every tracked step.
			isSkip = true;
			skip_btn.SetActive(!isSkip);
			if (isOpen)
			{
				OpenGacha(openIndex);
			}
			else
			{
				CompleteSequence();
			}
		}
		else if (btn == close_btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_clo");
			// Returns to the gacha info panel for the series of the current gacha.
			PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.GachaInfo, ENUM.PanelType.Main, GameAPI.Instance.GetGacha_List().gacha_list[gachaIndex].gacha_series_id);
			PanelManager.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
		}
		else if ((btn == open_btn || btn == tap_obj) && !isOpen)
		{
			isSkip = false;
			isOpen = true;
			open_btn.SetActive(false);
			if (gachaCount != 1)
			{
				skip_btn.SetActive(true);
			}
			tap_obj.SetActive(false);
			OpenGacha(openIndex);
		}
	}
}
