/*
 * Shows a looping three-frame icon and a progress bar for the combined downloads of two asset
 * managers while the popup is open. OnIn starts the icon loop and turns on polling, Update
 * refreshes the bar each frame until the ratio reaches 1, and OnOut hides the bar and kills the
 * loop.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;

public class Popup_Loading : GamePanel
{
    public GameObject loading_Obj = null;
    public Image icon_Image = null;

    /// <summary>
    /// Turns on per-frame polling in Update; set by OnIn and cleared once the ratio reaches 1.
    /// </summary>
    private bool m_IsLoading = false;
    private Sequence m_Sequence = null;

    public Text titleText = null;
    public Text tipText = null;


    #region Override

    protected override void OnIn()
    {
        m_IsLoading = true;

        PlayAnimation();

        titleText.text = Localization.GetString("016000013");
        tipText.text = Localization.GetString("016000014");
    }

    protected override void OnOut()
    {
        loading_Obj.SetActive(false);

        Stop();
    }

    #endregion

    #region Animation

    /// <summary>
    /// Shows frames 1, 2 and 3 a quarter second apart and restarts itself from the last callback, a
    /// 0.75-second cycle. Any earlier sequence is killed first so that only one runs.
    /// </summary>
    private void PlayAnimation()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill(false);
        }

        m_Sequence = DOTween.Sequence();
        m_Sequence
        .AppendCallback(() =>
        {
            ChangeSprite(1);
        })
        .AppendInterval(0.25f)
        .AppendCallback(() =>
        {
            ChangeSprite(2);
        })
         .AppendInterval(0.25f)
        .AppendCallback(() =>
        {
            ChangeSprite(3);
        })
         .AppendInterval(0.25f)
         .AppendCallback(() =>
         {
             PlayAnimation();
         });
    }

    /// <summary>
    /// Kill(false) does not complete the sequence, so the final callback does not fire and the loop
    /// ends.
    /// </summary>
    private void Stop()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill(false);
        }
    }

    private void ChangeSprite(int index)
    {
        icon_Image.sprite = SpriteManager.Instance.LoadSprite("loading_chr" + index);
    }

    private void Update()
    {
        if (m_IsLoading)
        {
            Loading();
        }
    }

    private void Loading()
    {
        loading_Obj.SetActive(true);

        Text percentageText = Utility.GetComponent<Text>(loading_Obj, "Exp_Background/Percentage_Text");
        RectTransform barRect = Utility.GetComponent<RectTransform>(loading_Obj, "Exp_Background/Mask/Mask_Image");

        // Download ratio across both managers: a ratio of 0.5 shows "50%" and a bar 170 wide out
        // of 340. Negative values are clamped to 0, but values above 1 are not.
        float precent = (AssetBundleManager.Instance.CurrentDownloadCount + EventAssetManager.Instance.CurrentDownloadCount) / (AssetBundleManager.Instance.TotalDownloadCount + EventAssetManager.Instance.TotalDownloadCount);

        precent = precent <= 0 ? 0 : precent;

        percentageText.text = Mathf.RoundToInt(precent * 100f).ToString() + "%";
        barRect.sizeDelta = new Vector2(precent * 340f, 35f);

        if (precent >= 1f)
        {
            m_IsLoading = false;
        }
    }

    #endregion
}
