/*
 * Shows the gold cube count in this object's Text and rewrites it only when the count changes; the
 * starting value of -1 forces the first write.
 */
using UnityEngine;
using UnityEngine.UI;

public class goldcube_update : MonoBehaviour
{
    private int currgoldcube = -1;

    void FixedUpdate()
    {
        if (currgoldcube != dorveno.wboglobal.GData.goldcube)
        {
            GetComponent<Text>().text = dorveno.wboglobal.GData.goldcube.ToString();
            currgoldcube = dorveno.wboglobal.GData.goldcube;
        }
    }
}
