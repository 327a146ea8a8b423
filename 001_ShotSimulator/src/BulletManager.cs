/*
 * Tracks a magazine count and draws it as a row of bullet icons. Firing through the Q key or
 * FireBullet lowers the count, and an empty magazine instead spawns a "not enough bullets" tip
 * from a Resources prefab. Awake chooses 30 rounds when the main device is a RifleM416, otherwise
 * defaultBulletCount. With 30 rounds each icon stands for two rounds. Tips are kept in a static
 * list shared by every instance, so creating a tip removes any earlier one, whichever manager made
 * it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 控制游戏弹药UI渲染
/// </summary>
public class BulletManager : MonoBehaviour
{
    public Image[] bulletImages; // 存储弹药图标的数组
    public Sprite bulletSprite;  // 弹药图标精灵
    public Sprite bulletHalfSprite; // 半弹药图标精灵
    public Sprite emptyBulletSprite; // 空弹药图标精灵

    private int bulletCount;     // 当前弹药数量
    public int getBulletCount { get { return bulletCount; } }

    public GameObject parent;
    [Tooltip("生成子弹不足提示的位置是否在是正中心")]
    [SerializeField] private bool bCenter;
    [Tooltip("生成子弹不足提示的字体颜色")]
    [SerializeField] private UnityEngine.Color bulletTipColor;

    private int numberOfShotsFired;

    private void Awake()
    {
        // Runs after the field initializer, so it replaces the default 15. It applies only when
        // the tuple's first item is true and its second is RifleM416, and it comes before
        // ResetBullets so the count and icons start at 30.
        if (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToGunType().Item1 && BluetoothAim.ins.isMainConnectToGunType().Item2 == AimDeviceType.RifleM416)
        {
            defaultBulletCount = 30;
        }
        numberOfShotsFired = 0;
        ResetBullets(); // 初始化弹药UI状态
    }

    public int defaultBulletCount = 15; // 默认弹药数量

    // 每帧检测开火输入（Q键）
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // bulletZero shows the tip and returns true when empty, so Q on an empty magazine
            // shows the tip and does not fire.
            if (bulletZero()) return;
            FireBullet();
        }
    }

    /// 发射子弹并更新UI
    public void FireBullet()
    {
        if (bulletCount > 0)
        {
            bulletCount--;
            UpdateBullets();
            // Counts only shots that actually fired, and only Awake resets it, so refills do not
            // clear it.
            numberOfShotsFired++;
        }
    }

    // 重置弹药至最大值（初始化时调用）
    public void ResetBullets()
    {
        bulletCount = defaultBulletCount;
        UpdateBullets(); // 强制刷新UI
    }

    /// <summary>
    /// 判断是否已经发射多次
    /// </summary>
    public bool NumberOfShotsFired()
    {
        // Turns true once total shots reach the magazine size, even across refills, e.g. the 15th
        // shot with the default size.
        if (numberOfShotsFired < defaultBulletCount) return false;
        return true;
    }

    public bool bulletZero(PlayerType playerType = PlayerType.FirstPlayer)
    {
        if (getBulletCount == 0)
        {
            // In the two-player scene the tip is offset by a quarter of the screen width, left for
            // the first player and right otherwise; on a 1920-wide screen that is -480 or 480.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "InfraredGameDouble")
            {
                Create(parent.transform, bCenter, bulletTipColor, posX: playerType == PlayerType.FirstPlayer ? -Screen.width / 4f : Screen.width / 4f);
            }
            else
                Create(parent.transform, bCenter, bulletTipColor);
            return true;
        }
        return false;
    }

    public bool bulletZeroNotDelete()
    {
        if (getBulletCount == 0)
        {
            // Same empty check, but this tip is created with auto-delete off, so it stays until
            // RemoveBulletExternally or another Create removes it.
            Create(parent.transform, bCenter, bulletTipColor, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Static, so it is shared across all managers and scenes for the life of the app.
    /// </summary>
    static List<TipBulletNumber> bulletNumber = new List<TipBulletNumber>();

    /// <summary>
    /// 外部操作删除
    /// </summary>
    public static void RemoveBulletExternally()
    {
        // Walks backwards and skips entries that compare equal to null, which in Unity includes
        // tips already destroyed by their own timer.
        for (int i = bulletNumber.Count - 1; i >= 0; --i)
        {
            if (bulletNumber[i] != null)
                bulletNumber[i].Remove();
        }
        bulletNumber.Clear();
    }

    /// <summary>
    /// 刷新弹药UI渲染
    /// </summary>
    private void UpdateBullets()
    {
        // Half icons depend on the magazine size being exactly 30. Example: 7 rounds gives 3 full
        // icons, a half icon at index 3, and empty icons after that.
        if (defaultBulletCount == 30)
        {
            int fullBulletCount = bulletCount / 2;
            bool hasHalfBullet = bulletCount % 2 == 1;
            for (int i = 0; i < bulletImages.Length; i++)
            {
                if (i < fullBulletCount)
                {
                    // 显示满弹图标
                    bulletImages[i].sprite = bulletSprite;
                }
                else if (i == fullBulletCount & hasHalfBullet)
                {
                    // 显示半弹图标
                    bulletImages[i].sprite = bulletHalfSprite;
                }
                else
                {
                    // 显示空弹图标
                    bulletImages[i].sprite = emptyBulletSprite;
                }
            }
        }
        else
        {
            // One icon per round; rounds beyond bulletImages.Length have no icon.
            for (int i = 0; i < bulletImages.Length; i++)
            {
                if (i < bulletCount)
                    bulletImages[i].sprite = bulletSprite; // 显示满弹图标
                else
                    bulletImages[i].sprite = emptyBulletSprite; // 显示空弹图标
            }
        }

    }

    public static void Create(Transform parentTran, bool centerPos, Color color, bool disableAutoDelete = false, float posX = 0)
    {
        //之前的删除掉
        RemoveBulletExternally();

        // Loads and instantiates the tip prefab on every call, after all earlier tips have been
        // removed.
        GameObject parent = GameObject.Instantiate(Resources.Load<GameObject>("Common/TipBulletNumber"));
        parent.transform.SetParent(parentTran);
        TipBulletNumber tombReal = parent.GetComponent<TipBulletNumber>();
        tombReal.SetOutTipColor(color);
        tombReal.SetDisableAutoDelete(disableAutoDelete);
        bulletNumber.Add(tombReal);
        RectTransform rect = parent.GetComponent<RectTransform>();

        // Centred tips anchor to the parent's middle at zero offset and return before any
        // horizontal offset is worked out.
        if (centerPos)
        {
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = new Vector2(0, 0);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one;
            return;
        }

        float posxValue = 0;
        RectTransform imageTextTran = parent.transform.Find("Image").GetComponent<RectTransform>();
        // Rebuilds the layout at once so the Image child's width matches its current content
        // before it is read.
        LayoutRebuilder.ForceRebuildLayoutImmediate(imageTextTran);
        float furaWidth = imageTextTran.rect.width;
        // Example: posX 480 with an image width of 200 gives 480 - 100 - 80 = 300, and posX -480
        // gives -300. When posX is 0 the tip stays at x 0. The y offset is always 120.
        if (posX > 0)
            posxValue = posX - 0.5f * furaWidth - 80;
        else if (posX < 0)
            posxValue = -(Mathf.Abs(posX) - 0.5f * furaWidth - 80);
        rect.anchoredPosition = new Vector2(posxValue, 120);
        rect.localRotation = Quaternion.identity;
        rect.localScale = Vector3.one;
    }
}
