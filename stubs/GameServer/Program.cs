// Stand-in for the game server and its CDN: answers the game's actions from the data files beside it.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
