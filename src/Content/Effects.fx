// Placeholder effect: its globals and techniques stand as the game sets them; the passes draw unshaded.
float Alpha;
float BlurAmount;
float2 Delta;

technique BlackandWhite
{
    pass Pass0
    {
    }
}

technique Blur
{
    pass Pass0
    {
    }
}
