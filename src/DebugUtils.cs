/*
 * Debug overlay that shows a smoothed frame rate and toggles the main camera's translucent-image
 * source, a light, the platform and the building.
 */
using UnityEngine;
using UnityEngine.UI;
using LeTai.Asset.TranslucentImage;

public class DebugUtils : MonoBehaviour
{
    public Text fps;
    private float deltaTime = 0.0f;
    public Text trL_t;
    bool translucentEnabled = true;
    bool lightEnabled = true;
    bool platformEnabled = true;
    bool buildingEnabled = true;
    public GameObject light;
    public GameObject platform;
    public GameObject building;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Moving average giving each new unscaled frame time weight 0.1: an average of 0.02 s and
        // a 0.03 s frame give 0.021 s, shown as "FPS: 47" after truncation.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        this.fps.text = "FPS: " + (int)fps;
    }
    
    public void onTL()
    {
        translucentEnabled = !translucentEnabled;
        // The label shows "True" or "False".
        trL_t.text  = translucentEnabled.ToString();
        Camera.main.GetComponent<TranslucentImageSource>().enabled = translucentEnabled;
    }    
    public void onLight()
    {
        lightEnabled = !lightEnabled;
        light.SetActive(lightEnabled);
    }    
    public void onPl()
    {
        platformEnabled = !platformEnabled;
        platform.SetActive(platformEnabled);
    } 
    public void onBuilding()
    {
        buildingEnabled = !buildingEnabled;
        building.SetActive(buildingEnabled);
    }
}
