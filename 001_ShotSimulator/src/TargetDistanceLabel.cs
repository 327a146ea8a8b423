/*
 * Each LateUpdate places a text label over followTarget in canvas coordinates and shows the
 * TargetBody distance rounded to whole meters. The label is hidden when the target is behind the
 * render camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetDistanceLabel : MonoBehaviour
{
    public RectTransform canvasRTF;
    public Transform followTarget;
    Vector3 centerPoint = new Vector3(0.5f, 0.5f, 0);
    TargetBody targetBody;
    Text textComp;
    Canvas parentCanvas;
    void Start()
    {
        targetBody =  GameObject.Find("GameArea/TargetObject").GetComponentInChildren<TargetBody>();
        textComp = this.GetComponent<Text>();
        parentCanvas = transform.parent.GetComponent<Canvas>();
    }

    private void LateUpdate()
    {
        Camera renderCamera = BowCamera.ins.GetRenderCamera();
        this.parentCanvas.worldCamera = renderCamera;
        float deltaAngle = Vector3.Angle(renderCamera.transform.forward, followTarget.position - renderCamera.transform.position);

        // An angle over 90 degrees from the camera's forward means the target is behind the
        // camera.
        if (deltaAngle > 90)
        {
            this.textComp.enabled = false;
            return;
        }
        else
        {
            this.textComp.enabled = true;
        }
        // Subtracting the center maps the viewport range 0..1 to -0.5..0.5. For example, viewport
        // x = 0.75 on a 1920-wide canvas gives 480.
        Vector3 pos = renderCamera.WorldToViewportPoint(followTarget.position) - centerPoint;
        pos.x *= canvasRTF.rect.width;
        pos.y *= canvasRTF.rect.height;
        pos.z = 0;
        transform.localPosition = pos;
        // Mathf.Round turns 12.6 into "13M".
        textComp.text = (int)Mathf.Round(targetBody.GetDistance()) + "M";
    }
}
