/*
 * Fades a set of fog objects in and out by scaling each material's "_Alpha" shader value by one
 * shared rate that other code sets through targetAlphaRate. Awake records every fog's authored
 * alpha and hides the fog. Update then eases the current rate toward the target and rewrites all
 * alphas, so a rate of 1 restores the authored look.
 */
using UnityEngine;

public class AcidFog : MonoBehaviour
{
    [System.NonSerialized] public float targetAlphaRate;// 目標アルファ率
    private float currentAlphaRate;
    [SerializeField] private float alphaSpeed;// 演出速度
    [SerializeField] private GameObject[] fogs;
    private Material[] materials;
    private float[] defaultAlpha;

    private void Awake()
    {
        materials = new Material[fogs.Length];
        defaultAlpha = new float[fogs.Length];
        for(int i = 0;i < fogs.Length;i++)
        {
            // Renderer.material gives this renderer its own material instance, so the alpha
            // changes below stay off the shared asset.
            materials[i] = fogs[i].GetComponent<Renderer>().material;
            defaultAlpha[i] = materials[i].GetFloat("_Alpha");
            materials[i].SetFloat("_Alpha", 0);
        }
    }

    private void Update()
    {
        // 変化ありだった場合
        if(!Mathf.Approximately(targetAlphaRate, currentAlphaRate))
        {
            if(targetAlphaRate > currentAlphaRate)
            {
                currentAlphaRate += alphaSpeed * Time.deltaTime;
                // Clamping stops the rate from overshooting, so it settles on the target and the
                // Approximately check ends further writes.
                if(currentAlphaRate >= targetAlphaRate)
                {
                    currentAlphaRate = targetAlphaRate;
                }
            }
            else
            {
                currentAlphaRate -= alphaSpeed * Time.deltaTime;
                if(currentAlphaRate <= targetAlphaRate)
                {
                    currentAlphaRate = targetAlphaRate;
                }
            }
            for(int i = 0;i < fogs.Length;i++)
            {
                // With an authored alpha of 0.8 and a current rate of 0.5, the fog is drawn at
                // 0.4.
                materials[i].SetFloat("_Alpha", defaultAlpha[i] * currentAlphaRate);
            }
        }
    }
}
