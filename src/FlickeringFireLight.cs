using UnityEngine;

public class FlickeringFireLight : MonoBehaviour
{
    public Light targetLight;  // Assign via Inspector or through script

    public float minIntensity = 0.5f;
    public float maxIntensity = 1.5f;
    public float flickerSpeed = 0.1f;

    private float randomOffset;
    private float initialIntensity;

    void Start()
    {
        // Ensure the targetLight is assigned, either from inspector or get from the same GameObject
        if (targetLight == null)
        {
            targetLight = GetComponent<Light>();
            if (targetLight == null)
            {
                Debug.LogError("No Light component found or assigned on " + gameObject.name);
                enabled = false;  // Disable the script if no light component is found
                return;
            }
        }

        initialIntensity = targetLight.intensity;
        randomOffset = Random.Range(0f, 100f);
    }

    void Update()
    {
        float noise = Mathf.PerlinNoise(Time.time * flickerSpeed + randomOffset, 0);

        targetLight.intensity = Mathf.Lerp(minIntensity, maxIntensity, noise) * initialIntensity;
    }
}
