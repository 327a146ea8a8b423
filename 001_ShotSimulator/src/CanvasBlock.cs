/*
 * Lets only the frontmost enabled canvases receive UI raycasts. Each enabled CanvasBlock sits in a
 * shared static set. Whenever one is enabled or disabled, the set is sorted by Canvas sortingOrder
 * from highest to lowest. Blocks that share the top order keep or get back their GraphicRaycaster,
 * and all others have it switched off, with its previous enabled state saved so it can be restored
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CanvasBlock : MonoBehaviour
{
    static HashSet<CanvasBlock> canvasBlocks = new HashSet<CanvasBlock>();

    public class CanvasBlockComparer : IComparer
    {
        public int Compare(object a, object b)
        {
            // Subtracts a's order from b's, so sorting runs from highest to lowest; e.g. orders 2
            // and 5 give 3, which puts the 5 first. Every block needs a Canvas on the same object.
            return ((CanvasBlock)b).GetComponent<Canvas>().sortingOrder - ((CanvasBlock)a).GetComponent<Canvas>().sortingOrder;
        }
    }

    void OnEnable()
    {
        canvasBlocks.Add(this);
        updateGraphicRaycaster();
    }

    /// <summary>
    /// hasBan makes ban and resume idempotent; valueBeforeBan is the raycaster state to restore, so
    /// one that was already off stays off after resume.
    /// </summary>
    bool hasBan = false;
    bool valueBeforeBan = false;
    void OnDisable()
    {
        // The removed block is not touched here; only the blocks still enabled are re-ranked.
        canvasBlocks.Remove(this);
        updateGraphicRaycaster();
    }

    void updateGraphicRaycaster()
    {
        ArrayList checkedBlocks = new ArrayList();
        foreach (var canvasBlock in canvasBlocks)
        {
            checkedBlocks.Add(canvasBlock);
        }
        var comparer = new CanvasBlockComparer();
        checkedBlocks.Sort(comparer);
        for (int i = 0; i < checkedBlocks.Count; i++)
        {
            // Ties with the top order are kept. Example: orders 5, 5, 2 resume both 5s and ban the
            // 2.
            if (i == 0 || comparer.Compare(checkedBlocks[i], checkedBlocks[0]) == 0)
            {
                ((CanvasBlock)checkedBlocks[i]).resume();
            }
            else
            {
                ((CanvasBlock)checkedBlocks[i]).ban();
            }
        }
    }

    void ban()
    {
        if (hasBan) return;
        valueBeforeBan = GetComponent<GraphicRaycaster>().enabled;
        GetComponent<GraphicRaycaster>().enabled = false;
        hasBan = true;
    }

    void resume()
    {
        if (!hasBan) return;
        GetComponent<GraphicRaycaster>().enabled = valueBeforeBan;
        hasBan = false;
    }
}
