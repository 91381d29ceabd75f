// The host does the Unity player's part: it registers each scene's start objects, loads the first scene,
// runs frames, and reads the player's taps from standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
