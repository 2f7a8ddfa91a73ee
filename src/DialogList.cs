/*
 * Once in Awake, collects the direct children that carry a BaseDialog; deeper descendants and
 * children added later are not included.
 */
using System.Collections.Generic;
using UnityEngine;


public class DialogList : MonoBehaviour
{
    private List<GameObject> m_dialogs = new List<GameObject>();

    public List<GameObject> Dialogs
    {
        get { return m_dialogs; }
    }

    private void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.GetComponent<BaseDialog>() != null)
            {
                m_dialogs.Add(child.gameObject);
            }
        }
    }
}
