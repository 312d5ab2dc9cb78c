/*
 * Holds a flag that callers set through ActiveSouple and that each press of the S key toggles,
 * logging the new value.
 */
using UnityEngine;
using LorreNix.KFORCEPackage;

public class ModeSouple : MonoBehaviour
{
    public bool modeSouple;

    void Start()
    {
    }

    public void ActiveSouple(bool b)
    {
        modeSouple = b;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            modeSouple = !modeSouple;
            Debug.Log("Mode souple : " + modeSouple);
        }

        Vector2 posAbsolute = Vector2.zero;
        Debug.LogError("Not implemented !");
    }
}
