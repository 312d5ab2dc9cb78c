/*
 * Links a dropdown to a numeric text: after two frames it loads the text into the dropdown, then
 * writes the dropdown's choice back into the text every frame while the object stays active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrialCountFromGhost : MonoBehaviour
{
    public Text ghostText;
    public Dropdown dropdown;
    public int deltaIndex = 1;

    void Start()
    {
        StartCoroutine(_GetTrialCountOnStartPlusTwo());
    }

    private IEnumerator _GetTrialCountOnStartPlusTwo()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        try
        {
            // Text "3" with deltaIndex 1 gives index 2, and the loop below writes 2+1 back as "3";
            // results below zero clamp to 0, and text that fails to parse goes to the catch.
            dropdown.value = Mathf.Max(0, int.Parse(ghostText.text) - deltaIndex);
            Debug.Log("Set TrialCount dropdown to " + dropdown.value + " from GP value to " + ghostText.text);
        }
        catch(Exception)
        {
            dropdown.value = 0;
            Debug.Log("Can't get TrialCount value from GP set to 0 (currentGPValue=" + ghostText.text + ")");
        }

        yield return new WaitForEndOfFrame();
        while(gameObject && gameObject.activeInHierarchy)
        {
            ghostText.text = (dropdown.value + deltaIndex).ToString("F0");
            yield return new WaitForEndOfFrame();
        }
    }
}
