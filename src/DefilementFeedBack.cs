/*
 * Fills a strip with enough prefab copies to span its width, then shifts them sideways each frame
 * by offset through the layout group's padding, pulling offset back by one height once it passes
 * it so the strip can keep scrolling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DefilementFeedBack : MonoBehaviour
{
    public Transform content;
    public GameObject prefab;

    public HorizontalLayoutGroup horizontalLayoutGroup;
    RectTransform _rectTransform;
    List<RectTransform> _elements = new List<RectTransform>();
    public float offset;

    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        Fill();
    }

    void Update()
    {
        horizontalLayoutGroup.padding.left = -(int)offset;
        horizontalLayoutGroup.padding.right = (int)offset;
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(horizontalLayoutGroup.GetComponent<RectTransform>());

        if(offset > _rectTransform.sizeDelta.y)
        {
            offset -= _rectTransform.sizeDelta.y;
        }

    }



    void Fill()
    {
        // One copy per height-sized slot plus a spare: a 500 by 100 rect gets ceil(5)+1 = 6
        // copies.
        int elementCount = Mathf.CeilToInt(_rectTransform.sizeDelta.x / _rectTransform.sizeDelta.y) + 1;
        for (int i = 0; i<elementCount; i++)
        {
            GameObject go = Instantiate(prefab, content);
            RectTransform rect = go.GetComponent<RectTransform>();
            _elements.Add(rect);
        }
    }
}
