// Placeholder effect: its globals and technique stand as the game sets them; the passes draw unshaded.
float Timer;
float Potency;

technique Jello
{
    pass Pass0
    {
    }
}
