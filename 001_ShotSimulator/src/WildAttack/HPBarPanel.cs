/*
 * Animates a three-layer health bar from GameMananger's HP and HPMax, and writes "HP/HPMax" text
 * every frame. On a heal addHp jumps to the new ratio and hpBar climbs toward it; on damage hpBar
 * and addHp drop at once while subHp shrinks after them, showing the lost part. The images are
 * found by child name in ResetHpBar, which Start calls, so AddHp, SubHp and Update depend on that
 * lookup having run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WildAttack
{
    public class HPBarPanel : MonoBehaviour
    {
        [SerializeField]
        private Transform _HPBarTrans;

        private Image addHp;
        private Image subHp;
        private Image hpBar;

        [SerializeField]
        private Text textHp;

        void Start()
        {
            ResetHpBar();
        }

        private void Update()
        {
            RefreshHp();
        }
        //只有在加血的时候调用，和加分的表现一样
        public void AddHp()
        {
            // Only the target layer moves here; RefreshHp then raises hpBar toward it frame by
            // frame.
            addHp.fillAmount = (float)Singleton<GameMananger>.GetInstance().HP / Singleton<GameMananger>.GetInstance().HPMax;
        }
        //只有在扣血时调用，作为扣血的结果
        public void SubHp()
        {
            // subHp is left at the old ratio so RefreshHp can shrink it gradually down to the new
            // one.
            hpBar.fillAmount = (float)Singleton<GameMananger>.GetInstance().HP / Singleton<GameMananger>.GetInstance().HPMax;
            addHp.fillAmount = (float)Singleton<GameMananger>.GetInstance().HP / Singleton<GameMananger>.GetInstance().HPMax;
        }
        public void ResetHpBar()
        {
            // A null hpBar marks that the child images have not been looked up yet, so the Find
            // calls run only once.
            if (hpBar == null)
            {
                addHp = _HPBarTrans.Find("addHp").GetComponent<Image>();
                hpBar = _HPBarTrans.Find("hpBar").GetComponent<Image>();
                subHp = _HPBarTrans.Find("subHp").GetComponent<Image>();
            }
            hpBar.fillAmount = (float)Singleton<GameMananger>.GetInstance().HP / (float)Singleton<GameMananger>.GetInstance().HPMax;
            addHp.fillAmount = (float)Singleton<GameMananger>.GetInstance().HP / (float)Singleton<GameMananger>.GetInstance().HPMax;
            subHp.fillAmount = (float)Singleton<GameMananger>.GetInstance().HP / (float)Singleton<GameMananger>.GetInstance().HPMax;
        }
        private void RefreshHp()
        {
            textHp.text = string.Format("{0}/{1}", Singleton<GameMananger>.GetInstance().HP, Singleton<GameMananger>.GetInstance().HPMax);
            // Each frame moves 0.002 of the bar: healing from 0.5 to 0.6 takes 50 frames, with
            // subHp pinned to hpBar while it rises.
            if (hpBar.fillAmount < addHp.fillAmount)
            {
                hpBar.fillAmount += 0.002f;
                subHp.fillAmount = hpBar.fillAmount;
            }
            if (subHp.fillAmount > hpBar.fillAmount)
            {
                subHp.fillAmount -= 0.002f;
            }
        }
        public void SetProcessInfoActive( bool active )
        {
            // The bar is hidden by CanvasGroup alpha, so its images stay active, while the text
            // object is deactivated.
            _HPBarTrans.GetComponent<CanvasGroup>().alpha = active ? 1 : 0;
            textHp.gameObject.SetActive( active );
        }
    }
}
