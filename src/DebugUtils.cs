using UnityEngine;
using UnityEngine.UI;
using LeTai.Asset.TranslucentImage;

/// <summary>
/// A debug panel showing a smoothed frame rate and toggles for the blur source, the light, the
/// platform and the building.
/// </summary>
public class DebugUtils : MonoBehaviour
{
    public Text fps;
    private float deltaTime = 0.0f;
    public Text trL_t;
    bool trL = true;
    bool light_e = true;
    bool pl_e = true;
    bool bu_e = true;
    public GameObject light;
    public GameObject platform;
    public GameObject building;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // An exponential moving average with weight 0.1 on unscaled time, so pausing does not
        // affect it.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        this.fps.text = "FPS: " + (int)fps;
    }
    
    public void onTL()
    {
        trL = !trL;
        trL_t.text  = trL.ToString();
        Camera.main.GetComponent<TranslucentImageSource>().enabled = trL;
    }    
    public void onLight()
    {
        light_e = !light_e;
        light.SetActive(light_e);
    }    
    public void onPl()
    {
        pl_e = !pl_e;
        platform.SetActive(pl_e);
    } 
    public void onBuilding()
    {
        bu_e = !bu_e;
        building.SetActive(bu_e);
    }
}
