/*
 * Counts frames in every Update and, once at least 0.2 s of real time has passed, stores the
 * average rate in m_FPS. The text instead shows the rate from the last frame's deltaTime.
 */
using UnityEngine;
using UnityEngine.UI;
public class FPS : MonoBehaviour
{
    public Text FPS_Text;
    private float m_UpdateShowDeltaTime = 0.2f;//更新帧率的时间间隔
    private float m_LastUpdateShowTime = 0f; //上一次更新帧率的时间   
    private int m_FrameUpdate = 0; //处理的帧数       
    private float m_FPS = 0; //帧率
    private void Start()
    {
        m_LastUpdateShowTime = Time.realtimeSinceStartup;
    }
    void Update()
    {
        m_FrameUpdate++;
        if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
        {
            m_FPS = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);
            m_FrameUpdate = 0;
            m_LastUpdateShowTime = Time.realtimeSinceStartup;
            FPS_Text.text = "FPS:" + (1.0f / Time.deltaTime).ToString();
        }
    }
}
