/*
 * Applies a full-screen smoke/fog camera effect. Start loads a texture and finds the shader, and
 * disables the component if the platform lacks image-effect support. Each rendered frame,
 * OnRenderImage copies the inspector values, a wrapping timer and camera data into a lazily
 * created material, then blits through it. If no shader was found, the image is copied unchanged.
 * OnDisable destroys the material, and the lazy property rebuilds it on the next use.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Camera Filter Pack/3D/Fog_Smoke")]
public class CameraFilterPack_3D_Fog_Smoke : MonoBehaviour
{
    #region Variables
    public Shader SCShader;
    private float TimeX = 1.0f;
    private Vector4 ScreenResolution;
    private Material SCMaterial;
    [Range(0f, 100)]
    public float _FixDistance = 1f;
    [Range(-5.0f, 5.0f)]
    public float LightIntensity = 1f;
    [Range(0.0f, 2.0f)]
    public float MatrixSize = 1f;
    [Range(-4.0f, 4.0f)]
    public float MatrixSpeed = 1f;
    #endregion

    #region Properties
    /// <summary>
    /// The material is created on first access. HideAndDontSave keeps it out of the scene and out
    /// of saving, so it has to be destroyed explicitly in OnDisable.
    /// </summary>
    Material material
    {
        get
        {
            if (SCMaterial == null)
            {
                SCMaterial = new Material(SCShader);
                SCMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return SCMaterial;
        }
    }
    #endregion

    Texture2D Texture2;
    [Range(0.0f, 1.0f)]
    public float Fade = 1f;
    public Color _MatrixColor = new Color(0f, 1f, 0f, 1f); 	
    public static Color ChangeColorRGB;
    #region Functions

    void Start()
    {
        Texture2 = Resources.Load("CameraFilterPack_3D_Matrix1") as Texture2D;
        SCShader = Shader.Find("CameraFilterPack/3D_Fog_Smoke");
        if (!SystemInfo.supportsImageEffects)
        {
            // A disabled component no longer receives OnRenderImage, so the effect is skipped
            // entirely.
            enabled = false;
            return;
        }
	
    }
 void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (SCShader != null)
        {
            TimeX += Time.deltaTime;
            // The timer resets to 0 once it passes 100, which keeps the float bounded but makes
            // shader time jump back at that moment.
            if (TimeX > 100)  TimeX = 0; 		
		
            material.SetFloat("_TimeX", TimeX);
            material.SetFloat("_DepthLevel", Fade);
            material.SetFloat("_FixDistance", _FixDistance);
            material.SetFloat("_MatrixSize", MatrixSize);
            material.SetColor("_MatrixColor", _MatrixColor);
            // The shader receives double the inspector speed, so MatrixSpeed 4 is sent as 8.
            material.SetFloat("_MatrixSpeed", (MatrixSpeed * 2));
            material.SetFloat("_LightIntensity", LightIntensity);
            material.SetTexture("_MainTex2", Texture2);
			
			

            float cameraclip = GetComponent<Camera>().farClipPlane;
            // The value passed is 1000 divided by the far clip distance. For example, a far clip
            // of 500 gives 2 and a far clip of 1000 gives 1.
            material.SetFloat("_FarCamera", 1000 / cameraclip);
            material.SetVector("_ScreenResolution", new Vector4(sourceTexture.width, sourceTexture.height, 0.0f, 0.0f));
            // Depth mode is set every frame before the blit, so the camera keeps producing the
            // depth texture this effect renders with.
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
            Graphics.Blit(sourceTexture, destTexture, material);
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }
    void Update()
    {
    }
    void OnDisable()
    {
        if (SCMaterial)
        {
            DestroyImmediate(SCMaterial);
        }
    }
    #endregion
}
