/*
 * Renders a small single-channel texture of width by height cells through a shader each LateUpdate
 * and exposes it with a UV helper. The shader gets width, height and speed in "_Values"; the
 * GameTime handlers subscribed in Awake resend the speed multiplied by the time scale, or zero
 * when play is not Playing. GetUV returns the centre of the cell that time has advanced to, with x
 * mirrored. OnGUI also draws the texture in a 256 by 256 square at the top left of the screen.
 */
using UnityEngine;

public class PixelFader : MonoBehaviour
{
    [Header("Shader")]
    [SerializeField] private Shader shader;
    private RenderTexture texture;
    private Material material;

    private int propertyId;

    [Header("Dimensions")]
    [SerializeField] private int width = 8;
    [SerializeField] private int height = 8;

    [Header("Speed")]
    [SerializeField] private float speed = 4;

    private void Awake()
    {
        propertyId = Shader.PropertyToID("_Values");

        material = new Material(shader);

        // One 8-bit channel, point filtering and no mips keep each texel a separate, unblended
        // cell.
        texture = new RenderTexture(width, height, 0, RenderTextureFormat.R8, RenderTextureReadWrite.Default);
        texture.useMipMap = false;
        texture.filterMode = FilterMode.Point;
        texture.generateMips = false;
        texture.Create();

        // Called after the material exists so the serialized values reach the shader.
        Set(width, height, speed);

        GameTime.onPlayStateChanged += OnPlayStateChanged;
        GameTime.onTimeScaleChanged += OnTimeScaleChanged;
    }
    private void OnDestroy()
    {
        if(material != null) Destroy(material);
        if(texture != null) Destroy(texture);

        material = null;
        texture = null;

        GameTime.onPlayStateChanged -= OnPlayStateChanged;
        GameTime.onTimeScaleChanged -= OnTimeScaleChanged;
    }
    private void OnGUI()
    {
        GUI.DrawTexture(new Rect(0, 0, 256, 256), texture);
    }
    private void LateUpdate()
    {
        // No source texture: the material's pass 0 alone produces the content.
        Graphics.Blit(null, texture, material, 0);
    }

    public void Set(int width, int height, float speed)
    {
        this.width = width;
        this.height = height;
        this.speed = speed;

        if(material != null) material.SetVector(propertyId, new Vector4(width, height, speed, 0));
    }
    public Vector2 GetUV()
    {
        int count = width * height;
        // Example with width 8, height 8 and speed 4 at Time.time 0.01: time 2.56 gives column 2
        // and row 0, so xOffset 0.3125, yOffset 0.0625 and the result (0.6875, 0.0625).
        float time = Time.time * speed * count;

        // offset is reverted, thats why we are subtracting from 1
        float xOffset = (1.0f / width * 0.5f) + (Mathf.FloorToInt(time % width) / (float)width);
        float yOffset = (1.0f / height * 0.5f) + (Mathf.FloorToInt(time % count / width) / (float)height);

        return new Vector2(1 - xOffset, yOffset);
    }
    public float GetDuration()
    {
        // Example: speed 4 on an 8 by 8 grid gives 256.
        return speed * width * height;
    }
    public RenderTexture GetTexture()
    {
        return texture;
    }

    private void OnTimeScaleChanged(float scale)
    {
        // Paused play sends zero speed so the shader stops advancing.
        float tmpSpeed = speed * scale;
        if(GameTime.PlayState != EPlayState.Playing) tmpSpeed = 0;

        if(material != null) material.SetVector(propertyId, new Vector4(width, height, tmpSpeed, 0));
    }
    private void OnPlayStateChanged(EPlayState state)
    {
        // Same computation as OnTimeScaleChanged, using the current GameTime.TimeScale.
        float tmpSpeed = speed * GameTime.TimeScale;
        if(GameTime.PlayState != EPlayState.Playing) tmpSpeed = 0;
        if(material != null) material.SetVector(propertyId, new Vector4(width, height, tmpSpeed, 0));
    }
}
