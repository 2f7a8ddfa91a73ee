/*
 * Shows the model only while it sits above the top border's y position, checked every frame.
 */
using UnityEngine;

public class ModelHider : MonoBehaviour
{
    public GameObject model;
    public GameObject topBorder;
    public GameObject bottomBorder;

    void Start()
    {
    }

    void Update()
    {
        model.SetActive(model.transform.position.y > topBorder.transform.position.y);
    }
}
