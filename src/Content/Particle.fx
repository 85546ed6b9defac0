// Placeholder effect: its globals and technique stand as the game sets them; the passes draw unshaded.
float4x4 xView;
float4x4 xWorld;
float4x4 xProjection;
float xAmbient;
bool xEnableLighting;
texture xTexture;

technique TextureBlended
{
    pass Pass0
    {
    }
}
